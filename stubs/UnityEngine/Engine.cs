// Stand-in for the Unity player loop (headless engine stand-in): frames, lifecycle calls, destroys, scene loads, and Instantiate's copier.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Action> later = new List<Action>();
        internal static int frameCount;

        public static event Action<float> Tweens;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string ActiveSceneName = "";
        public static string PendingScene;
        public static bool QuitRequested;
        public static IEnumerable<GameObject> Roots { get { return roots.Where(r => !r.destroyed).ToArray(); } }

        /// <summary>Runs the action in the next frame, after the coroutines: an SDK's callback that comes later.</summary>
        public static void NextFrame(Action action) { later.Add(action); }

        /// <summary>
        /// Each frame runs Start, Update, coroutines, NextFrame actions and tweens, then destroys
        /// and scene loads; Unity's loop also calls FixedUpdate, LateUpdate and rendering
        /// callbacks, which this loop does not call.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            var due = later.ToArray();
            later.Clear();
            // deltaTime is a fixed step of one over targetFrameRate, or 1/60 when that is zero or
            // less, where Unity measures the real time between frames; at targetFrameRate 30 each
            // frame adds about 0.0333 to Time.time.
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.time += Time.deltaTime;
            foreach (var b in behaviours.ToArray())
                if (b.startQueued && b.on && !b.destroyed) { b.startQueued = false; b.started = true; var r = Call(b, "Start") as IEnumerator; if (r != null) b.StartCoroutine(r); }
            foreach (var b in behaviours.ToArray())
                if (b.started && b.on && !b.destroyed) Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (var a in due)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            if (Tweens != null)
                try { Tweens(Time.deltaTime); } catch (Exception e) { Debug.LogException(e); }
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (PendingScene != null)
            {
                var scene = PendingScene;
                PendingScene = null;
                foreach (var r in Roots) if (!r.keep) DestroyNow(r);
                ActiveSceneName = scene;
                Action build;
                if (Scenes.TryGetValue(scene, out build)) build();
                else Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings");
            }
            Input.EndFrame();
        }

        /// <summary>Plays frames for the given seconds of game time.</summary>
        public static void Play(float seconds)
        {
            int n = (int)Math.Round(seconds * (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        public static void Broadcast(string method, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, method, args);
        }

        /// <summary>Destroys every object and forgets the scene state (tests).</summary>
        public static void Reset()
        {
            foreach (var r in Roots) DestroyNow(r);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear(); later.Clear();
            PendingScene = null; QuitRequested = false; Time.time = 0;
        }

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var key = b.GetType().FullName + "." + name + args.Length;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        /// <summary>Brings every behaviour under go in line with its active state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject go, bool children = true)
        {
            if (go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
                if (b.destroyed) continue;
                bool on = active && b.enabled;
                if (on && !b.on)
                {
                    b.on = true;
                    if (!b.started) b.startQueued = true;
                    Call(b, "OnEnable");
                }
                else if (!on && b.on)
                {
                    b.on = false;
                    if (!active) b.StopAllCoroutines();
                    Call(b, "OnDisable");
                }
            }
            if (children)
                foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var go = o as GameObject;
            if (go != null)
            {
                foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.m_parent != null) go.transform.m_parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (o is Component) DestroyComponent((Component)o);
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null)
            {
                b.StopAllCoroutines();
                if (b.on) { b.on = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }
    }

    /// <summary>
    /// Copies a hierarchy as Instantiate does: the engine's components whole, the game's public and
    /// [SerializeField] fields; references into the copied hierarchy point at their copies.
    /// </summary>
    static class Cloner
    {
        static readonly Assembly engine = typeof(Cloner).Assembly;

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var copy = Build(src, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), map);
            return copy;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var st = src.transform;
            var t = (Transform)Activator.CreateInstance(st.GetType());
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            var sr = st as RectTransform;
            if (sr != null) { ((RectTransform)t).sizeDelta = sr.sizeDelta; ((RectTransform)t).pivot = sr.pivot; }
            var go = new GameObject(src.name, t);
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[st] = t;
            if (parent != null) { t.m_parent = parent; parent.children.Add(t); }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                go.AddCloned(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (var child in st.children) Build(child.gameObject, t, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = t.Assembly == engine || f.IsDefined(typeof(CompilerGeneratedAttribute), false) && !(src is Component)
                        || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
                    if (serialized) f.SetValue(dst, Copy(f.GetValue(src), map));
                }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object m;
            if (map.TryGetValue(v, out m)) return m;
            if (v is Object) return v;
            var type = v.GetType();
            // Delegates are kept, and those whose target lies in the copied hierarchy are rebound
            // to the copy; Unity does not serialize plain delegate fields, so its clone does not
            // carry them.
            if (v is Delegate)
            {
                Delegate result = null;
                foreach (var d in ((Delegate)v).GetInvocationList())
                {
                    var target = d.Target == null ? null : Copy(d.Target, map);
                    result = Delegate.Combine(result, target == d.Target ? d : Delegate.CreateDelegate(type, target, d.Method));
                }
                return result;
            }
            if (v is Array)
            {
                var a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map), i);
                return a;
            }
            if (v is IList && type.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) l.Add(Copy(x, map));
                return l;
            }
            if (type.Assembly == engine || type.IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                var o = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                map[v] = o;
                CopyFields(v, o, type, map);
                return o;
            }
            // Any other reference, such as an instance of the game's own [Serializable] class, is
            // shared with the source, while Unity copies such fields by value into the clone.
            return v;
        }
    }
}
