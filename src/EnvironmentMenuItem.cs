/*
 * Makes a world object act as a card-game action button: reset, auto-move to foundation, or undo.
 * Start takes per-object copies of the materials and dims their rim and emission colours. LookOn
 * and LookOff switch those colours and play the Open or Close animation from the mirrored point.
 * Update lights the ready material only after the Open state passes 60% of its length, and Reset
 * in Select needs the same threshold.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class EnvironmentMenuItem : MonoBehaviour, IEventSystemHandler, IVisualMessageTarget {

	public enum GameActionType {
		Reset,
		AutoFoundation,
		Undo
	}

	public TeleportArea targetTeleport;
	public GameActionType actionType;
	public new Renderer renderer;
	public Renderer[] additionalMeshes;
	public CardGame cardGame;
	public Animator highlightAnimator;
	public GameObject highlightGlow;
	public Renderer readyRenderer;
	Material readyMaterial;
	public Color highlightColor;
	List<Material> rimMaterials;
	List<Material> emissionMaterials;
	float emissive;
	public Color readyHighlightColor;
	Color lowColor;
	Color lowColorBifold;
	Color readyMaterialStartColor;

	void Start () {
		// Moves up to the grandparent at startup; Unity keeps the world position when it does so.
		transform.SetParent(transform.parent.parent);
		rimMaterials = new List<Material>();
		emissionMaterials = new List<Material>();
		// Reading renderer.material gives this renderer its own material instance, so colour
		// changes affect only this object.
		Material m = renderer.material;
		if (m.HasProperty("_RimColor")) {
			rimMaterials.Add(m);
			if (!OculusModeController.IsDaydreamActive()) {
				// Outside Daydream mode the highlight colour comes from the material's authored
				// rim colour; in Daydream mode the Inspector value is kept.
				highlightColor = m.GetColor("_RimColor");
			}
			m.SetColor("_RimColor", Color.black);
		}
		foreach (Renderer r in additionalMeshes) {
			m = r.material;
			if (m.HasProperty("_RimColor")) {
				rimMaterials.Add(m);
				m.SetColor("_RimColor", Color.black);
			}
			if (m.HasProperty("_EmissionColor")) {
				emissionMaterials.Add(m);
			}
		}
		if (highlightGlow != null) {
			highlightGlow.SetActive(false);
		}
		lowColor = new Color(0.1f, 0.1f, 0.1f);
		lowColorBifold = new Color(0.3f, 0.3f, 0.3f);
		// Only the second material slot of readyRenderer lights up.
		readyMaterial = readyRenderer.materials[1];
		if (!OculusModeController.IsDaydreamActive()) {
			readyHighlightColor = readyMaterial.GetColor("_EmissionColor");
		}
		readyMaterial.SetColor("_EmissionColor", lowColor);
		// The starting tint is stored so Update can restore it whenever the ready light is off.
		readyMaterialStartColor = readyMaterial.color;
		foreach (Material material in emissionMaterials) {
			material.SetColor("_EmissionColor", lowColorBifold);
		}
	}

	void Update () {
		AnimatorStateInfo info = highlightAnimator.GetCurrentAnimatorStateInfo(0);
		if (info.IsName("Open")) {
			// normalizedTime is the fraction of the clip played, so 0.6 means 60% through; after a
			// loop it goes above 1 and stays past the threshold.
			if (info.normalizedTime > 0.6f) {
				readyMaterial.SetColor("_EmissionColor", readyHighlightColor);
				readyMaterial.color = Color.white;
			} else {
				readyMaterial.SetColor("_EmissionColor", lowColor);
				readyMaterial.color = readyMaterialStartColor;
			}
		} else {
			readyMaterial.SetColor("_EmissionColor", lowColor);
			readyMaterial.color = readyMaterialStartColor;
		}
	}

	public void Select() {
		PlayerController pc = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();
		// Does nothing while cardGame has no current game and the player is not standing.
		if (!cardGame.CurrentGame && !pc.IsStanding()) {
			return;
		}
		switch (actionType) {
		case GameActionType.Reset:
			if (highlightAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open") && highlightAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.6f) {
				// A standing player is teleported to targetTeleport and the game is marked
				// inactive; a seated player gets the game reactivated and reset.
				if (pc.IsStanding()) {
					LookOff();
					cardGame.ActiveGame = false;
					pc.TeleportTo(targetTeleport, false);

				} else {
					cardGame.ActiveGame = true;
					cardGame.ResetGame();
				}
			}
			break;
		case GameActionType.AutoFoundation:
			cardGame.AutoMoveToFoundation();
			break;
		case GameActionType.Undo:
			// UndoMove is an iterator, so it has to be started as a coroutine to run.
			StartCoroutine(cardGame.UndoMove());
			break;
		}
	}

	public void LookOn() {
		PlayerController pc = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();
		// The highlight shows only when the game can be reset or the player is standing.
		if (cardGame.CanReset() || pc.IsStanding()) {
			foreach (Material m in rimMaterials) {
				m.SetColor("_RimColor", highlightColor);
			}
			foreach (Material m in emissionMaterials) {
				m.SetColor("_EmissionColor", readyHighlightColor);
			}
			if (highlightAnimator != null) {
				float t = highlightAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				t = Mathf.Clamp01(t);
				// Starts from the mirrored point, e.g. a Close that was 30% through makes Open
				// start at 70%.
				highlightAnimator.Play("Open", 0, 1f - t);
			}
			if (highlightGlow != null) {
				highlightGlow.SetActive(true);
			}
		}
	}

	public void LookOff() {
		foreach (Material m in rimMaterials) {
			m.SetColor("_RimColor", Color.black);
		}
		foreach (Material m in emissionMaterials) {
			m.SetColor("_EmissionColor", lowColorBifold);
		}
		if (highlightAnimator != null) {
			// Close is played only while Open is the current state, again from the mirrored point.
			if (highlightAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open")) {
				float t = highlightAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				t = Mathf.Clamp01(t);
				highlightAnimator.Play("Close", 0, 1f - t);
			}
		}
		if (highlightGlow != null) {
			highlightGlow.SetActive(false);
		}
	}

	public void Deselect() {
	}
}
