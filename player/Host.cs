// The engine host: starts the game on a landscape phone screen, runs the frames at a fixed step and feeds them
// touches and keys; prints the screen as text. The console program and the tests both drive the game through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using KGui;
using UnityEngine;

public static class Host
{
    public const float FrameTime = 1f / 30f;
    public const int Width = 1280, Height = 720;

    public static WebServices.WebServicesServer WebServices { get; private set; }

    /// <summary>Starts the web-services stand-in (unless GAME_WEB_SERVICES already names one), resets the engine
    /// and loads the first scene.</summary>
    public static void Start(string dataDir, string firstScene = SceneManager.Names.Splash)
    {
        if (WebServices == null && Environment.GetEnvironmentVariable("GAME_WEB_SERVICES") == null)
            StartWebServices();
        EngineHost.Reset(dataDir);
        EngineHost.SetScreen(Width, Height);
        EngineHost.SceneBuilder = Scenes.Build;
        Application.LoadLevel(firstScene);
        Frame();
    }

    /// <summary>Starts a new web-services stand-in on a free port and points the game's web requests at it.</summary>
    public static void StartWebServices()
    {
        if (WebServices != null) WebServices.Stop();
        WebServices = global::WebServices.WebServicesServer.Start(0);
        Environment.SetEnvironmentVariable("GAME_WEB_SERVICES", WebServices.BaseUrl);
    }

    public static void Frame()
    {
        EngineHost.Frame(FrameTime);
    }

    public static void Wait(float seconds)
    {
        for (float t = 0; t < seconds && !EngineHost.QuitRequested; t += FrameTime)
            Frame();
    }

    /// <summary>Runs frames until the condition holds; false when it still fails after the time given.</summary>
    public static bool WaitFor(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds; t += FrameTime)
        {
            if (condition()) return true;
            Frame();
            if (EngineHost.QuitRequested) break;
            System.Threading.Thread.Sleep(0);
        }
        return condition();
    }

    public static void Tap(Vector2 pos)
    {
        Touch(pos, TouchPhase.Began);
        Touch(pos, TouchPhase.Ended);
        EngineHost.SetTouches();
    }

    /// <summary>Taps the screen point where the first active object of that name shows its collider.</summary>
    public static bool Tap(string name)
    {
        Vector2? pos = ScreenPointOf(name);
        if (pos == null) return false;
        Tap(pos.Value);
        return true;
    }

    /// <summary>A finger that stays down and moves a little, so the scripts see Moved.</summary>
    public static void Hold(Vector2 pos, float seconds)
    {
        Touch(pos, TouchPhase.Began);
        int i = 0;
        for (float t = 0; t < seconds; t += FrameTime, i++)
            Touch(pos + new Vector2(i % 2, 0), TouchPhase.Moved, new Vector2(i % 2 == 0 ? -1 : 1, 0));
        Touch(pos, TouchPhase.Ended);
        EngineHost.SetTouches();
    }

    public static void Key(KeyCode key)
    {
        EngineHost.PressKey(key);
        Frame();
    }

    static void Touch(Vector2 pos, TouchPhase phase, Vector2 delta = default(Vector2))
    {
        EngineHost.SetTouches(new Touch(0, pos, delta, phase));
        Frame();
    }

    public static GameObject FindActive(string name)
    {
        return EngineHost.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public static Vector2? ScreenPointOf(string name)
    {
        foreach (var go in EngineHost.SceneObjects())
        {
            if (go.name != name || !go.activeInHierarchy) continue;
            var collider = go.GetComponent<Collider>();
            if (collider == null || !collider.enabled) continue;
            var cam = CameraFor(go);
            if (cam == null) continue;
            return (Vector2)cam.WorldToScreenPoint(collider.bounds.center);
        }
        return null;
    }

    static Camera CameraFor(GameObject go)
    {
        return Camera.allCameras.FirstOrDefault(c => c.enabled && (c.cullingMask & (1 << go.layer)) != 0);
    }

    /// <summary>What a person would see: each active object with a renderer or text on, top of the screen first,
    /// leaving out what a large image drawn over it hides.</summary>
    public static string ScreenText()
    {
        var shown = new List<Shown>();
        foreach (var go in EngineHost.SceneObjects())
        {
            var renderer = go.GetComponent<Renderer>();
            if (renderer == null || !renderer.enabled || !go.activeInHierarchy) continue;
            var cam = CameraFor(go);
            if (cam == null) continue;
            var text = go.GetComponent<TextMesh>();
            var material = renderer.sharedMaterial;
            if (text == null && (material == null || material.color.a <= 0)) continue;
            if (text != null && string.IsNullOrEmpty(text.text)) continue;
            Vector3 size = go.transform.lossyScale;
            if (size.x == 0 || size.y == 0) continue;
            var pos = cam.WorldToScreenPoint(go.transform.position);
            if (pos.x < 0 || pos.x > Width || pos.y < 0 || pos.y > Height) continue;
            var line = new StringBuilder();
            line.AppendFormat(CultureInfo.InvariantCulture, "({0,4:0},{1,4:0}) {2}", pos.x, pos.y, go.name);
            if (text != null) line.Append("  text \"" + text.text.Replace("\n", "\\n") + "\"");
            else line.Append("  " + material.name);
            var button = go.GetComponent<KUIButton>();
            if (button != null) line.Append("  [" + button.currentStatus + "]");
            Vector3 a = cam.WorldToScreenPoint(go.transform.position - size / 2), b = cam.WorldToScreenPoint(go.transform.position + size / 2);
            bool large = text == null && Math.Abs((b.x - a.x) * (b.y - a.y)) >= 0.2f * Width * Height;
            shown.Add(new Shown { pos = pos, depth = cam.depth, min = new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y)), max = new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y)), large = large, line = line.ToString() });
        }
        var sb = new StringBuilder();
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- screen {0}x{1}, scene {2}, {3:0.0} s ---", Width, Height, Application.loadedLevelName, Time.time));
        foreach (var s in shown.Where(s => !shown.Any(over => over.large && over.Covers(s))).OrderByDescending(s => Math.Round(s.pos.y)).ThenBy(s => s.pos.x))
            sb.AppendLine(s.line);
        return sb.ToString();
    }

    class Shown
    {
        public Vector3 pos;
        public Vector2 min, max;
        public float depth;
        public bool large;
        public string line;

        /// <summary>Drawn after the other (a later camera, or nearer in the same) and over its place.</summary>
        public bool Covers(Shown other)
        {
            bool later = depth > other.depth || (depth == other.depth && pos.z < other.pos.z - 0.001f);
            return later && other.pos.x >= min.x && other.pos.x <= max.x && other.pos.y >= min.y && other.pos.y <= max.y;
        }
    }
}
