/*
 * Runs a scripted Klondike tutorial from an XML resource. Setup reads the deck, as either a seed
 * or an explicit card list, and an ordered list of moves. Each move's stack IDs are resolved
 * against the game's waste, piles, foundations and cells at load time, so those must already
 * exist. The game reports events through the public methods, and each one shows its prompt at most
 * once, using hasShownPrompt. ShowTutorialStep matches the current selection against the scripted
 * moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class CardGameTutorial {

	public enum TutorialPrompts {
		MoveCursor = 0,
		Select = 1,
		SelectTarget = 2,
		Select2 = 3,
		AutoMove = 4,
		Ace = 5,
		King = 6,
		Waste = 7,
		BuildingFoundations = 8,
		AutoFoundation = 9,
		Count
	}
	
	/// <summary>
	/// Indexed by (int)TutorialPrompts, so the order must match the enum: ten strings for the ten
	/// prompts before Count.
	/// </summary>
	public string[] TutorialPromptStrings = new string[] {
		"Move the highlighted card stack with the arrow keys or select one with the mouse.",
		"Press 'enter' to select a card stack.",
		"In Klondike Solitaire, tableaus are built down and in alternating colors. Select a target card and press 'enter' again, or click the target card.",
		"You can also move whole stacks of cards.",
		"To play quicker, you can double click or hit 'enter' twice on a card stack to automatically move those cards to the best spot.",
		"Move aces to a free foundation space.",
		"Kings can be moved to empty spaces.",
		"When there are no moves available, turn over a new card in the waste by pressing '\\' or clicking on the deck.",
		"Foundations are built up with cards of the same suit.",
		"When you've built out your tableaus, you can press auto button to automatically move all your cards to the foundations."
	};

	private CardGame cardGame;
	private GameUI ui;
	List<CardGameMove> moves;
	/// <summary>
	/// Stays -1 unless the Deck element has a Seed attribute; SetupDeck uses the seed only when it
	/// is greater than zero.
	/// </summary>
	private int seed = -1;
	private List<Card.Suit> deckSuits;
	private List<Card.Value> deckValues;
	/// <summary>
	/// One flag per prompt, set when the prompt is displayed. The event methods test the flag, but
	/// ShowTutorialPrompt does not.
	/// </summary>
	private bool[] hasShownPrompt;
	private bool wasteAvailable;
	private bool kingAvailable;
	private bool emptySlotAvailable;
	// Use this for initialization
	public void Setup (CardGame _cardGame, string file) {
		hasShownPrompt = new bool[(int)TutorialPrompts.Count];
		cardGame = _cardGame;
		ui = cardGame.ui;
		Load(file);
	}

	void Load(string file) {
		this.moves = new List<CardGameMove>();


		TextAsset textAsset = Resources.Load(file, typeof(TextAsset)) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		// Keeps the parser from resolving external resources referenced by the XML.
		xmlDoc.XmlResolver = null;
		string xml = textAsset.text;
		xmlDoc.LoadXml(xml);

		// The first node is taken as the tutorial root; only its Deck and Move children are read,
		// and other names are ignored.
		XmlNode tutorial = xmlDoc.FirstChild;
		for (int i=0; i<tutorial.ChildNodes.Count; ++i) {

			XmlNode child = tutorial.ChildNodes[i];
			if (child.Name == "Deck") {
				// A Seed attribute takes precedence, and any Card children are then not read.
				if (child.Attributes["Seed"] != null) {
					seed = int.Parse(child.Attributes["Seed"].Value);
				}
				else
				{
					deckValues = new List<Card.Value>();
					deckSuits = new List<Card.Suit>();

					for (int j=0; j<child.ChildNodes.Count; ++j) {
						if (child.ChildNodes[j].Name == "Card") {
							string suit = child.ChildNodes[j].Attributes["Suit"].Value;
							// The match is on the lowercase first letter; a suit with no matching
							// letter adds no entry.
							if (suit.StartsWith("s"))
								deckSuits.Add(Card.Suit.Spade);
							else if (suit.StartsWith("c"))
								deckSuits.Add(Card.Suit.Club);
							else if (suit.StartsWith("d"))
								deckSuits.Add(Card.Suit.Diamond);
							else if (suit.StartsWith("h"))
								deckSuits.Add(Card.Suit.Heart);

							string val = child.ChildNodes[j].Attributes["Value"].Value;
							// Face cards match on their first letter; a number n becomes the enum
							// value n-1, so "7" gives (Card.Value)6.
							if (val.StartsWith("a"))
								deckValues.Add(Card.Value.Ace);
							else if (val.StartsWith("k"))
								deckValues.Add(Card.Value.King);
							else if (val.StartsWith("q"))
								deckValues.Add(Card.Value.Queen);
							else if (val.StartsWith("j"))
								deckValues.Add(Card.Value.Jack);
							else
								deckValues.Add((Card.Value)int.Parse(val)-1);
						}

					}
				}
			}
			else if (child.Name == "Move") {
				this.moves.Add(LoadMove(child));
			}
		}

	}

	/// <summary>
	/// Source and Target IDs are lowercased and resolved to stacks. The lowercased Text ID is the
	/// localization key ShowTutorialStep later passes to Localization.Get. A missing child leaves
	/// its field null.
	/// </summary>
	public CardGameMove LoadMove(XmlNode node) {
		CardGameMove move = new CardGameMove();
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == "Source") {
				move.source = GetStackForID(child.Attributes["ID"].Value.ToLower());
			}
			else if (child.Name == "Target") {
				move.target = GetStackForID(child.Attributes["ID"].Value.ToLower());
			}
			else if (child.Name == "Text") {
				move.text = child.Attributes["ID"].Value.ToLower();
			}
		}

		return move;
	}

	/// <summary>
	/// "w..." maps to the waste; otherwise the first letter picks the stack kind and the rest is
	/// the index, e.g. "t3" gives piles[3] and "f0" foundations[0]. The index is parsed before the
	/// letter is checked, so every non-waste ID needs digits after its letter; an unknown letter
	/// returns null.
	/// </summary>
	CardStack GetStackForID(string id) {
		if (id.StartsWith("w"))
			return cardGame.waste;

		int index = int.Parse(id.Substring(1));
		if (id.StartsWith("t")) {
			return cardGame.piles[index];
		}
		else if (id.StartsWith("f")) {
			return cardGame.foundations[index];
		}
		else if (id.StartsWith("c")) {
			return cardGame.cells[index];
		}

		return null;
	}
	public void SetupDeck(Deck d) {
		if (seed > 0)
			d.Generate(seed,cardGame,0);
		else
		{
			d.Generate(deckSuits, deckValues);
		}
	}

	/// <summary>
	/// Shows the scripted move that the selected cards can make: its text on the label, and its
	/// source stack highlighted, or its target stack with target set.
	/// </summary>
	public void ShowTutorialStep(bool target = false) {
		List<Card> selected = cardGame.GetSelectedCard();
		if (selected == null || selected.Count == 0) {
			return;
		}
		foreach (CardGameMove move in moves) {
			// Moves are tried in XML order and the first whose source holds the first selected
			// card and whose target accepts the selection wins. With no match, the label is left
			// as it was.
			if (move.source == selected[0].GetCardStack() && move.target.CanAddCard(selected)) {
				ui.ShowTutorialLabel(Localization.Get(move.text));
				if (target) {
					move.target.TutorialHighlight();
				} else {
					move.source.TutorialHighlight();
				}
				return;
			}
		}
	}

	public void StartTutorial() {
		ShowTutorialPrompt(TutorialPrompts.MoveCursor);
	}


	/// <summary>
	/// The first completed move introduces moving whole stacks; after that, each move clears the
	/// label.
	/// </summary>
	public void MoveCompleted() {
		if (!hasShownPrompt[(int)TutorialPrompts.Select2]) {
			ShowTutorialPrompt(TutorialPrompts.Select2);
		}
		else {
			ui.ClearTutorialLabel();
		}
	}

	public void AutoFoundationPressed() {
		ui.ClearTutorialLabel();
	}

	/// <summary>
	/// Enables the auto button once the waste is empty, and explains it the first time.
	/// </summary>
	public void WasteEmpty() {
		ui.SetAutoMoveActive(true);
		if (!hasShownPrompt[(int)TutorialPrompts.AutoFoundation])
			ShowTutorialPrompt(TutorialPrompts.AutoFoundation);
	}

	public void ShowTutorialPrompt(TutorialPrompts tp) {
		hasShownPrompt[(int)tp] = true;
		ui.ShowTutorialLabel(TutorialPromptStrings[(int)tp]);
	}

	public void CardRevealed(Card c) {
		if (c.GetValue() == Card.Value.King) {
			kingAvailable = true;
			// kingAvailable was just set, so this reduces to whether EmptySlotAvailable has
			// already been reported.
			if (kingAvailable && emptySlotAvailable && !hasShownPrompt[(int)TutorialPrompts.King]) {
				// Started through ui because this class is not a MonoBehaviour and cannot run
				// coroutines itself.
				ui.StartCoroutine(ShowTutorialPromptDelayed(TutorialPrompts.King));
			}
		}
		else if (c.GetValue() == Card.Value.Ace) {
			if (!hasShownPrompt[(int)TutorialPrompts.Ace])
				ui.StartCoroutine(ShowTutorialPromptDelayed(TutorialPrompts.Ace));
		}
	}

	/// <summary>
	/// Waits two end-of-frame yields before showing; the shown flag is set only then, not when the
	/// coroutine starts.
	/// </summary>
	IEnumerator ShowTutorialPromptDelayed(TutorialPrompts tp) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ShowTutorialPrompt(tp);
	}

	public void NoMoveOptions() {
		if (!hasShownPrompt[(int)TutorialPrompts.Waste]) {
			// Refreshing the waste is enabled only here (see CanRefreshWaste), so the stock stays
			// locked until the first time no moves remain.
			wasteAvailable = true;
			ShowTutorialPrompt(TutorialPrompts.Waste);	
		}
	}

	public void EmptySlotAvailable() {
		emptySlotAvailable = true;
		// Whichever of the king reveal and the empty slot comes second triggers the King prompt;
		// from this path it shows immediately rather than delayed.
		if (kingAvailable && emptySlotAvailable && !hasShownPrompt[(int)TutorialPrompts.King]) {
			ShowTutorialPrompt(TutorialPrompts.King);
		}
	}

	public void NonAceFoundationMoveAvailable() {
		if (!hasShownPrompt[(int)TutorialPrompts.BuildingFoundations])
			ShowTutorialPrompt(TutorialPrompts.BuildingFoundations);
	}

	/// <summary>
	/// The first cursor move after StartTutorial's MoveCursor prompt advances to Select.
	/// </summary>
	public void MovedCursor() {
		if (!hasShownPrompt[(int)TutorialPrompts.Select])
			ShowTutorialPrompt(TutorialPrompts.Select);
	}

	public void SelectedCardStack() {
		// The first selection shows SelectTarget, the next shows AutoMove, and later selections
		// show nothing.
		if (!hasShownPrompt[(int)TutorialPrompts.SelectTarget]) {
			ShowTutorialPrompt(TutorialPrompts.SelectTarget);
		}
		else if (!hasShownPrompt[(int)TutorialPrompts.AutoMove]) {
			ShowTutorialPrompt(TutorialPrompts.AutoMove);
		}
	}
	public bool CanRefreshWaste () {
		if (wasteAvailable)
			return true;

		return false;
	}

	public bool CanSelectSource(CardStack cs) {
		return true;
	}

	public bool CanSelectTarget(CardStack cs) {
		return true;
	}
}
