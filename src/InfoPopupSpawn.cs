using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a popup when the player approaches, selects or looks at this object, depending on
/// triggerMode.
/// </summary>
public class InfoPopupSpawn : MonoBehaviour, IVisualMessageTarget
{

    // Popup trigger
    public enum TriggerMode
    {
        LookAt,
        Select,
        Approach
    }

    public TriggerMode triggerMode;

    public float triggerRange = 100.0f;

    // Message
    public String text = String.Empty;

    public float duration;

    public bool facePlayer = true;

	public bool permanent = false;
    // Player object
    private GameObject player;


    // Message popup object
    private InfoPopup popup;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag(Tags.Player);


    }

    // Update is called once per frame
    void Update()
    {

    }




	/// <summary>
	/// The spawner destroys itself after showing, so each popup fires once; text only is passed, so
	/// duration, facePlayer and permanent are not used here.
	/// </summary>
	public void ActivatePopup() {

		UIController.ShowInfo (text, gameObject.transform);
		Destroy (gameObject);

	}


    // Activate the message when the player approaches (if that is the trigger mode set)
    private void OnTriggerEnter(Collider col)
    {
        GameObject colObj = col.gameObject;
        // Both trigger and non-trigger contacts count, so this works whether or not the collider
        // is a trigger.
        if (triggerMode == TriggerMode.Approach && colObj.tag == Tags.Player)
        {

	
			ActivatePopup();
          
        }

    }

    private void OnCollisionEnter(Collision collision)
    {
        GameObject colObj = collision.collider.gameObject;
        if (triggerMode == TriggerMode.Approach && colObj.tag == Tags.Player)
        {

			ActivatePopup();

        }
    }

    private void OnTriggerExit(Collider col)
    {
        GameObject colObj = col.gameObject;
        if (triggerMode == TriggerMode.Approach && colObj.tag == Tags.Player)
        {


        }
    }

    // Activate the message if the player clicks the object (if that is the trigger mode set)
    public void Select()
    {
        if (triggerMode == TriggerMode.Select)
        {
            // Selecting or looking fires only within triggerRange of the player.
            float dist = Vector3.Distance(transform.position, player.transform.position);
            if (dist < triggerRange)
            {

				ActivatePopup();
          

            }
        }
    }

    // Activate the message if the player looks at the object (if that is the trigger mode set)
    public void LookOn()
    {
		if (triggerMode == TriggerMode.LookAt)
		{
	
			float dist = Vector3.Distance(transform.position, player.transform.position);
			if (dist < triggerRange)
			{

				ActivatePopup();


			}
		}
    }

    public void Deselect()
    {

    }

    public void LookOff()
    {

    }

}
