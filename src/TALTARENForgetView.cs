/*
 * Password-reset screen. Show opens it, and Init fills in the username from the last login if the
 * field is empty. Getting a code and confirming both first ask getBindInfo for the account's bound
 * address, then send a second request from inside that callback. Confirm sends the code and the
 * new password to ajaxModify. On success the username is saved, the server's message appears as a
 * banner and the screen returns. Return goes back to the login view unless the screen was opened
 * without login, and then calls onFinish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TALTARENForgetView : MonoBehaviour {
    public InputField inputUser;
    public InputField inputPass;
    public InputField inputVerifyCode;

    bool _isWithoutLogin = false;
    WMCallBackVoid _onFinish;
    public static void Show(bool isWithoutLogin, WMCallBackVoid onFinish)
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentForget,false);
        WMSDKUIManager.inst.ContentForget.GetComponent<TALTARENForgetView>().Init(isWithoutLogin, onFinish);
    }

    void Init(bool isWithoutLogin, WMCallBackVoid onFinish)
    {
        _isWithoutLogin = isWithoutLogin;
        _onFinish = onFinish;
        // The field is filled only when empty, so text typed earlier is kept, and only when a
        // previous login result exists.
        if (string.IsNullOrEmpty(this.inputUser.text) && TALTAREN.lastLoginRst != null)
        {
            this.inputUser.text = TALTAREN.lastLoginRst.username;
        }
    }

    public void OnClickReturn()
    {
        Return();
    }

    void Return()
    {
        // With isWithoutLogin true the login view is not shown; onFinish runs in both cases.
        if (!_isWithoutLogin)
        {
            TALTARENLoginView.Show();
        }
        if (_onFinish != null)
        {
            _onFinish();
        }
    }

    public void OnClickConfirm()
    {
        // Read once and captured by both callbacks, so edits made while the requests are in flight
        // are ignored.
        string username = inputUser.text.Trim();
        string passwordNew = inputPass.text.Trim();
        string verifyCode = inputVerifyCode.text.Trim();
        Dictionary<string, object> dicReq = new Dictionary<string, object>();
        dicReq["appId"] = WMSDKUIManager.inst.appId;
        dicReq["username"] = username;
        WMSDKUIManager.inst.Request("taltaren.logic_forget.getBindInfo", dicReq, new WMCallBackCommon((errmsg, objRst) => {

            if (!string.IsNullOrEmpty(errmsg))
            {
                WMSDKUIManager.inst.AlertTips(errmsg, true);
                return;
            }
            // Confirm looks up the bound address itself and does not depend on
            // OnClickGetVerifyCode having run.
            string destAddress = (objRst as Dictionary<string, object>)["destAddress"].ToString();
            
            dicReq = new Dictionary<string, object>();
            dicReq["appId"] = WMSDKUIManager.inst.appId;
            dicReq["deviceId"] = WMSDKUIManager.inst.deviceId;
            dicReq["username"] = username;
            dicReq["destAddress"] = destAddress;
            dicReq["verifyType"] = "VERIFY_TYPE_FORGET";
            dicReq["verifyCode"] = verifyCode;
            dicReq["password_new"] = passwordNew;
            WMSDKUIManager.inst.Request("taltaren.logic_forget.ajaxModify", dicReq, new WMCallBackCommon((errmsg2, objRst2) => {
                if (!string.IsNullOrEmpty(errmsg2))
                {
                    WMSDKUIManager.inst.AlertTips(errmsg2, true);
                    return;
                }
                // The username is saved with an empty password string rather than passwordNew.
                WMSDKUIManager.inst.SaveLoginCookie(false, username,"");
                // The server's reply text becomes the banner message, and the null action makes
                // the banner informational only.
                TALTARENLoginAlertInfo.Show(objRst2.ToString(),null);
                Return();
            }));
        }));
    }

    public void OnClickGetVerifyCode()
    {
        string username = inputUser.text.Trim();
        Dictionary<string, object> dicReq = new Dictionary<string, object>();
        dicReq["appId"] = WMSDKUIManager.inst.appId;
        dicReq["username"] = username;
        WMSDKUIManager.inst.Request("taltaren.logic_forget.getBindInfo", dicReq, new WMCallBackCommon((errmsg, objRst) => {

            if (!string.IsNullOrEmpty(errmsg))
            {
                WMSDKUIManager.inst.AlertTips(errmsg, true);
                return;
            }
            string bindedAddress = (objRst as Dictionary<string, object>)["destAddress"].ToString();
            // The code goes to the address the server returned, not to anything typed, using the
            // forget verify type. An empty backError shows backMsg, otherwise the error.
            WMSDKUIManager.inst.RequestGetVerifyCode(bindedAddress,username, "VERIFY_TYPE_FORGET", new WMCallBackCommon((errmsg2, objRst2) => {
                if (!string.IsNullOrEmpty(errmsg2))
                {
                    WMSDKUIManager.inst.AlertTips(errmsg2, true);
                    return;
                }
                Dictionary<string, object> dicRst = objRst2 as Dictionary<string, object>;
                string backError = dicRst["backError"].ToString();
                string backMsg = dicRst["backMsg"].ToString();
                string remainSeconds = dicRst["remainSeconds"].ToString();
                if (backError != "")
                {
                    WMSDKUIManager.inst.AlertTips(backError, true);
                }
                else
                {
                    WMSDKUIManager.inst.AlertTips(backMsg, true);
                }
            }));
        }));
    }
}
