using UnityEngine;

public class PianoControl : MonoBehaviour
{
    SoundTrigger soundTrigger;
    AudioSource pianoSound;
	// Use this for initialization
	void Start ()
    {
        soundTrigger = GetComponent<SoundTrigger>();
        pianoSound = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        //if we have a song playing disable the SoundTrigger
        if (pianoSound.isPlaying)
        {
            // The SoundTrigger on this object stays disabled as long as the piano source plays and
            // is enabled again once it stops.
            soundTrigger.enabled = false;
        }
        else soundTrigger.enabled = true;                                   //reenable it when it stops playing a sound
	}
}
