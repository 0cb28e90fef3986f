// Stand-in for the SteamVR plugin (SteamVR_Controller, SteamVR_ControllerManager,
// SteamVR_TrackedObject, SteamVR_Render, SteamVR_Skybox, SteamVR_Utils) and Valve.VR (OpenVR,
// CVRCompositor, EVRButtonId). No OpenVR headset is present.
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum EVRButtonId { k_EButton_Axis0 = 32 }

    public class CVRCompositor
    {
        public void FadeToColor(float seconds, float r, float g, float b, float a, bool background) { }
        public void FadeGrid(float seconds, bool fadeIn) { }
    }

    public static class OpenVR
    {
        public static bool IsHmdPresent() { return false; }
        public static CVRCompositor Compositor { get { return null; } }
    }
}

public class SteamVR_Controller
{
    public static class ButtonMask
    {
        public const ulong ApplicationMenu = 1ul << 1;
        public const ulong Grip = 1ul << 2;
        public const ulong Touchpad = 1ul << 32;
    }

    public class Device
    {
        /// <summary>
        /// In this stub every press and hair-trigger query gives false and GetAxis gives zero,
        /// whatever the index. SteamVR reads them from the tracked controller.
        /// </summary>
        public bool GetPress(ulong button) { return false; }
        public bool GetPressDown(ulong button) { return false; }
        public bool GetPressUp(ulong button) { return false; }
        public bool GetHairTrigger() { return false; }
        public bool GetHairTriggerDown() { return false; }
        public bool GetHairTriggerUp() { return false; }
        public Vector2 GetAxis(Valve.VR.EVRButtonId id) { return Vector2.zero; }
    }

    public static Device Input(int index) { return new Device(); }
}

public class SteamVR_ControllerManager : MonoBehaviour
{
    public GameObject left, right;
    public bool[] Connected = new bool[16];
}

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex { None = -1 }
    public EIndex index = EIndex.None;
}

public static class SteamVR_Render
{
    public static bool pauseRendering;
}

public static class SteamVR_Skybox
{
    public static void SetOverride(Texture front, Texture back, Texture left, Texture right, Texture top, Texture bottom) { }
}

public static class SteamVR_Utils
{
    public delegate void Handler(params object[] args);

    public static class Event
    {
        static readonly Dictionary<string, Handler> handlers = new Dictionary<string, Handler>();
        public static void Listen(string message, Handler action)
        {
            Handler h;
            handlers[message] = handlers.TryGetValue(message, out h) ? h + action : action;
        }
        public static void Remove(string message, Handler action)
        {
            Handler h;
            if (handlers.TryGetValue(message, out h)) handlers[message] = h - action;
        }
    }
}
