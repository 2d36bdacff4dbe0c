// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms, coroutine types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o == null ? destroyed : o is Object && this == (Object)o;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public static Object Instantiate(Object original) => Engine.Clone(original);
        public static void Destroy(Object obj) => Engine.Destroy(obj, false);
        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g) g.transform.root.gameObject.kept = true;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool active = true, kept, prefab;
        public Transform transform { get; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(transform = new Transform());
            Engine.objects.Add(this);
        }
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.up == null || transform.up.gameObject.activeInHierarchy);
        internal bool InPrefab => transform.root.gameObject.prefab;
        /// <summary>
        /// No OnEnable or OnDisable message is sent when the object is switched on or off, unlike
        /// Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; Engine.Wake(this); }
        internal void Attach(Component c) { c.go = this; comps.Add(c); if (c is MonoBehaviour b) Engine.behaviours.Add(b); }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAdd();
            if (c is MonoBehaviour b && activeInHierarchy && !InPrefab) Engine.Awake(b);
            return c;
        }
        public T GetComponent<T>() { foreach (Component c in comps) if (c is T t) return t; return default(T); }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in comps) if (c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> l = new List<T>();
            Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> l, bool all)
        {
            if (!all && !g.activeInHierarchy) return;
            l.AddRange(g.GetComponents<T>());
            foreach (Transform t in g.transform.kids) Collect(t.gameObject, l, all);
        }
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public void SendMessage(string methodName, object value = null) => Engine.Send(this, methodName, value);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public Renderer renderer => go.renderer;
        public Collider collider => go.collider;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
        internal virtual void OnAdd() { }
    }

    public class Behaviour : Component
    {
        bool on = true;
        /// <summary>
        /// Setting this sends no OnEnable or OnDisable message, while in Unity changing enabled
        /// does.
        /// </summary>
        public bool enabled { get => on; set => on = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable message is sent to the new instance, unlike Unity.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        [NonSerialized] internal Transform up;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();
        internal Transform() { }

        public Transform parent { get => up; set => SetParent(value); }
        public void SetParent(Transform p)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            up?.kids.Remove(this);
            up = p;
            p?.kids.Add(this);
            position = wp;
            rotation = wr;
            ls = Div(ws, p == null ? Vector3.one : p.lossyScale);
            Engine.Wake(gameObject);
        }
        public Transform root => up == null ? this : up.root;
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 position { get => up == null ? lp : up.TransformPoint(lp); set => lp = up == null ? value : up.InverseTransformPoint(value); }
        public Quaternion rotation { get => up == null ? lr : up.rotation * lr; set => lr = up == null ? value : Quaternion.Inverse(up.rotation) * value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => up == null ? ls : Vector3.Scale(up.lossyScale, ls);
        public void Rotate(Vector3 eulerAngles) => lr = lr * Quaternion.Euler(eulerAngles);
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        /// <summary>
        /// Only direct children are searched, by exact name, while Unity's Transform.Find also
        /// accepts a path with slashes to reach deeper descendants.
        /// </summary>
        public Transform Find(string name) => kids.Find(k => k.name == name);
        public Transform FindChild(string name) => Find(name);
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal bool done;
        internal int frame;
        internal double due;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
