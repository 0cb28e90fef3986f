// Stand-ins for the smaller Unity modules the scripts use: UnityEngine.UI (Text, Image, Graphic),
// UnityEngine.EventSystems (ExecuteEvents calls an interface on each component that has it),
// UnityEngine.Audio (mixers and snapshots keep their values), UnityEngine.VR, UnityEngine.Rendering
// and UnityEngine.Events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public class BaseEventData { }
    public class UIBehaviour : MonoBehaviour { }
    public abstract class BaseInputModule : UIBehaviour { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.components.OfType<T>().Where(c => c is Behaviour ? ((Behaviour)(object)c).isActiveAndEnabled : ((Component)(object)c).IsAlive()).ToArray();
            foreach (T h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
            return handlers.Length > 0;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
    }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        public string text = "";
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        /// <summary>
        /// The empty body leaves the RectTransform's size as it was. Unity resizes the
        /// RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }
}

namespace UnityEngine
{
    // Immediate-mode drawing: nothing is drawn.
    public static class GL
    {
        public const int QUADS = 7;
        public static void InvalidateState() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Color(Color c) { }
        public static void Begin(int mode) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void End() { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal Dictionary<string, float> values = new Dictionary<string, float>();
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
        /// <summary>
        /// Any name is stored and true is always returned. Unity returns false, and changes
        /// nothing, for a name that is not an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            UnityHost.Media("mixer", null, name + " = " + value);
            return true;
        }
        internal AudioMixerSnapshot current;
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        public void TransitionTo(float seconds)
        {
            // Going again to the snapshot the mixer is at changes nothing.
            if (audioMixer != null && audioMixer.current == this) return;
            if (audioMixer != null) audioMixer.current = this;
            UnityHost.Media("snapshot", null, name + " over " + seconds + "s");
        }
    }
}

namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static float renderScale = 1;
    }
    public static class InputTracking
    {
        public static void Recenter() { UnityHost.Media("vr", null, "recenter"); }
    }
}

namespace UnityEngine.Rendering
{
    public class CommandBuffer { }
}

namespace UnityEngine.Events
{
    // Only the namespace is used.
    public delegate void UnityAction();
}
