/*
 * Collects the child AudioSources in Start and runs SoundLoopCrossfade once. While currentSource
 * is 0, as it is at start, the coroutine plays a random child source directly. Otherwise it waits
 * half the current clip's length and then plays another source as a one-shot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TreesRustle : MonoBehaviour
{
    List<AudioSource> movingSounds = new List<AudioSource>();
    private int currentSource;
    private int nextSource;
    private bool playSounds = true;

	// Use this for initialization
	void Start ()
    {
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            movingSounds.Add(gameObject.transform.GetChild(i).gameObject.GetComponent<AudioSource>());
        }

        StartCoroutine(SoundLoopCrossfade());
	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    IEnumerator SoundLoopCrossfade()
    {    
        if (currentSource == 0)
        {
            currentSource = UnityEngine.Random.Range(0, movingSounds.Count);
            if (!movingSounds[currentSource].isPlaying)
            {
                movingSounds[currentSource].Play();
            }
        }
        else
        {
            float timeToStart = movingSounds[currentSource].clip.length / 2;
            // The upper bound is exclusive, so the pick is among all but the last source; with 4
            // sources it gives 0 to 2.
            nextSource = UnityEngine.Random.Range(0, movingSounds.Count - 1);

            if (nextSource != currentSource)
            {
                currentSource = nextSource;
                yield return new WaitForSeconds(timeToStart);
                movingSounds[currentSource].PlayOneShot(movingSounds[currentSource].clip);
            }
            else
            {
                // A repeat pick falls back to the middle index, (Count - 1) / 2, which is 1 with 4
                // sources.
                nextSource = (movingSounds.Count - 1) / 2;
                currentSource = nextSource;
                yield return new WaitForSeconds(timeToStart);
                movingSounds[currentSource].PlayOneShot(movingSounds[currentSource].clip);
            }
        }       
    }
}
