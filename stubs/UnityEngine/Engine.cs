// Stand-in for the Unity engine (not Unity's code): the host side. Engine runs the frame loop
// (Start, FixedUpdate, contacts, mouse messages, Update, coroutines, LateUpdate, destroys, scene
// switches), takes the host's mouse and Escape presses, builds the scenes that the host registered
// and keeps what the player would see and hear in Engine.Shown. Time, Input, Application, Debug,
// Resources and the coroutine yield types are here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// FixedUpdate runs exactly once per Step with this same step, unlike Unity, where fixed
        /// updates can run zero or several times in one rendered frame.
        /// </summary>
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<Component> building;
        static string pendingScene;
        static int order;
        static GameObject hovered;
        internal static int frame;
        internal static double now;
        internal static string activeScene = "";
        internal static string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin");

        /// <summary>What the player would see and hear, in order: scene switches, animations, clips.</summary>
        public static readonly List<string> Shown = new List<string>();
        /// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Show(string what) { Shown.Add(what); }

        /// <summary>A fresh engine: every object, scene, coroutine, input and time value gone.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear(); components.Clear(); pendingDestroy.Clear(); coroutines.Clear(); loads.Clear();
            scenes.Clear(); Shown.Clear(); Errors.Clear();
            building = null; pendingScene = null; hovered = null;
            frame = 0; now = 0; order = 0; activeScene = "";
            Input.Reset(); Resources.cache.Clear(); Camera.all.Clear(); Physics2D.touching.Clear();
            Random.InitState(Environment.TickCount);
        }

        public static void SetPersistentDataPath(string path) { dataPath = path; }

        /// <summary>What a scene holds: the host's builder runs when the scene is loaded.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Takes the object out of the scene as a prefab asset: never updated or hit, kept
        /// over scene switches; Instantiate makes live copies of it.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.isAsset = true;
            return go;
        }

        // ---- the frame loop ----

        public static void Step()
        {
            if (pendingScene != null) DoLoad();
            frame++;
            now = frame * (double)FrameTime;
            foreach (Component c in Live()) if (c is MonoBehaviour mb && mb.awoken && !mb.started && mb.enabled && Active(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            Call("FixedUpdate");
            RunCoroutines(true);
            Physics2D.Contacts();
            MouseMessages();
            Call("Update");
            RunCoroutines(false);
            Call("LateUpdate");
            foreach (AsyncOperation op in loads.ToList()) op.Advance();
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            if (pendingScene != null) DoLoad();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 120f)
        {
            int n = (int)Math.Round(maxSeconds / FrameTime);
            for (int i = 0; i < n; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        // ---- the host's input ----

        public static void PressAt(Vector3 world)
        {
            MoveTo(world);
            Input.held = true;
            Input.downFrame = frame + 1;
        }
        public static void MoveTo(Vector3 world) { Input.mousePosition = Camera.main.WorldToScreenPoint(world); }
        public static void Release()
        {
            Input.held = false;
            Input.upFrame = frame + 1;
        }
        public static void PressEscape() { Input.escapeFrame = frame + 1; }

        /// <summary>Where a tap on the named object lands: its collider's centre, or its position.</summary>
        public static Vector3 PointOn(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null) throw new ArgumentException("no active object named " + name);
            Collider2D c = go.GetComponent<Collider2D>();
            return c != null ? c.transform.TransformPoint(c.offset) : go.transform.position;
        }

        /// <summary>Press, one frame, release, one frame.</summary>
        public static void Tap(Vector3 world)
        {
            PressAt(world); Step();
            Release(); Step();
        }
        public static void Tap(string name) { Tap(PointOn(name)); }

        /// <summary>Press on from, move to to over the given frames, release there.</summary>
        public static void Drag(Vector3 from, Vector3 to, int frames = 10)
        {
            PressAt(from); Step();
            for (int i = 1; i <= frames; i++) { MoveTo(Vector3.Lerp(from, to, i / (float)frames)); Step(); }
            Release(); Step();
        }

        // ---- objects and messages ----

        internal static void Register(GameObject go)
        {
            go.order = ++order;
            objects.Add(go);
        }

        internal static void AddComponent(Component c)
        {
            c.order = ++order;
            components.Add(c);
            if (building != null) building.Add(c);
            else if (c.gameObject.activeInHierarchy) Wake(c);
        }

        static bool Active(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy; }
        static List<Component> Live() { return components.Where(c => !c.destroyed).ToList(); }

        static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is Camera cam) Camera.all.Add(cam);
            Send(c, "Awake");
            if (c is Behaviour b && b.enabled && Active(c)) Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (!c.awoken) Wake(c);
                else if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c.awoken && c is Behaviour b && b.enabled) Send(c, "OnDisable");
                StopCoroutines(r => r.owner == c);
            }
        }

        static void Call(string message)
        {
            foreach (Component c in Live())
                if (c is MonoBehaviour mb && mb.started && mb.enabled && Active(mb)) Send(mb, message);
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        /// <summary>Sends a message to one component; a method that returns IEnumerator runs as a
        /// coroutine. Exceptions are logged and kept in Errors.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m == null || c.destroyed) return;
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator e) Engine.StartCoroutine((MonoBehaviour)c, e, null);
            }
            catch (TargetInvocationException ex) { Fail(ex.InnerException); }
        }

        /// <summary>Contacts reach disabled scripts too, as in Unity; mouse messages only enabled ones.</summary>
        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            bool contact = message.StartsWith("On") && message.Contains("2D");
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb && (mb.enabled || contact) && Active(mb)) Send(mb, message, args);
        }

        internal static void Fail(Exception ex)
        {
            Errors.Add(ex);
            Console.Error.WriteLine(ex);
        }

        static void MouseMessages()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            // Only OnMouseEnter, OnMouseExit and OnMouseDown are sent here; OnMouseUp,
            // OnMouseDrag, OnMouseOver and OnMouseUpAsButton never arrive, unlike Unity, which
            // sends them.
            Collider2D top = Physics2D.Hits(cam.ScreenToWorldPoint(Input.mousePosition)).FirstOrDefault();
            GameObject over = top?.gameObject;
            if (hovered != over)
            {
                if (hovered != null) SendToObject(hovered, "OnMouseExit");
                hovered = over;
                if (over != null) SendToObject(over, "OnMouseEnter");
            }
            if (over != null && Input.GetMouseButtonDown(0)) SendToObject(over, "OnMouseDown");
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform t in go.transform.Subtree().Reverse())
                {
                    GameObject g = t.gameObject;
                    bool active = g.activeInHierarchy;
                    foreach (Component c in g.components.ToList()) DestroyComponent(c, active);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentValue?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.awoken && active && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            if (c.awoken) Send(c, "OnDestroy");
            StopCoroutines(r => r.owner == c);
            c.destroyed = true;
            components.Remove(c);
            if (c is Camera cam) Camera.all.Remove(cam);
        }

        // ---- Instantiate: copies the hierarchy and its components' serialized fields; references
        // inside the copy point at the copy ----

        /// <summary>Without a parent the copy is a root where the original stands; with one, it
        /// keeps the original's local place under that parent.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Instantiate: not a GameObject or Component");
            var map = new Dictionary<Object, Object>();
            List<Component> outer = building;
            building = new List<Component>();
            GameObject copy = CopyTree(source, parent, map);
            copy.name = source.name + "(Clone)";
            if (parent == null)
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            List<Component> made = building;
            building = outer;
            if (building != null) building.AddRange(made);
            else foreach (Component c in made) if (Active(c)) Wake(c);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            map[source] = go;
            go.activeSelfValue = source.activeSelfValue;
            go.tag = source.tag;
            if (source.transform is RectTransform) go.AddComponent<RectTransform>();
            Transform t = go.transform;
            map[source.transform] = t;
            if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, t, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly || !(from is MonoBehaviour);
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = engineType || (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField));
                    if (!serialized || f.IsInitOnly || !Copyable(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// Only value types, strings, engine objects and arrays or Lists of them are copied; a
        /// field holding a serializable class keeps its constructor default in the copy, unlike
        /// Unity, which copies such fields too.
        /// </summary>
        static bool Copyable(Type t)
        {
            if (t.IsArray) return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!Active(owner))
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToList()) { c.finished = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Fail(ex); StopCoroutines(r => r == c); return; }
                if (c.finished) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { StopCoroutines(r => r == c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.waitFrame = frame;
                if (y is WaitForSeconds w) c.waitUntil = now + w.seconds;
                return;
            }
        }

        static void RunCoroutines(bool fixedPhase)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.finished) continue;
                if (!Active(c.owner)) { StopCoroutines(r => r == c); continue; }
                if (Ready(c, fixedPhase)) Advance(c);
            }
        }

        static bool Ready(Coroutine c, bool fixedPhase)
        {
            object w = c.wait;
            if (w is WaitForFixedUpdate != fixedPhase) return false;
            switch (w)
            {
                case WaitForSeconds s: return frame > c.waitFrame && now + 1e-9 >= c.waitUntil;
                case Coroutine other: return other.finished;
                case AsyncOperation op: return op.isDone;
                default: return frame > c.waitFrame;
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name) { pendingScene = name; }

        static void DoLoad()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keptOnLoad && !g.isAsset).ToList())
                DestroyNow(go);
            activeScene = name;
            Show("scene " + name);
            building = new List<Component>();
            try
            {
                // A name that was never registered still switches scenes, destroying the old roots
                // and leaving an empty scene, unlike Unity, which refuses to load a scene missing
                // from the build.
                if (scenes.TryGetValue(name, out Action build)) build();
            }
            finally
            {
                List<Component> made = building;
                building = null;
                foreach (Component c in made) if (Active(c)) Wake(c);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always 0.02, unlike Unity, where deltaTime follows the real frame rate.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)Engine.now; } }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static bool held;
        internal static int downFrame = -1, upFrame = -1, escapeFrame = -1;
        public static Vector3 mousePosition { get; internal set; }

        internal static void Reset()
        {
            held = false; downFrame = upFrame = escapeFrame = -1; mousePosition = Vector3.zero;
        }
        /// <summary>
        /// Only button 0 is ever reported; any other button gives false, unlike Unity, which
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Engine.frame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Engine.frame; }
        public static bool GetMouseButton(int button) { return button == 0 && (held || downFrame == Engine.frame); }
        /// <summary>
        /// Only Escape is ever reported as pressed; every other key gives false here.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && escapeFrame == Engine.frame; }
    }

    public enum RuntimePlatform { WindowsEditor = 7, LinuxPlayer = 13, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Whatever path the host set, by default a folder under the system temp directory, rather
        /// than the per-app folder Unity gives.
        /// </summary>
        public static string persistentDataPath { get { return Engine.dataPath; } }
        /// <summary>
        /// Always LinuxPlayer, so code that runs only on Android never runs here.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>The art and sound are missing: each asset is a blank placeholder named after the
    /// last part of its path, the same object on every load.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (!cache.TryGetValue(path, out Object asset))
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                // A path that names no asset still yields a placeholder here, unlike Unity, where
                // Resources.Load returns null for a missing asset.
                if (typeof(T) == typeof(AudioClip)) asset = AudioClip.Create(name, AudioClip.PlaceholderFrequency, 1, AudioClip.PlaceholderFrequency, false);
                else if (typeof(T) == typeof(Sprite)) asset = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
                else asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = name;
                cache[path] = asset;
            }
            return asset as T;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;
        internal bool finished;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AndroidJavaClass : IDisposable
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        // There is no Java side here; the calls run only on Android, which this is not.
        public T CallStatic<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(className + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) { throw new PlatformNotSupportedException(className + "." + methodName); }
        public void Dispose() { }
    }
}
