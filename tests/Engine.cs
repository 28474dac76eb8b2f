/*
 * Base class for the engine tests. Its constructor resets the engine host, points the data path at
 * the repository and the persistent path at a per-test temp folder, and clears the log. Dispose
 * resets the host again and deletes that folder. In between, helpers step frames, build a canvas,
 * click buttons, search the live objects and search the log.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a clean engine: no objects, the repository as data path, fresh prefs.</summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// Set once per run by walking up from the build output until a folder holds
    /// WMFramework.csproj. If no ancestor holds it, GetDirectoryName finally yields null and
    /// Path.Combine throws.
    /// </summary>
    public static readonly string Repo = FindRepo();

    static string FindRepo()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "WMFramework.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    /// <summary>
    /// A new random folder for each test instance; the constructor creates it, and Dispose deletes
    /// it while ignoring an IOException.
    /// </summary>
    protected readonly string Temp = Path.Combine(Path.GetTempPath(), "wmtest-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineHost.Reset();
        EngineHost.DataPath = Repo;
        EngineHost.PersistentDataPath = Path.Combine(Temp, "persistent");
        Directory.CreateDirectory(Temp);
        EngineHost.ClearLog();
    }

    /// <summary>
    /// Every step advances the host by the same time, so n default frames are n/60 seconds, e.g.
    /// Frames(30) is half a second.
    /// </summary>
    protected static void Frames(int n, float seconds = 1f / 60f) { for (int i = 0; i < n; i++) EngineHost.Step(seconds); }

    protected static Canvas NewCanvas()
    {
        var go = new GameObject("Canvas");
        go.AddComponent<RectTransform>();
        return go.AddComponent<Canvas>();
    }

    /// <summary>Clicks the Button at path below root ("" the root itself), as a player's click does.</summary>
    protected static void Click(Component root, string path)
    {
        (path == "" ? root.transform : root.transform.Find(path)).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    /// <summary>
    /// Returns the first T found on an object in EngineHost.Objects order, or null when no object
    /// has one.
    /// </summary>
    protected static T Find<T>() where T : Component
    {
        foreach (var g in EngineHost.Objects) { var c = g.GetComponent<T>(); if (c != null) return c; }
        return null;
    }

    protected static bool Logged(string text) { foreach (var l in EngineHost.Log) if (l.Contains(text)) return true; return false; }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(Temp, true); } catch (IOException) { }
    }
}
