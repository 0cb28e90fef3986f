using UnityEngine;

public class DeckIdleAnimation : MonoBehaviour {

	public Material cardBackMaterial;

	// Use this for initialization
	void Start () {

		// Passing true includes inactive children so hidden cards also get the card back.
		Renderer[] cards = GetComponentsInChildren<Renderer> (true);
		for (int i = 0; i < cards.Length; i++) {
			// Both material slots get the back material, so either face of a card shows the back.
			cards [i].materials = new Material[] { 
				cardBackMaterial,
				cardBackMaterial
			};
		}

	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
