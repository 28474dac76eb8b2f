/*
 * Shows a spinner only for waits that last long enough. Show activates the object at once, and
 * Update turns the icon on, stretched over the parent, once _overTime has passed since the most
 * recent Show. Each Show stores a GUID with its tick. Hide removes that GUID and schedules a check
 * one frame later that deactivates everything if no GUID remains. A Show within that frame stops
 * the pending check, so a Hide followed at once by a new Show does not make the spinner flicker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>200ms以内不显示的菊花</summary>
public class AlertWaitLoading : MonoBehaviour
{

    public GameObject waitIcon; // 旋转菊花等待

    GameObject content;

    Dictionary<string, int> _dicUUIDToTick = new Dictionary<string, int>();

    /// <summary>单位：ms</summary>
    int _overTime = 200;
    int _tick;

    /// <summary>
    /// Holds the pending lateHide; the next Show or Hide stops it, so at most one is queued.
    /// </summary>
    Coroutine _lateHideCoroutine;

    private static AlertWaitLoading _instance;
    public static AlertWaitLoading Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = AlertManager.InstantiateAlert<AlertWaitLoading>("AlertWaitLoading");
                // The content object is the component's own object, so deactivating it also stops
                // Update and any running coroutine.
                _instance.content = _instance.gameObject;
            }
            return _instance;
        }
    }


    void OnDestroy()
    {
        _instance = null;
        content.SetActive(false);
        waitIcon.SetActive(false);
        _dicUUIDToTick.Clear();
    }

    /// <summary>Show
    /// 结果带回了一个string，这个string就是uuid，用返回的该uuid作为参数，来调用隐藏
    /// </summary>
    public string Show()
    {
        content.SetActive(true);
        var uuid = Guid.NewGuid().ToString();
        var tick = WMUtils.Tick;
        _tick = tick;
        _dicUUIDToTick[uuid] = tick;



        if (_lateHideCoroutine != null)
            StopCoroutine(_lateHideCoroutine);
        Debug.Log("call AlertWaitLoading, uuid:" + uuid);
        return uuid;
    }

    /// <summary>Hide
    /// 并不是直接隐藏，是用协程在下一帧判断是否还有剩余uuid再隐藏
    /// </summary>
    public void Hide(string uuid)
    {
        Debug.Log("call HideWaitLoading, uuid:" + uuid);
        if (!string.IsNullOrEmpty(uuid) && _dicUUIDToTick.ContainsKey(uuid))
        {
            _dicUUIDToTick.Remove(uuid);
        }

        if (_lateHideCoroutine != null)
            StopCoroutine(_lateHideCoroutine);

        // If the object is already inactive there is nothing to hide, and a coroutine cannot be
        // started on an inactive object.
        if (!content.activeSelf)
            return;

        _lateHideCoroutine = StartCoroutine(lateHide());
    }


    /// <summary>协程</summary>
    private IEnumerator lateHide()
    {
        yield return null;

        if (_dicUUIDToTick.Count == 0)
        {
            Debug.Log("HideWaitLoading: 持有的剩余UUID数量为0，实际销毁！");
            content.SetActive(false);
            waitIcon.SetActive(false);
        }
        else
        {
            var keys = "";
            foreach (var kv in _dicUUIDToTick)
            {
                keys += "\n" + kv.Key;
            }
            Debug.Log("HideWaitLoading：持有的剩余UUID:" + keys);
        }
    }

    /// <summary>    强制隐藏
    /// 方法：content隐藏，菊花隐藏，唯一码容器clear，时间tick变为0
    /// </summary>
    public void HideForce()
    {
        Debug.Log("call HideWaitLoadingForce");
        content.SetActive(false);
        waitIcon.SetActive(false);
        _dicUUIDToTick.Clear();
        _tick = 0;
    }


    /// <summary>update </summary>
    void Update()
    {
        var rotateSpeed = -8f;
        waitIcon.transform.Rotate(new Vector3(0, 0, 1), rotateSpeed);
        JudgeEveryUpdate();
    }


    /// <summary>每次更新都判断距上次Show是否已达200毫秒并且等待图标未被激活，满足就显示等待图标</summary>
    private void JudgeEveryUpdate()
    {

        // Example: Show is called at tick 1000. If that is the only request and Hide comes at
        // 1100, everything is hidden on the next frame and the icon never appears. With no Hide,
        // the first Update at 1200 or later turns the icon on.
        if ((WMUtils.Tick - _tick) >= _overTime && !waitIcon.activeSelf)
        {
            wait200Ms();
        }
    }

    /// <summary>200毫秒后显示等待图标并铺满全屏</summary>
    private void wait200Ms()
    {
        waitIcon.SetActive(true);
        content.transform.SetAsLastSibling();
        var trans = content.transform as UnityEngine.RectTransform;
        trans.anchorMax = UnityEngine.Vector2.one;
        trans.anchorMin = UnityEngine.Vector2.zero;
        trans.offsetMax = UnityEngine.Vector2.zero;
        trans.offsetMin = UnityEngine.Vector2.zero;
    }
}
