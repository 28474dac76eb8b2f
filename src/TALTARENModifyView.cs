/*
 * Shows the change-password panel and submits the old password and two copies of the new one to
 * the server; the two copies are sent as typed and are not compared here. Init records whether the
 * panel was opened without a login, along with an optional finish callback. Return uses both,
 * after a successful change and on the return button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TALTARENModifyView : MonoBehaviour {

    public InputField inputUser;
    public InputField inputPass;
    public InputField inputPassNew1;
    public InputField inputPassNew2;

    private bool _isWithoutLogin;
    private WMCallBackVoid _onFinish;

    public static void Show(bool isWithoutLogin, WMCallBackVoid onFinish)
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentModify);
        WMSDKUIManager.inst.ContentModify.GetComponent<TALTARENModifyView>().Init(isWithoutLogin, onFinish);
    }

    public void Init(bool isWithoutLogin, WMCallBackVoid onFinish)
    {
        _isWithoutLogin = isWithoutLogin;
        _onFinish = onFinish;

        // The username is prefilled from the last login only when the box is empty, so text left
        // from a previous visit is kept.
        if (string.IsNullOrEmpty(inputUser.text))
        {
            if (TALTAREN.lastLoginRst != null)
            {
                inputUser.text = TALTAREN.lastLoginRst.username;
            }
        }
    }

    public void OnClickReturn() {
        this.Return();
    }

    private void Return() {
        // When the panel was opened from the login flow, returning reopens the login panel. The
        // finish callback runs afterward in either case.
        if (!_isWithoutLogin) {
            TALTARENLoginView.Show();
        }

        if (_onFinish != null) _onFinish();
    }

    public void OnClickConfirm() {
        var username = inputUser.text.Trim();
        var password = inputPass.text.Trim();
        var passwordNew1 = inputPassNew1.text.Trim();
        var passwordNew2 = inputPassNew2.text.Trim();

        var param = new Dictionary<string, object>();
        param["appId"] = WMSDKUIManager.inst.appId;
        param["deviceId"] = WMSDKUIManager.inst.deviceId;
        param["username"] = username;
        param["password"] = password;
        param["password_repeat1"] = passwordNew1;
        param["password_repeat2"] = passwordNew2;
        WMSDKUIManager.inst.Request("taltaren.logic_modify.ajaxModify", param, new WMCallBackCommon( (string err, object objRst) => {
            if (!string.IsNullOrEmpty(err))
            {
                WMSDKUIManager.inst.AlertTips(err, true);
            }
            else
            {
                //保存用户名
                WMSDKUIManager.inst.SaveLoginCookie(false, username, "");
                // After the username is saved with an empty password, all three password boxes are
                // cleared so they are blank on the next visit. The success text shown next is the
                // string form of the server result.
                inputPass.text = "";
                inputPassNew1.text = "";
                inputPassNew2.text = "";
                //显示成功
                TALTARENLoginAlertInfo.Show(objRst.ToString(), null);
                //关闭修改
                this.Return();
            }
        }));

    }

}
