/*
 * Account-deletion screen. Show opens it, and Init stores the username, bound address and
 * callbacks, fills the fields and warns at once if no address is bound. The verify-code request
 * and the confirm both use the stored bound address, not the displayed text, and both stop early
 * when no address is bound. Confirm sends the password and code; success calls onSuccess and
 * failures appear as tips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TALTARENDeleteUserView : MonoBehaviour {
    public InputField inputUser;
    public InputField inputAddress;
    public InputField inputVerifyCode;
    public InputField inputPassword;
    string _username = "";
    string _bindedAddress = "";
    WMCallBackVoid _onSuccess;
    WMCallBackVoid _onCancel;
    public static void Show(string username, string bindedAddress, WMCallBackVoid onSuccess,WMCallBackVoid onCancel)
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentDeleteUser, false);
        WMSDKUIManager.inst.ContentDeleteUser.GetComponent<TALTARENDeleteUserView>().Init(username,bindedAddress,onSuccess,onCancel);
    }
    void Init(string username,string bindedAddress,WMCallBackVoid onSuccess, WMCallBackVoid onCancel)
    {
        _username = username;
        _bindedAddress = bindedAddress;
        _onSuccess = onSuccess;
        _onCancel = onCancel;
        this.inputUser.text = username;
        // An address containing @ is treated as e-mail and shown as it is; anything else goes
        // through GetHidedPhone for display only, while _bindedAddress keeps the full value.
        // bindedAddress must not be null here, since Contains is called on it before the empty
        // check.
        inputAddress.text = bindedAddress.Contains("@") ? bindedAddress : WMSDKUIManager.GetHidedPhone(bindedAddress);
        checkAddress();
    }

    bool checkAddress()
    {
        // A null or empty address shows the not-bound tip and returns false, which callers use to
        // skip their request.
        if (string.IsNullOrEmpty(_bindedAddress))
        {
            WMSDKUIManager.inst.AlertTips(TALTARENTextLanguage.GetLang("DELETE_USER_FAIL_NOTBIND"), true);
            return false;
        }
        return true;
    }

    public void OnClickGetVerifyCode()
    {
        if (!checkAddress())
        {
            return ;
        }
        // The code goes to the stored bound address with the delete verify type; an empty
        // backError shows backMsg, otherwise the error.
        WMSDKUIManager.inst.RequestGetVerifyCode(_bindedAddress, _username, "VERIFY_TYPE_DELETE", new WMCallBackCommon((errmsg, objRst) => {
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

    public void OnClickConfirmDelete()
    {
        if (!checkAddress())
        {
            return;
        }
        string password = inputPassword.text.Trim();
        string verifyCode = inputVerifyCode.text.Trim();
        Dictionary<string, object> dicReq = new Dictionary<string, object>();
        dicReq["appId"] = TALTAREN.appId;
        dicReq["username"] = _username;
        dicReq["password"] = password;
        dicReq["destAddress"] = _bindedAddress;
        dicReq["verifyCode"] = verifyCode;
        // Only errmsg decides failure; the result object is not inspected.
        WMSDKUIManager.inst.Request("taltaren.logic_deleteUser.ajaxConfirmDelete", dicReq, new WMCallBackCommon((errmsg, objRst) => {
            if (!string.IsNullOrEmpty(errmsg))
            {
                WMSDKUIManager.inst.AlertTips(errmsg, true);
                return;
            }
            if(_onSuccess != null)
            {
                _onSuccess();
            }
        }));
    }

    public void OnClickClose()
    {
        // Closing only notifies the caller; the screen is not hidden here.
        if (_onCancel != null)
        {
            _onCancel();
        }
    }
}
