using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveFurnitureSound : MonoBehaviour
{
    List<AudioSource> movingSounds = new List<AudioSource>();
    private int currentSource;
    private int nextSource;

    private bool playSounds;
	// Use this for initialization
	void Start ()
    {
        // Every child is added, so each one needs an AudioSource.
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            AudioSource obj = gameObject.transform.GetChild(i).gameObject.GetComponent<AudioSource>();
            movingSounds.Add(obj);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (playSounds)
        {
            // A new coroutine starts on each frame that playSounds is true, so several waits can
            // run side by side.
            StartCoroutine(SoundLoopCrossfade());
        }

        // Y starts and U stops the sounds from the keyboard.
        if (Input.GetKey(KeyCode.Y))
            StartSound();

        if (Input.GetKeyDown(KeyCode.U))
            StopSound();
	}

    IEnumerator SoundLoopCrossfade()
    {
        Debug.Log(currentSource);

        // currentSource 0 marks a fresh start; StopSound resets it, and the first pick plays its
        // clip directly.
        if (currentSource == 0)
        {
            // The int Random.Range excludes Count-1, so with four children only indices 0 to 2
            // come up.
            currentSource = Random.Range(0, movingSounds.Count - 1);
            if (!movingSounds[currentSource].isPlaying)
            {
                movingSounds[currentSource].Play();
            }
        }
        else
        {
            // The next clip starts halfway through the current one, e.g. a 4 s clip hands over
            // after 2 s.
            float timeToStart = movingSounds[currentSource].clip.length / 2;
            nextSource = Random.Range(0, movingSounds.Count - 1);

            if (nextSource != currentSource)
            {
                currentSource = nextSource;
                yield return new WaitForSeconds(timeToStart);
                movingSounds[currentSource].PlayOneShot(movingSounds[currentSource].clip);
            }
            else
            {
                // On a repeated pick this falls back to the middle index, e.g. 1 with four
                // children.
                nextSource = (movingSounds.Count - 1) / 2;
                currentSource = nextSource;
                yield return new WaitForSeconds(timeToStart);
                movingSounds[currentSource].PlayOneShot(movingSounds[currentSource].clip);
            }
        }       
    }

    public void StartSound()
    {
        playSounds = true;
    }

    public void StopSound()
    {
        currentSource = 0;
        playSounds = false;
    }
}
