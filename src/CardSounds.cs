using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component changes nothing at runtime.
/// </summary>
public class CardSounds : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}
}
