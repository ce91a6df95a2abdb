// Stand-in for Unity's player loop: the one clock, the lifecycle messages (Awake, OnEnable, Start, Update,
// FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit), coroutines, Instantiate, Destroy,
// DontDestroyOnLoad and scene loads. A host or a test drives it with Step; an exception thrown by a script
// is logged and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        internal static string activeScene = string.Empty;
        static float fixedTime;

        /// <summary>
        /// Raised once a frame after Update and the coroutines; the tween stand-in advances here.
        /// </summary>
        public static event Action OnFrame;

        /// <summary>
        /// Destroys every object, kept ones included, and restarts the clock at zero.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToList()) DestroyNow(root);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            activeScene = string.Empty;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            fixedTime = 0f;
            Input.Clear();
        }

        /// <summary>
        /// Loads a scene at once, as the first scene of a run or Unity's editor does.
        /// </summary>
        public static void LoadScene(string name)
        {
            pendingScene = name;
            FlushScene();
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.time += dt;
            Time.deltaTime = dt;
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            // There is no limit on catch-up here: a long dt runs as many FixedUpdate passes as fit
            // (dt 1 with a fixed step of 0.02 gives about 50), whereas Unity caps the time one
            // frame may simulate with Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
            }
            Time.deltaTime = dt;
            Send("Update");
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Resume(co);
            }
            coroutines.RemoveAll(c => c.done);
            if (OnFrame != null)
            {
                try { OnFrame(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
            Send("LateUpdate");
            foreach (KeyValuePair<Object, float> item in pendingDestroy.Where(p => p.Value <= Time.time).ToList())
            {
                pendingDestroy.Remove(item);
                DestroyNow(item.Key);
            }
            FlushScene();
            Input.EndFrame();
        }

        /// <summary>
        /// Sends OnApplicationQuit to every live script, then destroys everything.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed) Call(mb, "OnApplicationQuit");
            Reset();
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, message);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        static void FlushScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in roots.ToList())
                if (!root.persistent) DestroyNow(root);
            activeScene = name;
            Layout.BuildScene(name);
        }

        static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo method = Message(mb.GetType(), message);
            if (method == null) return;
            try
            {
                object result = method.Invoke(mb, null);
                if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
        }

        static MethodInfo Message(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            MethodInfo found;
            if (messages.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messages[key] = found;
            return found;
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (!go.activeInHierarchy) return;
                Activate(go, c);
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.active && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Activate(GameObject go, Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (go.activeInHierarchy && mb.enabled && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.active) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled) Activate(mb.gameObject, mb);
            else if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static IEnumerable<GameObject> Descendants(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject d in Descendants(child.gameObject)) yield return d;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static bool Ready(Coroutine co)
        {
            if (co.waitFor is Coroutine) return ((Coroutine)co.waitFor).done;
            if (co.waitFor is WWW) return ((WWW)co.waitFor).isDone;
            return Time.time >= co.resumeTime && Time.frameCount >= co.resumeFrame;
        }

        static void Resume(Coroutine co)
        {
            co.waitFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    co.stack.Push((IEnumerator)yielded);
                    continue;
                }
                // Any other yielded value, WaitForEndOfFrame included, resumes on the next frame
                // after Update, whereas Unity resumes WaitForEndOfFrame at the end of the current
                // frame.
                co.resumeFrame = Time.frameCount + 1;
                co.resumeTime = yielded is WaitForSeconds ? Time.time + ((WaitForSeconds)yielded).seconds : 0f;
                if (yielded is Coroutine || yielded is WWW) co.waitFor = yielded;
                return;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parentTransform != null) go = go.transform.parentTransform.gameObject;
            foreach (GameObject d in Descendants(go)) d.persistent = true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = obj as Component;
                if (c == null) obj.destroyed = true;
                // Destroying a Transform is ignored without a message here, while Unity logs an
                // error and keeps it; any other Object that is not a component is only flagged as
                // destroyed.
                if (c == null || c is Transform) return;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                if (mb != null && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
                c.owner.components.Remove(c);
                return;
            }
            if (go.activeInHierarchy) Deactivate(go);
            DestroyTree(go);
            Transform parent = go.transform.parentTransform;
            if (parent != null) parent.children.Remove(go.transform);
            roots.Remove(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in go.components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                c.destroyed = true;
                if (mb != null) behaviours.Remove(mb);
            }
            go.destroyed = true;
        }

        /// <summary>
        /// Clones the whole hierarchy of the original. Serialized fields are copied, and references that
        /// point inside the original point at the matching clone; Awake runs on the clone afterwards.
        /// </summary>
        internal static T Clone<T>(T original) where T : Object
        {
            // Sprites come back as the same instance, whereas Unity's Instantiate makes a new
            // Sprite object.
            if (original is Sprite) return original;
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            // The clone root keeps the source's name here, whereas Unity appends (Clone) to it.
            GameObject copy = CloneDetached(source, map);
            roots.Add(copy);
            copy.transform.position = source.transform.position;
            if (copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        internal static GameObject CloneDetached(GameObject source)
        {
            return CloneDetached(source, new Dictionary<Object, Object>());
        }

        static GameObject CloneDetached(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            return copy;
        }

        internal static IEnumerable<T> AllComponents<T>()
        {
            foreach (GameObject root in roots.ToList())
                foreach (GameObject go in Descendants(root))
                    foreach (Component c in go.components.ToList())
                        if (c is T) yield return (T)(object)c;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.active = source.active;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cchild = CloneTree(child.gameObject, map);
                cchild.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cchild.transform);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
            foreach (FieldInfo field in Layout.SerializedFields(from.GetType(), false))
                field.SetValue(to, CopyValue(field.GetValue(from), map, 0));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            if (value is UnityEventBase) return ((UnityEventBase)value).CloneWith(map);
            Type type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (type.IsArray)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            // Plain objects nested past this depth come back null, a shallower cutoff than the ten
            // levels Unity's serializer allows.
            if (depth > 7) return null;
            object clone = Activator.CreateInstance(type, true);
            // Only public fields are copied, and the class need not be [Serializable]; Unity
            // instead copies private fields marked [SerializeField] and skips class types not
            // marked [Serializable], so such fields differ between this clone and Unity's.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!field.IsNotSerialized) field.SetValue(clone, CopyValue(field.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
