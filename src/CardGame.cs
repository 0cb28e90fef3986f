/*
 * Runs one solitaire table for Klondike, Yukon, Spider or FreeCell: it deals cards into piles,
 * foundations, cells and a waste, reads button and direction input or hand-controller drags, and
 * moves cards through CardAnimation objects that Update advances each frame. Input goes through
 * highlight, select and target: HighlightStack marks a stack and its movable run, SelectStack
 * picks cards that CheckTargets proves can go somewhere, UpdateTargets lists and ghost-previews
 * the legal destinations, and MoveToTarget performs the move. Each player move and each waste draw
 * is pushed onto moveList as a CardGameMove that holds enough data for UndoMove to reverse it,
 * including its score change. Flags such as populatingGame, playingIntroAnimation,
 * refreshingWaste, isUndoing and autoMovingFoundation gate input and coroutines, so any code that
 * stops a coroutine early has to clear its flag. OnStartControl (via OnSit) brings the cards up
 * through PopulateGame, and OnStand sends them back to the deck.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// OnSit and OnStand are the public entry and exit for a session at this table; everything else
/// runs between them, driven by Update and the input callbacks.
/// </summary>
public class CardGame : MonoBehaviour, ISeatMessageTarget {
    /// <summary>
    /// Seconds a direction must be held before it repeats: HandleInput waits MOVE_DELAY after the
    /// first step and MOVE_DELAY_QUICK before each later repeat while the direction is still held.
    /// </summary>
    public const float MOVE_DELAY = .7f;
    public const float MOVE_DELAY_QUICK = .7f;
    public enum GameType {
        Klondike,
        Spider,
        Yukon,
        FreeCell
    }
    public enum Direction {
        None,
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// Set in OnStartControl to the table most recently sat at; it is static, so all tables share
    /// it.
    /// </summary>
    public static CardGame lastPlayedGame;

    /// <summary>
    /// Single deck model shown while the table is idle, in place of the individual cards; Update
    /// and Start swap between it and the real cards.
    /// </summary>
    public GameObject fakeDeck;
    Material fakeDeckMat;
    Color fakeDeckHighlightColor;

    public Transform uiRoot;
    public GameObject uiPrefab;
    public GameUI ui;
    public GameObject scoreRoot;

    public GameControl startControl;
    public bool UseTutorial;
    public bool AutoSolve;
    /// <summary>
    /// Undo history for the current deal, recreated by CreateGame; UndoMove pops from the end, and
    /// TableauCardRevealed and WasteRecycle add to the score of the last entry.
    /// </summary>
    List<CardGameMove> moveList;
    /// <summary>
    /// Seed passed to CreateGame; here it only names the file that SaveMoveData writes.
    /// </summary>
    int gameSeed;
    public int TableID;
    public List<string> ClueRewards;
    public GameType gameType;
    public List<Foundation> foundations;
    public List<Pile> piles;
    public Waste waste;
    public Deck deck;
    public List<Cell> cells;
    public GameObject pileOrigin;
    public float pileRadius;
    public float pileAngle;
    public float pileStartAngle;
    public GameObject foundationOrigin;
    public float foundationRadius;
    public float foundationAngle;
    public float foundationStartAngle;
    public GameObject animateParticleEffect;
    public GameObject ghostCardPrefab;
    public CardStack initialHighlightStack;
    public AudioSource initialDeal;
    public AudioSource wasteDeal;
    public AudioSource cardSelect;
    public AudioSource[] cardPlaceSounds;
    public GameObject[] stackWinAnimations;
    WinCardAnimation currentWinCardAnimation;
    AudioSource HighlightSound;
    AudioSource SelectSound;
    AudioSource MoveSound;
    AudioSource GreenHighlightSound;
    AudioSource FlyUpSound;
    AudioSource FallDownSound;
    public Transform playPosition;
    public bool flipZ;
    public Card.CardSize desiredSize;
    public float farDist;
    public float medDist;

    /// <summary>
    /// Cards that are currently picked up; null means nothing is selected, and most input handlers
    /// branch on that null before doing anything else.
    /// </summary>
    List<Card> selectedCard;
    List<Card> highlightedCards;
    /// <summary>
    /// Legal destinations for the selection or for the hovered run, in the order UpdateTargets
    /// builds them.
    /// </summary>
    List<CardStack> targetStacks;
    /// <summary>
    /// Index into targetStacks of the highlighted destination; -1 means none, which is the state
    /// while a drag has not yet pointed anywhere.
    /// </summary>
    int selectedTarget;
    /// <summary>
    /// Animations that Update advances; a finished one is removed and plays a random place sound.
    /// UndoMove refuses to run while more than one of them is active.
    /// </summary>
    List<CardAnimation> activeAnimations;
    /// <summary>
    /// Filled by PopulateValidMoves with the stacks that have at least one legal move; read by
    /// IsValidSelection, MoveToTarget and AutoSolver.
    /// </summary>
    List<CardStack> stacksWithMove;
    Direction lastMoveDirection;
    /// <summary>
    /// Auto-repeat state for HandleInput, one timer and count per direction: the timer counts down
    /// while the direction is held, and the count picks the delay for the next repeat. Both reset
    /// when the direction is released.
    /// </summary>
    float moveUpTimer;
    int moveUpCount;
    float moveDownTimer;
    int moveDownCount;
    float moveLeftTimer;
    int moveLeftCount;
    float moveRightTimer;
    int moveRightCount;
    /// <summary>
    /// The highlight is either a card stack (highlightedStack set and highlightedObject its
    /// GameObject) or some other DPAD target such as the deck or a UI object (highlightedStack
    /// null). highlightedCards is the run inside highlightedStack that is shown as movable.
    /// </summary>
    CardStack highlightedStack;
    GameObject highlightedObject;
    bool deckIsHighlighted;
    /// <summary>
    /// startPosition and startRotation are captured in Start; targetPosition and targetRotation are
    /// the goal that TweenToPosition eases toward.
    /// </summary>
    Vector3 startPosition;
    Quaternion startRotation;
    Vector3 targetPosition;
    Quaternion targetRotation;
    CardGameTutorial tutorial;
    PlayerController playerController;
    int currentScore;
    /// <summary>
    /// Incremented by each MoveToTarget and set back to zero by a waste draw.
    /// </summary>
    int moveStreak;
    /// <summary>
    /// One dealable hand per line of the resource file, given to deck.Generate as a string; loaded
    /// only for Klondike and FreeCell.
    /// </summary>
    List<string> winnableHands;
    /// <summary>
    /// reuseSeed makes the next CreateGameFreeCell or CreateGameKlondikeYukon deal the previous
    /// hand again, from lastUsedGameIndex for winnable hands or lastUsedSeed otherwise; that deal
    /// sets it back to false.
    /// </summary>
    bool reuseSeed;
    int lastUsedSeed;
    int lastUsedGameIndex;
    /// <summary>
    /// Longest pile length, cards plus ghost cards, from the last FreeCell or Yukon frame; the drag
    /// code holds the card further out when it is above 15.
    /// </summary>
    int lastLargestStack;

    /// <summary>
    /// Seeds that AutoSolver managed to win.
    /// </summary>
    List<int> solvedSeeds = new List<int>();
    /// <summary>
    /// ActiveGame means a deal is in play and Update runs its game logic; CurrentGame means the
    /// player is seated here, so input is read and the table is raised. A deal stays active after
    /// the player stands, so OnStartControl can restore it.
    /// </summary>
    public bool ActiveGame { get; set; }
    public bool CurrentGame { get; set; }

    /// <summary>
    /// Restores the win-animation rotation index from PlayerPrefs, creates the lists that Update
    /// and the targeting code rely on, and records the rest position from which the FreeCell and
    /// Yukon table raise is measured.
    /// </summary>
    void Awake() {
        if(PlayerPrefs.HasKey("currentWinAnimation")) {
            currentWinAnimation = PlayerPrefs.GetInt("currentWinAnimation", 0);
        }

        ActiveGame = false;
        activeAnimations = new List<CardAnimation>();
        targetStacks = new List<CardStack>();
        stacksWithMove = new List<CardStack>();
        startPos = transform.position;
        desiredPos = startPos;

        // Only Klondike and FreeCell have a winnable-hand resource.
        if (gameType == GameType.Klondike || gameType == GameType.FreeCell) {
            LoadWinnable();
        }
    }

    /// <summary>
    /// Loads the TextAsset from a Resources folder and splits it on the newline character, one hand
    /// per line; lines that start with NO are dropped, and every other line is kept as a hand.
    /// </summary>
    void LoadWinnable() {
        string fileName = "WinnableKlondike3";
        if (gameType == GameType.Klondike) {
            fileName = "WinnableKlondike3";
        } else if (gameType == GameType.FreeCell) {
            fileName = "WinnableFreecell";
        }
        winnableHands = new List<string>();
        TextAsset textData = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
        string[] parts = textData.text.Split("\n"[0]);
        foreach(string p in parts) {
            if(!p.StartsWith("NO")) {
                winnableHands.Add(p);
            }
        }
        if (Application.isEditor) {
            Debug.Log("Loaded " + winnableHands.Count + " winnable hands");
        }
    }

    // Use this for initialization
    void Start() {
        // Runs after Awake: spawns the UI, sets up the tutorial, finds the shared sounds by scene
        // object name, lays out the table, and leaves the fake deck on show with the real cards
        // hidden.
        startPosition = transform.position;
        startRotation = transform.rotation;

        SpawnUI();

        if (UseTutorial) {
            tutorial = new CardGameTutorial();
            tutorial.Setup(this, "Tutorial/Klondike");
        }

        // These AudioSources sit on shared scene objects found by exact name, so every table plays
        // through the same sources.
        HighlightSound = GameObject.Find("HighlightSound").GetComponent<AudioSource>();
        MoveSound = GameObject.Find("MoveSound").GetComponent<AudioSource>();
        SelectSound = GameObject.Find("SelectSound").GetComponent<AudioSource>();
        GreenHighlightSound = GameObject.Find("GreenHighlightSound").GetComponent<AudioSource>();
        FlyUpSound = GameObject.Find("StartCardGame").GetComponent<AudioSource>();
        FallDownSound = GameObject.Find("EndCardGame").GetComponent<AudioSource>();

        // Per-table stats from PlayerData; Update sets playedTutorial on a tutorial win.
        tableStats = PlayerData.GetTableStats(TableID);
        // A won tutorial is not dealt again.
        if (tableStats.playedTutorial) {
            UseTutorial = false;
        }

        // Klondike gets its deck only when a game is created; the other types generate one here as
        // well.
        if (gameType != GameType.Klondike) {
            deck.Generate(1, this);
        }

        playerController = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();

        SetupPlayingField();
        // The first idle pile animation fires 10 to 15 seconds after start; Update then
        // reschedules it every 8 to 12 seconds.
        randomAnimationTimer = UnityEngine.Random.Range(10f, 15f);

        // One copy of the first renderer's material goes into both slots of every fake-deck
        // renderer, so HighlightFakeDeck and DehighlightFakeDeck change a single material.
        Renderer[] rends = fakeDeck.GetComponentsInChildren<Renderer>(true);
        fakeDeckMat = new Material(rends[0].material);
        foreach (Renderer r in rends) {
            r.materials = new Material[] { fakeDeckMat, fakeDeckMat };
        }

        // The rim colour authored on the material is kept as the highlight colour and replaced
        // with black, which is the unhighlighted look that DehighlightFakeDeck restores.
        if (fakeDeckMat.HasProperty("_RimColor")) {
            fakeDeckHighlightColor = fakeDeckMat.GetColor("_RimColor");
            fakeDeckMat.SetColor("_RimColor", Color.black);
        }

        fakeDeck.SetActive(true);
        deck.HideAllCards();
    }

    /// <summary>
    /// Instantiates the UI prefab under uiRoot with an identity local transform, leaves it inactive
    /// until OnStartControl calls ui.Show, and links it back to this game.
    /// </summary>
    void SpawnUI() {
        GameObject uiObject = GameObject.Instantiate(uiPrefab);
        uiObject.transform.parent = uiRoot;
        uiObject.transform.localPosition = Vector3.zero;
        uiObject.transform.localRotation = Quaternion.identity;
        uiObject.transform.localScale = new Vector3(1, 1, 1);
        uiObject.SetActive(false);
        this.ui = uiObject.GetComponent<GameUI>();
        this.ui.cardGame = this;
    }

    void LinkFoundationButton() {
    }

    void UnlinkFoundationButton() {
    }

    /// <summary>
    /// Places the piles on one arc and the cells and foundations on a second arc around their
    /// origin objects; it does nothing when pileOrigin is not set.
    /// </summary>
    void SetupPlayingField() {
        if (pileOrigin == null) {
            return;
        }

        // cardDistPoint lies on the pile radius in front of pileOrigin; UpdateCardLOD measures the
        // camera distance to it.
        cardDistPoint = pileOrigin.transform.position + new Vector3(pileRadius * Mathf.Sin(pileStartAngle), 0, pileRadius * Mathf.Cos(pileStartAngle));

        // Piles are spaced pileAngle / piles.Count degrees apart, starting half the arc before
        // pileStartAngle. Example: pileAngle 70 with seven piles gives 10° steps, with the first
        // pile at pileStartAngle - 35°.
        float pileOffsetRadians = ((pileAngle / piles.Count) * Mathf.Deg2Rad);
        float cPileAngle = ((-pileAngle / 2.0f) + (pileStartAngle)) * Mathf.Deg2Rad;
        for (int i = 0; i < piles.Count; i++) {
            // The offset on the circle is converted into the table's local space so the layout
            // turns with the table, and Rotate turns each pile about its local z to match its
            // angle on the arc.
            Vector3 initialPosition = pileOrigin.transform.localPosition + transform.InverseTransformVector(new Vector3(pileRadius * Mathf.Sin(cPileAngle), 0, pileRadius * Mathf.Cos(cPileAngle)));
            piles[i].transform.localPosition = initialPosition;
            piles[i].transform.Rotate(0, 0, -(90.0f - (Mathf.Rad2Deg * -cPileAngle)));
            cPileAngle = cPileAngle + pileOffsetRadians;
        }

        // Cells and foundations share the second arc: indexes below cells.Count are cells and the
        // rest are foundations, so the cells come first along the arc.
        float foundationOffsetRadians = ((foundationAngle / (cells.Count + foundations.Count)) * Mathf.Deg2Rad);
        float cFoundationAngle = ((-foundationAngle / 2.0f) + (foundationStartAngle)) * Mathf.Deg2Rad;
        for (int i = 0; i < cells.Count + foundations.Count; i++) {
            GameObject cell = null;
            if (i < cells.Count) {
                cell = cells[i].gameObject;
            } else {
                cell = foundations[i - cells.Count].gameObject;
            }
            Vector3 initialPosition = foundationOrigin.transform.localPosition + transform.InverseTransformVector(new Vector3(foundationRadius * Mathf.Sin(cFoundationAngle), 0, foundationRadius * Mathf.Cos(cFoundationAngle)));
            cell.transform.localPosition = initialPosition;
            // Cells and foundations get an extra 20° tilt about x.
            cell.transform.Rotate(20, 0, -(90.0f - (Mathf.Rad2Deg * -cFoundationAngle)));
            cFoundationAngle = cFoundationAngle + foundationOffsetRadians;
        }
    }

    // Update is called once per frame
    void Update() {
        // Animations are advanced before the ActiveGame check, so cards flying back to the deck
        // keep moving after the player stands. Iterating backwards lets finished animations be
        // removed in place.
        for (int i = activeAnimations.Count - 1; i >= 0; i--) {
            CardAnimation a = activeAnimations[i];
            a.Update();
            if (a.IsFinished()) {
                activeAnimations.RemoveAt(i);
                cardPlaceSounds[UnityEngine.Random.Range(0, cardPlaceSounds.Length)].Play();
                // When the player has left and the last animation lands, the fake deck replaces
                // the individual cards.
                if (!CurrentGame && activeAnimations.Count == 0) {
                    fakeDeck.SetActive(true);
                    deck.HideAllCards();
                }
            }
        }

        if (!ActiveGame) {
            return;
        }

        UpdateCardLOD();

        // While the win animation plays, input is skipped; once no card animation and no win
        // prefab remain, the table deals again, or goes inactive if the player has stood up.
        if (playingWinAnimation) {
            inactivityTimer = 0;

            if (activeAnimations.Count == 0 && currentWinCardAnimation == null) {
                playingWinAnimation = false;
                if (playerController.IsStanding()) {
                    ActiveGame = false;
                } else {
                    ResetGame();
                }
            }
            return;
        }

        if (CurrentGame) {
            // PopulateGame sets playingIntroAnimation, and it clears here only after every intro
            // card animation has finished.
            if (playingIntroAnimation) {
                if (activeAnimations.Count == 0) {
                    playingIntroAnimation = false;
                }
            }

            // Hand controllers use drag input; otherwise buttons and directional axes are read.
            if (OculusModeController.UseHandControllers()) {
                HandleTouchInput();
            } else {
                HandleInput();
            }

            randomAnimationTimer -= Time.deltaTime;
            if (randomAnimationTimer <= 0) {
                int pileIndex = UnityEngine.Random.Range(0, piles.Count);
                if (piles[pileIndex] != null) {
                    piles[pileIndex].PlayRandomAnimation();
                }
                randomAnimationTimer = UnityEngine.Random.Range(8f, 12f);
            }

            // In FreeCell and Yukon the table rises 0.04 units for each card the longest pile
            // holds beyond the threshold (13 for FreeCell, 16 for Yukon), ghost cards included.
            // Example: a Yukon pile of 20 gives 20 - 15 = 5 steps, so 0.2 units up.
            if (gameType == GameType.FreeCell || gameType == GameType.Yukon) {
                int longestPile = 0;
                foreach (Pile p in piles) {
                    int pc = p.CardCount() + p.GhostCardCount();
                    if (pc > longestPile) {
                        longestPile = pc;
                    }
                }

                lastLargestStack = longestPile;
                Vector3 originalDesired = desiredPos;
                int startStack = (gameType == GameType.Yukon) ? 16 : 13;
                if (longestPile < startStack) {
                    desiredPos = startPos;
                } else {
                    desiredPos = startPos + new Vector3(0, .04f, 0) * (longestPile - (startStack - 1));
                }
                // A new target restarts the ease, so the lerp factor climbs from zero again.
                if (originalDesired != desiredPos) {
                    tweenTimer = 0;
                }

                // Lerp with the growing timer as its factor closes the gap faster as time passes
                // and snaps to the target after one second; the UI position follows every step.
                if (transform.position != desiredPos) {
                    tweenTimer += Time.deltaTime;
                    if (tweenTimer < 1) {
                        transform.position = Vector3.Lerp(transform.position, desiredPos, tweenTimer);
                    } else {
                        transform.position = desiredPos;
                    }
                    ui.UpdatePosition();
                }
            }

            // Win and auto-finish checks wait until the deal and the intro are done.
            if (playingIntroAnimation || populatingGame) {
                return;
            }

            // Once the deck and waste are empty and every pile reports IsCompete, the remaining
            // cards are sent to the foundations automatically.
            if (!autoMovingFoundation && (deck.GetCardsRemaining() == 0 && waste.CardCount() == 0)) {
                bool possibleFinish = true;
                foreach (Pile p in piles) {
                    if (!p.IsCompete()) {
                        possibleFinish = false;
                        break;
                    }
                }
                if (possibleFinish) {
                    AutoMoveToFoundation();
                }
            }

            // The win test runs only while auto-move is idle and needs every foundation complete.
            // PlayWinAnimation sets playingWinAnimation before its first yield, so the early
            // return above keeps this from firing again on later frames.
            if (!autoMovingFoundation) {
                bool won = true;
                foreach (Foundation f in foundations) {
                    if (!f.IsComplete()) {
                        won = false;
                    }
                }
                if (won) {
                    UnlinkFoundationButton();
                    if (UseTutorial) {
                        tableStats.playedTutorial = true;
                    }
                    PlayerData.WonGame(this.TableID);
                    RewardClue();
                    // Started by name so that ResetGame and OnStandCo can stop it with
                    // StopCoroutine.
                    StartCoroutine("PlayWinAnimation");
                }
            }
        }

    }

    /// <summary>
    /// Recomputes the FreeCell and Yukon raise target with the same rule Update uses, without
    /// moving the table; Update then eases toward the new value.
    /// </summary>
    void RecalculateDesiredPosition() {
        if (gameType == GameType.FreeCell || gameType == GameType.Yukon) {
            int longestPile = 0;
            foreach (Pile p in piles) {
                int pc = p.CardCount() + p.GhostCardCount();
                if (pc > longestPile) {
                    longestPile = pc;
                }
            }
            Vector3 originalDesired = desiredPos;
            int startStack = (gameType == GameType.Yukon) ? 16 : 13;
            if (longestPile < startStack) {
                desiredPos = startPos;
            } else {
                desiredPos = startPos + new Vector3(0, .04f, 0) * (longestPile - (startStack - 1));
            }
            if (originalDesired != desiredPos) {
                tweenTimer = 0;
            }
        }
    }

    /// <summary>
    /// Offset still left between the position the table is heading for and where it is now.
    /// </summary>
    public Vector3 DesiredPositionDifference() {
        return desiredPos - transform.position;
    }

    void RewardClue() {
    }

    /// <summary>
    /// Counts empty piles other than exclude, so the destination pile is not also counted as free
    /// space for the move. Returns 0 when there is no pile list.
    /// </summary>
    public int GetOpenPilecount(Pile exclude) {
        int count = 0;
        if (piles != null) {
            foreach (Pile p in piles) {
                if (p.GetCards().Count == 0 && p != exclude) {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Number of empty free cells; 0 when there is no cell list.
    /// </summary>
    public int GetOpenCellCount() {
        int count = 0;
        if (cells != null) {
            foreach (Cell p in cells) {
                if (p.GetCards().Count == 0) {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Short ID used in the saved move log: w for the waste, and t, c or f plus the index for
    /// piles, cells and foundations. Any other stack, such as the deck, gives an empty string.
    /// Example: the third pile is t2.
    /// </summary>
    string GetStackID(CardStack cs) {
        if (cs == waste) {
            return "w";
        }
        for (int i = 0; i < piles.Count; i++) {
            if (cs == piles[i]) {
                return "t" + i;
            }
        }
        for (int i = 0; i < cells.Count; i++) {
            if (cs == cells[i]) {
                return "c" + i;
            }
        }
        for (int i = 0; i < foundations.Count; i++) {
            if (cs == foundations[i]) {
                return "f" + i;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Writes moveList as XML to the persistent data folder, one Move element with Source and
    /// Target IDs per move. The file name holds the game type and gameSeed, so a second save for
    /// the same seed overwrites the first.
    /// </summary>
    void SaveMoveData() {
        string fileName = Application.persistentDataPath + "/solveData-G" + gameType.ToString() + "S" + gameSeed.ToString() + ".txt";
        XmlDocument doc = new XmlDocument();
        XmlElement saveData = doc.CreateElement("SaveData");
        foreach (CardGameMove move in moveList) {
            XmlElement moveElement = doc.CreateElement("Move");
            XmlElement sourceElement = doc.CreateElement("Source");
            sourceElement.SetAttribute("ID", GetStackID(move.source));
            XmlElement targetElement = doc.CreateElement("Target");
            targetElement.SetAttribute("ID", GetStackID(move.target));

            moveElement.AppendChild(sourceElement);
            moveElement.AppendChild(targetElement);
            saveData.AppendChild(moveElement);
        }

        doc.AppendChild(saveData);
        doc.Save(fileName);
    }

    /// <summary>
    /// A reset is allowed only while seated and not in the middle of a deal.
    /// </summary>
    public bool CanReset() {
        if (CurrentGame && !populatingGame) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replays the same hand, because reuseSeed makes the next deal reuse the last index or seed.
    /// With ActiveGame false, ResetGame rebuilds without starting PopulateGame unless onboarding
    /// forces the game active, and the game is then marked active.
    /// </summary>
    public void RestartGame() {
        reuseSeed = true;
        ActiveGame = false;
        ResetGame();
        ActiveGame = true;
    }

    public void ResetToOnboarding() {
        ActiveGame = false;
        OnSit();
    }

    /// <summary>
    /// Tears down selection, highlights, the win animation and coroutines, then deals a new game
    /// through CreateGame. It does nothing while a deal is being populated or while the
    /// xBoxController object is active in the hierarchy.
    /// </summary>
    public void ResetGame() {
        if (populatingGame) {
            return;
        }

        if (playerController.xBoxController.activeInHierarchy) {
            return;
        }

        if (UseTutorial) {
            UseTutorial = false;
            ui.ClearTutorialLabel();
        }

        if (selectedCard != null) {
            UnselectStack();
        }
        // Clears the hover state the same way MouseCardLookOff does, including the ghost cards on
        // every target.
        if (highlightedStack != null) {
            highlightedStack.RemoveHighlight();
            highlightedStack = null;
            highlightedCards = null;
            if (targetStacks != null) {
                foreach (CardStack cs in targetStacks) {
                    cs.RemoveGhostCard();
                }
                targetStacks.Clear();
            }
        } else if (highlightedObject != null) {
            ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => x.OnRemoveHighlight());
        }

        // The win prefab instance is destroyed and every card's end animation is ended, so the
        // cards can be dealt again.
        if (playingWinAnimation) {
            StopCoroutine("PlayWinAnimation");
            activeAnimations.Clear();
            List<Card> cards = deck.GetCards();
            foreach(Card c in cards) {
                c.EndEndAnimation();
            }
            if (currentWinCardAnimation != null) {
                currentWinCardAnimation.gameObject.SetActive(false);
                GameObject.Destroy(currentWinCardAnimation.gameObject);
                currentWinCardAnimation = null;
            }
            playingWinAnimation = false;
        }

        highlightedObject = null;
        clueHintAnimationPlayed = false;

        // StopAllCoroutines can end RefreshWaste, UndoMove or MoveToFoundationCo before they clear
        // their own flags, so those flags are cleared here by hand; left set, they would block
        // input.
        StopAllCoroutines();
        refreshingWaste = false;
        isUndoing = false;
        autoMovingFoundation = false;

        // The raised table drops straight back to its rest position, with no ease.
        if (gameType == GameType.FreeCell || gameType == GameType.Yukon) {
            desiredPos = startPos;
            transform.position = desiredPos;
            ui.UpdatePosition();
        }

        // Before onboarding is finished, a reset always leaves the table active and current.
        if (!PlayerData.OnBoardingCompleted) {
            playerController.ShowControls(true);
            ActiveGame = true;
            CurrentGame = true;
        }

        // ActiveGame is held false while the deal is built and restored afterwards; the cards are
        // brought up by PopulateGame only if the game was active.
        bool holdingActiveGame = ActiveGame;
        ActiveGame = false;
        CreateGame();
        ActiveGame = holdingActiveGame;

        if (ActiveGame) {
            StartCoroutine(PopulateGame());
        }
    }

    /// <summary>
    /// Starts a new deal of the configured game type, then resets the undo history, starts the
    /// tutorial if it is enabled, zeroes the score and turns off auto-move in the UI. The seed is
    /// recorded for SaveMoveData; Spider passes it to deck.Generate, while the Klondike/Yukon and
    /// FreeCell deals pick a winnable hand, the previous seed or a tick-count seed themselves.
    /// </summary>
    public void CreateGame(int seed = 0) {
        activeAnimations.Clear();

        PlayerData.StartedGame(TableID);

        gameSeed = seed;
        switch (gameType) {
            case GameType.Klondike:
            case GameType.Yukon:
                CreateGameKlondikeYukon(seed);
                break;
            case GameType.Spider:
                CreateGameSpider(seed);
                break;
            case GameType.FreeCell:
                CreateGameFreeCell(seed);
                break;
        }

        moveList = new List<CardGameMove>();

        if (UseTutorial) {
            tutorial.StartTutorial();
        }

        ResetScore();
        ui.SetAutoMoveActive(false);
    }

    public void CreateGameFreeCell(int seed) {
        foreach (CardStack cs in piles) {
            cs.Clear();
        }
        foreach (CardStack cs in foundations) {
            cs.Clear();
        }
        foreach (CardStack cs in cells) {
            cs.Clear();
        }

        // A winnable hand is used when the player setting asks for one and the list is loaded;
        // otherwise a seeded random deck is used. Either branch honours reuseSeed once and records
        // what it used, so RestartGame can repeat it.
        if (gameType == GameType.FreeCell && PlayerData.FreeCellWinnable() && winnableHands != null && winnableHands.Count > 0) {
            int index = UnityEngine.Random.Range(0, winnableHands.Count);
            if (reuseSeed) {
                index = lastUsedGameIndex;
                reuseSeed = false;
            }
            lastUsedGameIndex = index;
            deck.Generate(winnableHands[index]);
        } else {
            int useSeed = 0;
            if (reuseSeed) {
                useSeed = lastUsedSeed;
                reuseSeed = false;
            } else {
                // Seeding Unity's global random generator from the tick count and reading it back
                // gives a seed that can be stored and replayed; this also reseeds every other
                // UnityEngine.Random call.
                UnityEngine.Random.seed = System.Environment.TickCount;
                useSeed = UnityEngine.Random.seed;
            }

            lastUsedSeed = useSeed;
            deck.Generate(1, this, useSeed);
        }

        // All 52 cards are flipped and dealt one per pile, from the last pile backwards. Example
        // with eight piles: cards 0 to 7 go to piles 7 down to 0, and the four left after six
        // rounds land on piles 7, 6, 5 and 4, which end with seven cards while piles 0 to 3 hold
        // six.
        for (int i = 0; i < 52; i++) {
            int index = piles.Count - 1 - (i % piles.Count);

            Card c = deck.GetTopCard();
            c.Flip();
            piles[index].AddCard(c);
        }

        foreach (Pile p in piles) {
            p.UpdateCardPositions();
        }

        deck.UpdateCardPositions();
        initialDeal.Play();
    }

    public void CreateGameKlondikeYukon(int seed) {
        foreach (CardStack cs in piles) {
            cs.Clear();
        }
        foreach (CardStack cs in foundations) {
            cs.Clear();
        }
        waste.Clear();


        // The draw size comes from player settings and also sets how many cards RefreshWaste turns
        // over per draw.
        wasteSize = PlayerData.DrawSize;
        // Tutorial decks are arranged by the tutorial; otherwise the deal uses the same
        // winnable-hand or seed choice as FreeCell, with winnable hands only for Klondike.
        if (UseTutorial) {
            tutorial.SetupDeck(deck);
        } else if (gameType == GameType.Klondike && PlayerData.Winnable() && winnableHands != null && winnableHands.Count > 0) {
            int index = UnityEngine.Random.Range(0, winnableHands.Count);
            if (reuseSeed) {
                index = lastUsedGameIndex;
                reuseSeed = false;
            }
            lastUsedGameIndex = index;
            deck.Generate(winnableHands[index]);
        } else {
            int useSeed = 0;
            if (reuseSeed) {
                useSeed = lastUsedSeed;
                reuseSeed = false;
            } else {
                UnityEngine.Random.seed = System.Environment.TickCount;
                useSeed = UnityEngine.Random.seed;
            }
            lastUsedSeed = useSeed;
            deck.Generate(1, this, useSeed);
        }

        // Triangular deal: each round puts one card on every pile still in dealPiles and then
        // drops the first of them. With seven piles, pile 0 gets 1 card and pile 6 gets 7, 28 in
        // all. Yukon removes pile 0 first, so piles 1 to 6 get 1 to 6 cards.
        List<Pile> dealPiles = new List<Pile>(piles);
        if (gameType == GameType.Yukon) {
            dealPiles.RemoveAt(0);
        }
        while (dealPiles.Count > 0) {
            foreach (Pile p in dealPiles) {
                Card c = deck.GetTopCard();
                p.AddCard(c);
            }
            // In Klondike a pile leaving dealPiles gets no more cards, so its layout is updated at
            // once.
            if (gameType == GameType.Klondike) {
                    dealPiles[0].UpdateCardPositions();
            }
            dealPiles.RemoveAt(0);
        }

        // Klondike puts wasteSize cards on the waste straight away. Yukon instead gives pile 0 one
        // card and deals every remaining card flipped, round-robin over the other piles. Example
        // with seven piles: 52 - 21 - 1 = 30 cards, so five more on each of piles 1 to 6.
        if (gameType == GameType.Klondike) {
            for (int i = 0; i < wasteSize; i++) {
                Card c = deck.GetTopCard();
                waste.AddCard(c);
            }

            waste.UpdateCardPositions();
        } else {
            piles[0].AddCard(deck.GetTopCard());
            int pilesIndex = 1;
            while (deck.HasTopCard()) {
                Card c = deck.GetTopCard();
                c.Flip();
                piles[pilesIndex].AddCard(c);
                pilesIndex++;
                if (pilesIndex == piles.Count) {
                    pilesIndex = 1;
                }
            }
            foreach (Pile p in piles) {
                p.UpdateCardPositions();
            }
        }

        deck.UpdateCardPositions();
        initialDeal.Play();
    }

    /// <summary>
    /// Flips every card and spreads them round-robin over four foundations (the index wraps at 4),
    /// leaving piles and waste empty; CreateGame does not call it.
    /// </summary>
    public void CreateGameFoundationTest(int seed) {
        foreach (CardStack cs in piles) {
            cs.Clear();
        }
        foreach (CardStack cs in foundations) {
            cs.Clear();
        }
        waste.Clear();


        if (UseTutorial) {
            tutorial.SetupDeck(deck);
        } else {
            deck.Generate(1, this, seed);
        }

        int index = 0;
        while (deck.HasTopCard()) {
            Card c = deck.GetTopCard();
            c.Flip();
            foundations[index].AddCard(c);
            index = (index + 1) % 4;
        }
        foreach (Foundation p in foundations) {
            p.UpdateCardPositions();
        }


        deck.UpdateCardPositions();
        initialDeal.Play();
    }

    /// <summary>
    /// Seeds the four foundations with two aces of the first ace's colour in foundations 0 and 1
    /// and two kings of the opposite colour in 2 and 3, then deals the rest of the deck round-robin
    /// over all piles without flipping.
    /// </summary>
    public void CreateGameSpider(int seed) {
        foreach (CardStack cs in piles) {
            cs.Clear();
        }
        foreach (CardStack cs in foundations) {
            cs.Clear();
        }

        if (UseTutorial) {
            tutorial.SetupDeck(deck);
        } else {
            deck.Generate(1, this, seed);
        }

        Card firstAce = deck.GetCardByValue(Card.Value.Ace);
        foundations[0].AddCard(firstAce);
        foundations[0].UpdateCardPositions();

        foundations[1].AddCard(deck.GetCardByValueColor(Card.Value.Ace, firstAce.GetColor()));
        foundations[1].UpdateCardPositions();

        // The kings take the colour opposite the first ace, so a red ace gives black kings.
        Card.CardColor kingColor = (firstAce.GetColor() == Card.CardColor.Black) ? Card.CardColor.Red : Card.CardColor.Black;

        foundations[2].AddCard(deck.GetCardByValueColor(Card.Value.King, kingColor));
        foundations[2].UpdateCardPositions();

        foundations[3].AddCard(deck.GetCardByValueColor(Card.Value.King, kingColor));
        foundations[3].UpdateCardPositions();

        int pileIndex = 0;
        while (deck.HasTopCard()) {
            piles[pileIndex].AddCard(deck.GetTopCard());
            pileIndex = (pileIndex + 1) % piles.Count;
        }

        foreach (Pile p in piles) {
            p.UpdateCardPositions();
        }

        deck.UpdateCardPositions();
        initialDeal.Play();
    }

    /// <summary>
    /// Reference comparison against the foundation list; IsPile below does the same for the piles.
    /// </summary>
    public bool IsFoundation(CardStack cs) {
        foreach (CardStack cx in foundations) {
            if (cx == cs) {
                return true;
            }
        }
        return false;
    }

    public bool IsPile(CardStack cs) {
        foreach (CardStack cx in piles) {
            if (cx == cs) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Draws the next wasteSize cards from the deck onto the waste and recycles the waste when the
    /// deck's own cards run out. The draw is recorded as a Draw move holding copies of the waste,
    /// discard and deck lists taken before anything changes, which is all UndoMove needs to restore
    /// it. refreshingWaste stops a second draw from starting while this one animates.
    /// </summary>
    public IEnumerator RefreshWaste() {
        if (populatingGame || playingIntroAnimation || isUndoing) {
            yield break;
        }


        // When no cards remain at all, the coroutine ends without doing anything.
        int cardsRemaining = deck.GetCardsRemaining();

        if (cardsRemaining > 0 && !refreshingWaste) {
            playerController.HideControls();
            refreshingWaste = true;
            CardGameMove cgm = new CardGameMove();
            cgm.source = waste;
            cgm.target = waste;
            cgm.moveType = CardGameMove.MoveType.Draw;
            cgm.cards = new List<Card>(waste.GetCards());
            cgm.currentDiscard = new List<Card>(deck.GetDiscardedCards());
            cgm.currentDeck = new List<Card>(deck.GetContainedCards());

            moveList.Add(cgm);

            // Without hand controllers the player's hand plays a flick, and the draw waits a
            // quarter second for it.
            if (!OculusModeController.UseHandControllers()) {
                StartCoroutine(playerController.handController.StartFlick());
                yield return new WaitForSeconds(.25f);
            }

            if (waste == highlightedStack) {
                waste.RemoveHighlight();
            }

            List<Card> wasteFlush = waste.Flush();

            int cardsToAdd = wasteSize;

            if (wasteFlush != null && wasteFlush.Count > 0) {
                cgm.existingWaste = wasteFlush.Count;
                // With no cards left in the deck itself, every waste card animates back to the
                // deck (deckRefresh marks this in the move) and the draw waits until the first of
                // them has stopped animating.
                if (deck.GetContainedCardsRemaining() == 0) {
                    cgm.deckRefresh = true;
                    foreach (Card dCard in wasteFlush) {
                        CardAnimation ca = new CardAnimation();
                        ca.StartDiscardAnimation(dCard, deck);
                        activeAnimations.Add(ca);
                    }
                    while (wasteFlush[0].IsAnimating) {
                        yield return new WaitForEndOfFrame();
                    }
                    wasteFlush.Clear();
                } else if (deck.GetContainedCardsRemaining() < wasteSize) {
                    int cardsToAddFromDiscard = wasteSize - deck.GetContainedCardsRemaining();
                    while (cardsToAddFromDiscard > 0 && wasteFlush.Count > 0) {
                        Card c = wasteFlush[wasteFlush.Count - 1];
                        wasteFlush.Remove(c);
                        waste.AddCardToBottom(c);

                        List<Card> temp = new List<Card>();
                        temp.Add(c);
                        CardAnimation ca = new CardAnimation();
                        ca.StartWasteShiftAnimation(temp, waste);
                        activeAnimations.Add(ca);

                        cardsToAddFromDiscard--;
                        cardsToAdd--;
                    }
                }
            }

            // Whatever remains of the old waste animates to the deck's discard.
            if (wasteFlush != null) {
                foreach (Card dCard in wasteFlush) {
                    CardAnimation ca = new CardAnimation();
                    ca.StartDiscardAnimation(dCard, deck);
                    activeAnimations.Add(ca);
                }
            }

            if (highlightedObject == deck.gameObject) {
                deck.RemoveHighlight();
            }

            // New cards are drawn one at a time, 0.15 s apart, and the loop stops early if the
            // deck runs dry.
            for (int i = 0; i < cardsToAdd; i++) {
                if (deck.GetCardsRemaining() == 0) {
                    break;
                }

                CardAnimation ca = new CardAnimation();
                Card newCard = deck.GetTopCard();
               
                ca.StartWasteRefreshAnimation(waste, newCard);
                activeAnimations.Add(ca);
                yield return new WaitForSeconds(.15f);
            }

            moveStreak = 0;

            waste.UpdateCardPositions();

            wasteDeal.Play();

            // Restores the highlight the draw removed: the waste keeps its highlight, and a
            // highlighted deck hands it to the waste once nothing is left to draw.
            if (OculusModeController.UseHandControllers()) {
                StartCoroutine("DelaySelectionWithCheck");
            } else {
                if (waste == highlightedStack) {
                    waste.HighlightStack();
                }

                if (highlightedObject == deck.gameObject) {
                    if (deck.GetCardsRemaining() == 0 && wasteFlush.Count == 0) {
                        HighlightStack(waste);
                    } else {
                        deck.HighlightStack();
                    }
                }
            }


            // refreshingWaste stays set until the top waste card has landed, so a click cannot
            // pick up a card that is still in flight.
            if (wasteFlush.Count > 0) {
                while (waste.GetTopCard() != null && waste.GetTopCard().IsAnimating) {
                    yield return new WaitForEndOfFrame();
                }
            }

            refreshingWaste = false;
        }
    }

    /// <summary>
    /// Replaces the selection without deselecting the cards that were selected before; null clears
    /// the field without a sound.
    /// </summary>
    public void SetSelectedCard(List<Card> card) {
        selectedCard = card;
        if (selectedCard != null) {
            foreach (Card c in card) {
                c.Selected();
            }
            cardSelect.Play();
        }
    }

    public List<Card> GetSelectedCard() {
        return selectedCard;
    }

    /// <summary>
    /// Deselects each card and clears the selection; selectedCard must not be null here.
    /// </summary>
    public void ClearSelectedCard() {
        foreach (Card c in selectedCard) {
            c.DeselectCard();
        }
        selectedCard = null;
    }

    /// <summary>
    /// Acts only when something is selected: the stack the cards came from sends them to the
    /// current target, a stack that accepts them receives them, and any other stack is ignored.
    /// </summary>
    public void SelectCardStack(CardStack cardStack) {
        if (selectedCard != null) {
            if (selectedCard.Count > 0 && selectedCard[0].GetCardStack() == cardStack) {
                MoveToTarget();
            } else if (selectedCard.Count > 0 && cardStack.CanAddCard(selectedCard)) {
                MoveToTarget(cardStack);
            }
        }
    }

    /// <summary>
    /// Pointer entered a card. A card without a stack belongs to the deck, so the deck is
    /// highlighted instead; during a draw the waste is only recorded as highlighted.
    /// </summary>
    public void MouseCardHighlighted(Card card) {
        CardStack cardStack = card.GetCardStack();
        if (cardStack == null) {
            deck.HighlightStack();
        } else if (cardStack == waste && refreshingWaste) {
            highlightedStack = waste;
            return;
        } else {
            if (selectedCard == null) {
                if (card.IsAnimating) {
                    return;
                }
                HighlightStack(cardStack, card);
            } else if (selectedCard != null && !selectedCard.Contains(card) && selectedCard.Count > 0 && targetStacks.Contains(cardStack)) {
                targetStacks[selectedTarget].RemoveHighlightGhostCard();
                selectedTarget = targetStacks.IndexOf(cardStack);
                targetStacks[selectedTarget].HighlightGhostCard();
                GreenHighlightSound.Play();
            }
        }
    }

    /// <summary>
    /// Pointer left a card: deck cards unhighlight the deck, and a highlighted stack loses its
    /// highlight and ghost targets only when nothing is selected, so a held selection keeps its
    /// targets.
    /// </summary>
    public void MouseCardLookOff(Card card) {
        CardStack cardStack = card.GetCardStack();
        if (cardStack == null) {
            deck.RemoveHighlight();
        } else if (selectedCard == null && highlightedStack == cardStack) {
            highlightedStack.RemoveHighlight();
            highlightedStack = null;
            if (targetStacks != null) {
                foreach (CardStack cs in targetStacks) {
                    cs.RemoveGhostCard();
                }
                targetStacks.Clear();
            }
        }
    }

    /// <summary>
    /// Same target switch as MouseCardHighlighted, for pointing at a stack itself, such as an empty
    /// pile.
    /// </summary>
    public void CardStackLookOn(CardStack cardStack) {
        if (selectedCard != null && selectedCard.Count > 0 && targetStacks.Contains(cardStack)) {
            targetStacks[selectedTarget].RemoveHighlightGhostCard();
            selectedTarget = targetStacks.IndexOf(cardStack);
            targetStacks[selectedTarget].HighlightGhostCard();
            GreenHighlightSound.Play();
        }
    }

    public void CardStackLookOff(CardStack cardStack) {
    }

    /// <summary>
    /// Click or press on a card. It is ignored during undo, auto-move, the deal, the intro or the
    /// win animation, and for the waste while it refreshes.
    /// </summary>
    public void SelectCard(Card card) {
        if(isUndoing || autoMovingFoundation || populatingGame || playingIntroAnimation || playingWinAnimation) {
            return;
        }

        CardStack cardStack = card.GetCardStack();
        if (cardStack == waste && refreshingWaste) {
            return;
        }
        inactivityTimer = 0;

        if (selectedCard == null) {
            // A card without a stack is in the deck, so clicking it draws.
            if (cardStack == null) {
                StartCoroutine(RefreshWaste());
                return;
            }
            // Nothing can be picked up unless hovering has already filled targetStacks with
            // destinations.
            if (targetStacks == null || targetStacks.Count == 0) {
                return;
            }

            if (highlightedStack != null) {
                highlightedStack.RemoveHighlight();
            }

            lastClick = Time.time;

            // Picks up the highlighted run and starts a drag: the drag sphere is centred on
            // pileOrigin with the laser point on its surface, and cardLaserOffset keeps the card
            // where it was grabbed relative to the laser. If the ray cannot meet the sphere, the
            // pickup is undone.
            if (highlightedCards != null && highlightedCards.Count > 0) {
                SelectStack(highlightedCards);

                if(selectedCard == null || selectedCard.Count == 0) {
                    return;
                }

                dragSphereRadius = (InputHandler.Instance.LastLaserPoint - pileOrigin.transform.position).magnitude;
                if(!TryGetRayPointOnDragSphere(out dragStartPoint)) {
                    UnselectStack();
                    return;
                }

                InputHandler.Instance.ActivateDrag();
                cardLaserOffset = InputHandler.Instance.LastLaserPoint - dragStartPoint;
                if (selectedTarget != -1 && selectedTarget < targetStacks.Count) {
                    targetStacks[selectedTarget].RemoveHighlightGhostCard();
                }
                // No destination is chosen until the drag moves; HandleTouchInput picks one from
                // the drag direction.
                selectedTarget = -1;
            }
        } else if (selectedCard.Count > 0 && selectedCard[0].GetCardStack() == cardStack) {
            MoveToTarget();
        } else if (selectedCard.Count > 0 && cardStack.CanAddCard(selectedCard)) {
            highlightedStack.RemoveHighlight();
            MoveToTarget(cardStack);
        } else {
            UnselectStack();
        }
    }

    /// <summary>
    /// Returns false for 1.5 s after the last pickup in SelectCard, so a quick second click is not
    /// taken as a deselect.
    /// </summary>
    public bool ClickingWouldDeselect() {
        if (Time.time - lastClick < 1.5f) {
            return false;
        }
        return true;
    }

    public void DeselectCard(Card card) {
        if (selectedCard != null && selectedCard.Contains(card)) {
            UnselectStack();
        }
    }

    public void AutoMoveToFoundation() {
        if (UseTutorial) {
            tutorial.AutoFoundationPressed();
        }
        // Started by name so that OnStandCo can stop it with StopCoroutine.
        StartCoroutine("MoveToFoundationCo");
    }

    /// <summary>
    /// True when the top card of some pile fits a foundation; cells and the waste are not checked.
    /// </summary>
    public bool HasMoveToFoundation() {
        foreach (Pile p in piles) {
            Card c = p.GetTopCard();
            if (c != null) {
                List<Card> cards = new List<Card>();
                cards.Add(c);
                foreach (Foundation f in foundations) {
                    if (f.CanAddCard(cards)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Makes repeated full passes, cells first and then piles, moving each top card that a
    /// foundation accepts, 0.2 s apart, until a pass moves nothing. Each move is scored through
    /// MoveCompleted, but no CardGameMove is added, so these moves are not in the undo history.
    /// </summary>
    IEnumerator MoveToFoundationCo() {
        autoMovingFoundation = true;
        bool canMove = true;
        while (canMove) {
            inactivityTimer = 0;
            canMove = false;
            foreach (Cell cell in cells) {
                Card c = cell.GetTopCard();
                if (c != null) {
                    List<Card> cards = new List<Card>();
                    cards.Add(c);
                    foreach (Foundation f in foundations) {
                        if (f.CanAddCard(cards)) {
                            canMove = true;
                            cell.RemoveCard(c);
                            CardAnimation ca = new CardAnimation();
                            ca.StartMoveAnimation(f, cards);
                            activeAnimations.Add(ca);
                            MoveCompleted(cell, f);
                            yield return new WaitForSeconds(.2f);
                            break;
                        }
                    }
                }
            }
            foreach (Pile pile in piles) {
                Card c = pile.GetTopCard();
                if (c != null) {
                    List<Card> cards = new List<Card>();
                    cards.Add(c);
                    foreach (Foundation f in foundations) {
                        if (f.CanAddCard(cards)) {
                            canMove = true;
                            pile.RemoveCard(c);
                            CardAnimation ca = new CardAnimation();
                            ca.StartMoveAnimation(f, cards);
                            activeAnimations.Add(ca);
                            MoveCompleted(pile, f);
                            yield return new WaitForSeconds(.2f);
                            break;
                        }
                    }
                }
            }
        }

        autoMovingFoundation = false;
    }

    /// <summary>
    /// Puts every card that is not already on a foundation onto the first incomplete foundation,
    /// 0.4 s apart, without checking the foundation's rules.
    /// </summary>
    IEnumerator CheatToFoundationCo() { // UNUSED
        autoMovingFoundation = true;
        List<Card> cards = deck.GetCards();
        foreach (Card c in cards) {
            if (c.GetCardStack() != null && IsFoundation(c.GetCardStack())) {
                continue;
            }
            c.RemoveHighlight();
            c.DeselectCard();
            foreach (Foundation f in foundations) {
                if (!f.IsComplete()) {
                    if (c.GetCardStack() != null) {
                        c.GetCardStack().GetCards().Remove(c);
                    }
                    f.AddCard(c);
                    f.UpdateCardPositions();
                    break;
                }
            }
            yield return new WaitForSeconds(.4f);
        }
        autoMovingFoundation = false;
    }

    /// <summary>
    /// Eases position and rotation toward targetPosition and targetRotation by Time.deltaTime *
    /// tweenSpeed of the remaining gap each frame, then snaps once within 0.001 units. Example:
    /// tweenSpeed 2 at 60 fps closes about 3% of the gap per frame.
    /// </summary>
    IEnumerator TweenToPosition() {
    
        while (Vector3.Magnitude(targetPosition - base.transform.position) > 0.001) {
            yield return null;
            base.transform.position = Vector3.Lerp(base.transform.position, targetPosition, Time.deltaTime * tweenSpeed);
            base.transform.rotation = Quaternion.Lerp(base.transform.rotation, targetRotation, Time.deltaTime * tweenSpeed);
        }
        base.transform.position = targetPosition;
        base.transform.rotation = targetRotation;
    }

    /// <summary>
    /// Seated start: swaps the fake deck for the real cards, shows the UI, and either deals a new
    /// game or, if a game is still active, restores its layout. In both cases PopulateGame then
    /// brings the cards up.
    /// </summary>
    public void OnStartControl() {

        fakeDeck.SetActive(false);
        deck.ShowAllCards();
        deck.UnHighlightAllCards();

        if (!ui.gameObject.activeInHierarchy) {
            ui.Show();
        }

        lastPlayedGame = this;

        // Before onboarding is complete, the gesture hand starts and the table becomes current at
        // once.
        if (!PlayerData.OnBoardingCompleted) {
            playerController.gestureHandController.StartGesture();
            CurrentGame = true;
        }

        if (!ActiveGame) {
            CreateGame();
        } else {
            // The table jumps straight to its raised height, and every stack lays out its cards
            // again with ActiveGame held false while it does.
            if (gameType == GameType.FreeCell || gameType == GameType.Yukon) {
                transform.position = desiredPos;
                ui.UpdatePosition();
                tweenTimer = 0;
                bool holdActive = ActiveGame;
                ActiveGame = false;
                foreach (Pile p in piles) {
                    p.UpdateCardPositions();
                }
                foreach (Cell c in cells) {
                    c.UpdateCardPositions();
                }
                foreach (Foundation f in foundations) {
                    f.UpdateCardPositions();
                }
                ActiveGame = holdActive;
            }

            // A continued game hides the deck's discarded cards again.
            deck.HideDiscardCards();
        }

        StartCoroutine(PopulateGame());
        ActiveGame = true;
        CurrentGame = true;

        InputHandler.Instance.UsingDPAD = true;

        UpdateCardLOD();
        List<Card> cards = deck.GetCards();

        foreach (Card c in cards) {
            c.ResetCardSize();
        }

        // The start control is hidden while seated; OnStandCo shows it again.
        startControl.gameObject.SetActive(false);
}

    public void OnSit() {
        OnStartControl();
    }

    /// <summary>
    /// Leaving the table. Drag input stops first, then the coroutine waits in 0.5 s steps until any
    /// deal or undo in progress is done, so cards are not sent back halfway through a move.
    /// </summary>
    IEnumerator OnStandCo() {
        CurrentGame = false;

        InputHandler.Instance.ActivateDrag(false);

        while (populatingGame || isUndoing) {
            yield return new WaitForSeconds(.5f);
        }

        if (ui.gameObject.activeInHierarchy) {
            ui.Hide();
        }

        // A win animation still running is cut short and the game ends, since it was already won;
        // the cards go back to the deck.
        if (playingWinAnimation) {
            StopCoroutine("PlayWinAnimation");
            activeAnimations.Clear();
            List<Card> cards = deck.GetCards();
            foreach (Card c in cards) {
                c.EndEndAnimation();
            }
            playingWinAnimation = false;

            ActiveGame = false;
            ReturnCardsToDeck();
        }

        if (autoMovingFoundation) {
            StopCoroutine("MoveToFoundationCo");
            autoMovingFoundation = false;
        }

        // An unfinished game stays active: selection and highlights are cleared and the cards fly
        // back to the deck, but the deal is kept for OnStartControl to restore.
        if (ActiveGame) {
            playingIntroAnimation = false;

            if (selectedCard != null) {
                UnselectStack();
            }

            if (highlightedStack != null) {
                highlightedStack.RemoveHighlight();
                highlightedStack = null;
                highlightedCards = null;

                if (targetStacks != null) {
                    foreach (CardStack cs in targetStacks) {
                        cs.RemoveGhostCard();
                    }
                    targetStacks.Clear();
                }
            } else if (highlightedObject != null) {
                ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => x.OnRemoveHighlight());
            }

            ReturnCardsToDeck();
        }

        CurrentGame = false;
        startControl.gameObject.SetActive(true);

        InputHandler.Instance.UsingDPAD = false;
        if (!OculusModeController.IsDaydreamActive()) {
            CutsceneController.instance.StopScene(4);
        }
    }

    public void OnStand() {
        StartCoroutine(OnStandCo());
    }

    /// <summary>
    /// Brings the deck's cards to their places with a staggered intro animation and shows the stack
    /// indicators. populatingGame covers only the summon wait and this setup; playingIntroAnimation
    /// stays set until Update sees every animation finished.
    /// </summary>
    public IEnumerator PopulateGame() {
        populatingGame = true;

        // After onboarding, the hand summon plays when hand controllers are not in use, and the
        // cards wait one second in either case.
        if (PlayerData.OnBoardingCompleted) {
            if (!OculusModeController.UseHandControllers()) {
                StartCoroutine(playerController.handController.StartSummon());
            }
            yield return new WaitForSeconds(1);
        }

        if (!FlyUpSound.isPlaying) {
            FlyUpSound.Play();
        }

        activeAnimations.Clear();
        List<Card> cards = deck.GetCards();
        float deckOffset = 0;
        // Each card starts a little after the one before, by a random 0 to 0.005 added to a
        // running offset.
        foreach (Card c in cards) {
            CardAnimation ca = new CardAnimation();
            ca.StartInitialAnimation(null, c, deckOffset);
            activeAnimations.Add(ca);
            deckOffset += UnityEngine.Random.Range(0.0f, .005f);
        }

        CardAnimation.QuickAnimations = false;
        playingIntroAnimation = true;

        foreach(Pile pile in piles) {
            pile.ShowIndicator();
        }
        foreach (Foundation foundation in foundations) {
            foundation.ShowIndicator();
        }
        foreach (Cell cell in cells) {
            cell.ShowIndicator();
        }
        deck.UpdateIndicator();

        if (animateParticleEffect != null) {
            StartCoroutine(PlayAnimationEffect());
        }
        populatingGame = false;
        randomAnimationTimer = UnityEngine.Random.Range(10f, 15f);
    }

    /// <summary>
    /// Pending animations are finished at once so every card is at its final place before the
    /// flight to the deck begins; then the indicators hide and the dismiss hand gesture plays.
    /// </summary>
    public void ReturnCardsToDeck() {
        if (!FallDownSound.isPlaying) {
            FallDownSound.Play();
        }

        foreach (CardAnimation ca in activeAnimations) {
            ca.QuickFinish();
        }
        activeAnimations.Clear();
        List<Card> cards = deck.GetCards();
        foreach (Card c in cards) {
            CardAnimation ca = new CardAnimation();
            ca.StartAnimationToDeck(deck, c);
            activeAnimations.Add(ca);
        }

        foreach (Pile pile in piles) {
            pile.HideIndicator();
        }
        foreach (Foundation foundation in foundations) {
            foundation.HideIndicator();
        }
        foreach (Cell cell in cells) {
            cell.HideIndicator();
        }
        deck.HideIndicator();

        StartCoroutine(playerController.handController.StartDismiss());
    }

    /// <summary>
    /// Shows the particle effect for nine seconds; after four it computes the valid moves (when
    /// onlyHighlightPlayable is set) and highlights initialHighlightStack.
    /// </summary>
    public IEnumerator PlayAnimationEffect() {
        animateParticleEffect.SetActive(true);
        yield return new WaitForSeconds(4);
        if (onlyHighlightPlayable) {
            PopulateValidMoves();
        }
        HighlightStack(initialHighlightStack);
        yield return new WaitForSeconds(5);
        animateParticleEffect.SetActive(false);
    }

    private float randomAnimationTimer = 0;
    /// <summary>
    /// Rotation index into the win animations; it is static, so all tables share it, and it is
    /// saved to PlayerPrefs after each win.
    /// </summary>
    private static int currentWinAnimation = 0;
    private bool playingWinAnimation = false;
    /// <summary>
    /// Picks a win animation by index: below stackWinAnimations.Length it instantiates that prefab
    /// between foundations 1 and 2 and lets it run the cards, and a higher index flies the
    /// foundation cards at the player one by one. The rotation index then advances and wraps.
    /// </summary>
    public IEnumerator PlayWinAnimation() {
        playingWinAnimation = true;
        playerController.HideControls();

        int useStackAnimation = currentWinAnimation;
        if (OculusModeController.IsDaydreamActive()) {
            if (PlayerData.AllCluesUnlocked()) {
                int tempAnimation = currentWinAnimation;
                tempAnimation = UnityEngine.Random.Range(0, stackWinAnimations.Length);
                if (tempAnimation == currentWinAnimation) {
                    tempAnimation++;
                }
            } else {
                // A player who has not unlocked every clue gets at least the index of the last
                // unlocked clue. Example: five unlocked clues and index 2 give index 4.
                if (useStackAnimation < PlayerData.GetUnlockedClues().Count - 1) {
                    useStackAnimation = PlayerData.GetUnlockedClues().Count - 1;
                }
            }
        }

        if (useStackAnimation < stackWinAnimations.Length) {
            List<Card> cards = deck.GetCards();
            GameObject winAnimation = GameObject.Instantiate(stackWinAnimations[useStackAnimation]);

            winAnimation.SetActive(false);
            winAnimation.transform.parent = gameObject.transform;
            winAnimation.transform.localPosition = Vector3.Lerp(foundations[1].transform.localPosition, foundations[2].transform.localPosition, .5f);
            winAnimation.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
            winAnimation.transform.Rotate(0, 0, foundations[1].transform.localRotation.eulerAngles.x);

            currentWinCardAnimation = winAnimation.GetComponent<WinCardAnimation>();
            currentWinCardAnimation.PlayAnimation(this);

            // Any queued animation on a card is dropped before its stack end animation starts, so
            // the two do not both move it.
            foreach (Card c in cards) {
                foreach (CardAnimation ca in activeAnimations) {
                    if (ca.ContainsCard(c)) {
                        activeAnimations.Remove(ca);
                        break;
                    }
                }
                c.StartStackEndAnimation();
            }

            foreach (Pile pile in piles) {
                pile.HideIndicator(true);
            }
            foreach (Foundation foundation in foundations) {
                foundation.HideIndicator(true);
            }
            foreach (Cell cell in cells) {
                cell.HideIndicator(true);
            }

            deck.HideIndicator();
        } else {
            // An index past the prefabs selects a fly-out style: 0 uses StartWinAnimation and any
            // other value StartWinAnimation2. Foundations are picked at random, and one card
            // leaves every 0.1 s.
            List<Foundation> fs = new List<Foundation>(foundations);
            GameObject player = playerController.gameObject;
            int winAnimation = useStackAnimation - stackWinAnimations.Length;
            while (fs.Count > 0) {
                int index = UnityEngine.Random.Range(0, fs.Count);
                if (fs[index].CardCount() == 0) {
                    fs.RemoveAt(index);
                }
                Card c = fs[index].GetTopCard();
                fs[index].RemoveCard(c);
                c.SetCardStack(null);
                CardAnimation ca = new CardAnimation();
                if (winAnimation == 0) {
                    ca.StartWinAnimation(c, player, deck);
                } else {
                    ca.StartWinAnimation2(c, player, deck);
                }
                activeAnimations.Add(ca);
                if (fs[index].CardCount() == 0) {
                    fs.RemoveAt(index);
                }
                yield return new WaitForSeconds(.1f);
            }
        }
        // The index wraps to 0 after the last prefab, so advancing it alone keeps it below
        // stackWinAnimations.Length.
        currentWinAnimation++;
        if (currentWinAnimation >= stackWinAnimations.Length) {
            currentWinAnimation = 0;
        }
        PlayerPrefs.SetInt("currentWinAnimation", currentWinAnimation);
    }

    /// <summary>
    /// Runs when the win prefab's animation is over. In the mode checked here, a clue matching the
    /// animation's ID that is not yet unlocked is unlocked and the journal opens on it. The game
    /// then deals again, going inactive first if the player stood up.
    /// </summary>
    public void StackWinAnimationFinished() {
        playingWinAnimation = false;
        if (OculusModeController.IsDaydreamActive()) {
            if (!PlayerData.IsClueUnlocked(currentWinCardAnimation.ID)) {
                ClueData clueToGoTo = ClueManager.GetClue(currentWinCardAnimation.ID);
                JournalBook.goToClue = clueToGoTo;
                playerController.GetComponent<PlayerBookController>().ShowJournalForClue();
                PlayerData.UnlockedClue(clueToGoTo.ID);
            }
        }
        currentWinCardAnimation = null;
        if (playerController.IsStanding()) {
            ActiveGame = false;
        }
        ResetGame();
    }

    /// <summary>
    /// Time of the last pickup in SelectCard, read by ClickingWouldDeselect.
    /// </summary>
    float lastClick = -1;

    /// <summary>
    /// Point on the drag sphere where the pickup happened; the drag direction is measured from it.
    /// </summary>
    Vector3 dragStartPoint = Vector3.zero;
    /// <summary>
    /// Offset from the pickup point to the laser hit, kept so the card does not jump to the laser.
    /// </summary>
    Vector3 cardLaserOffset = Vector3.zero;
    /// <summary>
    /// Per-second velocity of the held card in the last drag frame, used for the curved flight when
    /// it is dropped.
    /// </summary>
    Vector3 lastDragVelocity = Vector3.zero;
    /// <summary>
    /// Seconds without input; after 20 the controls hint is shown, at most three times, as counted
    /// by controlShowCounter.
    /// </summary>
    float inactivityTimer = 0;
    int controlShowCounter = 0;
    bool isUndoing = false;

    /// <summary>
    /// Button and direction input for seated play without hand controllers. With a selection,
    /// secondary cancels, third cancels and draws, primary (after DPAD use) moves to the target, up
    /// and down grow or shrink the picked-up run, and left and right cycle the targets. Without
    /// one, third draws, secondary undoes, primary selects the highlight or activates the
    /// highlighted object, and directions move the highlight.
    /// </summary>
    void HandleInput() {
        if (highlightedStack == null && highlightedObject == null) {
            return;
        }

        if(isUndoing || autoMovingFoundation || populatingGame || playingIntroAnimation) {
            return;
        }

        inactivityTimer += Time.deltaTime;

        bool up = false;
        bool left = false;
        bool right = false;
        bool down = false;

        // A stick past the dead zone or a DPAD press counts; vertical and horizontal are read
        // separately, so a diagonal gives two directions in one frame.
        Vector2 primary = MasterInputController.GetPrimaryAxis();
        if (primary.y > MasterInputController.cardDeadZone || MasterInputController.GetUpDPAD()) {
            up = true;
        } else if (primary.y < -MasterInputController.cardDeadZone || MasterInputController.GetDownDPAD()) {
            down = true;
        }

        if (primary.x > MasterInputController.cardDeadZone || MasterInputController.GetRightDPAD()) {
            right = true;
        } else if (primary.x < -MasterInputController.cardDeadZone || MasterInputController.GetLeftDPAD()) {
            left = true;
        }

        if (up || left || down || right) {
            InputHandler.Instance.UsingDPAD = true;
            inactivityTimer = 0;
        }

        if (selectedCard != null) {
            if (MasterInputController.GetSecondaryButton()) {
                UnselectStack();
                inactivityTimer = 0;
            } else if (MasterInputController.GetThirdButton()) {
                UnselectStack();
                StartCoroutine(RefreshWaste());
                if (waste != highlightedStack && highlightedStack != null) {
                    HighlightStack(highlightedStack);
                }
                inactivityTimer = 0;
            } else if (InputHandler.Instance.UsingDPAD && MasterInputController.GetPrimaryButton()) {
                MoveToTarget();
                inactivityTimer = 0;
            } else {
                // Auto-repeat: the first frame held acts at once and sets the delay, later frames
                // count it down, and the next step fires when it reaches zero. Releasing resets
                // timer and count, so a new press acts immediately.
                if (up) {
                    if (moveUpTimer <= 0) {
                        SelectLargerStack();
                        moveUpCount++;
                        if (moveUpCount < 2) {
                            moveUpTimer = MOVE_DELAY;
                        } else {
                            moveUpTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveUpTimer -= Time.deltaTime;
                    }
                } else {
                    moveUpTimer = 0;
                    moveUpCount = 0;
                }

                if (down) {
                    if (moveDownTimer <= 0) {
                        SelectSmallerStack();
                        moveDownCount++;
                        if (moveDownCount < 2) {
                            moveDownTimer = MOVE_DELAY;
                        } else {
                            moveDownTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveDownTimer -= Time.deltaTime;
                    }
                } else {
                    moveDownTimer = 0;
                    moveDownCount = 0;
                }

                if (left) {
                    if (moveLeftTimer <= 0) {
                        ShiftTarget(-1);
                        moveLeftCount++;
                        if (moveLeftCount < 2) {
                            moveLeftTimer = MOVE_DELAY;
                        } else {
                            moveLeftTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveLeftTimer -= Time.deltaTime;
                    }
                } else {
                    moveLeftTimer = 0;
                    moveLeftCount = 0;
                }

                if (right) {
                    if (moveRightTimer <= 0) {
                        ShiftTarget(1);
                        moveRightCount++;
                        if (moveRightCount < 2) {
                            moveRightTimer = MOVE_DELAY;
                        } else {
                            moveRightTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveRightTimer -= Time.deltaTime;
                    }
                } else {
                    moveRightTimer = 0;
                    moveRightCount = 0;
                }
            }
        } else {
            if (MasterInputController.GetThirdButton()) {
                StartCoroutine(RefreshWaste());
                inactivityTimer = 0;
            } else if (MasterInputController.GetSecondaryButton()) {
                StartCoroutine(UndoMove());
                inactivityTimer = 0;
            } else if (InputHandler.Instance.UsingDPAD && MasterInputController.GetPrimaryButton()) {
                if (highlightedStack != null) {
                    SelectStack(highlightedCards);
                } else {
                    // The deck has no stack highlight, so it is recognised by tag and draws
                    // instead of receiving OnSelect.
                    if (highlightedObject.tag == Tags.Deck) {
                        StartCoroutine(RefreshWaste());
                    } else {
                        ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => x.OnSelect());
                    }
                }
                inactivityTimer = 0;
            } else {
                // Up first tries to grow the highlighted run, and only when that fails does the
                // highlight move to another object; Down does the same with shrinking.
                if (up) {
                    if (moveUpTimer <= 0) {
                        if (highlightedStack == null || !HighlightLargerStack()) {
                            ShiftHightlight(Direction.Up);
                        }
                        moveUpCount++;
                        if (moveUpCount < 2) {
                            moveUpTimer = MOVE_DELAY;
                        } else {
                            moveUpTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveUpTimer -= Time.deltaTime;
                    }
                } else {
                    moveUpTimer = 0;
                    moveUpCount = 0;
                }

                if (down) {
                    if (moveDownTimer <= 0) {
                        if (highlightedStack == null || !HighlightSmallerStack()) {
                            ShiftHightlight(Direction.Down);
                        }
                        moveDownCount++;
                        if (moveDownCount < 2) {
                            moveDownTimer = MOVE_DELAY;
                        } else {
                            moveDownTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveDownTimer -= Time.deltaTime;
                    }
                } else {
                    moveDownTimer = 0;
                    moveDownCount = 0;
                }

                if (left) {
                    if (moveLeftTimer <= 0) {
                        ShiftHightlight(Direction.Left);
                        moveLeftCount++;
                        if (moveLeftCount < 2) {
                            moveLeftTimer = MOVE_DELAY;
                        } else {
                            moveLeftTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveLeftTimer -= Time.deltaTime;
                    }
                } else {
                    moveLeftTimer = 0;
                    moveLeftCount = 0;
                }

                if (right) {
                    if (moveRightTimer <= 0) {
                        ShiftHightlight(Direction.Right);
                        moveRightCount++;
                        if (moveRightCount < 2) {
                            moveRightTimer = MOVE_DELAY;
                        } else {
                            moveRightTimer = MOVE_DELAY_QUICK;
                        }
                    } else {
                        moveRightTimer -= Time.deltaTime;
                    }
                } else {
                    moveRightTimer = 0;
                    moveRightCount = 0;
                }
            }

        }

        // The controls hint appears after 20 s without input, and at most three times.
        if (inactivityTimer > 20 && controlShowCounter < 3) {
            inactivityTimer = 0;
            controlShowCounter++;
            playerController.ShowControls();
        }
    }
    /// <summary>
    /// Radius of the drag sphere, set at pickup to the laser point's distance from pileOrigin.
    /// </summary>
    float dragSphereRadius = 0;
    /// <summary>
    /// Hand-controller input. Holding the primary button drags the selection along the drag sphere
    /// and picks a target from the drag direction; releasing drops the cards on that target or
    /// cancels. With nothing selected, the third button draws and the secondary button undoes.
    /// </summary>
    void HandleTouchInput() {
        if (isUndoing || autoMovingFoundation || populatingGame || playingIntroAnimation) {
            return;
        }

        inactivityTimer += Time.deltaTime;

        if (selectedCard != null) {
            if (MasterInputController.GetPrimaryButtonHeld()) {
                Vector3 rayPoint = Vector3.zero;
                // If the ray no longer meets the sphere, the drag ends and the cards animate back.
                if (!TryGetRayPointOnDragSphere(out rayPoint)) {
                    InputHandler.Instance.ActivateDrag(false);
                    CancelDragMove();
                    return;
                }
                InputHandler.Instance.UpdateLaserPosition(rayPoint);

                // The lead card follows the ray hit plus the grab offset, then moves toward
                // pileOrigin by 0.06 units, or 0.09 for a FreeCell or Yukon pile over 15 cards or
                // for a card taken from the waste.
                Vector3 rayPointOffset = rayPoint + cardLaserOffset;

                Vector3 originalPos = selectedCard[0].transform.position;
                Quaternion originalRot = selectedCard[0].transform.rotation;

                selectedCard[0].transform.position = rayPointOffset;

                Vector3 lookDir = (pileOrigin.transform.position - selectedCard[0].transform.position).normalized;
                Vector3 lookDirPos = lookDir * .06f;

                if (gameType == GameType.Yukon || gameType == GameType.FreeCell) {
                    if (lastLargestStack > 15) {
                        lookDirPos = lookDir * .09f;
                    }
                } else if (selectedCard[0].GetCardStack() == waste) {
                    lookDirPos = lookDir * .09f;
                }

                // The vertical part of the look direction is scaled by 1 below pileOrigin's
                // height, 2 for waste cards and 1.5 otherwise, which changes how steeply the card
                // faces pileOrigin.
                float heightFactor = 1.25f;
                if (selectedCard[0].transform.position.y < pileOrigin.transform.position.y) {
                    heightFactor = 1;
                } else if (selectedCard[0].GetCardStack() == waste) {
                    heightFactor = 2;
                } else {
                    heightFactor = 1.5f;
                }
                lookDir.y = lookDir.y * heightFactor;

                Quaternion lookRotation = Quaternion.LookRotation(selectedCard[0].transform.forward, lookDir);
                selectedCard[0].transform.position = selectedCard[0].transform.position + lookDirPos;
                selectedCard[0].transform.rotation = lookRotation;

                // The other cards keep their offsets to the lead card, turned by the lead card's
                // change in rotation this frame.
                Quaternion d_rot = selectedCard[0].transform.rotation * Quaternion.Inverse(originalRot);

                for (int i = 1; i < selectedCard.Count; i++) {
                    Vector3 offset = selectedCard[i].transform.position - originalPos;

                    selectedCard[i].transform.position = selectedCard[0].transform.position + d_rot * offset;
                    selectedCard[i].transform.rotation = lookRotation;
                }

                // This velocity feeds StartQuadraticMoveAnimation when the cards are dropped.
                lastDragVelocity = (selectedCard[0].transform.position - originalPos) / Time.deltaTime;

                float longestAngle = 0;
                int longestAngleTarget = -1;
                Vector3 lookDelta = rayPoint - dragStartPoint;

                // The drag must move more than 0.06 scaled by dragSphereRadius / pileRadius before
                // a target is chosen. Example: radius 0.6 and pileRadius 0.5 give 0.072 units.
                float threshold = Mathf.Abs(.06f * dragSphereRadius / pileRadius);
                if (lookDelta.magnitude > threshold) {
                    lookDelta = lookDelta.normalized;
                    // The target is the stack whose direction from the drag start best matches the
                    // drag direction, the largest positive dot product. Klondike takes the
                    // absolute value, so dragging straight away from a stack also selects it.
                    for (int i = 0; i < targetStacks.Count; i++) {
                        Vector3 targetAngle = targetStacks[i].transform.position - dragStartPoint;

                        float dot = Vector3.Dot(lookDelta, targetAngle.normalized);
                        dot = gameType == GameType.Klondike ? Mathf.Abs(dot) : dot;
                        if (dot > longestAngle) {
                            longestAngle = dot;
                            longestAngleTarget = i;
                        }
                    }
                }

                // The highlight and sound change only when the chosen target changes, including a
                // change to none (-1).
                if (longestAngleTarget != selectedTarget) {
                    if (selectedTarget != -1) {
                        targetStacks[selectedTarget].RemoveHighlightGhostCard();
                    }
                    selectedTarget = longestAngleTarget;
                    if (selectedTarget != -1) {
                        targetStacks[selectedTarget].HighlightGhostCard();
                    }
                    GreenHighlightSound.Play();
                }
            } else {
                InputHandler.Instance.ActivateDrag(false);
                if (selectedTarget != -1) {
                    MoveToTarget(targetStacks[selectedTarget], true);
                    inactivityTimer = 0;
                } else {
                    CancelDragMove();
                }
            }
        } else {
            if (MasterInputController.GetThirdButton()) {
                StartCoroutine(RefreshWaste());
                inactivityTimer = 0;
            } else if (MasterInputController.GetSecondaryButton()) {
                StartCoroutine(UndoMove());
                inactivityTimer = 0;
            } 
        }

        if (inactivityTimer > 20 && controlShowCounter < 3) {
            inactivityTimer = 0;
            controlShowCounter++;
            playerController.ShowControls();
        }
    }

    /// <summary>
    /// The card list is copied before UnselectStack clears selectedCard. Removing the ghost cards
    /// can shorten the longest pile, so the FreeCell and Yukon raise is recomputed before the cards
    /// animate home.
    /// </summary>
    void CancelDragMove() {
        List<Card> cards = new List<Card>(selectedCard);
        UnselectStack();
        RecalculateDesiredPosition();
        CardAnimation ca = new CardAnimation();
        ca.StartMoveCancelAnimation(cards);
        activeAnimations.Add(ca);
    }

    /// <summary>
    /// Collects into stacksWithMove every stack with some legal move. For each pile it starts from
    /// the largest movable run and drops the run's first card until CheckTargets accepts what is
    /// left; with AutoSolve the retry is only the last card, tested against foundations.
    /// </summary>
    public void PopulateValidMoves() {
        stacksWithMove.Clear();
        foreach (CardStack cs in piles) {
            bool onlyFoundations = false;

            List<Card> larger = cs.GetLargestStack();
            if (larger != null) {
                while (larger.Count > 0) {
                    if (CheckTargets(larger, onlyFoundations)) {
                        stacksWithMove.Add(cs);
                        break;
                    }
                    if (AutoSolve) {
                        onlyFoundations = true;
                        if (larger.Count > 1) {
                            larger.RemoveRange(0, larger.Count - 1);
                        } else {
                            break;
                        }
                    } else {
                        larger.RemoveAt(0);
                    }
                }
            }
            
        }

        // Outside AutoSolve the waste always counts as playable; with AutoSolve its cards are
        // tested like a pile. Without a waste, initialHighlightStack is listed instead.
        if (waste != null) {
            if(!AutoSolve) {
                stacksWithMove.Add(waste);
            } else {
                bool onlyFoundations = false;

                List<Card> larger = waste.GetLargestStack();
                if (larger != null) {
                    while (larger.Count > 0) {
                        if (CheckTargets(larger, onlyFoundations)) {
                            stacksWithMove.Add(waste);
                            break;
                        }
                        if (AutoSolve) {
                            onlyFoundations = true;
                            if (larger.Count > 1) {
                                larger.RemoveRange(0, larger.Count - 1);
                            } else {
                                break;
                            }
                        } else {
                            larger.RemoveAt(0);
                        }
                    }
                }
            }
        } else if(!AutoSolve) {
            stacksWithMove.Add(initialHighlightStack);
        }

        // Cells are tested with the full rules, without the foundations-only retry.
        foreach (CardStack cs in cells) {
            List<Card> larger = cs.GetLargestStack();
            if (larger != null) {
                while (larger.Count > 0) {
                    if (CheckTargets(larger, false)) {
                        stacksWithMove.Add(cs);
                        break;
                    }
                    larger.RemoveAt(0);
                }
            }
        }

        // One or no playable stack is reported to the tutorial through NoMoveOptions.
        if (stacksWithMove.Count <= 1 && UseTutorial) {
            tutorial.NoMoveOptions();
        }
    }

    /// <summary>
    /// True when cl can go to some foundation, pile or cell other than the stack of its first card.
    /// Foundations are checked first, and the tutorial is told when the lead card of such a move is
    /// not an ace; onlyFoundations skips piles and cells.
    /// </summary>
    public bool CheckTargets(List<Card> cl, bool onlyFoundations = false) {
        CardStack sourceStack = cl[0].GetCardStack();

        // With AutoSolve, a King that is the base of its whole stack is tested only against
        // foundations.
        if (AutoSolve && cl[0].GetValue() == Card.Value.King && cl.Count == sourceStack.CardCount()) {
            onlyFoundations = true;
        }

        foreach (CardStack f in foundations) {
            if (sourceStack != f && f.CanAddCard(cl)) {
                if (UseTutorial && cl[0].GetValue() != Card.Value.Ace) {
                    tutorial.NonAceFoundationMoveAvailable();
                }
                return true;
            }
        }

        if (!onlyFoundations) {
            foreach (CardStack p in piles) {
                if (sourceStack != p && p.CanAddCard(cl)) {

                    // Special rule for Freecell
                    if (gameType == GameType.FreeCell) {
                        // Run length limit: (open cells + 1) × 2^(open piles other than the
                        // destination). Example: two free cells and one empty pile give 3 × 2 = 6
                        // cards.
                        int openCells = GetOpenCellCount();
                        int openPiles = GetOpenPilecount((Pile)p);
                        int maxCount = (openCells + 1) * (int)Mathf.Pow(2, openPiles);
                        if (cl.Count <= maxCount) {
                            return true;
                        }
                    } else {
                        return true;
                    }
                }
            }
        }

        if (!onlyFoundations) {
            foreach (CardStack c in cells) {
                if (sourceStack != c && c.CanAddCard(cl)) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reverses the newest move in moveList and subtracts its recorded score change. It refuses
    /// during any other transition and while more than one animation is running, and isUndoing
    /// blocks input until it is done.
    /// </summary>
    public IEnumerator UndoMove() {
        if (moveList == null || moveList.Count == 0 || isUndoing || refreshingWaste || autoMovingFoundation || playingIntroAnimation || populatingGame) {
            yield break;
        }
        if (activeAnimations.Count > 1) {
            yield break;
        }

        isUndoing = true;

        CardGameMove cgm = moveList[moveList.Count - 1];
        moveList.Remove(cgm);

        currentScore -= cgm.scoreChange;
        ui.UpdateScore(currentScore);

        // Regular move: the moved cards, plus every waste card when the source was the waste, fade
        // out for 0.6 s, then return to their source and fade back in.
        if (cgm.moveType == CardGameMove.MoveType.Regular) {
            if (highlightedStack == cgm.source || highlightedStack == cgm.target) {
                highlightedStack.RemoveHighlight();
            }

            List<Card> bottomWasteCards = null;
            // A full waste means RepopulateWasteOnMove already slid a discard card under it after
            // the move, so that bottom card goes back to the discard.
            if (cgm.source == waste) {
                if (waste.CardCount() >= wasteSize) {
                    Card bottomCard = waste.GetBottomCard();
                    bottomWasteCards = new List<Card>();
                    bottomWasteCards.Add(bottomCard);
                }
                UndoCardFadeOut(waste.GetCards());
            }

            // A card that was flipped because the move exposed it is turned face down again.
            List<Card> flipCards = null;
            if (cgm.cardFlip != null) {
                flipCards = new List<Card>();
                flipCards.Add(cgm.cardFlip);
            }

            UndoCardFadeOut(cgm.cards);
            if (bottomWasteCards != null) {
                UndoCardFadeOut(bottomWasteCards);
            }

            if (flipCards != null) {
                flipCards[0].KillFlip();
                UndoCardFadeOut(flipCards);
            }

            yield return new WaitForSeconds(.6f);

            if (bottomWasteCards != null) {
                waste.RemoveCard(bottomWasteCards[0]);
                deck.DiscardCards(bottomWasteCards);
                bottomWasteCards[0].AdjustAlpha(1);
            }

            if (flipCards != null) {
                flipCards[0].UpdateFlip();
                if (flipCards[0].IsFaceUp()) {
                    flipCards[0].Flip();
                }
                UndoCardFadeIn(flipCards);
            }

            cgm.target.RemoveCard(cgm.cards[0]);
            cgm.source.AddCard(cgm.cards);

            if (cgm.source == waste) {
                UndoCardFadeIn(waste.GetCards());
            } else {
                UndoCardFadeIn(cgm.cards);
            }

            if (highlightedStack == cgm.source || highlightedStack == cgm.target) {
                HighlightStack(highlightedStack);
            }
        } else if (cgm.moveType == CardGameMove.MoveType.Draw) {
            if (highlightedObject == deck.gameObject) {
                deck.RemoveHighlight();
            } else if (highlightedStack == waste) {
                waste.RemoveHighlight();
            }

            List<Card> oldWaste = waste.Flush();
            UndoCardFadeOut(oldWaste);

            // Check for card to cancel
            if (cgm.cards.Count > 0) {
                foreach (CardAnimation ca in activeAnimations) {
                    if (ca.ContainsCard(cgm.cards[0])) {
                        activeAnimations.Remove(ca);
                        break;
                    }
                }
            }

            foreach (Card c in cgm.cards) {
                c.IsAnimating = false;
                c.gameObject.SetActive(true);
                iTween.Stop(c.gameObject);
                c.AdjustAlpha(0);
                waste.AddCard(c);
            }

            yield return new WaitForSeconds(.6f);

            waste.UpdateCardPositions();

            deck.GetDiscardedCards().Clear();
            deck.DiscardCards(cgm.currentDiscard);
            deck.GetContainedCards().Clear();
            deck.AddCards(cgm.currentDeck);
            deck.UpdateCardPositions();

            UndoCardFadeIn(cgm.cards);
            deck.UpdateIndicator();

            if (highlightedObject == deck.gameObject) {
                deck.HighlightStack();
            } else if (highlightedStack == waste) {
                HighlightStack(waste);
            }
        }
        isUndoing = false;
    }

    /// <summary>
    /// Fades each card over 0.5 s by default; UndoCardFadeIn below is the reverse.
    /// </summary>
    void UndoCardFadeOut(List<Card> cards, float time = .5f) {
        foreach (Card c in cards) {
            c.FadeOut(time);
        }
    }

    void UndoCardFadeIn(List<Card> cards, float time = .5f) {
        foreach (Card c in cards) {
            c.FadeIn(time);
        }
    }

    /// <summary>
    /// Moves the selection to target, or to the highlighted target when target is null. It records
    /// a Regular CardGameMove, animates, scores, plays cutscenes for particular cards, clears the
    /// selection and ghost cards, and highlights again. fromDrag uses the drop velocity for a
    /// curved flight; otherwise the animation starts 0.1 s later.
    /// </summary>
    public void MoveToTarget(CardStack target = null, bool fromDrag = false) {
        if (selectedCard == null || targetStacks.Count == 0) {
            return;
        }

        if (target == null) {
            target = targetStacks[selectedTarget];
        }

        if (UseTutorial && !tutorial.CanSelectTarget(target)) {
            return;
        }

        playerController.HideControls();
        CardStack source = selectedCard[0].GetCardStack();
        CardGameMove cgm = new CardGameMove();
        cgm.source = source;
        cgm.target = target;
        cgm.moveType = CardGameMove.MoveType.Regular;
        cgm.cards = new List<Card>(selectedCard);
        moveList.Add(cgm);

        
        if (!OculusModeController.UseHandControllers()) {
            // The swipe direction follows the local x order of source and target.
            if (cgm.source.gameObject.transform.localPosition.x < cgm.target.gameObject.transform.localPosition.x) {
                StartCoroutine(playerController.handController.StartSwipeL());
            } else {
                StartCoroutine(playerController.handController.StartSwipeR());
            }
        }

        // If removing the run exposes a face-down card, that card is stored in the move so
        // UndoMove can turn it back.
        Card behindCard = source.GetBehindCard(selectedCard[0]);
        if (behindCard != null && !behindCard.IsFaceUp()) {
            cgm.cardFlip = behindCard;
        }

        source.RemoveCard(selectedCard[0]);

        CardAnimation ca = new CardAnimation();
        if (fromDrag) {
            ca.StartQuadraticMoveAnimation(target, selectedCard, lastDragVelocity);
            activeAnimations.Add(ca);
        } else {
            ca.StartMoveAnimation(target, selectedCard);
            StartCoroutine(DelayedAnimation(ca, .1f));
        }

        // The score change is stored on the move so UndoMove can subtract it.
        cgm.scoreChange += MoveCompleted(source, target);

        moveStreak++;

        // Single-card moves of particular cards play numbered cutscenes; the King of Spades one in
        // Klondike plays once per deal, since ResetGame clears clueHintAnimationPlayed.
        if (gameType == GameType.FreeCell || gameType == GameType.Klondike) {
            if (selectedCard.Count == 1) {
                Card stackCard = selectedCard[0];
                if (stackCard.GetSuit() == Card.Suit.Spade) {
                    if (stackCard.GetValue() == Card.Value.Nine) {
                        CutsceneController.instance.PlayScene(0);
                    }
                    if (stackCard.GetValue() == Card.Value.King && gameType == GameType.Klondike && !clueHintAnimationPlayed) {
                        CutsceneController.instance.PlayScene(11);
                        clueHintAnimationPlayed = true;
                    }
                } else if (stackCard.GetSuit() == Card.Suit.Club) {
                    if (stackCard.GetValue() == Card.Value.Five) {
                        if (source == waste) {
                            CutsceneController.instance.PlayScene(19);
                        } else {
                            CutsceneController.instance.PlayScene(18);
                        }
                    }
                } else if (stackCard.GetSuit() == Card.Suit.Heart) {
                    if (stackCard.GetValue() == Card.Value.Three) {
                        CutsceneController.instance.PlayScene(14);
                    } else if (stackCard.GetValue() == Card.Value.Two && IsFoundation(target)) {
                        CutsceneController.instance.PlayScene(10);
                    } else if (stackCard.GetValue() == Card.Value.Ace && IsFoundation(target)) {
                        CutsceneController.instance.PlayScene(16);
                    } else if (stackCard.GetValue() == Card.Value.Queen) {
                        CutsceneController.instance.PlayScene(4);
                    }
                }
            }
        } else if (gameType == GameType.Yukon) {
            if (selectedCard.Count == 1) {
                Card stackCard = selectedCard[0];
                if (stackCard.GetSuit() == Card.Suit.Spade && stackCard.GetValue() == Card.Value.Ace) {
                    CutsceneController.instance.PlayScene(7);
                }
            }
        }

        if (!MoveSound.isPlaying) {
            MoveSound.PlayOneShot(MoveSound.clip);
        }

        if (UseTutorial) {
            tutorial.MoveCompleted();
            if (waste.CardCount() == 0 && !deck.HasTopCard()) {
                tutorial.WasteEmpty();
            }
        }

        foreach (CardStack targetStack in targetStacks) {
            targetStack.RemoveGhostCard();
        }

        foreach (Card sc in selectedCard) {
            sc.DeselectCard();
        }
        selectedCard = null;

        // Moving a waste card while the discard holds cards refills the waste from underneath.
        if (source == waste && deck.HasDiscardCard()) {
            StartCoroutine(RepopulateWasteOnMove());
        }

        // With onlyHighlightPlayable, the target stays highlighted only if it still has a move,
        // and initialHighlightStack gets the highlight otherwise. Without it, a move to a
        // foundation highlights the source (after 0.6 s when a card is flipping) and any other
        // move highlights the target.
        if (OculusModeController.UseHandControllers()) {
            StartCoroutine("DelaySelectionWithCheck");
        } else {
            if (onlyHighlightPlayable) {
                PopulateValidMoves();
                // More expensive, but better UI
                if (stacksWithMove.Contains(target)) {
                    HighlightStack(target);
                } else {
                    HighlightStack(initialHighlightStack);
                }
            } else {
                if (IsFoundation(target) && source.CardCount() > 0) {
                    if (cgm.cardFlip != null) {
                        StartCoroutine("DelaySelection", source);
                    } else {
                        HighlightStack(source);
                    }
                } else {
                    HighlightStack(target);
                }
            }
        }
    }

    /// <summary>
    /// Started by name so ShiftHightlight can stop it when the player moves the highlight first.
    /// </summary>
    public IEnumerator DelaySelection(CardStack cardStack) {
        yield return new WaitForSeconds(.6f);
        if (!OculusModeController.UseHandControllers() || highlightedStack == cardStack) {
            HighlightStack(cardStack);
        }
    }

    /// <summary>
    /// Clears the input handler's selection 0.6 s later, after the move animation has had time to
    /// start.
    /// </summary>
    public IEnumerator DelaySelectionWithCheck() {
        yield return new WaitForSeconds(.6f);
        InputHandler.Instance.ClearSelection();
    }

    /// <summary>
    /// After 0.25 s the bottom discard card goes under the waste, and the cards already there shift
    /// along with an animation.
    /// </summary>
    public IEnumerator RepopulateWasteOnMove() {
        yield return new WaitForSeconds(.25f);
        List<Card> cardShift = new List<Card>(waste.GetCards());
        waste.AddCardToBottom(deck.GetBottomDiscardCard());
        if (cardShift.Count > 0) {
            CardAnimation ca = new CardAnimation();
            ca.StartWasteShiftAnimation(cardShift, waste);
            activeAnimations.Add(ca);
        } else {
            waste.UpdateCardPositions();
        }
    }

    /// <summary>
    /// Adding the animation to the list late is what delays it, because Update advances only listed
    /// animations.
    /// </summary>
    public IEnumerator DelayedAnimation(CardAnimation ca, float delay) {
        yield return new WaitForSeconds(delay);
        activeAnimations.Add(ca);
    }

    /// <summary>
    /// Tells dest which object to go back to when the player moves in the opposite direction.
    /// </summary>
    public static void SetReturnStack(GameObject source, GameObject dest, Direction direction) {
        ExecuteEvents.Execute<IDPADTarget>(dest, null, (x, y) => x.SetReturnDirection(direction, source));
    }

    /// <summary>
    /// Moves the highlight to the neighbour in direction, taken from the highlighted stack, the
    /// deck or a DPADTarget component. It is ignored with nothing highlighted or during a draw, and
    /// it cancels a pending DelaySelection.
    /// </summary>
    public void ShiftHightlight(Direction direction) {
        if (highlightedObject == null) {
            return;
        }

        if (refreshingWaste) {
            return;
        }
        
        StopCoroutine("DelaySelection");

        GameObject nextObject = null;
        if (highlightedStack != null) {
            nextObject = highlightedStack.GetObjectForDirection(direction);
        } else if (highlightedObject.tag == Tags.Deck) {
            nextObject = deck.GetObjectForDirection(direction);
        } else {
            DPADTarget dt = highlightedObject.GetComponent<DPADTarget>();
            if (dt == null) {
                return;
            }
            nextObject = dt.GetObjectForDirection(direction);
        }

        if (nextObject != null) {
            // An empty waste is skipped in favour of the deck, and no return link is recorded for
            // that step.
            if (nextObject == waste.gameObject && waste.CardCount() == 0) {
                nextObject = deck.gameObject;
            } else {
                SetReturnStack(highlightedObject, nextObject, direction);
            }
            ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => x.OnRemoveHighlight());
            highlightedObject = nextObject;
            ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => x.OnHighlight());
            if (highlightedObject.tag == Tags.Stack) {
                highlightedStack = highlightedObject.GetComponent<CardStack>();
                // An empty pile cannot be picked up, so with nothing selected the highlight keeps
                // moving, with Down turned into Left for the next step.
                if (selectedCard == null && highlightedStack.CardCount() == 0 && IsPile(highlightedStack)) {
                    if (direction == Direction.Down) {
                        direction = Direction.Left;
                    }
                    ShiftHightlight(direction);
                    return;
                }
                bool fromBottom = direction == Direction.Up;
                bool fromTop = direction == Direction.Down;
                HighlightStackCards(fromBottom, fromTop);
            } else {
                highlightedStack = null;
                highlightedCards = null;
            }
        }
    }

    /// <summary>
    /// Makes newStack the highlight unless the tutorial forbids it, clears the old highlight, plays
    /// the sound and marks the movable cards: the run from baseCard when given, otherwise the
    /// largest run.
    /// </summary>
    public void HighlightStack(CardStack newStack, Card baseCard = null) {
        if (UseTutorial && !tutorial.CanSelectSource(newStack)) {
            return;
        }

        if (highlightedStack != null) {
            highlightedStack.RemoveHighlight();
        } else if (highlightedObject != null) {
            ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => x.OnRemoveHighlight());
        }
        highlightedStack = newStack;
        highlightedObject = newStack.gameObject;
        highlightedStack.HighlightStack();
        HighlightSound.Play();
        highlightedCards = null;

        if (baseCard != null) {
            HighlightStackCardsWithBase(baseCard);
        } else {
            HighlightStackCards();
        }
    }

    /// <summary>
    /// Picks the run to highlight when the pointer is on baseCard: the run from baseCard, else the
    /// largest run. If that run has no destination, it tries larger and smaller runs in turn until
    /// both stop changing and takes the first with a destination; if none is found, a face-up
    /// baseCard or its run is still highlighted.
    /// </summary>
    public void HighlightStackCardsWithBase(Card baseCard) {
        if (highlightedStack == null) {
            return;
        }

        highlightedCards = highlightedStack.CanRemoveCard(baseCard);
        if (highlightedCards == null || highlightedCards.Count == 0) {
            highlightedCards = highlightedStack.GetLargestStack();
            if (highlightedCards == null || highlightedCards.Count == 0) {
                highlightedStack.RemoveHighlight();
                return;
            }
        }

        bool foundTarget = false;
        if (!CheckTargets(highlightedCards)) {
            List<Card> largerCards = highlightedCards;
            List<Card> smallerCards = highlightedCards;

            highlightedCards = null;

            bool completed = true;
            do {
                completed = true;
                int oldLargerCount = largerCards.Count;
                int oldSmallerCount = smallerCards.Count;

                largerCards = highlightedStack.GetLargerStack(largerCards);
                if (largerCards != null && largerCards.Count != oldLargerCount) {
                    completed = false;
                    if (CheckTargets(largerCards)) {
                        highlightedCards = largerCards;
                        foundTarget = true;
                        break;
                    }
                }

                smallerCards = highlightedStack.GetSmallerStack(smallerCards);
                if (smallerCards != null && smallerCards.Count != oldSmallerCount) {
                    completed = false;
                    if (CheckTargets(smallerCards)) {
                        highlightedCards = smallerCards;
                        foundTarget = true;
                        break;
                    }
                }
            } while (!completed);

            if (!foundTarget && baseCard.IsFaceUp()) {
                highlightedCards = highlightedStack.CanRemoveCard(baseCard);
                if (highlightedCards == null || highlightedCards.Count == 0) {
                    highlightedCards = new List<Card>();
                    highlightedCards.Add(baseCard);
                }
            }
        } else {
            foundTarget = true;
        }

        if (highlightedCards != null) {
            highlightedStack.RemoveHighlight();
            foreach (Card c in highlightedCards) {
                c.Hightlight();
            }

            // With hand controllers, the destinations are previewed with ghost cards as soon as a
            // movable run is highlighted.
            if (OculusModeController.UseHandControllers() && foundTarget) {
                UpdateTargets(true);
            }
        } else {
            highlightedStack.RemoveHighlight();
        }
    }

    /// <summary>
    /// Highlights the largest run of highlightedStack and clears the stack-level highlight in its
    /// favour.
    /// </summary>
    public void HighlightStackCards(bool fromBottom = false, bool fromTop = false) {
        if (highlightedStack == null) {
            return;
        }

        highlightedCards = highlightedStack.GetLargestStack();
        if (highlightedCards != null) {
            highlightedStack.RemoveHighlight();
            foreach (Card c in highlightedCards) {
                c.Hightlight();
            }
        }
    }

    /// <summary>
    /// True when the card's stack was listed by the last PopulateValidMoves.
    /// </summary>
    public bool IsValidSelection(Card card) {
        foreach (CardStack cs in stacksWithMove) {
            if (card.GetCardStack() == cs) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A target is valid only while some stack is highlighted and the stack is in targetStacks; the
    /// Card overload checks the card's stack.
    /// </summary>
    public bool IsValidTarget(CardStack stack) {
        if (highlightedStack == null) {
            return false;
        }
        foreach (CardStack cs in targetStacks) {
            if (stack == cs) {
                return true;
            }
        }
        return false;
    }

    public bool IsValidTarget(Card card) {
        if (highlightedStack == null) {
            return false;
        }
        foreach (CardStack cs in targetStacks) {
            if (card.GetCardStack() == cs) {
                return true;
            }
        }
        return false;
    }

    public bool HasSelection() {
        if (selectedCard != null && selectedCard.Count > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks up cards from highlightedStack. Given cards are used if they have a destination;
    /// otherwise it starts from the largest run and shrinks it until one does, selecting nothing if
    /// shrinking stops making progress. On success it marks the cards, tells the input handler and
    /// builds the targets.
    /// </summary>
    public void SelectStack(List<Card> _cards = null) {
        SelectSound.Play();
        if (UseTutorial) {
            tutorial.SelectedCardStack();
        }

        if (highlightedStack == null) {
            return;
        }

        if (_cards != null && !CheckTargets(_cards)) {
            _cards = null;
        }

        if (_cards == null) {
            selectedCard = highlightedStack.GetLargestStack();

            if (selectedCard == null || selectedCard.Count == 0) {
                selectedCard = null;
                return;
            }

            int oldCount = -1;
            while (!CheckTargets(selectedCard)) {
                oldCount = selectedCard.Count;
                selectedCard = highlightedStack.GetSmallerStack(selectedCard);

                if (selectedCard == null || selectedCard.Count == 0 || selectedCard.Count == oldCount) {
                    selectedCard = null;
                    return;
                }
            }
        } else {
            selectedCard = _cards;
        }

        if (selectedCard != null) {
            highlightedStack.RemoveHighlight();

            foreach (Card c in selectedCard) {
                c.Selected();
            }

            if (UseTutorial) {
                tutorial.ShowTutorialStep(true);
            }

            InputHandler.Instance.Select(selectedCard[0].gameObject);
            UpdateTargets();
        }
    }

    /// <summary>
    /// Removes ghost cards and targets and deselects the cards; selectedCard must not be null.
    /// Without hand controllers the hover highlight is shown again.
    /// </summary>
    public void UnselectStack() {
        foreach (CardStack targetStack in targetStacks) {
            targetStack.RemoveGhostCard();
        }
        targetStacks.Clear();

        foreach (Card sc in selectedCard) {
            sc.DeselectCard();
        }
        selectedCard = null;

        if (OculusModeController.UseHandControllers()) {
            StartCoroutine("DelaySelectionWithCheck");
        } else {
            if (highlightedStack != null && highlightedCards != null) {
                foreach (Card c in highlightedCards) {
                    c.Hightlight();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds targetStacks for the selection, or for highlightedCards when useHighlightedCards is
    /// true. The order is accepting foundations, then the first accepting non-empty pile right
    /// after them, then the other piles, then only the first accepting cell. So selectedTarget 0
    /// starts on a foundation when there is one, else on that first non-empty pile.
    /// </summary>
    public void UpdateTargets(bool useHighlightedCards = false) {
        if (!AutoSolve) {
            foreach (CardStack targetStack in targetStacks) {
                targetStack.RemoveGhostCard();
            }
        }

        targetStacks.Clear();
        selectedTarget = 0;
        if (!useHighlightedCards && selectedCard == null) {
            return;
        }
        if (useHighlightedCards && highlightedCards == null) {
            return;
        }

        List<Card> cardsToCompare = useHighlightedCards ? highlightedCards : selectedCard;

        foreach (CardStack testStack in foundations) {
            if (testStack != highlightedStack && testStack.CanAddCard(cardsToCompare)) {
                targetStacks.Add(testStack);
            }
        }

        int maxTarget = targetStacks.Count;
        bool foundPrimary = false;
        foreach (CardStack testStack in piles) {
            if (testStack != highlightedStack && testStack.CanAddCard(cardsToCompare)) {
                // FreeCell applies the same run-length limit as CheckTargets.
                if (gameType == GameType.FreeCell) {
                    int openCells = GetOpenCellCount();
                    int openPiles = GetOpenPilecount((Pile)testStack);
                    int maxCount = (openCells + 1) * (int)Mathf.Pow(2, openPiles);
                    if (cardsToCompare.Count <= maxCount) {
                        if (!foundPrimary && testStack.CardCount() > 0) {
                            targetStacks.Insert(maxTarget, testStack);
                            foundPrimary = true;
                        } else {
                            targetStacks.Add(testStack);
                        }
                    }
                } else {
                    if (!foundPrimary && testStack.CardCount() > 0) {
                        targetStacks.Insert(maxTarget, testStack);
                        foundPrimary = true;
                    } else {
                        targetStacks.Add(testStack);
                    }
                }
            }
        }

        foreach (CardStack testStack in cells) {
            if (testStack != highlightedStack && testStack.CanAddCard(cardsToCompare)) {
                targetStacks.Add(testStack);
                break;
            }
        }

        // Ghost cards: a real selection highlights the first target, while a hover preview
        // highlights none and sets selectedTarget to -1.
        if (!AutoSolve) {
            if (!useHighlightedCards) {
                bool useFade = OculusModeController.UseHandControllers() ? true : false;
                foreach (CardStack testStack in targetStacks) {
                    testStack.AddGhostCard(ghostCardPrefab, cardsToCompare, useFade);
                }

                if (targetStacks.Count > 0) {
                    targetStacks[selectedTarget].HighlightGhostCard();
                }
            } else {
                bool useFade = OculusModeController.UseHandControllers() ? true : false;
                foreach (CardStack testStack in targetStacks) {
                    testStack.AddGhostCard(ghostCardPrefab, cardsToCompare, useFade);
                }

                selectedTarget = -1;
            }
        }
    }

    /// <summary>
    /// Cycles the target with wraparound. C# % keeps the sign, so negative results are shifted up:
    /// index 0, direction -1 and four targets give -1, which becomes 3.
    /// </summary>
    public void ShiftTarget(int direction) {
        if (targetStacks.Count == 0) {
            return;
        }

        targetStacks[selectedTarget].RemoveHighlightGhostCard();
        selectedTarget = (selectedTarget + direction) % targetStacks.Count;

        if (selectedTarget < 0) {
            selectedTarget = targetStacks.Count + selectedTarget;
        }

        targetStacks[selectedTarget].HighlightGhostCard();
        GreenHighlightSound.Play();
    }

    /// <summary>
    /// Shrinks the selection through GetSmallerStack until a run with a destination appears. It
    /// returns false, leaving the selection as it was, when the first step keeps the same size or
    /// shrinking stops making progress.
    /// </summary>
    public bool SelectSmallerStack() {
        List<Card> smaller = highlightedStack.GetSmallerStack(selectedCard);
        if (smaller.Count == selectedCard.Count) {
            return false;
        }
        int oldCount = -1;
        while (!CheckTargets(smaller)) {
            oldCount = smaller.Count;
            smaller = highlightedStack.GetSmallerStack(smaller);
            if (smaller == null || smaller.Count == oldCount) {
                return false;
            }
        }

        foreach (Card c in selectedCard) {
            c.DeselectCard();
        }

        selectedCard = smaller;
        foreach (Card c in selectedCard) {
            c.Selected();
        }

        UpdateTargets();

        return true;
    }

    /// <summary>
    /// Same search as SelectSmallerStack, applied to the highlighted run instead of the selection.
    /// </summary>
    public bool HighlightSmallerStack() {
        if (highlightedCards == null) {
            return false;
        }

        List<Card> smaller = highlightedStack.GetSmallerStack(highlightedCards);
        if (smaller.Count == highlightedCards.Count) {
            return false;
        }
        int oldCount = -1;
        while (!CheckTargets(smaller)) {
            oldCount = smaller.Count;
            smaller = highlightedStack.GetSmallerStack(smaller);
            if (smaller == null || smaller.Count == oldCount) {
                return false;
            }
        }

        foreach (Card c in highlightedCards) {
            c.RemoveHighlight();
        }

        highlightedCards = smaller;
        foreach (Card c in highlightedCards) {
            c.Hightlight();
        }

        return true;
    }

    /// <summary>
    /// Grows the selection through GetLargerStack until a run with a destination appears; returns
    /// false and keeps the selection when growing stops making progress.
    /// </summary>
    public bool SelectLargerStack() {
        List<Card> larger = highlightedStack.GetLargerStack(selectedCard);
        int oldCount = -1;
        if (larger.Count == selectedCard.Count) {
            return false;
        }
        while (!CheckTargets(larger)) {
            oldCount = larger.Count;
            larger = highlightedStack.GetLargerStack(larger);
            if (larger == null || larger.Count == oldCount) {
                return false;
            }
        }

        foreach (Card c in selectedCard) {
            c.DeselectCard();
        }

        selectedCard = larger;
        foreach (Card c in selectedCard) {
            c.Selected();
        }

        UpdateTargets();
        return true;
    }

    /// <summary>
    /// Grows the highlighted run like SelectLargerStack. If no larger run has a destination but the
    /// highlight is still shorter than the largest run, the largest run is highlighted anyway and
    /// true is returned.
    /// </summary>
    public bool HighlightLargerStack() {
        if (highlightedCards == null) {
            return false;
        }

        List<Card> larger = highlightedStack.GetLargerStack(highlightedCards);
        int oldCount = -1;
        if (larger.Count == highlightedCards.Count) {
            return false;
        }
        while (!CheckTargets(larger)) {
            oldCount = larger.Count;
            larger = highlightedStack.GetLargerStack(larger);
            if (larger == null || larger.Count == oldCount) {
                if (highlightedCards.Count < highlightedStack.GetLargestStack().Count) {
                    HighlightStackCards(false, false);
                    return true;
                }
                return false;
            }
        }

        foreach (Card c in highlightedCards) {
            c.RemoveHighlight();
        }

        highlightedCards = larger;
        foreach (Card c in highlightedCards) {
            c.Hightlight();
        }

        return true;
    }

    /// <summary>
    /// AutoSolver bookkeeping; curSeed takes the static startSeed when the instance is created.
    /// </summary>
    int curSeed = startSeed;
    static int startSeed = 104010;
    static int num = 1000;
    static int totalTimes = 10;
    float startTime = 0;
    int times = 0;

    /// <summary>
    /// Plays the deal by random legal moves, up to tries attempts on the same seed and at most 2000
    /// steps each; a win adds the seed to solvedSeeds. It runs in one frame and moves cards
    /// directly, with no animation and no undo record.
    /// </summary>
    public void AutoSolver(int tries) {
        bool won = false;
        int maxSuccess = 0;
        int startSeed = curSeed;
        for (int t = 0; t < tries; t++) {
            CreateGame(startSeed);
            // Reseeding after the deal keeps the deal fixed but changes the move choices from one
            // try to the next.
            UnityEngine.Random.seed = System.Environment.TickCount;
            won = false;

            bool lost = false;
            int stepCount = 0;
            int successCounter = 0;
            int drawsWithoutMove = 0;
            int forceUseExtraCardCounter = 0;
            while (!lost && !won && stepCount < 2000) {
                stepCount++;

                PopulateValidMoves();

                // The waste is considered only when no other stack can move, and then with a
                // 4-in-10 chance (Range 0 to 9 above 5) or whenever the last draw left too few
                // deck cards.
                CardStack setAsideWaste = null;
                if (stacksWithMove.Contains(waste)) {
                    setAsideWaste = waste;
                    stacksWithMove.Remove(waste);
                }

                CardStack selectedStack = null;
                foreach (CardStack cs in stacksWithMove) {
                    cs.GetLargestStack();
                }
                if (stacksWithMove.Count > 0) {
                    selectedStack = stacksWithMove[UnityEngine.Random.Range(0, stacksWithMove.Count)];
                } else if(setAsideWaste != null) {
                    if ((UnityEngine.Random.Range(0, 10) > 5) || forceUseExtraCardCounter > 0) {
                        selectedStack = setAsideWaste;
                    }
                }
                if (selectedStack != null) {
                    selectedCard = selectedStack.GetLargestStack();
                    highlightedStack = selectedStack;
                    // Cards are taken off the front of the run until some target fits; after the
                    // first failure only foundations count.
                    bool onlyFoundations = false;
                    while (selectedCard.Count > 0) {
                        if (CheckTargets(selectedCard, onlyFoundations)) {
                            break;
                        }
                        onlyFoundations = true;
                        selectedCard.RemoveAt(0);
                    }

                    UpdateTargets();
                    if (targetStacks.Count > 0) {
                        drawsWithoutMove = 0;
                        forceUseExtraCardCounter = 0;
                        successCounter++;

                        CardStack targetStack = targetStacks[UnityEngine.Random.Range(0, targetStacks.Count)];
                        
                        // MoveToTarget is based on selected stacks. Its a
                        // overloaded mess
                        selectedCard[0].GetCardStack().RemoveCard(selectedCard[0]);
                        targetStack.AddCard(selectedCard);
                    } else {
                        Debug.Log(":( " + highlightedStack.gameObject.name);
                    }
                } else {
                    // With no move, the waste is flushed to the discard and up to wasteSize cards
                    // are drawn. More than 500 draws without a move, or coming up short of a full
                    // draw twice with no move in between, counts as a loss.
                    if (waste != null) {
                        deck.DiscardCards(waste.Flush());

                        if (deck.HasTopCard() || deck.HasDiscardCard()) {
                            if (deck.GetContainedCardsRemaining() < wasteSize) {
                                forceUseExtraCardCounter++;
                            }
                            for (int i = 0; i < wasteSize; i++) {
                                if (!deck.HasTopCard()) {
                                    break;
                                }
                                waste.AddCard(deck.GetTopCard());
                            }
                            drawsWithoutMove++;
                            if (drawsWithoutMove > 500 || forceUseExtraCardCounter > 1) {
                                lost = true;
                            }
                        } else {
                            lost = true;
                        }
                    } else {
                        lost = true;
                    }
                }

                bool checkWin = true;
                foreach (Foundation f in foundations) {
                    if (!f.IsComplete()) {
                        checkWin = false;
                    }
                }
                if (checkWin) {
                    won = true;
                }
            }

            if (successCounter > maxSuccess) {
                maxSuccess = successCounter;
            }

            if (won) {
                break;
            }
        }

        if (won) {
            solvedSeeds.Add(startSeed);
            Debug.Log("SEED: " + startSeed + " - SOLVED");
        }
    }

    public CardGameTutorial GetTutorial() {
        return tutorial;
    }

    TableStats tableStats;

    public int GetScore() {
        return currentScore;
    }

    public void ResetScore() {
        currentScore = 0;
        ui.UpdateScore(currentScore);
    }

    /// <summary>
    /// Adds the score for a move and returns the change actually applied, so UndoMove can subtract
    /// it. FreeCell and Yukon give 100 for reaching a foundation and nothing else; the other types
    /// give waste to foundation 10, waste elsewhere 5, pile to foundation 10 and foundation to pile
    /// -15.
    /// </summary>
    public int MoveCompleted(CardStack source, CardStack dest) {
        int scoreChange = 0;

        if (gameType == GameType.Yukon || gameType == GameType.FreeCell) {
            if (IsFoundation(dest)) {
                scoreChange = 100;
                currentScore += 100;
                ui.UpdateScore(currentScore);
            }
            return scoreChange;
        }

        if (source == waste) {
            if (IsFoundation(dest)) {
                currentScore += 10;
                scoreChange = 10;
            } else {
                currentScore += 5;
                scoreChange = 5;
            }
        } else if (IsPile(source)) {
            if (IsFoundation(dest)) {
                currentScore += 10;
                scoreChange = 10;
            }
        } else {
            if (IsFoundation(source) && IsPile(dest)) {
                currentScore -= 15;
                scoreChange = -15;
            }
        }
        // The score stops at zero, and the returned change shrinks by what was clamped. Example:
        // at score 5 a foundation-to-pile move sets the score to 0 and returns -5, so undoing it
        // restores 5.
        if (currentScore < 0) {
            scoreChange += -currentScore;
            currentScore = 0;
        }
        ui.UpdateScore(currentScore);
        return scoreChange;
    }

    /// <summary>
    /// Klondike only: +5 for turning a pile card face up, also added to the last move's score so
    /// undoing that move removes it too.
    /// </summary>
    public int TableauCardRevealed() {
        if (gameType == GameType.Klondike) {
            if (moveList != null && moveList.Count > 0) {
                moveList[moveList.Count - 1].scoreChange += 5;
            }
            currentScore += 5;

            ui.UpdateScore(currentScore);
            return 5;
        }
        return 0;
    }

    /// <summary>
    /// -100 for recycling the waste when the draw size is 1, clamped at zero like MoveCompleted and
    /// added to the last move's score.
    /// </summary>
    public int WasteRecycle() {
        int scoreChange = 0;

        if (wasteSize == 1) {
            currentScore -= 100;
            scoreChange = -100;
            if (currentScore < 0) {
                scoreChange += -currentScore;
                currentScore = 0;
            }
            ui.UpdateScore(currentScore);
            if (moveList != null && moveList.Count > 0) {
                moveList[moveList.Count - 1].scoreChange += scoreChange;
            }
        }

        return scoreChange;
    }

    /// <summary>
    /// Picks the card detail tier from the active camera's distance to cardDistPoint: FAR beyond
    /// farDist, MID otherwise.
    /// </summary>
    void UpdateCardLOD() {
        GameObject playerCamera = OculusModeController.activeCamera.gameObject;
        float d = Vector3.Distance(cardDistPoint, playerCamera.transform.position);
        // Determine Tier


        Card.CardSize newSize = Card.CardSize.MID;

        if (d > farDist) {
            newSize = Card.CardSize.FAR;
        } else if (d > medDist) {
            newSize = Card.CardSize.MID;
        }
        desiredSize = newSize;
        lastSizeDistance = d;
    }

    public float lastSizeDistance;
    Vector3 cardDistPoint;

    /// <summary>
    /// Counts the cards in every stack plus the deck; it differs from TotalActiveCards only in
    /// counting the deck with GetContainedCardsRemaining.
    /// </summary>
    public int ActiveCardsOnScreen() {
        int c = 0;
        foreach (Pile p in piles) {
            c += p.CardCount();
        }
        foreach (CardStack f in foundations) {
            c += f.CardCount();
        }
        foreach (Cell cell in cells) {
            c += cell.CardCount();
        }
        if (waste != null) {
            c += waste.CardCount();
        }
        c += deck.GetContainedCardsRemaining();
        return c;
    }

    public int TotalActiveCards() {
        int c = 0;
        foreach (Pile p in piles) {
            c += p.CardCount();
        }
        foreach (CardStack f in foundations) {
            c += f.CardCount();
        }
        foreach (Cell cell in cells) {
            c += cell.CardCount();
        }
        if (waste != null) {
            c += waste.CardCount();
        }
        c += deck.GetCardsRemaining();
        return c;
    }

    /// <summary>
    /// tweenSpeed is the per-second rate used by TweenToPosition; wasteSize is overwritten from
    /// PlayerData.DrawSize by each Klondike or Yukon deal.
    /// </summary>
    public float tweenSpeed = 2;
    public int wasteSize = 3;

    /// <summary>
    /// Flags that gate input and coroutines; each has to be cleared by hand when its coroutine is
    /// stopped early, as ResetGame does.
    /// </summary>
    bool playingIntroAnimation = false;
    bool populatingGame = false;
    private bool refreshingWaste = false;
    private bool autoMovingFoundation = false;

    /// <summary>
    /// When set, MoveToTarget and PlayAnimationEffect recompute the valid moves before choosing
    /// what to highlight.
    /// </summary>
    public bool onlyHighlightPlayable = true;

    // Pos
    Vector3 startPos;
    /// <summary>
    /// startPos is the rest position from Awake and desiredPos the current FreeCell or Yukon raise
    /// target.
    /// </summary>
    Vector3 desiredPos;

    /// <summary>
    /// Seconds into the current ease toward desiredPos; reset to zero whenever the target changes.
    /// </summary>
    float tweenTimer = 0;

    /// <summary>
    /// Only materials with a _RimColor property change; the colour comes from the one captured in
    /// Start.
    /// </summary>
    public void HighlightFakeDeck() {
        if (fakeDeckMat.HasProperty("_RimColor")) {
            fakeDeckMat.SetColor("_RimColor", fakeDeckHighlightColor);
        }
    }

    public void DehighlightFakeDeck() {
        if (fakeDeckMat.HasProperty("_RimColor")) {
            fakeDeckMat.SetColor("_RimColor", Color.black);
        }
    }

    /// <summary>
    /// Keeps the King of Spades cutscene to once per deal.
    /// </summary>
    bool clueHintAnimationPlayed = false;

    /// <summary>
    /// Intersects the touch ray with the drag sphere. The centre is pileOrigin shifted back by the
    /// table's current raise, so the sphere stays where the table rests. d is the ray's closest
    /// distance to the centre, and beyond the radius there is no hit; otherwise t = cos(angle)·|v|
    /// + √(r² − d²) is the farther crossing. Example: centre 1 unit straight ahead and radius 0.5
    /// give d 0 and t 1.5.
    /// </summary>
    public bool TryGetRayPointOnDragSphere(out Vector3 rayPoint) {
        Ray ray = InputHandler.Instance.GetTouchRay();
        Vector3 sphereCenter = pileOrigin.transform.position + (startPos - transform.position);

        float radius = dragSphereRadius;

        Vector3 v = sphereCenter - ray.origin;
        float centerDistance = v.magnitude;

        float angle = Vector3.Angle(ray.direction, v) * Mathf.Deg2Rad;
        float d = Mathf.Sin(angle) * centerDistance;

        if (d > radius) {
            rayPoint = Vector3.zero;
            return false;
        }

        float t = Mathf.Abs(Mathf.Cos(angle) * centerDistance + Mathf.Sqrt(Mathf.Pow(radius, 2) - Mathf.Pow(d, 2)));
        rayPoint = ray.GetPoint(t);

        return true;
    }
}
