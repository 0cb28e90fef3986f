/*
 * Sit brings a table up through the house and returns its CardGame. Bare loads only the tables,
 * with generated cards and empty stacks, so stack rules can be tried one call at a time. Cards are
 * named by Tables.Code as a rank character then a suit character, such as "th" or "as"; Find,
 * Cards and Top translate between these codes and Card objects. Drag acts through the pointer as a
 * player would, PlayLine drives a whole game through CardGame's own selection calls, and Targets
 * lists every stack that would accept a card's run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The card tables: each game played with the Daydream laser from the start, then the rules of
/// each kind of stack on the tables as the example builds them.
/// </summary>
public class TableTests
{
    // A winning play of the first deal of WinnableKlondike3 drawing one card, after the ace of
    // spades has gone up: card>stack moves (t pile, f any foundation that takes it), d draws.
    const string KlondikeLine1 = "4c>t3 3c>t4 4d>t5 2d>t5 ac>f 5c>t2 qs>t6 jd>t6 th>t4 kh>t0 5h>t6 js>t1 6c>t5 d d d d 2c>f "
        + "d d ah>f 2h>f d d 9c>t4 8d>t4 d d ts>t0 9h>t0 8s>t0 7d>t0 2s>f d d d ad>f 2d>f 3c>f 4c>f 4s>t0 d 3s>f 4s>f 5s>f "
        + "d 8c>t6 d 7s>t4 6h>t4 9d>t2 3h>f 4h>f 5h>f kc>t3 qh>t3 ks>t1 3d>f 4d>f 5c>f 6c>f 6h>f 7c>f 8c>f d td>t3 d qd>t1 "
        + "jc>t1 d 9s>t3 8d>t3 9c>f d 6d>t3 d 7h>f d d kd>t4 d 8h>f 8s>t2 9h>f th>f 9d>t0 tc>f jc>f d 5d>f 6d>f 7d>f d 6s>f "
        + "7s>f 8s>f 8d>f 9d>f 9s>f ts>f td>f jd>f qd>f js>f qs>f kd>f ks>f d qc>f d jh>f qh>f kh>f kc>f";

    // A winning play of the tutorial's deal, its five prompted moves first.
    const string TutorialLine = "8h>t2 as>f 2s>f kd>t0 9c>t4 th>t6 7s>t6 9h>t5 8c>t5 kh>t1 d d qd>t3 js>t3 7c>t6 d qs>t0 d d d "
        + "jh>t0 tc>t0 d qc>t1 d d 7h>t0 6c>t0 d d d d 5h>t0 d 3s>f d 4s>f d d ah>f d 2d>t4 d d 6d>t3 d 2h>f d "
        + "6s>t2 d d d d d 4c>t0 d 5c>t3 4d>t3 3c>t3 5s>f 8d>t4 ac>f 6h>t4 7d>t6 ks>t2 5d>t6 3h>f jc>t5 3d>t0 qh>t2 "
        + "d d 4h>f 4c>t6 5h>f 6h>f 5d>t0 6s>f 6c>t6 7h>f 6d>t4 7s>f 8h>f 7d>t0 8s>f ad>f 2d>f 3d>f ts>t6 8d>t3 "
        + "9s>f ts>f th>t2 js>f jh>t1 qs>f d 2c>f 3c>f 4c>f 4d>f 5d>f 5c>f 6c>f 6d>f 7d>f 7c>f 8c>f 9h>f 8d>f 9c>f "
        + "tc>f th>f jh>f jc>f qc>f qh>f kh>f ks>f d 9d>f";

    [Fact]
    public void KlondikeDealsMovesRefusesDrawsUndoesAndWinsAWinnableLine()
    {
        CardGame game = Sit("Klondike");
        // Up to 30 new deals are tried until pile 0 shows the ten of hearts. The table starts on
        // the tutorial deal, whose first pile shows the ace of spades, and the asserts below fail
        // if no deal matches.
        for (int i = 0; i < 30 && Top(game.piles[0]) != "th"; i++)
        {
            Play.Run("aim Klondike/NewGame", "click", "wait 5");
        }
        // Seven piles of 1 to 7 cards use 28 of the 52 cards and one more is turned to the waste,
        // leaving 23 in the deck.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, game.piles.Select(p => p.CardCount()));
        Assert.Equal("qs", Top(game.waste));
        Assert.Equal(23, game.deck.GetContainedCardsRemaining());

        Card ace = Find(game, "as");
        Drag("Klondike", ace, "Foundation0");
        Assert.IsType<Foundation>(ace.GetCardStack());
        Assert.Equal(15, game.GetScore());

        // The ten of hearts dropped on Pile6 is refused and falls back onto pile 0.
        Drag("Klondike", Find(game, "th"), "Pile6");
        Assert.Equal("th", Top(game.piles[0]));

        // One deck click turns a single card to the waste, and Undo puts it back, restoring both
        // the waste top and the deck count.
        Play.Run("aim Klondike/Deck", "click", "wait 1.5");
        Assert.Equal("8h", Top(game.waste));
        Assert.Equal(22, game.deck.GetContainedCardsRemaining());
        Play.Run("aim Klondike/Undo", "click", "wait 1.5");
        Assert.Equal("qs", Top(game.waste));
        Assert.Equal(23, game.deck.GetContainedCardsRemaining());

        PlayLine(game, KlondikeLine1);

        // Winning records a win for table 0, completes onboarding and unlocks exactly one clue.
        Assert.Equal(1, PlayerData.GetTableStats(0).gamesWon);
        Assert.True(PlayerData.OnBoardingCompleted);
        Assert.Single(PlayerData.GetUnlockedClues());
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void YukonDealsFiveUpOnEachPileMovesALegalCardAndRefusesAStuckOne()
    {
        CardGame game = Sit("Yukon");
        // After the first pile, pile i holds i face-down cards under five face-up ones, 52 cards
        // in all.
        Assert.Equal(new[] { 1, 6, 7, 8, 9, 10, 11 }, game.piles.Select(p => p.CardCount()));
        Assert.Equal(new[] { 1, 5, 5, 5, 5, 5, 5 }, game.piles.Select(p => p.GetCards().Count(c => c.IsFaceUp())));
        MovesALegalCardAndRefusesAStuckOne("Yukon", game);
    }

    [Fact]
    public void SpiderStartsWithTwoAcesAndTwoKingsUpMovesALegalCardAndRefusesAStuckOne()
    {
        CardGame game = Sit("Spider");
        // The first character of each top code is its rank, so the foundation tops read ace, ace,
        // king, king.
        Assert.Equal("aakk", string.Concat(game.foundations.Select(f => Top(f)[0])));
        Assert.Equal(game.foundations[0].GetTopCard().GetColor(), game.foundations[1].GetTopCard().GetColor());
        Assert.NotEqual(game.foundations[0].GetTopCard().GetColor(), game.foundations[2].GetTopCard().GetColor());
        Assert.All(game.piles, p => Assert.Equal(6, p.CardCount()));
        MovesALegalCardAndRefusesAStuckOne("Spider", game);
    }

    [Fact]
    public void SpiderFoundationCardsAreLookedAtWithoutErrorAndTakeNoCardFromTheWrongPairOfPiles()
    {
        CardGame game = Sit("Spider");
        foreach (Foundation foundation in game.foundations)
        {
            // Aiming at a foundation card must print nothing and log no error.
            Assert.Equal("", Play.Run("aim Spider/" + Top(foundation), "wait 0.5"));
        }
        Assert.Empty(UnityHost.Errors);

        // The first ace's two is refused from a pile under the second foundation, taken from its own.
        Foundation first = game.foundations[0];
        // Top(first)[1] is the suit character of the first foundation's ace, so this finds the two
        // of that suit wherever it was dealt.
        Card two = Find(game, "2" + Top(first)[1]);
        two.GetCardStack().RemoveCard(two);
        game.piles[2].AddCard(two);
        Assert.False(first.CanAddCard(new List<Card> { two }));
        game.piles[2].RemoveCard(two);
        game.piles[0].AddCard(two);
        Assert.True(first.CanAddCard(new List<Card> { two }));
    }

    [Fact]
    public void FreeCellDealsAllCardsUpMovesOneToACellAndTakesBackADragAwayFromItsTargets()
    {
        CardGame game = Sit("FreeCell");
        Assert.Equal(new[] { 6, 6, 6, 6, 7, 7, 7, 7 }, game.piles.Select(p => p.CardCount()));
        Assert.All(game.piles, p => Assert.All(p.GetCards(), c => Assert.True(c.IsFaceUp())));

        // Dragged to the right, away from the cells and the piles it could go on, it comes back.
        Card card = game.piles[7].GetTopCard();
        // The card has no foundation among its targets, and Undo is a point away from every stack,
        // so the drag can only end back on pile 7.
        Assert.DoesNotContain(Targets(game, card), s => s is Foundation);
        Drag("FreeCell", card, "Undo");
        Assert.Same(game.piles[7], card.GetCardStack());

        Drag("FreeCell", card, "Cell0");
        Assert.Same(game.cells[0], card.GetCardStack());
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void TheKlondikeTableStartsWithTheTutorialDeckAndPromptsOnItsLabel()
    {
        CardGame game = Sit("Klondike");
        // The tutorial deal puts these five cards on top of the first five piles; the nine of
        // clubs on Pile2 is where the eight of hearts goes.
        Assert.Equal("as 8h 9c kd th", string.Join(" ", game.piles.Take(5).Select(p => Top(p))));
        Assert.Contains("label: Move the highlighted card stack with the arrow keys or select one with the mouse.", Play.Run("show"));

        // Holding the click on the eight switches the label to the prompt for that card. Releasing
        // over Pile2 moves the card and advances the label.
        Play.Run("aim Klondike/8h", "hold click", "wait 0.1");
        Assert.Contains("label: Move the eight of hearts onto the nine of clubs.", Play.Run("show"));
        Play.Run("aim Klondike/Pile2", "wait 0.1", "release click", "wait 1.5");
        Assert.Equal("8h", Top(game.piles[2]));
        Assert.Contains("label: You can also move whole stacks of cards.", Play.Run("show"));
    }

    [Fact]
    public void AWonTutorialIsNotDealtAgainAndThreeCardDrawEndsTheKlondikeGame()
    {
        PlayLine(Sit("Klondike"), TutorialLine);
        Assert.Equal(1, PlayerData.GetTableStats(0).gamesWon);

        // Reopening on the same data folder deals no tutorial, so no label appears.
        CardGame game = Sit("Klondike", Play.DataFolder);
        Assert.DoesNotContain("label:", Play.Run("show"));

        // The second click on Three Card Draw confirms the change, which ends the running game.
        Play.Run("key M", "wait 3", "aim Journal/Options", "click", "wait 2", "aim Journal/Three Card Draw", "click", "click");
        Assert.Contains("Table Klondike (Klondike): no game", Play.Run("show"));
        Play.Run("key M", "wait 4");
        // After the journal closes, the waste holds three cards, as a three-card draw gives.
        Assert.Equal(3, game.waste.CardCount());
    }

    [Fact]
    public void PilesBuildDownInAlternatingColoursFromAKingAndGiveUpFaceUpRuns()
    {
        CardGame klondike = Bare("Klondike");
        Pile pile = klondike.piles[0];
        // An empty Klondike pile takes a king and refuses a queen.
        Assert.True(pile.CanAddCard(Cards(klondike, "kh")));
        Assert.False(pile.CanAddCard(Cards(klondike, "qh")));
        // The 7c is laid face down under the face-up 9s, so the 7c cannot be lifted and the 9s
        // alone is the movable run.
        pile.AddCard(Find(klondike, "7c", false));
        pile.AddCard(Find(klondike, "9s"));
        // The 8h then 7s continue down from the 9s in alternating colours. The 8c repeats black,
        // and the 7h skips a rank.
        Assert.True(pile.CanAddCard(Cards(klondike, "8h", "7s")));
        Assert.False(pile.CanAddCard(Cards(klondike, "8c")));
        Assert.False(pile.CanAddCard(Cards(klondike, "7h")));
        Assert.Null(pile.CanRemoveCard(Find(klondike, "7c", false)));
        Assert.Equal(Cards(klondike, "9s"), pile.CanRemoveCard(Find(klondike, "9s")));
        klondike.piles[1].AddCard(Find(klondike, "2d"));
        // The same ace on the same two is refused by Klondike and accepted by Yukon.
        Assert.False(klondike.piles[1].CanAddCard(Cards(klondike, "ac")));

        CardGame yukon = Bare("Yukon");
        yukon.piles[1].AddCard(Find(yukon, "2d"));
        Assert.True(yukon.piles[1].CanAddCard(Cards(yukon, "ac")));

        CardGame freeCell = Bare("FreeCell");
        // An empty FreeCell pile takes any card.
        Assert.True(freeCell.piles[0].CanAddCard(Cards(freeCell, "5d")));
        freeCell.piles[1].AddCard(Find(freeCell, "9s"));
        freeCell.piles[1].AddCard(Find(freeCell, "8h"));
        freeCell.piles[1].AddCard(Find(freeCell, "6c"));
        // From 9s, 8h, 6c the 8h cannot be lifted, because the 6c does not follow it; the 6c alone
        // can be lifted.
        Assert.Null(freeCell.piles[1].CanRemoveCard(Find(freeCell, "8h")));
        Assert.Equal(Cards(freeCell, "6c"), freeCell.piles[1].CanRemoveCard(Find(freeCell, "6c")));
    }

    [Fact]
    public void FoundationsTakeOneCardUpFromAnAceInOneSuitAndSpiderOnesAlsoDownFromTheirPiles()
    {
        CardGame klondike = Bare("Klondike");
        Foundation foundation = klondike.foundations[0];
        Assert.False(foundation.CanAddCard(Cards(klondike, "2h")));
        // The empty foundation takes only an ace; an ace placed face down shows face up.
        Assert.True(foundation.CanAddCard(Cards(klondike, "ah")));
        foundation.AddCard(Find(klondike, "ah", false));
        Assert.True(foundation.GetTopCard().IsFaceUp());
        // After the ace it takes the next rank of the same suit, one card at a time. It refuses
        // another suit, a skipped rank and a two-card run.
        Assert.True(foundation.CanAddCard(Cards(klondike, "2h")));
        Assert.False(foundation.CanAddCard(Cards(klondike, "2d")));
        Assert.False(foundation.CanAddCard(Cards(klondike, "3h")));
        Assert.False(foundation.CanAddCard(Cards(klondike, "2h", "ac")));

        CardGame spider = Bare("Spider");
        // Spider foundation 2 starts from a king and builds down, so the ace is refused.
        Assert.False(spider.foundations[2].CanAddCard(Cards(spider, "ad")));
        Assert.True(spider.foundations[2].CanAddCard(Cards(spider, "kd")));
        spider.foundations[2].AddCard(Find(spider, "kd"));
        spider.piles[4].AddCard(Find(spider, "qd"));
        spider.piles[5].AddCard(Find(spider, "qh"));
        // The queen of diamonds is taken from pile 4 but refused once it sits on pile 0, and the
        // queen of hearts is another suit. Foundation 0 likewise takes its two from pile 1, so
        // each foundation draws only on its own pair of piles.
        Assert.True(spider.foundations[2].CanAddCard(Cards(spider, "qd")));
        Assert.False(spider.foundations[2].CanAddCard(Cards(spider, "qh")));
        spider.piles[4].RemoveCard(Find(spider, "qd"));
        spider.piles[0].AddCard(Find(spider, "qd"));
        Assert.False(spider.foundations[2].CanAddCard(Cards(spider, "qd")));
        spider.foundations[0].AddCard(Find(spider, "as"));
        spider.piles[1].AddCard(Find(spider, "2s"));
        Assert.True(spider.foundations[0].CanAddCard(Cards(spider, "2s")));
    }

    [Fact]
    public void CellsHoldOneCard()
    {
        CardGame game = Bare("FreeCell");
        Cell cell = game.cells[0];
        // A two-card run never fits a cell; a single card does, and a filled cell refuses any
        // other card.
        Assert.False(cell.CanAddCard(Cards(game, "9s", "8h")));
        Assert.True(cell.CanAddCard(Cards(game, "8h")));
        cell.AddCard(Find(game, "8h"));
        Assert.False(cell.CanAddCard(Cards(game, "3c")));
        Assert.Equal(Cards(game, "8h"), cell.GetLargestStack());
    }

    [Fact]
    public void SpiderPilesTakeOneUpOrDownInAnySuitWrappingKingAndAceButNotWhenEmpty()
    {
        CardGame game = Bare("Spider");
        Pile pile = game.piles[0];
        // An empty Spider pile refuses every card.
        Assert.False(pile.CanAddCard(Cards(game, "5c")));
        pile.AddCard(Find(game, "kc"));
        pile.AddCard(Find(game, "6h"));
        // On the 6h either the 5c or the 7h fits, one rank away in any suit; the 8h is two ranks
        // away.
        Assert.True(pile.CanAddCard(Cards(game, "5c")));
        Assert.True(pile.CanAddCard(Cards(game, "7h")));
        Assert.False(pile.CanAddCard(Cards(game, "8h")));
        // The king under the six cannot be lifted.
        Assert.Null(pile.CanRemoveCard(Find(game, "kc")));
        pile.RemoveCard(Find(game, "6h"));
        // With the king on top, both the ace and the queen fit, so ranks wrap from king to ace.
        Assert.True(pile.CanAddCard(Cards(game, "ah")));
        Assert.True(pile.CanAddCard(Cards(game, "qd")));
    }

    [Fact]
    public void TheWasteTakesNothingAndGivesOnlyItsTopCard()
    {
        CardGame game = Bare("Klondike");
        Waste waste = game.waste;
        waste.AddCard(Find(game, "3d", false));
        waste.AddCard(Find(game, "9c", false));
        // Cards added face down show face up on top of the waste.
        Assert.True(waste.GetTopCard().IsFaceUp());
        Assert.False(waste.CanAddCard(Cards(game, "8h")));
        Assert.Null(waste.CanRemoveCard(Find(game, "3d")));
        Assert.Equal(Cards(game, "9c"), waste.CanRemoveCard(Find(game, "9c")));
    }

    [Fact]
    public void FreeCellMovesARunOnlyAsLongAsItsFreeCellsAndEmptyPilesAllow()
    {
        CardGame game = Bare("FreeCell");
        // Piles 0 to 6 get one card each and pile 7 gets the run 8s, 7d, 6s. The 9d on pile 3
        // would take the 8s by rank and colour.
        string[] tops = { "qh", "4c", "2d", "9d", "3s", "5h", "7c" };
        for (int i = 0; i < tops.Length; i++)
        {
            game.piles[i].AddCard(Find(game, tops[i]));
        }
        foreach (string code in new[] { "8s", "7d", "6s" })
        {
            game.piles[7].AddCard(Find(game, code));
        }
        List<Card> run = game.piles[7].CanRemoveCard(Find(game, "8s"));
        Assert.Equal(3, run.Count);
        // With cells 0 to 2 filled and no empty pile, the three-card run has no target, so the
        // refusal turns on the run's length.
        game.cells[0].AddCard(Find(game, "as"));
        game.cells[1].AddCard(Find(game, "ks"));
        game.cells[2].AddCard(Find(game, "kd"));
        Assert.False(game.CheckTargets(run));
        // Emptying pile 0 makes the run movable. Refilling the pile takes that back, and freeing
        // cell 1 allows the move again.
        game.piles[0].RemoveCard(Find(game, "qh"));
        Assert.True(game.CheckTargets(run));
        game.piles[0].AddCard(Find(game, "qh"));
        Assert.False(game.CheckTargets(run));
        game.cells[1].RemoveCard(Find(game, "ks"));
        Assert.True(game.CheckTargets(run));
    }

    // Into the house and seated at the table, the deal laid out.
    static CardGame Sit(string table, string dataFolder = null)
    {
        Play.IntoMainScene(dataFolder);
        // Clicking the table's FakeDeck seats the player and lays out the deal; six seconds let
        // both finish, which the next assert checks.
        Play.Run("aim " + table + "/FakeDeck", "click", "wait 6");
        Assert.True(Play.Player.IsSitting());
        return GameObject.Find(table).GetComponent<CardGame>();
    }

    // The tables alone, their cards made but not dealt, for the rules of their stacks.
    static CardGame Bare(string table)
    {
        // The host is reset, then a scene holding only the tables is registered and loaded.
        UnityHost.Reset();
        Tables.RegisterPrefabs();
        UnityHost.RegisterScene("Tables", () => Tables.Build());
        UnityHost.LoadScene("Tables");
        CardGame game = GameObject.Find(table).GetComponent<CardGame>();
        // Cards are generated into the deck but not dealt, so every stack starts empty, and Find
        // looks cards up through the deck's card list.
        game.deck.Generate(1, game);
        return game;
    }

    // Plays a line through the table's own selection, a step a second, until the game finishes
    // itself or the line ends, then lets the win play out.
    static void PlayLine(CardGame game, string line)
    {
        foreach (string step in line.Split(' '))
        {
            // Once the deck and the waste are empty and every pile reports IsCompete, the game
            // finishes itself, so any remaining steps are skipped.
            if (game.deck.GetCardsRemaining() == 0 && game.waste.CardCount() == 0 && game.piles.All(p => p.IsCompete()))
            {
                break;
            }
            if (step == "d")
            {
                // A "d" step selects the deck, drawing as a click on it would.
                game.deck.Select();
            }
            else
            {
                // A move step is a card code, '>', then 't' with a pile digit or 'f'. For "4c>t3"
                // the card is 4c, step[3] is 't' and step[4] - '0' gives pile 3. For 'f' the first
                // foundation that takes the run is used, and First throws if none does.
                Card card = Find(game, step.Substring(0, 2));
                List<Card> run = card.GetCardStack().CanRemoveCard(card);
                CardStack to = step[3] == 'f' ? game.foundations.First(f => f.CanAddCard(run)) : game.piles[step[4] - '0'];
                // These three calls make the move through the table's own selection; the assert
                // confirms the card landed where the step said.
                game.SetSelectedCard(run);
                game.UpdateTargets();
                game.SelectCardStack(to);
                Assert.Same(to, card.GetCardStack());
            }
            Play.Run("wait 1");
        }
        Play.Run("wait 12");
    }

    // As a player does it: point at the card, hold the click, point at the stack and let go.
    static void Drag(string table, Card card, string to)
    {
        // Short waits between hold, aim and release let the drag register, and 1.5 seconds let the
        // card settle before the caller reads its stack.
        Play.Run("aim " + table + "/" + Tables.Code(card), "hold click", "wait 0.1", "aim " + table + "/" + to, "wait 0.1", "release click", "wait 1.5");
    }

    // A card of a pile that has nothing to move stays where it is dragged from; a top card that
    // can go somewhere lands there. New deals come until there are both.
    static void MovesALegalCardAndRefusesAStuckOne(string table, CardGame game)
    {
        // Up to 20 new deals are tried. If none has both kinds of card, Stuck returns null and the
        // lines below fail on it.
        for (int i = 0; i < 20 && (Stuck(game) == null || Movable(game) == null); i++)
        {
            Play.Run("aim " + table + "/NewGame", "click", "wait 5");
        }
        Card stuck = Stuck(game);
        CardStack home = stuck.GetCardStack();
        // The stuck card is dragged onto the first other pile and must stay where it was.
        Drag(table, stuck, game.piles.First(p => p != home).name);
        Assert.Same(home, stuck.GetCardStack());

        Card card = Movable(game);
        List<CardStack> targets = Targets(game, card);
        Drag(table, card, targets[0].name);
        // The card only has to end on one of its targets, not necessarily the one it was dropped
        // on.
        Assert.Contains(card.GetCardStack(), targets);
        Assert.Empty(UnityHost.Errors);
    }

    static Card Stuck(CardGame game)
    {
        // A pile counts as stuck when it has cards and each one is either face down or has no
        // target. Its top card is returned, or null when no pile qualifies.
        return game.piles.Where(p => p.CardCount() > 0 && p.GetCards().All(c => !c.IsFaceUp() || Targets(game, c).Count == 0))
            .Select(p => p.GetTopCard()).FirstOrDefault();
    }

    static Card Movable(CardGame game)
    {
        // Empty piles give a null top card and are passed over; the first top card with at least
        // one target wins.
        return game.piles.Select(p => p.GetTopCard()).FirstOrDefault(c => c != null && Targets(game, c).Count > 0);
    }

    static List<CardStack> Targets(CardGame game, Card card)
    {
        // CanRemoveCard gives the run that would move with the card, or null when the card cannot
        // be lifted, and then no stack is listed.
        List<Card> run = card.GetCardStack().CanRemoveCard(card);
        return game.piles.Cast<CardStack>().Concat(game.foundations).Concat(game.cells)
            .Where(s => run != null && s != card.GetCardStack() && s.CanAddCard(run)).ToList();
    }

    static Card Find(CardGame game, string code, bool faceUp = true)
    {
        // The code must match a card in the deck's list, or First throws.
        Card card = game.deck.GetCards().First(c => Tables.Code(c) == code);
        // The card is flipped to the requested face, so Find gives face-up cards by default and
        // passing false lays the card face down.
        if (card.IsFaceUp() != faceUp)
        {
            card.Flip();
        }
        return card;
    }

    static List<Card> Cards(CardGame game, params string[] codes)
    {
        // Every card comes back face up, since Find's default is used.
        return codes.Select(code => Find(game, code)).ToList();
    }

    static string Top(CardStack stack)
    {
        // An empty stack reads as "--", so comparisons such as the deal loop's never meet a null
        // top card.
        return stack.CardCount() == 0 ? "--" : Tables.Code(stack.GetTopCard());
    }
}
