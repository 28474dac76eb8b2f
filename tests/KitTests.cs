/*
 * Drives the TALTAREN sign-in and payment kit against an SdkServer on a free local port. Covered
 * are initialisation with its service agreement, logon and register through the web view, pay
 * pages, age-based pay limits, logout and the float icon with its user window, and the info and
 * guest banners. Also covered are the kit's loading counter and last-user list, the online-time
 * checker, the text table with raw requests, and the demo buttons. The kit keeps its settings in
 * statics, so the constructor clears them by reflection and seeds the text table. Requests
 * complete asynchronously, so tests wait with EngineHost.RunUntil on results, the server's request
 * log or the log text, then step a few frames for follow-up work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class KitTests : EngineTest
{
    /// <summary>
    /// Each test instance gets its own server on a port that was free when chosen; Dispose closes
    /// it after the engine reset.
    /// </summary>
    readonly SdkServer sdk = new SdkServer(HttpStandIn.FreePort());
    /// <summary>
    /// Done appends errcode:uid here, so the list keeps each logon result in arrival order.
    /// </summary>
    readonly List<string> results = new List<string>();
    /// <summary>
    /// The same table is fed to TALTARENTextLanguage and to the server's dicAppLanguage answers.
    /// The # in the remaining-time text is replaced by a number of minutes, as 60 minutes left
    /// shows later.
    /// </summary>
    static readonly Dictionary<string, object> Table = new Dictionary<string, object>
    {
        { "TO_BIND_TIPS", "Bind now" }, { "REALNAME_GUEST_REMAINTIME_TIPS", "# minutes left" }, { "FLOAT_WINDOW_TIPS_USER", "User: " },
        { "FLOAT_WINDOW_TIPS_BINDPHONE", "Phone: " }, { "FLOAT_WINDOW_TIPS_BINDEMAIL", "Mail: " }, { "FLOAT_WINDOW_BUTTON_DELETEUSER", "Delete" },
        { "FLOAT_WINDOW_BUTTON_RESTOREDELETE", "Restore" }, { "DELETE_USER_FAIL_NOTBIND", "Bind first" },
        { "DELETE_USER_RESTORE_TIPS", "Restore?" }, { "DELETE_USER_RESTORE_OK_TIPS", "Restored" },
    };

    public KitTests()
    {
        AlertManager.DefaultCanvas = NewCanvas();
        // The kit keeps its settings for the whole game; a test's fresh game needs them cleared.
        foreach (var name in new[] { "_inited", "_appId", "_language", "_needOtherGames", "_useUGUI", "_onLogoutSuccess" })
        {
            // Fields of type bool go back to false and all others to null; a field that is not
            // found makes GetField return null, and the next line throws.
            var f = typeof(TALTAREN).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : null);
        }
        TALTAREN.lastLoginRst = null;
        WMSDKUIHelper.isOpened = false;
        // The pay limits are static and PayLimitsFollowTheAge changes them, so every test starts
        // from the same limits.
        WMSDKUIManager.InitNonageMaxPayPrice(false, 18);
        sdk.AppLanguage = Table;
        TALTARENTextLanguage.Init(Table);
    }

    public override void Dispose() { base.Dispose(); sdk.Dispose(); }

    /// <summary>
    /// App id 1001 and language en; before this call, Logon and SetPushTags only log an error.
    /// </summary>
    void Init() { TALTAREN.Init(sdk.Url, "1001", "en"); }
    static bool Loading { get { return AlertLoading.GetInstance().gameObject.activeSelf; } }
    static string BoxText { get { var box = AlertBox.GetInstance(); return box.gameObject.activeSelf ? box.LabelContent.text : null; } }
    static LoginResultData User(bool guest, string phone, string mail) { return new LoginResultData("bob", false, guest, true, phone, mail, true, true, 20, false); }
    /// <summary>
    /// Only the code and uid are kept, e.g. 0:user1 for the first device's success or 1001: when
    /// the web view is closed by hand.
    /// </summary>
    void Done(int errcode, string errmsg, string uid) { results.Add(errcode + ":" + uid); }

    [Fact]
    public void InitShowsTheServiceAgreementOnce()
    {
        // On the first Init with language cn, the agreement shows with the loading overlay up.
        // Accepting it destroys the window and drops the overlay, and a second Init shows nothing.
        TALTAREN.Init(sdk.Url, "1001", "cn");
        Assert.True(Loading);
        var service = Find<TALTARENLoginAlertService>();
        // The agreement sorts at 800, above the float window's 100 and below the info banner's
        // 999.
        Assert.Equal(800, service.GetComponent<Canvas>().sortingOrder);
        Assert.True(service.content2.activeSelf);
        Click(service, "BtnOK");
        Assert.False(service);
        Assert.False(Loading);
        TALTAREN.Init(sdk.Url, "1001", "cn");
        Assert.Null(Find<TALTARENLoginAlertService>());
        Assert.Equal("cn", TALTAREN.language);
    }

    [Fact]
    public void LogonAndRegisterThroughTheWebView()
    {
        // Before Init, Logon adds nothing to results, as the single result checked below shows.
        TALTAREN.Logon(false, Done, null);
        Assert.True(Logged("WMSDK未初始化！"));
        Init();
        // Created now so the expected uid is known; the server answers the login page with a
        // redirect to onClose carrying this account.
        var account = sdk.AccountOf(WMUtilDeviceId.Get());
        TALTAREN.Logon(false, Done, null);
        // The uid arrives through the onClose redirect, and three more frames pass before the
        // overlay is checked.
        Assert.True(EngineHost.RunUntil(() => results.Count == 1, 10));
        Frames(3);
        Assert.Equal(new[] { "0:" + account }, results.ToArray());
        Assert.False(Loading);
        Assert.True(TALTAREN.needOtherGames);
        // A plain logon's page carries appId, deviceId and isSwitch=0.
        Assert.Contains(sdk.Requests, r => r.StartsWith("/rpc/taltaren.logic_login.login?appId=1001&deviceId=" + WMUtilDeviceId.Get() + "&isSwitch=0"));
        TALTAREN.RegisterWithoutLogon(Done);
        Assert.True(EngineHost.RunUntil(() => results.Count == 2, 10));
        Assert.Equal("0:" + account, results[1]);
        Assert.Contains(sdk.Requests, r => r.Contains("logic_login.register?appId=1001&deviceId=") && r.Contains("&isHideBackLogon=1"));

        // Closing the opened web view by hand, instead of reaching onClose, reports code 1001 with
        // an empty uid.
        TALTAREN.Logon(true, Done, null);
        Assert.True(EngineHost.RunUntil(() => WMWebViewInterface.inst.isOpen, 10));
        WMWebViewInterface.inst.Close();
        Frames(3);
        Assert.Equal("1001:", results[2]);
        Assert.Equal(3, results.Count);

        // Login UI type 1 makes the kit load the WMSDKUICanvas scene, which fails here and logs
        // the error the test waits for. The dicAppLanguage in the answer has reached the text
        // table by then.
        sdk.AppLanguage = new Dictionary<string, object> { { "LOGIN_TITLE", "Sign in" } };
        sdk.LoginUIType = "1";
        TALTAREN.Logon(false, Done, null);
        Assert.True(EngineHost.RunUntil(() => Logged("Scene 'WMSDKUICanvas' couldn't be loaded"), 10));
        Assert.Equal("Sign in", TALTARENTextLanguage.GetLang("LOGIN_TITLE"));

        // The caller gets code 1002 with an empty uid.
        sdk.Dispose();   // the login type request fails: the caller still hears of it
        TALTAREN.Logon(false, Done, null);
        Assert.True(EngineHost.RunUntil(() => results.Count == 4, 10));
        Assert.Equal("1002:", results[3]);
    }

    /// <summary>The SDK screens of the WMSDKUICanvas scene, built by hand: the scene is not in this build.</summary>
    static WMSDKUIManager SdkScreens()
    {
        // Each public GameObject field of the manager gets an empty object of the same name, so
        // screens such as ContentBind exist for the views added below.
        var go = new GameObject("WMSDKUICanvas");
        go.AddComponent<Canvas>();
        var ui = go.AddComponent<WMSDKUIManager>();
        foreach (var field in typeof(WMSDKUIManager).GetFields().Where(f => f.FieldType == typeof(GameObject)))
            field.SetValue(ui, new GameObject(field.Name));
        ui.tabOperation = go.AddComponent<TALTARENTabOperation>();
        return ui;
    }

    [Fact]
    public void SdkScreensBindFormAndLoginCookie()
    {
        var ui = SdkScreens();
        var bind = ui.ContentBind.AddComponent<TALTARENBindView>();
        bind.inputUser = new GameObject("User").AddComponent<InputField>();
        bind.inputGuestNewPassword = new GameObject("GuestPassword").AddComponent<InputField>();
        bind.textGuestNewPassword = new GameObject("GuestPasswordLabel").AddComponent<Text>();
        // A non-guest user hides the guest password field; a guest shows both the field and its
        // label.
        TALTARENBindView.Show("bob", false, null, null);
        Assert.False(bind.inputGuestNewPassword.gameObject.activeSelf);
        TALTARENBindView.Show("guest1", true, null, null);
        Assert.True(bind.inputGuestNewPassword.gameObject.activeSelf && bind.textGuestNewPassword.gameObject.activeSelf);

        // The password is not kept as plain text in PlayerPrefs, yet GetLoginCookie gives back the
        // original.
        ui.SaveLoginCookie(false, "bob", "secret1");
        Assert.DoesNotContain("secret1", PlayerPrefs.GetString("password"));
        Assert.Equal("secret1", ui.GetLoginCookie(false)["password"]);
    }

    [Fact]
    public void PayOpensThePayPageAndStaysUnpaid()
    {
        Init();
        var paid = new List<int>();
        // The page URL encodes each argument: the title as UTF-8 percent codes with + for the
        // space, & as %26, and the price 6 as 6.
        TALTAREN.Pay("s1", "hero1", "gold", 6f, "金币 100", "a&b", "http://127.0.0.1/deliver", (info, code, uid) => paid.Add(code));
        // The server redirects the pay page straight to onClose, so that request marks the page as
        // finished; nothing is paid, so the pay callback never runs.
        Assert.True(EngineHost.RunUntil(() => sdk.Requests.Any(r => r.StartsWith("/rpc/taltaren.index.onClose")), 10));
        Frames(3);
        var page = sdk.Requests.Single(r => r.StartsWith("/rpc/taltaren.logic_pay.do"));
        Assert.StartsWith("/rpc/taltaren.logic_pay.do?appId=1001&serverId=s1&userId=hero1&purchaseId=gold&price=6&title=%E9%87%91%E5%B8%81+100&customInfo=a%26b&deliverUrl=http%3A%2F%2F127.0.0.1%2Fdeliver", page);
        // The kit sends the pay page with a fixed Referer header, which the server records.
        Assert.EndsWith("Referer:http://sdkserver.example", page);
        Assert.False(Loading);
        Assert.Empty(paid);

        // Each h5 command redirects to an app link; with no app to open it, the kit shows its
        // message box asking to check that the app is installed.
        TALTAREN.PayWithCmd(TALTARENHelper.GetPayCmd(TALTARENPayType.Wechat), "s1", "hero1", "gold", 6f, "t", "c", "d");
        Assert.True(EngineHost.RunUntil(() => BoxText == "请检查是否安装了微信！", 10));
        TALTAREN.PayWithCmd(TALTARENHelper.GetPayCmd(TALTARENPayType.Alipay), "s1", "hero1", "gold", 6f, "t", "c", "d");
        Assert.True(EngineHost.RunUntil(() => BoxText == "请检查是否安装了支付宝！", 10));
        Assert.Equal("Loading...", WMWebViewInterface.inst.title);
        Assert.Empty(paid);
    }

    [Fact]
    public void PayLimitsFollowTheAge()
    {
        // With the first flag true a single payment is not allowed at all. For the second
        // argument, 7 gives no monthly amount, 17 gives 100 per payment and 400 per month, and 10
        // gives 50 and 200.
        WMSDKUIManager.InitNonageMaxPayPrice(true, 30);
        Assert.Equal(0, WMSDKUIManager.MaxPayOncePrice);
        WMSDKUIManager.InitNonageMaxPayPrice(false, 7);
        Assert.Equal(0, WMSDKUIManager.MaxPayMonthPrice);
        WMSDKUIManager.InitNonageMaxPayPrice(false, 17);
        Assert.Equal(100, WMSDKUIManager.MaxPayOncePrice);
        Assert.Equal(400, WMSDKUIManager.MaxPayMonthPrice);
        WMSDKUIManager.InitNonageMaxPayPrice(false, 10);
        Assert.Equal(50, WMSDKUIManager.MaxPayOncePrice);
        Assert.Equal(200, WMSDKUIManager.MaxPayMonthPrice);

        var answers = new List<bool>();
        // With no logged-in user, and then with real-name mode off, the check answers true
        // whatever the price.
        WMSDKUIManager.CheckPayMaxPrice(sdk.Url, "1001", 60, 0, answers.Add);
        TALTAREN.lastLoginRst = User(false, "", "");
        TALTAREN.lastLoginRst.isRealnamePattern = false;
        WMSDKUIManager.CheckPayMaxPrice(sdk.Url, "1001", 60, 0, answers.Add);
        Assert.Equal(new[] { true, true }, answers.ToArray());
        TALTAREN.lastLoginRst.isRealnamePattern = true;
        TALTAREN.lastLoginRst.needCheckRealname = false;
        // Under the 50 and 200 limits left above, 60 is over the single-payment limit and 30 with
        // 180 for the month passes 200, while 30 with 0 is allowed. Each case first shows the
        // notice box, and a refused price adds a second box before the answer false.
        var box = AlertBox.GetInstance();
        foreach (var (price, month, expected) in new[] { (60f, 0f, false), (30f, 180f, false), (30f, 0f, true) })
        {
            WMSDKUIManager.CheckPayMaxPrice(sdk.Url, "1001", price, month, answers.Add);
            Assert.StartsWith("8岁以上未满16岁的用户", BoxText);
            Click(box, "BtnOk");
            if (!expected) { Assert.Contains("禁止充值此商品", BoxText); Click(box, "BtnOk"); }
            Assert.Equal(expected, answers.Last());
        }
        // needCheckRealname true sends the user to the WMSDKUICanvas scene, whose load fails here,
        // and the answer is false even for a price of 1.
        TALTAREN.lastLoginRst.needCheckRealname = true;
        WMSDKUIManager.CheckPayMaxPrice(sdk.Url, "1001", 1, 0, answers.Add);
        Assert.False(answers.Last());
        Assert.True(Logged("Scene 'WMSDKUICanvas' couldn't be loaded"));
    }

    [Fact]
    public void LogoutFloatIconCallsPushTagsAndRestore()
    {
        TALTAREN.SetPushTags("s1", "hero1", null);
        Assert.True(Logged("WMSDK未初始化！"));
        Init();
        bool loggedOut = false;
        TALTAREN.Logon(false, Done, () => loggedOut = true);
        Assert.True(EngineHost.RunUntil(() => results.Count == 1, 10));
        TALTARENLoginFloatIcon.Show();
        // Logout runs the callback given to Logon and hides the float icon, and ShowFloatIcon
        // after logout leaves it hidden.
        TALTAREN.Logout();
        Assert.True(loggedOut);
        Assert.False(TALTARENLoginFloatIcon.inst.gameObject.activeSelf);
        TALTAREN.ShowFloatIcon();
        Assert.False(TALTARENLoginFloatIcon.inst.gameObject.activeSelf);
        // The default position is saved as whole units in x;y;z form, so 10.4 becomes 10 and 20.6
        // becomes 21, and Show places the icon there.
        TALTAREN.SetFloatDefaultPosistion(new Vector3(10.4f, 20.6f, 0));
        Assert.Equal("10;21;0", PlayerPrefs.GetString("TALTAREN_FLOAT_ICON_ORIGIN_POS"));
        TALTARENLoginFloatIcon.Show();
        Assert.Equal(new Vector3(10, 21, 0), TALTARENLoginFloatIcon.inst.goContent.transform.position);
        TALTAREN.HideFloatIcon();
        Assert.False(TALTARENLoginFloatIcon.inst.gameObject.activeSelf);

        // A deleting user is asked to confirm. OK sends restoreDeletingUser with the username,
        // which the server records, and then the kit clears isDeleting and shows the done text.
        TALTAREN.lastLoginRst = User(false, "", "");
        TALTAREN.lastLoginRst.isDeleting = true;
        TALTAREN.AlertRestoreDeletingUser("bob");
        Assert.Equal("Restore?", BoxText);
        Click(AlertBox.GetInstance(), "BtnOk");
        Assert.True(EngineHost.RunUntil(() => BoxText == "Restored", 10));
        Assert.Equal(new[] { "bob" }, sdk.Restored.ToArray());
        Assert.False(TALTAREN.lastLoginRst.isDeleting);
        Assert.False(Loading);
    }

    [Fact]
    public void FloatIconAndUserCentre()
    {
        Init();
        TALTAREN.Logon(false, Done, () => results.Add("logout"));
        Assert.True(EngineHost.RunUntil(() => results.Count == 1, 10));
        // A saved position far off screen is pulled back in: x 5000 becomes 1920 and y -20 becomes
        // 0.
        PlayerPrefs.SetString("TALTAREN_FLOAT_ICON_POS", "5000;-20;0");
        TALTARENLoginFloatIcon.Show();
        var icon = TALTARENLoginFloatIcon.inst;
        Assert.Equal(new Vector3(1920, 0, 0), icon.goContent.transform.position);
        // After one second the icon is partly faded; by 310 frames it has settled at alpha 0.35
        // with no rotation.
        Frames(60);
        Assert.InRange(icon.goContent.GetComponent<Image>().color.a, 0.5f, 0.99f);
        Frames(250);
        Assert.Equal(Vector3.zero, icon.goContent.transform.localEulerAngles);
        Assert.Equal(0.35f, icon.goContent.GetComponent<Image>().color.a, 3);
        ((IDragHandler)icon).OnDrag(new PointerEventData(null) { position = new Vector2(-50, 300) });
        // Dragging makes the icon opaque. Ending the drag saves x clamped from -50 to 0, and 40
        // frames later the icon stands at that spot.
        Assert.Equal(1, icon.goContent.GetComponent<Image>().color.a);
        ((IEndDragHandler)icon).OnEndDrag(new PointerEventData(null));
        Assert.Equal("0;300;0", PlayerPrefs.GetString("TALTAREN_FLOAT_ICON_POS"));
        Frames(40);
        Assert.Equal(new Vector3(0, 300, 0), icon.goContent.transform.position);

        // The window masks the phone's last four digits, and for a guest it shows the remaining
        // minutes in place of the #.
        TALTAREN.lastLoginRst = User(true, "13812345678", "b@x.cn");
        Click(icon, "goContent");
        var window = Find<TALTARENLoginFloatWindow>();
        Assert.Equal(100, window.GetComponent<Canvas>().sortingOrder);
        Assert.Equal("User: bob\nPhone: 1381234****\nMail: b@x.cn", window.textUserInfo.text);
        Assert.Equal("60 minutes left", window.textTips.text);
        Assert.Equal("Delete", window.textBtnDelete.text);
        // The overlay is up while the window fills its list of other games; clicking the single
        // listed game calls Application.OpenURL, which the test finds in the log.
        Assert.True(Loading);
        var game = window.gridOtherGames.GetComponentsInChildren<TALTARENOtherGameItem>().Single();
        Assert.Equal("Star Voyage", game.textName.text);
        Assert.Equal("icon_star_voyage", game.imgIcon.sprite.name);
        Click(game, "");
        Assert.True(Logged("Application.OpenURL: https://games.example/star-voyage"));
        // With neither phone nor mail bound, Delete only shows the bind-first tip.
        TALTAREN.lastLoginRst.bindedPhone = TALTAREN.lastLoginRst.bindedEmail = "";
        Click(window, "btnsLayout/BtnDeleteUser");
        Assert.Equal("Bind first", window.textTips.text);
        // Logout from the window destroys it, drops the overlay and runs the logout callback given
        // to Logon.
        Click(window, "btnsLayout/BtnLogout");
        Assert.False(window);
        Assert.False(Loading);
        Assert.Equal("logout", results.Last());
    }

    [Fact]
    public void InfoBannerGuestModeAndServicePages()
    {
        int clicks = 0;
        // The banner slides in: after one frame y is between 1 and 99, and after 60 frames it
        // rests at 0; a click on it calls the callback.
        TALTARENLoginAlertInfo.Show("hi", () => clicks++);
        var info = Find<TALTARENLoginAlertInfo>();
        Assert.Equal(999, info.GetComponent<Canvas>().sortingOrder);
        Frames(1);
        Assert.InRange(info.goContent.transform.localPosition.y, 1, 99);
        Frames(60);
        Assert.Equal(0, info.goContent.transform.localPosition.y);
        Click(info, "goContent");
        Assert.Equal(1, clicks);
        Frames(60);
        // Show reuses the same banner with the new text, which is still there 150 frames later and
        // gone 80 frames after that.
        TALTARENLoginAlertInfo.Show("again");
        Assert.Equal("again", info.textInfo.text);
        Frames(150);
        Assert.True(info);
        Frames(80);
        Assert.False(info);

        // The guest banner shows the remaining minutes with the overlay up. Closing it clears
        // inst, drops the overlay and leaves the bind-now info banner.
        TALTARENLoginAlertGuestMode.Show(sdk.Url, "1001", "bob", true, true);
        var guest = TALTARENLoginAlertGuestMode.inst;
        Assert.Equal("60 minutes left", guest.textTips.text);
        Assert.True(Loading);
        Click(guest, "BtnClose");
        Assert.Null(TALTARENLoginAlertGuestMode.inst);
        Assert.False(Loading);
        Assert.Equal("Bind now", Find<TALTARENLoginAlertInfo>().textInfo.text);

        var answers = new List<bool>();
        // The Service type steps through two pages, each needing OK; once accepted, a repeat Show
        // answers true at once without a window. Privacy opens on its second page, and closing it
        // answers false.
        TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.Service, false, answers.Add);
        var service = Find<TALTARENLoginAlertService>();
        Assert.True(service.content1.activeSelf);
        Click(service, "BtnOK");
        Assert.True(service.content2.activeSelf && !service.content1.activeSelf);
        Click(service, "BtnOK");
        Assert.False(service);
        TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.Service, false, answers.Add);
        Assert.Null(Find<TALTARENLoginAlertService>());
        TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.ServiceInfo, true, answers.Add);
        Click(Find<TALTARENLoginAlertService>(), "BtnOK");
        TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.Privacy, false, answers.Add);
        Assert.True(Find<TALTARENLoginAlertService>().content2.activeSelf);
        Click(Find<TALTARENLoginAlertService>(), "BtnClose");
        Assert.Equal(new[] { true, true, true, false }, answers.ToArray());
    }

    [Fact]
    public void KitLoadingAndLastUsers()
    {
        var parent = new GameObject("Screen").transform;
        // The kit's own loading view starts inactive, is counted per uuid like AlertManager's, and
        // HideLoadingForce hides it whatever uuids are still open.
        var loading = TALTARENLoginAlertLoading.Create(parent);
        Assert.False(loading.gameObject.activeSelf);
        var a = loading.ShowLoading();
        var b = loading.ShowLoading();
        Frames(1);
        Assert.Equal(350, loading.goImg.transform.localEulerAngles.z, 3);
        loading.HideLoading(a);
        Assert.True(loading.gameObject.activeSelf);
        loading.HideLoading(b);
        Assert.False(loading.gameObject.activeSelf);
        loading.ShowLoading();
        loading.HideLoadingForce();
        Assert.False(loading.gameObject.activeSelf);

        var users = new List<string> { "amy", "ben", "cat" };
        var dialog = TALTARENLoginLastUserDialog.Create(parent, users);
        var picked = new List<string>();
        dialog.Init(users, picked.Add);
        var items = dialog.grid.GetComponentsInChildren<TALTARENLoginLastUserItem>();
        Assert.Equal(users, items.Select(i => i.usernameText.text).ToList());
        // The rows come in the order of the list, and the scroll content is sized to 220 for the
        // three of them.
        Assert.Equal(220, dialog.grid.GetComponentInParent<ScrollRect>().content.sizeDelta.y);
        Click(items[1], "");
        Assert.Equal(new[] { "ben" }, picked.ToArray());
        Click(dialog, "BtnClose");
        Assert.False(dialog);
    }

    [Fact]
    public void OnlineCheckerCountsGuestAndUnderAgeTime()
    {
        // 3535 seconds already used leave 65 of the 3600 guest seconds.
        PlayerPrefs.SetInt("_GUEST_SECONDS", 3535);
        var checker = TALTARENLoginOnlineChecker.inst;
        Assert.Equal(65, checker.GuestRemainTime);
        checker.StartCheckGuest(sdk.Url, "1001", "bob");
        // 5.5 s pass and 3540 is stored, in whole seconds. At 6 s fewer than 60 seconds remain and
        // the one-minute notice appears; 65 s later the time is used up, the scene load is tried
        // and 3600 is stored.
        Frames(11, 0.5f);
        Assert.Equal(3540, PlayerPrefs.GetInt("_GUEST_SECONDS"));
        Frames(1, 0.5f);
        Assert.StartsWith("您还有1分钟游客体验时间", Find<TALTARENLoginAlertInfo>().textInfo.text);
        Frames(130, 0.5f);
        Assert.Equal(0, checker.GuestRemainTime);
        Assert.True(Logged("Scene 'WMSDKUICanvas' couldn't be loaded"));
        Assert.Equal(3600, PlayerPrefs.GetInt("_GUEST_SECONDS"));

        // Kid's record is from yesterday, so its 5000 seconds no longer count and it gets the full
        // 5400; teen's 100 seconds from today leave 5300.
        PlayerPrefs.SetInt("_NONAGE_LAST_RECORD_DAY_INDEX_kid", WMUtilTime.GetDayIndex() - 1);
        PlayerPrefs.SetInt("_NONAGE_SECONDS_kid", 5000);
        PlayerPrefs.SetInt("_NONAGE_LAST_RECORD_DAY_INDEX_teen", WMUtilTime.GetDayIndex());
        PlayerPrefs.SetInt("_NONAGE_SECONDS_teen", 100);
        checker.StartCheckNonage("teen");
        Assert.Equal(5300, checker.LeftNonagePlayTime());
        checker.StartCheckNonage("kid");
        Assert.Equal(5400, checker.LeftNonagePlayTime());
        int hour = int.Parse(WMUtilTime.TimeMan("HH"));
        // Play counts only from 8:00 up to 22:00 local time. Inside that window 5.5 s add 5
        // seconds to kid; outside it, the forbidden-time box shows.
        Assert.Equal(hour >= 8 && hour < 22, checker.IsNonageInTime);
        Frames(11, 0.5f);
        if (checker.IsNonageInTime) Assert.Equal(5, TALTARENLoginOnlineChecker.GetNonageSeconds("kid"));
        else Assert.StartsWith("您处于禁用时间段登陆", BoxText);
        checker.StopCheckNonage();
    }

    [Fact]
    public void TextTableAndRequests()
    {
        var got = new List<string>();
        // Before Init the request fails at once with _language == null, and the callback runs
        // before Request returns.
        TALTARENHelper.Request(sdk.Url, "taltaren.logic_login.getLoginUIType", new Dictionary<string, object>(), (e, d) => got.Add(e));
        Assert.Equal("_language == null", got.Single());
        // Non-string values are turned into text, a missing key gives ERROR_LANG_ plus the key,
        // and an empty key gives an empty string.
        TALTARENTextLanguage.Init(new Dictionary<string, object> { { "HELLO", "你好" }, { "N", 5L } });
        Assert.Equal("你好", TALTARENTextLanguage.GetLang("HELLO"));
        Assert.Equal("5", TALTARENTextLanguage.GetLang("N"));
        Assert.Equal("ERROR_LANG_BYE", TALTARENTextLanguage.GetLang("BYE"));
        Assert.Equal("", TALTARENTextLanguage.GetLang(""));
        var label = new GameObject("Label");
        var text = label.AddComponent<Text>();
        // The component trims its key and fills the Text on the same object on the next frame.
        label.AddComponent<TALTARENTextLanguage>().LanguageKey = " HELLO ";
        Frames(1);
        Assert.Equal("你好", text.text);

        Init();
        object data = null;
        // Of the three requests, only the known command gets a null error, along with its data
        // dictionary. The unknown one returns the server's errmsg, and a port that nothing listens
        // on gives an HTTP ERROR: message.
        TALTARENHelper.Request(sdk.Url, "taltaren.logic_login.getLoginUIType", new Dictionary<string, object> { { "appId", "1001" } }, (e, d) => { got.Add(e); data = d; });
        TALTARENHelper.Request(sdk.Url, "taltaren.logic_x.nothing", new Dictionary<string, object>(), (e, d) => got.Add(e));
        TALTARENHelper.Request("http://127.0.0.1:" + HttpStandIn.FreePort(), "taltaren.logic_login.getLoginUIType", new Dictionary<string, object>(), (e, d) => got.Add(e));
        Assert.True(EngineHost.RunUntil(() => got.Count == 4, 10));
        Assert.Single(got, e => e == null);
        Assert.Equal("0", ((Dictionary<string, object>)data)["loginUIType"]);
        Assert.Contains("unknown command: taltaren.logic_x.nothing", got);
        Assert.Contains(got, e => e != null && e.StartsWith("HTTP ERROR: "));
        Assert.Equal("taltaren.logic_pay_wechat_h5.do", TALTARENHelper.GetPayCmd(TALTARENPayType.Wechat));
        Assert.Equal("taltaren.logic_pay_alipay_h5.do", TALTARENHelper.GetPayCmd(TALTARENPayType.Alipay));
        Assert.Equal("", TALTARENHelper.GetPayCmd(TALTARENPayType.None));
    }

    [Fact]
    public void DemoButtonsReachTheirResults()
    {
        Init();
        var account = sdk.AccountOf(WMUtilDeviceId.Get());
        // The demo picks up the kit's url within one frame; each button's outcome is then read
        // from the log or from the server's request log.
        var demo = new GameObject("Demo").AddComponent<TALTARENDemo>();
        Frames(1);
        Assert.Equal(sdk.Url, TALTAREN.taltarenUrl);
        demo.OnClickLogin();
        Assert.True(EngineHost.RunUntil(() => Logged("LOGIN UID:" + account), 10));
        demo.OnClickSwichAccount();
        Assert.True(EngineHost.RunUntil(() => Logged("SWITCH TO UID:" + account), 10));
        // Pay uses the demo's fixed server, user and goods ids and a price of 0.01.
        demo.OnClickLogout();
        demo.OnClickPay();
        Assert.True(EngineHost.RunUntil(() => sdk.Requests.Any(r => r.StartsWith("/rpc/taltaren.logic_pay.do?appId=1001&serverId=1001&userId=userid&purchaseId=goodsId&price=0.01")), 10));
        EngineHost.ClearLog();
        // After Init, InitPush logs no error about the kit not being initialised.
        demo.OnClickInitPush();
        Assert.False(Logged("WMSDK未初始化！"));
    }
}
