using UnityEngine;

public class SwitchCardSound : MonoBehaviour
{
    AudioSource cardSound;
    public AudioClip[] cardSounds;
    int soundID;
    bool played;
	// Use this for initialization
	void Start ()
    {
        cardSound = GetComponent<AudioSource>();                                                            //find your audio source 
        // cardSounds needs at least one clip.
        cardSound.clip = cardSounds[0];                                                                     // and get your sound clips together
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (played && !cardSound.isPlaying)                                                                 // switch the pitch and volume once the card sound is finished
        {
            soundID = SwitchSound();                                                                        // this randomly chooses a sound clip
            cardSound.pitch = Random.Range(0.8f, 1.5f);                                                     // and picks a new pitch
            // AudioSource volume is limited to 0..1, so values above 1 play at full volume.
            cardSound.volume = Random.Range(0.8f, 1.4f);                                                    // and a new volume
            cardSound.clip = cardSounds[soundID];                                                           // and switches out the audio clip
        }
        played = cardSound.isPlaying;
	    
	}

    int SwitchSound()                                                                       // this is a simple sound switching function that makes sure the next sound isnt the same as the last sound
    {
        int c = Random.Range(0, cardSounds.Length);                                         // pick a clip from a random array
        if (c == soundID)                                                                   // if the clip that we get is the same as last time
        {
            c = (c + 1) % cardSounds.Length;                                                // switch up the order in the array by taking the next clip, after the last the first
            return c;                                                                       // and return the result
        }
        else return c;                                                                      // if the sounds are good return the result
    }
}
