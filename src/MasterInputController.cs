/*
 * Merges mouse and keyboard, desktop gamepad axes, Oculus OVRInput, Daydream GvrController and
 * SteamVR controllers into one static set of logical buttons and axes. Each button query checks
 * its sources in a fixed order and stops at the first hit. Whenever the OVRManager.input check is
 * reached and is non-null, the OVRInput result is final and the later sources in that query are
 * not read. Update advances per-frame state through InputUpdate, which covers touchpad hold timing
 * and Daydream click detection, and LateUpdate clears mouseClickUsed. The SteamVR button-down and
 * trigger down, up and held queries record which hand pressed last.
 */
using UnityEngine;

public class MasterInputController : MonoBehaviour {
  
  /// <summary>
  /// These multipliers scale OVR thumbsticks in both axis queries, mouse deltas in GetSecondaryAxis
  /// and SteamVR touchpads in GetPrimaryAxis, where 0.5 halves the pad's reach.
  /// </summary>
  public static float mouseAxisScale = 1f;
  public static float xboxAxisScale = 1f;
  public static float htcTouchPadScale = 0.5f;
  public static float deadZone = 0.1f;
  public static float cardDeadZone = 0.35f;


  // simple check that the button has actually been released
  static float touchPadPressTimer = 0.0f;

  // keep track of last button for button-hand
  public static bool lastButtonWasRightHand = true;

  // hold onto mouse clicks so self and Ray can share button press
  static bool[] mouseClickUsed = new bool[5];

    // keep track of DayDream button down for double clicks
  static float doubleClickDuration = 0.5f;
  /// <summary>
  /// Counts down from doubleClickDuration after a first app-button press; a second press while it
  /// is above zero is a double click, and running out without one is a single click.
  /// </summary>
  static float daydreamAppButtonClickTimer = 0f;

  /// <summary>
  /// These pending results are each consumed and cleared by the first call to GetDaydreamAppClick
  /// or GetDaydreamAppDoubleClick.
  /// </summary>
  static bool hasDaydreamAppClick = false;
  static bool hasDaydreamAppDoubleClick = false;

  void Start()
  {

  }

  void Update()
  {
    InputUpdate();
  }

  public static void InputUpdate()
  {
    if( OculusModeController.IsSteamActive() )
      UpdateTouchpadPress();

    // With 0.1 s frames, a press sets the timer to 0.5, and a second press three frames later
    // gives a double click and zeroes the timer, so no single click is flagged. Without a second
    // press, the single click is flagged once the timer counts down through zero, about 0.5 s
    // after the press.
    if ( GvrController.AppButtonDown )
    {
        if( daydreamAppButtonClickTimer > 0f )
        {
            hasDaydreamAppDoubleClick = true;
            daydreamAppButtonClickTimer = 0f;
        }
        else if( daydreamAppButtonClickTimer <= 0f )
        {
            daydreamAppButtonClickTimer = doubleClickDuration;
        }
    }
    else if( daydreamAppButtonClickTimer > 0f )
    {
        daydreamAppButtonClickTimer-=Time.deltaTime;
        if( daydreamAppButtonClickTimer <= 0f )
        {
            hasDaydreamAppClick = true;
        }
    }
  }

    public static bool PollController()
    {
        // True only when the active OVR controller is the gamepad.
        return OVRInput.GetActiveController() == OVRInput.Controller.Gamepad;
    }

    public static bool GetMouseClick(int index)            { return Input.GetMouseButtonDown(index); }
    public static bool GetMouse(int index)                 { return Input.GetMouseButton(index); }


    void LateUpdate()
    {
      // Runs after every Update, so flags set during a frame are cleared before the next frame
      // starts.
      for( int i = 0; i < mouseClickUsed.Length; i++ )
        mouseClickUsed[i] = false;
    }

    // STEAMVR
    public static int GetIndexLeft()
    {
        // -1 means there are no SteamVR controls or no object for that hand; the index-taking
        // helpers below treat any negative index as no device and return false or zero.
        if (OculusModeController.steamControls != null && OculusModeController.steamControls.left != null)
            return (int)OculusModeController.steamControls.left.GetComponent<SteamVR_TrackedObject>().index;

        return -1;
    }

    public static int GetIndexRight()
    {
        if (OculusModeController.steamControls != null && OculusModeController.steamControls.right != null)
            return (int)OculusModeController.steamControls.right.GetComponent<SteamVR_TrackedObject>().index;

        return -1;
    }

    public static void UpdateTouchpadPress( )
    {
            int leftIndex = GetIndexLeft();
            int rightIndex = GetIndexRight();

            // Touchpad timing is only tracked when both hands are present.
            if( rightIndex == -1 || leftIndex == -1 )
                return;

            // keep track of touchpad press, for touch input filtering (some frames it drops the button up)
            if (GetSteamVRButtonDown(SteamVR_Controller.ButtonMask.Touchpad))
            {
                // touchPadPressTimer is reset to zero on a touchpad press-down and grows by frame
                // time while either pad stays pressed, so it holds how long the current press has
                // lasted; this down check also updates lastButtonWasRightHand.
                touchPadPressTimer = 0f;
            }
            else if (SteamVR_Controller.Input(leftIndex).GetPress(SteamVR_Controller.ButtonMask.Touchpad) ||
                SteamVR_Controller.Input(rightIndex).GetPress(SteamVR_Controller.ButtonMask.Touchpad))
            {
                touchPadPressTimer += Time.deltaTime;
            }
    }

  public static bool GetSteamVRButtonDown(ulong button)
  {
    int leftIndex = GetIndexLeft();
    int rightIndex = GetIndexRight();

    // Both hands are read before the hand is recorded; the right hand wins when both press in the
    // same frame, and the record is left unchanged when neither does.
    bool rightDown = GetSteamVRButtonDown(button, rightIndex );
    bool leftDown = GetSteamVRButtonDown(button, leftIndex );

    if (rightDown)
        lastButtonWasRightHand = true;
    else if (leftDown)
        lastButtonWasRightHand = false;

    return rightDown || leftDown;
  }

    public static bool GetSteamVRButtonDown(ulong button, int index)
    {
        if (index >= 0)
            return SteamVR_Controller.Input(index).GetPressDown(button);

        return false;
    }

  public static bool GetSteamVRButtonUp(ulong button)
  {
    int leftIndex = GetIndexLeft();
    int rightIndex = GetIndexRight();
    // Unlike the down check, this does not record which hand was used.
    return GetSteamVRButtonUp(button, leftIndex ) || GetSteamVRButtonUp(button, rightIndex );
  }

    public static bool GetSteamVRButtonUp(ulong button, int index)
    {
        if (index >= 0)
            return SteamVR_Controller.Input(index).GetPressUp(button);

        return false;
    }

  public static bool GetSteamVRTriggerDown()
  {
    int leftIndex = GetIndexLeft();
    int rightIndex = GetIndexRight();

    bool rightDown = GetSteamVRTriggerDown(rightIndex);
    bool leftDown = GetSteamVRTriggerDown(leftIndex);

    if( rightDown )
        lastButtonWasRightHand = true;
    else if (leftDown)
        lastButtonWasRightHand = false;

    return rightDown || leftDown;
  }

    public static bool GetSteamVRTriggerDown(int index)
    {
        if (index >= 0)
            return SteamVR_Controller.Input(index).GetHairTriggerDown();

        return false;
    }

  public static bool GetSteamVRTriggerUp()
  {
    int leftIndex = GetIndexLeft();
    int rightIndex = GetIndexRight();

    bool rightUp = GetSteamVRTriggerUp(rightIndex);
    bool leftUp = GetSteamVRTriggerUp(leftIndex);

    if( rightUp )
        lastButtonWasRightHand = true;
    else if (leftUp)
        lastButtonWasRightHand = false;

    return rightUp || leftUp;
  }

    public static bool GetSteamVRTriggerUp(int index)
    {
        if (index >= 0)
            return SteamVR_Controller.Input(index).GetHairTriggerUp();

        return false;
    }

  public static bool GetSteamVRTrigger()
  {
    int leftIndex = GetIndexLeft();
    int rightIndex = GetIndexRight();

    bool rightButton = GetSteamVRTrigger(rightIndex);
    bool leftButton = GetSteamVRTrigger(leftIndex);

    if( rightButton )
          lastButtonWasRightHand = true;
    else if (leftButton)
        lastButtonWasRightHand = false;

    return rightButton || leftButton;
  }

    public static bool GetSteamVRTrigger(int index)
    {
        if (index >= 0)
            return SteamVR_Controller.Input(index).GetHairTrigger();

        return false;
    }

    public static Vector2 GetSteamVRTouchPad()
    {
        int leftIndex = GetIndexLeft();
        int rightIndex = GetIndexRight();

        // Both pads are summed, so left (0.2, 0) and right (0, 0.5) give (0.2, 0.5); an absent
        // hand has index -1 and adds zero.
        return GetSteamVRTouchPad(rightIndex) + GetSteamVRTouchPad(leftIndex);
    }

    public static Vector2 GetSteamVRTouchPad(int index)
    {
        if (index >= 0)
            return SteamVR_Controller.Input(index).GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);

        return Vector2.zero;
    }

    private static bool GetDaydreamAppClick()
    {
        // Read and clear, so each click is reported to only one caller; GetSecondaryButton takes
        // single clicks and GetOptions takes double clicks.
        bool returnResult = hasDaydreamAppClick;
        hasDaydreamAppClick = false;
        return returnResult;
    }

    private static bool GetDaydreamAppDoubleClick()
    {
        bool returnResult = hasDaydreamAppDoubleClick;
        hasDaydreamAppDoubleClick = false;
        return returnResult;
    }



  // mouse button 0
  public static bool GetPrimaryButton()
  {
    // Sources are tried as mouse, OVR, desktop A, Return, Daydream click, then SteamVR trigger;
    // when OVRManager.input exists the OVR result is final, so Return and the later sources are
    // not read.
    if (GetMouseClick(0)) 
      return true;

    // if using controller type...    
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.One, OVRInput.Controller.Active);

    if (Input.GetButtonDown("Desktop_Button A")) 
      return true;

    if (Input.GetKeyDown(KeyCode.Return)) 
      return true;

    // daydream bypass on everythingggg
    if( GvrController.ClickButtonDown )
        return true;

    // check for vive
    if (OculusModeController.IsSteamActive())
            return GetSteamVRTriggerDown();

    return false;
  }

  public static bool GetPrimaryButtonHeld()
  {
    // This is the held counterpart of GetPrimaryButton, checking the same sources in the same
    // order with level tests instead of edge tests.
    if (GetMouse(0)) 
      return true;

    // if using controller type...    
    if (OVRManager.input != null)
      return OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.Active);

    if (Input.GetButton("Desktop_Button A")) 
      return true;

    if (Input.GetKey(KeyCode.Return)) 
      return true;

    if( GvrController.ClickButton )
      return true;

    if (OculusModeController.IsSteamActive())
            return GetSteamVRTrigger();

    return false;
  }

  // mouse button 1
  public static bool GetSecondaryButton()
  {
    // With OVRManager.input present, only OVR button Two decides; otherwise Daydream single clicks
    // count here about 0.5 s after the press, and SteamVR uses a touchpad press-down.
    if (GetMouseClick(1)) 
      return true;

    // if using oculus
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.Two, OVRInput.Controller.Active);
    
    if (Input.GetButtonDown("Desktop_Button B"))
      return true;

    // dayday
    if( GetDaydreamAppClick() )
        return true;

    // if using steamVR
    if (OculusModeController.IsSteamActive())
            return GetSteamVRButtonDown(SteamVR_Controller.ButtonMask.Touchpad);

    return false;
  }
 
  public static bool GetThirdButton()
  {
    // This query reads no Daydream or SteamVR input.
    if (GetMouseClick(2) || Input.GetKeyDown(KeyCode.Backslash)) 
      return true;

    // if using oculus
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.Three, OVRInput.Controller.Active);
    
    if (Input.GetButtonDown("Desktop_Button X"))
      return true;



    return false;


  }
 
  public static bool GetFourthButton()
  {
    if (Input.GetKeyDown(KeyCode.Space)) 
      return true;

    // if using oculus
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.Four, OVRInput.Controller.Active);
    
    if (Input.GetButtonDown("Desktop_Button Y"))
      return true;

    // if using steamVR
    if (OculusModeController.IsSteamActive())
            return GetSteamVRButtonDown(SteamVR_Controller.ButtonMask.Grip);

    return false;
  }

  public static bool GetFifthButton()
  {
    // The M key also answers GetOptions, and with OVR present no controller input fires this
    // button.
    if (Input.GetKeyDown(KeyCode.M)) 
      return true;

    // if using oculus
    if (OVRManager.input != null) 
      return false;

    return false;
  }

  public static bool GetSixthButton()
  {
    // The J key is shared with GetBack.
    if (Input.GetKeyDown(KeyCode.J)) 
      return true;

    // if using oculus
    if (OVRManager.input != null)  
      return false;

    return false;
  }
 
  public static bool GetLeftBumper()
  {
    if (OVRManager.input != null) 
      return OVRInput.GetDown(OVRInput.Button.PrimaryShoulder, OVRInput.Controller.Active);
 
    if (Input.GetButtonDown("Desktop_LeftShoulder") || Input.GetKeyDown(KeyCode.LeftBracket)) 
      return true;
 
    return false;
  }
 
  public static bool GetRightBumper()
  {
    if (OVRManager.input != null) 
      return OVRInput.GetDown(OVRInput.Button.SecondaryShoulder, OVRInput.Controller.Active);
 
    if (Input.GetButtonDown("Desktop_RightShoulder") || Input.GetKeyDown(KeyCode.RightBracket)) 
      return true;
 
    return false;
  }
 
  public static bool GetRightTrigger()
  {
    // Analog triggers count as pressed above 0.5 and report the held state on every frame, not
    // only on the frame of the press.
    if (OVRManager.input != null) 
            return OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger, OVRInput.Controller.Active) > 0.5f;

    if (Input.GetAxis("Desktop_RightTrigger") > 0.5f)
      return true;

    return false;
  }
 
  public static bool GetLeftTrigger()
  {
    if (OVRManager.input != null) 
      return OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.Active) > 0.5f;

    if (Input.GetAxis("Desktop_LeftTrigger") > 0.5f) 
      return true;
 
    return false;
  }

  public static bool GetPrimaryThumbButton()
  {
    if (OVRManager.input != null) 
      return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.Active);
 
    if (Input.GetButtonDown("Desktop_LStick")) 
      return true;
 
    return false;
  }

  public static bool GetSecondaryThumbButton()
  {
    if (OVRManager.input != null) 
      return OVRInput.GetDown(OVRInput.Button.SecondaryThumbstick, OVRInput.Controller.Active);
  
    if (Input.GetButtonDown("Desktop_RStick")) 
      return true;
 
    return false;
  }
     
  public static Vector2 GetPrimaryAxis()
  {
    Vector2 vec;
    vec = new Vector2();

    // With no OVR, W and D held and the desktop stick centred give (2, 2), while W with S cancels
    // to 0 on y; keys add 2 per direction, so the result can exceed a stick's unit range.
    if (OVRManager.input != null)
      vec += OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.Active) * xboxAxisScale;
    else
    {
      vec.x += Input.GetAxis("Desktop_Left_X_Axis");
      vec.y += Input.GetAxis("Desktop_Left_Y_Axis");
    }

      // steam
      if (OculusModeController.IsSteamActive())
        vec += GetSteamVRTouchPad() * htcTouchPadScale;

      if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))    
        vec.y += 2f;
      if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))    
        vec.x += 2f;
      if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))    
        vec.y -= 2f;
      if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))    
        vec.x -= 2f;

    return vec;
  }

  public static Vector2 GetSecondaryAxis()
  {
    Vector2 vec;
    vec = new Vector2();

    if (OVRManager.input != null)
      vec += OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick, OVRInput.Controller.Active) * xboxAxisScale;
    else
    {
      vec.x += Input.GetAxis("Desktop_Right_X_Axis");
      vec.y += Input.GetAxis("Desktop_Right_Y_Axis");
    }

      // Mouse deltas are added whether or not OVR input is present.
      vec.x += Input.GetAxis("Mouse X") * mouseAxisScale;
      vec.y += Input.GetAxis("Mouse Y") * mouseAxisScale;

    return vec;
  }
 
  public static bool GetRightDPAD()
  {
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.DpadRight, OVRInput.Controller.Active);
 
    // The desktop D-pad axis counts on every frame it is past 0.5, while the D key counts only on
    // the frame it goes down; D and A here also move along x in GetPrimaryAxis.
    float dpadx = Input.GetAxis ("Desktop_DPad_X_Axis");
 
    if (dpadx > 0.5f) 
      return true;
 
    if ( Input.GetKeyDown(KeyCode.D)) 
      return true;
     
    return false;
  }
 
  public static bool GetLeftDPAD()
  {
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.DpadLeft, OVRInput.Controller.Active);
 
    float dpadx = Input.GetAxis ("Desktop_DPad_X_Axis");
 
    if (dpadx < -0.5f) 
      return true;
 
    if (Input.GetKeyDown(KeyCode.A)) 
      return true;
 
    return false;
  }
 
  public static bool GetUpDPAD()
  {
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.DpadUp, OVRInput.Controller.Active);
 
    float dpady = Input.GetAxis ("Desktop_DPad_Y_Axis");
 
    if (dpady > 0.5f) 
      return true;
 
    if ( Input.GetKeyDown(KeyCode.W)) 
      return true;
     
    return false;
  }
 
  public static bool GetDownDPAD()
  {
    if (OVRManager.input != null)
      return OVRInput.GetDown(OVRInput.Button.DpadDown, OVRInput.Controller.Active);
 
    float dpady = Input.GetAxis ("Desktop_DPad_Y_Axis");
 
    if (dpady < -0.5f) 
      return true;
 
    if (Input.GetKeyDown(KeyCode.S)) 
      return true;
 
    return false;
  }
 
  public static bool GetOptions()
  {
    // M and the start button come first, then a Daydream double click; with OVR present, its Start
    // button decides before the SteamVR menu button is read.
    if (Input.GetKeyDown(KeyCode.M) || Input.GetButtonDown("Desktop_StartButton")) 
      return true;

    if( GetDaydreamAppDoubleClick() )
        return true;

      if (OVRManager.input != null)  
        return OVRInput.GetDown(OVRInput.Button.Start, OVRInput.Controller.Active);

    // options menu is on the application menu button
    if (OculusModeController.IsSteamActive()) 
      return GetSteamVRButtonDown(SteamVR_Controller.ButtonMask.ApplicationMenu);
 
    return false;
  }
 
  public static bool GetBack()
  {
    // J returns true before the OVR check, so it works with or without an OVR device.
    if (Input.GetKeyDown(KeyCode.J) ) 
      return true;
 
    if (OVRManager.input != null)  
      return OVRInput.GetDown(OVRInput.Button.Back, OVRInput.Controller.Active);
 
    return false;
  }
}
