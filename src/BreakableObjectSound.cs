using UnityEngine;
using UnityEngine.UI;

// Note: you must have one subobjects set in the order as noted below. They'll control each of the sound types with their respective AudioSource. You'll also want seperate sounds for your pickup, roll and collision
public class BreakableObjectSound : MonoBehaviour
{
    AudioSource Pickup;                                                                 // Sound that plays each time an object is picked up
    AudioSource Roll;                                                                   // sound that plays when an object rolls
    AudioSource Collide;                                                                // sound that plays when an object collides with something
    public AudioClip[] pickupSounds;                                                    // Here are all your pickup sounds
    public AudioClip[] rollSounds;                                                      // Here are all your roll sounds
    public AudioClip[] intactSounds;                                                    // Here are all your intact landing sounds. If for some reason you wanted the object to be intact after falling, you could add the option (if not, don't attach any sounds to this slot)
    public AudioClip[] breakSounds;                                                     // And finally here are all your fall sounds. 

	// Use this for initialization
	void Start ()
    {
        // Children are read by index, so reordering them in the hierarchy swaps which source plays
        // which sound; each of the first three children needs an AudioSource.
        Pickup = transform.GetChild(0).GetComponent<AudioSource>();                     // attach the correct AudioSource to the pickup sound effect. (in this case index(0) is the first child in the object hierarchy.)
        Roll = transform.GetChild(1).GetComponent<AudioSource>();                       // attach the correct AudioSource to the roll sound effect. (in this case index(1) is the second child in the object hierarchy.)
        Collide = transform.GetChild(2).GetComponent<AudioSource>();                    // attach the correct AudioSource to the collide sound effect. (in this case index(2) is the third child in the object hierarchy.)	    
	}

    public void PlayPickup()                                                            // Play a random pickup Sound (there is a similar one for each sound type)
    {
        // The int overload of Random.Range excludes its upper bound, so c stays within 0 to
        // Length-1; pickupSounds needs at least one clip.
        int c = Random.Range(0, pickupSounds.Length);                                   // pick a sound from the array of sounds (whenever adding more sounds of this same type, remember to increase the array amount in the tool animation for this object to keep your sounds from repeating too soon)
        if (!Pickup.isPlaying)                                                          // make sure the sound isnt already playing to keep the sound from playing repetitively
            Pickup.PlayOneShot(pickupSounds[c]);                                        // then play it as a one shot
    }

    /// <summary>
    /// Shares the Collide source with PlayFallBreak, so while either sound plays, neither one can
    /// start.
    /// </summary>
    public void PlayFallIntact()                                                        // Play an intact Falling Sound (If for some reason you wanted the object to be intact after falling, you could add the option here)
    {
        // Call this only when intactSounds holds clips; with an empty array there is nothing to
        // index.
        int c = Random.Range(0, intactSounds.Length);                                   // pick a sound from the array of sounds (whenever adding more sounds of this same type, remember to increase the array amount in the tool animation for this object to keep your sounds from repeating too soon)
        if (!Collide.isPlaying)                                                         // make sure the sound isnt already playing to keep the sound from playing repetitively
            Collide.PlayOneShot(intactSounds[c]);                                       // then play it as a one shot
    }

    /// <summary>
    /// breakSounds likewise needs at least one clip.
    /// </summary>
    public void PlayFallBreak()                                                         // Play a break Falling Sound
    {
        int c = Random.Range(0, breakSounds.Length);                                    // pick a sound from the array of sounds (whenever adding more sounds of this same type, remember to increase the array amount in the tool animation for this object to keep your sounds from repeating too soon)
        if (!Collide.isPlaying)                                                         // make sure the sound isnt already playing to keep the sound from playing repetitively
            Collide.PlayOneShot(breakSounds[c]);                                        // then play it as a one shot
    }
}
