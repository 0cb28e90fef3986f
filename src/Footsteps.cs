/*
 * Plays alternating right and left footstep sounds while the parent CharacterController is
 * grounded, moving at 0.5 or more and not in a sitting state. The playsteps flag allows only one
 * PlayFootsteps coroutine at a time and blocks new steps until m_WalkingInterval has passed. The
 * MakeFootsteps methods switch the clip sets and move the audio mixer to the matching snapshot.
 */
using UnityEngine;
using System.Collections;

public class Footsteps : MonoBehaviour 
{
	public float m_WalkingInterval = 10f;
	/// <summary>
	/// right and left track which foot plays next. The first step uses the right clips.
	/// </summary>
	bool right = true;
	public AudioClip[] woodRightClips;
	public AudioClip[] woodLeftClips;
	public AudioClip[] marbleRightClips;
    public AudioClip[] marbleLeftClips;
    public AudioClip[] rugRightClips;
    public AudioClip[] rugLeftClips;
	public AudioClip[] rubbleRightClips;
	public AudioClip[] rubbleLeftClips;
    AudioClip[] currentRightClips;
    AudioClip[] currentLeftClips;
    AudioSource footsteps;  
    AudioClip currentClip;
    CharacterController controller;
	bool playsteps;
	bool left;
	PlayerController controlScript;
	
	public UnityEngine.Audio.AudioMixerSnapshot WoodSnapshot;
	public UnityEngine.Audio.AudioMixerSnapshot MarbleSnapshot;
	public UnityEngine.Audio.AudioMixerSnapshot RugSnapshot;
	public UnityEngine.Audio.AudioMixerSnapshot RubbleSnapshot;

	// Use this for initialization
	void Start () 
	{
		controller = gameObject.GetComponentInParent<CharacterController>();
		controlScript = gameObject.GetComponentInParent<PlayerController>();
		footsteps = gameObject.GetComponent<AudioSource>();
        // Wood is the starting surface. Both wood arrays must be non-empty, because the first
        // right clip is read at once.
        currentRightClips = woodRightClips;
		currentLeftClips = woodLeftClips;
        footsteps.clip = currentRightClips[0];
	}
	
	// Update is called once per frame
	void Update () 
	{

        if (controller.isGrounded == true && playsteps == false) 
        {
			if (Mathf.Abs (controller.velocity.magnitude) >= .5 && controlScript.IsSitting() == false && controlScript.IsStandingUp() == false && controlScript.IsSittingDown() == false)
			{
                
                playsteps = true;
				if (right == true)
				{
					right = false;
					left = true;
					StartCoroutine(PlayFootsteps(currentRightClips));
					
				}
				else
				{
					right = true;
					left = false;
					StartCoroutine(PlayFootsteps(currentLeftClips));

				}
			}
		}
	}

    /// <summary>
    /// Wood blends over 0.5 seconds and the other surfaces over 0.2. Only the clips for later steps
    /// change; a step already playing finishes.
    /// </summary>
    public void MakeFootstepsWood()
    {
        currentRightClips = woodRightClips;
        currentLeftClips = woodLeftClips;
		WoodSnapshot.TransitionTo(.5f);
    }

    public void MakeFootstepsMarble()
    {
        currentRightClips = marbleRightClips;
        currentLeftClips = marbleLeftClips;
		MarbleSnapshot.TransitionTo(.2f);
    }

	public void MakeFootstepsRug()
	{
		currentRightClips = rugRightClips;
        currentLeftClips = rugLeftClips;
		RugSnapshot.TransitionTo(.2f);
	}

	public void MakeFootstepsRubble()
    {
        currentRightClips = rubbleRightClips;
        currentLeftClips = rubbleLeftClips;
		RubbleSnapshot.TransitionTo(.2f);
    }

	/// <summary>
	/// Picks a random clip with random pitch and volume. If the pick is the clip just set, half its
	/// index is used instead. For example, index 5 becomes 2.
	/// </summary>
	IEnumerator PlayFootsteps (AudioClip[] footstepClip) 
    {

        // While the source is still playing, playsteps is reset at once and the next frame tries
        // again.
        if (footsteps.isPlaying == false) 
        { 
            int inputIndex = Random.Range(0, footstepClip.Length);
			float randPitch = Random.Range(.95f, 1.3f);
			float randVol = Random.Range(.5f, .6f);

			currentClip = footsteps.clip;

            footsteps.pitch = randPitch;
			footsteps.volume = randVol;
            if (currentClip != footstepClip[inputIndex])
            {
                footsteps.clip = footstepClip[inputIndex];
            } 
            else
            {
             
                footsteps.clip = footstepClip[inputIndex / 2];
            }
            
            footsteps.PlayOneShot(footsteps.clip);
        
	        yield return new WaitForSeconds(m_WalkingInterval);
		}
        // Running this after the wait lets Update start the next step.
        playsteps = false;
	}
}
