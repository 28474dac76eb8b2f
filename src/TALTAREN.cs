/*
 * Static entry point that lets a Unity game use the login and payment SDK. Init stores the server
 * address, app id and language once; every later call reads those shared static fields, and a null
 * app id means the SDK is not yet initialized. Login first asks the server which UI to use, then
 * either opens an embedded webview on an RPC login URL or hands off to a native UGUI flow, and
 * reports the result through a LogonCompletedDelegate. Payment fetches pay settings, checks a
 * price limit, may let the player pick a method, and then opens a webview that passes wechat and
 * alipay links to the installed apps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TALTAREN : MonoBehaviour
{
    /// <summary>
    /// Nothing here assigns this field; a successful restore of a deleting account clears its
    /// isDeleting flag.
    /// </summary>
    public static LoginResultData lastLoginRst;
    public static string taltarenUrl { get{ return _taltarenUrl; } }
    public static string appId    { get{ return _appId;    } }
    public static string language { get{ return _language;} }
	
	/// <summary>
	/// 调用WMSDK的任何接口前，首先调用该接口进行WMSDK初始化
	/// </summary>
	/// <param name="appId">标识接入APP的ID</param>
	/// <param name="language">语言标识，中文cn：China，英文en：English，台湾tw：Taiwan，日语ja：Japanese</param>
	public static void Init(string appId, string language)
	{
		// Forwards to the three-argument overload with a built-in default server address.
		Init("http://sdkserver.example:22019", appId, language);
	}

    /// <summary>
    /// 调用WMSDK的任何接口前，首先调用该接口进行WMSDK初始化
    /// </summary>
    /// <param name="sdkServer">sdk通讯服务器地址</param>
    /// <param name="appId">标识接入APP的ID</param>
    /// <param name="language">语言标识，中文cn：China，英文en：English，台湾tw：Taiwan，日语ja：Japanese</param>
    public static void Init(string sdkServer, string appId, string language)
    {
        // Init runs only once per process, so a second call with different arguments is ignored
        // and the first server, app id and language stay in effect.
        if (_inited) {
            return;
        }
        _inited = true;

        // 登录SDK地址
        _taltarenUrl = sdkServer;
        // 应用渠道ID
        _appId = appId;
        // 语言
        _language = language;
        Debug.Log("TALTAREN: init:" + _taltarenUrl + ", appId:" + _appId);
        
        // 后台请求数据
        if (language == "cn") {
            // Only for the cn language, a loading indicator covers the alert service. It is hidden
            // when the service calls back, whether isOk is true or false.
            string uuid = AlertManager.ShowLoading();
            TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.All, true, (bool isOk) => {
                AlertManager.HideLoading(uuid);
            });
        }
    }

	/// <summary>
	/// WMSDK注册无登录无切换无匿名接口，直接后台生成一个账号作为『已登录』，SDK不显示任何界面。（需向2.2版本sdk通讯服务发起请求）
	/// </summary>
	/// <param name="onRegisterCompleted">登录结果回调方法句柄，errcode为0表示登录成功，uid为平台账户id，errmsg不为空是表示登录失败原因</param>
	public static void RegisterWithoutLogon(LogonCompletedDelegate onRegisterCompleted)
	{
        // Passes false as isSwitch and null as the logout callback, so this path never offers the
        // deleted-account restore and a later Logout has no game callback to run.
        OpenLoginView(false, TALTARENFirstViewType.RegisterWithoutLogin, onRegisterCompleted, null);
	}
	
	/// <summary>
	/// 调用WMSDK的登录界面，通过成功回调的uid作为当前平台账户id
	/// </summary>
	/// <param name="onLogonCompleted">登录结果回调方法句柄，errcode为0表示登录成功，uid为平台账户id，errmsg不为空是表示登录失败原因</param>
	/// <param name="onLogoutSuccess">登出成功回调，游戏应该回退当前账户信息和角色信息到登录界面，踢回到登录</param>
    public static void Logon(bool isSwitch, LogonCompletedDelegate onLogonCompleted, WMCallBackVoid onLogoutSuccess)
	{
        // Switching accounts opens the manual login view; otherwise auto-login is tried. The
        // webview path then turns this into isSwitch=1 or isSwitch=0 in the URL.
        TALTARENFirstViewType firstView = isSwitch ? TALTARENFirstViewType.Login : TALTARENFirstViewType.AutoLogin;
        OpenLoginView(isSwitch, firstView, onLogonCompleted, onLogoutSuccess);
	}

    public static bool needOtherGames {get{ return _needOtherGames;}}

    public static void OpenLoginView(bool isSwitch, TALTARENFirstViewType firstView, LogonCompletedDelegate onLogonCompleted, WMCallBackVoid onLogoutSuccess)
    {
        // A null app id means Init has not run. Nothing is requested and the completion callback
        // is never invoked.
        if (_appId == null) {
            Debug.LogError("WMSDK未初始化！");
            return;
        }

        // Overwrites any logout callback stored by an earlier login; OnLogoutSuccess runs the most
        // recent one.
        _onLogoutSuccess = onLogoutSuccess;

        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData["appId"] = _appId;

        string uuid = AlertManager.ShowLoading();
        TALTARENHelper.Request(_taltarenUrl, "taltaren.logic_login.getLoginUIType", requestData, (string err, object objRst) => {

            AlertManager.HideLoading(uuid);
            if (!string.IsNullOrEmpty(err)) {
                AlertManager.Show(err);
                // Error code 1002 reports a failed request or login, and the uid is empty.
                onLogonCompleted(1002, err, "");
                return;
            }
            // The reply must hold loginUIType and dicAppLanguage. Only needOtherGames is optional.
            var dic = objRst as Dictionary<string, object>;

            // loginUIType：0为webview和旧的游戏接入方法，1为ugui的新接入方法
            var loginUIType = dic["loginUIType"].ToString();
            // Language Dic in database
            Dictionary<string, object> dicAppLanguage = dic["dicAppLanguage"] as Dictionary<string, object>;
            // 是否需要跳转到其他游戏
            _needOtherGames = !dic.ContainsKey("needOtherGames") || dic["needOtherGames"].ToString() == "1";

            // Reset on every login so ShowFloatIcon only works after the most recent login chose
            // the UGUI flow.
            _useUGUI = false;
            if (loginUIType == "0") {
                
                string deviceId = WMUtilDeviceId.Get();
                string subUrlStr = "";
                if (firstView == TALTARENFirstViewType.RegisterWithoutLogin) {
                    // The register page gets isHideBackLogon=1 so it opens without a way back to
                    // the logon page.
                    subUrlStr = "taltaren.logic_login.register?appId=" + _appId + "&deviceId=" + deviceId + "&isHideBackLogon=1";
                }
                else if (firstView == TALTARENFirstViewType.Login || firstView == TALTARENFirstViewType.AutoLogin)
                {
                    if (firstView == TALTARENFirstViewType.Login) {
                        subUrlStr = "taltaren.logic_login.login?appId=" + _appId + "&deviceId=" + deviceId + "&isSwitch=" + 1;
                    }
                    else{
                        subUrlStr = "taltaren.logic_login.login?appId=" + _appId + "&deviceId=" + deviceId + "&isSwitch=" + 0;
                    }
                }
                Debug.Log("TALTAREN: subUrlStr:" + subUrlStr);
                // The query values are appended without URL escaping; OpenSDKWebView prefixes them
                // with the server address and "/rpc/".
                OpenSDKWebView(subUrlStr, onLogonCompleted);
            }
            else if (loginUIType == "1") {
                _useUGUI = true;

                // The language table from the server reply must be loaded before the UGUI flow,
                // which reads its text through TALTARENTextLanguage.
                TALTARENTextLanguage.Init(dicAppLanguage);
                WMSDKUIHelper.BeginWithLogin(firstView, _taltarenUrl, _appId, (string loginErr, LoginResultData loginRst) => {

                    if (!string.IsNullOrEmpty(loginErr)) {
                        Debug.LogError(loginErr);
                        onLogonCompleted(1002, loginErr, "");
                        return;
                    }

                    // The float icon is shown only after a UGUI login succeeds, matching the
                    // _useUGUI flag set above.
                    TALTARENLoginFloatIcon.Show();

                    // isDeleted 操作
                    if (!isSwitch && loginRst.isDeleting) {
                        AlertRestoreDeletingUser(loginRst.username);
                    }

                    onLogonCompleted(0, null, loginRst.username);
                });
            }
        });
    }

    /// <summary>
    /// Asks the player to confirm, then asks the server to restore an account that is pending
    /// deletion. Both success and failure are shown only as alerts, and no callback reaches the
    /// game.
    /// </summary>
    public static void AlertRestoreDeletingUser(string username)
    {
        AlertManager.ShowModal(TALTARENTextLanguage.GetLang("DELETE_USER_RESTORE_TIPS"), () => {

            string uuid = AlertManager.ShowLoading();
            Dictionary<string, object> requestData = new Dictionary<string, object>();
            requestData["appId"] = _appId;
            requestData["username"] = username;
            TALTARENHelper.Request(taltarenUrl, "taltaren.logic_deleteUser.restoreDeletingUser", requestData, (string err, object obj) => {

                AlertManager.HideLoading(uuid);
                if (!string.IsNullOrEmpty(err)) {
                    AlertManager.Show(err);
                }
                else {
                    lastLoginRst.isDeleting = false;
                    AlertManager.Show(TALTARENTextLanguage.GetLang("DELETE_USER_RESTORE_OK_TIPS"));
                }
            });
            
        });
    }

    private static void OpenSDKWebView(string subUrlStr, LogonCompletedDelegate onLogonCompleted)
    {
		string logonUrl = _taltarenUrl + "/rpc/" + subUrlStr;
        Debug.Log("TALTAREN: logonUrl:" + logonUrl);
        // 判断是否初始化
        if (_appId == null) {
            Debug.LogError("WMSDK未初始化！");
            return;
        }

        string uuid = AlertManager.ShowLoading();

        // 设置第一类回调
        WMWebViewInterface.inst.OnWMWebViewClosed(delegate {
            AlertManager.HideLoading(uuid);
            if (onLogonCompleted != null) {
                onLogonCompleted(1001, null, null);
            }
        });

        // 设置第二类回调
        WMWebViewInterface.inst.OnWMWebViewPageStarted(delegate(string url) {
            
            if (url.Contains("/taltaren.index.onClose")) {
                // Takes the value of the first query parameter as the uid; for a URL ending in
                // "onClose?uid=123" this yields "123".
                string uid = url.Split('?')[1].Split('=')[1];
                // An exception thrown by the game's callback is logged, so the webview is still
                // closed below.
                try {
                    onLogonCompleted(0, null, uid);
                }
                catch (Exception e) {
                    Debug.LogError(e.ToString());
                }

                // Both handlers capture the same onLogonCompleted variable. Clearing it here means
                // the close triggered on the next line does not also report 1001 after the
                // success.
                onLogonCompleted = null;

                WMWebViewInterface.inst.Close();
                return;
            }
        });

        // 打开登录页面
        WMWebViewInterface.inst.Open(logonUrl, 280, 170);
    }

    private static WMCallBackVoid _onLogoutSuccess = null;

	/// <summary>
	/// 调用WMSDK的登出接口，不关闭界面
	/// </summary>
    public static void Logout()
    {
        // Hides the float icon and runs the logout callback saved by the last OpenLoginView, if
        // there was one.
        OnLogoutSuccess();
    }

    private static bool _useUGUI = false;

    public static void OnLogoutSuccess()
    {
        TALTARENLoginFloatIcon.Hide();
        if (_onLogoutSuccess != null)
            _onLogoutSuccess();
    }

    // 显示浮标
    public static void ShowFloatIcon()
    {
        // Does nothing unless the last login used the UGUI flow. HideFloatIcon, in contrast,
        // always hides the icon.
        if (!_useUGUI)
            return;
        TALTARENLoginFloatIcon.Show();
    }

    // 隐藏浮标
    public static void HideFloatIcon()
    {
        TALTARENLoginFloatIcon.Hide();
    }
    
    /// <summary>
    /// 设置浮标默认位置
    /// </summary>
    public static void SetFloatDefaultPosistion(Vector3 pos)
    {
        TALTARENLoginFloatIcon.SetDefaultPosistion(pos);
    }

	/// <summary>
	/// 调用WMSDK的支付界面
	/// </summary>
	/// <param name="serverId">当前游戏的区服id</param>
	/// <param name="userId">角色id，比如“苹果1”，再强调一下：不是平台账户id，是游戏内角色id</param>
	/// <param name="purchaseId">购买道具的字符串标识</param>
	/// <param name="price">支付金额，单位为元</param>
	/// <param name="title">支付描述</param>
	/// <param name="customInfo">这是一个游戏透传字段，传自定义数据，不向用户显示；支付后，在serverDeliverUrl支付发货校验api记录该信息，在发货接口回调原样返回给游戏服</param>
	/// <param name="deliverUrl">向游戏服进行支付校验发货的api地址，只有当sdk通讯服务收到支付变单完成的通知，才会访问一次该api示意游戏服发货</param>
	/// <param name="onPayCompleted">支付完成回调方法句柄，errcode为0表示非支付失败，不代表支付成功，errmsg不为空是表示失败原因</param>
	public static void Pay(string serverId, string userId, string purchaseId, float price, string title, string customInfo, string deliverUrl, PayCompletedDelegate onPayCompleted = null)
	{
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData["appId"] = _appId;

        string uuid = AlertManager.ShowLoading();

        // Unlike PayWithCmd, this method does not check the app id before sending its request.
        TALTARENHelper.Request(_taltarenUrl, "taltaren.logic_pay.getSdkPayTypeV2", requestData, (string err, object objRst) => {

            AlertManager.HideLoading(uuid);
            if (!string.IsNullOrEmpty(err)) {
                AlertManager.Show(err);
                // A failed settings request only shows an alert; onPayCompleted is not called.
                return;
            }
            // payType：IOS_IAP，AppleStore，ALIPAY，WECHATPAY，TALTAREN，UI 是否需要选择
            var dic = objRst as Dictionary<string, object>;
            var payType = dic["payType"].ToString();
            var uiType = dic["uiType"].ToString();
            // A missing totalMonthPay counts as 0 for the monthly-limit check.
            var totalMonthPay = !dic.ContainsKey("totalMonthPay") ? 0.0f : float.Parse(dic["totalMonthPay"].ToString());
            Dictionary<string, object> dicAppLanguage = dic["dicAppLanguage"] as Dictionary<string, object>;
            
            WMSDKUIManager.CheckPayMaxPrice(_taltarenUrl, _appId, price, totalMonthPay, (bool canPay) => {
            
                if (!canPay) {
                    if (onPayCompleted != null) {
                        // A payment the price check refuses is reported with error code 999. The
                        // role id is passed as the uid, and the arguments follow
                        // PayCompletedDelegate's order: customInfo first.
                        onPayCompleted(customInfo, 999, userId);
                    }
                    return;
                }

                // The native method picker is used only when the server asks for it and the
                // Android API level is at least 21. Otherwise the built-in default pay command
                // runs in the webview.
                if (uiType == "1" && WMUtils.AndroidApiLevel >= 21) {

                    TALTARENTextLanguage.Init(dicAppLanguage);
                    WMSDKUIHelper.BeginWithPay(_taltarenUrl, _appId, title, price, 
                        (string errmsg, TALTARENPayType selectType) => {
                            if (!string.IsNullOrEmpty(errmsg)) {
                                Debug.LogError(errmsg);
                                return;
                            }

                            if (selectType == TALTARENPayType.Wechat || selectType == TALTARENPayType.Alipay) {
                                // A chosen Wechat or Alipay method is turned into its own RPC
                                // command, which makes PayWithCmd show a loading title.
                                TALTAREN.PayWithCmd(TALTARENHelper.GetPayCmd(selectType), serverId, userId, purchaseId, price, title, customInfo, deliverUrl, onPayCompleted);
                            }
                            else {
                                Debug.LogError("未实现支付方式: " + selectType);
                            }
                        },
                        () => {
                            // This second callback hides the loading indicator that was started
                            // before the settings request.
                            AlertManager.HideLoading(uuid);
                        }
                    );
                }
                else {
                    TALTAREN.PayWithCmd(null, serverId, userId, purchaseId, price, title, customInfo, deliverUrl, onPayCompleted);
                }
            });

        });
    }
    
    /// <summary>
    /// 调用WMSDK的支付界面
    /// </summary>
    /// <param name="rpcCmd">rpc请求命令，如果为null or empty，则使用SDK内置默认接口</param>
    public static void PayWithCmd(string rpcCmd, string serverId, string userId, string purchaseId, float price, string title, string customInfo, string deliverUrl, PayCompletedDelegate onPayCompleted = null)
    {
        if (_appId == null) {
            Debug.LogError("WMSDK未初始化！");
            return;
        }

        bool hasTitle = false;
        // With no command, the default "taltaren.logic_pay.do" is used and no title is set. A
        // custom command sets hasTitle so the webview shows "Loading..." while the page loads.
        if (string.IsNullOrEmpty(rpcCmd)) {
            hasTitle = false;
            rpcCmd = "taltaren.logic_pay.do";
        }
        else {
            hasTitle = true;
        }

        // Only title, customInfo and deliverUrl are URL-escaped. The ids, purchaseId and price go
        // in as their plain string forms, so price 6 becomes "&price=6".
        string payUrl = _taltarenUrl + "/rpc/" + rpcCmd +
                                "?appId=" + _appId +
                                "&serverId=" + serverId +
                                "&userId=" + userId +
                                "&purchaseId=" + purchaseId +
                                "&price=" + price +
                                "&title=" + WWW.EscapeURL(title) +
                                "&customInfo=" + WWW.EscapeURL(customInfo) +
                                "&deliverUrl=" + WWW.EscapeURL(deliverUrl);
        Debug.Log("TALTAREN: payUrl:" + payUrl + "\n解码后：" + WWW.UnEscapeURL(payUrl));

        string uuid = AlertManager.ShowLoading();

        // 设置第一类回调
        WMWebViewInterface.inst.OnWMWebViewClosed(delegate {
            // Closing the webview only removes the loading indicator; the pay flow reports nothing
            // through onPayCompleted.
            AlertManager.HideLoading(uuid);
        });

        // 设置第二类回调
        WMWebViewInterface.inst.OnWMWebViewPageStarted(delegate(string url) {
            

            // Set Refer
            WMWebViewInterface.inst.SetHeaderField("Referer", "http://sdkserver.example");
            
            // Load server uri
            if (url.Contains("/taltaren.index.onClose")) {
                // The server's onClose page ends the payment webview.
                WMWebViewInterface.inst.Close();
                return;
            }

            // Weixin
            if (url.StartsWith("weixin://")) {
                bool openSuccess = WMWebViewInterface.OpenApplicationUrl(url, false);
                if (!openSuccess) {
                    Debug.LogError("请检查是否安装了微信！");
                    AlertManager.Show("请检查是否安装了微信！");
                }

                WMWebViewInterface.inst.Close();
                return;
            }

            // AliPay
            if (url.StartsWith("alipay://") || url.StartsWith("alipays://")) {
                bool openSuccess = WMWebViewInterface.OpenApplicationUrl(url, false);
                if (!openSuccess) {
                    Debug.LogError("请检查是否安装了支付宝！");
                    AlertManager.Show("请检查是否安装了支付宝！");
                }

                WMWebViewInterface.inst.Close();
            }
        });

        // Set Refer
        WMWebViewInterface.inst.SetHeaderField("Referer", "http://sdkserver.example");
        // Set only for custom commands, matching hasTitle above.
        if (hasTitle) {
            WMWebViewInterface.inst.SetTitle("Loading...");
        }

        // 打开支付界面
        WMWebViewInterface.inst.Open(payUrl, 300, 170);

    }
    
	/// <summary>
	/// 调用WMSDK的设置推送标签接口
	/// </summary>
	/// <param name="serverId">当前游戏的区服id</param>
	/// <param name="playerId">角色id，比如“苹果1”，再强调一下：不是平台账户id，是游戏内角色id</param>
	/// <param name="otherTags">自定义的推送标签，和serverId，AppId自动构成总的推送标签集合。</param>
	public static void SetPushTags(string serverId, string playerId, List<string> otherTags)
	{
        // Only the initialization check runs here; otherwise the arguments are not used.
        if (_appId == null) {
            Debug.LogError("WMSDK未初始化！");
            return;
        }
	}

    /// <summary>
    /// Shared state written by Init and read by every call. _appId starting as null is what the
    /// "not initialized" checks test for.
    /// </summary>
    private static string _taltarenUrl = "";
    private static bool _inited = false;
    private static string _appId = null;
    private static string _language = null;
    private static bool _needOtherGames = false;

    /// <summary>
    /// errcode 0 is success, 1001 means the webview closed without a result, and 1002 means a
    /// request or login error.
    /// </summary>
    public delegate void LogonCompletedDelegate(int errcode, string errmsg, string uid);
    /// <summary>
    /// The argument order differs from LogonCompletedDelegate: customInfo comes first and the error
    /// code second.
    /// </summary>
    public delegate void PayCompletedDelegate(string customInfo, int errcode, string uid);

}
