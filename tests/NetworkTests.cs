/*
 * Runs the networking client end to end against a GameServer that is given two ports from
 * HttpStandIn.FreePort(). Most tests call RpcClient.inst.Init, whose callbacks record progress
 * values, readiness, error texts and notices into this class's fields. They then pump the engine
 * with EngineHost.RunUntil until a condition holds or its seconds run out. Server behaviour is
 * scripted through GameServer: lines, status, handlers, broadcasts and dropped connections.
 * Assertions read both the client's callbacks and the commands the server recorded. Lower-level
 * tests drive EDTcpClient, CountPing, PushManager and WMHttpClient directly, using raw TcpListener
 * sockets where a peer has to misbehave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Encryptspace;
using System.Threading;
using StandIns;
using UnityEngine;
using Xunit;

public class NetworkTests : EngineTest
{
    /// <summary>
    /// Each test gets its own server; Dispose tears down the engine base first and then stops this
    /// server.
    /// </summary>
    readonly GameServer server = new GameServer(HttpStandIn.FreePort(), HttpStandIn.FreePort());
    /// <summary>
    /// These fields collect what Init's four callbacks report: progress values in arrival order,
    /// the ready flag, error texts, and the last notice.
    /// </summary>
    readonly List<float> progress = new List<float>();
    bool ready;
    readonly List<string> errors = new List<string>();
    string notice;

    public override void Dispose() { base.Dispose(); server.Dispose(); }

    /// <summary>
    /// By default this points the client at the server's HTTP port on loopback. The callbacks only
    /// record into the fields, so tests assert on those fields after pumping the engine.
    /// </summary>
    void Init(int retries = 3, string address = null)
    {
        RpcClient.inst.Init(new[] { address ?? "127.0.0.1:" + server.HttpPort }, "1.0.0", "cn", retries,
            (p, text) => progress.Add(p), () => ready = true, e => errors.Add(e), n => notice = n);
    }

    /// <summary>
    /// Tests that need a live TCP session start here: Init, then up to 20 seconds of pumping until
    /// the ready callback fires.
    /// </summary>
    void Connect()
    {
        Init();
        Assert.True(EngineHost.RunUntil(() => ready, 20));
    }

    [Fact]
    public void InitConnectsToTheOnlyLine()
    {
        // The second Init arrives while the first is still running. It is rejected with exactly
        // one error, and the first initialization carries on to ready.
        Init();
        Init();
        Assert.Equal(new[] { "正在初始化，不能重复初始化！" }, errors.ToArray());
        Assert.True(EngineHost.RunUntil(() => ready, 20));
        Assert.True(RpcClient.inst.IsInitSuccuss && RpcClient.inst.isConnected);
        // The full list is compared, not just its last value, because the expected sequence
        // reports 0.5 twice.
        Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.5f, 0.6f, 0.7f, 0.8f }, progress.ToArray());
        Assert.Equal(server.TcpPort, RpcClient.inst.GateData.connTcpPort);
        // With only the default line configured, no HTTP ping command reaches the server.
        Assert.DoesNotContain("connector.logic_responseServer.on_PingByHttp", server.Commands);
    }

    [Fact]
    public void SeveralLinesAreChosenByHttpPings()
    {
        // With two lines, the client pings over HTTP before choosing one. The assertion pins the
        // exact total of 12 pings across both lines.
        server.Lines = new List<string> { "north", "south" };
        Init();
        Assert.True(EngineHost.RunUntil(() => ready, 30));
        Assert.Equal(12, server.Commands.Count(c => c == "connector.logic_responseServer.on_PingByHttp"));
        Assert.True(Logged("HttpPing获得最优线路 host:127.0.0.1 tcp:" + server.TcpPort));
    }

    [Fact]
    public void FixingNoticeAndRefusedVersionServer()
    {
        // A fixing status stops initialization at the notice callback, so ready never fires.
        server.Status = "fixing";
        server.FixedNotice = "back at noon";
        Init();
        Assert.True(EngineHost.RunUntil(() => notice != null, 10));
        Assert.Equal("back at noon", notice);
        Assert.False(ready);

        // The log is cleared so the count below sees only the second Init's version requests.
        EngineHost.ClearLog();
        // Nothing listens on this fresh port, so every version request fails. With a retry limit
        // of 2, exactly two attempts are logged before the retry-limit error is reported.
        RpcClient.inst.Init(new[] { "127.0.0.1:" + HttpStandIn.FreePort() }, "1.0.0", "cn", 2, (p, t) => { }, () => ready = true, e => errors.Add(e), n => { });
        Assert.True(EngineHost.RunUntil(() => errors.Count > 0, 20));
        Assert.Equal(new[] { "连接失败，重试超过最大次数！" }, errors.ToArray());
        Assert.Equal(2, EngineHost.Log.Count(l => l.Contains("开始请求version")));
    }

    [Fact]
    public void RpcOverTcp()
    {
        // Each handler returns a pair of error code and data, where an empty code means success.
        // on_slow sleeps 1.5 s, which outlasts the 300 ms client timeout used further down.
        server.Handle("game.logic_bag.on_use", d => ("", new Dictionary<string, object> { { "used", d } }));
        server.Handle("game.logic_bag.on_expired", d => (RpcClient.SESSION_EXPIRED, null));
        server.Handle("game.logic_bag.on_sign", d => (RpcClient.SIGN_ERROR, null));
        server.Handle("game.logic_bag.on_slow", d => { Thread.Sleep(1500); return ("", d); });
        var shown = new List<string>();
        var hidden = new List<string>();
        // Each show call returns the token "wait" plus the show count. Because of that, the last
        // hidden token can be matched against the last issued one.
        RpcClient.inst.SetupWaitUI(text => { shown.Add(text); return "wait" + shown.Count; }, uuid => hidden.Add(uuid));
        var special = new List<string>();
        RpcClient.inst.OnSpecialError += (code, msg) => special.Add(code);
        // Before Init, Rpc returns null and reports through the error callback immediately. That
        // is why errors.Single() holds without pumping the engine.
        Assert.Null(RpcClient.inst.Rpc("game.logic_bag.on_use", 1, null, e => errors.Add(e)));
        Assert.Equal("ERROR: HAVE NOT INIT", errors.Single());
        Connect();
        // Server time is set some time after connecting, hence the wait. ServerTime is in seconds
        // and is checked to within 5 s either side of the test's clock.
        Assert.True(EngineHost.RunUntil(() => RpcClient.inst.ServerTimeMS > 0, 5));
        Assert.InRange(RpcClient.inst.ServerTime, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);

        var answers = new List<object>();
        RpcClient.inst.Rpc("game.logic_bag.on_use", 7L, a => answers.Add(a), e => errors.Add(e));
        // The payload is 3000 characters of three bytes each in UTF-8, so 9000 bytes. Its exact
        // echo shows that multi-byte text survives the round trip.
        RpcClient.inst.RpcWait("game.logic_bag.on_use", new string('长', 3000), a => answers.Add(a), e => errors.Add(e));
        Assert.True(EngineHost.RunUntil(() => answers.Count == 2, 10));
        Assert.Equal(7L, ((Dictionary<string, object>)answers[0])["used"]);
        Assert.Equal(new string('长', 3000), ((Dictionary<string, object>)answers[1])["used"]);
        // RpcWait shows the wait UI with empty text and hides it with the token that show
        // returned.
        Assert.Equal("", shown.Last());
        Assert.Equal("wait" + shown.Count, hidden.Last());

        RpcClient.inst.RpcWithoutBack("game.logic_bag.on_log", "hi");
        var big = new string('x', 100000);
        // RpcShard sends 100000 characters, and the answer has to equal the whole string that was
        // sent.
        RpcClient.inst.RpcShard("game.logic_bag.on_upload", big, a => answers.Add(a), e => errors.Add(e));
        Assert.True(EngineHost.RunUntil(() => answers.Count == 3, 10));
        Assert.Equal(big, answers[2]);
        Assert.Contains("game.logic_bag.on_log", server.Commands);
        Assert.Contains("game.logic_bag.on_upload", server.Commands);

        errors.Clear();
        // SESSION_EXPIRED and SIGN_ERROR each reach both OnSpecialError and the per-call error
        // callback. Together with the timeout, that makes three errors.
        RpcClient.inst.Rpc("game.logic_bag.on_expired", null, null, e => errors.Add(e));
        RpcClient.inst.Rpc("game.logic_bag.on_sign", null, null, e => errors.Add(e));
        RpcClient.inst.RpcWithTimeout("game.logic_bag.on_slow", 1, true, 300, a => answers.Add(a), e => errors.Add(e));
        Assert.True(EngineHost.RunUntil(() => errors.Count == 3, 10));
        Assert.Equal(new[] { RpcClient.SESSION_EXPIRED, RpcClient.SIGN_ERROR }, special.ToArray());
        Assert.Equal("Client Time Out !", errors[2]);
        // The slow call's late answer is still received and logged. answers stays at 3, though, so
        // the callback of the timed-out call is not invoked.
        Assert.True(EngineHost.RunUntil(() => Logged("【超时接收】"), 5));
        Assert.Equal(3, answers.Count);
    }

    [Fact]
    public void RpcOverHttp()
    {
        server.Handle("game.logic_shop.on_list", d => ("", new List<object> { "a", d }));
        var answers = new List<object>();
        // RpcHttp before Init fails immediately with the same not-initialized error as Rpc.
        RpcClient.inst.RpcHttp("game.logic_shop.on_list", 1, a => answers.Add(a), e => errors.Add(e));
        Assert.Equal("ERROR: HAVE NOT INIT", errors.Single());
        // RpcHttpWithOutInit takes host and port directly and needs no Init. The handler answers
        // with "a" followed by the data sent, so 2L comes back as the list's second item.
        RpcClient.inst.RpcHttpWithOutInit("127.0.0.1", server.HttpPort, "game.logic_shop.on_list", 2L, true, false, a => answers.Add(a), e => errors.Add(e));
        Assert.True(EngineHost.RunUntil(() => answers.Count == 1, 10));
        Assert.Equal(new List<object> { "a", 2L }, answers[0]);

        server.ConnectorTcpPort = 0;   // an HTTP-only connector: TCP requests report an error
        Connect();
        Assert.Null(RpcClient.inst.Rpc("game.logic_shop.on_list", 1, null, e => errors.Add(e)));
        Assert.Equal("ERROR: NOT CONNECTED", errors.Last());
        errors.Clear();
        int waits = 0, hides = 0;
        // Of the three HTTP calls below, only RpcHttpWait uses the wait UI. So exactly one show
        // and one hide are expected.
        RpcClient.inst.SetupWaitUI(t => { waits++; return "u"; }, u => hides++);
        RpcClient.inst.RpcHttp("game.logic_shop.on_list", 3L, a => answers.Add(a), e => errors.Add(e));
        RpcClient.inst.RpcHttpWait("game.logic_shop.on_list", 4L, a => answers.Add(a), e => errors.Add(e));
        // This call has no callback, so the wait below detects its arrival through the server's
        // command log.
        RpcClient.inst.RpcHttpWithoutBack("game.logic_shop.on_buy", 5L);
        Assert.True(EngineHost.RunUntil(() => answers.Count == 3 && server.Commands.Contains("game.logic_shop.on_buy"), 10));
        Assert.Equal(1, waits);
        Assert.Equal(1, hides);
        // Registering on_buy again replaces its handler. Over HTTP, the session-expired code
        // reaches the error callback unchanged.
        server.Handle("game.logic_shop.on_buy", d => (RpcClient.SESSION_EXPIRED, null));
        RpcClient.inst.RpcHttp("game.logic_shop.on_buy", 1, null, e => errors.Add(e));
        Assert.True(EngineHost.RunUntil(() => errors.Count == 1, 10));
        Assert.Equal(RpcClient.SESSION_EXPIRED, errors[0]);
    }

    [Fact]
    public void ServerPushesAndRequests()
    {
        Connect();
        var pushed = new List<object>();
        RpcClient.inst.On("chat.push", d => pushed.Add(d));
        server.Broadcast("chat.push", "hello");
        Assert.True(EngineHost.RunUntil(() => pushed.Count == 1, 5));
        Assert.Equal("hello", pushed[0]);
        // After RemoveOn, the same push is only logged as a command nobody listens for.
        RpcClient.inst.RemoveOn("chat.push");
        server.Broadcast("chat.push", "again");
        Assert.True(EngineHost.RunUntil(() => Logged("收到未监听的命令：chat.push"), 5));

        // For a server-initiated request, the handler answers through reply with an error text and
        // data. For r1 that is 41 + 1 = 42.
        RpcClient.inst.OnServerRequest("ask.age", (d, reply) => reply("", (long)d + 1));
        server.RequestClient("r1", "ask.age", 41L);
        // No handler is registered for ask.nothing. The client still replies, with an error text
        // that names the command.
        server.RequestClient("r2", "ask.nothing", null);
        Assert.True(EngineHost.RunUntil(() => server.Replies.Count == 2, 5));
        var replies = server.Replies.ToArray();
        Assert.Equal("r1", replies[0]["sendId"]);
        Assert.Equal(42L, replies[0]["data"]);
        Assert.Equal("", replies[0]["errMsg"]);
        Assert.Equal("error! 收到未监听的请求ask.nothing", replies[1]["errMsg"]);
    }

    [Fact]
    public void DroppedConnectionReconnects()
    {
        Connect();
        int down = 0, up = 0;
        RpcClient.inst.OnDisconnected += () => down++;
        RpcClient.inst.OnReconnected += () => up++;
        // The test waits until the server sees the connection before dropping it, so the drop hits
        // a live session.
        Assert.True(EngineHost.RunUntil(() => server.Connections == 1, 5));
        server.DropConnections();
        Assert.True(EngineHost.RunUntil(() => down == 1, 10));
        Assert.True(EngineHost.RunUntil(() => up == 1, 10));
        Assert.True(RpcClient.inst.isConnected);
        var answers = new List<object>();
        // An Rpc after reconnecting has to be answered, which shows the new session carries
        // requests. No error callback is given.
        RpcClient.inst.Rpc("any.logic.on_x", 1L, a => answers.Add(a), null);
        Assert.True(EngineHost.RunUntil(() => answers.Count == 1, 5));
    }

    [Fact]
    public void CountPingMeasuresEachArea()
    {
        Dictionary<string, PingData> seen = null;
        CountPing.inst.callback_getNowPingData = d => seen = d;
        var areas = new Dictionary<string, RpcCommon.ConnectorAddress>
        {
            { "eu", new RpcCommon.ConnectorAddress { host = "no-such-host.invalid" } },   // unresolvable: skipped
            { "cn", new RpcCommon.ConnectorAddress { host = "127.0.0.1" } },
        };
        CountPing.inst.init(areas, 3, 1, 2);
        // The unresolvable host is logged during init itself, before any pumping.
        Assert.True(Logged("dns解析失败，host：no-such-host.invalid"));
        Assert.True(EngineHost.RunUntil(() => seen != null && seen.ContainsKey("cn"), 10));
        Assert.False(seen["cn"].isTimeOut);
        Assert.InRange(CountPing.inst.getAvgPingTime("cn"), 0, 100);
        // An area that was never configured yields -1.
        Assert.Equal(-1, CountPing.inst.getAvgPingTime("am"));
        // The count includes both configured areas, including the one whose DNS lookup failed.
        Assert.Equal(2, CountPing.inst.m_ConnectorCount);

        // The private per-area sample queue is reached through reflection so that known samples
        // can be planted.
        var queue = ((Dictionary<string, Queue<PingData>>)typeof(CountPing).GetField("m_areaData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CountPing.inst))["cn"];
        queue.Clear();
        // With samples 10 and a timeout, counting the timeout's -1 would give (10 - 1) / 2 = 4.5
        // instead of 10.
        queue.Enqueue(new PingData { time = 10 });
        queue.Enqueue(new PingData { time = -1, isTimeOut = true });
        Assert.Equal(10, CountPing.inst.getAvgPingTime("cn"));   // timeouts are not averaged in
    }

    /// <summary>
    /// Builds a raw frame: a 16-byte header followed by the UTF-8 body. Byte 2 is the compress
    /// flag, and bytes 8 to 11 hold the total length as a uint in host byte order, e.g. 17 for body
    /// "1". Byte 1 holds 171 XORed with every byte from index 2 to the end.
    /// </summary>
    static byte[] HeartbeatPacket(byte compress, string text, bool badCheck = false)
    {
        var body = Encoding.UTF8.GetBytes(text);
        var packet = new byte[16 + body.Length];
        packet[0] = 102; packet[2] = compress; packet[5] = 0; packet[6] = 1;   // main 0, sub 1: heartbeat, not encrypted
        BitConverter.GetBytes((uint)packet.Length).CopyTo(packet, 8);
        body.CopyTo(packet, 16);
        byte check = 171;
        // The checksum covers the length and the body, so it has to be computed after both are
        // written.
        for (int i = 2; i < packet.Length; i++) check ^= packet[i];
        // badCheck flips the lowest bit, so the checksum is wrong by exactly one bit.
        packet[1] = badCheck ? (byte)(check ^ 1) : check;
        return packet;
    }

    [Fact]
    public void TcpClientReadsOnPastBadPackets()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var client = new EDTcpClient();
        var connected = new System.Collections.Concurrent.ConcurrentQueue<string>();
        // The connected callback receives the id and the success flag concatenated into one
        // string. The wait below builds the same string from id and true.
        var id = client.EDBeginConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, (cid, ok) => connected.Enqueue(cid + ok), (cid, d) => { }, (cid, e) => { });
        using var peer = listener.AcceptTcpClient();
        Assert.True(SpinWait.SpinUntil(() => connected.Contains(id + true), 5000));
        var stream = peer.GetStream();
        // A frame with a bad checksum is only logged, and the client keeps reading.
        stream.Write(HeartbeatPacket(0, "1", true));
        Assert.True(SpinWait.SpinUntil(() => Logged("错误的数据包校验码"), 5000));
        // Both frames go out in one write. The first claims compression but carries non-zlib
        // bytes, so it is logged as a decompression failure. The second frame's body, 12345, still
        // sets ServerTime.
        stream.Write(HeartbeatPacket(1, "not zlib !").Concat(HeartbeatPacket(0, "12345")).ToArray());
        Assert.True(SpinWait.SpinUntil(() => client.ServerTime == 12345, 5000));
        Assert.True(Logged("解压失败"));
        client.DestroyThis();
        listener.Stop();

        // Each UTF-8 byte is expected to gain 5, wrapping modulo 256. "é" is two bytes in UTF-8,
        // so the result is two bytes long.
        Assert.Equal(Encoding.UTF8.GetBytes("é").Select(b => (byte)(b + 5)).ToArray(), Encrypt.encrypt("é"));
    }

    [Fact]
    public void TcpClientConnectAgainIgnoresTheEarlierAttempt()
    {
        var full = new TcpListener(IPAddress.Loopback, 0);   // never accepts: once its queue is full, connects wait
        full.Start(1);
        int fullPort = ((IPEndPoint)full.LocalEndpoint).Port;
        // Three unawaited connects fill the backlog of 1, so the client's first attempt against
        // fullPort stalls.
        var fillers = Enumerable.Range(0, 3).Select(_ => new TcpClient()).ToList();
        foreach (var f in fillers) _ = f.ConnectAsync(IPAddress.Loopback, fullPort);
        var good = new TcpListener(IPAddress.Loopback, 0);
        good.Start();
        var client = new EDTcpClient();
        var results = new System.Collections.Concurrent.ConcurrentQueue<string>();
        client.EDBeginConnect("127.0.0.1", fullPort, (cid, ok) => results.Enqueue(cid + ok), (cid, d) => { }, (cid, e) => { });
        // The pause gives the first attempt time to start before the second replaces it.
        Thread.Sleep(100);
        var id = client.EDBeginConnect("127.0.0.1", ((IPEndPoint)good.LocalEndpoint).Port, (cid, ok) => results.Enqueue(cid + ok), (cid, d) => { }, (cid, e) => { });
        Assert.True(SpinWait.SpinUntil(() => results.Contains(id + true), 5000));
        // The extra 200 ms lets any late result arrive. The second attempt's id must still not
        // report failure.
        Thread.Sleep(200);
        Assert.DoesNotContain(id + false, results);
        Assert.True(client.isConnected);
        client.DestroyThis();
        fillers.ForEach(f => f.Dispose());
        full.Stop();
        good.Stop();
    }

    [Fact]
    public void PushServiceIsAndroidOnly()
    {
        // Off Android, the call logs and does nothing more.
        PushManager.RestartService("127.0.0.1", 9000, "push.logic.on_logon");
        Assert.True(Logged("call RestartService"));
        Assert.True(Logged("can only be used on Android"));
    }

    [Fact]
    public void HttpClientPostsAndReportsErrors()
    {
        var http = WMHttpClient.GetInstance();
        var got = new List<string>();
        // The success callback gets the body and a number. For the 10-character body, the expected
        // entry is "plain text:10".
        http.wwwPost(server.Url, "plain text", (s, n) => got.Add(s + ":" + n), e => got.Add(e));
        http.wwwPostJson(server.Url, WMJson.Serialize(new Dictionary<string, object> { { "rpcCmd", "a.b.c" }, { "data", 1 } }), (s, n) => got.Add(s), e => got.Add(e));
        http.wwwPostForm(server.Url, new Dictionary<string, object> { { "a", 1 }, { "b", "x y" } }, (s, n) => got.Add(s), e => got.Add(e));
        http.wwwPost(server.Url + "/missing", "x", (s, n) => got.Add(s), e => got.Add(e));
        Assert.True(EngineHost.RunUntil(() => got.Count == 4, 10));
        Assert.Contains("plain text:10", got);
        Assert.Contains("{\"errmsg\":\"\",\"data\":1}", got);
        // The form body is URL-encoded, so the space becomes '+'.
        Assert.Contains("a=1&b=x+y", got);
        // A 404 arrives through the error callback, with the status prefixed.
        Assert.Contains(got, g => g.StartsWith("HTTP ERROR: 404"));

        // This listener never accepts or answers, which forces the client's own timeout. The run
        // limit of 15 s allows time for it.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        got.Clear();
        http.wwwPostForm("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port, new Dictionary<string, object>(), (s, n) => got.Add(s), e => got.Add(e));
        Assert.True(EngineHost.RunUntil(() => got.Count == 1, 15));
        Assert.Equal("HTTP TIMEOUT", got[0]);
        silent.Stop();
    }
}
