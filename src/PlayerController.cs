using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// The player on the object tagged Player. It moves the player to teleport areas, sits them down
/// at an area's seat and stands them up again, walks a standing player with the stick or keys, and
/// shows the controls. The player is in exactly one of four phases: standing, sitting down,
/// sitting or standing up. The object is kept across scene loads, so the player of the Loading
/// scene goes on into the main scene.
/// </summary>
public class PlayerController : MonoBehaviour
{
    enum Phase
    {
        Standing,
        SittingDown,
        Sitting,
        StandingUp
    }

    // The hand that acts out the gaze gestures, the one that teaches them while onboarding, and
    // the model of a hand controller.
    public HandController handController;
    public HandController gestureHandController;
    public HandController viveHandController;

    // Diagram of the gamepad, shown as the controls while a gamepad is in use.
    public GameObject xBoxController;

    // What the pointer can hit, without and with a book open.
    public LayerMask raycastLayerMask;
    public LayerMask bookRaycastLayerMask;

    public LevelController levelController;

    // While set, the up and down d-pad raise and lower the view and InputHandler takes no input.
    public bool isAdjustingHeight = false;

    // Walking speed in units per second.
    public float walkSpeed = 1.5f;

    // How far the player drops on sitting, and how long sitting down and standing up take.
    public float sitDrop = 0.4f;
    public float sitDownTime = 1.0f;
    public float standUpTime = 1.0f;

    // Height change per d-pad press while adjusting height.
    public float heightStep = 0.025f;

    public bool LockMovement { get; set; }

    public bool IsTeleporting { get; private set; }

    Phase phase = Phase.Standing;
    Seat currentSeat;
    TeleportArea currentArea;
    bool haltUpdateMovement = false;
    float heightAdjustStartTime;
    CharacterController characterController;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        characterController = GetComponent<CharacterController>();
    }

    void Update()
    {
        Vector3 motion = Vector3.zero;

        if (isAdjustingHeight)
        {
            UpdateHeightAdjust();
        }
        else if (!haltUpdateMovement && !LockMovement && !IsTeleporting)
        {
            if (phase == Phase.Standing)
            {
                motion = WalkMotion();
            }
            else if (phase == Phase.Sitting && MasterInputController.GetFourthButton() && !IsShowingBook())
            {
                // With a book open, PlayerBookController takes this button to close it and stand.
                Stand();
            }
        }

        // Moving by nothing too keeps the controller's velocity, which footsteps and creaks
        // follow, at what the player does this frame.
        characterController.Move(motion);
    }

    // Phases

    public bool IsStanding()
    {
        return phase == Phase.Standing;
    }

    public bool IsSittingDown()
    {
        return phase == Phase.SittingDown;
    }

    public bool IsSitting()
    {
        return phase == Phase.Sitting;
    }

    public bool IsStandingUp()
    {
        return phase == Phase.StandingUp;
    }

    /// <summary>
    /// The seat the player sits at, or is sitting down at or standing up from; null while standing.
    /// </summary>
    public Seat GetCurrentSeat()
    {
        return currentSeat;
    }

    /// <summary>
    /// Stands a seated player up; the seat is told once they are up.
    /// </summary>
    public void Stand()
    {
        if (phase != Phase.Sitting || IsTeleporting)
        {
            return;
        }

        StartCoroutine(StandUpCo(true));
    }

    // Moving

    /// <summary>
    /// Moves the player to the area's teleportDest, standing up first when seated, and sits them
    /// down where the area has a seat. With fade the view blinks to black around the jump.
    /// Ignored while movement is locked or halted, while moving already, and for the place the
    /// player is at.
    /// </summary>
    public void TeleportTo(TeleportArea area, bool fade)
    {
        if (area == null || LockMovement || haltUpdateMovement || IsTeleporting)
        {
            return;
        }

        if (phase == Phase.SittingDown || phase == Phase.StandingUp || IsAt(area))
        {
            return;
        }

        StartCoroutine(TeleportCo(area, fade));
    }

    /// <summary>
    /// Places the player at the area at once, whatever they were doing; a seat they sat at is told
    /// they stood up. Where the area has a seat they then sit down. With fade the view fades in
    /// from black at the new place.
    /// </summary>
    public void SetPosition(TeleportArea area, bool fade)
    {
        if (area == null)
        {
            return;
        }

        StopAllCoroutines();
        if (currentSeat != null && (phase == Phase.Sitting || phase == Phase.StandingUp))
        {
            currentSeat.NotifyStand();
        }
        phase = Phase.Standing;
        currentSeat = null;

        ShowTeleports(false);
        PlaceAt(area);
        if (fade)
        {
            ScreenFade.SetToBlack();
            ScreenFade.SetShortFade();
            ScreenFade.StartFadeInAll();
        }

        StartCoroutine(ArriveCo(area));
    }

    public void SetHaltUpdateMovement(bool halt)
    {
        haltUpdateMovement = halt;
    }

    public void GetHaltUpdateMovement(ref bool halt)
    {
        halt = haltUpdateMovement;
    }

    IEnumerator TeleportCo(TeleportArea area, bool fade)
    {
        IsTeleporting = true;
        ShowTeleports(false);

        if (phase == Phase.Sitting)
        {
            yield return StartCoroutine(StandUpCo(false));
        }

        if (fade)
        {
            ScreenFade.SetShortFade();
            ScreenFade.StartFadeOutAll();
            yield return new WaitForSeconds(ScreenFade.fadeTime);
        }

        PlaceAt(area);

        if (fade)
        {
            ScreenFade.SetShortFade();
            ScreenFade.StartFadeInAll();
        }

        yield return StartCoroutine(ArriveCo(area));
    }

    IEnumerator ArriveCo(TeleportArea area)
    {
        IsTeleporting = true;

        // A frame passes first, so the teleport areas of a scene that has just loaded are awake
        // before they are shown.
        yield return null;

        if (area.seat != null)
        {
            yield return StartCoroutine(SitDownCo(area.seat));
        }

        IsTeleporting = false;
        ShowTeleports(true);
    }

    IEnumerator SitDownCo(Seat seat)
    {
        phase = Phase.SittingDown;
        currentSeat = seat;

        Vector3 from = transform.position;
        Vector3 to = from - Vector3.up * sitDrop;
        for (float t = 0f; t < sitDownTime; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, to, t / sitDownTime);
            yield return null;
        }
        transform.position = to;

        phase = Phase.Sitting;
        seat.NotifySit();
    }

    IEnumerator StandUpCo(bool showTeleports)
    {
        phase = Phase.StandingUp;
        Seat seat = currentSeat;
        ShowTeleports(false);

        Vector3 from = transform.position;
        Vector3 to = from + Vector3.up * sitDrop;
        for (float t = 0f; t < standUpTime; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, to, t / standUpTime);
            yield return null;
        }
        transform.position = to;

        phase = Phase.Standing;
        currentSeat = null;
        if (seat != null)
        {
            seat.NotifyStand();
        }

        if (showTeleports)
        {
            ShowTeleports(true);
        }
    }

    void PlaceAt(TeleportArea area)
    {
        currentArea = area;
        Transform dest = area.teleportDest != null ? area.teleportDest : area.transform;

        // Only the destination's heading turns the player, so they stay upright.
        transform.position = dest.position;
        transform.rotation = Quaternion.Euler(0f, dest.rotation.eulerAngles.y, 0f);
    }

    /// <summary>
    /// True when the player is already at the area: sitting at its seat, or standing at an area
    /// without one. Standing at a seat's area, the player can still sit down there again.
    /// </summary>
    bool IsAt(TeleportArea area)
    {
        return area == currentArea && (area.seat == null || phase != Phase.Standing);
    }

    /// <summary>
    /// Shows the teleport areas the player can go to from here: not the one they are at, and
    /// while seated none that are for standing only. Hides them all when show is false.
    /// </summary>
    void ShowTeleports(bool show)
    {
        foreach (TeleportArea area in TeleportArea.Teleports)
        {
            if (area == null)
            {
                continue;
            }

            bool active = show && !IsAt(area) && (phase == Phase.Standing || !area.standingOnly);
            if (area.gameObject.activeSelf != active)
            {
                area.gameObject.SetActive(active);
            }
        }
    }

    Vector3 WalkMotion()
    {
        Vector2 input = MasterInputController.GetPrimaryAxis();
        if (Mathf.Abs(input.x) <= MasterInputController.deadZone && Mathf.Abs(input.y) <= MasterInputController.deadZone)
        {
            return Vector3.zero;
        }

        // Walks where the player looks, kept level.
        Transform view = OculusModeController.activeCamera != null ? OculusModeController.activeCamera.transform : transform;
        Vector3 forward = view.forward;
        forward.y = 0f;
        if (forward.magnitude < 0.001f)
        {
            forward = transform.forward;
            forward.y = 0f;
        }
        forward.Normalize();
        Vector3 right = Vector3.Cross(Vector3.up, forward);

        Vector3 move = forward * input.y + right * input.x;
        if (move.magnitude > 1f)
        {
            move.Normalize();
        }
        return move * walkSpeed * Time.deltaTime;
    }

    bool IsShowingBook()
    {
        PlayerBookController books = GetComponent<PlayerBookController>();
        return books != null && books.IsShowingBook();
    }

    // Touching

    void OnTriggerEnter(Collider other)
    {
        Touch(other);
    }

    void OnCollisionEnter(Collision collision)
    {
        Touch(collision.collider);
    }

    /// <summary>
    /// Tells what the player walked into, and the body it belongs to; only a standing player who
    /// is not being moved pushes things.
    /// </summary>
    void Touch(Collider touched)
    {
        if (touched == null || phase != Phase.Standing || IsTeleporting)
        {
            return;
        }

        GameObject player = gameObject;
        ExecuteEvents.Execute<IPlayerTouchTarget>(touched.gameObject, null, (x, y) => x.PlayerTouch(player));

        Rigidbody body = touched.attachedRigidbody;
        if (body != null && body.gameObject != touched.gameObject)
        {
            ExecuteEvents.Execute<IPlayerTouchTarget>(body.gameObject, null, (x, y) => x.PlayerTouch(player));
        }
    }

    // Pointing

    /// <summary>
    /// Selecting waits while the player is being moved, sits down, stands up or adjusts height.
    /// </summary>
    public bool CanSelect()
    {
        return !IsTeleporting && (phase == Phase.Standing || phase == Phase.Sitting) && !isAdjustingHeight;
    }

    // Height

    public void ToggleHeightAdjust()
    {
        isAdjustingHeight = !isAdjustingHeight;
        heightAdjustStartTime = Time.time;
    }

    void UpdateHeightAdjust()
    {
        // The press that began adjusting does not also end it.
        if (Time.time <= heightAdjustStartTime)
        {
            return;
        }

        OculusModeController modeController = GetComponent<OculusModeController>();
        if (modeController != null)
        {
            if (MasterInputController.GetUpDPAD())
            {
                modeController.IncreaseViveRootHeight(heightStep);
                modeController.OnRecalibrate();
            }
            else if (MasterInputController.GetDownDPAD())
            {
                modeController.DecreaseViveRootHeight(heightStep);
                modeController.OnRecalibrate();
            }
        }

        if (MasterInputController.GetPrimaryButton() || MasterInputController.GetSecondaryButton())
        {
            StartCoroutine(EndHeightAdjustCo());
        }
    }

    IEnumerator EndHeightAdjustCo()
    {
        // Adjusting ends after this frame, so the same press is not also taken as a selection.
        yield return new WaitForEndOfFrame();
        isAdjustingHeight = false;
    }

    // Controls

    /// <summary>
    /// Shows how to play: the gamepad diagram while a gamepad is in use, otherwise a hand acting
    /// out the gestures; the hand controller model with hand controllers, the gesture hand while
    /// onboarding, the gaze hand after.
    /// </summary>
    public void ShowControls(bool onboarding = false)
    {
        if (MasterInputController.PollController())
        {
            xBoxController.SetActive(true);
            return;
        }

        HandController hand;
        if (OculusModeController.UseHandControllers())
        {
            hand = viveHandController;
        }
        else if (onboarding || !PlayerData.OnBoardingCompleted)
        {
            SwitchToGestureHand();
            hand = gestureHandController;
        }
        else
        {
            gestureHandController.gameObject.SetActive(false);
            handController.gameObject.SetActive(true);
            hand = handController;
        }

        hand.StartGesture();
    }

    public void HideControls()
    {
        xBoxController.SetActive(false);

        EndGesture(handController);
        EndGesture(gestureHandController);
        EndGesture(viveHandController);
    }

    void EndGesture(HandController hand)
    {
        if (hand != null && hand.handAnimator != null && hand.gameObject.activeInHierarchy && hand.handAnimator.GetBool("Gesture"))
        {
            hand.EndGesture();
        }
    }

    /// <summary>
    /// Puts the onboarding gesture hand in place of the gaze hand.
    /// </summary>
    public void SwitchToGestureHand()
    {
        handController.gameObject.SetActive(false);
        gestureHandController.gameObject.SetActive(true);
    }
}
