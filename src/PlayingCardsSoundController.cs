using UnityEngine;
using UnityEngine.Audio;

// Note: you must have one subobject and a singe AudioSource for this script to work. It will also need a reference to the player, and the PlayerControlls script for said player.
public class PlayingCardsSoundController : MonoBehaviour
{
    public AudioSource startSound;                                          // sound to play when sitting down
    public AudioSource endSound;                                            // sound to play when standing up
    public AudioMixerSnapshot extraMusicLayer;                              // This controls changing the mix of our music when we sit down to play a continuous music loop is palying
    public AudioMixerSnapshot regularMusicLayer;                            // This controls the mix back to normal when we stand up.
    bool sitPlayed;                                                         // boolean to prime the event
    bool standPlayed;
    GameObject player;                                                      // reference to the player
    PlayerController controller;                                            // Player script reference

	// Use this for initialization
	void Start ()
    {
        // The scene needs a Player-tagged object carrying a PlayerController.
        player = GameObject.FindGameObjectWithTag("Player");                // Get the player from the scene
        controller = player.GetComponent<PlayerController>();               // and his script from the player
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Mechanism to tell us when to play sounds?
        if(IsStartReadyToPlay())
        {
            PlayStartSound();
        }

        if(IsEndReadyToPlay())
        {
            PlayEndSound();
        }

        // Mechanism to reset the sounds
        PrimeSitClip();
        PrimeStandClip();
	}

    bool IsStartReadyToPlay()                                                       //did we sit down & havent played this before
    {
        // sitPlayed latches after sitting down begins, so the mix change fires once per sit.
        if (controller.IsSittingDown() && !sitPlayed)
            return true;

        return false;
    }

    void PrimeSitClip()                                                             //did we stand up again
    {
        // Re-arms the sit cue once the player is fully seated, so the next sit-down fires again.
        if (controller.IsSitting())                                                 // make sure we are still sitting before saying we havent played this before
            sitPlayed = false;                                                      // say we havent played it and are ready to play when we sit again
    }

    void PlayStartSound()
    {
        // Fades over 2 s to the snapshot holding the extra music layer.
        extraMusicLayer.TransitionTo(2.0f);                                                    // transition into the new music mix
        // The sit-down sound plays and sitPlayed is set only while startSound is silent; while it
        // plays, the transition repeats every frame.
        if (!startSound.isPlaying)
        {
            startSound.Play();                                                      // play the sit-down sound
            sitPlayed = true;                                                       // only if it isnt already playing
        }
    }

    bool IsEndReadyToPlay()
    {
        if (controller.IsStandingUp() && !standPlayed)                              // did we stand up in this file?
            return true; 
        return false;
    }

    void PrimeStandClip()
    {
        // Re-arms the stand cue only when the player is in none of the three seat states.
        if (!controller.IsSittingDown() && !controller.IsSitting() && !controller.IsStandingUp())
            standPlayed = false;                                                        // reset the state to tell us we havent stood up previously in this file
    }

    void PlayEndSound()
    {
        regularMusicLayer.TransitionTo(2.0f);
        if (!endSound.isPlaying)
        {
            endSound.Play();
            standPlayed = true;
        }
    }
}
