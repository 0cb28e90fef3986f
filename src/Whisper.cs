/*
 * Every stagger seconds, moves this object 1.5 units behind the player and plays its
 * OSPAudioSource.
 */
using UnityEngine;
using System.Collections;

public class Whisper : MonoBehaviour
{
    OSPAudioSource clock;
    public int stagger;
    bool clockRinging;
    GameObject player;
	// Use this for initialization
	void Start()
    {
        player = GameObject.FindGameObjectWithTag(Tags.Player);
        clock = gameObject.GetComponent<OSPAudioSource>();
    }
	
	// Update is called once per frame
	void Update()
    {
        // The coroutine sets clockRinging and clears it after its wait, so only one runs at a
        // time.
        if(!clockRinging)
        {
            StartCoroutine("ringtheClock");
        }
	}

    IEnumerator ringtheClock()
    {
        clockRinging = true;
        yield return new WaitForSeconds(stagger);
        transform.position = player.transform.position + player.transform.forward * -1.5f;
        clock.Play();

        if(Application.isEditor)
        {
            Debug.Log("I'm playing!");
        }

        clockRinging = false;
    }
}
