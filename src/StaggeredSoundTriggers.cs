/*
 * Replays the attached OSPAudioSource forever, waiting either the fixed stagger or a random delay
 * between minTime and maxTime before each play.
 */
using UnityEngine;
using System.Collections;

public class StaggeredSoundTriggers : MonoBehaviour {

	public float stagger;
	public bool random;
	public float minTime;
	public float maxTime;
	private bool sourcePlaying = false;
	private OSPAudioSource source;

	// Use this for initialization
	void Start () {
		source = this.gameObject.GetComponent<OSPAudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		// The flag holds while a playSource coroutine waits, so only one delay is ever pending.
		if (sourcePlaying == false){
			StartCoroutine("playSource");
		}
	}

	private IEnumerator playSource(){
		sourcePlaying = true;

		float _stagger = stagger;
		if (random){
			_stagger = Random.Range(minTime,maxTime);
		}

		yield return new WaitForSeconds(_stagger);

		source.Play();
		sourcePlaying = false;
	}
}
