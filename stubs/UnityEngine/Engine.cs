// Not a Unity type: the host-facing driver of the plain engine stand-in. It keeps the objects,
// calls the scripts' messages, runs coroutines, frames, deferred destroys, scene switches and
// resources, and lets the host (example/, tests) feed input and build scenes and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // awoken, not destroyed
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(string name, AsyncOperation op)> pendingScenes = new List<(string, AsyncOperation)>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int hold, frameCount;
        internal static int screenWidth = 1080, screenHeight = 1920;

        /// <summary>Called (inside a Hold) to build a scene, with the name as the code asked for it:
        /// compare it ignoring case ("Ingame" and "InGame" are one scene).</summary>
        public static Action<string> SceneBuilder;
        public static string ActiveScene { get; private set; } = "";
        /// <summary>Exceptions thrown by scripts: logged to stderr and kept here (the engine goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Tests: rethrow script exceptions instead of logging them.</summary>
        public static bool ThrowOnError;
        public static int FrameCount => frameCount;

        // ---- paths --------------------------------------------------------------------------
        static string dataPath, persistentPath, resourcesFolder;

        /// <summary>Application.dataPath: by default the "Assets" folder found walking up from the
        /// current directory (then from the program's folder).</summary>
        public static string DataPath { get => dataPath ??= FindAssets(); set => dataPath = value; }
        /// <summary>Application.persistentDataPath (created on use); by default outside the repo.</summary>
        public static string PersistentDataPath
        {
            get
            {
                persistentPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "watertruck-host");
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; PlayerPrefs.Unload(); }
        }
        /// <summary>Where Resources.Load looks for text files; by default DataPath/Resources.</summary>
        public static string ResourcesFolder { get => resourcesFolder ?? Path.Combine(DataPath, "Resources"); set => resourcesFolder = value; }

        static string FindAssets()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        // ---- host setup -----------------------------------------------------------------------
        /// <summary>While held, no Awake/OnEnable is sent; on release every live object is brought
        /// up to date (as a scene load does). Build scenes and prefabs inside one.</summary>
        public static IDisposable Hold() { hold++; return new Releaser(); }
        sealed class Releaser : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return;
                done = true;
                if (--hold == 0) foreach (var g in objects.ToArray()) if (g.tr.parentT is null) Refresh(g);
            }
        }

        /// <summary>Makes go (and all under it) a prefab: no longer live, found by Resources.Load(path).</summary>
        public static GameObject RegisterPrefab(string path, GameObject go)
        {
            MakePrefab(go);
            if (path != null) resources[path] = go;
            return go;
        }
        /// <summary>A prefab with no resource path (e.g. one a scene component's field points at).</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            if (!(go.tr.parentT is null)) go.tr.SetParent(null, true);
            go.isPrefab = true;
            Refresh(go);
            return go;
        }
        /// <summary>Any asset (Sprite, AudioClip, TextAsset...) for Resources.Load; a GameObject becomes a prefab.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject g) RegisterPrefab(path, g);
            else resources[path] = asset;
        }

        public static void SetScreen(int width, int height) { screenWidth = width; screenHeight = height; }
        public static void Seed(int seed) => Random.InitState(seed);

        /// <summary>Moves the mouse; button 0..2 goes down or up (GetMouseButtonDown/Up true for the
        /// next frame only); button -1 only moves.</summary>
        public static void SetMouse(Vector3 position, int button, bool down) => Input.Set(position, button, down);
        public static void SetScroll(Vector2 delta) => Input.scroll = delta;
        public static void SetTouches(params Touch[] touches) => Input.touchList = touches ?? new Touch[0];

        /// <summary>OnMouseDown/Enter/Exit/Up (or any name) to go's enabled scripts, as a pointer over
        /// its collider would; false (nothing sent) if go is inactive or its layer is masked out of
        /// Camera.main.eventMask (or there is no camera).</summary>
        public static bool SendMouse(GameObject go, string message)
        {
            if (!go || !go.activeInHierarchy || !go.Live) return false;
            var cam = Camera.main;
            if (!cam || (cam.eventMask & (1 << go.layer)) == 0) return false;
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb && mb.isOn) Call(mb, message);
            return true;
        }
        /// <summary>Calls the method on every script of an active go (enabled or not).</summary>
        public static void SendMessage(GameObject go, string name, params object[] args)
        {
            if (!go || !go.activeInHierarchy || !go.Live) return;
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, name, args ?? new object[0]);
        }
        public static void OnApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.isOn) Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>Live objects of a type (GameObjects or components), on active objects unless asked.</summary>
        public static List<T> FindAll<T>(bool includeInactive = false) => new List<T>(Live<T>(includeInactive));

        internal static IEnumerable<T> Live<T>(bool includeInactive)
        {
            foreach (var g in objects.ToArray())
            {
                if (g.destroyed || !(includeInactive || g.activeInHierarchy) || !g.Live) continue;
                if (g is T tg) yield return tg;
                foreach (var c in g.comps.ToArray()) if (!c.destroyed && c is T tc) yield return tc;
            }
        }

        // ---- frames ---------------------------------------------------------------------------
        /// <summary>One frame: Start of new scripts, Update, coroutines, LateUpdate, end-of-frame
        /// yields, deferred destroys, scene switch.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            frameCount++;
            Time.Advance(dt);
            RunStarts();
            foreach (var mb in behaviours.ToArray()) if (mb.isOn && mb.started) Call(mb, "Update");
            RunCoroutines(false);
            foreach (var mb in behaviours.ToArray()) if (mb.isOn && mb.started) Call(mb, "LateUpdate");
            RunCoroutines(true);
            while (pendingDestroy.Count > 0)
            {
                var l = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in l) DestroyNow(o);
            }
            SwitchScenes();
            Input.EndFrame();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Frame(dt);
        }

        /// <summary>Frames until cond holds (true) or maxSeconds of frames have run (false).</summary>
        public static bool RunUntil(Func<bool> cond, float maxSeconds, float dt = 1f / 60f)
        {
            for (float t = 0f; !cond(); t += dt)
            {
                if (t >= maxSeconds) return false;
                Frame(dt);
            }
            return true;
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var l = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in l)
                    if (mb.isOn && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            }
        }

        /// <summary>Tests: destroys everything and clears prefabs, resources, scene, time, input,
        /// coroutines and the PlayerPrefs cache. SceneBuilder and the paths stay.</summary>
        public static void Reset()
        {
            bool t = ThrowOnError;
            ThrowOnError = false;
            hold = 0;
            foreach (var g in objects.ToArray()) if (g.tr.parentT is null) DestroyNow(g);
            ThrowOnError = t;
            objects.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear();
            pendingDestroy.Clear(); pendingScenes.Clear(); resources.Clear(); placeholders.Clear(); Errors.Clear();
            ActiveScene = "";
            frameCount = 0;
            screenWidth = 1080; screenHeight = 1920;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
            EventSystem.current = null;
        }
        public static void ResetPrefs() => PlayerPrefs.Unload();

        // ---- activation and messages ------------------------------------------------------------
        internal static void Refresh(GameObject g)
        {
            if (hold > 0 || g is null) return;
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
            foreach (var ch in g.tr.children.ToArray()) Refresh(ch.go);
        }

        // Brings one script up to date with its object's state: Awake once when first active in a
        // live scene, then OnEnable/OnDisable as it turns on and off; coroutines stop when inactive.
        internal static void Sync(MonoBehaviour mb)
        {
            if (hold > 0 || mb.destroyed || mb.go is null) return;
            var g = mb.go;
            bool act = g.activeInHierarchy && g.Live;
            if (act && !mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
                if (mb.destroyed) return;
                act = g.activeInHierarchy && g.Live;
            }
            bool on = act && mb.enabled;
            if (on && !mb.isOn)
            {
                mb.isOn = true;
                Call(mb, "OnEnable");
                if (!mb.started) pendingStart.Add(mb);
            }
            else if (!on && mb.isOn)
            {
                mb.isOn = false;
                Call(mb, "OnDisable");
            }
            if (!act) StopAll(mb);
        }

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, argc), out var m)) return m;
                const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var k = type; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                    foreach (var mi in k.GetMethods(F))
                        if (mi.Name == name && !mi.IsAbstract && !mi.ContainsGenericParameters && mi.GetParameters().Length == argc) { m = mi; break; }
                return methods[(type, name, argc)] = m;
            }
        }

        /// <summary>Calls a message on a script; one returning IEnumerator runs as a coroutine.</summary>
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            object r;
            try { r = m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return; }
            if (r is IEnumerator it) StartCoroutine(mb, it);
        }

        internal static void Report(Exception e)
        {
            if (ThrowOnError) ExceptionDispatchInfo.Capture(e).Throw();
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        // ---- coroutines -------------------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (mb.destroyed || !mb.go.activeInHierarchy || !mb.go.Live)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (!(co is null)) Finish(co); }
        internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (var co in coroutines.ToArray()) if (co.owner == mb && co.routine == routine) Finish(co);
        }
        internal static void StopAll(MonoBehaviour mb)
        {
            if (!coroutines.Exists(c => ReferenceEquals(c.owner, mb))) return;
            foreach (var co in coroutines.ToArray()) if (ReferenceEquals(co.owner, mb)) Finish(co);
        }

        // Runs the routine until it yields something to wait for (a nested IEnumerator runs at once).
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Finish(co); Report(e); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                co.wait = y;
                co.frame = frameCount;
                switch (y)
                {
                    case IEnumerator e: co.stack.Push(e); continue;
                    case Coroutine c when c.done: continue;
                    case AsyncOperation op when op.isDone: continue;
                    case WaitForSeconds w: co.until = Time.time + w.seconds; return;
                    default: return;
                }
            }
        }

        // Ends a routine; those waiting on it go on at once.
        static void Finish(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            coroutines.Remove(co);
            foreach (var w in coroutines.ToArray()) if (!w.done && ReferenceEquals(w.wait, co)) Step(w);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool ready;
                switch (co.wait)
                {
                    case WaitForEndOfFrame _: ready = endOfFrame; break;
                    case WaitForSeconds _: ready = !endOfFrame && co.frame < frameCount && Time.time >= co.until; break;
                    case Coroutine c: ready = c.done; break;
                    case AsyncOperation op: ready = !endOfFrame && op.isDone; break;
                    default: ready = !endOfFrame && co.frame < frameCount; break;
                }
                if (ready) Step(co);
            }
        }

        // ---- destroy ----------------------------------------------------------------------------
        internal static void QueueDestroy(Object o)
        {
            if (o is null || o.destroyed || o.destroyQueued) return;
            o.destroyQueued = true;
            pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            switch (o)
            {
                case GameObject g:
                    g.tr.parentT?.children.Remove(g.tr);
                    KillTree(g);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component is not allowed; destroy its GameObject.");
                    break;
                case Component c:
                    KillComponent(c);
                    c.go?.comps.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void KillTree(GameObject g)
        {
            foreach (var ch in g.tr.children.ToArray()) KillTree(ch.go);
            foreach (var c in g.comps.ToArray()) KillComponent(c);
            g.destroyed = true;
            objects.Remove(g);
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
                StopAll(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- scenes -----------------------------------------------------------------------------
        internal static void RequestScene(string name, AsyncOperation op) => pendingScenes.Add((name, op));

        /// <summary>Switches now: destroys the live objects of the scene (not DontDestroyOnLoad ones),
        /// then SceneBuilder(name) inside a Hold. The host starts with this.</summary>
        public static void LoadScene(string name)
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr.parentT is null && !g.isPrefab && !g.keep) DestroyNow(g);
            ActiveScene = name;
            using (Hold()) SceneBuilder?.Invoke(name);
        }

        static void SwitchScenes()
        {
            for (int i = 0; i < pendingScenes.Count;)
            {
                var (name, op) = pendingScenes[i];
                if (op != null && !op.allowSceneActivation) { i++; continue; }
                pendingScenes.RemoveAt(i);
                LoadScene(name);
                op?.Complete();
            }
        }

        // ---- resources --------------------------------------------------------------------------
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes" };
        static readonly string[] imageExtensions = { ".png", ".jpg" };
        static readonly Type[] artTypes = { typeof(GameObject), typeof(ParticleSystem), typeof(Sprite), typeof(AudioClip), typeof(Texture2D), typeof(AnimationClip) };

        internal static Object Load(string path, Type type)
        {
            if (resources.TryGetValue(path, out var o) && o)
            {
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
                return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var f = FindFile(ResourcesFolder, path);
                if (f != null) return new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f));
            }
            // A picture in the Resources folder loads as a blank Sprite (untyped loads too).
            if ((type == typeof(Sprite) || type == typeof(Object)) && FindFile(ResourcesFolder, path, imageExtensions) != null)
                return Placeholder(path, typeof(Sprite));
            if (Array.IndexOf(artTypes, type) >= 0) return Placeholder(path, type);
            return null;
        }

        // A blank stand-in for art the host did not register, the same one on every load.
        static Object Placeholder(string path, Type type)
        {
            string key = type.Name + ":" + path, name = Path.GetFileName(path);
            if (placeholders.TryGetValue(key, out var p) && p) return p;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var g = new GameObject(name) { isPrefab = true };
                // A blank model: a mesh with its renderer.
                if (type == typeof(GameObject)) { g.AddComponent<MeshFilter>(); g.AddComponent<MeshRenderer>(); }
                p = type == typeof(GameObject) ? (Object)g : g.AddComponent(type);
            }
            else
            {
                try { p = (Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { p = (Object)Activator.CreateInstance(type, 1, 1); }
                p.name = name;
            }
            return placeholders[key] = p;
        }

        // <root>/<path>.<ext>, each part matched ignoring case.
        static string FindFile(string root, string path, string[] extensions = null)
        {
            var parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            string dir = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string next = null;
                foreach (var d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                dir = next;
            }
            if (parts.Length == 0 || !Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir);
            foreach (var ext in extensions ?? textExtensions)
            {
                var exact = Path.Combine(dir, parts[^1] + ext);
                if (File.Exists(exact)) return exact;
                foreach (var f in files)
                    if (string.Equals(Path.GetFileName(f), parts[^1] + ext, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }
    }
}
