using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds one index entry and one world collider per clue, linked into a wrapping up/down d-pad
/// list.
/// </summary>
public class ClueTOC : MonoBehaviour {

	public RectTransform startPos;
	public float spacing;
	public Transform colliderParent;
	public float colliderX = 0.4f;

	public GameObject clueIndexPrefab;
	public GameObject clueIndexColliderPrefab;
	public float colliderZ;

	bool hasPopulated = false;

	void Awake () {
		SetupIndex();
	}

	public void SetupIndex() {

		// Guarded so calling SetupIndex again after Awake does not duplicate entries.
		if (!hasPopulated) {

			List<ClueData> clues = ClueManager.GetClues();

			GameObject first = null;
			GameObject last = null;

			Vector3 pos = startPos.anchoredPosition3D;
			foreach (ClueData d in clues) {
				GameObject go = Instantiate(clueIndexPrefab);
				go.transform.parent = startPos.transform.parent;
				go.GetComponent<RectTransform>().localScale = Vector3.one;
				go.GetComponent<RectTransform>().anchoredPosition3D = pos;
				go.GetComponent<PageOptionToggle>().SetClue(d);
				go.GetComponent<PageOptionToggle>().pageInput = GetComponent<PageInput>();

				if (first == null) {
					first = go;
				} else {
					last.GetComponent<DPADTarget>().downObject = go;
					go.GetComponent<DPADTarget>().upObject = last;
				}
				go.GetComponent<DPADTarget>().leftObject = null;
				go.GetComponent<DPADTarget>().rightObject = null;
				last = go;

				// Each entry goes one spacing further on y; a negative spacing lists downward.
				pos.y += spacing;

				GameObject collider = Instantiate(clueIndexColliderPrefab);
				collider.GetComponent<PageOptionToggle>().label = go.GetComponent<PageOptionToggle>().label;
				collider.GetComponent<PageOptionToggle>().toggleSprite = go.GetComponent<PageOptionToggle>().toggleSprite;

				collider.transform.parent = colliderParent;
				Vector3 localPos = new Vector3(colliderX, 0f, colliderZ);
				collider.transform.localPosition = localPos;
				Vector3 worldPos = collider.transform.position;
				// The collider keeps its local x/z offset but takes the entry's world height so
				// the two line up.
				collider.transform.position = new Vector3(worldPos.x, go.transform.position.y, worldPos.z);
				collider.GetComponent<PageOptionToggle>().clueID = d.ID;
				collider.GetComponent<PageOptionToggle>().pageInput = GetComponent<PageInput>();
				collider.GetComponent<PageOptionToggle>().enabled = true;
			}
			// Closes the loop: up from the first reaches the last and down from the last reaches
			// the first. An empty clue list throws here since first stays null.
			first.GetComponent<DPADTarget>().upObject = last;
			last.GetComponent<DPADTarget>().downObject = first;

			GetComponent<PageInput>().startingHighlight = first;
			GetComponent<PageInput>().currentHighlight = first;
			hasPopulated = true;
		}
	}

	void Start () {

	}

	void Update () {
	}
}
