// Stand-in for Unity's runtime services (Time, Debug, Application, Screen, SystemInfo, Camera, Animator,
// AudioSource, Input, PlayerPrefs, JsonUtility, Resources) and the stand-in's own settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's settings: stubs/settings.json beside the assemblies, each overridable by an
    /// environment variable (UNITY_HOST_MAP "host=addr,...", UNITY_PREFS, UNITY_DEVICE_ID, UNITY_LOG,
    /// FB_USER_ID, FB_TOKEN) or by a test setting the field.
    /// </summary>
    public static class EngineSettings
    {
        public static Dictionary<string, string> hostMap = new Dictionary<string, string>();
        public static string prefsPath = "PlayerPrefs.json";
        public static string deviceId = string.Empty;
        public static string facebookUserId = string.Empty;
        public static string facebookToken = string.Empty;
        public static TextWriter log = Console.Error;
        public static readonly string baseDirectory = AppContext.BaseDirectory;

        static EngineSettings()
        {
            string file = Path.Combine(baseDirectory, "settings.json");
            JsonNode json = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : new JsonObject();
            if (json["hostMap"] != null)
                foreach (KeyValuePair<string, JsonNode> pair in json["hostMap"].AsObject()) hostMap[pair.Key] = (string)pair.Value;
            prefsPath = Setting(json, "prefsPath", "UNITY_PREFS", prefsPath);
            deviceId = Setting(json, "deviceId", "UNITY_DEVICE_ID", deviceId);
            facebookUserId = Setting(json, "facebookUserId", "FB_USER_ID", facebookUserId);
            facebookToken = Setting(json, "facebookToken", "FB_TOKEN", facebookToken);
            string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            if (!string.IsNullOrEmpty(map))
                foreach (string[] pair in map.Split(',').Select(p => p.Split('=')).Where(p => p.Length == 2)) hostMap[pair[0]] = pair[1];
            string logPath = Environment.GetEnvironmentVariable("UNITY_LOG");
            if (!string.IsNullOrEmpty(logPath)) log = new StreamWriter(logPath, true) { AutoFlush = true };
            if (string.IsNullOrEmpty(deviceId))
                deviceId = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant();
        }

        static string Setting(JsonNode json, string key, string env, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(env);
            if (!string.IsNullOrEmpty(value)) return value;
            return json[key] != null ? (string)json[key] : fallback;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) { EngineSettings.log.WriteLine(message); }
        public static void LogError(object message) { EngineSettings.log.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { EngineSettings.log.WriteLine("Exception: " + exception); }
    }

    /// <summary>
    /// version and bundleIdentifier come from the project's player settings (src/ProjectSettings.json);
    /// OpenURL prints the address, which is all a stand-in can do with it.
    /// </summary>
    public static class Application
    {
        static JsonNode settings;

        static string Player(string key)
        {
            if (settings == null)
            {
                string file = Path.Combine(EngineSettings.baseDirectory, "ProjectSettings.json");
                settings = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : new JsonObject();
            }
            return settings[key] == null ? string.Empty : (string)settings[key];
        }

        public static string version { get { return Player("version"); } }
        public static string bundleIdentifier { get { return Player("bundleIdentifier"); } }
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>
        /// Unity hands the address to the system to open; this stub only records it in openedURLs
        /// and prints it.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, whereas Unity reports the real size of the screen or
        /// window.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed name here, where Unity reports the model of the device it runs on.
        /// </summary>
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string deviceUniqueIdentifier { get { return EngineSettings.deviceId; } }
    }

    public class Camera : Behaviour
    {
        static Camera mainCamera;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                // Unlike Unity, which returns null when no enabled camera is tagged MainCamera,
                // this stub makes and keeps a camera object the first time none is set.
                if (mainCamera == null) mainCamera = new GameObject("Main Camera", false).AddComponent<Camera>();
                return mainCamera;
            }
        }
    }

    /// <summary>
    /// Records the last trigger it is given, so a reader can see which animation was asked for.
    /// A layout may stand in for a clip that slides panels in and out: the bool parameter named showBool
    /// sets the objects in shows active or not.
    /// </summary>
    public class Animator : Behaviour
    {
        public string lastTrigger;
        public string showBool;
        public GameObject[] shows;

        public void SetBool(string name, bool value)
        {
            if (name == showBool && shows != null)
                foreach (GameObject go in shows) go.SetActive(value);
        }

        /// <summary>
        /// Unity's trigger drives the controller's state machine; this stub only keeps the name, so
        /// no state changes follow.
        /// </summary>
        public void SetTrigger(string name) { lastTrigger = name; }
    }

    public class AudioSource : Behaviour
    {
        public int playCount;

        /// <summary>
        /// Only counts calls here; Unity plays the clip, and nothing is heard from this stub.
        /// </summary>
        public void Play() { playCount++; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these two keys exist in this stub, unlike Unity's full set of key codes.
        /// </summary>
        None = 0,
        Return = 13
    }

    /// <summary>
    /// Keys count as pressed only in the frame the host or a test typed them.
    /// </summary>
    public static class Input
    {
        internal static Object focused;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static int pressedFrame = -1;

        public static bool anyKey { get { return pressedFrame == Time.frameCount; } }
        public static bool GetKeyDown(KeyCode key) { return anyKey && keys.Contains(key); }

        /// <summary>
        /// Marks keys as pressed during the next frame.
        /// </summary>
        public static void Press(params KeyCode[] pressed)
        {
            keys.Clear();
            keys.UnionWith(pressed);
            pressedFrame = Time.frameCount + 1;
        }

        internal static void EndFrame()
        {
            if (pressedFrame < Time.frameCount) keys.Clear();
        }

        internal static void Clear()
        {
            focused = null;
            keys.Clear();
            pressedFrame = -1;
        }
    }

    /// <summary>
    /// Kept in the JSON file EngineSettings.prefsPath names, so what a run saves is there on the next run.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != EngineSettings.prefsPath)
                {
                    loadedFrom = EngineSettings.prefsPath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(EngineSettings.prefsPath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(EngineSettings.prefsPath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>
    /// Hands on to System.Text.Json over public fields. As with Unity, missing keys keep their defaults,
    /// and lists and [Serializable] class fields left null are made empty.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes and reads public properties, which Unity's JsonUtility
        /// ignores, and it skips private fields marked SerializeField, which Unity includes.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
        };

        public static T FromJson<T>(string json)
        {
            T result = JsonSerializer.Deserialize<T>(json, options);
            FillNulls(result, 0);
            return result;
        }

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

        static void FillNulls(object obj, int depth)
        {
            if (obj == null || depth > 7) return;
            Type type = obj.GetType();
            if (type.IsPrimitive || obj is string) return;
            if (obj is System.Collections.IList)
            {
                foreach (object item in (System.Collections.IList)obj) FillNulls(item, depth + 1);
                return;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type ft = field.FieldType;
                object value = field.GetValue(obj);
                if (value == null)
                {
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsClass && ft.IsSerializable && ft != typeof(string) && !typeof(Delegate).IsAssignableFrom(ft) && ft.Namespace == null) value = Activator.CreateInstance(ft);
                    if (value != null) field.SetValue(obj, value);
                }
                if (value != null && !ft.IsValueType) FillNulls(value, depth + 1);
            }
        }
    }

    /// <summary>
    /// LoadAll gives one blank asset per file in src/Resources/&lt;path&gt;/, named after the file.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object[]> loaded = new Dictionary<string, Object[]>();

        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            Object[] assets;
            if (!loaded.TryGetValue(typeof(T).Name + ":" + path, out assets))
            {
                // Each file gives a new T holding only its name, where Unity loads the asset's
                // content and matches files by type.
                string dir = Path.Combine(EngineSettings.baseDirectory, "Resources", path);
                assets = Directory.Exists(dir)
                    ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => (Object)new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray()
                    : new Object[0];
                loaded[typeof(T).Name + ":" + path] = assets;
            }
            return assets.Cast<T>().ToArray();
        }
    }
}
