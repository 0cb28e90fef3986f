using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Journal book whose pages are split into one group per PageCategory; the base Book pages list is
/// pointed at whichever group or clue slice is being read.
/// </summary>
public class JournalBook : Book
{
	public GameObject tocPrefab;

	// Journal Content.
	public List<GameObject> introPrefabs;
	public List<GameObject> optionsPrefabs;
	public List<GameObject> controls1Prefabs;
	public List<GameObject> controls2Prefabs;
	public List<GameObject> instructionsPrefabs;

	public List<GameObject> clueTOCPrefabs;

	public List<GameObject> heightAdjustPrefabs;

	// All pages.
	private List<List<GameObject>> pagesGroups = new List<List<GameObject>>();
	/// <summary>
	/// containedClues and clueStartPages are parallel: entry n of clueStartPages is the index in
	/// the Journal group where clue n's pages begin.
	/// </summary>
	private List<ClueData> containedClues;
	private List<int> clueStartPages;

	/// <summary>
	/// Values index pagesGroups directly, so the order here must match the group list; Count is
	/// only the number of groups.
	/// </summary>
	public enum PageCategory {
		Start, 
		Intro,
		Journal,
		Options,
		WalkControls,
		SitControls,
		Instructions,
		ClueTOC,
		Height,
		Count
	}
	private PageCategory currentCategory;

	// Static
	public static ClueData goToClue = null;

	/// <summary>
	/// Lets callers build the book on demand through the same path as the base class.
	/// </summary>
	public override void PopulateBookManually()
	{
		PopulateBook();
	}

	/// <summary>
	/// Must run only once: the group list is appended to, so a second call adds a second set of
	/// groups after the first and indices keep pointing at the old ones.
	/// </summary>
	protected override void PopulateBook()
	{
		// Initialize the page groups.
		for ( int i = 0; i < (int)PageCategory.Count; ++i )
		{
			List<GameObject> newPageGroup = new List<GameObject>();
			pagesGroups.Add( newPageGroup );
		}

		// Add the TOC.
		AddPrefabPage( pagesGroups[(int)PageCategory.Start], tocPrefab );

		// Add discovered clues
		containedClues = new List<ClueData>();
		clueStartPages = new List<int>();

		// Journal pages are built from the clues already acquired when the book is populated.
		UpdateBookPages( pagesGroups[(int)PageCategory.Journal] );

		// Load
		BookInfo loadInfo = TextManager.GetBook( "LOAD" );
		// The LOAD text is the first Intro page, ahead of the intro prefabs; a null book adds
		// nothing.
		AddTextPage( pagesGroups[(int)PageCategory.Intro], loadInfo, "LOAD" );

		// Load prefabs
		LoadPrefabList( pagesGroups[(int)PageCategory.Intro], introPrefabs );
		LoadPrefabList( pagesGroups[(int)PageCategory.Options], optionsPrefabs );
		LoadPrefabList( pagesGroups[(int)PageCategory.SitControls], controls2Prefabs );
		LoadPrefabList( pagesGroups[(int)PageCategory.WalkControls], controls1Prefabs );
		LoadPrefabList( pagesGroups[(int)PageCategory.Instructions], instructionsPrefabs );

		LoadPrefabList( pagesGroups[(int)PageCategory.Height], heightAdjustPrefabs );

		// Update TOC
		AddPrefabPage( pagesGroups[(int)PageCategory.ClueTOC], clueTOCPrefabs[0] );
		pagesGroups[(int)PageCategory.ClueTOC][0].GetComponent<ClueTOC>().SetupIndex();

		// Set the current category
		pages = pagesGroups[(int)PageCategory.Start];
		currentCategory = PageCategory.Start;
	}

	/// <summary>
	/// A pending goToClue opens straight onto that clue's pages; otherwise the book opens on the
	/// contents page.
	/// </summary>
	public override void OpenBook()
	{
		if ( goToClue != null )
		{
			// Set book to clue's page.
			if ( containedClues.Contains( goToClue ) )
			{
				curPage = 0;
				currentCategory = PageCategory.Journal;

				// Set pages to clues.
				SetCluePages( goToClue );
				UpdateClueIllustration( goToClue );

				// Change TOC highlight to clue highlight
				if ( !OculusModeController.UseHandControllers() )
				{
					SetClueHighlight( goToClue );

					// Also make sure journal TOC highlight is on
					SetJournalHighlight();
				}
			}
		}
		else
		{
			curPage = 0;
			currentCategory = PageCategory.Start;
			pages = pagesGroups[(int)currentCategory];
			UpdateIllustration( currentCategory );
		}

		base.OpenBook();

		// Make sure goToClue is reset.
		if ( goToClue != null )
		{
			goToClue = null;
		}
	}

	void LoadPrefabList( List<GameObject> pageGroup, List<GameObject> prefabs )
	{
		// Add each prefab as a page.
		foreach ( GameObject prefab in prefabs )
		{
			AddPrefabPage( pageGroup, prefab );
		}
	}

	/// <summary>
	/// Adds one page object per text page of bookInfo. For three pages and cID "A" the names are
	/// Clue_A_Page_1 to Clue_A_Page_3.
	/// </summary>
	protected void AddTextPage( List<GameObject> pageGroup, BookInfo bookInfo, string cID )
	{
		if ( bookInfo == null )
		{
			return;
		}

		// Else
		int bookPageCount = bookInfo.pages.Count;
		for ( int i = 0; i < bookPageCount; ++i )
		{
			// Set page name as Clue_[ClueID]_Page_[PageNumber]
			Transform newPage = Instantiate( page );
			newPage.name = "Clue_" + cID + "_Page_" + ( i + 1 ).ToString();
			newPage.gameObject.SetActive( false );
			newPage.transform.SetParent( this.transform );

			// Add to page list
			pageGroup.Add( newPage.transform.gameObject );

			// Load in page text.
			Transform backPage = newPage.GetChild( 0 );
			// Expects the page template to hold its Text three children deep under its first
			// child; a different hierarchy throws here.
			UnityEngine.UI.Text newText = backPage.GetChild( 0 ).GetChild( 0 ).GetChild( 0 ).GetComponent<UnityEngine.UI.Text>();

			newText.text = bookInfo.pages[i];
		}
	}

	/// <summary>
	/// Rebuilds Options and both Controls groups after a controller change, keeping each page's
	/// name so a page instance showing the old object can be pointed at the replacement.
	/// </summary>
	public override void ReCheckVivePages()
	{
		// Go through all page groups that have custom pages and update them.
		for ( int i = 0; i < pagesGroups.Count; ++i )
		{
			if ( i == (int)PageCategory.Options || i == (int)PageCategory.SitControls || i == (int)PageCategory.WalkControls )
			{
				for ( int j = 0; j < pagesGroups[i].Count; ++j )
				{
					GameObject prefab = CheckVivePageSwap( pagesGroups[i][j] );

					var newPage = Instantiate( prefab );
					newPage.name = pagesGroups[i][j].name;
					newPage.transform.SetParent( UIRoot, true );

					int pageInstanceIndex = -1;
					for ( int k = 0; k < pageInstances.Length; ++k )
					{
						// Matches by name, so page names inside these groups must be unique or the
						// last match wins.
						if ( pageInstances[k].GetPage() != null && pageInstances[k].GetPage().gameObject.name == newPage.name )
						{
							pageInstanceIndex = k;
						}

					}

					// The old object is destroyed before a page instance is rebound, so any holder
					// not found by name keeps a destroyed reference.
					Destroy( pagesGroups[i][j] );

					pagesGroups[i][j] = newPage.transform.gameObject;

					if ( pageInstanceIndex > -1 )
					{
						pageInstances[pageInstanceIndex].SetPage( pagesGroups[i][j].GetComponent<PageInput>() );
					}
				}
			}
		}

	}

	protected void AddPrefabPage( List<GameObject> pageGroup, GameObject pagePrefab )
	{
		// Instantiate it
		// Name it Page_[NAME OF PREFAB]
		GameObject swappedPrefab = CheckVivePageSwap( pagePrefab );
		var newPage = Instantiate( swappedPrefab );
		newPage.name = "Page_" + pagePrefab.name;
		newPage.transform.SetParent( UIRoot, true );

		// Add it as a page
		pageGroup.Add( newPage.transform.gameObject );

		// Hide the page
		newPage.SetActive( false );

	}

	/// <summary>
	/// Appends pages only for clues not yet contained, so calling it again adds new clues without
	/// duplicating old ones.
	/// </summary>
	void UpdateBookPages( List<GameObject> pageGroup )
	{
		// Add all acquired clues to the journal (if they don't already exist).
		List<ClueData> allClues = ClueManager.GetClues();

		foreach ( var clue in allClues )
		{
			if ( !containedClues.Contains( clue ) )
			{
				// The clue's start index is taken before its pages are added, so it points at its
				// first page.
				int curPageNum = pageGroup.Count;

				if ( clue.customPage )
				{
					GameObject customPage = Resources.Load( "BookPages/" + clue.PageID ) as GameObject;
					// A custom page missing from Resources is skipped entirely, so the clue is not
					// recorded as contained.
					if ( customPage == null ) continue;

					AddPrefabPage( pageGroup, customPage );
				}
				else
				{
					// Update information.
					BookInfo cluePage = TextManager.GetBook( clue.PageID );
					// Add pages                   
					AddTextPage( pageGroup, cluePage, clue.ID );
				}

				// Mark clue start page and add clue to contained clues.
				clueStartPages.Add( curPageNum );
				containedClues.Add( clue );
			}
		}
	}

	public void UpdateIllustration( PageCategory category )
	{
		var cams = BookCamera.BookCameras;
		foreach ( var cam in cams )
		{
			cam.GetComponent<BookCamera>().SetIllustrations( (int)category );
		}
	}

	/// <summary>
	/// The 0.4 second delay lets the illustration change while the turning page covers it.
	/// </summary>
	System.Collections.IEnumerator UpdateIllDelayed( PageCategory category )
	{
		yield return new WaitForSeconds( 0.4f );
		UpdateIllustration( category );
	}

	public void UpdateClueIllustration( ClueData clue )
	{
		var cams = BookCamera.BookCameras;
		foreach ( var cam in cams )
		{
			cam.GetComponent<BookCamera>().SetClueIllustration( clue );
		}
	}

	System.Collections.IEnumerator UpdateClueIllDelayed( ClueData clue )
	{
		yield return new WaitForSeconds( 0.4f );
		UpdateClueIllustration( clue );
	}

	/// <summary>
	/// Loads the new section as if the reader were two spreads before it, then plays one forward
	/// flip so its first spread lands face up.
	/// </summary>
	public void FlipToSection( PageCategory category )
	{
		// Don't flip if interrupt.
		if ( isFlipping ) return;

		// Set page list.
		pages = pagesGroups[(int)category];

		// With curPage at -2, the page two ahead is index 0, the first page of the new section.
		curPage = -2; //This represents the list of loaded pages and not the actual page number.
		currentCategory = category;
		StartCoroutine( UpdateIllDelayed( currentCategory ) );

		// We don't know which page will render, so will preemptively call page turned to prevent any oddities.
		InputHandler.Instance.PageTurned( null );

		// An empty section fails this check (-2 < -1 is true only when Count is at least 0), so
		// the flip always starts; curPage + 2 is only read when at least one page exists.
		if ( curPage < pages.Count - 1 )
		{
			if ( !bookSound.isPlaying )
			{
				curSound = ( curSound + 1 ) % turnPageSounds.Length;
				bookSound.PlayOneShot( turnPageSounds[curSound] );
			}

			pageInstances[1].TransferPage( pageInstances[2] );

			if ( curPage < pages.Count - 1 )
			{
				// Setup next front and back page.
				pageInstances[1].SetBackPage( null );
				if ( curPage < pages.Count - 2 )
				{
					// Add delay to set page.
					StartCoroutine( DelaySetPage( pageInstances[2], pages[curPage + 2].GetComponent<PageInput>() ) );
				}
				else
				{
					StartCoroutine( DelaySetPage( pageInstances[2], null ) );
				}
			}
			// Setup next front and back page
			else
			{
				StartCoroutine( DelaySetPage( pageInstances[2], null ) );
				pageInstances[1].SetBackPage( null );
			}

			pageInstances[1].FlipForward();
			bookAnimator.SetTrigger( "turnForward" );
			isFlipping = true;
		}
	}

	/// <summary>
	/// Walks the clue TOC entries through their down links until it finds this clue's toggle or
	/// returns to where it started; the down links must form a loop or this runs forever or hits
	/// null.
	/// </summary>
	public void SetClueHighlight( ClueData clue )
	{
		var clueTOC = pagesGroups[(int)PageCategory.ClueTOC][0].GetComponent<PageInput>();
		if ( clueTOC != null )
		{
			// Get the highlight from the TOC
			var firstTarget = ( clueTOC.currentHighlight != null ? clueTOC.currentHighlight.GetComponent<DPADTarget>() : clueTOC.startingHighlight.GetComponent<DPADTarget>() );
			var target = firstTarget;

			// Iterate through all values
			do
			{
				// Get PageOptionToggle
				var optionToggle = target.GetComponent<PageOptionToggle>();
				if ( optionToggle != null )
				{
					if ( optionToggle.clueID == clue.ID )
					{
						// We found it, STOP!
						clueTOC.currentHighlight = target.gameObject;
						return;
					}
				}

				// Else, get next
				target = target.downObject.GetComponent<DPADTarget>();
			} while ( target != firstTarget );
		}
	}

	/// <summary>
	/// Same loop walk over the contents page, looking for the entry that opens the clue TOC.
	/// </summary>
	public void SetJournalHighlight()
	{
		var contents = pagesGroups[(int)PageCategory.Start][0].GetComponent<PageInput>();
		if ( contents != null )
		{
			// Get the highlight from the TOC
			var firstTarget = ( contents.currentHighlight != null ? contents.currentHighlight.GetComponent<DPADTarget>() : contents.startingHighlight.GetComponent<DPADTarget>() );
			var target = firstTarget;

			// Iterate through all values
			do
			{
				// Get PageOptionToggle
				var optionToggle = target.GetComponent<PageOptionToggle>();
				if ( optionToggle != null )
				{
					if ( optionToggle.option == PageOptionToggle.Option.TableOfContents &&
						optionToggle.category == PageCategory.ClueTOC )
					{
						// We found it, STOP!
						contents.currentHighlight = target.gameObject;
						return;
					}
				}

				// Else, get next
				target = target.downObject.GetComponent<DPADTarget>();
			} while ( target != firstTarget );
		}
	}

	/// <summary>
	/// Plays a backward flip into the first page of contents, or of the clue TOC when clueTOC is
	/// true.
	/// </summary>
	public void FlipBackToContents( bool clueTOC = false )
	{
		// Don't flip if interrupt.
		if ( isFlipping ) return;

		// Set page list.
		if ( !clueTOC )
		{
			currentCategory = PageCategory.Start;
			StartCoroutine( UpdateIllDelayed( currentCategory ) );
			pages = pagesGroups[(int)PageCategory.Start];
		}
		else
		{
			currentCategory = PageCategory.ClueTOC;
			StartCoroutine( UpdateIllDelayed( currentCategory ) );
			pages = pagesGroups[(int)PageCategory.ClueTOC];
		}

		// We don't know which page will render, so will preemptively call page turned to prevent any oddities.
		InputHandler.Instance.PageTurned( null );

		// curPage 2 makes pages[curPage - 2] the first page of the target list in
		// FlipBackToContentsCo; the following check is then always true.
		curPage = 2; //This represents the list of loaded pages and not the actual page number.

		// Can only flip back if not on cover page.
		if ( curPage > 1 )
		{
			if ( !bookSound.isPlaying )
			{
				curSound = ( curSound + 1 ) % turnPageSounds.Length;
				bookSound.PlayOneShot( turnPageSounds[curSound] );
			}
			pageInstances[1].ResetPage( false );

			// Begin coroutine to wait for mesh to setup.
			StartCoroutine( FlipBackToContentsCo() );
		}
	}

	public void FlipBackToOptions()
	{
		// Don't flip if interrupt.
		if ( isFlipping ) return;

		// Set page list.
		currentCategory = PageCategory.Options;
		StartCoroutine( UpdateIllDelayed( currentCategory ) );
		pages = pagesGroups[(int)PageCategory.Options];

		// We don't know which page will render, so will preemptively call page turned to prevent any oddities.
		InputHandler.Instance.PageTurned( null );

		curPage = 2; //This represents the list of loaded pages and not the actual page number.

		// Can only flip back if not on cover page.
		if ( curPage > 1 )
		{
			if ( !bookSound.isPlaying )
			{
				curSound = ( curSound + 1 ) % turnPageSounds.Length;
				bookSound.PlayOneShot( turnPageSounds[curSound] );
			}
			pageInstances[1].ResetPage( false );

			// Begin coroutine to wait for mesh to setup.
			StartCoroutine( FlipBackToContentsCo() );
		}

	}

	/// <summary>
	/// Waits two frames so the reset page mesh is in place before pages are moved onto it.
	/// </summary>
	protected System.Collections.IEnumerator FlipBackToContentsCo()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		pageInstances[1].TransferBackPage( pageInstances[0] );
		pageInstances[1].SetPage( pages[curPage - 2].GetComponent<PageInput>() );

		// Do not need to wait for mesh to update, as it's been handled above, via SetPage.
		StartCoroutine( DelaySetPage( pageInstances[0], null ) );

		pageInstances[1].FlipBackward();
		bookAnimator.SetTrigger( "turnBackward" );
		isFlipping = true;
	}

	protected override void InputControls()
	{
		// Input is completely handled by page interaction
	}

	/// <summary>
	/// Looks up the clue by ID; unknown IDs do nothing.
	/// </summary>
	public void FlipToClue( string clueID )
	{
		ClueData goToClue = ClueManager.GetClue( clueID );
		if ( goToClue != null )
		{
			FlipToClue( goToClue );
		}
	}

	/// <summary>
	/// Requires the clue both to be in the journal and to be unlocked for the player.
	/// </summary>
	public void FlipToClue( ClueData goToClue )
	{
		// Check if book has the clue.
		if ( !containedClues.Contains( goToClue ) || !PlayerData.IsClueUnlocked( goToClue.ID ) )
		{
			return;
		}

		// Don't flip if interrupt.
		if ( isFlipping ) return;

		// Set category.
		currentCategory = PageCategory.Journal;

		// Set page list.
		SetCluePages( goToClue );

		curPage = -2; //This represents the list of loaded pages and not the actual page number.
		StartCoroutine( UpdateClueIllDelayed( goToClue ) );

		// We don't know which page will render, so will preemptively call page turned to prevent any oddities.
		InputHandler.Instance.PageTurned( null );

		if ( curPage < pages.Count - 1 )
		{
			if ( !bookSound.isPlaying )
			{
				curSound = ( curSound + 1 ) % turnPageSounds.Length;
				bookSound.PlayOneShot( turnPageSounds[curSound] );
			}

			pageInstances[1].TransferPage( pageInstances[2] );

			if ( curPage < pages.Count - 1 )
			{
				// Setup next front and back page.
				pageInstances[1].SetBackPage( null );
				if ( curPage < pages.Count - 2 )
				{
					// Add delay to set page.
					StartCoroutine( DelaySetPage( pageInstances[2], pages[curPage + 2].GetComponent<PageInput>() ) );
				}
				else
				{
					StartCoroutine( DelaySetPage( pageInstances[2], null ) );
				}
			}
			// Setup next front and back page
			else
			{
				StartCoroutine( DelaySetPage( pageInstances[2], null ) );
				pageInstances[1].SetBackPage( null );
			}

			pageInstances[1].FlipForward();
			bookAnimator.SetTrigger( "turnForward" );
			isFlipping = true;
		}
	}

	// Used to find clue start page, end page, and then set the book page groups to be what the selected clue is.
	void SetCluePages( ClueData goToClue )
	{
		int startClueIndex = containedClues.IndexOf( goToClue );
		int start = clueStartPages[startClueIndex];
		int end = 0;
		if ( startClueIndex + 1 == containedClues.Count )
		{
			end = pagesGroups[(int)PageCategory.Journal].Count;
		}
		else
		{
			end = clueStartPages[startClueIndex + 1];
		}

		pages = new List<GameObject>();
		for ( int i = start; i < end; ++i )
		{
			pages.Add( pagesGroups[(int)PageCategory.Journal][i] );
		}
	}

	public override void HandleSelect()
	{
		base.HandleSelect();
	}

	/// <summary>
	/// Back closes the book from contents and otherwise turns back a page, which from a section's
	/// first page returns to its index.
	/// </summary>
	public override void HandleBack()
	{
		if ( IsOpening || IsClosing )
			return;

		if ( currentCategory == PageCategory.Start )
		{
			// Just close the book.
			CloseBook();
		}
		else
		{
			FlipPageRight();
		}
	}

	/// <summary>
	/// Looking at the right page turns forward, looking at the left page turns back.
	/// </summary>
	public override void PageSelected( bool leftPage )
	{
		// Ignore when waiting on animation.
		if ( isAnimating )
			return;

		if ( !leftPage )
		{
			FlipPageLeft();
		}
		else if ( leftPage )
		{
			FlipPageRight();
		}
	}

	// Prevent right page click when on TOC.
	public override void FlipPageLeft()
	{
		// First check if on clue TOC
		if ( currentCategory == PageCategory.ClueTOC ) return;

		// Past the last page of any section except contents, turning forward closes the book.
		if ( curPage >= pages.Count - 1 && currentCategory != PageCategory.Start )
		{
			// Just close the book.
			CloseBook();
		}
		else
		{
			base.FlipPageLeft();
		}
	}

	// Make sure flip back to contents and options are available.
	public override void FlipPageRight()
	{
		// From the first page of a section, turning back leaves the section: clues go to the clue
		// TOC, Height to Options, the rest to contents.
		if ( currentCategory != PageCategory.Start && curPage == 0 )
		{
			if ( currentCategory == PageCategory.Journal )
			{
				FlipBackToContents( true );
			}
			else if ( currentCategory == PageCategory.Height )
			{
				FlipBackToOptions();
			}
			else
			{
				FlipBackToContents();
			}
		}
		else
		{
			base.FlipPageRight();
		}
	}

	/// <summary>
	/// Lets the D-pad turn pages only on an empty clue TOC, where there are no entries to move
	/// between, and not while the player is adjusting height.
	/// </summary>
	public override bool DPadAsPageTurn()
	{
		// Check if on the clue TOC with no clues and make sure the player isn't adjusting height
		if ( currentCategory == PageCategory.ClueTOC && !GameObject.FindGameObjectWithTag( Tags.Player ).GetComponent<PlayerController>().isAdjustingHeight
			&& containedClues.Count == 0 )
		{
			return true;
		}

		return false;
	}

	public List<GameObject> GetPageGroup( PageCategory cat )
	{
		return pagesGroups[(int)cat];
	}
}
