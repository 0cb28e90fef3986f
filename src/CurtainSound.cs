using UnityEngine;
using UnityEngine.Audio;

public class CurtainSound : MonoBehaviour
{
    AudioSource curtainSound;
    AudioSource curtainLoop;
    public AudioClip[] curtainSounds;
    public AudioMixerSnapshot curtainLoopOff;
    public AudioMixerSnapshot curtainLoopOn;
    /// <summary>
    /// Static, so every CurtainSound shares these flags; they are set from outside this class.
    /// </summary>
    public static bool playerMoving;
    public static bool soundPlaying;

    // Use this for initialization
    void Start()
    {
        // The scene needs objects named CurtainSound and CurtainLoop, each with an AudioSource.
        curtainSound = GameObject.Find("CurtainSound").GetComponent<AudioSource>();
        curtainLoop = GameObject.Find("CurtainLoop").GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        ControlSound();
    }

    void ControlSound()
    {
        if (soundPlaying == true)                                                   //check to see if the parent script has determined we are play the clicks
        {
            if (!curtainSound.isPlaying)                                            //make sure the sound isn't already playing
            {
                int c = Random.Range(0, curtainSounds.Length);                      //if not choose a curtain sound from a random array
                curtainSound.pitch = Random.Range(0.85f, 1.5f);                     //and a different pitch
                curtainSound.clip = curtainSounds[c];                               //switch out the current clip for the new one

                if (!curtainSound.isPlaying)                                        //make sure one sound is playing
                {
                    curtainSound.Play();
                }
                if (!curtainLoop.isPlaying)                                         //and one background loop (these two play simultaneously)
                {
                    curtainLoop.Play();
                }
            }
        }
        // Runs every frame while a click sounds, so the mix follows playerMoving without extra
        // state.
        if (soundPlaying == true && curtainSound.isPlaying == true)                 // or said another way if we are playing a click & loop sound
        {
            if (playerMoving == true)                                               //determine if we are moving or not
            {
                // Snapshot transitions fade the mixer: 0.01 s nearly jumps to the loop-on mix,
                // while 3 s fades it down slowly.
                curtainLoopOn.TransitionTo(.01f);                                   //if moving up the background sound
            }
            else
            {
                curtainLoopOff.TransitionTo(3f);                                    //if not moving lower the background sound
            }
        }
        // Once soundPlaying is cleared the loop is faded through the mixer; curtainLoop itself is
        // not stopped here.
        if (soundPlaying == false && curtainSound.isPlaying == true)                // just a safety precaution if a sound plays and we havent got a stop to the sound; turn it off on the next frame
        {
            curtainLoopOff.TransitionTo(3.0f);                                      //walk the sound off
        }
    }
}
