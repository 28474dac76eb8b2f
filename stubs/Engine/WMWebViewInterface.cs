// Stand-in for WMWebViewInterface, the native web-view plugin: Open loads the page over HTTP in the
// background, as a web view does, following redirects, and reports each page it starts on the
// following frames; a link to another app's scheme is reported and not loaded. No other app is
// installed here, so OpenApplicationUrl answers false.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class WMWebViewInterface : MonoBehaviour
{
    static WMWebViewInterface _inst;
    public static WMWebViewInterface inst
    {
        get
        {
            if (_inst == null)
            {
                var go = new GameObject("WMWebViewInterface");
                DontDestroyOnLoad(go);
                _inst = go.AddComponent<WMWebViewInterface>();
            }
            return _inst;
        }
    }

    static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
    readonly ConcurrentQueue<string> pages = new ConcurrentQueue<string>();
    readonly Dictionary<string, string> headers = new Dictionary<string, string>();
    Action _onClosed;
    Action<string> _onPageStarted;
    int _session;

    public string title { get; private set; }
    public bool isOpen { get; private set; }

    public void OnWMWebViewClosed(Action callback) { _onClosed = callback; }
    public void OnWMWebViewPageStarted(Action<string> callback) { _onPageStarted = callback; }
    public void SetHeaderField(string key, string value) { headers[key] = value; }
    public void SetTitle(string value) { title = value; }

    public void Open(string url, int width, int height)
    {
        isOpen = true;
        int session = ++_session;
        var sent = new Dictionary<string, string>(headers);
        Task.Run(async () =>
        {
            for (int hops = 0; hops < 10 && url != null && session == _session; hops++)
            {
                pages.Enqueue(url);
                if (!url.StartsWith("http://") && !url.StartsWith("https://")) return;
                try
                {
                    var req = new HttpRequestMessage(HttpMethod.Get, url);
                    foreach (var h in sent) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using var resp = await client.SendAsync(req);
                    var location = resp.Headers.Location;
                    url = location == null ? null : location.IsAbsoluteUri ? location.ToString() : new Uri(new Uri(url), location).ToString();
                }
                catch (Exception e) { Debug.LogError("WMWebViewInterface: " + e.Message); return; }
            }
        });
    }

    public void Close()
    {
        _session++;
        isOpen = false;
        while (pages.TryDequeue(out _)) { }
        _onClosed?.Invoke();
    }

    public static bool OpenApplicationUrl(string url, bool newTask) { return false; }

    void Update()
    {
        while (isOpen && pages.TryDequeue(out var url)) _onPageStarted?.Invoke(url);
    }
}
