/*
 * Fills and submits the login panel: Show makes it the active content and runs Init, which fills
 * the boxes first from the saved login cookie and then, when the server answers, from the device's
 * recent-login records. Those records are cached in two fields so that picks from the recent-users
 * dialog can refill the password through getRecordPassword. Login sends one request for account or
 * guest login. On success it saves the cookie and passes the returned username to login
 * completion.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TALTARENLoginView : MonoBehaviour {

    public InputField inputUser;
    public InputField inputPass;

    public static void Show()
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentLogin);
        WMSDKUIManager.inst.ContentLogin.GetComponent<TALTARENLoginView>().Init();
    }

    private string currentUrl = "";
    private List<string> _lstUsernameRecords = new List<string>();//当前设备登陆记录
    private Dictionary<string,string> _dicUserRecords = new Dictionary<string, string>();//用户名-密码加密
    private void Init()
    {
        // Cookie values take priority, because the server callback below only fills a box that is
        // still blank after trimming.
        var usernamePasswordCookie = WMSDKUIManager.inst.GetLoginCookie(false);
        if (usernamePasswordCookie["username"] != "")
        {
            inputUser.text = usernamePasswordCookie["username"];
        }
        if (usernamePasswordCookie["password"] != "")
        {
            inputPass.text = usernamePasswordCookie["password"];
        }
        /**
         * 自动填充输入框的用户名密码-密码根据用户名的本地缓存
         */
        WMSDKUIManager.inst.RequestLastUsersByDevice(new WMCallBackCommon( (errmsg, objRst) => {
            if (!string.IsNullOrEmpty(errmsg)) {
                Debug.LogError(errmsg);
                return;
            }

            Dictionary<string, object> rst = (Dictionary<string, object>)objRst;
            //优先记录
            var username = rst["usernameAutoLogin"].ToString();
            //最近10条记录
            var usernameRecords = (List<object>)rst["usernameRecords"];
            // Both caches are cleared before refilling, so calling Init again replaces the records
            // rather than appending to them.
            _lstUsernameRecords.Clear();
            for (int i = 0; i < usernameRecords.Count; i++)
            {
                _lstUsernameRecords.Add(usernameRecords[i].ToString());
            }
            //用户名-密码Tag加密
            var dicUserRecords = (Dictionary<string, object>)rst["dicUserRecords"];
            _dicUserRecords.Clear();
            foreach (KeyValuePair<string,object> pair in dicUserRecords)
            {
                _dicUserRecords[pair.Key] = pair.Value.ToString();
            }

            if (inputUser.text.Trim() == "")
            {
                inputUser.text = username;
            }

            // A password is filled in only when a recorded entry exists for that name; otherwise
            // getRecordPassword returns an empty string and the box stays blank.
            if (inputPass.text.Trim().Equals(""))//默认密码
            {
                inputPass.text = this.getRecordPassword(username);
            }
        }));

    }
    public void OnClickLogin()
    {
        this.Login(false);
    }
    public void OnClickLoginGuest()
    {
        this.Login(true);
    }

    /// <summary>
    /// Non-null only while the recent-users dialog is open, so a second click returns without
    /// creating another dialog.
    /// </summary>
    TALTARENLoginLastUserDialog _lastUserDialog;
    public void OnClickLastUsers()
    {
        if (_lastUserDialog == null)
        {
            _lastUserDialog = TALTARENLoginLastUserDialog.Create(transform, _lstUsernameRecords);
        }
        else
        {
            return;// 已经打开
        }
        // The password is refilled only when a different name is picked, which keeps any typed
        // password for the current user. The reference is cleared after closing so the dialog can
        // be opened again.
        _lastUserDialog.Init(_lstUsernameRecords, (username) =>
        {
            if (inputUser.text.Trim() != username)
            {
                inputUser.text = username;
                inputPass.text = this.getRecordPassword(username);
            }
            _lastUserDialog.Close();
            _lastUserDialog = null;
        });
    }

    /**获取用户名加密存储的密码
     */
    private string getRecordPassword(string username)
    {
        // Stored passwords are encrypted and are decrypted only on lookup. An unknown name logs an
        // error and returns an empty string.
        if (_dicUserRecords.ContainsKey(username)) {
            return WMUtilEncrypt.WMDecrypt(_dicUserRecords[username], false);
        } else {
            Debug.LogError("没有从登陆记录中找到这个用户名：" + username);
            return "";
        }
    }

    //登陆事件
    private void Login(bool isGuest)
    {
        var logicLogin = "";
        var username = "";
        var password = "";
        if (isGuest)
        {
            logicLogin = "taltaren.logic_login.ajaxLoginGuest";
        }
        else
        {
            logicLogin = "taltaren.logic_login.ajaxLogin";
            username = inputUser.text.Trim();
            password = inputPass.text.Trim();
        }

        var param = new Dictionary<string, object>();
        param["appId"] = WMSDKUIManager.inst.appId;
        param["deviceId"] = WMSDKUIManager.inst.deviceId;
        param["username"] = username;
        param["password"] = password;
        WMSDKUIManager.inst.Request(logicLogin, param, new WMCallBackCommon((string err, object objRst) =>
        {
            if (!string.IsNullOrEmpty(err))
            {
                WMSDKUIManager.inst.AlertTips(err, true);
                return;
            }

            var dic = (Dictionary<string, object>)objRst;
            // The name comes from the server, so a guest login, which sends an empty name, still
            // saves and completes with a real account name.
            var rstUsername = dic["username"].ToString();
            // bool.Parse needs these values to read true or false, in any letter case.
            var _needBind = bool.Parse(dic["needBind"].ToString());
            var _isGuest = bool.Parse(dic["isGuest"].ToString());
            //保存cookie，SDK需要注册账号
            WMSDKUIManager.inst.SaveLoginCookie(isGuest, rstUsername, password);

            //登陆完成
            WMSDKUIManager.inst.DoLoginComplete(rstUsername, false);
        }));
    }

    public void OnClickRegister()
    {
        TALTARENRegisterView.Show(true);
    }
    public void OnClickModify()
    {
        // Passing false makes the modify panel's return reopen this login panel. No finish
        // callback is given.
        TALTARENModifyView.Show(false, null);
    }
    public void OnClickForget()
    {
        TALTARENForgetView.Show(false, null);
    }
}
