using UnityEngine;

public class facingbillboard : MonoBehaviour {

	// Update is called once per frame
	void Update () {

        // Turns this object to face the active camera every frame; activeCamera must be set before
        // the first Update.
        transform.LookAt(OculusModeController.activeCamera.transform);
    }
}
