// Stand-in for the Unity player loop: the registry of scene objects, the order of MonoBehaviour
// messages, coroutines, Invoke, Destroy, Instantiate and scene loading, stepped by UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal class PendingInvoke
    {
        public MonoBehaviour owner;
        public string method;
        public float at, rate;
    }

    internal static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static int building;
        internal static bool quitting;
        internal static readonly List<Exception> errors = new List<Exception>();

        public static void Register(GameObject g) { objects.Add(g); }
        public static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.asset).ToArray(); }
        public static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }
        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            errors.Clear();
            building = 0;
        }

        // ---- messages ----
        static MethodInfo Find(Type t, string name)
        {
            Dictionary<string, MethodInfo> map;
            if (!methods.TryGetValue(t, out map)) methods[t] = map = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (!map.TryGetValue(name, out m))
            {
                for (Type s = t; s != null && m == null; s = s.BaseType)
                {
                    m = s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                }
                map[name] = m;
            }
            return m;
        }

        public static object Invoke(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        public static bool Call(Component c, string name, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            Invoke(c, name, arg);
            return true;
        }

        public static void Report(Exception e)
        {
            // What fails while everything is torn down at quit is not the game's play.
            if (quitting) return;
            errors.Add(e);
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
        }

        // ---- activation ----
        public static Dictionary<GameObject, bool> ActiveStates(GameObject root)
        {
            var d = new Dictionary<GameObject, bool>();
            foreach (GameObject g in root.Subtree(true)) d[g] = g.activeInHierarchy;
            return d;
        }

        public static void ActivationChanged(GameObject root, Dictionary<GameObject, bool> before)
        {
            if (building > 0) return;
            foreach (var kv in before)
            {
                GameObject g = kv.Key;
                bool now = g.activeInHierarchy;
                if (now == kv.Value) continue;
                foreach (Component c in g.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null || !b.IsAlive()) continue;
                    if (now)
                    {
                        if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
                        if (b.enabled && b.IsAlive() && g.activeInHierarchy) Call(b, "OnEnable");
                    }
                    else
                    {
                        if (b.awoken && b.enabled) Call(b, "OnDisable");
                        coroutines.RemoveAll(co => co.owner == b);
                    }
                }
            }
        }

        public static void ComponentAdded(Component c)
        {
            if (building > 0) return;
            var b = c as Behaviour;
            if (b != null && c.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.enabled && b.IsAlive()) Call(b, "OnEnable");
            }
        }

        // Awake and OnEnable for everything built while messages were held back.
        public static void Wake(IEnumerable<GameObject> list)
        {
            foreach (GameObject g in list.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null || b.awoken || !b.IsAlive()) continue;
                    b.awoken = true;
                    Call(b, "Awake");
                    if (b.enabled && b.IsAlive() && g.activeInHierarchy) Call(b, "OnEnable");
                }
            }
        }

        public static List<GameObject> Build(Action build)
        {
            int first = objects.Count;
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            return objects.Skip(first).ToList();
        }

        // ---- frame ----
        public static void Frame()
        {
            foreach (Behaviour b in Behaviours())
            {
                if (!b.started && b.Runs)
                {
                    b.started = true;
                    // A Start that yields runs as a coroutine.
                    var routine = Invoke(b, "Start", null) as IEnumerator;
                    if (routine != null) StartCoroutine((MonoBehaviour)b, routine, null);
                }
            }
            UnityHost.TouchPlayer();
            // FixedUpdate runs exactly once per frame here, after the Start calls and
            // UnityHost.TouchPlayer. Unity runs it zero or more times per frame, once for each
            // fixed timestep that has passed.
            foreach (Behaviour b in Behaviours()) if (b.started && b.Runs) Call(b, "FixedUpdate");
            foreach (Behaviour b in Behaviours()) if (b.started && b.Runs) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in Behaviours()) if (b.started && b.Runs) Call(b, "LateUpdate");
            RunCoroutines(true);
            DestroyDue();
        }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || g.asset) continue;
                foreach (Component c in g.components) if (c is Behaviour) list.Add((Behaviour)c);
            }
            return list;
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.at > Time.time + 1e-4f) continue;
                if (!i.owner.IsAlive()) { invokes.Remove(i); continue; }
                if (i.rate < 0) invokes.Remove(i); else i.at += Math.Max(i.rate, Time.deltaTime);
                Invoke(i.owner, i.method, null);
            }
        }

        public static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new PendingInvoke { owner = owner, method = method, at = Time.time + time, rate = rate });
        }

        // ---- coroutines ----
        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { owner = owner, root = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        public static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Advance(Coroutine co)
        {
            co.wait = null;
            co.endOfFrame = false;
            co.resumeAt = 0;
            co.frame = UnityHost.FrameCount;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                // The wait starts at the end of this frame, when the next frame's time begins, and
                // the coroutine resumes on the first frame after that time has passed.
                if (y is WaitForSeconds) co.resumeAt = Time.time + UnityHost.FrameTime + ((WaitForSeconds)y).seconds;
                else if (y is WaitForEndOfFrame) co.endOfFrame = true;
                else if (y is Coroutine || y is AsyncOperation) co.wait = y;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (!co.owner.IsAlive() || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (co.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && co.frame == UnityHost.FrameCount) continue;
                if (co.resumeAt > Time.time + 1e-4f) continue;
                if (co.wait is Coroutine && !((Coroutine)co.wait).done) continue;
                if (co.wait is AsyncOperation && !((AsyncOperation)co.wait).isDone) continue;
                Advance(co);
            }
        }

        // ---- destroy ----
        public static void Destroy(Object o, float t)
        {
            if (ReferenceEquals(o, null)) return;
            doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        static void DestroyDue()
        {
            foreach (var kv in doomed.ToArray())
            {
                if (kv.Value > Time.time + 1e-4f) continue;
                doomed.Remove(kv);
                DestroyNow(kv.Key);
            }
        }

        public static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            var g = o as GameObject;
            if (g != null)
            {
                foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
                return;
            }
            var comp = o as Component;
            if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
            o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var b = c as Behaviour;
            if (b != null && b.awoken && !b.destroyed)
            {
                if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            var m = c as MonoBehaviour;
            if (m != null)
            {
                coroutines.RemoveAll(co => co.owner == m);
                invokes.RemoveAll(i => i.owner == m);
            }
            c.destroyed = true;
        }

        // ---- scenes ----
        public static void LoadScene(Action build)
        {
            // In this stub the root objects not marked keep are destroyed, and the new scene is
            // built and woken, all within this call. Unity's SceneManager.LoadScene finishes its
            // load in the next frame.
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.destroyed && !g.asset && g.transform.parent == null && !g.keep) DestroyNow(g);
            }
            List<GameObject> made = Build(build);
            Time.levelLoadTime = Time.time;
            Wake(made);
        }

        // ---- instantiate ----
        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            List<GameObject> made = Build(() => Copy(go, map));
            GameObject copy = (GameObject)map[go];
            copy.name = go.name + "(Clone)";
            foreach (GameObject g in made) g.asset = false;
            foreach (Component c in made.SelectMany(g => g.components)) Remap(c, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (building == 0) Wake(made);
            return (Object)map[original];
        }

        static void Copy(GameObject from, Dictionary<object, object> map)
        {
            var to = new GameObject(from);
            map[from] = to;
            foreach (Component c in from.components)
            {
                var cc = (Component)c.ShallowCopy();
                cc.owner = to;
                var b = cc as Behaviour;
                if (b != null) { b.awoken = false; b.started = false; }
                to.components.Add(cc);
                map[c] = cc;
                if (c is Transform) { to.SetTransform((Transform)cc); ((Transform)cc).children = new List<Transform>(); }
            }
            foreach (Transform child in from.transform.children)
            {
                Copy(child.gameObject, map);
                var ct = ((GameObject)map[child.gameObject]).transform;
                ct.parentTransform = to.transform;
                to.transform.children.Add(ct);
            }
            to.transform.parentTransform = null;
        }

        // References into the copied tree point at the copy; lists, arrays and dictionaries are copied.
        static void Remap(Component c, Dictionary<object, object> map)
        {
            // The shallow copy carries over every field, public or private, and this walk remaps
            // each of them. Unity's Instantiate copies only serialized fields and leaves the
            // others as the constructor sets them.
            for (Type t = c.GetType(); t != typeof(Object) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "owner" || f.Name == "parentTransform" || f.Name == "children") continue;
                    object v = f.GetValue(c);
                    if (v == null) continue;
                    object nv = RemapValue(v, map);
                    if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
                }
            }
        }

        static object RemapValue(object v, Dictionary<object, object> map)
        {
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            var arr = v as Array;
            if (arr != null)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) { object e = copy.GetValue(i); if (e != null) copy.SetValue(RemapValue(e, map), i); }
                return copy;
            }
            var list = v as IList;
            if (list != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) copy.Add(e == null ? null : RemapValue(e, map));
                return copy;
            }
            var dict = v as IDictionary;
            if (dict != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry e in dict) copy.Add(RemapValue(e.Key, map), e.Value == null ? null : RemapValue(e.Value, map));
                return copy;
            }
            return v;
        }
    }
}
