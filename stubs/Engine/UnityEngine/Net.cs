// Stand-in for the Unity engine's WWW, WWWForm and Ping, and for AndroidJavaClass/AndroidJavaObject,
// which throw here as they do off Android. WWW does real HTTP in the background; a local path or a
// file:// URL is read at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly string m_Url;
        volatile bool done;
        volatile string m_Error;
        byte[] m_Bytes = new byte[0];

        public WWW(string url) { m_Url = url; if (!ReadLocal()) Send(new HttpRequestMessage(HttpMethod.Get, url)); }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) req.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Send(req);
        }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = form.Content() });
        }

        bool ReadLocal()
        {
            string path = m_Url.StartsWith("file://") ? new Uri(m_Url).LocalPath : m_Url.Contains("://") ? null : m_Url;
            if (path == null) return false;
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception e) { m_Error = e.Message; }
            done = true;
            return true;
        }

        void Send(HttpRequestMessage req)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var resp = await client.SendAsync(req);
                    m_Bytes = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { m_Error = e.InnerException?.Message ?? e.Message; }
                done = true;
            });
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return done; } }
        public string error { get { return done ? m_Error : null; } }
        /// <summary>
        /// progress here jumps from 0 to 1 when the request ends. Unity's WWW reports the fraction
        /// downloaded as the body arrives.
        /// </summary>
        public float progress { get { return done ? 1 : 0; } }
        public byte[] bytes { get { return done ? m_Bytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }
    }

    public sealed class Ping
    {
        volatile bool done;
        int m_Time = -1;

        public Ping(string address)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var p = new System.Net.NetworkInformation.Ping();
                    var reply = await p.SendPingAsync(address, 5000);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) m_Time = (int)reply.RoundtripTime;
                }
                catch (Exception) { }
                done = true;
            });
        }

        public bool isDone { get { return done; } }
        /// <summary>The round trip in ms, or -1 when no answer came.</summary>
        public int time { get { return m_Time; } }
        public void DestroyPing() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw NotAndroid(className); }
        protected AndroidJavaObject() { }
        internal static Exception NotAndroid(string className)
        {
            return new Exception("AndroidJavaObject: " + className + " can only be used on Android");
        }
        public void Call(string methodName, params object[] args) { throw NotAndroid(methodName); }
        public void CallStatic(string methodName, params object[] args) { throw NotAndroid(methodName); }
        public T GetStatic<T>(string fieldName) { throw NotAndroid(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw NotAndroid(className); }
    }
}
