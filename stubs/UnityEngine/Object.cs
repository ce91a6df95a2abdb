// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform, RectTransform,
// Behaviour, MonoBehaviour, coroutines, Sprite): objects, hierarchy and components as the scripts use them;
// lifecycle, cloning and destruction are run by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return PlayerLoop.Clone(original); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = PlayerLoop.Clone(original);
            Transform t = clone is GameObject ? ((GameObject)(Object)clone).transform : ((Component)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static void Destroy(Object obj) { PlayerLoop.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { PlayerLoop.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target) { PlayerLoop.DontDestroyOnLoad(target); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal bool persistent;
        public string tag = "Untagged";
        public bool isStatic;
        readonly RectTransform rect;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where a GameObject made with
            // new carries a plain Transform, so a check for RectTransform succeeds on any object.
            rect = new RectTransform();
            rect.owner = this;
            components.Add(rect);
            if (inScene) PlayerLoop.roots.Add(this);
        }

        public Transform transform { get { return rect; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                Transform p = rect.parentTransform;
                return p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            PlayerLoop.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (activeInHierarchy) PlayerLoop.Activate(this, c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (!c.destroyed && c is T) found.Add((T)(object)c);
            foreach (Transform child in go.rect.children)
                Collect(child.gameObject, found, includeInactive);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws for a
        /// tag not set up in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in PlayerLoop.roots.ToList())
                foreach (GameObject go in PlayerLoop.Descendants(root))
                    if (go.tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner != null) owner.name = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    /// <summary>
    /// World position is the parent's world position plus the local one; scale and rotation are kept
    /// but not composed, since nothing is drawn.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;

        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 localPosition { get { return local; } set { local = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform) return;
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else PlayerLoop.roots.Remove(go);
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                if (parent.gameObject.persistent) go.persistent = true;
            }
            else if (!go.isAsset) PlayerLoop.roots.Add(go);
            if (worldPositionStays) position = world;
            PlayerLoop.ActiveChanged(go, was);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (owner != null && owner.activeInHierarchy && this is MonoBehaviour) PlayerLoop.EnabledChanged((MonoBehaviour)this);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitFor;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// A blank image: only its name and a size exist, since nothing is drawn.
    /// </summary>
    public class Sprite : Object
    {
        /// <summary>
        /// Always one unit square here, whereas in Unity a sprite's bounds follow its texture rect
        /// and pixels per unit.
        /// </summary>
        public Bounds bounds = new Bounds { size = new Vector3(1, 1, 0) };
    }
}
