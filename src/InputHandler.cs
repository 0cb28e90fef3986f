/*
 * Routes player pointing and button input to scene objects. Update hides everything while input is
 * disabled, the headset is out of range or the player is adjusting height. Otherwise it drives
 * D-pad navigation inside an open book, and outside hand-controller mode it raycasts from the
 * viewpoint to send LookOn, LookOff and Select through ExecuteEvents. In hand-controller mode
 * Update stops early, and LateUpdate calls HandleViveHandControls. That method raycasts from the
 * current hand and stores laser endpoints, which LateUpdate then draws. SetHandPreference must
 * have chosen currentHand and currentLaser before the hand path runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;

/// <summary>
/// Central input detection component
///- Some helper scripts handle their own inputs:
//  - PlayerAccess handles movement, teleport
/// </summary>
[RequireComponent(typeof(XboxContManager))]
public class InputHandler : MonoBehaviour {
    /// <summary>
    /// Set on Awake and OnEnable and cleared when that handler is destroyed, so it tracks the most
    /// recently enabled handler.
    /// </summary>
    public static InputHandler Instance;

    // 3d objects
    public GameObject viewpoint;
    /// <summary>
    /// Reticle object. Start places it at CrosshairDistance in local space, and the gaze paths in
    /// Update move it 3 units along the viewpoint's forward.
    /// </summary>
    public GameObject cursor;
    /// <summary>
    /// Local z offset given to the cursor once in Start, before its screen position is computed.
    /// </summary>
    public float CrosshairDistance = 0.5f;
    public GameObject leftHand;
    public GameObject rightHand;
    public GameObject daydreamHand;
    /// <summary>
    /// Instantiated in Start when hand controllers are in use, and again by HandleViveHandControls
    /// if the instance is missing when IsSteamActive.
    /// </summary>
    public GameObject laserEndPointEffectPrefab;
    /// <summary>
    /// Assigned to the hand model's Animator in ParentHandObjects, but only when IsDaydreamActive
    /// reports true.
    /// </summary>
    public RuntimeAnimatorController daydreamHandAnimator;

    // Textures
    public List<Texture> cursorTextures;

    // Camera to use for tracing screen point to laser
    private Vector3 lastCursorPoint;
    /// <summary>
    /// Converts the cursor's world position to screen coordinates in Start and in TrackCursorPoint.
    /// </summary>
    public Camera traceCamera;
    /// <summary>
    /// Screen pixels added per call per unit of secondary-axis input; for example, an axis x of 0.5
    /// moves the point 12.5 pixels.
    /// </summary>
    float ScaleSpeedX = 25f;
    float ScaleSpeedY = 25f;
    private float dpadOffTimer = 0f;

    // Set by external classes
    static bool cursorActive;
    /// <summary>
    /// Toggled by DisableInput and EnableInput. While true, Update hides the cursor and laser, and
    /// LateUpdate skips the hand controls.
    /// </summary>
    bool inputDisabled = false;

    /// <summary>
    /// Read without a null check by Update, SetLaser and ShiftAsPageTurn, so it must be assigned
    /// before the first frame runs.
    /// </summary>
    public PlayerController playerController;

    /// <summary>
    /// Exact hit point of the latest hand raycast that struck something, before any length cap. It
    /// keeps its old value when the ray misses.
    /// </summary>
    private Vector3 lastLaserPoint = Vector3.zero;

    /// <summary>
    /// Endpoints computed by SetLaser during HandleViveHandControls and written into the
    /// LineRenderer later in the same LateUpdate.
    /// </summary>
    private Vector3 laserStart = Vector3.zero;
    private Vector3 laserEnd = Vector3.zero;

    // Track the last object selected
    GameObject selectedGameObject;
    /// <summary>
    /// Separate gaze target for the seated path, restricted to objects tagged GameMenu, so seated
    /// gaze never disturbs selectedGameObject.
    /// </summary>
    GameObject mouseGameObject;
    /// <summary>
    /// Set only through Select. Pressing the secondary button while standing sends it Deselect and
    /// clears it.
    /// </summary>
    GameObject lastSelectedObject;
    GameObject laserEndEffect;
    Vector3 cursorScreenPoint; //  Used for mouse control.

    // Cache the hand LineRenderers
    private LineRenderer rightHandLaser;
    private LineRenderer leftHandLaser;
    private LineRenderer daydreamLaser;

    // Vive hand controls
    bool allowCursorMovement = true;
    /// <summary>
    /// While true, HandleViveHandControls enables the laser but returns before raycasting, so the
    /// selection and the laser endpoints stay where they were.
    /// </summary>
    bool isDragging = false;
    /// <summary>
    /// Distance from the hand to the laser end, overwritten by SetLaser after capping. ActivateDrag
    /// snapshots it into dragLaserDistance when a drag starts.
    /// </summary>
    float lastLaserDistance = 0f;
    float dragLaserDistance = 0f;


    // Cursor
    public enum CursorType {
        Default,
        Interaction,
        TurnPageLeft,
        TurnPageRight,
        Unavailable,
        Clue,
        NewCard,
        MoveCard,
        Teleport,
        Read
    }

    CursorType currentCursorType;

    // The hand being used
    GameObject currentHand;
    LineRenderer currentLaser;

    // cursor accessors
    public static bool CursorActive {
        get { return cursorActive; }
        set { cursorActive = value; }
    }

    /// <summary>
    /// Reset to false in Awake. While the player is standing and this is true, Update returns
    /// before the gaze raycast, leaving the cursor and selection as they were.
    /// </summary>
    public bool UsingDPAD { get; set; }

    public Vector3 LastLaserPoint {
        get {
            return lastLaserPoint;
        }
    }

    public GameObject CurrentHand {
        get {
            return currentHand;
        }
    }

    void Awake() {
        // Registers this handler first, so other components can reach it through Instance from
        // their Start.
        Instance = this;
        UsingDPAD = false;

        if (rightHand != null) {
            rightHandLaser = rightHand.GetComponent<LineRenderer>();
        }

        if (leftHand != null) {
            leftHandLaser = leftHand.GetComponent<LineRenderer>();
        }

        if (daydreamHand != null) {
            daydreamLaser = daydreamHand.GetComponent<LineRenderer>();
        }
    }

    void OnEnable() {
        Instance = this;
    }

    // Use this for initialization
    void Start() {
        // Place crosshair
        cursor.transform.localPosition = new Vector3(0, 0, CrosshairDistance);
        cursorScreenPoint = traceCamera.WorldToScreenPoint(cursor.transform.position);

        if (OculusModeController.UseHandControllers()) {
            // The effect instance has to exist before SetHandPreference, because ParentHandObjects
            // reparents laserEndEffect onto the chosen hand.
            laserEndEffect = Instantiate(laserEndPointEffectPrefab);
            SetHandPreference(true);
        }
    }

    // Called by control panel
    public void SetHandPreference(bool isRightHand) {
        if (!OculusModeController.UseHandControllers()) {
            return;
        }

        if (OculusModeController.daydreamActive) {
            currentHand = daydreamHand;
            currentLaser = daydreamLaser;
            ParentHandObjects();

            return;
        }

        if (isRightHand) {
            currentHand = rightHand;
            currentLaser = rightHandLaser;
            if (rightHandLaser != null) {
                rightHandLaser.enabled = true;
            }
            if (leftHandLaser != null) {
                leftHandLaser.enabled = false;
            }
        }
        else {
            currentHand = leftHand;
            currentLaser = leftHandLaser;
            if (rightHandLaser != null) {
                rightHandLaser.enabled = false;
            }
            if (leftHandLaser != null) {
                leftHandLaser.enabled = true;
            }
        }

        ParentHandObjects();
    }

    /// <summary>
    /// Moves the player's hand-controller model under currentHand with zero offset and a 180-degree
    /// Y turn. The left hand gets an x scale of -1, for example (-1, 1, 1), which mirrors the
    /// model. Requires currentHand to be set and a PlayerController above this object.
    /// </summary>
    private void ParentHandObjects() {
        PlayerController playerController = GetComponentInParent<PlayerController>();
        GameObject viveCont = playerController.viveHandController.gameObject;

        if (OculusModeController.IsDaydreamActive()) {
            playerController.viveHandController.gameObject.GetComponent<Animator>().runtimeAnimatorController = daydreamHandAnimator;
        }

        viveCont.transform.parent = currentHand.transform;
        viveCont.transform.localPosition = Vector3.zero;
        viveCont.transform.localRotation = Quaternion.Euler(0, 180, 0);

        if (currentHand == leftHand) {
            viveCont.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else {
            viveCont.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        if (OculusModeController.UseHandControllers()) {
            laserEndEffect.transform.SetParent(currentHand.transform);
        }
    }

    /// <summary>
    /// Clears the reference only if it still points here, so destroying an older handler does not
    /// erase a newer one's registration.
    /// </summary>
    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    // Track Cursor or Mouse position
    void Update() {
        // LateUpdate checks the same three conditions, so the laser and end effect hidden here are
        // not redrawn on the same frame.
        if (inputDisabled || OculusModeController.VROutOfRange || playerController.isAdjustingHeight) {

            cursor.SetActive(false);

            if (OculusModeController.UseHandControllers() && currentLaser != null) {
                currentLaser.enabled = false;

                if (laserEndEffect != null) {
                    laserEndEffect.SetActive(false);
                }
            }

            return;
        }
        else {
            if (!playerController.isAdjustingHeight || !laserEndEffect.activeSelf) {
                if (laserEndEffect != null) {
                    laserEndEffect.SetActive(true);
                }
            }
        }

        // Runs before the book and mode checks below, so the thumb-button toggle works even while
        // a book is open.
        ToggleAccessibility();


        // If standing, hide the cursor when we've deselected an object
        if (playerController.IsStanding() && MasterInputController.GetSecondaryButton()) {
            if (lastSelectedObject != null) {
                ExecuteEvents.Execute<IVisualMessageTarget>(lastSelectedObject, null,
                   (x, y) => {
                       x.Deselect();
                   });
                lastSelectedObject = null;
            }
        }

        // With a book open, stick and D-pad drive book navigation and the gaze cursor is hidden.
        // Outside hand mode this frame ends here, so no gaze raycast happens.
        if (currentBook != null) {
            HandleDPADInput();
            cursor.SetActive(false);

            if (!OculusModeController.UseHandControllers()) {
                return;
            }
        }

        // If using Vive hand inputs, use a completely different mode
        if (OculusModeController.UseHandControllers()) {
            return;
        }

        // While standing, there's no eyetracked cursor - the reticle fixates to the
        // player viewpoint
        if (playerController.IsStanding()) {
            if (UsingDPAD) {
                return; 
            }
            // Whether or not the ray hits, the cursor is placed 3 units ahead facing back at the
            // viewer; a viewpoint at (0, 1.6, 0) looking along +z puts it at (0, 1.6, 3).
            RaycastHit hit;
            if (Physics.Raycast(viewpoint.transform.position, viewpoint.transform.forward, out hit, Mathf.Infinity, playerController.raycastLayerMask)) {
                GameObject newSelected = hit.collider.gameObject;
                cursor.transform.forward = -viewpoint.transform.forward;
                cursor.transform.position = viewpoint.transform.position + viewpoint.transform.forward.normalized * 3.0f;
                cursor.SetActive(true);

                // If the selected object has changed...
                if (newSelected != selectedGameObject) {
                    if (selectedGameObject != null) {
                        // Deselect the last one.
                        ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                           (x, y) => {
                               x.LookOff();
                           });
                    }
                    // Select the new one
                    selectedGameObject = newSelected;
                    ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                       (x, y) => {
                           x.LookOn();
                       });
                }
                // (Does nothing if you are hitting the same object as last frame)
                if (selectedGameObject != null && playerController.CanSelect()) {
                    if (MasterInputController.GetPrimaryButton()) {
                        ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                           (x, y) => {
                               x.Select();
                           });
                    }
                }
            }
            else {
                // The ray hit nothing, so the previous target gets LookOff and the selection is
                // cleared.
                if (selectedGameObject != null) {
                    ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                       (x, y) => {
                           x.LookOff();
                       });
                }
                selectedGameObject = null;

                cursor.transform.forward = -viewpoint.transform.forward;
                cursor.transform.position = viewpoint.transform.position + viewpoint.transform.forward.normalized * 3.0f;
                cursor.SetActive(true);
            }

            // while sitting, the reticle is always in front of the player unless they
            // look away a lot
        }
        else {

            // If we're not looking near the cursor...
            if (Vector3.Angle(viewpoint.transform.forward, playerController.transform.forward) > 25f) {
                cursor.transform.forward = -viewpoint.transform.forward;
                cursor.transform.position = viewpoint.transform.position + viewpoint.transform.forward.normalized * 3.0f;
                cursor.SetActive(true);
            }
            else {
                cursor.SetActive(false);
            }

            RaycastHit hit;

            if (Physics.Raycast(viewpoint.transform.position, viewpoint.transform.forward, out hit, Mathf.Infinity, playerController.raycastLayerMask)) {
                GameObject newSelected = hit.collider.gameObject;

                // Only objects tagged GameMenu become seated gaze targets. Any other hit releases
                // the current one with LookOff.
                if (newSelected.tag == Tags.GameMenu) {
                    // If the selected object has changed...
                    if (newSelected != mouseGameObject) {
                        if (mouseGameObject != null) {
                            // Deselect the last one.
                            ExecuteEvents.Execute<IVisualMessageTarget>(mouseGameObject, null,
                               (x, y) => {
                                   x.LookOff();
                               });
                        }
                        // Select the new one
                        mouseGameObject = newSelected;
                        ExecuteEvents.Execute<IVisualMessageTarget>(mouseGameObject, null,
                           (x, y) => {
                               x.LookOn();
                           });
                    }
                    // (Does nothing if you are hitting the same object as last frame)
                    if (mouseGameObject != null && playerController.CanSelect()) {
                        if (MasterInputController.GetPrimaryButton()) {
                            ExecuteEvents.Execute<IVisualMessageTarget>(mouseGameObject, null,
                               (x, y) => {
                                   x.Select();
                               });
                        }
                    }
                } else { // On a non-game object...

                    if (mouseGameObject != null) {
                        // Deselect the last one.
                        ExecuteEvents.Execute<IVisualMessageTarget>(mouseGameObject, null,
                           (x, y) => {
                               x.LookOff();
                           });
                        mouseGameObject = null;
                    }
                }

            }
            else {
                if (mouseGameObject != null) { // Lost what we're looking at
                    ExecuteEvents.Execute<IVisualMessageTarget>(mouseGameObject, null,
                       (x, y) => {
                           x.LookOff();
                       });
                }
                mouseGameObject = null;
            }
        }
    }

    // Keyboard controls have been removed
    public void CursorOn(bool forceReset = false) {
        // Returns at once, so calls to CursorOn and CursorOff have no effect on the cursor.
        return;
    }

    // keyboard controls have been removed.
    public void CursorOff() {
        return;
    }

    // Called by NodeState
    public void TryDeselect(GameObject go) {
        // Clears the record only when it matches, so a call about another object leaves the
        // current one in place. No Deselect event is sent.
        if (lastSelectedObject == go) {
            lastSelectedObject = null;
        }
    }

    public void ForceDeslect() {
        // Drops the recorded object without sending Deselect to it.
        lastSelectedObject = null;
    }

    // Called by NodeState
    public void Select(GameObject go) {
        // Only records the object, for the secondary-button Deselect while standing; no event is
        // sent here.
        lastSelectedObject = go;
    }

    // Get the position and movement of the cursor
    public void TrackCursorPoint() {
        // Adds scaled secondary-axis input to the screen point and clamps it to the screen. Input
        // (1, -0.4) at speed 25 moves +25 and -10 pixels, and an x already at Screen.width stays
        // there.
        float scaleX = 0f;
        float scaleY = 0f;

        if (allowCursorMovement) {
            Vector2 input = MasterInputController.GetSecondaryAxis();
            scaleX = input.x * ScaleSpeedX;
            scaleY = input.y * ScaleSpeedY;
        }
        else {
            // Crosshair follows the controller
            cursorScreenPoint = traceCamera.WorldToScreenPoint(cursor.transform.position);
        }

        if (scaleX != 0 || scaleY != 0) {
        }
        else {
            dpadOffTimer = 0f;
        }
        cursorScreenPoint.x = Mathf.Clamp(cursorScreenPoint.x + scaleX, 0, Screen.width);
        cursorScreenPoint.y = Mathf.Clamp(cursorScreenPoint.y + scaleY, 0, Screen.height);
    }

    // Check for toggling the hand accessibility options
    void ToggleAccessibility() {
        // Flips allowCursorMovement each time GetPrimaryThumbButton reports true.
        if (MasterInputController.GetPrimaryThumbButton()) {
            if (allowCursorMovement) {
                allowCursorMovement = false;
            }
            else {
                allowCursorMovement = true;
            }
        }
    }

    public void SetCursor(CursorType cType) {
        currentCursorType = cType;
    }

    private void UpdateCursor() {

    }

    public void DisableInput() {
        inputDisabled = true;
    }

    public void EnableInput() {
        inputDisabled = false;
    }

    // BOOKS
    Book currentBook; // Currently open book. 

    public bool HasBook() {
        return (currentBook != null);
    }

    public void SetBook(Book book, GameObject startingHighlight) {
        // In hand mode only the book is stored, so highlightedObject stays null and D-pad moves
        // turn pages instead.
        currentBook = book;

        if (!OculusModeController.UseHandControllers()) {
            highlightedObject = startingHighlight;
            if (startingHighlight != null) {
                ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => { x.OnHighlight(); });
            }
        }
    }

    /// <summary>
    /// Moves the highlight to the new page's starting object, removing the old highlight first so
    /// only one target shows it.
    /// </summary>
    public void PageTurned(GameObject startingHighlight) {
        if (!OculusModeController.UseHandControllers()) {
            if (highlightedObject != null) {
                ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => { x.OnRemoveHighlight(); });
            }

            highlightedObject = startingHighlight;
            if (startingHighlight != null) {
                ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => { x.OnHighlight(); });
            }
        }
    }

    public void RemoveBook(Book book) {
        // Ignores any book other than the open one, so closing a stale book cannot clear the
        // current book or its highlight.
        if (book == currentBook) {
            currentBook = null;

            if (!OculusModeController.UseHandControllers()) {
                if (highlightedObject != null) {
                    ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => { x.OnRemoveHighlight(); });
                }
                highlightedObject = null;
            }
        }
    }


    void HandleDPADInput() {
        // Input is ignored while the book is opening, closing or flipping, so a held direction
        // cannot queue extra moves during an animation.
        if (currentBook.IsOpening || currentBook.IsClosing || currentBook.IsFlipping()) {
            return;
        }

        bool dpadUp = false;
        bool dpadLeft = false;
        bool dpadRight = false;
        bool dpadDown = false;

        Vector2 primaryInput = MasterInputController.GetPrimaryAxis();

        // For handling purposes we consider the "deadzone" (where you are allowed to let go if input to keep moving)
        // to be the previous input
        if (primaryInput.y > MasterInputController.deadZone || MasterInputController.GetUpDPAD()) {
            dpadUp = true;
        }
        else if (primaryInput.y < -MasterInputController.deadZone || MasterInputController.GetDownDPAD()) {
            dpadDown = true;
        }

        if (primaryInput.x > MasterInputController.deadZone || MasterInputController.GetRightDPAD()) {
            dpadRight = true;
        }
        else if (primaryInput.x < -MasterInputController.deadZone || MasterInputController.GetLeftDPAD()) {
            dpadLeft = true;
        }

        // Select
        if (MasterInputController.GetPrimaryButton()) {
            if (!OculusModeController.UseHandControllers()) {
                if (highlightedObject != null) {
                    if (!currentBook.DPadAsPageTurn()) {
                        ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => { x.OnSelect(); });
                    }
                    else {
                        currentBook.HandleSelect();
                    }
                }
                else {
                    currentBook.HandleSelect();
                }
            }
        }

        // Back button
        else if (MasterInputController.GetSecondaryButton()) {
            currentBook.HandleBack();
        }

        // On the DPAD, we do hold-down movement - this makes the khan book easier to flip through for example.
        if (dpadUp) {
            // Hold-repeat: the first frame fires a move and starts a 0.7 s timer, which counts
            // down while held and fires again at zero. Holding 1.5 s gives moves near 0, 0.7 and
            // 1.4 s; releasing zeroes the timer so the next press moves at once.
            if (moveUpTimer <= 0f) {
                ShiftHightlight(CardGame.Direction.Up);
                moveUpCount++;
                if (moveUpCount < 2) {
                    moveUpTimer = 0.7f;
                }
                else {
                    moveUpTimer = 0.7f;
                }
            }
            else {
                moveUpTimer -= Time.deltaTime;
            }
        }
        else {
            moveUpTimer = 0f;
            moveUpCount = 0;
        }
        if (dpadDown) {
            if (moveDownTimer <= 0f) {
                ShiftHightlight(CardGame.Direction.Down);
                moveDownCount++;
                if (moveDownCount < 2) {
                    moveDownTimer = 0.7f;
                }
                else {
                    moveDownTimer = 0.7f;
                }
            }
            else {
                moveDownTimer -= Time.deltaTime;
            }
        }
        else {
            moveDownTimer = 0f;
            moveDownCount = 0;
        }
        if (dpadLeft) {
            if (moveLeftTimer <= 0f) {
                ShiftHightlight(CardGame.Direction.Left);
                moveLeftCount++;
                if (moveLeftCount < 2) {
                    moveLeftTimer = 0.7f;
                }
                else {
                    moveLeftTimer = 0.7f;
                }
            }
            else {
                moveLeftTimer -= Time.deltaTime;
            }
        }
        else {
            moveLeftTimer = 0f;
            moveLeftCount = 0;
        }
        if (dpadRight) {
            if (moveRightTimer <= 0f) {
                ShiftHightlight(CardGame.Direction.Right);
                moveRightCount++;
                if (moveRightCount < 2) {
                    moveRightTimer = 0.7f;
                }
                else {
                    moveRightTimer = 0.7f;
                }
            }
            else {
                moveRightTimer -= Time.deltaTime;
            }
        }
        else {
            moveRightTimer = 0f;
            moveRightCount = 0;
        }
    }

    /// <summary>
    /// Left flips the page right and Right flips it left; Up and Down do nothing. Requires an open
    /// book.
    /// </summary>
    public void ShiftAsPageTurn(CardGame.Direction direction) {
        if (playerController.isAdjustingHeight) {
            return;
        }
        if (direction == CardGame.Direction.Left) {
            currentBook.FlipPageRight();
        }
        else if (direction == CardGame.Direction.Right) {
            currentBook.FlipPageLeft();
        }
    }

    /// <summary>
    /// Object carrying the D-pad highlight inside the open book. It is null in hand mode and when a
    /// page has no starting target.
    /// </summary>
    GameObject highlightedObject;

    // Called from Book.cs
    public void ShiftHightlight(CardGame.Direction direction) {
        if (highlightedObject == null) {
            ShiftAsPageTurn(direction);
            return;
        }

        if (direction == CardGame.Direction.Right && currentBook.DPadAsPageTurn()) {
            ShiftAsPageTurn(direction);
            return;
        }

        // Hand controllers highlight differently - await touch instead
        if (OculusModeController.UseHandControllers()) {
            return;
        }

        // Get available movement for this direction
        GameObject objectToMoveTo = null;
        DPADTarget dPad = highlightedObject.GetComponent<DPADTarget>();
        if (dPad == null) {
            return;
        }
        objectToMoveTo = dPad.GetObjectForDirection(direction);

        if (objectToMoveTo != null) {
            ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => { x.OnRemoveHighlight(); });
            highlightedObject = objectToMoveTo;
            ExecuteEvents.Execute<IDPADTarget>(highlightedObject, null, (x, y) => { x.OnHighlight(); });
        }
        else {
            // No available movement, just do page turn.
            ShiftAsPageTurn(direction);
        }
    }

    // DPAD movement timers
    float moveUpTimer = 0f;
    int moveUpCount = 0;
    float moveDownTimer = 0f;
    int moveDownCount = 0;
    float moveLeftTimer = 0f;
    int moveLeftCount = 0;
    float moveRightTimer = 0f;
    int moveRightCount = 0;

    public void ClearSelection() {
        // Releases only the standing or hand selection with LookOff; the seated mouseGameObject is
        // left as is.
        if (selectedGameObject != null) {
            ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
               (x, y) => {
                   x.LookOff();
               });
        }

        selectedGameObject = null;
    }

    public bool HasSelection() {
        return (selectedGameObject != null);
    }

    public void ActivateDrag(bool active = true) {
        // Repeated calls with the same state are ignored, so dragLaserDistance is captured only on
        // the transition into dragging.
        if (active == isDragging) {
            return;
        }

        isDragging = active;

        if (isDragging) {
            dragLaserDistance = lastLaserDistance;
        }
    }

    // While using the Vive hand controls, the cursor is replaced by using the HTC Vive Controller object
    // to act as a laser pointer at which the player can select objects
    public void HandleViveHandControls() {

        try {
            currentLaser.enabled = true;
        }
        catch (System.NullReferenceException) {
            SetHandPreference(true);
            currentLaser.enabled = true;
        }

        if (OculusModeController.IsSteamActive()) {
            try {
                laserEndEffect.SetActive(true);
            }
            catch (System.NullReferenceException) {
                laserEndEffect = Instantiate(laserEndPointEffectPrefab);
                laserEndEffect.SetActive(true);
            }
        }

        // Don't change the selected object if we're dragging something
        if (isDragging) {
            return;
        }

        RaycastHit hit;

        LayerMask layerMask = currentBook == null ? playerController.raycastLayerMask : playerController.bookRaycastLayerMask;

        if (Physics.Raycast(currentHand.transform.position, currentHand.transform.forward, out hit, Mathf.Infinity, layerMask)) {
            GameObject newSelected = hit.collider.gameObject;

            // If the selected object has changed...
            if (newSelected != selectedGameObject) {
                if (selectedGameObject != null) {
                    // Deselect the last one.
                    ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                       (x, y) => {
                           x.LookOff();
                       });
                }

                // Select the new one
                selectedGameObject = newSelected;
                ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                   (x, y) => {
                       x.LookOn();
                   });
            }
            else {
                // (Does nothing if you are hitting the same object as last frame)
                if (selectedGameObject != null && playerController.CanSelect()) {
                    if (MasterInputController.GetPrimaryButton()) {
                        ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                           (x, y) => {
                               x.Select();
                           });
                    }
                }
            }

            Vector3 start = currentHand.transform.position;
            Vector3 end = hit.point;
            lastLaserPoint = hit.point;
            lastLaserDistance = Vector3.Distance(start, end);

            // A hit 5 units away draws the laser 3 units along the hand's forward, while
            // lastLaserPoint keeps the true hit point.
            if (lastLaserDistance > 3f) {
                end = start + currentHand.transform.forward * 3f;
            }

            SetLaser(start, end);
        }
        else {
            if (selectedGameObject != null) {
                ExecuteEvents.Execute<IVisualMessageTarget>(selectedGameObject, null,
                   (x, y) => {
                       x.LookOff();
                   });
            }
            selectedGameObject = null;

            Vector3 start = currentHand.transform.position;
            Vector3 end = start + currentHand.transform.forward * 1f;
            SetLaser(start, end);
        }
    }

    public Ray GetTouchRay() {
        // Raytrace to get the selected object
        return new Ray(currentHand.transform.position, currentHand.transform.forward);
    }

    /// <summary>
    /// Applies the same 3-unit cap as the hand raycast before passing the end to SetLaser.
    /// </summary>
    public void UpdateLaserPosition(Vector3 end) {
        Vector3 start = currentHand.transform.position;
        lastLaserDistance = Vector3.Distance(start, end);

        if (lastLaserDistance > 3f) {
            end = start + currentHand.transform.forward * 3f;
        }

        SetLaser(start, end);
    }

    /// <summary>
    /// Recomputes the distance after the caller's cap and caps seated players at 1.5 units; an end
    /// 2.4 units away becomes 1.5 along the hand's forward. The cap follows the hand's forward,
    /// which matches the end only when it lies on the hand ray.
    /// </summary>
    private void SetLaser(Vector3 start, Vector3 end) {
        lastLaserDistance = Vector3.Distance(start, end);

        if (playerController.IsSitting() && lastLaserDistance > 1.5f) {
            end = start + currentHand.transform.forward * 1.5f;
        }

        laserStart = start;
        laserEnd = end;
    }

    /// <summary>
    /// Runs after Update, with the same guard, and draws the laser from the endpoints
    /// HandleViveHandControls just stored.
    /// </summary>
    private void LateUpdate() {
        if (OculusModeController.UseHandControllers()) {
            // Track movement of laser transform
            if (inputDisabled
                || OculusModeController.VROutOfRange
                || playerController.isAdjustingHeight) {
                return;
            }

            HandleViveHandControls();

            // Draw the laser line renderer - because we use the
            // built-in rigidbody on the controllers (without a shader)
            // the laser is always pointing backwards
            // So instead we use positions from the parent (HTC Vive hand)
            // transform
            if (currentLaser != null && currentLaser.enabled) {
                currentLaser.SetPositions(new Vector3[] { laserStart, laserEnd });

                Vector3 endPoint = laserEnd;

                if (OculusModeController.IsSteamActive() || OculusModeController.IsDaydreamActive()) {
                    if (selectedGameObject != null && selectedGameObject.tag == Tags.Card) {
                        // Pulls the end effect 0.03 units back toward the hand for Card targets; a
                        // 1-unit laser puts it 0.97 from the hand.
                        endPoint = Vector3.MoveTowards(endPoint, laserStart, 0.03f);
                    }

                    laserEndEffect.transform.position = endPoint;
                }
            }
        }
    }
}
