/*
 * Holds the turned-over stock cards. Players can never drop cards onto it, and they can only take
 * its top card. Every added card is forced face up and fanned left and upward. While the game is
 * active and current, the whole stack drifts back and forth along its local z axis.
 */
using UnityEngine;
using System.Collections.Generic;

public class Waste : CardStack {
	
	void Awake(){
		cards = new List<Card>();
		cardGame = transform.parent.GetComponent<CardGame>();
	}
	
	void Start(){
		if (indicator != null){
			indicator.SetActive(false);
		}

		UpdateDrift();
	}

	private float cardDriftTime = 0;
	private float cardDriftTimer = 0;
	private Vector3 cardDriftVelocity = Vector3.zero;

	/// <summary>
	/// Moves at cardDriftVelocity until the timer runs out, then UpdateDrift reverses direction, so
	/// the stack oscillates around its start.
	/// </summary>
	void Update () {
		if (cardGame.ActiveGame){
			if (cardGame.CurrentGame){
				cardDriftTimer -= Time.deltaTime;
				if (cardDriftTimer < 0){
					UpdateDrift();
				} else {
					transform.localPosition += cardDriftVelocity * Time.deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// The first call picks a random sign, a speed from 0.005 to 0.008 per second and a period from
	/// 1 to 2 seconds. Later calls only reverse. Example: a speed of 0.006 and a period of 1.5 give
	/// a swing of 0.009 each way.
	/// </summary>
	private void UpdateDrift(){
		if (cardDriftVelocity == Vector3.zero){
			float direction = (Random.Range(-1f,1f) > 0) ? 1f : -1f;
			float velocity = Random.Range(0.005f,0.008f);
			cardDriftVelocity = new Vector3(0f,0f,velocity) * direction;

			cardDriftTime = Random.Range(1f,2f);
		} else {
			cardDriftVelocity *= -1f;
		}
		cardDriftTimer = cardDriftTime;
	}
	
	public override bool CanAddCard (List<Card> newCards){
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
		if (!card.IsFaceUp()){
			card.Flip();
		}
		card.transform.parent = transform;
	}

	/// <summary>
	/// Inserted at index 0, so it lies under every existing card. It is reactivated because cards
	/// coming back may have been hidden.
	/// </summary>
	public void AddCardToBottom(Card card){
		cards.Insert(0,card);
		card.SetCardStack(this);
		card.gameObject.SetActive(true);
		if (!card.IsFaceUp()){
			card.Flip();
		}
		card.transform.parent = transform;
	}

	/// <summary>
	/// Indexing an empty list throws, so callers need at least one card in the stack.
	/// </summary>
	public Card GetBottomCard(){
		return cards[0];
	}
	
	/// <summary>
	/// Each card is offset 0.3 widths in negative x and three heights in y from the previous one.
	/// Unlike Pile, rotation is reset in local space.
	/// </summary>
	public override void UpdateCardPositions(){


		if (cardGame.AutoSolve ){
			return;
		}

		// This is for the Y axis of the card - in a game with faces on both sides
		
		Vector3 cardStackIncrementerFaceUp = transform.TransformVector(new Vector3(-Card.CardDimensions.x*0.3f,Card.CardDimensions.y*3, 0f));
		
		Vector3 currentPosition = transform.TransformPoint(Vector3.zero);
		foreach (Card c in cards){
			Vector3 position = Vector3.zero;

			if (cardGame.ActiveGame){
				if (!c.IsAnimating)
				{
					c.transform.position = currentPosition;
					c.transform.localRotation = Quaternion.identity;
				}
			}
			c.SetStackPosition(currentPosition, transform.rotation);
			currentPosition += cardStackIncrementerFaceUp;

		}
		
	}

	public override List<Card> CanRemoveCard(Card card){
		if (card == GetTopCard()){
			List<Card> cardStack = new List<Card>();
			cardStack.Add(card);
			return cardStack;
		}

		return null;
	}
	
	public override void RemoveCard(Card card){
		cards.Remove(card);
		UpdateCardPositions();
	}

	/// <summary>
	/// Returns a copy and empties the list, but leaves each card's parent, stack reference and
	/// position untouched.
	/// </summary>
	public List<Card> Flush(){
		List<Card> cardsToReturn = new List<Card>(cards);
		cards.Clear();
		return cardsToReturn;
	}
	
	public override List<Card> GetLargestStack(){
		Card currentTopCard = GetTopCard();
		if (currentTopCard != null){
			List<Card> stack = new List<Card>();
			stack.Add(currentTopCard);
			return stack;
		}
		
		return null;
		
	}
	
	public override List<Card> GetSmallerStack(List<Card> currentStack){
		return currentStack;
	}
	
	
	public override List<Card> GetLargerStack(List<Card> currentStack){
		return currentStack;
	}

	/// <summary>
	/// Only the top card is highlighted, and only when it is face up.
	/// </summary>
	public override void HighlightStack(){

		foreach (Card c in cards){
			if (c.IsFaceUp()){

				if (c == GetTopCard()){
					c.Hightlight();
				}
			}
		}
	}


}
