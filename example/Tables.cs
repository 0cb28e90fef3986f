// The card tables in the house: one per game type; the Klondike table starts with the tutorial.
// Each table object is the CardGame with its stacks, the fake deck to sit down with, its teleport
// area and seat, and its sounds. The player sits at the table object's position facing +z; the
// cards stand upright on arcs around the player, the piles below, the foundations and cells above.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Tables
{
    // Degrees between neighbouring piles on the arc, and the arcs' radius.
    const float Step = 13f;
    const float Radius = 0.6f;
    static readonly Vector3 PileOrigin = new Vector3(0, 0.95f, 0);
    static readonly Vector3 FoundationOrigin = new Vector3(0, 1.15f, 0);

    // An upright card facing a player at the arc's centre, straight ahead: face (+y) toward the
    // player, top edge (-z) up.
    static readonly Quaternion Upright = Quaternion.LookRotation(Vector3.down, Vector3.back);

    public static void RegisterPrefabs()
    {
        CardPrefabs.Register();
    }

    public static List<TeleportArea> Build()
    {
        return new List<TeleportArea>
        {
            Table("Klondike", CardGame.GameType.Klondike, 0, new Vector3(-3, 0, 1.5f), true),
            Table("Yukon", CardGame.GameType.Yukon, 1, new Vector3(0, 0, 1.5f)),
            Table("FreeCell", CardGame.GameType.FreeCell, 2, new Vector3(3, 0, 1.5f)),
            Table("Spider", CardGame.GameType.Spider, 3, new Vector3(6, 0, 1.5f)),
        };
    }

    static TeleportArea Table(string name, CardGame.GameType type, int id, Vector3 position, bool tutorial = false)
    {
        GameObject g = Make.Obj(name, null, position);
        g.tag = Tags.CardGame;
        var game = g.AddComponent<CardGame>();
        game.gameType = type;
        game.TableID = id;
        game.UseTutorial = tutorial;
        game.farDist = 3f;
        game.medDist = 1.5f;

        int pileCount = type == CardGame.GameType.Klondike || type == CardGame.GameType.Yukon ? 7 : 8;
        int cellCount = type == CardGame.GameType.FreeCell ? 4 : 0;
        // Spider's foundations stand over pairs of piles, which are the piles that feed them.
        float slot = type == CardGame.GameType.Spider ? 2 * Step : Step;
        int slots = cellCount + 4;

        game.pileOrigin = Make.Obj("PileOrigin", g.transform, PileOrigin);
        game.pileRadius = Radius;
        game.pileAngle = pileCount * Step;
        game.pileStartAngle = Step / 2;
        game.foundationOrigin = Make.Obj("FoundationOrigin", g.transform, FoundationOrigin);
        game.foundationRadius = Radius;
        game.foundationAngle = slots * slot;
        // Klondike's foundations stand over piles 3 to 6; otherwise the top row is centred.
        float firstSlot = pileCount == 7 ? 0 : -(slots - 1) * slot / 2;
        game.foundationStartAngle = firstSlot + slots * slot / 2;

        // CardGame.SetupPlayingField places these and turns them about their z by their angle.
        Quaternion stackTurn = Upright * Quaternion.Euler(0, 0, 90);
        game.piles = new List<Pile>();
        for (int i = 0; i < pileCount; i++)
        {
            GameObject pile = Stack("Pile" + i, g.transform, stackTurn);
            if (type == CardGame.GameType.Spider)
            {
                var spider = pile.AddComponent<SpiderPile>();
                spider.indicator = pile.transform.GetChild(0).gameObject;
                spider.positionIndex = i / 2;
                game.piles.Add(spider);
            }
            else
            {
                game.piles.Add(Indicated(pile.AddComponent<Pile>()));
            }
        }
        // Cells and foundations get a further 20 degrees about x, which this takes back.
        Quaternion topTurn = stackTurn * Quaternion.Euler(-20, 0, 0);
        game.cells = new List<Cell>();
        for (int i = 0; i < cellCount; i++)
        {
            game.cells.Add(Indicated(Stack("Cell" + i, g.transform, topTurn).AddComponent<Cell>()));
        }
        game.foundations = new List<Foundation>();
        for (int i = 0; i < 4; i++)
        {
            var foundation = Indicated(Stack("Foundation" + i, g.transform, topTurn).AddComponent<Foundation>());
            foundation.positionIndex = i;
            foundation.startValue = type == CardGame.GameType.Spider && i >= 2 ? Card.Value.King : Card.Value.Ace;
            game.foundations.Add(foundation);
        }
        game.initialHighlightStack = game.piles[0];

        // The deck and the waste sit in the top row, over the first piles in Klondike.
        float deckAngle = pileCount == 7 ? -3 * Step : -(pileCount / 2 + 1) * Step;
        GameObject deckObject = Make.Obj("Deck", g.transform, OnArc(FoundationOrigin, deckAngle));
        deckObject.transform.localRotation = Quaternion.Euler(0, deckAngle, 0) * Upright;
        deckObject.tag = Tags.Deck;
        Back(deckObject);
        game.deck = deckObject.AddComponent<Deck>();
        game.deck.cardPrefab = UnityHost.LoadPrefab(CardPrefabs.CardPath);
        game.deck.deckShuffle = Make.Sound("Shuffle", deckObject.transform);
        // Where the cards rest on the table top while nobody plays.
        game.deck.deskLocation = Make.Obj("DeskLocation", g.transform, new Vector3(0, 0.76f, 0.35f)).transform;

        float wasteAngle = pileCount == 7 ? deckAngle + Step : deckAngle - Step;
        GameObject waste = Stack("Waste", g.transform, Quaternion.Euler(0, wasteAngle, 0) * Upright);
        waste.transform.localPosition = OnArc(FoundationOrigin, wasteAngle);
        game.waste = waste.AddComponent<Waste>();

        game.ghostCardPrefab = UnityHost.LoadPrefab(CardPrefabs.GhostCardPath);
        game.stackWinAnimations = CardPrefabs.WinAnimations();
        game.uiPrefab = UnityHost.LoadPrefab(CardPrefabs.GameUIPath);
        float uiAngle = ((pileCount - 1) / 2f + 1.5f) * Step;
        game.uiRoot = Make.Obj("UIRoot", g.transform, OnArc(new Vector3(0, 0.8f, 0), uiAngle)).transform;
        game.uiRoot.localRotation = Quaternion.Euler(0, uiAngle, 0);
        game.scoreRoot = Make.Obj("ScoreRoot", g.transform, new Vector3(0, 1.4f, 0.55f));
        game.playPosition = Make.Obj("PlayPosition", g.transform).transform;

        Make.Mesh(Make.Obj("TableTop", g.transform, new Vector3(0, 0.72f, 0.45f)));
        game.fakeDeck = Make.Obj("FakeDeck", g.transform, new Vector3(0, 0.76f, 0.35f));
        Make.Mesh(game.fakeDeck, Make.Mat("FakeDeck", "_RimColor"));
        // The start control, off from the deal until the player stands, covers the cards' places,
        // so the laser finds it and not the deck, whose cards are made by the table's first deal.
        Make.Box(game.fakeDeck, new Vector3(1f, 0.6f, 0.3f)).center = new Vector3(0, 0.24f, 0.15f);
        game.startControl = game.fakeDeck.AddComponent<GameControl>();
        game.startControl.cardGame = game;

        game.initialDeal = Make.Sound("InitialDeal", g.transform);
        game.wasteDeal = Make.Sound("WasteDeal", g.transform);
        game.cardSelect = Make.Sound("CardSelect", g.transform);
        game.cardPlaceSounds = new[] { Make.Sound("CardPlace0", g.transform, 0.2f), Make.Sound("CardPlace1", g.transform, 0.2f) };

        // The seat is where the table stands; the player sits facing the cards.
        var seat = Make.Obj("Seat", g.transform).AddComponent<Seat>();
        seat.bookTrans = Make.Obj("BookPlace", seat.transform, new Vector3(0, 0.9f, 0.4f)).transform;
        // The chair is frozen while the player sits on it; the laser passes through it.
        GameObject chair = Make.Obj("Chair", seat.transform);
        chair.layer = Make.IgnoreRaycastLayer;
        Make.Box(chair, new Vector3(0.5f, 0.9f, 0.5f)).center = new Vector3(0, 0.45f, 0);
        chair.AddComponent<Rigidbody>().useGravity = false;
        chair.AddComponent<LargeObjectPush>();
        seat.targets = new[] { g, chair };
        TeleportArea area = MainScene.Area("TeleportArea", Vector3.zero, seat, g.transform);
        game.startControl.tp = area;
        return area;
    }

    static Vector3 OnArc(Vector3 origin, float degrees)
    {
        float a = degrees * Mathf.Deg2Rad;
        return origin + new Vector3(Radius * Mathf.Sin(a), 0, Radius * Mathf.Cos(a));
    }

    // A stack the laser can point at, with the indicator placeholder its script replaces.
    static GameObject Stack(string name, Transform table, Quaternion rotation)
    {
        GameObject g = Make.Obj(name, table);
        g.tag = Tags.Stack;
        g.transform.localRotation = rotation;
        Back(g);
        Make.Mesh(Make.Obj("Indicator", g.transform), Make.Mat(name + "Indicator", "_Color"));
        return g;
    }

    // A card-sized collider just behind the stack's cards, so the laser finds the cards first.
    static void Back(GameObject stack)
    {
        Make.Box(stack, new Vector3(Card.CardDimensions.x, 0.002f, Card.CardDimensions.z)).center = new Vector3(0, -0.01f, 0);
    }

    static T Indicated<T>(T stack) where T : CardStack
    {
        stack.indicator = stack.transform.GetChild(0).gameObject;
        return stack;
    }

    // A card's code: value (a, 2-9, t, j, q, k) then suit (c, s, h, d), e.g. "7h" or "ts".
    public static string Code(Card card)
    {
        return "a23456789tjqk"[(int)card.GetValue()] + "cshd"[(int)card.GetSuit()].ToString();
    }

    static List<Card> InStackOrder(IEnumerable<Card> cards)
    {
        return cards.OrderBy(c => c.GetCardStack() == null ? 0 : c.GetCardStack().GetCards().IndexOf(c)).ToList();
    }

    static bool Lit(GhostCard ghost)
    {
        return ghost.cardMeshRenderer.materials[1].GetColor("_Color").a > 0.35f;
    }

    static string Cards(IEnumerable<Card> cards)
    {
        return string.Join(" ", cards.Select(c => c.IsFaceUp() ? Code(c) : "##"));
    }

    static string Tops(IEnumerable<CardStack> stacks)
    {
        return string.Join(" ", stacks.Select(s => s.CardCount() == 0 ? "--" : Code(s.GetTopCard()) + (s.CardCount() > 1 ? "(" + s.CardCount() + ")" : "")));
    }

    // Each table on a line; a table with a game also shows its stacks, its score, the cards held
    // or lit up and where they can go, and its tutorial label.
    public static void Show(TextWriter o)
    {
        foreach (CardGame game in Object.FindObjectsOfType<CardGame>().OrderBy(t => t.transform.position.x))
        {
            string state = !game.ActiveGame ? "no game" : game.CurrentGame ? "playing" : game.fakeDeck.activeSelf ? "paused, cards put away" : "paused";
            WinCardAnimation win = game.GetComponentInChildren<WinCardAnimation>();
            if (win != null)
            {
                state = "won, win animation playing";
            }
            o.WriteLine("Table " + game.name + " (" + game.gameType + "): " + state);
            if (!game.ActiveGame || game.deck.GetContainedCards() == null)
            {
                continue;
            }
            o.WriteLine("  score " + game.GetScore() + ", deck " + game.deck.GetContainedCardsRemaining()
                + (game.deck.GetDiscardedCards().Count > 0 ? " (+" + game.deck.GetDiscardedCards().Count + " under the waste)" : "")
                + (game.waste.CardCount() > 0 ? ", waste " + Cards(game.waste.GetCards()) : ""));
            o.WriteLine("  foundations " + Tops(game.foundations.Cast<CardStack>()) + (game.cells.Count > 0 ? ", cells " + Tops(game.cells.Cast<CardStack>()) : ""));
            foreach (Pile pile in game.piles)
            {
                o.WriteLine("  " + pile.name + ": " + Cards(pile.GetCards()));
            }
            // The cards held and those lit up, and where ghost cards show that they can go; the
            // ghosts of the stack they would drop on now are lit.
            var parts = new List<string>();
            List<Card> held = InStackOrder(game.deck.GetCards().Where(c => c.selectSprite.activeSelf));
            List<Card> lit = InStackOrder(game.deck.GetCards().Where(c => c.highlightSprite.activeSelf));
            var targets = game.piles.Cast<CardStack>().Concat(game.cells.Cast<CardStack>()).Concat(game.foundations.Cast<CardStack>())
                .Where(s => s.GhostCardCount() > 0)
                .Select(s => s.GetComponentsInChildren<GhostCard>().Any(Lit) ? "[" + s.name + "]" : s.name).ToList();
            if (held.Count > 0)
            {
                parts.Add("holding " + Cards(held));
            }
            if (lit.Count > 0)
            {
                parts.Add("highlighted " + Cards(lit));
            }
            if (targets.Count > 0)
            {
                parts.Add("can go to " + string.Join(" ", targets));
            }
            if (parts.Count > 0)
            {
                o.WriteLine("  " + string.Join("; ", parts));
            }
            if (game.ui.tutorialLabel.transform.parent.gameObject.activeInHierarchy && game.ui.tutorialLabel.text != "")
            {
                o.WriteLine("  label: " + game.ui.tutorialLabel.text);
            }
        }
    }
}
