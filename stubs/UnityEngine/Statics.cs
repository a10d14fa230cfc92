// Stand-in for the Unity engine's services: Debug, Time (a clock the host steps), PlayerPrefs
// (one file under Application.persistentDataPath), Application, Screen, Input, Handheld,
// AudioListener and the attributes scripts carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where log lines go; the host or a test may send them elsewhere.</summary>
        public static Action<string> Sink = line => Console.Error.WriteLine(line);
        public static readonly List<string> Errors = new List<string>();
        public static void Log(object message) { Sink("[log] " + message); }
        public static void LogWarning(object message) { Sink("[warning] " + message); }
        public static void LogError(object message) { Errors.Add("" + message); Sink("[error] " + message); }
        public static void LogException(Exception e) { LogError(e); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Tied to the game clock here, so it follows the host's steps; Unity's counts real seconds
        /// regardless of timeScale or pauses.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static float timeScale = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static string GetString(string key) => GetString(key, "");
        /// <summary>
        /// All kinds share one string table here, so GetString finds a key set with SetInt and
        /// GetInt parses it back; Unity keeps the types apart and gives the default for a key of
        /// another type.
        /// </summary>
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

        /// <summary>Writes every key to the file; what is not saved is lost when the program ends.</summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        /// <summary>Forgets what is in memory, so the next read comes from the file (a new start).</summary>
        public static void Reload() { values = null; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxEditor }

    public static partial class Application
    {
        /// <summary>The folder user state lives in; the host or a test chooses it.</summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "drawline-data");
        /// <summary>The folder the game's data files are read from.</summary>
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>
        /// Fixed answers here: the program always reports the Linux editor, whatever machine it
        /// runs on.
        /// </summary>
        public static bool isEditor => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
        public static string companyName = "";
        public static string productName = "";
        public static string version = "1.0";
        public static int targetFrameRate = 60;
        /// <summary>The services here are stand-ins that all answer, so the device has a network.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>
        /// Only records and logs the address; Unity opens it in the system's handler.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Only logs here; a built Unity player would close.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        public static int width = 640;
        public static int height = 960;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static float dpi = 160;
    }

    public static class Handheld
    {
        public static bool activityIndicator;
        public static void StartActivityIndicator() { activityIndicator = true; }
        public static void StopActivityIndicator() { activityIndicator = false; }
        public static void Vibrate() { }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type t) { types = new[] { t }; }
        public RequireComponent(Type a, Type b) { types = new[] { a, b }; }
    }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// The bounds are dropped here; Unity's attribute keeps them as min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
}
