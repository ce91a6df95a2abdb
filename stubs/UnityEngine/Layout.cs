// Stand-in for Unity's scene and prefab files: builds a scene from src/Scenes/<name>.json (an array of root
// objects) and a prefab asset from src/Prefabs/<name>.json (one root object).
//
// An object: { "name": "...", "active": false, "tag": "...", "pos": [x, y], "size": [w, h],
//   "prefab": "<prefab name>" (this object is a copy of that prefab), "children": [ ... ],
//   "<Component type>": { "<field or property>": value, ... } }
// Values: numbers, strings, booleans, arrays ([x, y(, z)] for vectors, [r, g, b(, a)] for colours);
// for an object reference, the path of an object in the same file ("Root/Child/Grandchild") or
// "prefab:<name>"; for an event (onClick, onValueChanged), one or more calls
// "<path>#<Component type>.<Method>(<literal args>)" - without parentheses the event's own value is passed;
// an argument of an object type is the path of an object in the same file.
// As in Unity, every inspector field of an object type left null, and every null slot of an array its
// initializer sized, gets a blank child object carrying that type, named after the field; a field the
// layout sets to null stays empty (Unity's "None").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Layout
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly string[] reserved = { "name", "active", "tag", "pos", "size", "prefab", "children" };

        sealed class Build
        {
            public readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
            public readonly List<KeyValuePair<Component, JsonElement>> components = new List<KeyValuePair<Component, JsonElement>>();
            public readonly List<Component> added = new List<Component>();
            public readonly HashSet<string> setToNone = new HashSet<string>();
        }

        internal static void BuildScene(string name)
        {
            string file = Path.Combine(EngineSettings.baseDirectory, "Scenes", name + ".json");
            if (!File.Exists(file)) throw new FileNotFoundException("No layout for scene " + name, file);
            Build build = new Build();
            List<GameObject> built = new List<GameObject>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
            {
                foreach (JsonElement node in doc.RootElement.EnumerateArray())
                    built.Add(Node(node, null, string.Empty, build, false));
                Finish(build);
            }
            foreach (GameObject root in built)
            {
                PlayerLoop.roots.Add(root);
                if (root.activeInHierarchy) PlayerLoop.Activate(root);
            }
        }

        /// <summary>
        /// The prefab asset of that name, loaded once; its objects never run, only their copies do.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            GameObject asset;
            if (prefabs.TryGetValue(name, out asset)) return asset;
            string file = Path.Combine(EngineSettings.baseDirectory, "Prefabs", name + ".json");
            if (!File.Exists(file)) throw new FileNotFoundException("No layout for prefab " + name, file);
            Build build = new Build();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
            {
                asset = Node(doc.RootElement, null, string.Empty, build, true);
                prefabs[name] = asset;
                Finish(build);
            }
            return asset;
        }

        static GameObject Node(JsonElement node, GameObject parent, string parentPath, Build build, bool asset)
        {
            JsonElement v;
            GameObject go;
            if (node.TryGetProperty("prefab", out v))
            {
                go = PlayerLoop.CloneDetached(Prefab(v.GetString()));
                if (node.TryGetProperty("name", out v)) go.name = v.GetString();
            }
            else
            {
                go = new GameObject(node.TryGetProperty("name", out v) ? v.GetString() : "GameObject", false);
            }
            go.isAsset = asset && parent == null;
            if (parent != null)
            {
                go.transform.parentTransform = parent.transform;
                parent.transform.children.Add(go.transform);
            }
            if (node.TryGetProperty("active", out v)) go.active = v.GetBoolean();
            if (node.TryGetProperty("tag", out v)) go.tag = v.GetString();
            if (node.TryGetProperty("pos", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), build);
            if (node.TryGetProperty("size", out v)) ((RectTransform)go.transform).sizeDelta = (Vector2)Convert(v, typeof(Vector2), build);
            string path = parentPath.Length == 0 ? go.name : parentPath + "/" + go.name;
            Register(go, path, build);
            foreach (JsonProperty prop in node.EnumerateObject())
            {
                if (reserved.Contains(prop.Name)) continue;
                Type type = FindType(prop.Name);
                Component c = go.GetComponent(type);
                if (c == null || c.GetType() != type)
                {
                    c = (Component)Activator.CreateInstance(type, true);
                    c.owner = go;
                    go.components.Add(c);
                    build.added.Add(c);
                }
                build.components.Add(new KeyValuePair<Component, JsonElement>(c, prop.Value));
            }
            if (node.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray()) Node(child, go, path, build, asset);
            return go;
        }

        static void Register(GameObject go, string path, Build build)
        {
            if (!build.paths.ContainsKey(path)) build.paths[path] = go;
            foreach (Transform child in go.transform.children) Register(child.gameObject, path + "/" + child.gameObject.name, build);
        }

        static void Finish(Build build)
        {
            List<KeyValuePair<MemberInfo, KeyValuePair<Component, JsonElement>>> events = new List<KeyValuePair<MemberInfo, KeyValuePair<Component, JsonElement>>>();
            foreach (KeyValuePair<Component, JsonElement> entry in build.components)
            {
                if (entry.Value.ValueKind != JsonValueKind.Object) continue;
                foreach (JsonProperty prop in entry.Value.EnumerateObject())
                {
                    Type type = entry.Key.GetType();
                    MemberInfo member = (MemberInfo)type.GetField(prop.Name, BindingFlags.Instance | BindingFlags.Public)
                        ?? type.GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (member == null) throw new InvalidDataException(type.Name + " has no field " + prop.Name);
                    Type valueType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
                    if (typeof(UnityEventBase).IsAssignableFrom(valueType))
                    {
                        events.Add(new KeyValuePair<MemberInfo, KeyValuePair<Component, JsonElement>>(member, new KeyValuePair<Component, JsonElement>(entry.Key, prop.Value)));
                        continue;
                    }
                    if (prop.Value.ValueKind == JsonValueKind.Null) build.setToNone.Add(entry.Key.GetHashCode() + ":" + prop.Name);
                    object value = Convert(prop.Value, valueType, build);
                    if (member is FieldInfo) ((FieldInfo)member).SetValue(entry.Key, value);
                    else ((PropertyInfo)member).SetValue(entry.Key, value);
                }
            }
            foreach (Component c in build.added) Fill(c, new HashSet<Type>(), build.setToNone);
            foreach (KeyValuePair<MemberInfo, KeyValuePair<Component, JsonElement>> e in events)
            {
                Component owner = e.Value.Key;
                UnityEventBase evt = (UnityEventBase)(e.Key is FieldInfo ? ((FieldInfo)e.Key).GetValue(owner) : ((PropertyInfo)e.Key).GetValue(owner));
                JsonElement calls = e.Value.Value;
                foreach (JsonElement call in calls.ValueKind == JsonValueKind.Array ? calls.EnumerateArray().ToArray() : new[] { calls })
                    Bind(evt, call.GetString(), build);
            }
        }

        static void Bind(UnityEventBase evt, string call, Build build)
        {
            int hash = call.IndexOf('#');
            GameObject target = Resolve(call.Substring(0, hash), build);
            string rest = call.Substring(hash + 1);
            int open = rest.IndexOf('(');
            string head = open < 0 ? rest : rest.Substring(0, open);
            string[] args = open < 0 ? null : rest.Substring(open + 1, rest.LastIndexOf(')') - open - 1)
                .Split(',').Select(a => a.Trim()).Where(a => a.Length > 0).ToArray();
            int dot = head.LastIndexOf('.');
            string typeName = head.Substring(0, dot);
            string methodName = head.Substring(dot + 1);
            Object receiver = typeName == "GameObject" ? (Object)target : target.GetComponent(FindType(typeName));
            if (receiver == null) throw new InvalidDataException("No " + typeName + " on " + target.name + " for " + call);
            int count = args == null ? -1 : args.Length;
            MethodInfo method = receiver.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName)
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault(m => count < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == count);
            if (method == null) throw new InvalidDataException("No method for " + call);
            object[] values = args == null ? null : method.GetParameters().Select((p, i) => typeof(Object).IsAssignableFrom(p.ParameterType)
                ? Reference(args[i].Trim('"'), p.ParameterType, build) : ConvertLiteral(args[i], p.ParameterType)).ToArray();
            if (values == null && method.GetParameters().Length == 0) values = new object[0];
            evt.AddPersistent(receiver, method, values);
        }

        static object ConvertLiteral(string text, Type type)
        {
            text = text.Trim('"');
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static GameObject Resolve(string path, Build build)
        {
            GameObject go;
            if (!build.paths.TryGetValue(path, out go)) throw new InvalidDataException("No object at path " + path);
            return go;
        }

        static object Reference(string text, Type type, Build build)
        {
            GameObject go = text.StartsWith("prefab:") ? Prefab(text.Substring(7)) : Resolve(text, build);
            if (type == typeof(GameObject)) return go;
            Component c = go.GetComponent(type);
            if (c == null) throw new InvalidDataException("No " + type.Name + " on " + text);
            return c;
        }

        static object Convert(JsonElement value, Type type, Build build)
        {
            if (value.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference(value.GetString(), type, build);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
            {
                float[] f = value.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            }
            if (type.IsArray)
            {
                JsonElement[] items = value.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType(), build), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0], build));
                return list;
            }
            if (type.IsEnum) return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt32());
            if (type == typeof(string)) return value.GetString();
            if (type == typeof(bool)) return value.GetBoolean();
            return System.Convert.ChangeType(value.GetDouble(), type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives each null inspector field of an object type a blank child named after the field; a script
        /// placed this way is filled the same way.
        /// </summary>
        static void Fill(Component c, HashSet<Type> chain, HashSet<string> setToNone)
        {
            chain.Add(c.GetType());
            foreach (FieldInfo field in SerializedFields(c.GetType(), true))
            {
                if (setToNone.Contains(c.GetHashCode() + ":" + field.Name)) continue;
                Type ft = field.FieldType;
                if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                {
                    Array array = (Array)field.GetValue(c);
                    if (array == null) continue;
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null || (Object)array.GetValue(i) == null)
                            array.SetValue(Blank(c, ft.GetElementType(), field.Name + "[" + i + "]", chain), i);
                }
                else if (typeof(Object).IsAssignableFrom(ft) && (Object)field.GetValue(c) == null)
                {
                    object blank = Blank(c, ft, field.Name, chain);
                    if (blank != null) field.SetValue(c, blank);
                }
            }
            chain.Remove(c.GetType());
        }

        static object Blank(Component owner, Type type, string name, HashSet<Type> chain)
        {
            if (type.IsAbstract || chain.Contains(type) || chain.Count > 4) return null;
            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return null;
            GameObject go = new GameObject(name, false);
            go.transform.parentTransform = owner.transform;
            owner.transform.children.Add(go.transform);
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            Fill(c, chain, new HashSet<string>());
            return c;
        }

        /// <summary>
        /// The fields Unity would keep for a script: public, serializable ones (and for the stand-in's own
        /// components, their private state too). For placeholders, fields hidden from the inspector are left out.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool inspectorOnly)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsAssembly || f.IsInitOnly) continue;
                    // Fields of game scripts count here only when public, so a private field
                    // marked [SerializeField] is left out, although Unity keeps it.
                    if (stub ? inspectorOnly : !f.IsPublic || !Serializable(f.FieldType)) continue;
                    if (inspectorOnly && f.IsDefined(typeof(HideInInspector))) continue;
                    yield return f;
                }
            }
        }

        static bool Serializable(Type t)
        {
            // In this stub every value type counts as serializable, whereas Unity keeps a custom
            // struct only when it is marked [Serializable].
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (!assemblies.Any(a => a.GetName().Name == "Game")) assemblies = assemblies.Concat(new[] { Assembly.Load("Game") });
            found = assemblies.Where(a => a.GetName().Name == "Game" || a == typeof(Object).Assembly)
                .SelectMany(a => a.GetTypes())
                .Where(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                .OrderBy(t => t.Namespace == null ? 0 : 1)
                .FirstOrDefault();
            if (found == null) throw new InvalidDataException("No component type " + name);
            types[name] = found;
            return found;
        }
    }
}
