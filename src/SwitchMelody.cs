using UnityEngine;

public class SwitchMelody : MonoBehaviour
{
    public AudioClip[] melodies;
    AudioSource as_Piano;
    SoundTrigger soundTrigger;
    int curIndex;
    bool shouldUpdate;

	// Use this for initialization
	void Start ()
    {
        as_Piano = GetComponent<AudioSource>();
        // melodies needs at least one clip; the first one is loaded at start.
        as_Piano.clip = melodies[0];
        soundTrigger = GetComponent<SoundTrigger>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // shouldUpdate records that a clip played, so the swap happens once, on the first frame
        // after it stops, and never while the piano has not yet played.
        if (as_Piano.isPlaying)
        {                                                                                                       // the following code lets us know when a song is playing
            shouldUpdate = true;
        }
        else if (shouldUpdate)                                                                                  // when it stops playing we know the song is done and can move on to the next
        {
            MelodyChange();                                                                                     // when the song is done
            shouldUpdate = false;                                                                               // turn off the flag that alerts us to this change
        }
	}

    void MelodyChange()
    {
        // Wraps to 0 after the last clip, e.g. with 3 melodies the order is 0, 1, 2, 0.
        curIndex = (curIndex + 1) % melodies.Length;                                                            // the curIndex tells which stage of the melody were in (in which file) by adding 1 and doing some simple math we cycle through our melodies on each set of two lines played
        as_Piano.clip = melodies[curIndex];
    }
}
