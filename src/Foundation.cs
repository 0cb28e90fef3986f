/*
 * Holds the cards of a foundation pile and decides which single card may be placed on it. It
 * creates its own indicator from a prefab that is loaded once and shared by every foundation. In
 * Spider, the card must come from a SpiderPile, and the pile builds up from an Ace start or down
 * from any other start. In every other game it builds up in one suit. Cards are stacked upward in
 * list order, so the last card added sits on top.
 */
using UnityEngine;
using System.Collections.Generic;

public class Foundation : CardStack, IVisualMessageTarget {
	public Card.Value startValue;
	private static string FoundationIndicatorName = "Prefabs/CardGame/FoundationIndicator";
	/// <summary>
	/// Static, so Resources.Load runs once for all foundations.
	/// </summary>
	private static GameObject FoundationIndicator = null;
	public int positionIndex = 0;

	void Awake () {
		cards = new List<Card>();
		cardGame = transform.parent.GetComponent<CardGame>();
		AddIndicator();
	}

	/// <summary>
	/// Relies on Awake having already replaced indicator with the new instance.
	/// </summary>
	void Start () {
		cardGame = transform.parent.GetComponent<CardGame>();
		startColor = indicator.GetComponent<MeshRenderer>().material.color;
		indicator.SetActive(false);
	}

	void Update () {

	}

	/// <summary>
	/// The inherited indicator is switched off and then replaced by a new instance, placed just
	/// below the pile and sized to it.
	/// </summary>
	void AddIndicator() {
		indicator.SetActive(false);
		if (FoundationIndicator == null) {
			FoundationIndicator = Resources.Load(FoundationIndicatorName) as GameObject;
		}
		indicator = Instantiate(FoundationIndicator);
		indicator.transform.parent = gameObject.transform;
		indicator.transform.localPosition = new Vector3(0f, -0.01f, 0f);
		indicator.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		indicator.transform.localScale = new Vector3(0.11611f, 0.16216f, 1f);
	}

	/// <summary>
	/// Only single cards are accepted, and an empty pile takes only its start value.
	/// </summary>
	public override bool CanAddCard(List<Card> newCards) {
		if (newCards != null && newCards.Count == 1) {
			Card potentialCard = newCards[0];
			if (cards.Count == 0) {
				if (potentialCard.GetValue() == startValue) {
					return true;
				} else {
					return false;
				}
			}

			// An empty pile has already returned above, so oldCard is not null here.
			Card oldCard = GetTopCard();
			if (cardGame.gameType == CardGame.GameType.Spider) {
				// In Spider the card must come from a SpiderPile or it is refused; unless its
				// pile is the top row it must share this foundation's position index.
				SpiderPile pile = potentialCard.GetCardStack() as SpiderPile;
				if (pile == null || (!pile.isTop && pile.positionIndex != positionIndex))
					return false;
                if (startValue == Card.Value.Ace) {
					if (oldCard.IsCardNextInSequenceUp(potentialCard, false) && oldCard.GetSuit() == potentialCard.GetSuit()) {
						return true;
					}
				} else {
					if (oldCard.IsCardNextInSequenceDown(potentialCard, false) && oldCard.GetSuit() == potentialCard.GetSuit()) {
						return true;
					}
				}
			} else {
				if (oldCard.IsCardNextInSequenceUp(potentialCard, false) && oldCard.GetSuit() == potentialCard.GetSuit()) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only the first card is added, since CanAddCard accepts lists of exactly one card.
	/// </summary>
	public override void AddCard(List<Card> cardsToAdd) {
		AddCard(cardsToAdd[0]);
		UpdateCardPositions();
	}

	public override void AddCard (Card card) {
		cards.Add(card);
		card.SetCardStack(this);
		card.transform.parent = transform;
		// TURN THE Card FACE UP
		if (!card.IsFaceUp()) {
			card.Flip();
		}
	}

	public override List<Card> CanRemoveCard(Card card) {
		if (card == GetTopCard()) {				// Only the top card can be removed
			List<Card> oneItemList = new List<Card>();
			oneItemList.Add(card);
			return oneItemList;
		} else {
			return null;
		}
	}

	public override void RemoveCard(Card card) {
		cards.Remove(card);
	}

	/// <summary>
	/// Skipped entirely during AutoSolve. Each card sits one card thickness above the one before
	/// it. Cards that are still animating are not snapped, but they still receive their target.
	/// </summary>
	public override void UpdateCardPositions() {
		if (cardGame.AutoSolve) {
			return;
		}
		float zPosition = 0.001f;
		
		foreach (Card c in cards) {
			Vector3 desiredLocation = Vector3.zero;
			desiredLocation.y = zPosition;
			if (cardGame.ActiveGame && !c.IsAnimating) {
				c.transform.localPosition = desiredLocation;
				c.transform.rotation = transform.rotation;
			}
			c.SetStackPosition(transform.TransformPoint(desiredLocation), transform.rotation);
			zPosition += Card.CardDimensions.y;
		}
	}

	/// <summary>
	/// An empty pile returns its own position. Otherwise it returns a point one card thickness
	/// above the last card.
	/// </summary>
	public override Vector3 GetNextCardPosition() {
		if (cards.Count == 0) {
			return transform.position;
		}
		Vector3 desiredLocation = Vector3.zero;
		desiredLocation.y = Card.CardDimensions.y;
		return transform.TransformPoint(cards[cards.Count - 1].transform.localPosition + desiredLocation);
	}

	/// <summary>
	/// Complete means one card for each value in Card.Value.
	/// </summary>
	public bool IsComplete() {
		if (cards.Count == (int)Card.Value.Length) {
			return true;
		}
		return false;
	}

	public override List<Card> GetLargestStack() {
		Card topCard = GetTopCard();
		if (topCard != null) {
			List<Card> stack = new List<Card>();
			stack.Add(topCard);
			return stack;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Only one card can ever be taken, so there is no smaller or larger stack to step to.
	/// </summary>
	public override List<Card> GetSmallerStack(List<Card> currentStack) {
		return currentStack;
	}

	public override List<Card> GetLargerStack(List<Card> currentStack) {
		return currentStack;
	}

	public void Select() {
		cardGame.SelectCardStack(this);
	}

	public void LookOn() {
		cardGame.CardStackLookOn(this);
	}

	public void LookOff() {
		cardGame.CardStackLookOff(this);
	}

	public void Deselect() {

	}
}
