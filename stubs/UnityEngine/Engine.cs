// Stands in for the Unity engine: Time, Debug, Application, Screen, Input, the attributes and enums
// the scripts use, PlayerPrefs (a JSON file under N5_DATA_DIR) and JsonUtility (over Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // Advanced by PlayerLoop.Frame, never by the wall clock.
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Arabic = 1, Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Spanish = 34, Turkish = 37 }

    public static class Application
    {
        /// <summary>
        /// Always Android here, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string bundleIdentifier = "com.game";
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("N5_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "n5-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Only logs the address here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        // The player ends: the host hears it through quitting.
        public static event Action quitting;
        public static void Quit() { Debug.Log("Application.Quit"); quitting?.Invoke(); }
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    public static class SystemInfo
    {
        public static int processorCount => Environment.ProcessorCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable numbers here; Unity reports the actual screen size and does not let it
        /// be assigned.
        /// </summary>
        public static int width = 720, height = 1280;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // Touches and keys are set by the host or a test, for the next frame.
    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int i) => touchList[i];
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);

        // Stand-in setters: a touch for the next frame; a key goes down in the next frame and up in the one after.
        public static void SetTouch(TouchPhase phase, float x, float y) => touchList.Add(new Touch { position = new Vector2(x, y), phase = phase });
        public static void PressKey(KeyCode k) { held.Add(k); down.Add(k); }
        internal static void EndFrame()
        {
            touchList.Clear(); up.Clear();
            foreach (KeyCode k in down) { held.Remove(k); up.Add(k); }
            down.Clear();
        }
        internal static void Reset() { touchList.Clear(); held.Clear(); down.Clear(); up.Clear(); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    // Saved as JSON in Application.persistentDataPath on Save (and as each value is set).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values => values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
        static void Set(string key, object v) { Values[key] = v; Save(); }
        /// <summary>
        /// Values read back from the file come as long, double or string, so they are converted:
        /// GetInt on a stored 2.7 gives 3 here, where Unity returns the fallback for a key holding
        /// another type.
        /// </summary>
        static T Get<T>(string key, T fallback) => Values.TryGetValue(key, out object v) && v != null ? (T)Convert.ChangeType(v, typeof(T)) : fallback;

        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetFloat(string key, float v) => Set(key, v);
        public static void SetString(string key, string v) => Set(key, v);
        public static int GetInt(string key, int fallback = 0) => Get(key, fallback);
        public static float GetFloat(string key, float fallback = 0) => Get(key, fallback);
        public static string GetString(string key, string fallback = "") => Get(key, fallback);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        // Forgets what is in memory, so the next read loads the file of the current N5_DATA_DIR.
        internal static void Reload() => values = null;
    }

    // Unity's rules: public fields and [SerializeField] non-public ones, no properties.
    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))).Cast<MemberInfo>().ToList();
            // As in the engine, no constructor runs for a class without a parameterless one (RalreVio.UserInfo).
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                JsonObjectContract c = base.CreateObjectContract(t);
                if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) == null) c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                return c;
            }
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };
        public static string ToJson(object o) => ToJson(o, false);
        /// <summary>
        /// Newtonsoft also writes dictionaries, top-level arrays and bare values, which Unity's
        /// JsonUtility does not.
        /// </summary>
        public static string ToJson(object o, bool prettyPrint) => JsonConvert.SerializeObject(o, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
        public static void FromJsonOverwrite(string json, object o) => JsonConvert.PopulateObject(json, o, settings);
    }
}
