// Stand-in for the Oculus Utilities (OVRInput, OVRManager, OVRPose) and the Oculus spatializer
// (OSPAudioSource). No Oculus headset or controller is present: input reads nothing.
using System;
using UnityEngine;

public static class OVRInput
{
    public enum Controller { None, Gamepad, Active }
    public enum Button
    {
        None, One, Two, Three, Four, Start, Back, PrimaryShoulder, SecondaryShoulder,
        PrimaryThumbstick, SecondaryThumbstick, DpadUp, DpadDown, DpadLeft, DpadRight
    }
    public enum Axis1D { PrimaryIndexTrigger, SecondaryIndexTrigger }
    public enum Axis2D { PrimaryThumbstick, SecondaryThumbstick }

    public static bool Get(Button b, Controller c = Controller.Active) { return false; }
    public static bool GetDown(Button b, Controller c = Controller.Active) { return false; }
    public static float Get(Axis1D a, Controller c = Controller.Active) { return 0; }
    public static Vector2 Get(Axis2D a, Controller c = Controller.Active) { return Vector2.zero; }
    public static Controller GetActiveController() { return Controller.None; }
}

public struct OVRPose
{
}

public class OVRDisplay
{
    public event Action RecenteredPose;
}

public class OVRInputManager { }

public class OVRManager : MonoBehaviour
{
    // No headset: the manager's input and display are absent, as with no Oculus runtime.
    public static OVRInputManager input { get { return null; } }
    public static OVRDisplay display { get; } = new OVRDisplay();
    public static bool isHmdPresent { get { return false; } }
}

public class OSPAudioSource : MonoBehaviour
{
    public void Play()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null) source.Play();
    }
}
