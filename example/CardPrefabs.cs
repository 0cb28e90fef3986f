// The card tables' prefabs: the card and its ghost, the stack indicators, the table's buttons and
// labels, and the stack win animations. Art is blank; the cards stand upright, facing the player.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class CardPrefabs
{
    public const string CardPath = "Prefabs/CardGame/Card";
    public const string GhostCardPath = "Prefabs/CardGame/GhostCard";
    public const string PileIndicator = "Prefabs/CardGame/PileIndicator";
    public const string FoundationIndicator = "Prefabs/CardGame/FoundationIndicator";
    public const string GameUIPath = "Prefabs/CardGame/GameUI";
    public const string WinAnimation = "Prefabs/CardGame/WinAnimation";

    // One stack win animation per clue a won game can unlock; the Letter is found in the house.
    public static readonly string[] WinClues = { "Locket", "Portrait", "MusicBox", "Diary" };

    // Length of the win animation's clip, at whose end it calls OnFinish.
    public const float WinAnimationLength = 5f;

    static readonly string[] Suits = { "Club", "Spade", "Heart", "Diamond" };

    public static void Register()
    {
        UnityHost.RegisterPrefab(CardPath, BuildCard);
        UnityHost.RegisterPrefab(GhostCardPath, BuildGhostCard);
        UnityHost.RegisterPrefab(PileIndicator, () => Indicator("PileIndicator"));
        UnityHost.RegisterPrefab(FoundationIndicator, () => Indicator("FoundationIndicator"));
        UnityHost.RegisterPrefab(GameUIPath, BuildGameUI);
        for (int i = 0; i < WinClues.Length; i++)
        {
            string clue = WinClues[i];
            UnityHost.RegisterPrefab(WinAnimation + i, () => BuildWinAnimation(clue));
        }
    }

    public static GameObject[] WinAnimations()
    {
        var list = new GameObject[WinClues.Length];
        for (int i = 0; i < list.Length; i++)
        {
            list[i] = UnityHost.LoadPrefab(WinAnimation + i);
        }
        return list;
    }

    // A card lies in its local x (width) and z (height, the top edge at -z); its face is +y.
    static GameObject BuildCard()
    {
        GameObject g = Make.Obj("Card");
        g.tag = Tags.Card;
        // Only the top strip of a card shows under the next card of a pile, so that is what the
        // laser can point at.
        BoxCollider box = Make.Box(g, new Vector3(CardSize.x, 0.002f, CardSize.z * 0.25f));
        box.center = new Vector3(0, 0, -CardSize.z * 0.375f);
        var card = g.AddComponent<Card>();
        card.cardAnimator = g.AddComponent<Animator>();
        g.AddComponent<CardName>();

        card.cardFlipRoot = Make.Obj("FlipRoot", g.transform);
        GameObject face = Make.Obj("Face", card.cardFlipRoot.transform);
        card.cardMeshRenderer = Make.Mesh(face, CardMat("CardFace"), CardMat("CardBack"));
        card.highlightSprite = Make.Obj("Highlight", card.cardFlipRoot.transform);
        card.selectSprite = Make.Obj("Selected", card.cardFlipRoot.transform);
        card.deckHighlightSprite = Make.Obj("DeckHighlight", card.cardFlipRoot.transform);
        card.trailEffect = Make.Obj("Trail", g.transform);
        foreach (GameObject sprite in new[] { card.highlightSprite, card.selectSprite, card.deckHighlightSprite, card.trailEffect })
        {
            sprite.SetActive(false);
        }

        card.suitMaterials = SuitMats("Suit");
        card.opaqueSuitMaterials = SuitMats("OpaqueSuit");
        card.faceCardMaterials = SuitMats("FaceCard");
        card.opaqueFaceCardMaterials = SuitMats("OpaqueFaceCard");
        card.opaqueBackMaterial = CardMat("OpaqueBack");
        return g;
    }

    static readonly Vector3 CardSize = Card.CardDimensions;

    static Material CardMat(string name)
    {
        return Make.Mat(name, "_Color");
    }

    static Material[] SuitMats(string kind)
    {
        var mats = new Material[Suits.Length];
        for (int i = 0; i < mats.Length; i++)
        {
            mats[i] = CardMat(kind + Suits[i]);
            mats[i].SetFloat("_FirstBlendValue", 0);
            mats[i].SetFloat("_SecondBlendValue", 0);
        }
        return mats;
    }

    // No collider, so the laser passes through to the stack.
    static GameObject BuildGhostCard()
    {
        GameObject g = Make.Obj("GhostCard");
        var ghost = g.AddComponent<GhostCard>();
        ghost.cardMeshRenderer = Make.Mesh(Make.Obj("Face", g.transform));
        ghost.suitMaterials = SuitMats("GhostSuit");
        ghost.overlaySelected = Make.Obj("OverlaySelected", g.transform).AddComponent<SpriteRenderer>();
        ghost.overlayNormal = Make.Obj("OverlayNormal", g.transform).AddComponent<SpriteRenderer>();
        return g;
    }

    // A stack's outline; child 0 lights up when the stack is highlighted.
    static GameObject Indicator(string name)
    {
        GameObject g = Make.Obj(name);
        Make.Mesh(g, Make.Mat(name, "_Color"));
        Make.Obj("Highlight", g.transform).SetActive(false);
        return g;
    }

    // The table's buttons beside the piles, its score and its tutorial label.
    static GameObject BuildGameUI()
    {
        GameObject g = Make.Obj("GameUI");
        var ui = g.AddComponent<GameUI>();
        ui.newGameButton = Button("NewGame", ui, GameResetter.GameActionType.Reset, 0.1f);
        ui.autoMoveButton = Button("AutoMove", ui, GameResetter.GameActionType.AutoFoundation, 0f);
        ui.undoButton = Button("Undo", ui, GameResetter.GameActionType.Undo, -0.1f);
        ui.scoreLabel = Make.Label("Score", g.transform, "0");
        GameObject panel = Make.Obj("TutorialPanel", g.transform, new Vector3(-0.5f, 0.45f, 0f));
        panel.AddComponent<Image>();
        panel.SetActive(false);
        ui.tutorialLabel = Make.Label("TutorialLabel", panel.transform);
        return g;
    }

    static GameObject Button(string name, GameUI ui, GameResetter.GameActionType action, float height)
    {
        GameObject g = PlayerRig.Fading(name, ui.transform);
        g.transform.localPosition = new Vector3(0, height, 0);
        g.tag = Tags.GameMenu;
        Make.Box(g, new Vector3(0.08f, 0.08f, 0.01f));
        var button = g.AddComponent<GameResetter>();
        button.ui = ui;
        button.actionType = action;
        button.backgroundSprite = g.GetComponent<Image>();
        button.iconSprite = Make.Picture("Icon", g.transform);
        button.backgroundHighlight = new Sprite { name = name + "Highlight" };
        button.iconHighlight = new Sprite { name = name + "IconHighlight" };
        g.AddComponent<DPADTarget>();
        return g;
    }

    // Built inactive: the game activates its copy once it has lined the piles up, and the Animator
    // then plays its default state, whose clip calls OnFinish at its end.
    static GameObject BuildWinAnimation(string clue)
    {
        GameObject g = Make.Obj("WinAnimation" + clue);
        var win = g.AddComponent<WinCardAnimation>();
        win.ID = clue;
        win.piles = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            GameObject pile = Make.Obj("Pile" + i, g.transform, new Vector3(0, 0, 0.15f * (i - 1.5f)));
            for (int j = 0; j < 13; j++)
            {
                Make.Mesh(Make.Obj("Card" + j, pile.transform, new Vector3(0, 0.002f * j, 0)), CardMat("WinCard"), CardMat("WinBack"));
            }
            win.piles.Add(pile);
        }
        UnityHost.AddAnimationEvent(g.AddComponent<Animator>(), "", WinAnimationLength, "OnFinish");
        g.SetActive(false);
        return g;
    }
}

// Names a card's object by its code, e.g. "7h", "ts" or "ac", once the deck has set it up.
public class CardName : MonoBehaviour
{
    void Start()
    {
        name = Tables.Code(GetComponent<Card>());
    }
}
