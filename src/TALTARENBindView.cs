/*
 * Contact-binding screen. Show opens it, and Init stores the username, the guest flag and the
 * callbacks, then shows a hint. The user asks for a code for a phone or e-mail and then confirms.
 * The confirm request carries the code, the address and the guest's new password. On success the
 * last login result takes the bound phone and e-mail and is marked as no longer needing a bind, a
 * guest's new credentials are saved, and onFinish gets null to signal success.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TALTARENBindView : MonoBehaviour {
    public InputField inputUser;
    public InputField inputAddress;
    public InputField inputVerifyCode;

    public InputField inputGuestNewPassword;
    public Text textGuestNewPassword;

    string _username = "";
    bool _isGuest = false;
    WMCallBackString _callbackFinish;
    WMCallBackVoid _onCancel;
    public static void Show(string username,bool isGuest,WMCallBackString onFinish,WMCallBackVoid onCancel)
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentBind,false);
        WMSDKUIManager.inst.ContentBind.GetComponent<TALTARENBindView>().Init(username, isGuest, onFinish, onCancel);
    }
    void Init(string username,bool isGuest,WMCallBackString onFinish,WMCallBackVoid onCancel)
    {
        _username = username;
        this._isGuest = isGuest;
        this._callbackFinish = onFinish;
        this._onCancel = onCancel;
        this.inputUser.text = username;
        // The new-password field is only for guests, so it is shown for them and hidden for
        // everyone else.
        this.inputGuestNewPassword.gameObject.SetActive(_isGuest);
        this.textGuestNewPassword.gameObject.SetActive(_isGuest);
        WMSDKUIManager.inst.AlertTips(TALTARENTextLanguage.GetLang("BIND_VIEW_TIPS"),false);
    }

    public void OnClickNotBind()
    {
        // Declining needs a username; without one an error tip is shown and onCancel is not
        // called.
        if (string.IsNullOrEmpty(_username))
        {
            WMSDKUIManager.inst.AlertTips("ERROR USERNAME",true);
            return;
        }
        if(_onCancel != null)
        {
            _onCancel();
        }
    }

    public void OnClickConfirm()
    {
        string destAddress = inputAddress.text.Trim();
        string verifyCode = inputVerifyCode.text.Trim();
        string guestNewPassword = inputGuestNewPassword.text.Trim();
        Dictionary<string, object> dicReq = new Dictionary<string, object>();
        dicReq["appId"] = WMSDKUIManager.inst.appId;
        dicReq["deviceId"] = WMSDKUIManager.inst.deviceId;
        dicReq["username"] = _username;
        dicReq["destAddress"] = destAddress;
        dicReq["verifyCode"] = verifyCode;
        // The guest flag is sent as 1 or 0, and guestNewPassword is sent whether or not the user
        // is a guest.
        dicReq["isGuest"] = _isGuest?1:0;
        dicReq["guestNewPassword"] = guestNewPassword;
        WMSDKUIManager.inst.Request("taltaren.logic_bindContact.ajaxConfirmBind", dicReq, new WMCallBackCommon((errmsg, objRst) => {
            if (!string.IsNullOrEmpty(errmsg))
            {
                WMSDKUIManager.inst.AlertTips(errmsg, true);
                return ;
            }
            Dictionary<string, object> dicRst = objRst as Dictionary<string, object>;
            // These keys are read without checks; a reply missing newUsername, newPassword,
            // bindedPhone or bindedEmail throws here before any state changes.
            string newUsername = dicRst["newUsername"].ToString();
            string newPassword = dicRst["newPassword"].ToString();
            TALTAREN.lastLoginRst.bindedPhone = dicRst["bindedPhone"].ToString();
            TALTAREN.lastLoginRst.bindedEmail = dicRst["bindedEmail"].ToString();
            TALTAREN.lastLoginRst.needBind = false;
            if (_isGuest)
            {
                // Only a guest gets new credentials from the bind, so only then are the returned
                // username and password passed to SaveLoginCookie.
                WMSDKUIManager.inst.SaveLoginCookie(false, newUsername, newPassword);
            }
            if(_callbackFinish != null)
            {
                // null means success, which matches the err check in
                // TALTARENLoginAlertInfo.ShowAlertBind.
                _callbackFinish(null);
            }
        }));
    }

    public void OnClickGetVerifyCode()
    {
        string destAddress = inputAddress.text.Trim();
        // A request failure arrives in errmsg, while a refusal by the server arrives as a nonempty
        // backError in the result. The user sees a tip in every case; an empty backError shows
        // backMsg.
        WMSDKUIManager.inst.RequestGetVerifyCode(destAddress, _username, "VERIFY_TYPE_BIND", new WMCallBackCommon((errmsg, objRst) => {
            if (!string.IsNullOrEmpty(errmsg))
            {
                WMSDKUIManager.inst.AlertTips(errmsg, true);
                return;
            }
            Dictionary<string, object> dicRst = objRst as Dictionary<string, object>;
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
    }
}
