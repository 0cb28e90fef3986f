/*
 * Rotates the object every frame to face the active camera about the vertical axis, keeping its
 * start rotation as an offset.
 */
using UnityEngine;
public class BillboardFront : MonoBehaviour{
    private Quaternion initialTransform;
    public bool applyInitialRotation=true;
    void Start()
    {   if(applyInitialRotation){
            transform.rotation=Quaternion.Euler(270,0,0); 
        }
        initialTransform=transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {  Vector3 targetPosition=OculusModeController.activeCamera.transform.position-this.transform.position;
        // Dropping the height gap keeps the turn to yaw only, so the object never tilts up or
        // down.
        targetPosition.y=0;
        this.transform.rotation= Quaternion.LookRotation(targetPosition,Vector3.up) * initialTransform;
        
    }
}
