/*
 * Keeps a deck of Card objects split into a draw pile (containedCards, where index 0 is the top
 * card) and a discard pile. Generate creates the cards or reuses them, shuffles them and lays them
 * out. The game takes cards through GetTopCard and the lookup methods. When the draw pile runs
 * low, RefreshDeck moves the discard pile back in behind whatever draw cards remain. While the
 * owning CardGame is active and current, Update makes the deck drift back and forth. The deck also
 * handles gaze and D-pad highlighting and fades the indicator that marks an empty draw pile.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class Deck : MonoBehaviour, IDPADTarget, IVisualMessageTarget {
	public GameObject cardPrefab;
	public AudioSource deckShuffle;
	public GameObject indicator;
	public Material emptyMaterial;
	public Material highlightMaterial;

	/// <summary>
	/// Holds the indicator's own material from Awake, so that highlighting can switch to
	/// highlightMaterial and later restore this one.
	/// </summary>
	private Material regularMaterial;
	public Transform deskLocation;
	public CardStack upStack;
	public CardStack downStack;
	public CardStack rightStack;
	public CardStack leftStack;

	public GameObject upObject;
	public GameObject downObject;
	public GameObject rightObject;
	public GameObject leftObject;

	protected Vector3 cardDriftVelocity = Vector3.zero;
	
	protected Color startColor;
	
	/// <summary>
	/// The full set of cards made on the first Generate call. Later Generate calls reuse it instead
	/// of creating new objects.
	/// </summary>
	List<Card> cards;
	List<Card> containedCards;
	List<Card> discardedCards;
	
	CardGame cardGame;
	
	float cardDriftTime = 0;
	float cardDriftTimer = 0;
	
	/// <summary>
	/// Needs a parent that has a CardGame, because Update, AddCards and the highlight code all use
	/// cardGame without a null check.
	/// </summary>
	void Awake() {
		if (indicator != null) {
			startColor = indicator.GetComponent<MeshRenderer>().material.color;
			regularMaterial = indicator.GetComponent<MeshRenderer>().material;
		}
		cardGame = transform.parent.GetComponent<CardGame>();
	}
	
	void Start () {
		UpdateDrift();
		
		if (indicator != null) {
			indicator.SetActive(false);
		}
	}
	
	void Update() {
		if (cardGame.ActiveGame && cardGame.CurrentGame) {
			cardDriftTimer -= Time.deltaTime;
			if (cardDriftTimer < 0) {
				UpdateDrift();
			} else {
				// The deck only moves on frames where the timer has not run out, so the frame that
				// reverses direction adds no movement.
				transform.localPosition += cardDriftVelocity * Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// The first call picks a random direction along local z, a speed of 0.005 to 0.008 and a leg
	/// time of 1 to 2 seconds. Every later call only flips the velocity and keeps the same leg
	/// time, so the deck swings over the same span. For example, speed 0.006 with time 1.5 moves
	/// 0.009 units one way and then back.
	/// </summary>
	void UpdateDrift() {
		if (cardDriftVelocity == Vector3.zero) {
			float driftSign = UnityEngine.Random.Range(-1f, 1f) > 0 ? 1f : -1f;
			float driftSpeed = UnityEngine.Random.Range(0.005f, 0.008f);
			cardDriftVelocity = new Vector3(0, 0, driftSpeed) * driftSign;
			cardDriftTime = UnityEngine.Random.Range(1f, 2f);
		} else {
			cardDriftVelocity = cardDriftVelocity * -1;
		}
		cardDriftTimer = cardDriftTime;
	}

	/// <summary>
	/// This is a Fisher-Yates shuffle. Random.Range with int arguments excludes the upper bound, so
	/// k falls in [i, Count). A seed of 0 leaves Unity's global random state as it is. Any other
	/// seed resets that state for every other Random user as well.
	/// </summary>
	public void Shuffle(int seed) {
		if (seed != 0) {
			UnityEngine.Random.seed = seed;
		}
		// A fixed seed gives the same order each time.
		for (int i = 0; i < containedCards.Count; ++i) {
			int k = UnityEngine.Random.Range(i, containedCards.Count);
			Card stash = containedCards[k];
			containedCards[k] = containedCards[i];
			containedCards[i] = stash;
		}
		deckShuffle.Play();
	}

	public void Generate (int numDecks, CardGame cardGame, int seed = 0) {
		containedCards = new List<Card>();
		discardedCards = new List<Card>();
		
		// On the first call, one card is made for each suit and value pair. On later calls, every
		// existing card is put back into the new, empty draw pile through AddCards.
		if (cards == null) {
			cards = new List<Card>();
			
			for (int i = 0; i < (int)Card.Suit.Length; i++) {
				Card.Suit suit = (Card.Suit)i;
				for (int j = 0; j < (int)Card.Value.Length; j++) {
					GameObject card = (GameObject)Instantiate(cardPrefab, transform.position, transform.rotation);
					card.transform.parent = gameObject.transform;

					Card cardInfo = card.GetComponent<Card>();
					cardInfo.Setup((Card.Value)j, suit, cardGame);
					cards.Add(cardInfo);
					containedCards.Add(cardInfo);
				}
			}
		} else {
			AddCards(cards);
		}
		
		// Seed 0 is the default and keeps the current random state.
		Shuffle(seed);

		// The cards are stacked on the desk before SetDeckLocation, so each card records the place
		// it has just been given.
		UpdateCardDeskPositions();
		
		foreach (Card card in cards) {
			card.SetDeckLocation();
			card.FadeIn(1f);
		}
	}

	//for a set hand
	public void Generate(string deckString)
	{
		if (Application.isEditor)
        {
			Debug.Log("Using Deckstring - " + deckString);
		}

        //Pushing back strings
		List<Card.Suit> deckSuits = new List<Card.Suit>();
		List<Card.Value> deckValues = new List<Card.Value>();
		// Sections are split on single spaces. The first character is the value and the second is
		// the suit. For example, "5h" gives value int.Parse("5") - 1 = 4 and suit Heart. "th"
		// gives Ten.
		string[] sections = deckString.Trim().Split(' ');
		foreach (string section in sections)
		{
			string valueSymbol = section.Trim().Substring(0, 1).ToLower();
			if (valueSymbol == "k")
				deckValues.Add(Card.Value.King);
			else if (valueSymbol == "q")
				deckValues.Add(Card.Value.Queen);
			else if (valueSymbol == "j")
				deckValues.Add(Card.Value.Jack);
			else if (valueSymbol == "a")
				deckValues.Add(Card.Value.Ace);
			else if (valueSymbol == "t")
				deckValues.Add(Card.Value.Ten);
			else
				deckValues.Add((Card.Value)(int.Parse(valueSymbol) - 1));


			string suit = section.Trim().Substring(1, 1).ToLower();
			if (suit.StartsWith("s"))
				deckSuits.Add(Card.Suit.Spade);
			else if (suit.StartsWith("c"))
				deckSuits.Add(Card.Suit.Club);
			else if (suit.StartsWith("d"))
				deckSuits.Add(Card.Suit.Diamond);
			else if (suit.StartsWith("h"))
				deckSuits.Add(Card.Suit.Heart);
		}

		// The two lists are read by index, so the nth value pairs with the nth suit.
		Generate(deckSuits, deckValues);
	}

	public void Generate(List<Card.Suit> deckSuits, List<Card.Value> deckValues)
	{
		containedCards = new List<Card>();
		discardedCards = new List<Card>();

		if (cards == null)
		{
			cards = new List<Card>();
			for (int i = 0; i < (int)Card.Suit.Length; i++)
			{
				
				Card.Suit suit = (Card.Suit)i;
				for (int j = 0; j < (int)Card.Value.Length; j++)
				{
					GameObject card = (GameObject)Instantiate(cardPrefab, transform.position, transform.rotation);
					card.transform.parent = gameObject.transform;

					Card cardInfo = card.GetComponent<Card>();
					cardInfo.Setup((Card.Value)j, suit, cardGame);
					cards.Add(cardInfo);
					containedCards.Add(cardInfo);
				}
			}
		}
		else
		{
			AddCards(cards);
		}

		// After an unseeded shuffle, each listed card is moved to position i in turn. The listed
		// cards end up on top in the given order, and the rest stay shuffled beneath them. A pair
		// with no matching card is skipped.
		Shuffle(0);

		for (int i = 0; i < deckValues.Count; i++)
		{
			Card swappingCard = null;
			foreach (Card c in containedCards)
			{
				if (c.GetSuit() == deckSuits[i] && c.GetValue() == deckValues[i])
				{
					swappingCard = c;
					break;
				}
			}

			if (swappingCard != null)
			{
				containedCards.Remove(swappingCard);
				containedCards.Insert(i, swappingCard);
			}
		}

		UpdateCardDeskPositions();

		foreach (Card card in cards)
		{
			card.SetDeckLocation();
		}
	}

	/// <summary>
	/// The loop walks from the last card to index 0, raising each card by one card thickness. Index
	/// 0 ends up highest, so it sits on top. The jitter gives each card a random offset of up to
	/// 0.005 on x and z.
	/// </summary>
	public void UpdateCardDeskPositions() {
		float zPosition = 0.001f;

		Vector3 desiredLocation = deskLocation.position;
		for (int i = (containedCards.Count - 1); i >= 0; i--) {
			Card c = containedCards[i];
			c.transform.rotation = deskLocation.rotation;
			Vector3 cardJitter = new Vector3(UnityEngine.Random.Range(-0.005f, 0.005f), 0, UnityEngine.Random.Range(-0.005f, 0.005f));
			c.transform.position = desiredLocation + cardJitter;
			desiredLocation.y += Card.CardDimensions.y;
		}
	}

	/// <summary>
	/// Positions are local to the deck and start at 0.0012 above it. The transform is snapped only
	/// while the game is active. SetStackPosition always receives the jittered world target.
	/// </summary>
	public void UpdateCardPositions() {
		float zPosition = 0.0012f;
		
		for (int i = (containedCards.Count - 1); i >= 0; i--) {
			Card c = containedCards[i];
			Vector3 desiredLocation = Vector3.zero;
			desiredLocation.y = zPosition;
			if (cardGame.ActiveGame) {
				c.transform.localPosition = desiredLocation;
				c.transform.rotation = transform.rotation;
			}
			Vector3 cardJitter = new Vector3(UnityEngine.Random.Range(-0.005f, 0.005f), 0, UnityEngine.Random.Range(-0.005f, 0.005f));
			c.SetStackPosition(transform.TransformPoint(desiredLocation + cardJitter), transform.rotation);
			zPosition += Card.CardDimensions.y;
		}
	}

	/// <summary>
	/// The cards are recorded as discarded but stay visible, unlike in DiscardCards.
	/// </summary>
	public void DiscardCardsWithAnimation(List<Card> newCards) {
		discardedCards.AddRange(newCards);
	}

	public void DiscardCards(List<Card> newCards) {
		discardedCards.AddRange(newCards);
		foreach(Card card in newCards) {
			card.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The cards are appended below the current draw cards. Each card's highlight, animation flag,
	/// stack and parent are reset, and the card ends face down.
	/// </summary>
	public void AddCards (List<Card> newCards) {
		containedCards.AddRange(newCards);
		foreach(Card card in newCards) {
			card.RemoveBackHighlight();
			card.RemoveHighlight();
			card.IsAnimating = false;
			card.gameObject.SetActive(true);
			// During AutoSolve, running iTween animations and alpha are left untouched.
			if (!cardGame.AutoSolve) {
				iTween.Stop(card.gameObject);
				card.AdjustAlpha(1f);
			}
			card.SetCardStack(null);
			card.transform.parent = transform;
			// KILL ANY ACTIVE FLIP ANIMATIONS
			card.KillFlip();
			// UPDATE THE CARDS FLIP STATE TO MATCH THE DECK
			card.UpdateFlip();
			// NOW FLIP THE CARD
			if (card.IsFaceUp())
				card.Flip();
		}
		
		UpdateCardPositions();

		if (indicator != null) {
			indicator.SetActive(false);
			indicator.GetComponent<MeshRenderer>().material = regularMaterial;
		}
	}

	/// <summary>
	/// AddCards must run before Clear, because it reads discardedCards. Clearing first would return
	/// no cards. Every draw card then fades in again from alpha 0.
	/// </summary>
	private void RefreshDeck() {
		AddCards(discardedCards);
		discardedCards.Clear();
		foreach (Card card in containedCards) {
			card.AdjustAlpha(0f);
			card.FadeIn(1f);
		}
		UpdateCardPositions();
		cardGame.WasteRecycle();
	}

	/// <summary>
	/// The order is the reverse of RefreshDeck: the draw cards are added to the discard pile and
	/// hidden first, and only then is the draw list cleared.
	/// </summary>
	public void ReverseRefreshDeck() {
		DiscardCards(containedCards);
		containedCards.Clear();
		UpdateCardPositions();
	}

	public bool HasTopCard() {
		return containedCards.Count > 0;
	}
	
	/// <summary>
	/// Returns the live list rather than a copy, so callers that change it change the deck.
	/// </summary>
	public List<Card> GetContainedCards() {
		return containedCards;
	}
	
	public List<Card> GetDiscardedCards() {
		return discardedCards;
	}
	
	public int GetCardsRemaining() {
		return containedCards.Count + discardedCards.Count;
	}
	
	public int GetContainedCardsRemaining() {
		return containedCards.Count;
	}

	public void AddToTop(Card card) {
		containedCards.Insert(0, card);
		card.SetCardStack(null);
		card.transform.parent = transform;
		// NOW FLIP THE CARD
		if (card.IsFaceUp())
			card.Flip();

		UpdateCardPositions();
	}

	/// <summary>
	/// Takes the most recently discarded card first. With no discards, it takes the bottom draw
	/// card. It returns null only when both piles are empty.
	/// </summary>
	public Card GetDiscardCard() {
		if (discardedCards.Count > 0) {
			Card newCard = discardedCards[discardedCards.Count - 1];
			discardedCards.Remove(newCard);
			return newCard;
		} else if (containedCards.Count > 0) {
			Card card = containedCards[containedCards.Count - 1];
			containedCards.Remove(card);
			return card;
		}
		return null;
	}

	/// <summary>
	/// Precondition: at least one card in either pile. With both piles empty, containedCards[0]
	/// throws. An empty draw pile is first refilled from the discard pile.
	/// </summary>
	public Card GetTopCard() {
		if (containedCards.Count == 0 && discardedCards.Count > 0) {
			RefreshDeck();
		}
		Card card = containedCards[0];
		containedCards.RemoveAt(0);
		UpdateIndicator();
		return card;
	}
	
	public void UpdateIndicator() {
		if (indicator == null) {
			return;
		}
		if (containedCards.Count == 0) {
			indicator.SetActive(true);
		} else {
			indicator.SetActive(false);
		}
	}
	
	public bool HasDiscardCard() {
		return discardedCards.Count > 0;
	}

	/// <summary>
	/// Precondition: the discard pile is not empty. Any running tween on the card is stopped before
	/// it fades in.
	/// </summary>
	public Card GetBottomDiscardCard() {
		Card card = discardedCards[discardedCards.Count - 1];
		discardedCards.Remove(card);
		iTween.Stop(card.gameObject);
		card.FadeIn(1f);
		return card;
	}
	
	// A spot for checking and refreshing the waste pile
	public void CheckRefresh() {
		// The deck is refilled only when fewer draw cards remain than cardGame.wasteSize and there
		// is something to refill from.
		if (containedCards.Count < cardGame.wasteSize && discardedCards.Count > 0) {
			RefreshDeck();
		}
	}
	
	/// <summary>
	/// Searches from the top and removes the first card with a matching value. Returns null when
	/// there is none. UpdateCardPositions is not called here.
	/// </summary>
	public Card GetCardByValue(Card.Value value) {
		for (int i = 0; i < containedCards.Count; i++) {
			if (containedCards[i].GetValue() == value) {
				Card card = containedCards[i];
				containedCards.RemoveAt(i);
				return card;
			}
		}
		return null;
	}
	
	public Card GetCardByValueColor(Card.Value value, Card.CardColor color) {
		for (int i = 0; i < containedCards.Count; i++) {
			if (containedCards[i].GetValue() == value && containedCards[i].GetColor() == color) {
				Card card = containedCards[i];
				containedCards.RemoveAt(i);
				return card;
			}
		}
		return null;
	}
	
	public List<Card> GetCards() {
		return cards;
	}

	public void Select() {
		StartCoroutine(cardGame.RefreshWaste());
	}

	public void LookOn() {
		HighlightStack();
	}

	public void LookOff() {
		RemoveHighlight();
	}

	public void Deselect() {
	}

	/// <summary>
	/// Highlights the back of the top card. Child 0 of the indicator is shown only when the
	/// indicator has children.
	/// </summary>
	public virtual void HighlightStack() {
		if (containedCards.Count > 0) {
			containedCards[0].HighlightBack();
		}

		if (indicator != null && indicator.transform.childCount > 0) {
			indicator.transform.GetChild(0).gameObject.SetActive(true);
			indicator.GetComponent<MeshRenderer>().material = highlightMaterial;
		}
	}

	public virtual void RemoveHighlight() {
		if (containedCards.Count > 0) {
			containedCards[0].RemoveBackHighlight();
		}

		if (indicator != null && indicator.transform.childCount > 0) {
			indicator.transform.GetChild(0).gameObject.SetActive(false);
			indicator.GetComponent<MeshRenderer>().material = regularMaterial;
		}
	}

	public void OnHighlight() {
		HighlightStack();
	}

	public void OnRemoveHighlight() {
		RemoveHighlight();
	}

	public void OnSelect() {
	}

	/// <summary>
	/// Stores the source on the opposite side, so that pressing the reverse direction returns to
	/// it. For example, arriving by Up sets downObject.
	/// </summary>
	public void SetReturnDirection(CardGame.Direction direction, GameObject source) {
		switch (direction) {
			case CardGame.Direction.Up:
				downObject = source;
				break;
			case CardGame.Direction.Down:
				upObject = source;
				break;
			case CardGame.Direction.Left:
				rightObject = source;
				break;
			case CardGame.Direction.Right:
				leftObject = source;
				break;
		}
	}

	public GameObject GetObjectForDirection(CardGame.Direction direction) {
		switch (direction) {
			case CardGame.Direction.Up:
				return upObject;
			case CardGame.Direction.Down:
				return downObject;
			case CardGame.Direction.Left:
				return leftObject;
			case CardGame.Direction.Right:
				return rightObject;
			default:
				return null;
		}
	}

	public virtual void HideIndicator() {
		if (indicator != null) {
			indicator.SetActive(false);
		}
	}
	/*
	* A method for tweening the alpha of this deck.
	* Sets the alpha to initial and tweens over a set time
	*/
	public void AlphaTween(float animationTime, float start, float end) {
		AdjustAlpha(start);
		// iTween calls AdjustAlpha on this object on each update and calls FinishAlphaTween at the
		// end. Both methods must keep these names.
		iTween.ValueTo(indicator, iTween.Hash(
			"from", start,
			"to", end,
			"time", animationTime,
			"onupdatetarget", gameObject,
			"onupdate", "AdjustAlpha",
			"oncompletetarget", gameObject,
			"oncomplete", "FinishAlphaTween"));
	}
	
	public void FinishAlphaTween() {
		// The indicator is hidden only when the tween ended at alpha 0. ShowIndicator ends at 0.9,
		// so there it stays visible.
		if (indicator.GetComponent<Renderer>().material.color.a == 0) {
			indicator.SetActive(false);
		}
	}
	
	public void AdjustAlpha(float newAlpha) {
		Color newColor = indicator.GetComponent<Renderer>().material.color;
		indicator.GetComponent<Renderer>().material.color = new Color(newColor.r, newColor.g, newColor.b, newAlpha);
	}

	public virtual void ShowIndicator() {
		if (indicator != null) {
			indicator.SetActive(true);
			AlphaTween(4f, 0f, 0.9f);
		}
	}

	/// <summary>
	/// Unlike the methods below it, this one does not check cards for null, so Generate must have
	/// run first.
	/// </summary>
	public void HighlightAllCards() {
		foreach(Card card in cards) {
			card.Hightlight();
		}
	}

	public void UnHighlightAllCards() {
		if (cards != null) {
			foreach(Card card in cards) {
				card.RemoveHighlight();
			}
		}
	}

	public void ShowAllCards() {
		if (cards != null) {
			foreach(Card card in cards) {
				card.gameObject.SetActive(true);
			}
		}
	}

	public void HideDiscardCards() {
		if (discardedCards != null) {
			foreach(Card card in discardedCards) {
				card.gameObject.SetActive(false);
			}
		}
	}

	public void HideAllCards() {
		if (cards != null) {
			foreach(Card card in cards) {
				card.gameObject.SetActive(false);
			}
		}
	}
}
