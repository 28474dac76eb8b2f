// Stand-in server base (not the game's or the SDK's real server): an HttpListener on 127.0.0.1 at the
// port its caller chooses, answering each request through Answer.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandIns
{
    public abstract class HttpStandIn : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public int HttpPort { get; }
        public string Url { get { return "http://127.0.0.1:" + HttpPort; } }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        protected HttpStandIn(int httpPort)
        {
            HttpPort = httpPort;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Loop);
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    Answer(ctx.Request, body, ctx.Response);
                }
                catch (Exception e)
                {
                    ctx.Response.StatusCode = 500;
                    Write(ctx.Response, e.Message);
                }
                ctx.Response.Close();
            }
        }

        protected abstract void Answer(HttpListenerRequest request, string body, HttpListenerResponse response);

        protected static void Write(HttpListenerResponse response, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        protected static void Redirect(HttpListenerResponse response, string location)
        {
            response.StatusCode = 302;
            response.RedirectLocation = location;
        }

        public virtual void Dispose() { listener.Close(); }
    }
}
