/*
 * Chooses one of four camera rigs, and the camera that goes with it: OpenVR, single-screen, Oculus
 * or Daydream. The choice comes from headset detection and static force flags, and Update re-runs
 * it every frame. The chosen mode is kept in static flags that other code reads through the static
 * accessors. Awake must run CheckDevice before Start detects hand controllers and, after a 3
 * second delay, listens for device connections. The class also handles recentring, resets stand
 * warnings, and raises or lowers the Vive root object.
 */
using UnityEngine;
using System.Collections;
using Valve.VR;

public class OculusModeController : MonoBehaviour {

	public static bool StartInMainScene = true;

    public GameObject oculusCameraRig;
    public GameObject oculusMenuParent;

    public GameObject singleCameraRig;
	public GameObject singleMenuParent;

	public GameObject openVRCameraRig;
	public GameObject openVRMenuParent;

	public GameObject daydreamCameraRig;
	public GameObject daydreamMenuParent;
	public GameObject daydreamCameraObject;

	public GameObject steamVR;
	public GameObject openVRHands;
	public GameObject fakeHands;

	public GameObject viveRootObject;
	float viveRootStartingHeight;
	float viveRootCurrentHeight;

	/// <summary>
	/// CheckDevice indexes these as 0 Oculus, 1 single-screen, 2 OpenVR and 3 Daydream, so at least
	/// four entries with Camera components are needed.
	/// </summary>
	public GameObject[] cameras;
	public static Camera activeCamera;

	public static SteamVR_ControllerManager steamControls;

	public static bool VROutOfRange = false;

	public StandWarning[] standWarnings;

	/// <summary>
	/// These mode flags are static, so they outlive this instance; firstRun lets CheckDevice
	/// re-apply a mode whose flag is already set.
	/// </summary>
	static bool oculusActive = false;
	public static bool steamActive = false;
	public static bool daydreamActive = false;

	GameObject activeCameraRig;

	static bool handControllersConnected = false;
	/// <summary>
	/// OnDeviceConnected compares against this so it swaps book pages only on a change to
	/// connected.
	/// </summary>
	static bool handControllersPreviousState = false;

	static bool forceOculus = false;
	static bool forceSteamVR = false;
	/// <summary>
	/// With forceDaydream set, CheckDevice never tries the OpenVR branch and DetectHandControllers
	/// returns at once.
	/// </summary>
	static bool forceDaydream = true;

	static bool useFakeHands = true;

    // Use this for initialization
    void Awake () {


		// Default to the single-screen camera until CheckDevice picks a rig.
		activeCamera = cameras[1].GetComponent<Camera>();

		openVRHands.SetActive (true);
		// Cached for DetectHandControllers, which indexes its Connected array by controller index.
		steamControls = openVRHands.GetComponent<SteamVR_ControllerManager> ();

		CheckDevice (true);

		// The starting height is recorded after the device check and later restored by
		// ResetViveRootHeight.
		viveRootStartingHeight = viveRootObject.transform.localPosition.y;
		viveRootCurrentHeight = viveRootStartingHeight;


    }
        
	IEnumerator EventRegisterDelay() {
		// The listener is registered only after this delay; OnDestroy removes it.
		yield return new WaitForSeconds (3.0f);
		SteamVR_Utils.Event.Listen("device_connected", OnDeviceConnected);
	}

	void OnDestroy() {
		SteamVR_Utils.Event.Remove("device_connected", OnDeviceConnected);
		// RecenteredPose is unsubscribed only when a display object exists.
		if (OVRManager.display != null) {
			OVRManager.display.RecenteredPose -= OnRecalibrate;
		}

	}


	// Use this for initialization
	void Start () {

		DetectHandControllers ();
		StartCoroutine (EventRegisterDelay ());

	}

	public GameObject[] GetCameras() {
		return cameras;
	}


	public static bool HasSteamVRDevice() {

		// forceOculus hides any SteamVR headset from callers.
		if (forceOculus) {
			return false;
		}


		var hasSteamVR = false;

		// Any exception from the OpenVR query counts as no headset.
		try {
			hasSteamVR = OpenVR.IsHmdPresent();
		} catch (System.Exception) {

		}

		return hasSteamVR;
	}
    
    void CheckDevice( bool firstRun = false) {

		bool oculusMode = false;
	
		try {
			// A failed Oculus query leaves oculusMode false.
			oculusMode = OVRManager.isHmdPresent;
		} catch (System.Exception) {

		}

		// The OpenVR or single-screen choice is made only when neither Oculus nor Daydream is
		// forced.
		if (!forceOculus && !forceDaydream) {

			bool steamVrMode = false;

			try {
				steamVrMode = OpenVR.IsHmdPresent();
			} catch (System.Exception) {

			}

			if ((!steamActive || firstRun) && (steamVrMode || oculusMode || forceSteamVR)) {//if we are using OpenVR/SteamVR we are using a Vive so keep the input manager on steamvr mode
				activeCameraRig = openVRCameraRig;
				oculusCameraRig.SetActive(false);
				singleCameraRig.SetActive(false);
				openVRCameraRig.SetActive(true);
				daydreamCameraRig.SetActive (false);
				fakeHands.SetActive (false);
				useFakeHands = false;
				openVRHands.SetActive (true);
		


				oculusActive = false;
				steamActive = true;
				daydreamActive = false;
				steamVR.SetActive (true);

				activeCamera = cameras[2].GetComponent<Camera>();

				//reset the camera and recalibrate spaces to seat position each time the game is loaded or the VR mode is switched

				RecalibrateVR();

			} else if ((steamActive || firstRun) && !steamVrMode && !forceSteamVR) {
		
				// Falls back to the flat rig when SteamVR was active or this is the first run, and
				// no SteamVR headset is present or forced.
				activeCameraRig = singleCameraRig;
				oculusCameraRig.SetActive (false);
				singleCameraRig.SetActive (true);
				openVRCameraRig.SetActive (false);
				daydreamCameraRig.SetActive (false);




				oculusActive = false;
				steamActive = false;
				daydreamActive = false;
				steamVR.SetActive (false);

				activeCamera = cameras [1].GetComponent<Camera> ();
			}


		} else {

			// Switches to Oculus only when it is not already active, unless this is the first run.
			if ((!oculusActive || firstRun) && (oculusMode || forceOculus)) {

				activeCameraRig = oculusCameraRig;
				oculusCameraRig.SetActive (true);
				fakeHands.SetActive (false);
				useFakeHands = false;
				singleCameraRig.SetActive (false);
				openVRCameraRig.SetActive (false);
				daydreamCameraRig.SetActive (false);
				steamVR.SetActive (false);



				oculusActive = true;
				steamActive = false;
				daydreamActive = false;


				activeCamera = cameras [0].GetComponent<Camera> ();

				//reset the camera and recalibrate spaces to seat position each time the game is loaded or the VR mode is switched
				RecalibrateVR ();

				// Subscribes OnRecalibrate so stand warnings reset whenever the headset recentres;
				// an earlier subscription is dropped first, so a switch back does not add another.
				OVRManager.display.RecenteredPose -= OnRecalibrate;
				OVRManager.display.RecenteredPose += OnRecalibrate;
			} else if ((!daydreamActive || firstRun) && forceDaydream && !oculusMode && !forceOculus) {

				// Daydream is chosen only when forced and no Oculus headset is found or forced.
				activeCameraRig = daydreamCameraRig;
				daydreamCameraRig.SetActive (true);
				fakeHands.SetActive (false);
				useFakeHands = false;
				singleCameraRig.SetActive (false);
				openVRCameraRig.SetActive (false);
				oculusCameraRig.SetActive (false);
				steamVR.SetActive (false);

				oculusActive = false;
				steamActive = false;
				daydreamActive = true;

				//Reduce resolution and framerate
				Debug.Log ("Render resolution has been reduced.");
				// The render scale 0.7 and the 30 fps cap stay in place after this branch runs;
				// nothing shown restores them.
				UnityEngine.VR.VRSettings.renderScale = 0.7f;
				Application.targetFrameRate = 30;


				// Hand controllers are treated as present here, because DetectHandControllers
				// skips the forced Daydream case.
				handControllersConnected = true;

				activeCamera = cameras [3].GetComponent<Camera> ();

			}


		}
			
	}


	public void OnRecalibrate() {
		foreach (StandWarning sw in standWarnings) {
			if (sw.isActiveAndEnabled) {
				// Only active and enabled warnings are reset.
				sw.Reset ();
			}
		}
	}

	public void OnDeviceConnected(params object[] args) {

		DetectHandControllers();

		// handControllersPreviousState is only ever set to true, so the page swap runs on the
		// first transition to connected.
		if (handControllersConnected && handControllersConnected != handControllersPreviousState) {

			handControllersPreviousState = handControllersConnected;
			GetComponent<PlayerBookController> ().ForceSwapVivePages ();

		}
			
	}  


	public void RecalibrateVR() {

		if (steamActive) {
			// The SteamVR recentre is asynchronous and waits for the compositor; the Oculus path
			// recentres at once.
			StartCoroutine (ResetSteamVR ());

		} else if (oculusActive) {
			UnityEngine.VR.InputTracking.Recenter ();
			OnRecalibrate();


		} else if (daydreamActive) {

			GvrViewer.Instance.Recenter ();

		}


	}

	IEnumerator ResetSteamVR() {

		var compositor = OpenVR.Compositor;

		// Polls at the end of each frame until OpenVR provides a compositor, then detects hands
		// and resets warnings.
		while (compositor == null) {

			yield return new WaitForEndOfFrame ();
			compositor = OpenVR.Compositor;
		}

		DetectHandControllers ();
		OnRecalibrate ();

	}
       
	
	// Update is called once per frame
	void Update () {

		CheckDevice(false);


	}

	public void DetectHandsOnDelay() {
		StartCoroutine (DetectHandDelay ());

	}

	IEnumerator DetectHandDelay() {
		yield return new WaitForEndOfFrame ();
		DetectHandControllers ();

	}


	public void DetectHandControllers () {

		bool handsDetected = false;


		// An early return leaves handControllersConnected at its previous value.
		if (forceOculus || forceDaydream) {
			return;
		}

		openVRHands.SetActive (true);

		// An index of -1 means no controller for that hand, and that side's Connected is not read.
		if (MasterInputController.GetIndexRight () != -1 || MasterInputController.GetIndexLeft () != -1) {

			if ((MasterInputController.GetIndexRight () != -1 && steamControls.Connected [MasterInputController.GetIndexRight ()]) || (MasterInputController.GetIndexLeft () != -1 && steamControls.Connected [MasterInputController.GetIndexLeft ()])) {

				handsDetected = true;


			}

			// Right-hand preference is true only when the right controller is connected.
			InputHandler.Instance.SetHandPreference (MasterInputController.GetIndexRight () != -1 && steamControls.Connected [MasterInputController.GetIndexRight ()]);
		} 

		handControllersConnected = handsDetected;

		GameObject[] frontCovers = GameObject.FindGameObjectsWithTag ("BookFrontCover");
		for (int i = 0; i < frontCovers.Length; i++) {
			// Every BookFrontCover object must carry a DeviceTextureSwap, since this call is not
			// null-checked, unlike the new-game swaps below.
			frontCovers [i].GetComponent<DeviceTextureSwap> ().enabled = true;
		
		}

		GameObject[] newGameSwaps = GameObject.FindGameObjectsWithTag ("TextureSwapNewGame");
		for (int i = 0; i < newGameSwaps.Length; i++) {

			DeviceTextureSwap dts = newGameSwaps [i].GetComponent<DeviceTextureSwap> ();
			if (dts != null) {
				dts.enabled = true;

			}

		}



	}

	public void IncreaseViveRootHeight(float heightIncreaseAmount) {

		// The check runs before the move, so one step can pass the limit: 1.15 plus 0.1 gives
		// 1.25, after which further increases stop.
		if (viveRootCurrentHeight > 1.2f) {
			return;
		}


		viveRootObject.transform.localPosition += Vector3.up * heightIncreaseAmount;
		viveRootCurrentHeight = viveRootObject.transform.localPosition.y;
	}

	public void DecreaseViveRootHeight(float heightDecreaseAmount) {

		// Same pattern downward: 0.15 minus 0.1 gives 0.05, and then decreases stop.
		if (viveRootCurrentHeight < 0.1f) {
			return;
		}

		viveRootObject.transform.localPosition -= Vector3.up * heightDecreaseAmount;
		viveRootCurrentHeight = viveRootObject.transform.localPosition.y;
	}

	public void ResetViveRootHeight() {
		// Only y is restored; x and z keep any changes.
		viveRootObject.transform.localPosition = new Vector3 (viveRootObject.transform.localPosition.x, viveRootStartingHeight, viveRootObject.transform.localPosition.z);
		viveRootCurrentHeight = viveRootStartingHeight;
	}

	/// <summary>
	/// Clamps to 0.1..1.2.
	/// </summary>
	public void SetViveRootHeight (float newHeightAmount) {

		// For example, 1.5 becomes 1.2 and -0.3 becomes 0.1.
		if (newHeightAmount > 1.2f) {
			newHeightAmount = 1.2f;
		}
		if (newHeightAmount < 0.1f) {
			newHeightAmount = 0.1f;
		}

		viveRootObject.transform.localPosition = new Vector3 (viveRootObject.transform.localPosition.x, newHeightAmount, viveRootObject.transform.localPosition.z);
		viveRootCurrentHeight = newHeightAmount;

	}

	/// <summary>
	/// Null until CheckDevice has taken a branch that assigns a rig.
	/// </summary>
	public GameObject GetActiveCameraRig() {
		return activeCameraRig;
	}


	public static bool IsOculusActive() {
		return oculusActive;
	}

	public static bool IsSteamActive() {
		return steamActive;
	}

	public static bool IsDaydreamActive() {
		return daydreamActive;
	}

	public static bool IsVRActive() {
		return steamActive || oculusActive || daydreamActive;
	}




	public static bool UseHandControllers() {
		// Reflects the last detection, or true after the Daydream branch has run.
		return handControllersConnected;
	}


}
