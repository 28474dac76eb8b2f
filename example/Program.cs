// The start: a console host that does Unity's part for the framework's scripts on the stand-ins.
// It points the engine at this repository's Resources folders, starts the game-server and SDK-server
// stand-ins on free 127.0.0.1 ports, then runs the SQLite demo, the kit's demo (login and pay) and
// one RPC, stepping frames until each result is in, and quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIns;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static int Main()
    {
        // Walks up from the build output to the folder holding WMFramework.csproj, which becomes
        // the repository root and DataPath.
        var repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "WMFramework.csproj"))) repo = Path.GetDirectoryName(repo);
        EngineHost.DataPath = repo;
        // A fresh folder for each run keeps out data saved by earlier runs; it is deleted before
        // Main returns.
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "wmframework-example-" + Guid.NewGuid().ToString("N"));
        EngineHost.LogToConsole = Environment.GetEnvironmentVariable("WM_VERBOSE") == "1";

        using var game = new GameServer(HttpStandIn.FreePort(), HttpStandIn.FreePort());
        using var sdk = new SdkServer(HttpStandIn.FreePort());
        game.Handle("game.logic_hello.on_hello", data => ("", "hello, " + ((Dictionary<string, object>)data)["name"]));

        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        AlertManager.DefaultCanvas = canvas.AddComponent<Canvas>();

        var sqlite = new GameObject("SqliteDemo");
        var demo = sqlite.AddComponent<SqliteDemo>();
        demo.resultText = sqlite.AddComponent<Text>();
        // One frame of 1/60 s lets the demo's scripts run before its text is read.
        EngineHost.Step(1f / 60f);
        Console.WriteLine("SqliteDemo:\n" + demo.resultText.text);

        TALTAREN.Init(sdk.Url, "1001", "en");
        var kit = new GameObject("TALTARENDemo").AddComponent<TALTARENDemo>();
        EngineHost.Step(1f / 60f);
        kit.OnClickLogin();
        Wait(() => EngineHost.Log.Any(l => l.Contains("LOGIN UID:")), "login");
        // The log line carries an "Error: " prefix, which is stripped for printing.
        Console.WriteLine("TALTARENDemo login: " + EngineHost.Log.Last(l => l.Contains("LOGIN UID:")).Replace("Error: ", ""));
        kit.OnClickPay();
        Wait(() => sdk.Requests.Any(r => r.StartsWith("/rpc/taltaren.index.onClose") && r.Contains("Referer")), "pay");
        Console.WriteLine("TALTARENDemo pay page: " + sdk.Requests.First(r => r.StartsWith("/rpc/taltaren.logic_pay.do")));
        Console.WriteLine("TALTARENDemo pay closed unpaid (the SDK stand-in takes no payment)");

        bool connected = false;
        string failed = null;
        // Only the game server's HTTP port is listed, and either failure callback stores its
        // message so that Wait stops.
        RpcClient.inst.Init(new[] { "127.0.0.1:" + game.HttpPort }, "1.0.0", "en", 3, (p, t) => { }, () => connected = true, e => failed = e, n => failed = n);
        Wait(() => connected || failed != null, "RpcClient.Init");
        object answer = null;
        RpcClient.inst.Rpc("game.logic_hello.on_hello", new Dictionary<string, object> { { "name", "example" } }, a => answer = a, e => answer = "error: " + e);
        Wait(() => answer != null, "Rpc");
        Console.WriteLine("RpcClient answer: " + answer);

        Application.Quit();
        if (Directory.Exists(EngineHost.PersistentDataPath)) Directory.Delete(EngineHost.PersistentDataPath, true);
        return 0;
    }

    /// <summary>
    /// RunUntil steps frames until done returns true or the limit is hit; a timeout ends Main with
    /// an exception naming the step.
    /// </summary>
    static void Wait(Func<bool> done, string what)
    {
        if (!EngineHost.RunUntil(done, 20)) throw new TimeoutException(what + " did not finish");
    }
}
