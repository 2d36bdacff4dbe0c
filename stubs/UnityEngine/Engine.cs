// Stand-in for the Unity engine (UnityEngine): the frame loop, lifecycle, scenes, input, resources and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> routines = new List<Coroutine>();
        static List<Object> doomed = new List<Object>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static List<AsyncOperation> loads = new List<AsyncOperation>();
        static string syncLoad;
        internal static string level = "";
        internal static int frame;
        internal static double time;
        static bool atEnd;
        static Vector2[] nextFingers = new Vector2[0], fingers = new Vector2[0];
        internal static bool held, wasHeld;
        internal static Vector3 mouse;
        internal static Touch[] touches = new Touch[0];
        static GameObject pressed;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) Kill(g);
            objects.Clear(); behaviours.Clear(); routines.Clear(); doomed.Clear();
            scenes.Clear(); assets.Clear(); loads.Clear();
            syncLoad = null; level = ""; frame = 0; time = 0; atEnd = false;
            nextFingers = fingers = new Vector2[0]; held = wasHeld = false; mouse = Vector3.zero;
            touches = new Touch[0]; pressed = null;
            Screen.width = 1024; Screen.height = 768;
        }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static GameObject NewPrefab(string name) { GameObject g = new GameObject(name); g.prefab = true; return g; }
        public static void RegisterPrefab(string resourcesPath, GameObject prefab) { assets[resourcesPath] = prefab; }
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetPointer(params Vector2[] fingers) { nextFingers = (Vector2[])fingers.Clone(); }
        public static void Run(float seconds) { for (int i = (int)Math.Ceiling(seconds * 30 - 1e-4); i > 0; i--) Frame(); }

        public static void Frame()
        {
            frame++;
            time = frame / 30.0;
            ReadInput();
            MouseMessages();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && !b.started && Running(b)) { b.started = true; Message(b, "Start"); }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && Running(b)) Message(b, "Update");
            RunRoutines(false);
            atEnd = true;
            RunRoutines(true);
            atEnd = false;
            while (doomed.Count > 0)
            {
                Object[] now = doomed.ToArray();
                doomed.Clear();
                foreach (Object o in now) Destroy(o, true);
            }
            if (syncLoad != null) { string n = syncLoad; syncLoad = null; Load(n); }
            foreach (AsyncOperation op in loads) op.progress = Math.Max(op.progress, 0.9f);
            if (loads.Count > 0 && loads[0].allowSceneActivation)
            {
                AsyncOperation op = loads[0];
                loads.RemoveAt(0);
                Load(op.scene);
                op.progress = 1; op.isDone = true;
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static bool Running(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        // Lifecycle and messages.
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[key] = m;
        }
        static bool Message(MonoBehaviour b, string name, object value = null)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
        internal static void Awake(MonoBehaviour b) { if (!b.awoken) { b.awoken = true; Message(b, "Awake"); } }
        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy || g.InPrefab) return;
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) Awake((MonoBehaviour)c);
            foreach (Transform t in g.transform.kids.ToArray()) Wake(t.gameObject);
        }
        internal static void Send(GameObject g, string name, object value)
        {
            if (!g.activeInHierarchy) return;
            bool found = false;
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) found |= Message((MonoBehaviour)c, name, value);
            if (!found) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Coroutines.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            Step(c);
            if (!c.done) routines.Add(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner) { foreach (Coroutine c in routines) if (c.owner == owner) c.done = true; }
        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.done = true; return; }
            object w = c.routine.Current;
            if (w is IEnumerator) w = StartCoroutine(c.owner, (IEnumerator)w);
            c.wait = w;
            c.frame = w is WaitForEndOfFrame && !atEnd ? frame - 1 : frame;
            if (w is WaitForSeconds) c.due = time + ((WaitForSeconds)w).seconds - 1e-6;
        }
        static void RunRoutines(bool end)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner) { c.done = true; continue; }
                object w = c.wait;
                bool ready = c.frame < frame && (w is WaitForEndOfFrame ? end : !end && (w is WaitForSeconds ? time >= c.due
                    : w is AsyncOperation ? ((AsyncOperation)w).isDone : w is Coroutine ? ((Coroutine)w).done : true));
                if (ready) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // Objects.
        internal static void Destroy(Object o, bool now)
        {
            if (!o) return;
            if (!now) { doomed.Add(o); return; }
            if (o is GameObject) Kill((GameObject)o);
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component) { o.destroyed = true; ((Component)o).go.comps.Remove((Component)o); }
            else o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (Transform t in g.transform.kids.ToArray()) Kill(t.gameObject);
            foreach (Component c in g.comps) c.destroyed = true;
            g.destroyed = true;
            if (g.transform.up != null) g.transform.up.kids.Remove(g.transform);
            objects.Remove(g);
            if (pressed == g) pressed = null;
        }
        static IEnumerable<GameObject> Live() { return objects.Where(g => g.activeInHierarchy && !g.InPrefab).ToArray(); }
        internal static T[] FindAll<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Live().Cast<T>().ToArray();
            return Live().SelectMany(g => g.comps).OfType<T>().ToArray();
        }

        internal static Object Clone(Object original)
        {
            GameObject src = original as GameObject ?? ((Component)original).go;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, null, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            copy.transform.localScale = src.transform.lossyScale;
            Wake(copy);
            return map[original];
        }
        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name);
            g.active = src.active;
            map[src] = g;
            map[src.transform] = g.transform;
            if (parent != null) { g.transform.up = parent; parent.kids.Add(g.transform); }
            foreach (Component c in src.comps)
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    g.Attach(n);
                    map[c] = n;
                }
            foreach (Transform t in src.transform.kids) CopyTree(t.gameObject, g.transform, map);
            return g;
        }
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (!engine && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)) continue;
                    f.SetValue(to, Map(f.GetValue(from), map));
                }
        }
        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }
        static object Map(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out Object n) ? n : v;
            if (v is Array)
            {
                Array a = (Array)v, c = Array.CreateInstance(v.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(Map(a.GetValue(i), map), i);
                return c;
            }
            if (v is IList && !(v is Array))
            {
                IList c = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in (IList)v) c.Add(Map(x, map));
                return c;
            }
            return v;
        }

        // Scenes.
        internal static void LoadLevel(string name) { syncLoad = name; }
        internal static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { scene = name };
            loads.Add(op);
            return op;
        }
        static void Load(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.up == null && !g.kept && !g.prefab) Kill(g);
            level = name;
            Console.WriteLine("Scene loaded: " + name);
            build();
        }

        // Input.
        static void ReadInput()
        {
            Vector2[] prev = fingers;
            fingers = nextFingers;
            wasHeld = held;
            held = fingers.Length > 0;
            if (held) mouse = fingers[0];
            List<Touch> list = new List<Touch>();
            for (int i = 0; i < Math.Max(prev.Length, fingers.Length); i++)
            {
                bool old = i < prev.Length, now = i < fingers.Length;
                Vector2 p = now ? fingers[i] : prev[i], d = old && now ? fingers[i] - prev[i] : Vector2.zero;
                TouchPhase ph = !old ? TouchPhase.Began : !now ? TouchPhase.Ended : d == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                list.Add(new Touch { fingerId = i, position = p, deltaPosition = d, phase = ph });
            }
            touches = list.ToArray();
        }
        internal static List<Collider> Hits(Vector2 world)
        {
            return Live().SelectMany(g => g.comps).OfType<Collider>().Where(c => c.enabled && c.Hit(world))
                .OrderBy(c => c.transform.position.z).ToList();
        }
        static void MouseMessages()
        {
            if (!held && !wasHeld) return;
            GameObject over = null;
            Camera cam = Camera.main;
            Collider hit = Hits(cam.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, -cam.transform.position.z))).FirstOrDefault();
            if (hit) over = hit.gameObject;
            if (held && !wasHeld) { pressed = over; Mouse(pressed, "OnMouseDown"); }
            else if (held) Mouse(pressed, "OnMouseDrag");
            else if (wasHeld)
            {
                GameObject g = pressed;
                pressed = null;
                Mouse(g, "OnMouseUp");
                if (g && g == over) Mouse(g, "OnMouseUpAsButton");
            }
        }
        static void Mouse(GameObject g, string name)
        {
            if (g && g.activeInHierarchy)
                foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) Message((MonoBehaviour)c, name);
        }

        // What is visible.
        internal struct Seen { public string name, shows; public Rect rect; public float alpha; }
        static Rect ScreenRect(Bounds b)
        {
            Camera cam = Camera.main;
            Vector3 a = cam.WorldToScreenPoint(b.min), c = cam.WorldToScreenPoint(b.max);
            return new Rect(a.x, a.y, c.x - a.x, c.y - a.y);
        }
        static int Layer(string name) { return name == "WayBack" ? 0 : name == "DragDrop" ? 2 : 1; }
        internal static List<Seen> Visible()
        {
            return Live().SelectMany(g => g.comps).OfType<Renderer>().Where(r => r.enabled)
                .OrderBy(r => Layer(r.sortingLayerName)).ThenBy(r => r.sortingOrder).ThenByDescending(r => r.transform.position.z)
                .Select(r => new Seen { name = r.name, shows = r.shows ?? r.GetType().Name, rect = ScreenRect(r.bounds), alpha = r.color.a })
                .Where(s => s.rect.xMax >= 0 && s.rect.x <= Screen.width && s.rect.yMax >= 0 && s.rect.y <= Screen.height).ToList();
        }
        public static List<string> Look()
        {
            List<string> lines = Visible().Select(s => s.name + ": " + s.shows + " [" + Mathf.RoundToInt(s.rect.x) + "," + Mathf.RoundToInt(s.rect.y) + " "
                + Mathf.RoundToInt(s.rect.width) + "x" + Mathf.RoundToInt(s.rect.height) + "]" + (s.alpha < 1 ? " alpha " + Mathf.F2(s.alpha) : "")).ToList();
            foreach (GUIText t in Live().SelectMany(g => g.comps).OfType<GUIText>().Where(t => t.enabled))
                lines.Add(t.name + ": text \"" + t.text + "\" [" + Mathf.RoundToInt(t.transform.position.x * Screen.width) + ","
                    + Mathf.RoundToInt(t.transform.position.y * Screen.height) + "]");
            return lines;
        }

        // Resources.
        internal static Object LoadResource(string path, Type type)
        {
            Object o;
            if (assets.TryGetValue(path, out o) && o && (type == null || type.IsInstanceOfType(o))) return o;
            string dir = Path.Combine(ResourcesPath, Path.GetDirectoryName(path) ?? ""), file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(f) != file) continue;
                o = ReadAsset(f);
                if (o != null && (type == null || type.IsInstanceOfType(o))) return assets[path] = o;
            }
            return null;
        }
        static Object ReadAsset(string f)
        {
            string ext = Path.GetExtension(f).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(f);
            if (ext == ".txt" || ext == ".json") return new TextAsset(File.ReadAllText(f)) { name = name };
            byte[] b = File.ReadAllBytes(f);
            if (ext == ".png")
                return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) { name = name };
            if (ext != ".wav") return null;
            float rate = 1, size = 0;
            for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
                if (id == "fmt ") rate = BitConverter.ToInt32(b, i + 16);
                if (id == "data") size = BitConverter.ToInt32(b, i + 4);
            }
            return new AudioClip { name = name, length = size / rate };
        }
    }

    public static class Application
    {
        static string dataPath;
        public static void LoadLevel(string name) { Engine.LoadLevel(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevelAsync(name); }
        public static string loadedLevelName { get { return Engine.level; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }
        public static string persistentDataPath
        {
            get
            {
                string p = dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
            set { dataPath = value; }
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadResource(path, null); }
        public static Object Load(string path, Type systemTypeInstance) { return Engine.LoadResource(path, systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)Engine.LoadResource(path, typeof(T)); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Engine.mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && Engine.held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.held && !Engine.wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !Engine.held && Engine.wasHeld; }
        public static Touch[] touches { get { return (Touch[])Engine.touches.Clone(); } }
        public static int touchCount { get { return Engine.touches.Length; } }
        public static Touch GetTouch(int index) { return Engine.touches[index]; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get { return 1f / 30; } }
        public static int frameCount { get { return Engine.frame; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("ERROR: " + exception); }
    }
}
