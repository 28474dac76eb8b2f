/*
 * Drives two register panels, one with a verification code and one without, which share this
 * component. Show picks the content by isVerifyRegister and Init stores both flags. Switching
 * calls Show with the flag flipped, so the other panel's component receives the same bind flag.
 * Confirm requires both agreements, sends the registration and, on success, saves the cookie and
 * completes login with the returned name. Getting a code sends the username and shows the server's
 * error or message.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TALTARENRegisterView : MonoBehaviour {

    public InputField inputUser;
    public InputField inputPass;
    public InputField inputVerifyCode;
    public GameObject goBtnLogin;//直接注册不显示这个
    public TALTARENRegisterServiceContent serviceCtrl;

    private bool _isVerifyRegister;
    private bool _isRegisterWithoutLoginBind;

    public static void Show(bool isVerifyRegister, bool isRegisterWithoutLoginBind=false)
    {
        if (isVerifyRegister)
        {
            WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentRegisterVerify);
            WMSDKUIManager.inst.ContentRegisterVerify.GetComponent<TALTARENRegisterView>().Init(isVerifyRegister, isRegisterWithoutLoginBind);
        }
        else
        {
            WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentRegister);
            WMSDKUIManager.inst.ContentRegister.GetComponent<TALTARENRegisterView>().Init(isVerifyRegister, isRegisterWithoutLoginBind);
        }
    }

    private void Init(bool isVerifyRegister, bool isRegisterWithoutLoginBind)
    {
        _isVerifyRegister = isVerifyRegister;
        _isRegisterWithoutLoginBind = isRegisterWithoutLoginBind;
        Debug.Log("isVerifyRegister: " + isVerifyRegister);
        goBtnLogin.SetActive(!_isRegisterWithoutLoginBind);
    }

    void Update()
    {
        
    }

    //返回登陆
    public void OnClickReturn()
    {
        // Return always goes to the login panel, whatever the bind flag.
        TALTARENLoginView.Show();
    }
    //切换注册框
    public void OnClickSwitchRegister()
    {
        Show(!_isVerifyRegister, _isRegisterWithoutLoginBind);
    }
    //提交事件
    public void OnClickConfirm()
    {
        // Nothing is sent unless both agreement toggles are on; CheckSelected shows its own tip
        // when one is off.
        if (!serviceCtrl.CheckSelected()) {
            return;
        }

        var username = inputUser.text.Trim();
        var password = inputPass.text.Trim();

        var param = new Dictionary<string, object>();
        param["appId"] = WMSDKUIManager.inst.appId;
        param["deviceId"] = WMSDKUIManager.inst.deviceId;
        param["username"] = username;
        param["password"] = password;
        param["isVerifyRegister"] = _isVerifyRegister;
        // The code box is read only on the verify panel, and its text is sent untrimmed. The other
        // panel sends an empty code.
        param["verifyCode"] = _isVerifyRegister ? inputVerifyCode.text : "";
        WMSDKUIManager.inst.Request("taltaren.logic_register.ajaxRegister", param, new WMCallBackCommon( (string err, object objRst) => {
            if (!string.IsNullOrEmpty(err))
            {
                WMSDKUIManager.inst.AlertTips(err, true);
            }
            else
            {
                // The saved cookie and login completion use the username the server returned,
                // together with the locally typed password. The third argument passes the bind
                // flag on to login completion.
                var dic = objRst as Dictionary<string, object>;
                var rstUsername = dic["username"].ToString();

                //保存账号，SDK需要注册账号
                WMSDKUIManager.inst.SaveLoginCookie(false, rstUsername, password);

                //正常完成注册登陆
                WMSDKUIManager.inst.DoLoginComplete(rstUsername, false, _isRegisterWithoutLoginBind);
            }
        }));
    }

    //获取验证码
    public void OnClickGetVerifyCode()
    {
        var username = inputUser.text.Trim();
        // Both name arguments receive the same trimmed text.
        var showUsername = username;
        WMSDKUIManager.inst.RequestGetVerifyCode(username, showUsername, "VERIFY_TYPE_REGISTER", new WMCallBackCommon((errmsg,objRst) =>
        {
            if (!string.IsNullOrEmpty(errmsg))
            {
                //显示错误
                WMSDKUIManager.inst.AlertTips(errmsg, true);
                return;
            }
            var dic = objRst as Dictionary<string, object>;
            // A reply without a request error can still carry backError. A non-empty backError is
            // shown as an error; otherwise backMsg is shown.
            var backError = dic["backError"].ToString();
            var backMsg = dic["backMsg"].ToString();
            var remainSeconds = dic["remainSeconds"].ToString();

            //设置提示
            if (backError != "")
            {
                WMSDKUIManager.inst.AlertTips(backError, true);
                return;
            }
            else
            {
                WMSDKUIManager.inst.AlertTips(backMsg, true);
            }
        }));
    }
}
