/*
 * Builds a clue index once per instance. For each clue from ClueManager it places a UI entry one
 * spacing step from the previous entry and a matching 3D collider at the same world height. It
 * chains the entries up and down into a loop for DPAD navigation. The first entry becomes the
 * page's starting and current highlight. Awake runs the build, and hasPopulated makes any later
 * SetupIndex call do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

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

		if (!hasPopulated) {

			List<ClueData> clues = ClueManager.GetClues();

			GameObject first = null;
			GameObject last = null;

			Vector3 pos = startPos.anchoredPosition3D;
			foreach (ClueData clue in clues) {
				GameObject entry = Instantiate(clueIndexPrefab);
				entry.transform.parent = startPos.transform.parent;
				// Setting parent keeps the world scale, so local scale is reset to one to fit the
				// layout.
				entry.GetComponent<RectTransform>().localScale = Vector3.one;
				entry.GetComponent<RectTransform>().anchoredPosition3D = pos;
				entry.GetComponent<PageOptionToggle>().SetClue(clue);
				entry.GetComponent<PageOptionToggle>().pageInput = GetComponent<PageInput>();

				if (first == null) {
					first = entry;
				} else {
					last.GetComponent<DPADTarget>().downObject = entry;
					entry.GetComponent<DPADTarget>().upObject = last;
				}
				entry.GetComponent<DPADTarget>().leftObject = null;
				entry.GetComponent<DPADTarget>().rightObject = null;
				last = entry;

				// Each entry sits spacing further along anchored y than the one before, e.g. a
				// start y of 0 and a spacing of -30 give 0, -30, -60.
				pos.y += spacing;

				GameObject collider = Instantiate(clueIndexColliderPrefab);
				collider.GetComponent<PageOptionToggle>().label = entry.GetComponent<PageOptionToggle>().label;
				collider.GetComponent<PageOptionToggle>().toggleSprite = entry.GetComponent<PageOptionToggle>().toggleSprite;

				collider.transform.parent = colliderParent;
				Vector3 localPos = new Vector3(colliderX, 0f, colliderZ);
				collider.transform.localPosition = localPos;
				Vector3 worldPos = collider.transform.position;
				// Keeps the local x and z set from colliderX and colliderZ, and takes the entry's
				// world y so the collider lines up with its label.
				collider.transform.position = new Vector3(worldPos.x, entry.transform.position.y, worldPos.z);
				collider.GetComponent<PageOptionToggle>().clueID = clue.ID;
				collider.GetComponent<PageOptionToggle>().pageInput = GetComponent<PageInput>();
				collider.GetComponent<PageOptionToggle>().enabled = true;
			}
			// Joins the ends: up from the first goes to the last and down from the last goes to
			// the first; with a single clue the entry links to itself.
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
