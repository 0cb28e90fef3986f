/*
 * Controls the card game's panel. Show and Hide fade each child that has a UIAlphaTween, and Hide
 * also turns the panel off once the fade is done. The panel also puts the score label at the
 * game's score anchor, sets the tutorial and score text, switches the auto-move button, and moves
 * back to its starting position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {

	public Text tutorialLabel;
	public Text scoreLabel;
	public GameObject autoMoveButton;
	public GameObject undoButton;
	public GameObject newGameButton;
	public CardGame cardGame;
	Vector3 startPosition;

	void Start () {
		scoreLabel.gameObject.transform.position = cardGame.scoreRoot.transform.position;
		scoreLabel.gameObject.transform.rotation = cardGame.scoreRoot.transform.rotation;
		// Stored so UpdatePosition can move the panel back here.
		startPosition = transform.position;
	}

	void Update () {
	}

	public void Show() {
		// The panel is turned on before the fades start, so the children are active while they
		// fade in.
		gameObject.SetActive(true);
		for (int i = 0; i < transform.childCount; i++) {
			UIAlphaTween a = transform.GetChild(i).GetComponent<UIAlphaTween>();
			if (a != null) {
				a.FadeIn(1f);
			}
		}
	}

	public void Hide() {
		for (int i = 0; i < transform.childCount; i++) {
			UIAlphaTween a = transform.GetChild(i).GetComponent<UIAlphaTween>();
			if (a != null) {
				a.FadeOut(1f);
			}
		}
		StartCoroutine(HideGameObject());
	}

	IEnumerator HideGameObject() {
		// Waits 0.25 s longer than the 1-second fade so the fade ends before the panel is turned
		// off.
		yield return new WaitForSeconds(1.25f);
		gameObject.SetActive(false);
	}

	public void SetAutoMoveActive(bool active) {
		autoMoveButton.SetActive(active);
	}

	public void ShowTutorialLabel(string text) {
		tutorialLabel.text = text;
		// The label's parent is shown together with the text, and ClearTutorialLabel hides it
		// again.
		tutorialLabel.transform.parent.gameObject.SetActive(true);
	}

	public void ClearTutorialLabel() {
		tutorialLabel.text = string.Empty;
		tutorialLabel.transform.parent.gameObject.SetActive(false);
	}

	public void HideScore() {
		scoreLabel.gameObject.SetActive(false);
	}

	public void UpdateScore(int score) {
		scoreLabel.text = score.ToString();
	}

	public void UpdatePosition() {
		transform.position = startPosition;
	}
}
