/*
 * Lets the player shove a piece of furniture with a physics impulse, and freezes it while someone
 * sits on it. A touch pushes along the player's facing at the player's position. OnSit zeroes
 * velocity and makes the body kinematic; OnStand turns physics back on after two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LargeObjectPush : MonoBehaviour, IPlayerTouchTarget, ISeatMessageTarget
{

	private const int pushInterialValue = 4;

	public GameObject furnitureSoundObject;
	private MoveFurnitureSound furnitureSound;

	//states
	Vector3 startPosition;
	Quaternion startRotation;
	int pushActive;
	float pushTimer;
	Vector3 pushLocation;
	Vector3 directionalForce;

	//adjustments
	public float maxDistance = 1.0f;
	public float maxRotation = 180.0f;
	public float initialDeadTime = 0.5f;
	public float pushForce = 20f;
	public float maxSpeed = 1f;
	public float maxAngularSpeed = 1f;

	new Rigidbody rigidbody;

	bool sitting = false;
	// Use this for initialization
	void Start()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;

		rigidbody = GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		if (sitting)
			return;
	}

	public void PlayerTouch(GameObject player)
	{
		StartPush (player);
	}
	void StartPush(GameObject pusher)
	{
		if (sitting)
			return;

		directionalForce = pusher.transform.forward.normalized;
		directionalForce *= pushForce;
		// With pushForce 20 and the player facing +z, the impulse is (0,0,20) at the player's
		// position, so an off-centre touch also turns the body.
		rigidbody.AddForceAtPosition (directionalForce, pusher.transform.position, ForceMode.Impulse);
	}


	public void OnSit()
	{
		// Cancels a pending OnStandCo so that an earlier stand cannot unfreeze the object while it
		// is sat on.
		StopAllCoroutines();
		sitting = true;
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
	}

	public void OnStand()
	{
		StartCoroutine (OnStandCo ());
	}

	IEnumerator OnStandCo()
	{
		yield return new WaitForSeconds (2);
		sitting = false;
		rigidbody.isKinematic = false;
	}


}
