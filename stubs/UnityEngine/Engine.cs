// Stand-in for the Unity engine (UnityEngine): the frame loop, lifecycle, messages, coroutines, cloning, scenes and the host API.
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
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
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
            behaviours.Clear(); routines.Clear(); doomed.Clear(); scenes.Clear(); assets.Clear(); loads.Clear();
            syncLoad = null; level = ""; frame = 0; time = 0;
            nextFingers = fingers = new Vector2[0];
            held = wasHeld = false;
            touches = new Touch[0];
            SetScreen(1024, 768);
        }
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static GameObject NewPrefab(string name) => new GameObject(name) { prefab = true };
        public static void RegisterPrefab(string resourcesPath, GameObject prefab) => assets[resourcesPath] = prefab;
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetPointer(params Vector2[] fingers) => nextFingers = (Vector2[])fingers.Clone();
        public static void Run(float seconds) { for (int i = (int)Math.Ceiling(seconds * 30 - 1e-4); i > 0; i--) Frame(); }

        public static void Frame()
        {
            // Time moves a fixed 1/30 second per frame, so after three frames time is 0.1; Unity's
            // Time.time follows the real time that has passed.
            time = ++frame / 30.0;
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
            // Pending async loads report 0.9 after their first frame, and the front one then loads
            // in that same frame if activation is allowed; in Unity, progress follows the real
            // loading work.
            foreach (AsyncOperation op in loads) op.progress = 0.9f;
            if (loads.Count > 0 && loads[0].allowSceneActivation)
            {
                AsyncOperation op = loads[0];
                loads.RemoveAt(0);
                Load(op.scene);
                op.progress = 1;
                op.isDone = true;
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static bool Running(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.InPrefab;
        static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy && !g.InPrefab).ToArray();
        static IEnumerable<MonoBehaviour> Scripts(GameObject g) => g.comps.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToArray();

        // Messages are found by name on the class or a base class, at any access level.
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool Message(MonoBehaviour b, string name, object value = null)
        {
            MethodInfo m;
            if (!methods.TryGetValue((b.GetType(), name), out m))
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    methods[(b.GetType(), name)] = m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            if (m == null) return false;
            try
            {
                if (m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null) is IEnumerator r) StartCoroutine(b, r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Message(b, "Awake");
        }
        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy || g.InPrefab) return;
            foreach (MonoBehaviour b in Scripts(g)) Awake(b);
            foreach (Transform t in g.transform.kids.ToArray()) Wake(t.gameObject);
        }
        internal static void Send(GameObject g, string name, object value)
        {
            if (g.activeInHierarchy && !Scripts(g).Select(b => Message(b, name, value)).ToArray().Contains(true))
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Coroutines.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            Step(c);
            if (!c.done) routines.Add(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            try { c.done = !c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; }
            if (c.done) return;
            object w = c.wait = c.routine.Current is IEnumerator r ? StartCoroutine(c.owner, r) : c.routine.Current;
            c.frame = w is WaitForEndOfFrame && !atEnd ? frame - 1 : frame;
            if (w is WaitForSeconds s) c.due = time + s.seconds - 1e-6;
        }
        static void RunRoutines(bool end)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                // Routines stop here only when their owner is destroyed, while Unity also stops a
                // behaviour's coroutines when its game object is deactivated.
                if (!c.owner) c.done = true;
                if (c.done || c.frame >= frame) continue;
                object w = c.wait;
                if (w is WaitForEndOfFrame ? end : !end && (w is WaitForSeconds ? time >= c.due : w is AsyncOperation op ? op.isDone : !(w is Coroutine co) || co.done))
                    Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // Objects.
        internal static void Destroy(Object o, bool now)
        {
            if (!o) return;
            if (!now) doomed.Add(o);
            else if (o is GameObject g) Kill(g);
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c) { c.destroyed = true; c.go.comps.Remove(c); }
            else o.destroyed = true;
        }
        /// <summary>
        /// No OnDisable or OnDestroy message reaches the scripts being removed, unlike Unity, which
        /// sends both when a game object is destroyed.
        /// </summary>
        static void Kill(GameObject g)
        {
            foreach (Transform t in g.transform.kids.ToArray()) Kill(t.gameObject);
            foreach (Component c in g.comps) c.destroyed = true;
            g.destroyed = true;
            g.transform.up?.kids.Remove(g.transform);
            objects.Remove(g);
        }
        internal static T[] FindAll<T>() where T : Object =>
            typeof(T) == typeof(GameObject) ? Live().Cast<T>().ToArray() : Live().SelectMany(g => g.comps).OfType<T>().ToArray();

        // Instantiate: copies the hierarchy and the serialized fields, pointing references inside it at the copies.
        internal static Object Clone(Object original)
        {
            // Anything that is neither a game object nor a component fails the cast here, while
            // Unity's Instantiate also copies other objects such as a ScriptableObject.
            GameObject src = original as GameObject ?? ((Component)original).go;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, null, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                for (Type t = kv.Key.GetType(); kv.Key is Component && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                            f.SetValue(kv.Value, Map(f.GetValue(kv.Key), map));
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            copy.transform.localScale = src.transform.lossyScale;
            Wake(copy);
            return map[original];
        }
        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name) { active = src.active };
            map[src] = g;
            map[src.transform] = g.transform;
            if (parent != null) { g.transform.up = parent; parent.kids.Add(g.transform); }
            foreach (Component c in src.comps.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform t in src.transform.kids) CopyTree(t.gameObject, g.transform, map);
            return g;
        }
        static bool Serializable(Type t) => t.IsArray ? Serializable(t.GetElementType())
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serializable(t.GetGenericArguments()[0])
            : t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        static object Map(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : v;
            if (v is Array a)
            {
                Array c = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(Map(a.GetValue(i), map), i);
                return c;
            }
            if (!(v is IList l)) return v;
            IList copy = (IList)Activator.CreateInstance(v.GetType());
            foreach (object x in l) copy.Add(Map(x, map));
            return copy;
        }

        // Scenes.
        internal static void LoadLevel(string name) => syncLoad = name;
        internal static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { scene = name };
            loads.Add(op);
            return op;
        }
        static void Load(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in objects.ToArray())
                if (g.transform.up == null && !g.kept && !g.prefab) Kill(g);
            level = name;
            Console.WriteLine("Scene loaded: " + name);
            build();
        }

        // Input: the pointer the host set, as mouse and touches, and the OnMouse messages.
        static void ReadInput()
        {
            Vector2[] prev = fingers;
            fingers = nextFingers;
            wasHeld = held;
            held = fingers.Length > 0;
            if (held) mouse = fingers[0];
            touches = new Touch[Math.Max(prev.Length, fingers.Length)];
            for (int i = 0; i < touches.Length; i++)
            {
                bool old = i < prev.Length, now = i < fingers.Length;
                touches[i] = new Touch { fingerId = i, position = now ? fingers[i] : prev[i],
                    phase = !old ? TouchPhase.Began : !now ? TouchPhase.Ended : fingers[i] == prev[i] ? TouchPhase.Stationary : TouchPhase.Moved };
            }
        }
        internal static List<Collider> Hits(Vector2 world) =>
            Live().SelectMany(g => g.comps).OfType<Collider>().Where(c => c.enabled && c.Hit(world)).OrderBy(c => c.transform.position.z).ToList();
        static void MouseMessages()
        {
            // Only OnMouseDown, OnMouseDrag, OnMouseUp and OnMouseUpAsButton are sent; Unity also
            // sends OnMouseEnter, OnMouseOver and OnMouseExit as the pointer moves over colliders.
            if (!held && !wasHeld) return;
            Camera cam = Camera.main;
            GameObject over = Hits(cam.ScreenToWorldPoint(mouse)).FirstOrDefault()?.gameObject;
            if (held && !wasHeld) Mouse(pressed = over, "OnMouseDown");
            else if (held) Mouse(pressed, "OnMouseDrag");
            else
            {
                GameObject g = pressed;
                pressed = null;
                Mouse(g, "OnMouseUp");
                if (g && g == over) Mouse(g, "OnMouseUpAsButton");
            }
        }
        static void Mouse(GameObject g, string name)
        {
            if (g && g.activeInHierarchy) foreach (MonoBehaviour b in Scripts(g)) Message(b, name);
        }

        // What is visible, back to front.
        internal struct Seen { public string name, shows; public Rect rect; public float alpha; }
        static Rect ScreenRect(Bounds b)
        {
            Vector3 a = Camera.main.WorldToScreenPoint(b.min), c = Camera.main.WorldToScreenPoint(b.max);
            return new Rect(a.x, a.y, c.x - a.x, c.y - a.y);
        }
        internal static List<Seen> Visible() =>
            Live().SelectMany(g => g.comps).OfType<Renderer>().Where(r => r.enabled && r.shows != null)
                .OrderBy(r => r.sortingLayerName == "WayBack" ? 0 : r.sortingLayerName == "DragDrop" ? 2 : 1).ThenBy(r => r.sortingOrder)
                .ThenByDescending(r => r.transform.position.z)
                .Select(r => new Seen { name = r.name, shows = r.shows, rect = ScreenRect(r.bounds), alpha = r.color.a })
                .Where(s => s.rect.xMax >= 0 && s.rect.x <= Screen.width && s.rect.yMax >= 0 && s.rect.y <= Screen.height).ToList();
        static string Px(float v) => Mathf.RoundToInt(v).ToString();
        public static List<string> Look() =>
            Visible().Select(s => s.name + ": " + s.shows + " [" + Px(s.rect.x) + "," + Px(s.rect.y) + " " + Px(s.rect.width) + "x" + Px(s.rect.height) + "]"
                + (s.alpha < 1 ? " alpha " + Mathf.F(s.alpha, 2) : ""))
            .Concat(Live().SelectMany(g => g.comps).OfType<GUIText>().Where(t => t.enabled).Select(t => t.name + ": text \"" + t.text + "\" ["
                + Px(t.transform.position.x * Screen.width) + "," + Px(t.transform.position.y * Screen.height) + "]")).ToList();
    }
}
