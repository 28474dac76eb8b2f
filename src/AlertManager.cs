/*
 * Gives game code one static entry point for every alert type. Each alert is built from a prefab
 * under Resources/WMAlertsPrefabs and parented to the canvas held in _defaultCanvas. DefaultCanvas
 * must be assigned before the first alert is requested, because InstantiateAlert reads that
 * canvas's transform. The Show/Hide pairs for the wait box and the two spinners return and accept
 * GUID strings that track outstanding requests.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AlertManager
{
	public static void ShowMini(String msg)
	{
        Debug.Log(msg);
		AlertBoxMini.GetInstance().Show(msg);

    }

	public static void ShowPush(string msg){
		Debug.Log(msg);
		AlertPush.inst.Show(true, msg);
	}

	public static void Show(string msg, string btnOkLabel = "")
	{
        // No buttons and not modal: the box closes only through a mask click, which runs the
        // cancel path with no callback.
        AlertBox.GetInstance().Show(msg, "", false, false, false, null, null, btnOkLabel);
	}

	public static void ShowModal(string msg, WMCallBackVoid fOnOk, WMCallBackVoid fOnCancel = null, string btnOkLabel = "")
	{
        // Both buttons are shown and the box is modal, so a mask click is ignored and only OK or
        // Cancel closes it.
        AlertBox.GetInstance().Show(msg, "", true, true, true, fOnOk, fOnCancel, btnOkLabel);
	}

    public static void ShowModalWithOnlyOk(string msg, WMCallBackVoid fOnOk, string btnOkLabel = "")
    {
        AlertBox.GetInstance().Show(msg, "", true, false, true, fOnOk, null, btnOkLabel);
    }

    /// <summary>ShowWaitBox 显示屏幕中间常驻柱状泡泡提示，使用时需要调用HideWaitBox隐藏</summary>
    public static string ShowWaitBox(string msg)
    {
		return AlertWaitBox.GetInstance().ShowWithText(msg);
    }

    /// <summary>Hide 小等待框</summary>
    public static void HideWaitBox(string uuid)
    {
        AlertWaitBox.GetInstance().Hide(uuid);
    }

	/// <summary>ShowLoading 显示屏幕居中转圈圈，使用时需要调用HideLoading隐藏</summary>
	public static string ShowLoading()
	{
        return AlertLoading.GetInstance().Show();

	}

    /// <summary>HideLoading 隐藏屏幕居中转圈等待框</summary>
    public static void HideLoading(string uuid)
    {
        AlertLoading.GetInstance().Hide(uuid);
    }

    /// <summary>显示200ms以内不显示的转圈等待</summary>
    public static string ShowWaitMsLoading()
    {
        return AlertWaitLoading.Instance.Show();

    }

    /// <summary>隐藏200ms以内不显示的转圈等待</summary>
    public static void HideWaitMsLoading(string uuid)
    {
        AlertWaitLoading.Instance.Hide(uuid);
    }

    public static T InstantiateAlert<T>(string alertName) where T : UnityEngine.Object
    {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("WMAlertsPrefabs/" + alertName)) as GameObject;
        obj.GetComponent<RectTransform>().SetParent(_defaultCanvas.transform);

        // 设置UI坐标
        RectTransform rectTransform = obj.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.localPosition = Vector3.zero;
            // A zero sizeDelta makes the rect exactly as large as the span between its anchors.
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.localScale = Vector3.one;
        }
        else
        {
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.eulerAngles = Vector3.zero;
        }
        
        // Returns null if the prefab has no component of type T.
        return obj.GetComponent<T>();
    }

    /// <summary>defaultCanvas 弹框挂载的canvas</summary>
    public static Canvas _defaultCanvas;
	public static Canvas DefaultCanvas
	{
		set 
		{
			// The value is stored even when null; only an error is logged.
			if (value == null)
			{
				Debug.LogError("不能设置canvas为null！");
			}
			_defaultCanvas = value;
		}
	}
}
