// Stand-in for Unity's built-in components and assets: renderers and materials (stored colours,
// floats and textures; art is blank), lights, cameras, colliders and Physics (raycasts against box
// colliders, trigger and collision messages for the player's colliders), rigidbodies,
// audio (a source plays for its clip's length), Animator (parameters, states, registered events).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public enum RenderTextureFormat { ARGB32 }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        public bool Create() { return true; }
    }
    public class Sprite : Object { }
    public class Mesh : Object { public Vector2[] uv = new Vector2[0]; }
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub. Unity's Shader.Find returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            values = new Dictionary<string, object>(source.values);
        }

        /// <summary>
        /// In this stub this is true only for properties already set on this material. Unity
        /// answers from the properties the shader declares.
        /// </summary>
        public bool HasProperty(string p) { return values.ContainsKey(p); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { values["_MainTex_Offset"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", new Vector2(1, 1)); } set { values["_MainTex_Scale"] = value; } }
        public void SetTextureScale(string p, Vector2 s) { values[p + "_Scale"] = s; }
        public void SetTextureOffset(string p, Vector2 o) { values[p + "_Offset"] = o; }
        public bool SetPass(int pass) { return true; }
        T Get<T>(string p, T fallback) { object v; return values.TryGetValue(p, out v) && v is T ? (T)v : fallback; }
        public Color GetColor(string p) { object v; return values.TryGetValue(p, out v) && v is Color ? (Color)v : Color.white; }
        public void SetColor(string p, Color c) { values[p] = c; }
        public float GetFloat(string p) { object v; return values.TryGetValue(p, out v) && v is float ? (float)v : 0; }
        public void SetFloat(string p, float f) { values[p] = f; }
        public Texture GetTexture(string p) { object v; return values.TryGetValue(p, out v) ? v as Texture : null; }
        public void SetTexture(string p, Texture t) { values[p] = t; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool own;
        Material[] list;

        // The first read of material gives this renderer its own copy, as in Unity.
        public Material material
        {
            get
            {
                if (sharedMaterial == null) sharedMaterial = new Material((Shader)null);
                if (!own) { sharedMaterial = new Material(sharedMaterial); own = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; own = true; }
        }
        public Material[] materials
        {
            get { if (list == null) list = new[] { material }; return list; }
            set { list = value; if (value.Length > 0) material = value[0]; }
        }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        internal Vector3[] points = new Vector3[2];
        public void SetPositions(Vector3[] p) { points = (Vector3[])p.Clone(); }
    }
    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop do nothing in this stub. Unity's ParticleSystem starts and stops emitting.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
    public class ParticleEmitter : Component { public bool emit; }
    public class WindZone : Component { public float windMain, windTurbulence, windPulseMagnitude, windPulseFrequency; }
    public class Cloth : Component
    {
        public Vector3 externalAcceleration, randomAcceleration;
        public CapsuleCollider[] capsuleColliders = new CapsuleCollider[0];
        public void ClearTransformMotion() { }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture;
        /// <summary>
        /// Render draws nothing in this stub, so targetTexture is never written. Unity renders the
        /// camera's view into it.
        /// </summary>
        public void Render() { }
        // A plain pinhole projection onto a Screen-sized image.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = transform.InverseTransformPoint(p);
            float f = Screen.height / 2 / Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) * Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
            if (Mathf.Abs(v.z) < 1e-5f) return new Vector3(Screen.width / 2, Screen.height / 2, v.z);
            return new Vector3(Screen.width / 2 + v.x / v.z * f, Screen.height / 2 + v.y / v.z * f, v.z);
        }
    }

    // ---- physics ----
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one));
        }
        internal virtual bool Raycast(Ray ray, out float distance)
        {
            return BoxHit(ray, Vector3.zero, Vector3.one, out distance);
        }
        // Slab test in the collider's local space; the distance is measured in world space.
        internal bool BoxHit(Ray ray, Vector3 center, Vector3 size, out float distance)
        {
            distance = 0;
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float h = Math.Abs(size[i]) / 2;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -h || o[i] > h) return false;
                    continue;
                }
                float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < Math.Max(tmin, 0)) return false;
            distance = Math.Max(tmin, 0);
            return true;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds WorldBounds()
        {
            var corners = new List<Vector3>();
            for (int i = 0; i < 8; i++)
            {
                var c = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                corners.Add(transform.TransformPoint(center + Vector3.Scale(c, size)));
            }
            var min = new Vector3(corners.Min(p => p.x), corners.Min(p => p.y), corners.Min(p => p.z));
            var max = new Vector3(corners.Max(p => p.x), corners.Max(p => p.y), corners.Max(p => p.z));
            return new Bounds((min + max) / 2, max - min);
        }
        internal override bool Raycast(Ray ray, out float distance) { return BoxHit(ray, center, size, out distance); }
    }
    /// <summary>
    /// A capsule has no shape of its own in this stub. Raycasts use the base unit box and bounds
    /// use a box the size of the transform's scale, where Unity tests the capsule itself.
    /// </summary>
    public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2; public Vector3 center; }
    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        public Vector3 center;
        /// <summary>
        /// Always true in this stub. Unity reports whether the last Move touched ground below the
        /// controller.
        /// </summary>
        public bool isGrounded { get { return true; } }
        public Vector3 velocity { get; private set; }
        public bool Move(Vector3 motion)
        {
            // The transform moves by the full motion and never stops at or slides along colliders,
            // unlike Unity. velocity is that motion over this frame's deltaTime, or zero when
            // deltaTime is zero.
            transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            return true;
        }
        internal override Bounds WorldBounds()
        {
            return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2, height, radius * 2));
        }
    }

    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public Vector3 velocity, angularVelocity;
        public float mass = 1;
        /// <summary>
        /// Both methods ignore the force mode and add the value over mass straight to the velocity;
        /// AddForceAtPosition also ignores the point. Unity does this only for ForceMode.Impulse.
        /// It scales Force and Acceleration by the time step, turns an off-centre point into
        /// torque, and applies torque through the inertia tensor.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode = ForceMode.Force) { velocity += f / mass; }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { angularVelocity += t / mass; }
    }

    public class HingeJoint : Component { }

    public class Collision
    {
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        static IEnumerable<Collider> Live()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float d;
                if (c.Raycast(ray, out d) && d <= best)
                {
                    best = d;
                    found = true;
                    hit = new RaycastHit { collider = c, point = ray.GetPoint(d) };
                }
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        internal static void Clear() { touching.Clear(); }

        // Trigger and collision messages between the player's colliders and the rest.
        internal static void Step()
        {
            // Only contacts between colliders under the object tagged Player and every other
            // enabled collider are found here, by axis-aligned world bounds, with no Rigidbody
            // needed. Unity reports contacts between any colliders and needs a Rigidbody on at
            // least one side.
            Collider[] all = Live().ToArray();
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            var mine = all.Where(c => player != null && c.transform.IsChildOf(player.transform)).ToArray();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider a in mine)
            {
                Bounds ab = a.WorldBounds();
                foreach (Collider b in all)
                {
                    if (mine.Contains(b) || !ab.Intersects(b.WorldBounds())) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!touching.Contains(pair)) Send(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                    else Send(a, b, trigger ? "OnTriggerStay" : "OnCollisionStay");
                }
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
            {
                if (pair.Key.IsAlive() && pair.Value.IsAlive())
                {
                    Send(pair.Key, pair.Value, pair.Key.isTrigger || pair.Value.isTrigger ? "OnTriggerExit" : "OnCollisionExit");
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send(Collider a, Collider b, string message)
        {
            bool collision = message.StartsWith("OnCollision");
            Deliver(a, collision ? (object)new Collision { collider = b } : b, message);
            Deliver(b, collision ? (object)new Collision { collider = a } : a, message);
        }

        static void Deliver(Collider to, object arg, string message)
        {
            var targets = new List<GameObject> { to.gameObject };
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) targets.Add(body.gameObject);
            foreach (GameObject g in targets)
            {
                foreach (Component c in g.components.ToArray())
                {
                    var m = c as MonoBehaviour;
                    if (m != null && m.Runs) Engine.Call(m, message, arg);
                }
            }
        }
    }

    // ---- audio ----
    // The audio clock runs with the frames here.
    public static class AudioSettings
    {
        public static double dspTime { get { return Time.time; } }
    }

    public class AudioClip : Object
    {
        public float length = 1;
        /// <summary>
        /// Every clip reports 44100 here, whatever its data. Unity gives the clip's own sample
        /// rate.
        /// </summary>
        public int frequency { get { return 44100; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, playOnAwake = true;
        float startedAt = -1, length;
        bool paused;
        float pausedAt;

        void Awake() { if (playOnAwake && clip != null) Play(); }

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0 || paused || !isActiveAndEnabled) return false;
                return loop || Time.time - startedAt < length;
            }
        }
        public float time
        {
            get { return startedAt < 0 ? 0 : paused ? pausedAt : (Time.time - startedAt) % Math.Max(length, 1e-3f); }
            set { startedAt = Time.time - value; }
        }

        public void Play()
        {
            if (clip == null) return;
            length = clip.length / Math.Max(Math.Abs(pitch), 0.01f);
            startedAt = Time.time;
            paused = false;
            UnityHost.Media("audio", gameObject, "play " + clip.name);
        }
        public int timeSamples
        {
            get { return (int)(time * (clip != null ? clip.frequency : 44100)); }
            set { time = value / (float)(clip != null ? clip.frequency : 44100); }
        }
        // Starts at the given time of the audio clock, AudioSettings.dspTime.
        public void PlayScheduled(double at) { PlayDelayed((float)(at - AudioSettings.dspTime)); }
        public void PlayDelayed(float delay)
        {
            Play();
            startedAt += delay;
        }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
        public void PlayOneShot(AudioClip c, float scale)
        {
            if (c != null) UnityHost.Media("audio", gameObject, "one-shot " + c.name);
        }
        public void Stop()
        {
            if (startedAt >= 0 && isPlaying) UnityHost.Media("audio", gameObject, "stop " + (clip != null ? clip.name : ""));
            startedAt = -1;
        }
    }
    // ---- animation ----
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string state;
        internal float start, stateLength;
        public bool IsName(string n) { return state == n || (state != null && state.EndsWith("." + n)); }
        public float normalizedTime { get { return stateLength <= 0 ? 1 : (Time.time - start) / stateLength; } }
    }

    internal class AnimationEvent
    {
        public string trigger, method, state;
        public float delay;
    }

    public class Animator : Behaviour
    {
        internal Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        internal string state = "";
        internal float stateStart, stateLength = 1, scrubbedTo;
        List<KeyValuePair<float, string>> due = new List<KeyValuePair<float, string>>();
        public RuntimeAnimatorController runtimeAnimatorController;

        void Update()
        {
            foreach (var kv in due.ToArray())
            {
                if (kv.Key > Time.time + 1e-4f) continue;
                due.Remove(kv);
                gameObject.SendMessage(kv.Value, null, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Enabling enters the default state: its events are registered under "".
        void OnEnable() { Fire(""); }

        void Fire(string key)
        {
            foreach (AnimationEvent e in events.Where(e => e.trigger == key))
            {
                if (e.state != null) { state = e.state; stateStart = Time.time; stateLength = e.delay; }
                if (e.method != null) due.Add(new KeyValuePair<float, string>(Time.time + e.delay, e.method));
            }
        }

        /// <summary>
        /// A trigger stays true in parameters here, so GetBool on its name keeps returning true.
        /// Unity clears a trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string n)
        {
            parameters[n] = true;
            UnityHost.Media("animator", gameObject, "trigger " + n);
            Fire(n);
        }
        public void SetBool(string n, bool v)
        {
            parameters[n] = v;
            UnityHost.Media("animator", gameObject, n + " = " + v);
            Fire(n + "=" + v);
        }
        public bool GetBool(string n) { object v; return parameters.TryGetValue(n, out v) && v is bool && (bool)v; }
        public void SetInteger(string n, int v) { parameters[n] = v; UnityHost.Media("animator", gameObject, n + " = " + v); Fire(n + "=" + v); }
        /// <summary>
        /// The layer argument is ignored, and one state is kept for the whole Animator. Unity keeps
        /// a state for each layer.
        /// </summary>
        public void Play(string s, int layer, float normalizedTime)
        {
            // A state played again at a point in it (a scrub) is not logged again.
            if (state != s || (normalizedTime == 0 && scrubbedTo != 0)) UnityHost.Media("animator", gameObject, "play " + s);
            scrubbedTo = normalizedTime;
            state = s;
            stateStart = Time.time - normalizedTime * stateLength;
            Fire(s);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { state = state, start = stateStart, stateLength = stateLength };
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
    public class ScriptableObject : Object { }

    public class Animation : Behaviour { }
}
