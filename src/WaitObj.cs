/*
 * Lazily created, scene-persistent coroutine host: inst builds its GameObject on first access, and
 * Wait polls an AsyncOperation every 0.2 seconds until it is done, then runs the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaitObj : MonoBehaviour
{
    private static WaitObj _inst;
    // Use this for initialization
    void Start()
    {

    }

    public static WaitObj inst
    {
        get
        {
            if (_inst == null)
            {
                GameObject go = new GameObject("WaitObj");
                GameObject.DontDestroyOnLoad(go);
                _inst = go.AddComponent<WaitObj>();
            }
            return _inst;
        }
    }

    public void Wait(AsyncOperation asyncObj, WMCallBackVoid callback)
    {
        StartCoroutine(_Wait(asyncObj, callback));
    }
    public IEnumerator _Wait(AsyncOperation asyncObj, WMCallBackVoid callback)
    {
        // A null operation skips polling, so the callback still runs, one frame later.
        if (asyncObj != null)
        {
            while (!asyncObj.isDone)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }
        yield return 0;
        callback();
    }
}
