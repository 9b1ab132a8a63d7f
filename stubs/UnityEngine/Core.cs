// Stand-in for the Unity engine: value types, time, application, debug log, screen, player prefs
// and JSON, with only the members this project calls. Not Unity's code.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// System.Random.Next throws when minInclusive exceeds maxExclusive, where Unity's Range
        /// does not throw.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) { return random.Next(minInclusive, maxExclusive); }
        /// <summary>
        /// NextDouble never gives 1, while Unity's Random.value includes both 0 and 1.
        /// </summary>
        public static float value { get { return (float)random.NextDouble(); } }
    }

    public static class Time
    {
        internal static double unscaledTimeExact;
        private static float scale = 1;

        public static float time { get; private set; }
        public static float unscaledTime { get { return (float)unscaledTimeExact; } }
        public static float unscaledDeltaTime { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0, value); }
        }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            unscaledTimeExact += seconds;
            time += seconds * scale;
        }

        internal static void Reset()
        {
            unscaledTimeExact = 0;
            scale = 1;
            time = unscaledDeltaTime = 0;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public static class Application
    {
        /// <summary>Set by the host: the platform the game plays on.</summary>
        public static RuntimePlatform platform { get; set; }
        public static bool isEditor
        {
            get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; }
        }
        /// <summary>
        /// Fixed at true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }

        public static void ExternalEval(string script)
        {
            Engine.externalEvals.Add(script);
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Engine.externalCalls.Add(new KeyValuePair<string, object[]>(functionName, args));
        }

        public static void OpenURL(string url)
        {
            // The URL is only recorded and printed; Unity opens it.
            Engine.openedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        internal static void Reset()
        {
            platform = RuntimePlatform.LinuxPlayer;
            targetFrameRate = -1;
        }
    }

    public static class Debug
    {
        /// <summary>Set by the host: whether this is a development build.</summary>
        public static bool isDebugBuild { get; set; }

        private static void Write(string level, object message)
        {
            string line = level + ": " + message;
            Engine.log.Enqueue(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded; Unity frees assets no longer referenced.
            return new AsyncOperation();
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class JsonUtility
    {
        /// <summary>Fills the public fields through Newtonsoft.Json; like Unity, a field whose value does not fit keeps its default.</summary>
        public static T FromJson<T>(string json)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                Error = (sender, e) =>
                {
                    if (e.ErrorContext.Member != null)
                        e.ErrorContext.Handled = true;
                }
            };
            try
            {
                // Newtonsoft also fills public properties, which Unity's JsonUtility leaves
                // untouched.
                return Newtonsoft.Json.Linq.JToken.Parse(json).ToObject<T>(JsonSerializer.Create(settings));
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }
}
