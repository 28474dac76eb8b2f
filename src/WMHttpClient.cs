/*
 * Sends HTTP POST requests through Unity's WWW and returns the response text through callbacks. A
 * lazily created singleton component runs the coroutines. Each public method builds a WWW from a
 * raw UTF-8 body, a JSON body with a header, or a form, and hands it to one polling coroutine.
 * That coroutine waits frame by frame, applies a timeout, calls either the success or the error
 * callback once, and then disposes the request.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class WMHttpClient : MonoBehaviour
{

    private static WMHttpClient _inst = null;
    /// <summary>
    /// Creates the host GameObject on the first call and marks it DontDestroyOnLoad, so coroutines
    /// started on it keep running across scene loads.
    /// </summary>
    public static WMHttpClient GetInstance()
    {
        if (_inst == null)
        {
            var go = new GameObject("WMHttpClient");
            GameObject.DontDestroyOnLoad(go);
            _inst = go.AddComponent<WMHttpClient>();
        }
        return _inst;
    }

    public delegate void OnDownloadProcess(float process);
    public delegate void OnFinishedDownloadText(string stringDownloaded, int size);
    public delegate void OnFinishedDownloadTextError(string err);

    public void wwwPost(string url, string msg, OnFinishedDownloadText onFinishedDownload, OnFinishedDownloadTextError onError)
    {
        _wwwPost(url, msg, null, onFinishedDownload, onError);        
    }

    public void wwwPostJson(string url, string json, OnFinishedDownloadText onFinishedDownload, OnFinishedDownloadTextError onError)
    {
        Dictionary<string, string> header = new Dictionary<string, string>();
        // This is the only header sent; wwwPost passes no headers at all.
        header["Content-Type"] = "application/json";

        _wwwPost(url, json, header, onFinishedDownload, onError);
    }

    private void _wwwPost(string url, string msg, Dictionary<string, string> header, OnFinishedDownloadText onFinishedDownload, OnFinishedDownloadTextError onError)
    {
        bool withBom = false;
        float timeout = 12.0f;

        Debug.Log("发送http消息, url:" + url + ", msg:" + msg);

        // A null message gives null post data rather than an empty array.
        byte[] rawData = msg == null ? null : Encoding.UTF8.GetBytes(msg);
        WWW www = new WWW(url, rawData, header);

        // Both posting paths pass null for the progress callback and false for withBom, so these
        // calls never report progress or strip a BOM.
        StartCoroutine(CorDownloadText(www, withBom, timeout, onFinishedDownload, null, onError));
    }

    public void wwwPostForm(string url, Dictionary<string, object> dic, OnFinishedDownloadText onFinishedDownload, OnFinishedDownloadTextError onError)
    {
        bool withBom = false;
        float timeout = 10.0f;  // 我们设置为10秒超时

        WWWForm form = new WWWForm();

        // Every value becomes a string through ToString; the dictionary itself is serialized only
        // for the log line.
        foreach (var item in dic)
        {
            form.AddField(item.Key, item.Value.ToString());
        }

        WWW www = new WWW(url, form);
        Debug.Log("发送http消息：" + 
            "url:" + url + 
            ", msg:" + WMJson.Serialize(dic)
        );
        StartCoroutine(CorDownloadText(www, withBom, timeout, onFinishedDownload, null, onError));
    }


    private System.Collections.IEnumerator CorDownloadText(WWW www, bool withBom, float timeoutSeconds, OnFinishedDownloadText onFinishedDownload, OnDownloadProcess onDownloadProcess, OnFinishedDownloadTextError onError)
    {
        bool isDone = false;

        int startTick = WMUtils.Tick;

        while (!isDone)
        {
            // Timeout is checked before completion, so a request that finishes after the limit is
            // still reported as "HTTP TIMEOUT". With 12 seconds the limit is 12000 units of
            // WMUtils.Tick.
            if (timeoutSeconds > 0 && WMUtils.Tick - startTick > timeoutSeconds * 1000)
            {
                isDone = true;
                if (onError != null)
                {
                    onError("HTTP TIMEOUT");
                }
                break;
            }

            if (www.isDone)
            {
                isDone = true;
                if (string.IsNullOrEmpty(www.error))
                {
                    string text = www.text;
                    var downBytes = System.Text.Encoding.UTF8.GetBytes(text);
                    string result = "";

                    if (withBom)
                    {
                        // Drops the first three bytes of the re-encoded text, which is the size of
                        // a UTF-8 byte order mark.
                        result = System.Text.Encoding.UTF8.GetString(downBytes, 3, downBytes.Length - 3);
                    }
                    else
                    {
                        result = text;
                    }

                    Debug.Log("收到http消息:" + result);
                    if (onFinishedDownload != null)
                        onFinishedDownload(result, www.bytesDownloaded);
                }
                else
                {
                    Debug.LogError("WWW请求失败！" + www.url + ", error: " + www.error);
                    if (onError != null)
                    {
                        onError("HTTP ERROR: " + www.error);
                    }
                }
                break;
            }
            else
            {
                if (onDownloadProcess != null)
                {
                    onDownloadProcess(www.progress);
                }
                // Yields one frame before polling again.
                yield return 0;
            }
        }
        // Runs after every break, so the request is disposed on success, error and timeout alike.
        www.Dispose();
    }
}
