/*
 * Runs a single spider-style pile whose indicator turns red on look. It accepts a card one above
 * or one below its top card and only ever gives up that top card. Cards are laid out in local
 * space, one card-height apart in y, and a face-down top is flipped without animation. Unlike
 * Pile, cardGame is fetched in Start, so it is not available during Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpiderPile : Pile, IVisualMessageTarget {

	public bool isTop;
	public int positionIndex;

	void Awake(){
		cards = new List<Card>();
		startColor = indicator.GetComponent<MeshRenderer>().material.color;
	}

	void Start(){
		cardGame = transform.parent.GetComponent<CardGame>();
	}
	
	void Update () {

	}

	
	/// <summary>
	/// An empty pile accepts nothing. Otherwise the first moving card may go either up or down by
	/// one, checked with the second argument set to true.
	/// </summary>
	public override bool CanAddCard (List<Card> newCards){
		
		if (newCards != null && newCards.Count > 0){
			Card newBottomCard = newCards[0];

			// Cannot put cards on top of empty spaces
			if (cards.Count == 0){
				return false;
			}

			Card topCard = GetTopCard();
			if (topCard.IsCardNextInSequenceDown(newBottomCard,true) ||
			    topCard.IsCardNextInSequenceUp(newBottomCard,true)){
				return true;
			}
		}
		
		return false;
		
	}

	
	public override void AddCard(List<Card> cardsToAdd){
		foreach (Card c in cardsToAdd){
			AddCard(c);
		}
		UpdateCardPositions();
	}

	public override void AddCard(Card card){
		cards.Add(card);
		card.SetCardStack(this);
		card.transform.parent = transform;
	}

	/// <summary>
	/// Positions are local and step only in y, so a pile with three cards places them at 0, 1 and 2
	/// card-heights. SetStackPosition receives the same points converted to world space.
	/// </summary>
	public override void UpdateCardPositions(){
		if (cards.Count == 0){
			return;
		}
		
		float reverser = 0f;

		float depthReverser = 0.001f;

		Vector3 cardStackIncrementer = Vector3.zero;
		cardStackIncrementer.y = Card.CardDimensions.y;
		  
		Vector3 currentPosition = Vector3.zero;
		foreach (Card c in cards){
			c.transform.localPosition = currentPosition;
			c.SetStackPosition(transform.TransformPoint(currentPosition), transform.rotation);
			currentPosition += cardStackIncrementer;
		}
		// Check if the next up card needs flipping
		if (GetTopCard().IsFaceUp() == false){
			GetTopCard().Flip();
		}
		
	}

	
	public override Vector3 GetNextCardPosition (){
		if (cards.Count == 0){
			return transform.position;
		}
		
		Vector3 cardStackIncrementerFaceUp = Vector3.zero;
		cardStackIncrementerFaceUp.y = Card.CardDimensions.y;

		// Returns one step above the top card's local position, converted to world space.
		return transform.TransformPoint(cards[(cards.Count-1)].transform.localPosition + cardStackIncrementerFaceUp);
	}

	
	public override List<Card> CanRemoveCard(Card card){
		Debug.Log("Pile - can remove card");
		if (card == GetTopCard()){
			List<Card> cardStack = new List<Card>();
			cardStack.Add(card);
			return cardStack;
		}
		
		return null;
	}

	/// <summary>
	/// Like Pile, drops the card and all cards above it, then flips a face-down new top at once.
	/// </summary>
	public override void RemoveCard(Card card){
		int cardIndex = cards.IndexOf(card);
		for (int i = (cards.Count-1); i >= cardIndex; i--){
			cards.RemoveAt(i);
		}
		if (cards.Count > 0){
			Card topCard = GetTopCard();
			if(!topCard.IsFaceUp()){
				topCard.Flip();
			}
		}
		UpdateCardPositions();
	}


	public void Select(){
		cardGame.SelectCardStack(this);
	}
	
	public void LookOn(){
		indicator.GetComponent<MeshRenderer>().material.color = Color.red;
	}
	
	public void LookOff(){
		indicator.GetComponent<MeshRenderer>().material.color = startColor;
	}
	
	public void Deselect(){

	}
}
