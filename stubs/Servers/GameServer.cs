// Stand-in for the game's server (a game's server is not rebuilt): just what RpcClient talks to. Over
// HTTP it answers the version request with its own connector lines and the HTTP ping, and any other
// command through a handler its caller registered, echoing the data where there is none (and a
// post that is no RPC, whole); other paths are not found. Its TCP
// connector speaks the protocol of TcpDefine.cs and EDTcpClient.cs: heartbeats, RPC answers, shard
// reassembly, broadcasts and server requests, and it can drop its connections.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Encryptspace;
using Stringcp.Compress;

namespace StandIns
{
    public class GameServer : HttpStandIn
    {
        readonly TcpListener tcp;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly ConcurrentDictionary<string, Func<object, (string errmsg, object data)>> handlers = new ConcurrentDictionary<string, Func<object, (string, object)>>();
        readonly Dictionary<string, List<Dictionary<string, object>>> shards = new Dictionary<string, List<Dictionary<string, object>>>();
        readonly Timer heartbeat;

        public int TcpPort { get; }
        /// <summary>The TCP port the version request hands out; 0 gives an HTTP-only connector.</summary>
        public int ConnectorTcpPort;
        /// <summary>"ok", or "fixing" to answer the version request with FixedNotice.</summary>
        public string Status = "ok";
        public string FixedNotice = "";
        /// <summary>The connector line names the version request lists, each pointing at this server.</summary>
        public List<string> Lines = new List<string> { "line1" };
        /// <summary>The HTTP ping settings the version request hands out (returnPingConfig).</summary>
        public Dictionary<string, object> PingConfig = new Dictionary<string, object>();
        /// <summary>Every RPC command that reached the server, HTTP and TCP, in order.</summary>
        public readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();
        /// <summary>The client's replies to server requests (connector.logic_responseServer.on_response).</summary>
        public readonly ConcurrentQueue<Dictionary<string, object>> Replies = new ConcurrentQueue<Dictionary<string, object>>();

        public GameServer(int httpPort, int tcpPort, int heartbeatMs = 500) : base(httpPort)
        {
            TcpPort = ConnectorTcpPort = tcpPort;
            tcp = new TcpListener(IPAddress.Loopback, tcpPort);
            tcp.Start();
            Task.Run(Accept);
            heartbeat = new Timer(_ => SendAll(0, 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString()), null, heartbeatMs, heartbeatMs);
        }

        public int Connections { get { lock (clients) return clients.Count(c => c.Connected); } }

        public void Handle(string cmd, Func<object, (string errmsg, object data)> handler) { handlers[cmd] = handler; }

        public void Broadcast(string cmd, object data)
        {
            SendAll(0, 2, WMJson.Serialize(new Dictionary<string, object> { { "cmd", cmd }, { "data", data } }));
        }

        public void RequestClient(string sendId, string cmd, object data)
        {
            SendAll(0, 3, WMJson.Serialize(new Dictionary<string, object> { { "sendId", sendId }, { "cmd", cmd }, { "data", data } }));
        }

        public void DropConnections()
        {
            lock (clients) { foreach (var c in clients) c.Close(); clients.Clear(); }
        }

        (string, object) Run(string cmd, object data)
        {
            Commands.Enqueue(cmd);
            return handlers.TryGetValue(cmd, out var h) ? h(data) : ("", data);
        }

        protected override void Answer(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            if (request.Url.AbsolutePath != "/") { response.StatusCode = 404; return; }
            Dictionary<string, object> req = null;
            try { req = WMJson.Deserialize(body) as Dictionary<string, object>; }
            catch (Exception) { }
            if (req == null || !req.ContainsKey("rpcCmd")) { Write(response, body); return; }   // plain posts are echoed
            var cmd = req["rpcCmd"].ToString();
            string errmsg = "";
            object data;
            if (cmd == "version.logic_version.on_getDicConnectors")
            {
                Commands.Enqueue(cmd);
                var lines = new Dictionary<string, object>();
                foreach (var line in Lines)
                    lines[line] = new Dictionary<string, object> { { "connector_Host", "127.0.0.1" }, { "connector_TcpPort", ConnectorTcpPort }, { "connector_WebPort", HttpPort } };
                data = new Dictionary<string, object> { { "status", Status }, { "fixedNotice", FixedNotice }, { "returnPingConfig", PingConfig }, { "DicConnectorInfo", lines } };
            }
            else if (cmd == "connector.logic_responseServer.on_PingByHttp")
            {
                Commands.Enqueue(cmd);
                data = new Dictionary<string, object>();
            }
            else (errmsg, data) = Run(cmd, req["data"]);
            Write(response, WMJson.Serialize(new Dictionary<string, object> { { "errmsg", errmsg }, { "data", data } }));
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = await tcp.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                lock (clients) clients.Add(c);
                new Thread(() => Read(c)) { IsBackground = true }.Start();   // blocking reads keep off the thread pool
            }
        }

        void Read(TcpClient c)
        {
            var stream = c.GetStream();
            var head = new byte[16];
            try
            {
                while (true)
                {
                    ReadExactly(stream, head, 16);
                    byte compress = head[2], crypt = head[3];
                    ushort main = BitConverter.ToUInt16(head, 4), sub = BitConverter.ToUInt16(head, 6);
                    int size = (int)BitConverter.ToUInt32(head, 8);
                    var body = new byte[size - 16];
                    ReadExactly(stream, body, body.Length);
                    if (crypt == 2) body = Encrypt.customSym2(body, (uint)body.Length, 43);
                    string text = Encoding.UTF8.GetString(body);
                    if (compress == 1) text = ZlibCompress.DecompressString(text);
                    if (main == 10 && sub == 11) OnRpc(c, (Dictionary<string, object>)WMJson.Deserialize(text));
                }
            }
            catch (Exception) { lock (clients) clients.Remove(c); c.Close(); }
        }

        static void ReadExactly(NetworkStream s, byte[] buf, int n)
        {
            for (int got = 0; got < n;)
            {
                int r = s.Read(buf, got, n - got);
                if (r <= 0) throw new Exception("closed");
                got += r;
            }
        }

        void OnRpc(TcpClient c, Dictionary<string, object> req)
        {
            var cmd = req["rpcCmd"].ToString();
            object data = req["data"];
            if (cmd == "connector.logic_responseServer.on_response") { Replies.Enqueue((Dictionary<string, object>)data); return; }
            if (cmd.EndsWith(".public_logic_common.on_processShardData"))
            {
                var shard = (Dictionary<string, object>)data;
                var id = shard["dataId"].ToString();
                List<Dictionary<string, object>> parts;
                lock (shards)
                {
                    if (!shards.TryGetValue(id, out parts)) shards[id] = parts = new List<Dictionary<string, object>>();
                    parts.Add(shard);
                    var first = parts.FirstOrDefault(p => Convert.ToInt64(p["index"]) == 0);
                    if (first == null || parts.Count < Convert.ToInt64(first["count"])) return;
                    shards.Remove(id);
                    cmd = first["realRpcCmd"].ToString();
                    data = WMJson.Deserialize(string.Concat(parts.OrderBy(p => Convert.ToInt64(p["index"])).Select(p => p["shard"].ToString())));
                }
            }
            var (errmsg, result) = Run(cmd, data);
            if (req["needBack"].ToString() == "1")
                Send(c, 10, 11, WMJson.Serialize(new Dictionary<string, object> { { "sendId", req["sendId"] }, { "errmsg", errmsg }, { "data", result } }));
        }

        void SendAll(ushort main, ushort sub, string text)
        {
            TcpClient[] all;
            lock (clients) all = clients.ToArray();
            foreach (var c in all) Send(c, main, sub, text);
        }

        /// <summary>Frames text as TcpDefine.cs says: zlib over 1024 characters, XOR-coded as CUSTOM_SYM_2.</summary>
        static void Send(TcpClient c, ushort main, ushort sub, string text)
        {
            byte compress = 0;
            if (text.Length > 1024) { text = ZlibCompress.CompressString(text); compress = 1; }
            var body = Encoding.UTF8.GetBytes(text);
            body = Encrypt.customSym2(body, (uint)body.Length, 43);
            var packet = new byte[16 + body.Length];
            packet[0] = 102; packet[2] = compress; packet[3] = 2;
            BitConverter.GetBytes(main).CopyTo(packet, 4);
            BitConverter.GetBytes(sub).CopyTo(packet, 6);
            BitConverter.GetBytes((uint)packet.Length).CopyTo(packet, 8);
            body.CopyTo(packet, 16);
            byte check = 171;
            for (int i = 2; i < packet.Length; i++) check ^= packet[i];
            packet[1] = check;
            try { lock (c) c.GetStream().Write(packet, 0, packet.Length); }
            catch (Exception) { }
        }

        public override void Dispose()
        {
            heartbeat.Dispose();
            tcp.Stop();
            DropConnections();
            base.Dispose();
        }
    }
}
