/*
 * Pushes the player's motion onto two curtains as a draft. Start takes both curtains from the
 * CurtainManager object. Each frame, a curtain within maxDist of the player gets the
 * CharacterController velocity, scaled by velocityModifier, as its playerInfluence. The sound flag
 * is then set from the two results.
 */
using UnityEngine;



public class CurtainPlayerDraft : MonoBehaviour {




	/// <summary>
	/// Needs at least two slots, since Start writes indices 0 and 1 and every check reads them.
	/// </summary>
	public CurtainSetUp[] curtains;
	public float maxDist;

	CharacterController cc;

	[Tooltip("0-1 for reduction, above 1 for amplification.")]
	public float velocityModifier;

	// Use this for initialization
	void Start () {

		// Overwrites whatever was assigned in the Inspector, so the CurtainManager's first two
		// entries are the curtains that react.
		curtains[0] = GameObject.Find ("CurtainManager").GetComponent<CurtainManager> ().curtains [0].curtainSetUp;
		curtains [1] = GameObject.Find ("CurtainManager").GetComponent<CurtainManager> ().curtains [1].curtainSetUp;
		cc = transform.GetComponent<CharacterController> ();
	
	}
	
	// Update is called once per frame
	void Update () {

		CheckFirstCurtain ();
		CheckSecondCurtain ();
		// The curtains' loop swells while the player's draft moves them.
		CurtainSound.playerMoving = curtains [0].playerInfluence != Vector3.zero || curtains [1].playerInfluence != Vector3.zero;

	}

	void CheckFirstCurtain() {


		// Distance is measured to the curtain's parent transform, not to the cloth object itself.
		float dist = Vector3.Distance (transform.position, curtains[0].transform.parent.transform.position);
		if (dist < maxDist) {
			// Only horizontal speed above 0.1 counts, so falling straight down leaves the curtain
			// still. Once moving, the full velocity is scaled, including y: velocity (2,0,0) with
			// modifier 0.5 gives influence (1,0,0).
			if (Mathf.Abs (cc.velocity.x) > 0.1f || Mathf.Abs (cc.velocity.z) > 0.1f) {
				curtains [0].playerInfluence = cc.velocity * velocityModifier;
			} else {
				curtains [0].playerInfluence = Vector3.zero;
			}
		} else {
			// Resetting out of range keeps the curtain from holding the last push after the player
			// walks away.
			curtains [0].playerInfluence = Vector3.zero;
		}




	}

	void CheckSecondCurtain() {


		float dist = Vector3.Distance (transform.position, curtains[1].transform.parent.transform.position);
		if (dist < maxDist) {
			if (Mathf.Abs (cc.velocity.x) > 0.1f || Mathf.Abs (cc.velocity.z) > 0.1f) {
				curtains [1].playerInfluence = cc.velocity * velocityModifier;
			} else {
				curtains [1].playerInfluence = Vector3.zero;
			}
		} else {
			curtains [1].playerInfluence = Vector3.zero;
		}





	}



}
