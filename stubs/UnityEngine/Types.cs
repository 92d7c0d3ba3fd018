// Stand-in for the Unity engine (library): value types, time, input, application, prefs, logging, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        /// <summary>
        /// t is not clamped here, so values outside 0 to 1 extrapolate, unlike Unity's
        /// Vector3.Lerp, which clamps t to that range.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        /// <summary>
        /// Components print with the float's default formatting, where Unity rounds them to a fixed
        /// number of decimals.
        /// </summary>
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class Mathf
    {
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive); }
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive); }
    }

    /// <summary>Real seconds since the player started, sampled once per frame.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    /// <summary>Logs go to standard error, so standard output stays the start's screen.</summary>
    public static class Debug
    {
        public static bool enabled = Environment.GetEnvironmentVariable("UNITY_LOG") != "0";
        public static void Log(object message) { if (enabled) Console.Error.WriteLine(message); }
        public static void LogError(object message) { if (enabled) Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { if (enabled) Console.Error.WriteLine("Exception: " + e); }
    }

    public enum KeyCode { Tab, Return, KeypadEnter }

    /// <summary>A key fed by the start is down during the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<string> fed = new HashSet<string>(), down = new HashSet<string>();

        public static void PressKey(string key) { lock (fed) fed.Add(key.ToLowerInvariant()); }
        internal static void NextFrame() { lock (fed) { down.Clear(); down.UnionWith(fed); fed.Clear(); } }
        internal static void Clear() { lock (fed) { fed.Clear(); down.Clear(); } }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString().ToLowerInvariant()); }
        public static bool GetKeyDown(string name) { return down.Contains(name.ToLowerInvariant()); }
    }

    public static class Application
    {
        internal static bool quitting;
        static Assembly game;

        /// <summary>The game's assembly: the first one holding a MonoBehaviour that isn't the engine's.</summary>
        static Assembly Game
        {
            get
            {
                return game ?? (game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a =>
                {
                    try { return a != typeof(Object).Assembly && a.GetTypes().Any(t => typeof(MonoBehaviour).IsAssignableFrom(t)); }
                    catch { return false; }
                }) ?? typeof(Object).Assembly);
            }
        }

        public static string version { get { return Game.GetName().Version.ToString(3); } }
        public static string identifier { get { return "com.DefaultCompany." + Game.GetName().Name; } }
        public static bool runInBackground { get; set; }
        public static bool isQuitting { get { return quitting; } }

        /// <summary>The folder of this player's files; the setting UNITY_DATA moves it (default ~/.games-client).</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".games-client");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// Only sets the flag that isQuitting reads and nothing shuts down, unlike Unity's player,
        /// which exits.
        /// </summary>
        public static void Quit() { quitting = true; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { try { return File.ReadAllText("/etc/machine-id").Trim(); } catch (IOException) { return Environment.MachineName; } }
        }
    }

    /// <summary>Kept in a JSON file in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Dictionary<string, JsonElement> Load()
        {
            try { return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)); }
            catch (Exception) { return new Dictionary<string, JsonElement>(); }
        }

        /// <summary>
        /// Each set reads the whole file and writes it back at once, where Unity keeps changes in
        /// memory until PlayerPrefs.Save or quit.
        /// </summary>
        static void Set(string key, object value)
        {
            var all = Load();
            all[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }

        public static bool HasKey(string key) { return Load().ContainsKey(key); }
        public static string GetString(string key) { return Load().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : ""; }
        public static int GetInt(string key) { return Load().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
    }

    public class Sprite : Object { }

    public class Canvas : Behaviour { }

    public class Animator : Behaviour
    {
        public string state { get; private set; }
        /// <summary>
        /// Play only records the state name and StopPlayback does nothing, so no animation runs,
        /// unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) { state = stateName; }
        public void StopPlayback() { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
