// Stand-in for the Unity engine (UnityEngine): Application (levels, paths, quit), Time, Input (touches, keys, mouse set by the host), Screen, PlayerPrefs (a JSON file), Debug (standard output), SystemInfo and Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static string data;
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "GamePersistentData");
        /// <summary>
        /// Always Android here, unlike Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always false here, unlike Unity, which gives true inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        // The folder 002_Models, found above the program's folder or the current folder.
        public static string dataPath
        {
            get
            {
                if (data != null) return data;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "002_Models"))) return data = Path.Combine(d.FullName, "002_Models");
                return data = Path.Combine(Directory.GetCurrentDirectory(), "002_Models");
            }
        }

        public static void LoadLevel(string name) { Engine.pendingLoads.Add(name); }
        public static void LoadLevelAdditive(string name) { Engine.pendingLoads.Add("+" + name); }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
        {
            this.fingerId = fingerId; this.position = position; this.deltaPosition = deltaPosition; this.phase = phase;
        }
        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
        /// <summary>
        /// Always 1 in this stub, unlike Unity, which counts quick successive taps.
        /// </summary>
        public int tapCount { get { return 1; } }
        public override string ToString() { return "Touch " + fingerId + " " + phase + " at " + position; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Vector3 lastMouse;
        public static bool multiTouchEnabled { get; set; } = true;

        public static Touch[] touches { get { return multiTouchEnabled || current.Length < 2 ? (Touch[])current.Clone() : new[] { current[0] }; } }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>
        /// Keys exist only as the host feeds them with PressKey, and a fed key counts as down for
        /// just the next frame. GetKey is therefore true in that frame only, unlike Unity, where it
        /// stays true while the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key) || (key == KeyCode.Mouse0 && GetMouseButtonDown(0)); }
        public static bool GetKey(KeyCode key) { return down.Contains(key) || (key == KeyCode.Mouse0 && GetMouseButton(0)); }
        /// <summary>
        /// A key reads as released in the frame after it was fed, since EndFrame moves the down set
        /// into the up set.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key) || (key == KeyCode.Mouse0 && GetMouseButtonUp(0)); }

        static TouchPhase? First { get { return current.Length > 0 ? current[0].phase : (TouchPhase?)null; } }
        /// <summary>
        /// Mouse buttons follow only the phase of the first touch set by the host, and any button
        /// other than 0 gives false, where Unity reads the real mouse.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && First == TouchPhase.Began; }
        public static bool GetMouseButton(int button) { return button == 0 && First != null && First != TouchPhase.Ended && First != TouchPhase.Canceled; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && (First == TouchPhase.Ended || First == TouchPhase.Canceled); }
        public static Vector3 mousePosition { get { return current.Length > 0 ? (Vector3)current[0].position : lastMouse; } }

        internal static void SetTouches(Touch[] touches)
        {
            // Touches stay as set until the host sets them again, so a Began touch reads as Began
            // every frame, whereas Unity moves touch phases on by itself.
            current = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            if (current.Length > 0) lastMouse = current[0].position;
        }
        internal static void PressKey(KeyCode key) { nextDown.Add(key); }
        internal static void BeginFrame() { down = nextDown; nextDown = new HashSet<KeyCode>(); }
        internal static void EndFrame() { up = down; down = new HashSet<KeyCode>(); }
        internal static void Reset() { current = new Touch[0]; nextDown.Clear(); down.Clear(); up.Clear(); lastMouse = Vector3.zero; multiTouchEnabled = true; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 320f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        internal static void Set(int w, int h)
        {
            width = w; height = h;
            // Orientation is derived from the size the host sets: taller than wide gives Portrait,
            // and anything else gives LandscapeLeft.
            orientation = h > w ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
        }
    }

    // Kept in <persistentDataPath>/playerprefs.json: read on first use, written by Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                string file = FilePath;
                if (!File.Exists(file)) return values;
                try
                {
                    JsonData json = JsonMapper.ToObject(File.ReadAllText(file));
                    foreach (string kind in new[] { "ints", "floats", "strings" })
                        if (json.ContainsKey(kind))
                            foreach (string key in json[kind].Keys)
                            {
                                JsonData v = json[kind][key];
                                values[key] = kind == "strings" ? (object)(string)v : kind == "ints" ? (object)(int)v : (float)(v.IsDouble ? (double)v : (int)v);
                            }
                }
                catch (Exception e) { Debug.LogError("PlayerPrefs: can't read " + file + ": " + e.Message); }
                return values;
            }
        }
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter w = new JsonWriter(sb) { PrettyPrint = true };
            w.WriteObjectStart();
            foreach (string kind in new[] { "ints", "floats", "strings" })
            {
                w.WritePropertyName(kind);
                w.WriteObjectStart();
                foreach (KeyValuePair<string, object> p in Values)
                {
                    if (p.Value is int i && kind == "ints") { w.WritePropertyName(p.Key); w.Write(i); }
                    else if (p.Value is float f && kind == "floats") { w.WritePropertyName(p.Key); w.Write((double)f); }
                    else if (p.Value is string s && kind == "strings") { w.WritePropertyName(p.Key); w.Write(s); }
                }
                w.WriteObjectEnd();
            }
            w.WriteObjectEnd();
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }
        internal static void Reset() { values = null; }
    }

    public static class Debug
    {
        static void Write(string prefix, object message) { Console.WriteLine(prefix + (message == null ? "Null" : message.ToString())); }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(id)) return id;
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
        public static string deviceModel { get { return "Stand-in Android Device"; } }
        public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
    }

    public static class Random
    {
        static int seedValue = Environment.TickCount;
        /// <summary>
        /// Backed by System.Random, so a given seed yields other numbers than Unity's generator
        /// would.
        /// </summary>
        static System.Random rng = new System.Random(seedValue);
        public static int seed { get { return seedValue; } set { seedValue = value; rng = new System.Random(value); } }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
        public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }
    }
}
