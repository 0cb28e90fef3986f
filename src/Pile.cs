/*
 * Runs a tableau column for Klondike-style, Yukon and FreeCell rules. Cards are listed bottom to
 * top. CanAddCard and CanRemoveCard apply the rules. AddCard and RemoveCard change the list and
 * then call UpdateCardPositions, which fans the cards out and flips a face-down top card. The
 * stack-navigation methods let a selection step through the removable runs. Look and select
 * messages are forwarded to the owning CardGame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pile : CardStack, IVisualMessageTarget {

	private static string PileIndicatorName = "Prefabs/CardGame/PileIndicator";
	private static GameObject PileIndicator;

	/// <summary>
	/// The indicator is created here and only hidden in Start, so startColor can be read from its
	/// material first.
	/// </summary>
	void Awake(){
		cards = new List<Card>();

		AddIndicator();
		startColor = indicator.GetComponent<MeshRenderer>().material.color;

		cardGame = transform.parent.GetComponent<CardGame>();
	}

	void Start(){
		indicator.SetActive(false);
	}

	void Update () {

	}

	/// <summary>
	/// Only the first card of the moving run is checked. An Ace is refused unless the game is
	/// Yukon. A King, or any card in FreeCell, may start an empty pile. Otherwise the card must be
	/// one below the top card and of the other colour; for example, a red 8 accepts a black 7.
	/// </summary>
	public override bool CanAddCard (List<Card> newCards){

		if (newCards != null && newCards.Count > 0){
			Card card = newCards[0];


			// Kings and Aces are special cards in klondike
			// Any other pile in the game will only take Aces as the first card
			if (card.GetValue() == Card.Value.Ace && cardGame.gameType != CardGame.GameType.Yukon){
				return false;
			}


			if (card.GetValue() == Card.Value.King || cardGame.gameType == CardGame.GameType.FreeCell){
				if (cards.Count == 0){
					return true;
				}
			}

			if (cards.Count > 0){
				Card topCard = GetTopCard();

				if (topCard.IsCardNextInSequenceDown(card,false) &&  topCard.GetColor() != card.GetColor() ){
					return true;
				}
			}		
		}

		return false;
		
	}

	/// <summary>
	/// The current top card's animation is stopped before the new cards arrive, and the layout is
	/// recomputed once after all of them are added.
	/// </summary>
	public override void AddCard(List<Card> cardsToAdd){
		// First hide the top card
		if (cards.Count > 0){
			cards[(cards.Count-1)].KillAnimation();
		}

		foreach (Card c in cardsToAdd){
			AddCard(c);
		}
		UpdateCardPositions();
	}


	private void AddIndicator(){
		// On creation

		indicator.SetActive(false);
		if (PileIndicator == null){
			PileIndicator = Resources.Load(PileIndicatorName) as GameObject;
		}
		// The prefab is loaded once into the static field and shared, while each pile gets its own
		// instance parented under it.
		indicator = Object.Instantiate(PileIndicator);
		indicator.transform.parent = gameObject.transform;
		indicator.transform.localPosition = new Vector3(0f,-0.01f,0f);
		indicator.transform.localRotation = Quaternion.Euler(90f,0f,0f);
		indicator.transform.localScale = new Vector3(0.11611f,0.16216f,1);

	}

	public override void AddCard(Card card){

		cards.Add(card);
		card.SetCardStack(this);
		card.transform.parent = transform;
	}

	/// <summary>
	/// Face-up cards step three card-heights in y and a quarter of a thickness in z, and face-down
	/// cards step one height and a tenth. TransformVector applies the pile's rotation and scale.
	/// Cards still animating are not snapped, but their target is always recorded through
	/// SetStackPosition.
	/// </summary>
	public override void UpdateCardPositions(){

		if (cards.Count == 0 || cardGame.AutoSolve ){
			return;
		}

		float reverser = 1f;
		if (cardGame.flipZ){
			reverser = -1f;
		}

		// This is for the Y axis of the card - in a game with faces on both sides

		Vector3 cardStackIncrementerFaceUp = transform.TransformVector(new Vector3(0,Card.CardDimensions.y*3, Card.CardDimensions.z*0.25f));
		Vector3 cardStackIncrementerFaceDown = transform.TransformVector(new Vector3(0,Card.CardDimensions.y*1f,Card.CardDimensions.z*0.1f));

		Vector3 currentPosition = transform.TransformPoint(Vector3.zero);

		foreach (Card c in cards){

			if (cardGame.ActiveGame){
				if (!c.IsAnimating)
				{
					c.transform.position = currentPosition;
					c.transform.rotation = transform.rotation;
				}
			}
			c.SetStackPosition(currentPosition,transform.rotation);

			if (c.IsFaceUp()){
				currentPosition += cardStackIncrementerFaceUp;
			}else {
				currentPosition += cardStackIncrementerFaceDown;
			}
		}

		// Check if the next up card needs flipping
		if (GetTopCard().IsFaceUp() == false && !GetTopCard().IsAnimating && !GetTopCard().IsFlipping()){
			cardGame.TableauCardRevealed();

			GetTopCard().StartFlipAnimation();
		}

	}

	/// <summary>
	/// Always uses the face-up step from the top card's current world position, even while that
	/// card is still moving.
	/// </summary>
	public override Vector3 GetNextCardPosition (){

		float reverser = 1f;
		if (cardGame.flipZ){
			reverser = -1f;
		}


		if (cards.Count == 0){
			return transform.position;
		}

		Vector3 cardStackIncrementerFaceUp = transform.TransformVector(new Vector3(0,Card.CardDimensions.y*3, Card.CardDimensions.z*0.25f));
		Vector3 cardStackIncrementerFaceDown = transform.TransformVector(new Vector3(0,Card.CardDimensions.y*1f,Card.CardDimensions.z*0.1f));
		return (cards[(cards.Count-1)].transform.position + cardStackIncrementerFaceUp);

	}

	/// <summary>
	/// Example: with two cards already in the pile, i = 0 is one step above the top card and i = 2
	/// is three steps above. On an empty pile i = 0 is the pile origin.
	/// </summary>
	public override Vector3 GetNextCardPosition(int i)
	{

		float reverser = 1f;
		if (cardGame.flipZ){
			reverser = -1f;
		}

		Vector3 position;

		Vector3 cardStackIncrementerFaceUp = transform.TransformVector(new Vector3(0,Card.CardDimensions.y*3, Card.CardDimensions.z*0.25f));
		Vector3 cardStackIncrementerFaceDown = transform.TransformVector(new Vector3(0,Card.CardDimensions.y*1f,Card.CardDimensions.z*0.1f));

		if (cards.Count == 0){
			position = transform.position;
		} else {
			position = (cards[(cards.Count-1)].transform.position + cardStackIncrementerFaceUp);
		}

		return (position + cardStackIncrementerFaceUp * i);
	}


	
	/// <summary>
	/// Face-down cards return null. In FreeCell every card above the chosen one must pass the
	/// sequence check against the card below it and differ in colour, or the whole move is refused.
	/// Other modes return the chosen card and everything above it.
	/// </summary>
	public override List<Card> CanRemoveCard(Card card){

		if (card.IsFaceUp() || card.IsFlipping()){

			if (cardGame.gameType == CardGame.GameType.FreeCell){
				// In a game of free cell we need to be able to check the direction
				List<Card> cardStack = new List<Card>();
				cardStack.Add(card);
				int cIndex = cards.IndexOf(card);
				for (int i = (cIndex+1); i < cards.Count; i++){
					if (cards[i].IsCardNextInSequenceUp(cards[i-1],false) && (cards[i].GetColor() != cards[i-1].GetColor()) ){
						cardStack.Add(cards[i]);
					} else {
						return null;
					}
				}
				return cardStack;

			} else {
				List<Card> cardStack = new List<Card>();
				cardStack.Add(card);
				int cIndex = cards.IndexOf(card);
				for (int i = (cIndex+1); i < cards.Count; i++){
					cardStack.Add(cards[i]);
				}
				return cardStack;
			}
		}

		return null;
	}

	/// <summary>
	/// Removes the card and every card above it, then reveals the new top or tells the tutorial an
	/// empty slot opened.
	/// </summary>
	public override void RemoveCard(Card card){
		int cardIndex = cards.IndexOf(card);
		for (int i = (cards.Count-1); i >= cardIndex; i--){
			cards.RemoveAt(i);
		}
		if (cards.Count > 0){
			Card topCard = GetTopCard();
			if(!topCard.IsFaceUp()){
				topCard.StartFlipAnimation();
				if (cardGame.UseTutorial){
					cardGame.GetTutorial().CardRevealed(topCard);
				}
			}
		} else if (cardGame.UseTutorial){
			cardGame.GetTutorial().EmptySlotAvailable();
		}
		UpdateCardPositions();

	}

	/// <summary>
	/// Scans from the bottom, so the first face-up card with a valid run gives the longest run. In
	/// FreeCell a broken run makes the scan move up to the next card.
	/// </summary>
	public override List<Card> GetLargestStack(){
		foreach (Card c in cards){
			if (c.IsFaceUp() || c.IsFlipping()){
				// This is the top relevant card
				List<Card> output = CanRemoveCard(c);
				if (output != null){
					return output;
				}

			}
		}
		return null;

	}

	/// <summary>
	/// Walks upward from one above the current base and returns the next valid run. If there is
	/// none, the current stack is returned unchanged.
	/// </summary>
	public override List<Card> GetSmallerStack(List<Card> currentStack){
		Card currentTopCard = currentStack[0];
		int currentStackIndex = cards.IndexOf(currentTopCard);
		for (int i = (currentStackIndex+1); i < cards.Count; i++){
			if (cards[i].IsFaceUp()){
				List<Card> stack = CanRemoveCard(cards[i]);
				if (stack != null){
					return stack;
				}
			}
		}

		return currentStack;
	}
	
	
	/// <summary>
	/// Mirrors GetSmallerStack, walking downward toward the bottom card.
	/// </summary>
	public override List<Card> GetLargerStack(List<Card> currentStack){
		Card currentTopCard = currentStack[0];
		int currentStackIndex = cards.IndexOf(currentTopCard);
		for (int i = (currentStackIndex-1); i >= 0; i--){
			if (cards[i].IsFaceUp()){
				List<Card> stack = CanRemoveCard(cards[i]);
				if (stack != null){
					return stack;
				}
			}
		}
		
		return currentStack;
	}

	public void PlayRandomAnimation(){

		if (cards.Count == 0){
			return;
		}

		// Stays still while ghost cards are being shown on this pile.
		if (ghostCards != null && ghostCards.Count > 0){
			return;
		}

		GetTopCard().PlayAnimation();
	}


	public void Select(){
		cardGame.SelectCardStack(this);
		InputHandler.Instance.SetCursor(InputHandler.CursorType.Interaction);
	}

	public void LookOn(){

		cardGame.CardStackLookOn(this);
	}
	
	public void LookOff(){

		cardGame.CardStackLookOff(this);
	}

	public void Deselect(){

	}

	/// <summary>
	/// With zero or one card the pile counts as complete. Otherwise every card must be face up and
	/// one below the card beneath it, in the other colour.
	/// </summary>
	public override bool IsCompete(){
		if (cards.Count > 1){
			if (cards[0].IsFaceUp() == false){
				return false;
			}

			Card lastCard = cards[0];
			for (int i = 1; i < cards.Count; i++){
				if (cards[i].IsFaceUp() == false){
					return false;
				}
				if (cards[i-1].IsCardNextInSequenceDown(cards[i],false) == false || cards[i].GetColor() == cards[i-1].GetColor()){
					return false;
				}
			}

			return true;
		}
		return true;
	}
}
