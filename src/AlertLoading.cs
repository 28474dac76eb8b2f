/*
 * Shows a full-screen spinner shared by many callers. Each Show stores a new GUID and activates
 * the object. The spinner stays up until Hide has been called with every stored GUID or ForceHide
 * clears them all. While active, FixedUpdate spins the image and keeps the object as the last
 * sibling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 屏幕中央的小菊花图
/// </summary>
public class AlertLoading : MonoBehaviour
{
    public Transform loadingImg;
    private static AlertLoading _instance;
    private float _rotateSpeed = -10f;

    private Dictionary<string, string> _dicWaitUUID = new Dictionary<string, string>();

    public static AlertLoading GetInstance()
    {
        if (_instance == null)
        {
            AlertLoading ret = AlertManager.InstantiateAlert<AlertLoading>("AlertLoading");
            ret.gameObject.SetActive(false);
           
            _instance = ret;
        }
        return _instance;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>Show 加载等待中，返回的uuid需要在结束加载时调用Hide(uuid)</summary>
    public string Show()
    {
        var uuid = Guid.NewGuid().ToString();
        Debug.Log("call Show AlertLoading, uuid:" + uuid);
        _dicWaitUUID.Add(uuid, uuid);

        gameObject.SetActive(true);

        this.loadingImg.gameObject.SetActive(true);
        return uuid;
    }

    /// <summary>Hide 结束加载等待中</summary>
    public void Hide(string uuid)
    {
        Debug.Log("call Hide AlertLoading, uuid:" + uuid);

        // A null or unknown uuid removes nothing, but the spinner is still hidden if no GUIDs are
        // held.
        if (uuid != null)
            _dicWaitUUID.Remove(uuid);

        if (_dicWaitUUID.Count == 0)
        {
            Debug.Log("HideLoading: 持有的剩余UUID数量为0，实际销毁！");
            this.ProcessHide();
        }
        else
        {
            var keys = "";
            foreach (var kv in _dicWaitUUID)
            {
                keys += "\n" + kv.Key;
            }
            Debug.Log("HideLoading：持有的剩余UUID:" + keys);
        }
    }

    public void ForceHide()
    {
        Debug.Log("call ForceHide AlertLoading");
        _dicWaitUUID.Clear();
        this.ProcessHide();

    }

    private void ProcessHide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// At the default 0.02 s fixed step, -10 degrees per call turns the image 500 degrees a second;
    /// re-sorting to last sibling each step keeps it above alerts added later.
    /// </summary>
    private void FixedUpdate()
    {
        this.loadingImg.Rotate(new Vector3(0,0,1),_rotateSpeed);
        this.transform.SetAsLastSibling();
    }
}
