using UnityEngine;
using System.Collections;

public class CreakController : MonoBehaviour
{
    public AudioClip[] creakClip;
    OSPAudioSource creakSpat;
    AudioSource as_Creaks;
    PlayerController controlScript;
    CharacterController controller;
    bool playsteps;
    [Tooltip("Time in between creaking sounds")]
    public float m_WalkingInterval = 10.0f;   // A minimum amount of seconds to pass before playing another sound
    // Use this for initialization
    void Start()
    {
        // The CharacterController and PlayerController may sit on this object or a parent; the
        // AudioSource and OSPAudioSource must be on this object.
        controller = gameObject.GetComponentInParent<CharacterController>();
        controlScript = gameObject.GetComponentInParent<PlayerController>();
        as_Creaks = gameObject.GetComponent<AudioSource>();
        creakSpat = gameObject.GetComponent<OSPAudioSource>();
        // creakClip needs at least one clip.
        as_Creaks.clip = creakClip[0];
    }

    // Update is called once per frame
    void Update()
    {
        // playsteps is set before the coroutine starts and cleared after its wait, or at once while
        // the source still plays, so at most one creak cycle runs at once.
        if (IsPlayerMoving())
        {
            playsteps = true;
            StartCoroutine("PlayCreaks");  // Also played from a coroutine
        }
    }

    bool IsPlayerMoving()
    {
        if (controller.isGrounded && !playsteps)
        {
            // Speeds under 0.5 units per second count as standing still.
            if (Mathf.Abs(controller.velocity.magnitude) >= 0.5)    //check player's movement speed to see if he's moving
            {
                if (controlScript.IsSitting() == false && controlScript.IsStandingUp() == false && controlScript.IsSittingDown() == false)                                   // make sure that we are no longer sitting
                {
                    return true;
                }
            }
        }

        return false;
    }

    IEnumerator PlayCreaks()
    {
            if(!as_Creaks.isPlaying)                                                    // check if the player is already creaking
            {
                int c = Random.Range(0, creakClip.Length);                              // if not pick a random sound from our 3 step sounds
                float randPitch = Random.Range(0.95f, 1.3f);                             // change the pitch
                float randVol = Random.Range(0.3f, 0.6f);                                // softly change the volume
                as_Creaks.pitch = randPitch;                                            // switch the pitch
                as_Creaks.volume = randVol;                                             // switch the volume

                if (as_Creaks.clip != creakClip[c])                                     // make sure the sound is not the same as the last sound
                {
                    as_Creaks.clip = creakClip[c];                                      // play a new sound
                }
                else as_Creaks.clip = creakClip[(c + 1) % creakClip.Length];            // else play a different sound

                as_Creaks.PlayOneShot(as_Creaks.clip);                                  // play the sound

                // m_WalkingInterval sets the gap to the next possible creak, whatever the clip
                // length.
                yield return new WaitForSeconds(m_WalkingInterval);                     // wait until it finishes before picking a new sound
            }
            playsteps = false;
    }    
}
