/*
 * Holds one card move's data: its kind, source and target stacks, moved cards, deck and discard
 * lists, score change and text.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardGameMove {
	public enum MoveType
	{
		Regular,
		Draw
	}

	public MoveType moveType;
	public CardStack source;
	public CardStack target;
	public List<Card> cards;
	public List<Card> currentDeck;
	public List<Card> currentDiscard;
	public Card cardFlip;
	public int existingWaste;
	public bool deckRefresh;
	public int scoreChange;
	public string text;
}
