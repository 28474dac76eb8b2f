// Stand-in for the Unity engine's player loop (not a Unity API): EngineHost runs the frames that
// Unity would run: Start, FixedUpdate, Update, coroutines, tweens and LateUpdate. Also here: Time,
// Debug, Application, PlayerPrefs, SystemInfo, Screen, Input and KeyCode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static bool loadingAsset;
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> waiting = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<string> log = new List<string>();

        /// <summary>Called after each frame's Update: DOTween's stand-in moves its tweens here.</summary>
        internal static event Action<float, float> AfterUpdate;

        internal static void Register(GameObject g) { objects.Add(g); }
        /// <summary>The live objects of the scene, oldest first.</summary>
        public static IReadOnlyList<GameObject> Objects { get { return objects.ToList(); } }
        internal static void Unregister(GameObject g) { objects.Remove(g); }

        /// <summary>The Application.dataPath; Resources.Load searches the folders named Resources below it.</summary>
        public static string DataPath { get; set; } = Directory.GetCurrentDirectory();
        /// <summary>The Application.persistentDataPath: the PlayerPrefs file and downloads.</summary>
        public static string PersistentDataPath
        {
            get { return persistent; }
            set { persistent = value; PlayerPrefs.Reload(); }
        }
        static string persistent = Path.Combine(Path.GetTempPath(), "wmframework-persistent");

        /// <summary>Every line Debug.Log, LogWarning and LogError wrote, oldest first.</summary>
        public static IReadOnlyList<string> Log { get { lock (log) return log.ToList(); } }
        public static void ClearLog() { lock (log) log.Clear(); }
        /// <summary>Whether Debug.Log* also write to the console (they are kept in Log either way).</summary>
        public static bool LogToConsole { get; set; } = true;
        internal static void Write(string line) { lock (log) log.Add(line); if (LogToConsole) Console.WriteLine(line); }

        /// <summary>Makes Input.GetKeyDown(key) true during the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>Runs one frame that advances the clocks by seconds.</summary>
        public static void Step(float seconds)
        {
            Time.Advance(seconds);
            Send("Start");
            Send("FixedUpdate");
            Send("Update");
            foreach (var c in waiting.ToList()) c.Resume();
            AfterUpdate?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            Send("LateUpdate");
            keysDown.Clear();
        }

        /// <summary>Sends a frame message to each live, enabled behaviour; Start goes once, before the others.</summary>
        static void Send(string message)
        {
            foreach (var mb in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                if (mb.destroyed || !mb.isActiveAndEnabled || mb.started != (message != "Start")) continue;
                mb.started = true;
                mb.Call(message);
            }
        }

        /// <summary>Steps frames as the clock runs, as a player does, until done() is true; false when
        /// timeoutSeconds ran out first.</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double last = 0;
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                System.Threading.Thread.Sleep(5);
                double now = clock.Elapsed.TotalSeconds;
                Step((float)Math.Min(now - last, 0.1));
                last = now;
            }
            return true;
        }

        /// <summary>Destroys every object (OnDestroy runs), as quitting or a fresh scene does.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToList()) if (!g.destroyed && g.transform.parent == null) Object.Destroy(g);
            objects.Clear();
            waiting.Clear();
            keysDown.Clear();
            Time.timeScale = 1;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Write(message + ""); }
        public static void LogWarning(object message) { EngineHost.Write("Warning: " + message); }
        public static void LogError(object message) { EngineHost.Write("Error: " + message); }
        public static void LogException(Exception e) { EngineHost.Write("Exception: " + e); }
    }

    public static class Application
    {
        public static string dataPath { get { return EngineHost.DataPath; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        /// <summary>Quitting destroys every object, so their OnDestroy runs.</summary>
        public static void Quit() { Debug.Log("Application.Quit"); EngineHost.Reset(); }
        /// <summary>No browser runs here: the URL is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        internal static void Reload() { values = null; }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class SystemInfo
    {
        /// <summary>The machine id this system keeps, as Unity's Linux player reads it.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
        }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum KeyCode { None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
    }
}
