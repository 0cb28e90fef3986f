/*
 * Opens and closes the player's menu book and journal, and hands control back to any card game
 * they interrupted. Update polls input each frame: the options button opens or closes the journal,
 * and the fourth button closes it and stands the player up. Opening first calls CheckGame, which
 * stands out of a game in progress and remembers it; if such a game was found, the book opens
 * after a one-second delay. After a book reports closure through BookWasClosed, BookFinishedClose
 * waits three seconds, hides the book and lights, then either stands the player or resumes the
 * remembered game. isOpening and isClosing block further book input while those coroutines run.
 */
using UnityEngine;
using UnityEngine.VR;
using System.Collections;

public class PlayerBookController : MonoBehaviour {

	// The books
	public Book menuBook;
	public JournalBook journalBook;
	public GameObject menuLight;
    public GameObject clueLight;

    /// <summary>
    /// Game remembered by CheckGame and resumed after closing. It is cleared at the end of
    /// BookFinishedClose.
    /// </summary>
    private CardGame activeGameClosed;
    /// <summary>
    /// Set only by the fourth-button path in Update. It makes BookFinishedClose stand the player
    /// instead of resuming the game.
    /// </summary>
    private bool standAfterClose = false;
    private bool isOpening;
    private bool isClosing;
    private bool isDisabled;

    public void ShowJournal()
    {
        // Ignored while teleporting or during any open or close transition, so a second open
        // cannot overlap the first.
        if (GetComponent<PlayerController>().IsTeleporting)
        {
            return;
        }
        if (journalBook.IsClosing || journalBook.IsOpening || isClosing)
        {
            return;
        }
        if (!CheckGame())
        {
            journalBook.gameObject.SetActive(true);
            journalBook.OpenBook();

            clueLight.SetActive(true);
        }
        else
        {
            StartCoroutine(OpenBookDelayed(journalBook, clueLight));
        }
    }

    public void ShowJournalForClue()
    {
        // Waits one frame and stops any current game, then waits 2 s, and then 1 s more with
        // isOpening set. The journal opens about 3 s later whether or not a game was found.
        StartCoroutine(OpenJounalDelayed(journalBook, clueLight));
    }
	
	public void ShowMenuBook()
	{
        if (!CheckGame())
        {
            menuBook.gameObject.SetActive(true);
            menuBook.OpenBook();
            menuLight.SetActive(true);
        }
        else
        {
            StartCoroutine(OpenBookDelayed(menuBook, menuLight));
        }
	}

    public bool IsShowingBook()
    {
        // Stays true during the three-second wait in BookFinishedClose, because the book object is
        // hidden only at its end.
        if (journalBook.gameObject.activeInHierarchy || menuBook.gameObject.activeInHierarchy)
        {
            return true;
        }

        return false;
    }

    private IEnumerator OpenBookDelayed(Book book, GameObject light)
    {
        isOpening = true;
        yield return new WaitForSeconds(1);

        book.gameObject.SetActive(true);
       
        book.OpenBook();

        light.SetActive(true);

        isOpening = false;
    }

    private IEnumerator OpenJounalDelayed(Book book, GameObject light)
    {
        yield return new WaitForEndOfFrame();

        CheckGame();

        yield return new WaitForSeconds(2);

        isOpening = true;

        yield return new WaitForSeconds(1);

        book.gameObject.SetActive(true);

        book.OpenBook();

        light.SetActive(true);

        isOpening = false;
    }

	bool CheckGame()
    {
        GameObject[] games = GameObject.FindGameObjectsWithTag(Tags.CardGame);

        foreach (GameObject g in games)
        {
            // The first CardGame-tagged object whose CurrentGame is true gets stood up, with quick
            // animations turned on, controls hidden and D-pad input switched off. Every
            // CardGame-tagged object needs a CardGame component.
            if (g.GetComponent<CardGame>().CurrentGame)
            {
                CardAnimation.QuickAnimations = true;

                activeGameClosed = g.GetComponent<CardGame>();
                activeGameClosed.OnStand();

                // If the book is opened, hide the controls
                GetComponent<PlayerController>().HideControls();

				InputHandler.Instance.UsingDPAD = false;

                return true;
            }
        }

        return false;
    }

	public void CloseJournal()
	{
        if (journalBook.IsClosing || journalBook.IsOpening)
        {
            return;
        }
		journalBook.CloseBook();
	}

	public void CloseMenuBook()
	{
		menuBook.CloseBook();
	}

    public IEnumerator BookFinishedClose(Book book)
    {
        isClosing = true;

        yield return new WaitForSeconds(3);

        book.gameObject.SetActive(false);
        menuLight.SetActive(false);
        clueLight.SetActive(false);

        if (standAfterClose)
        {
            if (GetComponent<PlayerController>().IsSitting())
                GetComponent<PlayerController>().Stand();
        }
        else
        {
            // Go back to the Game
            if (activeGameClosed != null && GetComponent<PlayerController>().IsSitting() && !activeGameClosed.CurrentGame)
            {
				InputHandler.Instance.UsingDPAD = true;

                activeGameClosed.OnStartControl();

                if (!PlayerData.OnBoardingCompleted)
                    GetComponent<PlayerController>().ShowControls(true);
            }
        }

        activeGameClosed = null;
        isClosing = false;
        standAfterClose = false;
    }

    public void BookWasClosed(Book book)
    {
        if (book == menuBook)
            StartCoroutine(BookFinishedClose(menuBook));
        else if (book == journalBook)
            StartCoroutine(BookFinishedClose(journalBook));
    }

	// Use this for initialization
	void Start () 
	{
	}
	
    public void ForceSwapVivePages()
    {
        journalBook.ReCheckVivePages();
        menuBook.ReCheckVivePages();

        GameObject loading = GameObject.Find("MainSceneLoadingPrefab");

        if(loading != null)
        {
            Book load = loading.GetComponentInChildren<Book>(true);

            if(load != null)
            {
                load.ReCheckVivePages();
            }
        }
    }

    public bool IsOpeningOrClosing()
    {
        return isOpening || isClosing;
    }

    public bool IsOpening()
    {
        return isOpening;
    }

    public void SetDisabled(bool disabled)
    {
        isDisabled = disabled;
    }

	// Update is called once per frame
	void Update () 
	{

        // When disabled, or when VR is out of range, all book input is skipped for the frame.
        if (isDisabled)
            return;

        // If VR out of range, lets lock out provessing of player input
        if (OculusModeController.VROutOfRange)
        {
            return;
        }

        if (MasterInputController.GetFourthButton() && !isClosing && !isOpening)
        {
            PlayerController player = GetComponent<PlayerController>();
            if (journalBook.gameObject.activeInHierarchy && player.IsSitting())
            {
                standAfterClose = true;
                CloseJournal();
            }
        }

		// With the menu book open, the options button does nothing. With no book open, it opens
		// the journal unless the PlayerController reports that movement is halted.
		if (MasterInputController.GetOptions() && !isClosing && !isOpening)
		{
			if (journalBook.gameObject.activeInHierarchy) 
			{
				CloseJournal ();
			}
			else if (menuBook.gameObject.activeInHierarchy) 
			{
			}
			else 
			{
                bool haltMove = false;
                GetComponent<PlayerController>().GetHaltUpdateMovement(ref haltMove);

                if(!haltMove)
				    ShowJournal ();
			}
		}
	}
}
