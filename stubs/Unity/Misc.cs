// Stand-in for the Unity engine (not the real engine): time, input, settings, saved preferences,
// JSON, and the small value types and components the game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Game time: it advances by Engine.FrameTime each frame.</summary>
        public static float time { get; internal set; }
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("ERROR: " + message);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version { get; set; } = "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The folder of GAME_DATA_DIR, else game-data in the temporary folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Only records the URL in Engine.Said; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Engine.Said.Add("Opened " + url);

        /// <summary>
        /// Unity closes the player here; this stub only records the call and sets
        /// Engine.QuitRequested.
        /// </summary>
        public static void Quit()
        {
            Engine.Said.Add("Application quit");
            Engine.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>This device's id, made once and kept in the persistent folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file);
            }
        }
    }

    /// <summary>Kept in PlayerPrefs.json in the persistent folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Ints and strings sit in separate maps, so one key can hold both at once; Unity keeps one
        /// value per key.
        /// </summary>
        internal class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        internal static Store prefs;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Prefs => prefs ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Store>(System.IO.File.ReadAllText(File)) : new Store();

        public static bool HasKey(string key) => Prefs.ints.ContainsKey(key) || Prefs.strings.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key) => Prefs.strings.TryGetValue(key, out string v) ? v : string.Empty;

        public static void SetInt(string key, int value)
        {
            Prefs.ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Prefs.strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.strings.Remove(key);
            Save();
        }

        public static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties, which Unity's JsonUtility leaves out.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        /// <summary>Text that is not JSON throws ArgumentException, as in Unity.</summary>
        public static T FromJson<T>(string json)
        {
            try { return string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        /// <summary>The player pressed the key: it is down during the next frame.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame() => down.Clear();

        internal static void Clear()
        {
            pressed.Clear();
            down.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed defaults and can be set; Unity reports the real screen and makes
        /// them read-only.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Abs(int value) => Math.Abs(value);
    }

    /// <summary>
    /// Empty here; Unity's Random has members such as Range and value.
    /// </summary>
    public static class Random { }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color black => new Color(0, 0, 0);
        /// <summary>
        /// Compares exactly, while Unity's Color equality allows a tiny difference.
        /// </summary>
        public static bool operator ==(Color x, Color y) => x.Equals(y);
        public static bool operator !=(Color x, Color y) => !x.Equals(y);
        public override bool Equals(object o) => o is Color c && c.r == r && c.g == g && c.b == b && c.a == a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        /// <summary>
        /// Names three colours; Unity always prints the RGBA form with fixed decimals.
        /// </summary>
        public override string ToString() =>
            this == red ? "red" : this == green ? "green" : this == blue ? "blue" : $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public static bool operator ==(Rect p, Rect q) => p.Equals(q);
        public static bool operator !=(Rect p, Rect q) => !p.Equals(q);
        public override bool Equals(object o) => o is Rect r && r.x == x && r.y == y && r.width == width && r.height == height;
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
    }

    public enum FilterMode { Point, Bilinear }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored; Unity uses them for the sprite's area and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Engine.Said.Add("Sound " + clip.name);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>Maps world units to screen pixels one to one, from the bottom-left corner.</summary>
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                // Takes the first active, enabled camera; Unity's Camera.main takes only a camera
                // tagged MainCamera.
                foreach (GameObject o in Engine.objects)
                    if (o.activeInHierarchy && o.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public class SerializeField : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
