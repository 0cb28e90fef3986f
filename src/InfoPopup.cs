/*
 * Drives a text popup that can step through a queue of messages. Setup pushes the popup onto a
 * static stack, and only the popup on top reacts in Update. A timeout or a Return press shows the
 * next queued text. When the queue is empty, the popup pops itself, is marked for destruction
 * unless Permanent, and plays its hide animation. OnHidden then destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


// A popup with text information on it
public class InfoPopup : MonoBehaviour
{

	public Text label;
	/// <summary>
	/// A duration of 0 or less means no automatic advance; only Return continues.
	/// </summary>
	private float duration;
	private float startDuration;
	private List<string> texts;
	private bool shouldDestroy = false;

	private bool Permanent { get; set; }



	void Start ()
	{
		GetComponent<Animator> ().SetBool ("Show", true);
	}

	// Hide the message
	private void Hide ()
	{
		GetComponent<Animator> ().SetBool ("Show", false);
	}

	// Show the message
	private void Show ()
	{
		GetComponent<Animator> ().SetBool ("Show", true);
	}

	// Update is called once per frame
	private void Update ()
	{
		if (!IsActivePopup ()) {
			return;
		}
		if (duration > 0) {
			duration -= Time.deltaTime;
			if (duration <= 0) {
				OnContinue ();
			}
		}

		// One Return advances only one popup, even when the next one updates later this frame.
		if (Input.GetKeyDown (KeyCode.Return) && returnFrame != Time.frameCount) {
			returnFrame = Time.frameCount;
			OnContinue ();
		}
	}

	private void OnContinue ()
	{
		// A single-text setup leaves texts null, so the first continue closes the popup.
		if (texts != null && texts.Count > 0) {
			label.text = texts [0];
			texts.RemoveAt (0);
			duration = startDuration;

		} else {
			// Safe to pop blindly here, because OnContinue runs only from Update after
			// IsActivePopup has confirmed this popup is on top.
			activePopups.Pop ();
			if (!Permanent) {
				// Destruction is deferred to OnHidden so the hide animation can finish first.
				shouldDestroy = true;
			}

			Hide ();

		}
	}

	public void OnHidden ()
	{
		if (shouldDestroy) {
			Destroy (gameObject);
		}
	}

	private void FacePlayer ()
	{
		GameObject player = GameObject.FindGameObjectWithTag (Tags.Player);
		transform.LookAt (player.transform.position);
	}


	public void SetupPopup (String text, bool facePlayer = true, float _duration = 0f)
	{
		label.text = text;
		duration = _duration;
		startDuration = _duration;

		if (facePlayer) {

		}
		activePopups.Push (this);
	}

	public void SetupPopup (List<string> _texts, bool facePlayer = true, float _duration = 0f)
	{
		// The list is copied so the caller's list is not consumed. It needs at least one entry,
		// because texts[0] on an empty list throws.
		texts = new List<string> (_texts);
		label.text = texts [0];
		texts.RemoveAt (0);
		duration = _duration;
		startDuration = _duration;

		if (facePlayer) {

		}
		activePopups.Push (this);
	}

	private static Stack<InfoPopup> activePopups = new Stack<InfoPopup> ();
	/// <summary>
	/// Shared by all popups, so a single Return keypress is consumed once across them.
	/// </summary>
	private static int returnFrame = -1;

	public bool IsActivePopup ()
	{
		if (activePopups.Count <= 0) {
			return false;
		}
		// Reference comparison with the top of the stack; popups underneath wait until those above
		// pop.
		return this == activePopups.Peek ();
	}

}
