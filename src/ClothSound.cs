/*
 * Plays the AudioSource on the object named "Drapes" while the player stays in contact with this
 * object's collider, without restarting it while it plays.
 */
using UnityEngine;

public class ClothSound : MonoBehaviour
{

    AudioSource clothSound;
    Transform player;
	// Use this for initialization
	void Start ()
    {
        clothSound = GameObject.Find("Drapes").GetComponent<AudioSource>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
    void OnCollisionStay(Collision collisionInfo)
    {
        Debug.Log("collision");
        // Contacts with anything but the player only log.
        if (collisionInfo.transform == player)
        {
            if (!clothSound.isPlaying)
            {
                clothSound.Play();
            }
        }
    }    
}
