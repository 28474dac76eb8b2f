/*
 * Runs the real-name check: Show opens the panel with or without a close button, and Init stores
 * the username and callbacks and shows a tip. Confirm submits the name and ID number. On success
 * the returned age updates the last login result and the nonage pay limit, the guest online check
 * is stopped, and the finish callback is called. ShowExistedTips instead uses the already stored
 * age to show an age-dependent notice, and for ages under 18 a second notice with play-time
 * limits.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TALTARENRealnameView : MonoBehaviour {
    
    public InputField inputName;
    public InputField inputId;
    public GameObject btnClose;

    private string _username;
    private WMCallBackString _callbackFinish;
    private WMCallBackVoid _onCancel;
    public static void Show(string username, string tips, bool showClose, WMCallBackString callback, WMCallBackVoid onCancel=null)
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentRealname);
        WMSDKUIManager.inst.ContentRealname.GetComponent<TALTARENRealnameView>().Init(username, tips, showClose, callback, onCancel);
    }

    public static void ShowExistedTips()
    {
        string tips=null;
        // Age 17 gets the minor text and, after OK, a second modal with the time rules. Age 18
        // gets the adult text and nothing after it.
        if (TALTAREN.lastLoginRst.realNameAge < 18)
        {
            tips = "您的实名信息已录入云帆互娱账号平台的账号实名库，由于您未年满18周岁，自动纳入防沉迷系统。登陆游戏会受到防沉迷系统影响。请确认";
        }
        else
        {
            tips = "您的实名信息已录入云帆互娱账号平台的账号实名库，由于您已年满18周岁则不纳入防沉迷系统。登陆游戏不会受到防沉迷系统影响。请确认";
        }
        AlertManager.ShowModalWithOnlyOk(tips, delegate {
            if (TALTAREN.lastLoginRst.realNameAge < 18)
            {
                tips = "由于您未年满18周岁，您每日22时至次日8时禁止登陆游戏；工作日每日累计游戏体验时长不超过1.5小时；法定节假日每日累计游戏体验时长不超过3小时；游戏累计时间超过限制时将强制下线休息，请合理安排游戏时间，做适当身体活动。";
                AlertManager.ShowModalWithOnlyOk(tips, delegate {
                });
            }
        });
    }

    private void Init(string username, string tips, bool showClose, WMCallBackString onFinish, WMCallBackVoid onCancel)
    {
        btnClose.SetActive(showClose);

        _username = username;
        _callbackFinish = onFinish;
        _onCancel = onCancel;

        if (string.IsNullOrEmpty(tips))
        {
            tips = TALTARENTextLanguage.GetLang("REALNAME_VIEW_TIPS");
        }
        WMSDKUIManager.inst.AlertTips(tips, false);
    }

    public void OnClickClose()
    {
        if (_onCancel != null) _onCancel();
    }

    public void OnClickConfirm()
    {
        var realname = inputName.text.Trim();
        var idnumber = inputId.text.Trim();

        var param = new Dictionary<string, object>();
        param["appId"] = WMSDKUIManager.inst.appId;
        param["deviceId"] = WMSDKUIManager.inst.deviceId;
        param["username"] = _username;
        param["realname"] = realname;
        param["idnumber"] = idnumber;
        WMSDKUIManager.inst.Request("taltaren.logic_realname.submitRealname", param, new WMCallBackCommon( (string err, object objRst) => {
            if (!string.IsNullOrEmpty(err))
            {
                WMSDKUIManager.inst.AlertTips(err, true);
            }
            else
            {
                // realNameAge must come back as an integer string, since int.Parse throws
                // otherwise.
                var realNameAge = int.Parse((objRst as Dictionary<string, object>)["realNameAge"].ToString());
                TALTAREN.lastLoginRst.realNameAge = realNameAge;
                TALTAREN.lastLoginRst.needCheckRealname = false;
                WMSDKUIManager.InitNonageMaxPayPrice(false, realNameAge);

                TALTARENLoginOnlineChecker.inst.StopCheckGuest();

                // err is null or empty on this path, so the finish callback receives no error
                // text.
                if (_callbackFinish != null) _callbackFinish(err);
            }
        }));
    }
}
