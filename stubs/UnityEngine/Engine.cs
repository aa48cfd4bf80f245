// Stand-in for the Unity engine (UnityEngine.dll), for running the project without Unity:
// Debug, Application, Screen, Time, Input, PlayerPrefs, JsonUtility and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // One line each: Log and LogWarning on standard output, LogError on standard error.
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Line(message));
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Line(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Line(message));
        internal static void LogException(Exception e) => LogError(e.GetType().FullName + ": " + e.Message + " " + e.StackTrace);
        static string Line(object message) => (message?.ToString() ?? "Null").Replace("\r", "").Replace("\n", " ");
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Thrustmapper");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
        public static string version
        {
            // Unless UNITY_APP_VERSION is set, this stub reports 1.0.0, unlike Unity, which gives
            // the version from the project's player settings.
            get { var v = Environment.GetEnvironmentVariable("UNITY_APP_VERSION"); return string.IsNullOrEmpty(v) ? "1.0.0" : v; }
        }
        public static bool runInBackground { get; set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                if (culture.Name == "") return SystemLanguage.English; // the C/POSIX locale
                if (culture.TwoLetterISOLanguageName == "zh")
                    return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") || culture.Name.EndsWith("MO")
                        ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                while (!culture.IsNeutralCulture && culture.Parent.Name != "") culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
            }
        }

        // For tests: the last URL given to OpenURL.
        public static string LastOpenedUrl { get; internal set; }
        /// <summary>
        /// This stub opens nothing: it prints the URL and records it, whereas Unity hands it to the
        /// system to open, such as in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            LastOpenedUrl = url;
        }
        /// <summary>
        /// Here Quit only sets PlayerLoopHost.QuitRequested, leaving the ending to that loop;
        /// Unity's player closes the application itself.
        /// </summary>
        public static void Quit() => PlayerLoopHost.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// fullscreen is ignored and no window exists to resize; the call only changes what width
        /// and height report, whereas Unity resizes the player window and sets its fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height;
        }
    }

    // The player loop advances time by a fixed step of 1/60 s per frame.
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static double now;
        public static float time => (float)now;
        public static float unscaledTime => (float)now;
        public static float deltaTime => Step;
    }

    public enum KeyCode { None = 0, Return = 13, KeypadEnter = 271 }

    // No keyboard or axes here: no key is released and every axis rests at 0. The joysticks are the
    // controllers plugged into the driver stand-in (stubs/native), none without the driver library.
    // The scroll delta lasts one frame (cleared at the end of the next frame), as in Unity; the mouse
    // position stays until changed.
    public static class Input
    {
        [DllImport("TmEGThrustmapper")] static extern uint TMStub_GetConnectedCount();

        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static string[] GetJoystickNames()
        {
            try { return Enumerable.Repeat("Controller (eSwap PRO Controller)", (int)TMStub_GetConnectedCount()).ToArray(); }
            catch (DllNotFoundException) { return new string[0]; }
        }
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        internal static void EndFrame() => mouseScrollDelta = Vector2.zero;
        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json, read lazily (again whenever the path changes).
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> data;
        static string loadedFrom;
        static bool dirty;

        static Dictionary<string, object> Data
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (data == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    dirty = false;
                    data = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null;
                    data ??= new Dictionary<string, object>();
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate) return Data.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            lock (gate) return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }
        public static void SetInt(string key, int value) { lock (gate) { Data[key] = value; dirty = true; } }
        public static void SetString(string key, string value) { lock (gate) { Data[key] = value ?? ""; dirty = true; } }
        public static void Save()
        {
            lock (gate)
            {
                var d = Data;
                File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(d, Formatting.Indented));
                dirty = false;
            }
        }
        // At shutdown, as Unity does on quit: write what is unsaved, then forget it (read again lazily).
        internal static void Flush()
        {
            lock (gate)
            {
                if (data != null && dirty) Save();
                data = null;
            }
        }
    }

    // Unity's rules: public and [SerializeField] instance fields of [Serializable] types, no properties.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnlyResolver() };
        /// <summary>
        /// This stub has FromJson only; Unity's JsonUtility also offers ToJson and
        /// FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        sealed class FieldsOnlyResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => Serialization.Fields(objectType).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }
}
