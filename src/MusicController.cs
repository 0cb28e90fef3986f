/*
 * Plays loading music until FadeToMainTheme, then keeps the main source cycling through the track
 * list with a 5 s gap, switching mixer snapshots for each mood. The object survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
using System;

public class MusicController : MonoBehaviour 
{
	public AudioSource mainSource;
	public AudioSource secondSource;
	public AudioSource loadingSource;
	public AudioMixerSnapshot beginning;
	public AudioMixerSnapshot musicRegular;
	public AudioMixerSnapshot calm;
	public AudioMixerSnapshot quiet;
	public AudioMixerSnapshot secondary;
	public List<AudioClip> tracks;
	bool nextQueued = false;

	bool inLoading = true;

	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
		beginning.TransitionTo (2f);
		musicRegular.TransitionTo (2f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( !inLoading )
		{
			if( !mainSource.isPlaying )
			{
				if( !nextQueued )
				{
					// IndexOf gives -1 for a clip not in the list, which maps to track 0; with 3
					// tracks, index 2 wraps to 0. The list must not be empty, or the modulo
					// divides by zero.
					int currIndex = tracks.IndexOf(mainSource.clip);
					currIndex = ((currIndex+1)%tracks.Count);
					mainSource.clip=tracks[currIndex];
					mainSource.PlayDelayed(5f);
				
					// This keeps the stopped source from being requeued each frame until isPlaying
					// turns true and clears the flag.
					nextQueued=true;
				}
			}
			else 
{
nextQueued=false;
}

		}

	}

	public void FadeToExcitement(int trackIndex=0)
	{
	    secondary.TransitionTo(3.5f);
	    secondSource.clip = tracks[trackIndex];
	    secondSource.Play();
	}


	// transition to the regular music theme! huzzah!
	public void FadeToMainTheme()
	{
	    calm.TransitionTo(3.5f);		
	    inLoading=false;

	    // Track 0 starts only if the main source is silent; otherwise Update continues from the
	    // current clip.
	    if( !mainSource.isPlaying )
	    {
        	mainSource.clip = tracks[0];
        	mainSource.Play();
        }
	}

	public void FadeToSilent()
	{
		quiet.TransitionTo(2f);		
	}

}
