using UnityEngine;

/// <summary>
/// Copies the target's pose each frame in Update.
/// </summary>
public class TrackObject : MonoBehaviour 
{
    public GameObject target;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        transform.rotation = target.transform.rotation;
        transform.position = target.transform.position;
	}

    void LateUpdate()
    {

    }
}
