/*
 * A free cell holding at most one card. Awake creates the card list and an indicator from a prefab
 * loaded once and shared by all cells; Start finds the CardGame on the parent object. Cards added
 * one at a time are not repositioned until UpdateCardPositions runs, which the list overload does
 * once after all adds. Selection and look events are forwarded to CardGame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cell : CardStack, IVisualMessageTarget {
	private static string PileIndicatorName = "Prefabs/CardGame/PileIndicator";
	/// <summary>
	/// Static, so Resources.Load runs once for all cells.
	/// </summary>
	private static GameObject PileIndicator;

	void Awake () {
		cards = new List<Card>();
		AddIndicator();
		startColor = indicator.GetComponent<MeshRenderer>().material.color;
	}

	// Use this for initialization
	void Start () {
		indicator.SetActive(false);
		// The cell must be a child of the CardGame object.
		cardGame = transform.parent.GetComponent<CardGame>();
	}

	// Update is called once per frame
	void Update () {
	
	}

	void AddIndicator() {
		// Hides the inspector-assigned indicator before it is replaced by a fresh instance.
		indicator.SetActive(false);
		if (PileIndicator == null)
			PileIndicator = Resources.Load(PileIndicatorName) as GameObject;
		indicator = GameObject.Instantiate(PileIndicator);
		indicator.transform.parent = this.gameObject.transform;
		indicator.transform.localPosition = new Vector3(0,-0.01f,0);
		indicator.transform.localRotation = Quaternion.Euler(90,0,0);
		indicator.transform.localScale = new Vector3(0.11611f,0.16216f,1);
	}

	public override bool CanAddCard(List<Card> newCards) {

		// Accepts exactly one card and only when empty, e.g. a two-card run or a second card is
		// refused.
		if (newCards != null && newCards.Count == 1 && cards.Count == 0) {
			return true;
		}

		return false;
	}
	public override void AddCard(List<Card> cardsToAdd) {
		foreach(Card card in cardsToAdd) {
			AddCard (card);
		}
		UpdateCardPositions();
	}
	public override void AddCard(Card card) {

		cards.Add(card);
		card.SetCardStack(this);
		card.transform.parent = this.transform;
	}
	public override void UpdateCardPositions() {
		if (cards.Count == 0)
			return;
		
		Vector3 endAnimationOffset = Vector3.zero;
		endAnimationOffset.y = Card.CardDimensions.y;
		Vector3 offset = Vector3.zero;
		// Each card sits one card height further along local y, so the second card is at
		// CardDimensions.y. Cards are snapped there only in an active game and when not animating;
		// the stack position is always recorded.
		foreach (Card card in cards) {
			if (cardGame.ActiveGame) {
				if (!card.IsAnimating) {
					card.transform.localPosition = offset;
				}
			}
			card.SetStackPosition(transform.TransformPoint(offset), transform.rotation);
			offset += endAnimationOffset;
		}
	}

	public override Vector3 GetNextCardPosition() {
		if (cards.Count == 0) {
			return transform.position;
		}

		Vector3 offset = Vector3.zero;
		offset.y = Card.CardDimensions.y;
		// One card height beyond the top card's local position, converted to world space.
		return transform.TransformPoint(cards[cards.Count-1].transform.localPosition + offset);
	}

	/// <summary>
	/// Always offers just the given card, without checking that it is in this cell.
	/// </summary>
	public override List<Card> CanRemoveCard(Card card) {

		Debug.Log ("Pile - can remove card");

		List<Card> retval = new List<Card>();
		retval.Add (card);
		return retval;
	}
	public override void RemoveCard(Card card) {
		cards.Remove(card);
		UpdateCardPositions();
	}

	/// <summary>
	/// Unlike the base, returns a new one-card list, or null when empty.
	/// </summary>
	public override List<Card> GetLargestStack() {
		Card topCard = GetTopCard();
		if (topCard != null) {
			List<Card> retval = new List<Card>();
			retval.Add(topCard);

			return retval;
		}
		
		return null;
	}

	public override List<Card> GetSmallerStack (List<Card> currentStack) {
		return currentStack;
	}
	public override List<Card> GetLargerStack (List<Card> currentStack) {
		return currentStack;
	}

	public void Select(){cardGame.SelectCardStack(this);}
	
	public void LookOn(){cardGame.CardStackLookOn(this);}
	
	public void LookOff(){cardGame.CardStackLookOff(this);}
	
	public void Deselect(){

	}
}
