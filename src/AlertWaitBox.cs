/*
 * Shows a spinner with a message that several callers can share. Each ShowWithText appends a GUID
 * and its text to a list in call order, activates the box and shows that text. Hide drops the
 * entries for one GUID, then hides the box when none remain or shows the text of the newest
 * remaining entry. ForceHide empties the list at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlertWaitBox : MonoBehaviour
{

    public Text tipsWaitText;
    public GameObject rotateImage;
    private static AlertWaitBox _instance;
    private List<AlertWaitData> _queueWaitUUID = new List<AlertWaitData>();
    private float _rotateSpeed = -5f;

    public static AlertWaitBox GetInstance()
    {
        if (_instance == null)
        {
            Debug.Log("实例化AlertWaitBox");
            _instance = AlertManager.InstantiateAlert<AlertWaitBox>("AlertWaitBox");
            _instance.gameObject.SetActive(false);
        }
        return _instance;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>获取uuid，使用结束需要HideWaitBox隐藏
    /// 结果带回了一个string，这个string就是uuid，用返回的该uuid作为参数，来调用隐藏
    /// </summary>
    public string ShowWithText(string text)
    {

        var uuid = Guid.NewGuid().ToString();
        Debug.Log("call Show AlertWaitBox, uuid:" + uuid + ", text:" + text);
        AlertWaitData dataWaitData = new AlertWaitData(uuid, text);
        _queueWaitUUID.Add(dataWaitData);

        gameObject.SetActive(true);

        this.tipsWaitText.text = WMUtils.Text(this.tipsWaitText, text);
        return uuid;
    }

    /// <summary>判断是否隐藏
    /// 移除该uuid，没有剩余uuid时才实际隐藏，否则显示最后一条的文字
    /// </summary>
    public void Hide(string uuid)
    {
        Debug.Log("call HideWaitBox, uuid:" + uuid);
        // A null uuid returns before the count check, so it never hides the box, even when the
        // list is empty.
        if (uuid == null)
        {
            return;
        }

        // Matches are gathered first and removed in a second loop, so the list does not change
        // while it is being indexed.
        List<AlertWaitData> matchedWaitDatas = new List<AlertWaitData>();
        for (int i = 0; i < _queueWaitUUID.Count; i++)
        {
            if (_queueWaitUUID[i].uuid == uuid)
            {
                matchedWaitDatas.Add(_queueWaitUUID[i]);
            }
        }

        for (int i = 0; i < matchedWaitDatas.Count; i++)
        {
            _queueWaitUUID.Remove(matchedWaitDatas[i]);
        }
        matchedWaitDatas.Clear();

        if (_queueWaitUUID.Count == 0)
        {
            Debug.Log("实际隐藏AlertWaitBox!");
            this.ProcessHide();
        }
        else
        {
            string uuids = "";
            for (int i = 0; i < _queueWaitUUID.Count; i++)
            {
                uuids = uuids + _queueWaitUUID[i].uuid + ":" + _queueWaitUUID[i].showText + ";";
            }
            Debug.Log("仍然存在的UUID:" + uuids);

            // Example: "Loading" then "Saving" are shown; hiding the "Saving" uuid puts "Loading"
            // back on screen, and hiding that one too deactivates the box.
            this.tipsWaitText.text = WMUtils.Text(this.tipsWaitText, _queueWaitUUID[_queueWaitUUID.Count - 1].showText);
        }
    }

    private void ProcessHide()
    {
        gameObject.SetActive(false);
    }

    public void ForceHide()
    {
        Debug.Log("call ForceHide");
        _queueWaitUUID.Clear();
        this.ProcessHide();
    }

    /// <summary>
    /// Runs only while active; each fixed step turns the icon -5 degrees and moves the box last
    /// among its siblings so it stays on top.
    /// </summary>
    private void FixedUpdate()
    {
        rotateImage.transform.Rotate(new Vector3(0, 0, 1), _rotateSpeed);
        this.transform.SetAsLastSibling();
    }
}

/// <summary>Data数据存储</summary>
public class AlertWaitData
{
    /// <summary>
    /// Pairs the GUID returned to the caller with the text shown for that request.
    /// </summary>
    public string uuid;
    public string showText;
    public AlertWaitData(string uuid, string lastText)
    {
        this.uuid = uuid;
        this.showText = lastText;
    }
}
