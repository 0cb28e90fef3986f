/*
 * Plays overlapping furniture-moving sounds from the AudioSources on this object's children while
 * StartSound, or holding Y, has turned them on. Update starts one SoundLoopCrossfade coroutine at
 * a time. The first run plays a random source directly, and later runs wait half the current
 * clip's length before starting another source as a one-shot, so the clips overlap. StopSound, or
 * pressing U, stops the coroutine and resets the state, so the next start picks afresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveFurnitureSound : MonoBehaviour
{
    List<AudioSource> movingSounds = new List<AudioSource>();
    private int currentSource = -1;
    private int nextSource;

    private bool playSounds;
    private bool crossfading;
	// Use this for initialization
	void Start ()
    {
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            movingSounds.Add(gameObject.transform.GetChild(i).gameObject.GetComponent<AudioSource>());
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (playSounds && !crossfading)
        {
            // A new coroutine starts once the last one has ended, so one wait runs at a time.
            StartCoroutine(SoundLoopCrossfade());
        }

        // Holding Y calls StartSound every frame, which only sets the flag again.
        if (Input.GetKey(KeyCode.Y))
            StartSound();

        if (Input.GetKeyDown(KeyCode.U))
            StopSound();
	}

    IEnumerator SoundLoopCrossfade()
    {
        crossfading = true;
        Debug.Log(currentSource);

        // currentSource -1 marks a fresh start; StopSound resets it, and the first pick plays its
        // clip directly.
        if (currentSource == -1)
        {
            currentSource = Random.Range(0, movingSounds.Count);
            if (!movingSounds[currentSource].isPlaying)
            {
                movingSounds[currentSource].Play();
            }
        }
        else
        {
            // Half the current clip's length sets the overlap; for example, a 6 second clip starts
            // the next sound after 3 seconds.
            float timeToStart = movingSounds[currentSource].clip.length / 2;
            nextSource = Random.Range(0, movingSounds.Count);

            if (nextSource != currentSource)
            {
                currentSource = nextSource;
                yield return new WaitForSeconds(timeToStart);
                movingSounds[currentSource].PlayOneShot(movingSounds[currentSource].clip);
            }
            else
            {
                // A repeat pick uses the middle index instead: with 5 sources, (5 - 1) / 2 gives
                // 2.
                nextSource = (movingSounds.Count - 1) / 2;
                currentSource = nextSource;
                yield return new WaitForSeconds(timeToStart);
                movingSounds[currentSource].PlayOneShot(movingSounds[currentSource].clip);
            }
        }       
        crossfading = false;
    }

    public void StartSound()
    {
        playSounds = true;
    }

    public void StopSound()
    {
        StopAllCoroutines();
        crossfading = false;
        currentSource = -1;
        playSounds = false;
    }
}
