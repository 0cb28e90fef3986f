// Stand-in for the Google VR SDK (GvrController, GvrConnectionState, GvrViewer,
// GvrPointerInputModule). The Daydream controller's buttons and connection are set by the host
// (UnityHost buttons "Gvr.Click" and "Gvr.App", UnityHost.ControllerState).
using UnityEngine;

public enum GvrConnectionState { Disconnected, Connected }

public static class GvrController
{
    public static GvrConnectionState State { get { return UnityHost.ControllerState; } }
    public static bool ClickButton { get { return UnityHost.IsHeld("Gvr.Click"); } }
    public static bool ClickButtonDown { get { return UnityHost.IsDown("Gvr.Click"); } }
    public static bool AppButtonDown { get { return UnityHost.IsDown("Gvr.App"); } }
}

public class GvrViewer : MonoBehaviour
{
    static GvrViewer instance;
    public static GvrViewer Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("GvrViewerMain").AddComponent<GvrViewer>();
            return instance;
        }
    }
    public void Recenter() { Debug.Log("GvrViewer: recentered"); }
}

public class GvrPointerInputModule : UnityEngine.EventSystems.BaseInputModule { }
