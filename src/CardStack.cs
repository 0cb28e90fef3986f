/*
 * Base for every kind of card pile: tableau, foundation, waste, stock and cell. Subclasses
 * override the virtual add and remove rules, which by default refuse adds and report nothing
 * removable. It also keeps the pile's highlights, the translucent ghost cards that preview a move,
 * a fading indicator driven by iTween, and direction links for cursor navigation. The base never
 * creates cards, so a subclass must assign it (Cell does in Awake) before any member here touches
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardStack : MonoBehaviour, IDPADTarget {

	public enum CardStackType
	{
		Tableau,
		Foundation,
		Waste,
		Stock,
		Cell
	}

	public GameObject indicator;
	public	CardStack upStack;
	public	CardStack downStack;
	public	CardStack rightStack;
	public	CardStack leftStack;
	public	GameObject upObject;
	public	GameObject downObject;
	public	GameObject rightObject;
	public	GameObject leftObject;
	/// <summary>
	/// Null while no ghosts are shown; RemoveGhostCard sets it back to null.
	/// </summary>
	protected List<GameObject> ghostCards;
	/// <summary>
	/// Bottom card first; the last element is the top card.
	/// </summary>
	protected List<Card> cards;
	protected CardGame cardGame;
	protected Color startColor = Color.white;

	void Start () {
	
	}

	void Update () {
	
	}

	public virtual bool CanAddCard(List<Card> cards) {
		return false;
	}
	public virtual void AddCard(Card card) {

	}

	public virtual void AddCard(List<Card> cardsToAdd) {
		
	}

	public virtual List<Card> CanRemoveCard(Card card) {
		return null;
	}

	/// <summary>
	/// Returns the live list itself, not a copy.
	/// </summary>
	public virtual List<Card> GetLargestStack() {
		return cards;
	}

	public virtual List<Card> GetSmallerStack(List<Card> currentStack) {
		return currentStack;
	}

	public virtual List<Card> GetLargerStack(List<Card> currentStack) {
		return currentStack;
	}

	public virtual void RemoveCard(Card card) {

	}

	public virtual void UpdateCardPositions() {
		
	}

	public virtual Vector3 GetNextCardPosition() {
		return transform.position;
	}

	/// <summary>
	/// The base ignores i; subclasses can spread preview cards, as AddGhostCard asks for one
	/// position per ghost.
	/// </summary>
	public virtual Vector3 GetNextCardPosition(int i) {
		return GetNextCardPosition();
	}

	public virtual void SelectCard(Card card) {

	}

	public virtual	void Clear() { cards.Clear(); }

	public virtual Card GetTopCard() {
		if (cards.Count > 0) {
			return cards[cards.Count-1];
		}

		return null;
	}
	/// <summary>
	/// Returns the card directly under the given one, e.g. in [A,B,C], C gives B, while A, or a
	/// card not in this stack, gives null.
	/// </summary>
	public virtual Card GetBehindCard(Card card) {
		if (cards.Contains(card)) {
			int idx = cards.IndexOf(card);
			if (idx > 0) {
				return cards[idx-1];
			}
		}
		
		return null;
	}

	public virtual void TutorialHighlight() {
		foreach (Card c in cards) {
			if (c.IsFaceUp()) {
				c.Hightlight();
			}
		}

		if (indicator != null && indicator.transform.childCount > 0) {
			indicator.transform.GetChild(0).gameObject.SetActive(true);
		}
	}
	
	public virtual void HighlightStack () {
		foreach (Card c in cards) {
			if (c.IsFaceUp()) {
				c.Hightlight();
			}
		}
		
		if (indicator != null && indicator.transform.childCount > 0) {
			indicator.transform.GetChild(0).gameObject.SetActive(true);
		}
	}

	public virtual void RemoveHighlight () {
		foreach (Card c in cards) {
			// Cards in mid-flip are cleared too, so a card turning over does not keep its
			// highlight.
			if (c.IsFaceUp() || c.IsFlipping()) {
				c.RemoveHighlight();
			}
		}
		
		if (indicator != null && indicator.transform.childCount > 0) {
			indicator.transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	public virtual void AddGhostCard (GameObject ghostCardPrefab, List<Card> newCards, bool superHighlight=false) {
		// Stops the top card's animation before placing previews beside it.
		if (this.cards.Count > 0) {
			this.cards[this.cards.Count-1].KillAnimation();
		}

		if (ghostCards == null)
			ghostCards = new List<GameObject>();
		// Every ghost in one call gets the same alpha: 0.3 in super-highlight mode, otherwise
		// 0.75. Ghosts from repeated calls accumulate until RemoveGhostCard.
		float alpha = superHighlight ? 0.3f : 0.75f;
		float currentAlpha = alpha;
		for (int i=0; i<newCards.Count; i++) {
			GameObject ghostCard = MonoBehaviour.Instantiate(ghostCardPrefab);
			ghostCard.GetComponent<GhostCard>().SuperHighlightMode = superHighlight;
			ghostCard.GetComponent<GhostCard>().SetCard(newCards[i].GetSuit(),newCards[i].GetValue(),cardGame);
			ghostCard.GetComponent<GhostCard>().SetTransparency(currentAlpha);
			ghostCard.transform.parent = this.gameObject.transform;
			ghostCard.transform.rotation = this.gameObject.transform.rotation;
			ghostCard.transform.position = GetNextCardPosition(i);
			ghostCard.SetActive(true);
			ghostCards.Add(ghostCard);
		}
	}

	public virtual void RemoveGhostCard () {
		if (ghostCards != null) {
			foreach (GameObject g in ghostCards) {
				MonoBehaviour.Destroy(g);
			}
			ghostCards.Clear();
			ghostCards = null;
		}
	}

	public virtual int GhostCardCount() {
		if (ghostCards != null) {
			return ghostCards.Count;
		}
		return 0;
	}
	
	/// <summary>
	/// Requires ghosts from AddGhostCard; with none, ghostCards is null. The same holds for
	/// RemoveHighlightGhostCard.
	/// </summary>
	public virtual void HighlightGhostCard () {
		foreach (GameObject g in ghostCards) {
			g.GetComponent<GhostCard>().Highlight();
		}
	}
	
	public virtual void RemoveHighlightGhostCard () {
		foreach (GameObject g in ghostCards) {
			g.GetComponent<GhostCard>().RemoveHighlight();
		}
	}


	public virtual void HideIndicator (bool quick = false) {
		if (indicator != null) {
			// Stops any running fade first so two tweens do not fight over the alpha; the fade
			// runs from 0.9 to 0 over 1 second when quick, otherwise 3.
			iTween.Stop(indicator);
			float time = (quick) ? 1.0f : 3.0f;
			AlphaTween(time,0.9f,0);
		}
	}

	public void AlphaTween(float animationTime, float start, float end) {
		AdjustAlpha(start);
		// iTween calls AdjustAlpha on each update and FinishAlphaTween at the end, by their string
		// names on this GameObject, so renaming either method breaks the fade.
		iTween.ValueTo(indicator, iTween.Hash("from", start, "to", end, "time", animationTime, "onupdatetarget", this.gameObject, "onupdate", "AdjustAlpha","oncompletetarget", this.gameObject, "oncomplete", "FinishAlphaTween"));
	}
	
	public void FinishAlphaTween() {
		// Only a fade that ends fully transparent deactivates the indicator; a fade-in leaves it
		// active.
		if (indicator.GetComponent<Renderer>().material.color.a == 0) {
			indicator.SetActive(false);
		}
	}

	public void AdjustAlpha(float newAlpha) {
		Color color = indicator.GetComponent<Renderer>().material.color;
		indicator.GetComponent<Renderer>().material.color = new Color(color.r,color.g,color.b,newAlpha);
	}

	public virtual void ShowIndicator() {
		if (indicator != null) {
			// An indicator that is still active, even while fading out, is left alone.
			if (indicator.activeInHierarchy) {
				return;
			}
			iTween.Stop(indicator);
			indicator.SetActive(true);
			AlphaTween(4.0f,0f,0.9f);
		}
	}

	public virtual int CardCount() {
		return cards.Count;
	}

	public virtual bool IsCompete() {
		return true;
	}

	public void OnHighlight () {
		HighlightStack();
	}

	public void OnRemoveHighlight () {
		RemoveHighlight();
	}

	public void OnSelect () {
	}

	/// <summary>
	/// Stores the source on the opposite side so that moving back reverses the step, e.g. arriving
	/// by Up sets downObject.
	/// </summary>
	public void SetReturnDirection (CardGame.Direction direction, GameObject source) {
		switch(direction) {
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

	public GameObject GetObjectForDirection (CardGame.Direction direction) {
		switch(direction) {
		case CardGame.Direction.Up:
			return upObject;
		case CardGame.Direction.Down:
			return downObject;
		case CardGame.Direction.Left:
			return leftObject;
		case CardGame.Direction.Right:
			return rightObject;
		}

		// Also returned for a direction no link has been set for.
		return null;
	}

	public List<Card> GetCards() { return cards; }
}
