/*
 * Acts as a gaze target that highlights the game's fake deck and, when selected by a standing
 * player, teleports them to the linked TeleportArea and clears the deck highlights.
 */
using UnityEngine;

public class GameControl : MonoBehaviour, IVisualMessageTarget {
	
	public CardGame cardGame;
	public TeleportArea tp;
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public void Select() {
        // Needs a tagged Player that has a PlayerController.
        GameObject player = GameObject.FindGameObjectWithTag(Tags.Player);
        if (player.GetComponent<PlayerController>().IsStanding()) {
            player.GetComponent<PlayerController>().TeleportTo(tp, false);
            cardGame.deck.UnHighlightAllCards();
            cardGame.DehighlightFakeDeck();
        }
	}
	
	public void LookOn () {
		cardGame.HighlightFakeDeck();
	}
	
	public void LookOff () {
		cardGame.DehighlightFakeDeck();
	}
	
	public void Deselect () {
		
	}
}
