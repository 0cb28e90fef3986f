/*
 * One menu entry on a book page, with its behaviour chosen by the Option value. It can toggle
 * AudioMixer channels, run two-step confirmed actions such as quitting, wiping data, changing draw
 * size or restarting a game, jump within the journal, or nudge the VR height. Gaze and D-pad input
 * arrive through OnHighlight, OnRemoveHighlight and OnSelect, which forward to LookOn, LookOff and
 * Select. OnEnable refreshes the checkmark or dimmed state from PlayerData each time the entry is
 * activated. The hasConfirmed flag links two Select calls, and LookOff clears it, so looking away
 * cancels a pending confirmation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageOptionToggle : MonoBehaviour, IDPADTarget, IVisualMessageTarget {

	public enum Option
	{
		Music,
		SFX,
		Sound,
        Quit,
        Recalibrate,
        TableOfContents,
        ClueTOC,
        ResetData,
        Winnable,
        QuitBook,
        WinnableFreeCell,
        ResetSolitaireVR,
        DrawSize,
        RestartGame,
        AdjustHeight,
        AdjustUp,
        AdjustDown,
        ResetHeight
	};

    public PageInput pageInput;
	public Option option;
    public AudioMixer mainMixer;
	/// <summary>
	/// Name of an exposed AudioMixer parameter, used only by the Music, SFX and Sound options.
	/// </summary>
	public string channel;
	/// <summary>
	/// Mixer value that counts as muted. Select compares the current value to it with exact float
	/// equality, so it has to match what SetFloat wrote.
	/// </summary>
	public float offValue;
	public Color highlightColor;
	public Text label;
	public Image checkmark;
    public Image toggleSprite;
    public Sprite regularSprite;
    public Sprite highlightSpirte;
    public JournalBook.PageCategory category;
    public string clueID;
    public string textKey;

    private Color startColor;
    /// <summary>
    /// Unmuted level, read from the mixer in Start and written back when a muted channel is
    /// switched on again.
    /// </summary>
    private float onValue;
    private float secOnValue;
    /// <summary>
    /// Set by the first Select of Quit, ResetData, DrawSize or RestartGame. It is cleared after the
    /// action runs or by LookOff.
    /// </summary>
    private bool hasConfirmed = false;
    /// <summary>
    /// When true, LookOn and LookOff leave the label colour alone, and the RestartGame case of
    /// Select does nothing.
    /// </summary>
    private bool disabledToggle = false;


	// Use this for initialization
	void Start () 
	{
		// Only the audio options read the mixer; for all other options onValue stays 0.
		if (option == Option.Sound || option == Option.SFX || option == Option.Music)
		{
			mainMixer.GetFloat(channel, out onValue);
		}
		// Colour that LookOff restores after a highlight. It is captured once here.
		startColor = label.color;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    /// <summary>
    /// Runs on every activation, for example whenever the page is shown, so the displayed state
    /// follows PlayerData changes made elsewhere.
    /// </summary>
    void OnEnable()
    {
        if (option == Option.ClueTOC)
        {
            // Locked clues are dimmed to 60% alpha and flagged as disabled so highlighting does
            // not recolour them. The ClueTOC case in Select does not check this flag.
            if (!PlayerData.IsClueUnlocked(clueID))
            {
                Color c = label.color;
                c.a = .6f;
                label.color = c;
                disabledToggle = true;
            }
            else
            {
                Color c = label.color;
                c.a = 1f;
                label.color = c;
                disabledToggle = false;
            }
        }
        else if (option == Option.Winnable)
        {
            bool winnable = PlayerData.Winnable();

            if (winnable)
            {
                checkmark.gameObject.SetActive(true);
            }
            else
            {
                checkmark.gameObject.SetActive(false);
            }
        }
        else if (option == Option.WinnableFreeCell)
        {
            bool winnable = PlayerData.FreeCellWinnable();

            if (winnable)
            {
                checkmark.gameObject.SetActive(true);
            }
            else
            {
                checkmark.gameObject.SetActive(false);
            }
        }
        else if (option == Option.DrawSize)
        {
            // A visible checkmark means three-card draw; any other DrawSize value shows it
            // unchecked.
            if (PlayerData.DrawSize == 3)
            {
                checkmark.gameObject.SetActive(true);
            }
            else
            {
                checkmark.gameObject.SetActive(false);
            }
        }
        else if (option == Option.RestartGame)
        {
            // The restart entry is enabled only when a last-played game exists, is active, and the
            // player is sitting. This needs a Player-tagged object that carries a
            // PlayerController.
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (CardGame.lastPlayedGame != null && CardGame.lastPlayedGame.ActiveGame && player.GetComponent<PlayerController>().IsSitting())
            {
                disabledToggle = false;
            }
            else
                disabledToggle = true;
        }
    }

    /// <summary>
    /// Performs the action for this entry's Option. Confirmed options need two calls: the first
    /// only swaps the label to a prompt.
    /// </summary>
    public void Select()
    {
		switch(option)
		{
		case Option.Music:

			// The three audio cases share this logic. The -1 is just an initial value that
			// GetFloat overwrites. For example, with offValue -80 and onValue 0, reading -80
			// restores 0 and shows the checkmark; any other reading mutes the channel to -80 and
			// hides it.
			float val = -1;
			mainMixer.GetFloat(channel, out val);
			if (val == offValue)
			{
				mainMixer.SetFloat(channel, onValue);
				checkmark.gameObject.SetActive(true);
			}
			else
			{
				mainMixer.SetFloat(channel, offValue);
				checkmark.gameObject.SetActive(false);
			}

			break;

		case Option.Sound:

			// Reuses the val declared in the Music case, because all sections of a switch share
			// one scope.
			val = -1;
			mainMixer.GetFloat(channel, out val);
			if (val == offValue)
			{
				mainMixer.SetFloat(channel, onValue);
				checkmark.gameObject.SetActive(true);
			}
			else
			{
				mainMixer.SetFloat(channel, offValue);
				checkmark.gameObject.SetActive(false);
			}

                break;

                case Option.SFX:

			val = -1;
			mainMixer.GetFloat(channel, out val);
			if (val == offValue)
			{
				mainMixer.SetFloat(channel, onValue);
				checkmark.gameObject.SetActive(true);
			}
			else
			{
				mainMixer.SetFloat(channel, offValue);
				checkmark.gameObject.SetActive(false);
			}

			break;

		case Option.Quit:
                // The first press shows the localized confirm prompt; a second press, before
                // LookOff resets the flag, quits the application.
                if (hasConfirmed)
                {
                    Application.Quit();
                }
                else
                {
                    hasConfirmed = true;
                    label.text = Localization.Get("CONFIRM_TEXT");
                }
                break;

            case Option.Recalibrate:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");

                    // The coroutine is started on PlayerBookController rather than on this
                    // component, so it keeps running if this entry's object is deactivated. It is
                    // started before CloseBook so that it can wait for the close to finish.
                    player.GetComponent<PlayerBookController>().StartCoroutine(Calibrate());
                    player.GetComponent<PlayerBookController>().journalBook.CloseBook();
                }

                break;

            case Option.AdjustHeight:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");

                    player.GetComponent<PlayerController>().ToggleHeightAdjust();
                }
                break;

            case Option.AdjustUp:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");

                    // Each press raises the root by 0.025 units, and OnRecalibrate then applies
                    // the change. Four presses add 0.1.
                    player.GetComponent<OculusModeController>().IncreaseViveRootHeight(.025f);
                    player.GetComponent<OculusModeController>().OnRecalibrate();
                }
                break;
            case Option.AdjustDown:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");

                    player.GetComponent<OculusModeController>().DecreaseViveRootHeight(.025f);
                    player.GetComponent<OculusModeController>().OnRecalibrate();
                }
                break;

            case Option.ResetHeight:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");

                    // Same pattern as the up and down steps, but restores the default root height.
                    player.GetComponent<OculusModeController>().ResetViveRootHeight();
                    player.GetComponent<OculusModeController>().OnRecalibrate();
                }
                break;

            case Option.TableOfContents:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");

                    player.GetComponent<PlayerBookController>().journalBook.FlipToSection(category);
                }
                break;

            case Option.ClueTOC:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");

                    player.GetComponent<PlayerBookController>().journalBook.FlipToClue(clueID);
                }
                break;

            case Option.ResetData:
                {
                    // A confirmed reset wipes PlayerData and every PlayerPrefs key. If a game is
                    // active, it is sent back to onboarding, switching to the gesture hand first
                    // when hand controllers are not in use. The book then closes and the label
                    // returns to textKey.
                    if (hasConfirmed)
                    {
                        GameObject player = GameObject.FindGameObjectWithTag("Player");

                        PlayerData.ResetData();
                        PlayerPrefs.DeleteAll();

                        if (CardGame.lastPlayedGame != null && CardGame.lastPlayedGame.ActiveGame)
                        {
                            if (!OculusModeController.UseHandControllers())
                                player.GetComponent<PlayerController>().SwitchToGestureHand();

                            CardGame.lastPlayedGame.ResetToOnboarding();
                        }

                        player.GetComponent<PlayerBookController>().journalBook.CloseBook();

                        label.text = Localization.Get(textKey);
                        hasConfirmed = false;
                    }
                    else
                    {
                        hasConfirmed = true;
                        label.text = Localization.Get("CONFIRM_TEXT");
                    }
                }
                break;

            case Option.Winnable:
                {
                    bool winnable = PlayerData.Winnable();
                    // Inverts the stored setting, saves it, then mirrors the new value in the
                    // checkmark.
                    winnable = !winnable;

                    PlayerData.SetWinnable(winnable);

                    if (winnable)
                    {
                        checkmark.gameObject.SetActive(true);
                    }
                    else
                    {
                        checkmark.gameObject.SetActive(false);
                    }
                }
                break;

            case Option.WinnableFreeCell:
                {
                    bool winnable = PlayerData.FreeCellWinnable();
                    winnable = !winnable;

                    PlayerData.SetFreeCellWinnable(winnable);

                    if (winnable)
                    {
                        checkmark.gameObject.SetActive(true);
                    }
                    else
                    {
                        checkmark.gameObject.SetActive(false);
                    }
                }
                break;

            case Option.QuitBook:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");
                    player.GetComponent<PlayerBookController>().journalBook.CloseBook();
                }
                break;

            case Option.ResetSolitaireVR:
                // No action for this option.
                break;
            case Option.DrawSize:
                // The confirmed second press swaps DrawSize between 3 and 1. Any value other than
                // 3 becomes 3.
                if (hasConfirmed)
                {
                    int drawSize = PlayerData.DrawSize;
                    if (drawSize == 3)
                    {
                        PlayerData.DrawSize = 1;
                        checkmark.gameObject.SetActive(false);
                    }
                    else
                    {
                        PlayerData.DrawSize = 3;
                        checkmark.gameObject.SetActive(true);
                    }
					label.text = Localization.Get(textKey);
					// After the change, finds the first CardGame-tagged object whose game type is
					// Klondike and clears its ActiveGame. The loop stops at that first Klondike
					// game whether or not it was active.
					GameObject[] games = GameObject.FindGameObjectsWithTag (Tags.CardGame);
					foreach(GameObject go in games)
					{
						CardGame game = go.GetComponent<CardGame> ();
						if (game != null && game.gameType == CardGame.GameType.Klondike) {
							if (game.ActiveGame) {
								game.ActiveGame = false;
							}
							break;
						}
					}

                    hasConfirmed = false;
                }
                else
                {
                    hasConfirmed = true;
                    // The first press shows a draw-size-specific prompt instead of the generic
                    // confirm text.
                    label.text = Localization.Get("THREE_CARD_CONFIRM");
                }
                break;

            case Option.RestartGame:
                // A disabled entry ignores presses entirely, so not even the prompt appears.
                if (!disabledToggle)
                {
                    if (hasConfirmed)
                    {
                        // If the game stopped being active between the two presses, only the label
                        // is reset; nothing restarts.
                        if (CardGame.lastPlayedGame != null && CardGame.lastPlayedGame.ActiveGame)
                        {
                            CardGame.lastPlayedGame.RestartGame();

                            GameObject player = GameObject.FindGameObjectWithTag("Player");
                            player.GetComponent<PlayerBookController>().journalBook.CloseBook();
                        }

                        label.text = Localization.Get(textKey);
                        hasConfirmed = false;
                    }
                    else
                    {
                        label.text = Localization.Get("CONFIRM_TEXT");
                        hasConfirmed = true;
                    }
                }
                    break;
                }
	}

    /// <summary>
    /// Waits 0.5 s, then polls every 0.5 s until the journal has finished closing before
    /// recalibrating VR. For example, if closing ends at 1.2 s, the checks at 0.5 s and 1.0 s still
    /// see it closing, and recalibration runs at about 1.5 s.
    /// </summary>
    public IEnumerator Calibrate()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        PlayerBookController pbc = player.GetComponent<PlayerBookController>();

        yield return new WaitForSeconds(.5f);
        while (pbc.journalBook.IsClosing)
            yield return new WaitForSeconds(.5f);

        // Do calibration
        if (Application.isEditor)
            Debug.Log("Performed calibration.");

        player.GetComponent<OculusModeController>().RecalibrateVR();
    }

    /// <summary>
    /// Also registers this object as pageInput's current highlight, when a PageInput is assigned.
    /// </summary>
    public void LookOn()
    {
        if (!disabledToggle)
        {
            label.color = highlightColor;
        }
        if (toggleSprite)
        {
            toggleSprite.sprite = highlightSpirte;
        }
        if(pageInput != null)
        {
            pageInput.currentHighlight = gameObject;
        }
    }

	public void LookOff()
	{
        if (!disabledToggle)
        {
            label.color = startColor;
        }
        if (toggleSprite)
        {
            toggleSprite.sprite = regularSprite;
        }
        // Looking away cancels any pending confirmation. The label is restored only when textKey
        // is set, so entries without a key keep their current text.
        hasConfirmed = false;

        if (!string.IsNullOrEmpty(textKey))
        {
            label.text = Localization.Get(textKey);
        }
	}

    public void Deselect()
    {

    }

    #region IVisualMessageTarget

    public void OnHighlight()
    {
        LookOn();
    }

    public void OnRemoveHighlight()
    {
        LookOff();
    }

    public void OnSelect()
    {
        Select();
    }

    #endregion

    #region IDPADTarget

    /// <summary>
    /// Fills a ClueTOC entry: the clue ID later passed to FlipToClue, and the localized clue name.
    /// </summary>
    public void SetClue(ClueData clue)
    {
        clueID = clue.ID;
        label.text = Localization.Get(clue.NameKey);
    }

    /// <summary>
    /// Links this entry back to source on the opposite side. For example, if it was reached by
    /// moving Up from source, pressing Down returns there. This requires a DPADTarget on the same
    /// object.
    /// </summary>
    public void SetReturnDirection(CardGame.Direction direction, GameObject source)
    {
        DPADTarget dt = GetComponent<DPADTarget>();

        switch (direction)
        {
            case CardGame.Direction.Up:
                dt.downObject = source;
                break;
            case CardGame.Direction.Down:
                dt.upObject = source;
                break;
            case CardGame.Direction.Left:
                dt.rightObject = source;
                break;
            case CardGame.Direction.Right:
                dt.leftObject = source;
                break;
        }
    }

    #endregion
}
