/*
 * Runs one interactive book in a Unity scene. It builds the page objects, brings the book in front
 * of the player when it opens, turns pages through three PageInstance slots drawn by off-screen
 * book cameras, and fades or eases the book back to where it started when it closes. Awake makes
 * sure four book cameras exist and collects the materials used for fading. Start builds the pages,
 * and Update then runs subclass input while the player is within interactDist and drives the
 * per-frame state machine while isAnimating is set. A non-AutoOpen book opens through OpenBook,
 * FadeIn and FinishAlphaTween. Page turns set isFlipping until PageFlipCompleted is called, and
 * closing goes through CloseBook, the BeginSetting coroutine and either the Setting state or
 * FadeOut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Subclasses hook in by overriding InputControls, HandleSelect, HandleBack, the flip methods and
/// PopulateBook. The public and [SerializeField] fields are serialized by Unity, so their starting
/// values come from the scene or prefab.
/// </summary>
public class Book : MonoBehaviour, IEventSystemHandler, IVisualMessageTarget
{
    /// <summary>
    /// BookAnimations handles the states as follows: Opening and Setting move the whole book,
    /// FlippingLeft and FlippingRight rotate pages[curPage], and Closing and Still do nothing.
    /// </summary>
    private enum BookAnimationStates {
        FlippingLeft,
        FlippingRight,
        Closing,
        Opening,
        Setting,
        Still
    }

    /// <summary>
    /// The path is loaded with Resources.Load, so the prefab must sit under a Resources folder at
    /// this relative path.
    /// </summary>
    private static string BookCameraPrefabPath = @"Prefabs/BookCamera";

    /// <summary>
    /// IsOpening and IsClosing block FlipPageLeft, FlipPageRight and HandleBack. IsOpening is
    /// cleared when the Opening state reaches posEnd. IsClosing is cleared by the fade-out branch
    /// of FinishAlphaTween, or by the end of Setting when AutoOpen is set.
    /// </summary>
    public bool IsOpening { get; set; }
    public bool IsClosing { get; set; }

    /// <summary>
    /// Runs before Start and needs bookAnimator to be assigned already. The loop only adds cameras
    /// until four exist, so a second book adds none.
    /// </summary>
    void Awake() {
        List<GameObject> existingCameras = BookCamera.BookCameras;
        int camCount = existingCameras.Count;

        // Camera n is placed at pos + shift * n, so with none existing the cameras land at x =
        // 1000, 2000, 3000 and 4000, each at y = z = 1000.
        Vector3 pos = new Vector3(1000.0f, 1000.0f, 1000.0f);
        Vector3 shift = new Vector3(1000.0f, 0.0f, 0.0f);

        for (; camCount < 4; camCount++) {
            GameObject prefab = Resources.Load(BookCameraPrefabPath) as GameObject;
            GameObject newCamera = Instantiate(prefab, pos + shift * camCount, Quaternion.identity) as GameObject;

            // The cameras survive scene loads, so books in later scenes reuse them instead of
            // making more.
            DontDestroyOnLoad (newCamera);
        }

        bookMaterials = new List<Material> ();

        // Passing true also collects renderers on inactive children. Each shared material is
        // stored once, even when several renderers use it.
        Renderer[] bookRenderers = bookAnimator.GetComponentsInChildren<Renderer> (true);

        foreach (Renderer r in bookRenderers) {
            Material renderMat = r.sharedMaterial;
            if (!bookMaterials.Contains (renderMat)) {
                bookMaterials.Add (renderMat);
            }
        }
    }

    public float maxPagePos, minPagePos;

    private Quaternion currentRotation;

    private GameObject player;
    private GameObject playerCamera;

    public bool PopulateOnStart = true;

    //Assignments:
    public Transform UIRoot;
    //  Animator
    public Animator bookAnimator;
    //  Animation
    private Animation bookAnimation;
    //  Particle System
    [SerializeField]
    public ParticleSystem ps;
    public ParticleSystem endPs;
    //  Prefab of page(s)
    public Transform page;
    public Transform leftPage;
    /// <summary>
    /// Flips after each text page in PopulateBook, so text pages alternate page, leftPage, page and
    /// so on; when leftPage is null every page uses page.
    /// </summary>
    private bool useLeft = false;
    [SerializeField]
    private BookAnimationStates currentAniState;

    /// <summary>
    /// Rebuilt by CloseBook from the pages whose local Y rotation is non-zero at the moment of
    /// closing.
    /// </summary>
    [SerializeField]
    private List<GameObject> openPages = new List<GameObject>();

    /// <summary>
    /// Set by any flip attempt, reset by OpenBook, and read through HasRecievedInput.
    /// </summary>
    private bool hasInput = false;

    public GameObject[] pagePrefabs;
    public VivePageSwap[] vivePageSwaps;

    /// <summary>
    /// Three slots. Index 1 is the page that turns and gets a front and a back camera. Index 2
    /// holds the next page, and index 0 holds the page on the other side.
    /// </summary>
    public PageInstance[] pageInstances;

    //Important Information
    public List<GameObject> pages = new List<GameObject>();
    public List<GameObject> panels = new List<GameObject>();
    /// <summary>
    /// Filled by Start with each page's original local position before the page is collapsed.
    /// </summary>
    private List<Vector3> pagePositions = new List<Vector3>();
    public List<BookPage> listOfPages = new List<BookPage>();

    //Animation Values & Other
    public Vector3 posStart;
    public Vector3 posEnd;
    public Vector3 rotStart;
    public Vector3 rotEnd;
    public Vector3 playerOffset;

    public float animSpeed;
    public float animTime;
    public float pageFlipSpeed;
    public float pageFlipTime;

    /// <summary>
    /// curSound indexes turnPageSounds and wraps with a modulo each time a turn or close sound
    /// plays.
    /// </summary>
    public int curPage = 0;
    public int curSound = 0;
    /// <summary>
    /// Both shifts are turned into world space through the player's transform. horizontalShift
    /// offsets where the book opens, and secondHorizontalShift is subtracted from the resting spot
    /// on close.
    /// </summary>
    protected Vector3 horizontalShift = new Vector3(-0.25f, 0.0f, 0.0f);
    protected Vector3 secondHorizontalShift = new Vector3 (-0.25f, 0.0f, 0.0f);
    /// <summary>
    /// Length in seconds of the Setting move. CloseBook and BeginSetting reset it to 1.5 or 3
    /// depending on the phase.
    /// </summary>
    private float settingTime = 3.0f;

    /// <summary>
    /// True from the start of a page turn until PageFlipCompleted. While it is true, CloseBook only
    /// sets queuedClose.
    /// </summary>
    protected bool isFlipping = false;

    public bool isOpen = false;
    public bool MoveToPlayer = false;
    public bool isAnimating = false;
    public bool dustPlayed = false;
    public bool closePlayed = false;
    public bool openPlayed = false;
    /// <summary>
    /// Set when an AutoOpen book asks to open and cleared by AutoOpenBookOpen; outside code reads
    /// it through NeedsOpen.
    /// </summary>
    private bool needsOpen = false;

    public bool AutoOpen = false;
    public bool PlayerBook = false;

    public float interactDist;

    public AudioSource bookSound;
    public AudioClip[] dustSounds;
    public AudioClip[] turnPageSounds;
    public AudioClip[] openCloseSounds;

    public float lerpDist_Min;
    public float lerpDist_Max;
    public float lerpSpeed;
    public float lookDir_Min;
    public float lookDir_Max;

    /// <summary>
    /// Seconds spent in the current Setting phase. It is compared with settingTime and reset to 0
    /// whenever a new Setting phase starts.
    /// </summary>
    private float animateTimer = 0;

    public string ID;

    private List<Material> bookMaterials;

    /// <summary>
    /// Needs objects tagged "Player" and "Center" in the scene; Update dereferences player every
    /// frame.
    /// </summary>
    void Start ()
    {
        //Initialize stuff
        player          = GameObject.FindGameObjectWithTag("Player");
        playerCamera    = GameObject.FindGameObjectWithTag("Center");

        bookAnimation   = GetComponent<Animation>();

        if (PopulateOnStart) {
            PopulateBook ();
        }

        //Pop the pages down
        for (int i = 0; i < pages.Count; i++) {
            pagePositions.Add (pages [i].transform.localPosition);
            // Each page's original local position is stored first, then the page is moved to one
            // shared local spot, so all pages start stacked.
            pages [i].transform.localPosition = new Vector3 (0.001f, 0.0f, 0.071f);
        }

        if (MoveToPlayer) {
            posStart = transform.position;
            rotStart = transform.rotation.eulerAngles;
        }

        // A player book finishes its setup and then hides itself; Start does not run again when it
        // is reactivated.
        if (PlayerBook) {
            gameObject.SetActive (false);
        }
    }

    private bool fadingIn = false;
    private bool queuedClose = false;

    /// <summary>
    /// InputControls only runs within interactDist of the player. BookAnimations only runs while
    /// isAnimating is true.
    /// </summary>
    void Update ()
    {
        float dist = Vector3.Distance(player.transform.position, transform.position);

        if (dist < interactDist)
        {
            InputControls();
        }

        if (isAnimating == true)
        {
            BookAnimations();
        }

    }

    /// <summary>
    /// Turns the book only when it is open, the player is closer than lerpDist_Max, and it is not
    /// in the Opening or Setting move.
    /// </summary>
    void RigLookDirection(float distance)
    {
        if (distance < lerpDist_Max) //Look towards the player
        {
            if (isOpen == true)
            {
                if (currentAniState != BookAnimationStates.Setting && currentAniState != BookAnimationStates.Opening)
                {
                    LookAtPlayer(distance);
                }
            }
        }
    }

    /// <summary>
    /// With rAngle at 0, cos is 1 and sin is 0, so tempX and tempZ are just the player's x and z.
    /// </summary>
    private void LookAtPlayer(float distance)
    {
        float rAngle = 0.0f * Mathf.Deg2Rad;

        float cos = Mathf.Cos(rAngle);
        float sin = Mathf.Sin(rAngle);

        Vector3 playerPos = Vector3.zero;
        try
        {
            playerPos = player.transform.position;
        }
        catch
        {
            playerPos = player.transform.position;
        }

        float tempX, tempZ;

        //Works for rotating the player
        tempX = cos * (playerPos.x - transform.position.x) - sin * (playerPos.z - transform.position.z) + transform.position.x;
        tempZ = cos * (playerPos.z - transform.position.z) - sin * (playerPos.x - transform.position.x) + transform.position.z;

        // This scales lookDir_Max by where the distance falls between the two lerp limits, so the
        // limits must differ. For example, with limits 1 and 3, a distance of 2 and lookDir_Max
        // 0.5, the modifier is 0.25 and the target point drops by 0.25.
        float modifier = lookDir_Max * ((distance - lerpDist_Min) / (lerpDist_Max - lerpDist_Min));

        Vector3 newPoint = new Vector3(tempX, transform.position.y - modifier, tempZ);
        Vector3 lookatDir = newPoint - transform.position;

        Quaternion newDir = Quaternion.LookRotation(lookatDir);
        // Slerping by deltaTime * lerpSpeed eases the book toward the player over several frames
        // instead of snapping.
        transform.rotation = Quaternion.Slerp(transform.rotation, newDir, Time.deltaTime * lerpSpeed);
    }

    /// <summary>
    /// Empty hook for subclasses. Update calls it every frame while the player is within
    /// interactDist.
    /// </summary>
    protected virtual void InputControls()
    {
    }

    public virtual void HandleSelect()
    {
        if (AutoOpen == false)
            FlipPageLeft();
    }

    /// <summary>
    /// On the first spread (curPage 0) a back input closes the book; otherwise it turns one spread
    /// backward. Input is ignored while opening or closing.
    /// </summary>
    public virtual void HandleBack()
    {
        if (AutoOpen == false)
        {
            if (!IsOpening && !IsClosing)
            {
                if (curPage == 0)
                {
                    CloseBook();
                }
                else
                {
                    FlipPageRight();
                }
            }
        }
    }

    void BookAnimations()
    {
        switch (currentAniState)
        {
            case BookAnimationStates.Opening:
                // Each frame lerps from the current position toward posEnd by deltaTime *
                // animSpeed, which slows down as it approaches. With animSpeed 5 at 60 fps, each
                // frame covers about 8% of the remaining gap.
                transform.position = Vector3.Lerp(transform.position, posEnd, Time.deltaTime * animSpeed);
                Quaternion endRotation = Quaternion.Euler(rotEnd);
                transform.rotation = Quaternion.Lerp(transform.rotation, endRotation , Time.deltaTime * animSpeed);

                // Because the lerp never quite arrives, the book is snapped onto posEnd and rotEnd
                // once it is within 0.003 units, and then the state ends.
                if (Vector3.Distance(transform.position, posEnd) < 0.003f)
                {
                    transform.position = posEnd;
                    transform.eulerAngles = rotEnd;
                    GetComponent<Collider> ().enabled = false;
                    ps.Stop();
                    currentAniState = BookAnimationStates.Still;
                    isAnimating = false;
                    IsOpening = false;
                }
            break;

            case BookAnimationStates.Setting:
                animateTimer += Time.deltaTime;
                // settingProgress is the 0..1 share of the Setting time, e.g. 1.5 s into a 3 s move
                // gives 0.5; above 1 the book is placed at rest and the rendered pages are released.
                float settingProgress = animateTimer / settingTime;
                if (settingProgress > 1.0f)
                {
                    transform.position = posStart;
                    // Player movement is unlocked here only for non-AutoOpen books that moved to
                    // the player; AutoOpen books unlock it in CloseBook.
                    if (AutoOpen == false && MoveToPlayer == true)
                        player.GetComponent<PlayerController>().LockMovement = false;
                    if (AutoOpen == true)
                        IsClosing = false;

                    endPs.Stop();
                    currentAniState = BookAnimationStates.Still;
                    isAnimating = false;

                    // Releases the pages held by all three slots, including the back page of the
                    // turning slot.
                    pageInstances[0].RemovePage();
                    pageInstances[1].RemovePage();
                    pageInstances[1].RemoveBackPage();
                    pageInstances[2].RemovePage();
                }
                else
                {
                    // Unlike Opening, position is a straight lerp between two fixed points driven
                    // by elapsed time. At progress 0.25, the book is a quarter of the way from
                    // posEnd to posStart.
                    transform.position = Vector3.Lerp(posEnd, posStart, settingProgress);

                    Quaternion startRotation = Quaternion.Euler(rotStart);

                    if (AutoOpen == true)
                    {
                        transform.localRotation = Quaternion.Lerp(transform.localRotation, startRotation, settingProgress);
                    }
                    else
                    {
                        transform.localRotation = Quaternion.Lerp(transform.localRotation, startRotation, settingProgress);
                    }
                }

                
            break;

            case BookAnimationStates.FlippingLeft:
                // Turns the page toward 180 degrees about Y at pageFlipSpeed degrees per second,
                // and MoveTowards stops it there exactly.
                pages[curPage].transform.localEulerAngles = new Vector3(0.0f, Mathf.MoveTowards(pages[curPage].transform.localEulerAngles.y, 180.0f, Time.deltaTime * pageFlipSpeed), 0.0f); 
            break;

            case BookAnimationStates.FlippingRight:
                pages[curPage].transform.localEulerAngles = new Vector3(0.0f, Mathf.MoveTowards(pages[curPage].transform.localEulerAngles.y, 0.0f, Time.deltaTime * pageFlipSpeed), 0.0f);

                // localEulerAngles returns values from 0 to 360, so this fires once the page has
                // turned back past the halfway point. The page prefab needs a child three levels
                // deep for this path.
                if (pages[curPage].transform.localEulerAngles.y <= 90.0f)
                {
                    pages[curPage].transform.GetChild(0).GetChild(0).GetChild(0).localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                }
            break;

            case BookAnimationStates.Closing:
            break;

            case BookAnimationStates.Still:
            break;
        }
    }

    /// <summary>
    /// Works out the open pose, fills the page slots and starts either the fade-in path or the
    /// AutoOpen path. When MoveToPlayer is false, posEnd and rotEnd keep their previous values.
    /// </summary>
    public virtual void OpenBook()
    {
        closePlayed = false;
        hasInput = false;
        IsOpening = true;

        if (MoveToPlayer == true)
        {
            PlayerController playerController = player.GetComponent<PlayerController>();
            playerController.LockMovement = true;

            Camera curCamera = OculusModeController.activeCamera;

            GameObject p = player;
            GameObject pc = curCamera.gameObject;

            Vector3 lookatDir;

            // When the player is seated, the book goes to the seat's bookTrans position and faces
            // the camera. Otherwise it goes to the camera position plus playerOffset, both turned
            // through the player's transform.
            if (AutoOpen == false && playerController.IsSitting())
            {
                lookatDir = pc.transform.position - playerController.GetCurrentSeat().bookTrans.position;
                posEnd = playerController.GetCurrentSeat().bookTrans.position + p.transform.TransformVector(horizontalShift);
            }
            else
            {
                lookatDir = -p.transform.TransformVector(playerOffset);
                posEnd = pc.transform.position + p.transform.TransformVector(playerOffset) + p.transform.TransformVector(horizontalShift);
            }

            Quaternion newDir = Quaternion.LookRotation(lookatDir);

            // Only the yaw comes from the look direction; the pitch is always overwritten with 87
            // degrees.
            rotEnd = newDir.eulerAngles;
            rotEnd.x = 87.0f;

            // The current pose is recorded so that closing can return the book here.
            posStart = transform.position;
            rotStart = transform.rotation.eulerAngles;
        }

        AssignCameras();
        // The first spread shows pages[0] in slot 2, with slot 0 empty and the turning slot
        // hidden. pages must not be empty.
        pageInstances[1].Deactivate();
        pageInstances[2].SetPage(pages[0].GetComponent<PageInput>());
        pageInstances[0].SetPage(null);

        GameObject newHighlight = null;                                                                         //the current highlight will be set here once the book is open, which allows the player to use the mouse to control as soon as it's opened

        if (pages[curPage].GetComponent<PageInput>() != null) {
            newHighlight = pages[curPage].GetComponent<PageInput>().currentHighlight;
        }

        isOpen = true;
        ps.Play();
        currentAniState = BookAnimationStates.Opening;
        isFlipping = false;
        GetComponent<Collider> ().enabled = false;

        if (AutoOpen == false)
        {
            // The book is snapped to the open pose at once. FinishAlphaTween starts the Opening
            // move after FadeIn finishes.
            transform.position = posEnd;
            transform.rotation = Quaternion.Euler(rotEnd);
            InputHandler.Instance.SetBook(this, newHighlight);
            FadeIn(1.0f);
            InputHandler.Instance.Select(gameObject);
        }
        else
        {
            transform.position = posEnd;
            transform.rotation = Quaternion.Euler(rotEnd);
            // An AutoOpen book only raises needsOpen here; the move itself starts when
            // AutoOpenBookOpen is called.
            needsOpen = true;
            isAnimating = true;
        }
    }

    public bool NeedsOpen() {
        return needsOpen;
    }

    /// <summary>
    /// Places an AutoOpen book from the active camera alone. Unlike OpenBook, it uses the camera's
    /// transform rather than the player's for the offsets.
    /// </summary>
    public void AutoOpenBookOpen()
    {
        Camera curCamera = OculusModeController.activeCamera;

        GameObject pc = curCamera.gameObject;

        currentAniState = BookAnimationStates.Opening;
        isAnimating = true;

        Vector3 lookatDir;

        if (OculusModeController.IsOculusActive())
        {
            posEnd = pc.transform.position + pc.transform.TransformVector(playerOffset);
            lookatDir = (pc.transform.TransformVector(horizontalShift) * -0.5f) - pc.transform.TransformVector(playerOffset);
        }
        else
        {
            // Outside the OculusModeController mode, the world-space offset loses its y part, so
            // the book opens level with the camera. For example, an offset of (0, -0.3, 0.5)
            // becomes (0, 0, 0.5).
            Vector3 offset = pc.transform.TransformVector(playerOffset);
            offset.y = 0.0f;
            posEnd = pc.transform.position + offset;
            lookatDir = (pc.transform.TransformVector(horizontalShift) * -0.5f) - offset;
        }

        Quaternion newDir = Quaternion.LookRotation(lookatDir);

        rotEnd = newDir.eulerAngles;
        rotEnd.x = 87.0f;

        bookAnimator.SetBool("open", true);

        //Play Sound
        needsOpen = false;
        // Plays the current sound without advancing curSound, unlike the flip and close paths.
        bookSound.PlayOneShot(turnPageSounds[curSound]);
        IsOpening = true;
    }

    public void CloseBook()
    {
        // A close during a page turn is remembered, and PageFlipCompleted calls CloseBook again
        // once the turn ends.
        if (isFlipping) {
            queuedClose = true;
            return;
        }

        openPlayed = false;
        IsClosing = true;
        queuedClose = false;

        //Play Sound
        if (!bookSound.isPlaying)
        {
            // Cycles to the next sound: with 3 clips and curSound 2, this plays clip 0. The sound
            // is skipped if one is already playing.
            curSound = (curSound + 1) % turnPageSounds.Length;
            bookSound.PlayOneShot(turnPageSounds[curSound]);
        }
        
        openPages.Clear();

        foreach (GameObject g in pages)
        {
            if (g.transform.localEulerAngles.y > 0.0f)
            {
                openPages.Add(g);
            }
        }

        if (AutoOpen == false)
        {
            bookAnimator.SetBool("back", true);
            rotStart = transform.localRotation.eulerAngles;
            // The resting spot is the current position moved back by secondHorizontalShift in the
            // player's space. A non-AutoOpen book starts a 1.5 second Setting move toward it at
            // once.
            posStart = transform.position - player.transform.TransformVector(secondHorizontalShift);
            animateTimer = 0;
            settingTime = 1.5f;
            isAnimating = true;
        }
        else
        {
            bookAnimator.SetBool("back", true);
        }
        bookAnimator.SetBool("open", false);
        isOpen = false;
        currentAniState = BookAnimationStates.Setting;
        // Stops pending DelaySetPage, FlipBackCo and earlier BeginSetting coroutines so that only
        // one close sequence runs.
        StopAllCoroutines();
        StartCoroutine(BeginSetting());
        player.GetComponent<PlayerBookController>().BookWasClosed(this);
        InputHandler.Instance.RemoveBook(this);
        if (AutoOpen == true)
        {
            if (MoveToPlayer == true)
                player.GetComponent<PlayerController>().LockMovement = false;
        }


    }

    /// <summary>
    /// For a non-AutoOpen book, waits 1.5 seconds, then sets a 3 second Setting length and fades
    /// out; FinishAlphaTween then returns the book to posStart. For AutoOpen, waits 1 second and
    /// then starts a 1.5 second Setting move from the current pose.
    /// </summary>
    IEnumerator BeginSetting() {
        if (AutoOpen == false)
        {
            yield return new WaitForSeconds(1.5f);
            animateTimer = 0;
            settingTime = 3;
            FadeOut(1.0f);
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            rotStart = transform.localRotation.eulerAngles;
            posStart = transform.position - player.transform.TransformVector(secondHorizontalShift);
            animateTimer = 0;
            settingTime = 1.5f;
            isAnimating = true;
        }

        currentAniState = BookAnimationStates.Setting;
        endPs.Play();
        // Resetting curPage here makes the next OpenBook start on the first spread.
        curPage = 0;
    }

    /// <summary>
    /// Ends a page turn, with back false for a forward turn. It rotates the slot contents, moves
    /// curPage by two and chooses the control the input handler should highlight.
    /// </summary>
    public void PageFlipCompleted(bool back) {
        GameObject newHighlight = null;

        if (back == false) {
            pageInstances[0].TransferBackPage(pageInstances[1]);
            pageInstances[1].ResetPage(true);
            pageInstances[1].Deactivate();

            // Going forward from curPage 0 gives 2. The highlight comes from pages[2] if it exists
            // and has PageInput, and otherwise from pages[1].
            curPage += 2;
            if (curPage < pages.Count && pages[curPage].GetComponent<PageInput>() != null) {
                newHighlight = pages[curPage].GetComponent<PageInput>().currentHighlight;
            }

            if (newHighlight == null && curPage > 0 && pages[curPage - 1].GetComponent<PageInput>() != null) {
                newHighlight = pages[curPage - 1].GetComponent<PageInput>().currentHighlight;
            }
        } else {
            pageInstances[2].TransferPage(pageInstances[1]);
            pageInstances[1].Deactivate();

            // FlipPageRight only starts when curPage > 1, so going from 4 gives 2 and going from 2
            // gives 0. curPage + 1 is then still a valid index.
            curPage -= 2;
            if (curPage >= 0 && pages[curPage].GetComponent<PageInput>() != null) {
                newHighlight = pages[curPage].GetComponent<PageInput>().currentHighlight;
            }

            if (newHighlight == null && pages[curPage + 1].GetComponent<PageInput>() != null) {
                newHighlight = pages[curPage + 1].GetComponent<PageInput>().currentHighlight;
            }
        }

        InputHandler.Instance.PageTurned(newHighlight);

        isFlipping = false;
        // Runs a close that was requested during the turn, now that isFlipping is false.
        if (queuedClose) {
            CloseBook();
        }
    }

    /// <summary>
    /// The slot stays deactivated for three end-of-frame waits before it gets its new page.
    /// </summary>
    protected IEnumerator DelaySetPage(PageInstance pageInstance, PageInput pi) {
        pageInstance.Deactivate();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        pageInstance.SetPage(pi);
    }

    public bool IsFlipping() {
        return isFlipping;
    }

    /// <summary>
    /// Starts a forward turn only while a later page exists: with 5 pages, curPage 0 to 3 can turn,
    /// and 4 cannot. The turn is ignored while opening, closing or already turning.
    /// </summary>
    public virtual void FlipPageLeft()
    {
        if (IsOpening || IsClosing)
            return;

        if (isFlipping) {
            return;
        }

        hasInput = true;

        if (curPage < pages.Count - 1)//the opening page should not count in the total pages
        {
            InputHandler.Instance.PageTurned(null);

            if (!bookSound.isPlaying)
            {
                curSound = (curSound + 1) % turnPageSounds.Length;
                bookSound.PlayOneShot(turnPageSounds[curSound]);
            }

            // The turning slot takes the page that was showing on the right, and its back gets
            // pages[curPage + 1].
            pageInstances[1].TransferPage(pageInstances[2]);

            if (curPage < pages.Count - 1) {
                pageInstances[1].SetBackPage(pages[curPage + 1].GetComponent<PageInput>());
                // The next right page exists only if curPage + 2 is in range. With 4 pages and
                // curPage 2, slot 2 is cleared instead.
                if (curPage < pages.Count - 2) {
                    StartCoroutine(DelaySetPage(pageInstances[2], pages[curPage + 2].GetComponent<PageInput>()));
                }
                else {
                    StartCoroutine(DelaySetPage(pageInstances[2], null));
                }
            } else {
                StartCoroutine(DelaySetPage(pageInstances[2], null));
                pageInstances[1].SetBackPage(null);
            }

            pageInstances[1].FlipForward();

            bookAnimator.SetTrigger("turnForward");
            isFlipping = true;
        }
    }

    /// <summary>
    /// Starts a backward turn once past the first spread. Slot changes are delayed through
    /// FlipBackCo, but isFlipping is set right away so other turns and closes wait.
    /// </summary>
    public virtual void FlipPageRight()
    {
        if (IsOpening || IsClosing)
            return;

        if (isFlipping) {
            return;
        }

        hasInput = true;

        if (curPage > 1)//The opening page should not count as a page to turn
        {

            if (!bookSound.isPlaying)
            {
                curSound = (curSound + 1) % turnPageSounds.Length;
                bookSound.PlayOneShot(turnPageSounds[curSound]);
            }

            InputHandler.Instance.PageTurned(null);

            pageInstances[1].ResetPage(false);
            isFlipping = true;
            StartCoroutine(FlipBackCo());

        }
    }

    /// <summary>
    /// After four frames, moves the back page between slots 1 and 0 and then refills both. From
    /// curPage 4, slot 1's front becomes pages[2] and slot 0 gets pages[1]; from curPage 2, slot 0
    /// is cleared.
    /// </summary>
    protected IEnumerator FlipBackCo() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        pageInstances[1].TransferBackPage(pageInstances[0]);

        if (curPage > 1) {
            pageInstances[1].SetPage(pages[curPage - 2].GetComponent<PageInput>());
            if (curPage > 2) {
                StartCoroutine(DelaySetPage(pageInstances[0], pages[curPage - 3].GetComponent<PageInput>()));
            }
            else {
                StartCoroutine(DelaySetPage(pageInstances[0], null));
            }
        } else {
            pageInstances[1].SetPage(null);
            StartCoroutine(DelaySetPage(pageInstances[0], null));
        }

        pageInstances[1].FlipBackward();
        bookAnimator.SetTrigger("turnBackward");
    }

    /// <summary>
    /// Public entry point for books with PopulateOnStart turned off.
    /// </summary>
    public virtual void PopulateBookManually() {
        PopulateBook ();
    }

    /// <summary>
    /// Builds pages from one or both sources. Text pages are used when no prefabs are set or when
    /// ID is "LOAD", and prefab pages are used when pagePrefabs is non-empty. With "LOAD" and
    /// prefabs, the text pages come first.
    /// </summary>
    protected virtual void PopulateBook() {
        bool usingPages = false;

        if (pagePrefabs != null && pagePrefabs.Length > 0) {
            usingPages = true;
        }

        //Populate Book for pages missing prefabs
        if (!usingPages || ID == "LOAD") {
            BookInfo book = TextManager.GetBook(ID);

            // When TextManager has no book for ID, the whole book object is destroyed and nothing
            // is built.
            if (book == null) {
                Destroy(gameObject);
                return;
            }

            int pageCount = book.pages.Count;

            int curPageCount = 0;
            //Assign text information
            for (int i = 0; i < pageCount; i++) {
                BookPage tempBP = new BookPage ();
                tempBP.frontText = book.pages [curPageCount];
                curPageCount++;
                listOfPages.Add (tempBP);
            }

            for (int i = 0; i < listOfPages.Count; i++)
            {
                Transform pageInst = null;
                if (useLeft == false || leftPage == null) {
                    pageInst = Instantiate (page);
                } else {
                    pageInst = Instantiate (leftPage);
                }

                useLeft = !useLeft;

                // Pages are named Page_1, Page_2 and so on. ReCheckVivePages finds pages again by
                // these names.
                pageInst.name = "Page_" + (i + 1).ToString();
                pageInst.gameObject.SetActive (false);

                //parent page to book
                pageInst.transform.SetParent(transform);
                pages.Add(pageInst.transform.gameObject);

                //Get Component to set Text
                Transform pageParent = pageInst.GetChild(0);
                // The page prefab must have a Text component four levels below the page root along
                // first children.
                Text pageInstText = pageParent.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>();
                pageInstText.text = listOfPages[i].frontText;
            }
        }

        if (usingPages) {
            for (int i = 0; i < pagePrefabs.Length; i++) {
                // Each prefab may be replaced by its swap before it is instantiated. Passing true
                // to SetParent keeps the instance's world position under UIRoot.
                GameObject newPrefab = CheckVivePageSwap (pagePrefabs [i]);
                GameObject pageInst = Instantiate (newPrefab);
                pageInst.name = "Page_" + (i + 1).ToString();

                pageInst.transform.SetParent(UIRoot, true);
                pages.Add(pageInst.transform.gameObject);

                pageInst.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Waits aniTime and then snaps to the end of an open, close or one-page turn. A left turn here
    /// advances curPage by one, not two.
    /// </summary>
    private IEnumerator AnimateBook(bool open, bool pageFlip, bool flipLeft, float aniTime)
    {
        isAnimating = true;

        yield return new WaitForSeconds(aniTime);

        if (pageFlip == false)
        {
            if (open == true)
            {
                transform.position      = posEnd;
                transform.eulerAngles   = rotEnd;
                GetComponent<Collider>().enabled = false;
            }
            else
            {
                transform.position      = posStart;
                transform.eulerAngles   = rotStart;
            }
        }
        else
        {
            if (flipLeft == true)
            {
                pages[curPage].transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                curPage++;
            }
            else
            {
                pages[curPage].transform.localEulerAngles = Vector3.zero;
            }
        }

        ps.Stop();
        endPs.Stop();
        currentAniState = BookAnimationStates.Still;
        isAnimating = false;
    }

    public void Select()
    {
        if (isOpen == false && AutoOpen == false) {
        }
    }

    public virtual void Deselect()
    {
        if (isOpen == true && AutoOpen == false) {
        }
    }
    
    /// <summary>
    /// Switches the shared cursor to its interaction type while the book is looked at.
    /// </summary>
    public void LookOn()
    {
        InputHandler.Instance.SetCursor(InputHandler.CursorType.Interaction);
    }

    public void LookOff()
    {
    }

    /// <summary>
    /// Mirrors the check in FlipPageLeft: with 5 pages, curPage 4 or more counts as last.
    /// </summary>
    public bool IsLastPage() {
        return (curPage >= pages.Count - 1);
    }

    /// <summary>
    /// The leftPage parameter hides the field of the same name. A left-page selection turns
    /// backward and a right-page selection turns forward, and both are ignored while the book
    /// animates.
    /// </summary>
    public virtual void PageSelected(bool leftPage)
    {
        if (isAnimating)
            return;

        if (!leftPage)
        {
            FlipPageLeft();
        }
        else if (leftPage)
        {
            FlipPageRight();
        }
    }

    public bool HasRecievedInput() {
        return hasInput;
    }

    /// <summary>
    /// Needs at least four objects tagged BookCamera. The turning slot gets two cameras for its
    /// front and back, and the side slots get one each.
    /// </summary>
    void AssignCameras() {
        GameObject[] newChildren = GameObject.FindGameObjectsWithTag(Tags.BookCamera);

        pageInstances[0].Setup(this, newChildren[0].GetComponent<BookCamera>(), null);
        pageInstances[1].Setup(this, newChildren[1].GetComponent<BookCamera>(), newChildren[2].GetComponent<BookCamera>());
        pageInstances[2].Setup(this, newChildren[3].GetComponent<BookCamera>(), null);
    }

    /// <summary>
    /// Applies the start alpha immediately, then lets iTween call AdjustAlpha on each update and
    /// FinishAlphaTween at the end. These callbacks are found by name string, so renaming either
    /// method breaks the fade.
    /// </summary>
    public void AlphaTween(float animationTime, float start, float end) {
        AdjustAlpha(start);

        iTween.ValueTo(gameObject, iTween.Hash(new object[]{
            "from", start,
            "to", end,
            "time", animationTime,
            "onupdatetarget", gameObject,
            "onupdate", "AdjustAlpha",
            "oncompletetarget", gameObject,
            "oncomplete", "FinishAlphaTween"
        }));
    }

    /// <summary>
    /// The side slots' meshes stay hidden during the fade, and FinishAlphaTween re-enables them
    /// once fadingIn is true.
    /// </summary>
    public void FadeIn(float time) {
        pageInstances[0].pageMesh.enabled = false;
        pageInstances[2].pageMesh.enabled = false;

        fadingIn = true;
        AlphaTween(time, 0.0f, 1.0f);
    }

    public void FadeOut(float time) {
        pageInstances[0].pageMesh.enabled = false;
        pageInstances[2].pageMesh.enabled = false;

        fadingIn = false;
        AlphaTween(time, 1.0f, 0.0f);
    }

    public void FinishAlphaTween() {
        // The end of a fade-in starts the Opening move. Unlike OpenBook, the seated target here
        // adds no horizontalShift, so the book eases from its snapped pose to this target.
        if (fadingIn) {
            pageInstances[0].pageMesh.enabled = true;
            pageInstances[2].pageMesh.enabled = true;

            bookAnimator.SetBool("open", true);

            GameObject p = player;
            Camera curCamera = OculusModeController.activeCamera;
            GameObject pc = curCamera.gameObject;

            currentAniState = BookAnimationStates.Opening;
            isAnimating = true;


            Vector3 lookatDir;
            PlayerController playerController = player.GetComponent<PlayerController>();

            if (AutoOpen == false && playerController.IsSitting()) {
                lookatDir = pc.transform.position - playerController.GetCurrentSeat().bookTrans.position;
                posEnd = playerController.GetCurrentSeat().bookTrans.position;
            }
            else {
                lookatDir = (p.transform.TransformVector(horizontalShift) * -0.5f) - p.transform.TransformVector(playerOffset);
                posEnd = pc.transform.position + p.transform.TransformVector(playerOffset);
            }


            Quaternion newDir = Quaternion.LookRotation(lookatDir);

            rotEnd = newDir.eulerAngles;
            rotEnd.x = 87.0f;
        }
        else {
            // The end of a fade-out returns the book to posStart. For non-AutoOpen books it also
            // resets the animator and makes the book clickable again, then it releases every
            // slot's pages.
            transform.position = posStart;

            if (AutoOpen == false) {
                transform.eulerAngles = rotStart;

                bookAnimator.SetTrigger("reset");
                GetComponent<Collider>().enabled = true;
            }

            endPs.Stop();
            currentAniState = BookAnimationStates.Still;
            isAnimating = false;

            pageInstances[0].RemovePage();
            pageInstances[1].RemovePage();
            pageInstances[1].RemoveBackPage();
            pageInstances[2].RemovePage();

            IsClosing = false;
        }
    }

    /// <summary>
    /// Subclasses return true to have the d-pad treated as page turns.
    /// </summary>
    public virtual bool DPadAsPageTurn()
    {
        return false;
    }

    //Set all of the materials to a certain alpha
    public void AdjustAlpha(float newAlpha) {
        // Materials without a _Color property are skipped. Because these are shared materials, the
        // alpha also changes on every other renderer that uses them.
        foreach (Material renderMat in bookMaterials) {
            if (renderMat.HasProperty("_Color")) {
                Color tempColor = renderMat.color;
                tempColor.a = newAlpha;
                renderMat.color = tempColor;
            }
        }

        // For non-AutoOpen books, the same fade value also goes to the DeferredBookRenderer on the
        // active camera, which must carry that component.
        if (AutoOpen == false) {
            OculusModeController.activeCamera.GetComponent<DeferredBookRenderer>().SetFadeValue(newAlpha);
        }
    }

    /// <summary>
    /// Because the faded materials are shared, their alpha is restored to 1 so other users are not
    /// left transparent.
    /// </summary>
    void OnDestroy() {
        AdjustAlpha (1.0f);
    }

    /// <summary>
    /// Rebuilds only prefab indices 3 and 4 through CheckVivePageSwap. If pages already exist, the
    /// matching page is replaced and any slot showing it is refreshed; otherwise the stored prefab
    /// entry is replaced.
    /// </summary>
    public virtual void ReCheckVivePages () {

        for (int i = 0; i < pagePrefabs.Length; i++) {
            
            if (i == 3 || i == 4)
            {
                GameObject newPrefab = CheckVivePageSwap(pagePrefabs[i]);
                GameObject pageInst = Instantiate(newPrefab);

                if (pages.Count > 0)
                {
                    pageInst.name = "Page_" + (i + 1).ToString();

                    pageInst.transform.SetParent(UIRoot, true);

                    // Falls back to index i + 2 (5 for i = 3) when no existing page carries the
                    // name Page_(i+1).
                    int targetPageIndex = i + 2;

                    for (int i2 = 0; i2 < pages.Count; i2++)
                    {
                        if (pages[i2].name == pageInst.name)
                        {
                            targetPageIndex = i2;
                        }
                    }

                    int pageInstanceIndex = -1;

                    for (int j = 0; j < pageInstances.Length; j++)
                    {
                        if (pageInstances[j].GetPage() != null && pageInstances[j].GetPage().gameObject.name == pageInst.name)
                        {
                            pageInstanceIndex = j;
                        }
                    }

                    Destroy(pages[targetPageIndex]);
                    pages[targetPageIndex] = pageInst.transform.gameObject;


                    if (pageInstanceIndex > -1)
                    {
                        pageInstances[pageInstanceIndex].SetPage(pages[targetPageIndex].GetComponent<PageInput>());
                    }
                }
                else
                {
                    // With no pages built yet, the new instance becomes the prefab entry, with
                    // "(Clone)" removed from its name.
                    pageInst.name = pageInst.name.Replace("(Clone)", string.Empty);
                    pagePrefabs[i] = pageInst;
                }
            }
        }
    }

    /// <summary>
    /// The first matching swap wins. A match is either the same object or a name that contains the
    /// swap's original name, so an original named "Map" also matches "Map(Clone)".
    /// </summary>
    protected GameObject CheckVivePageSwap(GameObject originalPrefab) {
        foreach (VivePageSwap swap in vivePageSwaps) {
            if (swap.originalPrefab == originalPrefab || originalPrefab.name.Contains(swap.originalPrefab.name) )
            {
                return swap.vivePrefab;
            }
        }
        return originalPrefab;
    }

    /// <summary>
    /// Renders one page immediately through a book camera: the given camera, or else the first one
    /// in BookCamera.BookCameras. The page is placed at a fixed offset from that camera with the
    /// camera's rotation and is only active during the Render call. With no camera available,
    /// nothing happens.
    /// </summary>
    public void QuickRender(GameObject page, BookCamera bookCamera = null) {
        if (bookCamera != null || BookCamera.BookCameras.Count > 0) {
            if (bookCamera == null) {
                bookCamera = BookCamera.BookCameras[0].GetComponent<BookCamera>();
            }

            page.transform.position = bookCamera.transform.position + new Vector3(-0.4f, 0f, 0.4f);
            page.transform.rotation = bookCamera.transform.rotation;
            page.SetActive(true);

            bookCamera.GetCamera().Render();
            page.SetActive(false);
        }
    }
}

/// <summary>
/// Holds the text of one page; PopulateBook fills frontText from the book's text.
/// </summary>
[Serializable]
public class BookPage
{
    [TextArea(0, 100)]
    public string frontText;
    [TextArea(0, 100)]
    public string rearText;
}
