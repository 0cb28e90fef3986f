using UnityEngine;

/// <summary>
/// Copies Inspector button mappings and stick axes into static fields so other scripts can read
/// them without a reference.
/// </summary>
public class XboxContManager : MonoBehaviour
{
    // Define the buttons on the Xbox Controller
    public enum XBoxInputs
    {
        A,
        B,
        X,
        Y,
        LB,
        RB,
        Back,
        Start
    }

    #region ASSIGN BUTTONS

    [Header("Assigned Inputs")]
    public XBoxInputs SelectCard;
    /// <summary>
    /// The statics stay at A (0) until Awake runs.
    /// </summary>
    public static XBoxInputs btn_SelectCard = XBoxInputs.A;

    public XBoxInputs Sit;
    public static XBoxInputs btn_Sit = XBoxInputs.A;

    public XBoxInputs Stand;
    public static XBoxInputs btn_Stand = XBoxInputs.A;

    public XBoxInputs ObjectInteract;
    public static XBoxInputs btn_ObjectInteract = XBoxInputs.A;

    public XBoxInputs ReticuleToggle;
    public static XBoxInputs btn_ReticuleToggle = XBoxInputs.A;

    public XBoxInputs Option;
    public static XBoxInputs btn_Option = XBoxInputs.A;

    public XBoxInputs BookToggle;
    public static XBoxInputs btn_BookToggle = XBoxInputs.A;

    public XBoxInputs PageLeft;
    public static XBoxInputs btn_PageLeft = XBoxInputs.A;

    public XBoxInputs PageRight;
    public static XBoxInputs btn_PageRight = XBoxInputs.A;

    #endregion

    #region AXES / DIRECTIONAL PAD
    // Axes Assigned!
    public static float lStickX;    // Left Stick X Axis
    public static float lStickY;    // Left Stick Y Axis
    public static float rStickX;    // Right Stick X Axis
    public static float rStickY;    // Right Stick Y Axis
    public static float dPadX;      // Dpad X Axis
    public static float dPadY;      // Dpad Y Axis

    [Header("Axes"), Space(5)]
    public float leftStickX;
    public float leftStickY;
    public float rightStickX;
    public float rightStickY;

    // Directional Pad Assigned!
    public float directionalPadX;
    public float directionalPadY;
    #endregion

    #region OTHER VARIABLES

    /// <summary>
    /// Range 0 to 0.25 is of full stick travel; the value is only copied into deadZone here.
    /// </summary>
    [SerializeField, Header("Other Variables"), Tooltip("The minimum distance the player has to push on analog stick to receive feedback"), Range(0.0f, 0.25f), Space(5)]  
    private float controllerDeadZone;
    public static float deadZone;

    public static bool uController;
    public bool usingController;

    [SerializeField, Tooltip("Connected Device")]
    private string device;

    #endregion

    // Use this for initialization
    void Awake ()
    {
        #region ASSIGN BUTTONS
        // Giving "uController" variables in functions value of the assigned controller buttons
        btn_SelectCard = SelectCard;
        btn_Sit = Sit;
        btn_Stand = Stand;
        btn_ObjectInteract = ObjectInteract;
        btn_ReticuleToggle = ReticuleToggle;
        btn_Option = Option;
        btn_BookToggle = BookToggle;
        btn_PageLeft = PageLeft;
        btn_PageRight = PageRight;
        #endregion

        // Assigning DeadZone
        deadZone = controllerDeadZone;  

        // Do a check for a controller on the start of the game
        uController = DetectDevice();
        usingController = uController;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Call functions that gets the current axes values of controller and store them into variables
        GetAxis();

        // Call function that copies the axes into the static fields
        SetAxis();


        #region ASSIGN BUTTONS
        // Re-acktivate mapping buttons to the lib file of buttons
        btn_SelectCard = SelectCard;
        btn_Sit = Sit;
        btn_Stand = Stand;
        btn_ObjectInteract = ObjectInteract;
        btn_ReticuleToggle = ReticuleToggle;
        btn_Option = Option;
        btn_BookToggle = BookToggle;
        btn_PageLeft = PageLeft;
        btn_PageRight = PageRight;
        #endregion

        // Assigning deadZone
        deadZone = controllerDeadZone;
    }
    #region CONTROLLER AXES SETUP/CONTROLS
    private void GetAxis()
    {
        leftStickX = Input.GetAxis("Desktop_Left_X_Axis");
        leftStickY = Input.GetAxis("Desktop_Left_Y_Axis");
        rightStickX = Input.GetAxis("Desktop_Right_X_Axis");
        rightStickY = Input.GetAxis("Desktop_Right_Y_Axis");
        directionalPadX = Input.GetAxis("Desktop_DPad_X_Axis");
        directionalPadY = Input.GetAxis("Desktop_DPad_Y_Axis");
    }
    

    private void SetAxis()
    {
        // Axes setup
        lStickX = leftStickX;
        lStickY = leftStickY;
        rStickX = rightStickX;
        rStickY = rightStickY;
        dPadX = directionalPadX;
        dPadY = directionalPadY;
    }
    #endregion
    #region CONTROLLER DEVICE DETECTION / SEARCH FOR THE RECONNECTION
    private bool DetectDevice()
    {
        string[] joysticks = Input.GetJoystickNames();

        // Go through the array found under device terminal name
        foreach (string s in joysticks)
        {
            // If there is a controller's name - list it under the device check or connection check
            if (s.Contains("Gamepad"))
            {
                device = s;
                return true;
            }
        }

        return false;
    }
    #endregion

    // This is where we do the controller button pressed (inputs)
    public static bool ControllerButtonPress(XBoxInputs button)
    {
        switch (button)
        {
            case XBoxInputs.A:
                if (Input.GetButtonDown("Desktop_Button A")) return true;
                return false;

            case XBoxInputs.B:
                if (Input.GetButtonDown("Desktop_Button B")) return true;
                return false;
                
            case XBoxInputs.X:
                if (Input.GetButtonDown("Desktop_Button X")) return true;
                return false;
                
            case XBoxInputs.Y:
                if (Input.GetButtonDown("Desktop_Button Y")) return true;
                return false;
                
            case XBoxInputs.LB:
                if (Input.GetButtonDown("Desktop_LeftShoulder")) return true;
                return false;
                
            case XBoxInputs.RB:
                if (Input.GetButtonDown("Desktop_RightShoulder")) return true;
                return false;
                
            case XBoxInputs.Back:
                if (Input.GetButtonDown("Desktop_Back")) return true;
                return false;
                
            case XBoxInputs.Start:
                if (Input.GetButtonDown("Desktop_Start")) return true;
                return false;
                
            default:
                return false;
        }
    }
}
