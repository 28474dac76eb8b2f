/*
 * Shows a terms dialog for the service, service-info or privacy text and calls back with true on
 * agreement or false on close. Service and ServiceInfo start on the first content page and other
 * types start on the second. Only the Service type walks through both pages. After its second
 * agreement it stores a PlayerPrefs flag, and later Service calls then report true at once without
 * showing anything. Update marks the current page as read once its scrollbar value is 0.25 or
 * lower.
 */
using UnityEngine;
using UnityEngine.UI;

public class TALTARENLoginAlertService : MonoBehaviour
{
    // export api
    public static void Show(TALTARENLoginAlertServiceType type, bool forceRead, WMCallBackBool callback = null)
    {
        // Only the Service type is skipped when the flag is set; ServiceInfo and Privacy always
        // open the dialog.
        if (type == TALTARENLoginAlertServiceType.Service && PlayerPrefs.GetInt("__TALTAREN_SERVICE_OK", 0) == 1)
        {
            if (callback != null) callback(true);
            return;
        }

        var go = Instantiate(Resources.Load("TALTARENLoginPrefabs/TALTARENLoginAlertService") as GameObject);
        var canvas = go.GetComponent<Canvas>();
        // The canvas takes its sorting order from a WMSDKUIHelper constant shared with the other
        // SDK windows.
        canvas.sortingOrder = WMSDKUIHelper.SORT_ORDER_SERVICE;
        go.GetComponent<TALTARENLoginAlertService>().Init(type, forceRead, callback);
    }

    public GameObject content1;
    public GameObject content2;

    TALTARENLoginAlertServiceType _type;
    bool _forceRead;
    WMCallBackBool _callback;

    int _step;

    public Scrollbar scroll1;
    public Scrollbar scroll2;

    bool _finishRead1;
    bool _finishRead2;

    void Init(TALTARENLoginAlertServiceType type, bool forceRead, WMCallBackBool callback)
    {
        _type = type;
        _forceRead = forceRead;
        _callback = callback;

        // The step picks the visible content: 1 shows content1 and 2 shows content2.
        _step = (type == TALTARENLoginAlertServiceType.Service || type == TALTARENLoginAlertServiceType.ServiceInfo) ? 1 : 2;

        RefreshText();
    }

    void RefreshText()
    {
        if (_step == 1)
        {
            content1.SetActive(true);
            content2.SetActive(false);
        }
        else if (_step == 2)
        {
            content1.SetActive(false);
            content2.SetActive(true);
        }
        else
        {
            Debug.LogError("error step: " + _step);
        }
    }

    void Close(bool isOk)
    {
        // The callback runs before the object is destroyed, and a null callback is allowed.
        if (_callback != null) _callback(isOk);

        Destroy(gameObject);
    }

    public void OnClickClose()
    {
        Close(false);
    }

    public void OnClickOK()
    {
        _forceRead = false; // [MA-14161] 取消本弹框，强制阅读协议的需求

        if (_forceRead)
        {
            if (_step == 1)
            {
                if (!_finishRead1)
                {
                    TALTARENLoginAlertInfo.Show("请阅读完毕后再点击同意");
                    return;
                }
            }
            else if (_step == 2)
            {
                if (!_finishRead2)
                {
                    TALTARENLoginAlertInfo.Show("请阅读完毕后再点击同意");
                    return;
                }
            }
        }

        // Non-Service types finish on their first agreement, whichever page they show.
        if (_type != TALTARENLoginAlertServiceType.Service)
        {
            Close(true);
            return;
        }

        // For Service, step 1 to 2 shows the second page, and 2 to 3 saves the flag and closes
        // with true.
        _step++;
        if (_step == 2)
        {
            RefreshText();
        }
        else if (_step > 2)
        {
            PlayerPrefs.SetInt("__TALTAREN_SERVICE_OK", 1);
            PlayerPrefs.Save();

            Close(true);
        }
    }

    void Update()
    {
        if (_step == 1)
        {
            if (scroll1.value <= 0.25f)
            {
                _finishRead1 = true;
            }
        }
        else if (_step == 2)
        {
            if (scroll2.value <= 0.25f)
            {
                _finishRead2 = true;
            }
        }
    }
}
