/*
 * Maps fixed key strings to user-facing text in three languages. Each public static readonly field
 * holds one key, and three private dictionaries pair every key with its wording for one language.
 * GetLoadedString resolves a key against the Simplified Chinese table. All state is static and is
 * built once, during the type's static initialization. The key fields are declared above the
 * dictionaries, so they are assigned before the dictionary initializers read them. A few entries
 * are format templates that still need string.Format arguments after lookup.
 */
using System.Collections.Generic;

/// <summary>
/// The class has no instance members, so every member is reached through the type name. Adding a
/// message means adding a key field above the dictionaries, plus one entry with that field as key
/// in each of the three tables.
/// </summary>
public class WMLanguageBuiltin
{
    /// <summary>
    /// Keys are static readonly rather than const, so the static initializer assigns them in
    /// declaration order. The dictionaries below read these fields during that same pass. If a
    /// table were moved above a key field, that entry would be built with a null key, Add would
    /// throw ArgumentNullException, and the type would fail to initialize.
    /// </summary>
    public static readonly string gameTip = "GAME_TIP";
    /// <summary>
    /// Key strings must be unique across all fields. The collection initializers call Add, which
    /// throws ArgumentException on a repeated key, and that makes the whole class unusable from its
    /// first access.
    /// </summary>
    public static readonly string exitGameTip = "EXIT_GAME_TIP";//是否退出?

    // 语音消息相关
    public static readonly string closeRealTimeVoice = "CLOSE_REAL_TIME_VOICE";
    public static readonly string voiceMsgNotBeRecognizedText = "VOICE_MSG_NOT_BE_RECOGNIZED_TEXT";// 语音消息：无法识别为文字，点击可以自己听
    /// <summary>
    /// All three translations of this key end with a colon, so the value reads as a prefix to
    /// whatever is placed after it.
    /// </summary>
    public static readonly string voiceMsgClickToListen = "VOICE_MSG_CLICK_TO_LISTEN";// 语音消息（点击收听）：
    
    public static readonly string netShutFatal = "NET_SHUT_FATAL";// "下载出错，请重新进入客户端！";
    /// <summary>
    /// netShut asks the user to confirm and retry, while netShutFatal asks them to re-enter the
    /// client. The two keys stand for different severities and should not be swapped.
    /// </summary>
    public static readonly string netShut = "NET_SHUT";// "网络未连接，请点击确认重试！";
    /// <summary>
    /// This is a template with two placeholders, where {0} is a file count per the English wording.
    /// The value must go through string.Format with at least two arguments. For example,
    /// string.Format(text, 12, s) gives "资源更新中(12个文件," + s + ")...", while supplying only one
    /// argument throws FormatException.
    /// </summary>
    public static readonly string staticDownloadFiles = "STATIC_DOWNLOAD_FILES";// "资源更新中({0}个文件,{1})...";
    /// <summary>
    /// connecting and connectingServer share the English text "Connecting..." but differ in both
    /// Chinese tables. An English message therefore does not show which of the two keys produced
    /// it.
    /// </summary>
    public static readonly string connecting = "CONNECTING";// "正在连接...";
    /// <summary>
    /// This text reports a lost connection together with a reconnect already under way. Compare
    /// connectFailOutOfRetryTimes, which reports that retrying has stopped.
    /// </summary>
    public static readonly string disconnectToServerAndConnectAgain = "DISCONNECT_TO_SERVER_AND_CONNECT_AGAIN";// "与服务器断开连接，重连中...";
    /// <summary>
    /// The text tells the user that a second initialization was refused because one is already
    /// running.
    /// </summary>
    public static readonly string initingNotInitAgain = "INITING_NOT_INIT_AGAIN";// "正在初始化，不能重复初始化！";
    public static readonly string connectFailOutOfRetryTimes = "CONNECT_FAIL_OUT_OF_RETRY_TIMES";// "连接失败，重试超过最大次数！";
    /// <summary>
    /// The word gate stays untranslated, in lowercase Latin letters, in all three tables.
    /// </summary>
    public static readonly string noRightGate = "NO_RIGHT_GATE";// "没有找到延迟合适的gate";
    public static readonly string loginFailOrElsewhereLogin = "LOGIN_FAIL_OR_ELSEWHERE_LOGIN";// "登录校验错误或者已经在别处登录，点击确定自动回到登录界面";
    /// <summary>
    /// Despite the key's name, every translation tells the user that confirming returns them to the
    /// login screen, not that the action will be retried.
    /// </summary>
    public static readonly string sessionFailTryAgain = "SESSION_FAIL_TRY_AGAIN";// "会话失效，点击确定自动回到登录界面";

    /// <summary>
    /// loading ends with four dots in all three tables, while most other progress texts end with
    /// three.
    /// </summary>
    public static readonly string loading = "LOADING";// "加载中...."; 
    public static readonly string loadingGameTip = "LOADING_GAME_TIP";
    public static readonly string connectingServer = "CONNECTING_SERVER";// "正在连接服务器...";
    /// <summary>
    /// reconnectingServer reports a failed attempt followed by a new one. tryingToReconnectServer,
    /// below, reports only the new attempt.
    /// </summary>
    public static readonly string reconnectingServer = "RECONNECTING_SERVER";// "连接失败，正在尝试重新连接...";
    public static readonly string tryingToReconnectServer = "TRYING_TO_RECONNECT_SERVER";// "尝试重新连接服务器...";
    /// <summary>
    /// The text asks the user not to repeat an action while a request is pending. It only carries
    /// the message; nothing here blocks the repeat.
    /// </summary>
    public static readonly string requestingDontTryAgain = "REQUESTING_DONT_TRY_AGAIN";// "向服务器发送请求中，请勿重复操作！";
    /// <summary>
    /// gettingRespath is the first attempt and gettingRespathAgain the retry; the two texts differ
    /// only by the retry wording.
    /// </summary>
    public static readonly string gettingRespath = "GETTING_RESPATH";// "正在获取资源路径...";
    public static readonly string gettingRespathAgain = "GETTING_RESPATH_AGAIN";// "尝试重新获取资源路径...";
    public static readonly string checkingVersion = "CHECKING_VERSION";// "正在检测版本，请耐心等待...";
    /// <summary>
    /// The value is just a label ending in a colon, so a file name or path placed after it reads as
    /// its continuation.
    /// </summary>
    public static readonly string file = "FILE"; // "文件：";
    public static readonly string loadfinish = "LOADFINISH"; // "加载完成！";
    public static readonly string requestingData = "REQUESTING_DATA"; // "正在请求数据....";
    /// <summary>
    /// This follows the same two-placeholder contract as staticDownloadFiles, with {0} a file count
    /// and {1} a second value. The text also states that the loading uses no data traffic.
    /// </summary>
    public static readonly string staticLoadFiles = "STATIC_LOAD_FILES"; // "资源加载中(不消耗流量,{0}个文件,{1})...";
    /// <summary>
    /// This is a retry message for fetching configuration. No first-attempt counterpart exists
    /// among these keys.
    /// </summary>
    public static readonly string tryToGetConfigAgain = "TRY_TO_GET_CONFIG_AGAIN"; // "尝试重新获取配置...";
    public static readonly string operateBusyLogouting = "OPERATE_BUSY_LOGOUTING"; // "操作繁忙, 正在登出！";
    /// <summary>
    /// gettingAnnounce is a progress text, while announcement is a title. In the English table the
    /// title carries a trailing space, which shows up when the value is concatenated or its width
    /// is measured.
    /// </summary>
    public static readonly string gettingAnnounce = "GETTING_ANNOUNCE";// "正在获取公告...";
    public static readonly string announcement = "ANNOUNCEMENT";// "公告";

    /// <summary>
    /// The key text mixes case ("ONEstring"). These dictionaries use the default comparer, which is
    /// ordinal and case-sensitive, so an all-uppercase literal would not match. Lookups must go
    /// through this field.
    /// </summary>
    public static readonly string onestringRegister = "ONEstring_REGISTER";// "游客";


    /// <summary>
    /// logonOrigin and logon map to the same Simplified Chinese text but differ in the Traditional
    /// Chinese and English tables. They therefore cannot be merged into one key.
    /// </summary>
    public static readonly string logonOrigin = "LOGON_ORIGIN";
    /// <summary>
    /// The value is the single word for language in each table.
    /// </summary>
    public static readonly string languagechossebtn = "LANGUAGECHOSSEBTN";
    /// <summary>
    /// The value ends with a colon, so a version string can follow it directly.
    /// </summary>
    public static readonly string version = "VERSION";
    public static readonly string logon = "LOGON";
    public static readonly string logonaccount = "LOGONACCOUNT";
    /// <summary>
    /// switchAccount and logonaccount are separate labels with different wording in every table.
    /// </summary>
    public static readonly string switchAccount = "SWITCH_ACCOUNT";
    public static readonly string register = "REGISTER";
    /// <summary>
    /// The trailing underscore is there because return is a C# keyword and cannot be an identifier
    /// without @. The key text itself is plain "RETURN".
    /// </summary>
    public static readonly string return_ = "RETURN";
    /// <summary>
    /// inputAccountTip, inputPasswordTip and confirmPasswordTip are short prompts for the three
    /// registration and login inputs.
    /// </summary>
    public static readonly string inputAccountTip = "INPUT_ACCOUNT_TIP";
    public static readonly string inputPasswordTip = "INPUT_PASSWORD_TIP";
    public static readonly string confirmPasswordTip = "CONFIRM_PASSWORD_TIP";
    /// <summary>
    /// usernameEmperty and usernameEmperty2 are separate keys. In both Chinese tables this one
    /// carries a leading X and an exclamation mark, while the second states the rule plainly.
    /// Choose by the wording wanted.
    /// </summary>
    public static readonly string usernameEmperty = "USERNAME_EMPERTY";//X用户名为空！
    /// <summary>
    /// The text states that only English letters and digits are allowed. This class holds only the
    /// wording and enforces nothing.
    /// </summary>
    public static readonly string usernameFormatTip = "USERNAME_FORMAT_TIP";
    /// <summary>
    /// This resembles usernameAlreadyUsed2, except that this one carries the X prefix in both
    /// Chinese tables. The English texts of the two keys are identical.
    /// </summary>
    public static readonly string usernameAlreadyUsed = "USERNAME_ALREADY_USED";//X用户名已被使用
    /// <summary>
    /// The check-mark prefix appears only in the Chinese tables; English shows just "Available".
    /// </summary>
    public static readonly string usernameCorrect = "USERNAME_CORRECT";//√用户名可用
    /// <summary>
    /// This gives the lower bound of 6 characters, and passwardLengthTooLongTip gives the upper
    /// bound of 30. The numbers live only in the text, so changing a limit means editing every
    /// table.
    /// </summary>
    public static readonly string passwardLengthErrorTip = "PASSWARD_LENGTH_ERROR_TIP";//密码不少于6位！
    /// <summary>
    /// The text reports that the password and its confirmation differ.
    /// </summary>
    public static readonly string confirmPasswordErrorTip = "CONFIRM_PASSWORD_ERROR_TIP";//两次输入的密码不一致，请重新输入!
    /// <summary>
    /// registerNoComplete is a generic message for missing registration input. The field-specific
    /// messages above name the exact problem.
    /// </summary>
    public static readonly string registerNoComplete = "REGISTER_NO_COMPLETE";
    public static readonly string passwordException = "PASSWORD_EXCEPTION";
    public static readonly string enterGameTip = "ENTER_GAME_TIP"; // "点击任意位置进入"

    /// <summary>
    /// This key has the same mixed-case form as onestringRegister, so only the field reliably
    /// matches it.
    /// </summary>
    public static readonly string onestringRegistering = "ONEstring_REGISTERING";
    /// <summary>
    /// onestringRegistering and onestringRegisterSuccess form the in-progress and done pair for
    /// guest login.
    /// </summary>
    public static readonly string onestringRegisterSuccess = "ONEstring_REGISTER_SUCCESS";
    /// <summary>
    /// userCancelLogon reports a login that the user cancelled. logoning is the progress text for
    /// login.
    /// </summary>
    public static readonly string userCancelLogon = "USER_CANCEL_LOGON";
    public static readonly string logoning = "LOGONING";
    public static readonly string initingSdk = "INITING_SDK";//, 初始化SDK，等待...
    /// <summary>
    /// The text ends with an error-details label and a colon, so a detail string appended to it
    /// reads as its continuation.
    /// </summary>
    public static readonly string initSdkFail = "INIT_SDK_FAIL";
    /// <summary>
    /// notInheritThirdInterfaceTip refers to a third-party login interface. notInheritInterfaceTip
    /// is the generic form without that qualifier.
    /// </summary>
    public static readonly string notInheritThirdInterfaceTip = "NOT_INHERIT_THIRD_INTERFACE_TIP";
    public static readonly string notInheritInterfaceTip = "NOT_INHERIT_INTERFACE_TIP";

    /// <summary>
    /// The text reports a failed check and that no server was selected.
    /// </summary>
    public static readonly string checkFail = "CHECK_FAIL";
    /// <summary>
    /// confirm and cancel are short button labels. English uses "OK" for confirm.
    /// </summary>
    public static readonly string confirm = "CONFIRM"; // "确定"
    public static readonly string cancel = "CANCEL"; // "取消"

    // 时间格式化
    public static readonly string aMonthAgo = "A_MONTH_AGO";
    /// <summary>
    /// aMonthAgo, aWeekAgo and aDayAgo are complete phrases that need no number.
    /// </summary>
    public static readonly string aWeekAgo = "A_WEEK_AGO";
    public static readonly string aDayAgo = "A_DAY_AGO";
    /// <summary>
    /// The unit keys day, hour, minute and second are single letters in English (d, h, m, s) but
    /// full words in both Chinese tables. For example, 3 followed by hour reads "3h" in English and
    /// "3小时" in Simplified Chinese, so the units carry neither a space nor a plural form.
    /// </summary>
    public static readonly string day = "DAY";
    public static readonly string hour = "HOUR";
    public static readonly string minute = "MINUTE";
    public static readonly string second = "SECOND";

    /// <summary>
    /// emialEmpty keeps its spelling in both the field name and the key text. The tables refer to
    /// the field, so the string can change without touching the entries, as long as it stays
    /// unique.
    /// </summary>
    public static readonly string emialEmpty = "EMIAL_EMPTY"; // メール地址空白
    /// <summary>
    /// This is the upper-bound counterpart of passwardLengthErrorTip.
    /// </summary>
    public static readonly string passwardLengthTooLongTip = "PASSWARD_LENGTH_TOO_LONG_TIP";//密码不大于30位！
    public static readonly string steamLogin = "STEAM_LOGIN";
    /// <summary>
    /// This is the plain form of usernameAlreadyUsed, without the X prefix.
    /// </summary>
    public static readonly string usernameAlreadyUsed2 = "USERNAME_ALREADY_USED2";//用戶名已被使用
    /// <summary>
    /// usernameException and passwordException are parallel messages about unusual characters in
    /// the username and in the password.
    /// </summary>
    public static readonly string usernameException = "USERNAME_EXCEPTION";//用戶名包含異常字符
    /// <summary>
    /// One message covers both a wrong username and a wrong password, so it does not say which of
    /// the two failed.
    /// </summary>
    public static readonly string usernamePasswordWrong = "USERNAME_PASSWORD_WRONG";//用户名或密碼錯誤

    /// <summary>
    /// inputEmailTip is the prompt for the e-mail field that the retrieve-password texts below
    /// refer to.
    /// </summary>
    public static readonly string inputEmailTip = "INPUT_EMAIL_TIP";
    /// <summary>
    /// retrievePass is the label for the forgotten-password action. retrievePassEmailTip asks for
    /// the registered address, and retrievePassTip confirms that a mail was sent.
    /// </summary>
    public static readonly string retrievePass = "RETRIEVE_PASS";
    public static readonly string retrievePassTip = "RETRIEVE_PASS_TIP";//, 已向你的邮箱发送邮件,请按照邮件提示修改密码!
    public static readonly string retrievePassEmailTip = "RETRIEVE_PASS_EMAIL_TIP";//, 请输入你注册时填写的邮箱地址:
    public static readonly string usernameEmperty2 = "USERNAME_EMPERTY2";//,用户名不能为空

    

    /// <summary>
    /// The repair keys cover one sequence: getting ready, fixing from local or from the network,
    /// running the network fix, and the no-repair-needed case. tryToRepair reports a failure
    /// followed by another attempt, while tryFixFailed reports only the failure.
    /// </summary>
    public static readonly string readyToFix = "READY_TO_FIX";
    public static readonly string tryToRepair = "TRY_TO_REPAIR";
    public static readonly string fixFromLocal = "FIX_FROM_LOCAL";
    public static readonly string fixFromNetwork = "FIX_FROM_NETWORK";
    public static readonly string performFixFromNetwork = "PERFORM_FIX_FROM_NETWORK";
    public static readonly string noNeedToFix = "NO_NEED_TO_FIX";
    public static readonly string tryFixFailed = "TRY_FIX_FAILED";
    
    /// <summary>
    /// The connection keys describe steps as they read in the texts: reset the network module,
    /// fetch version-server information, exchange connection information and connect. Only the
    /// texts suggest this order; this class imposes none.
    /// </summary>
    public static readonly string initAndResetNet = "INIT_AND_RESET_NET";
    public static readonly string getVersionInfo = "GET_VERSION_INFO";
    /// <summary>
    /// The text reports a successful network repair and the start of choosing the best route, so it
    /// links the repair keys to the line-screening keys.
    /// </summary>
    public static readonly string fixSuccessStartScreening = "FIX_SUCCESS_START_SCREENING";
    public static readonly string screeningSuccessful = "SCREENING_SUCCESSFUL";
    /// <summary>
    /// waitForConinfoResponse and waitConinfoSuccessful are the waiting and success texts for the
    /// same connection-information request.
    /// </summary>
    public static readonly string waitForConinfoResponse = "WAIT_FOR_CONINFO_RESPONSE";
    public static readonly string waitConinfoSuccessful = "WAIT_CONINFO_SUCCESSFUL";
    public static readonly string constructConinfo = "CONSTRUCT_CONINFO";
    public static readonly string startConnectToConnector = "START_CONNECT_TO_CONNECTOR";
    public static readonly string connectToConnectorOk = "CONNECT_TO_CONNECTOR_OK";
    /// <summary>
    /// Like connectFailOutOfRetryTimes, this reports an exceeded limit, but it also tells the user
    /// to restart or contact customer service.
    /// </summary>
    public static readonly string moreThanMaxNumOfConnect = "MORE_THAN_MAX_NUM_OF_CONNECT";
    /// <summary>
    /// tryReconnectToConnector reports one failed connection attempt followed by another. Once the
    /// limit is hit, moreThanMaxNumOfConnect is the final message.
    /// </summary>
    public static readonly string tryReconnectToConnector = "TRY_RECONNECT_TO_CONNECTOR";
    /// <summary>
    /// startCheckingEachLine pairs with thisLineChecked for a single line. checkingLine is the
    /// in-progress text, and aLineWithSomeProblem reports a problem without naming the line.
    /// </summary>
    public static readonly string startCheckingEachLine = "START_CHECKING_EACH_LINE";
    public static readonly string thisLineChecked = "THIS_LINE_CHECKED";
    public static readonly string checkingLine = "CHECKING_LINE";
    public static readonly string aLineWithSomeProblem = "A_LINE_WITH_SOME_PROBLEM";
    /// <summary>
    /// startCheckingAllLine pairs with allLineChecked, and startLineScreening pairs with
    /// lineScreenCompleted. Each pair marks the start and end of one phase.
    /// </summary>
    public static readonly string startCheckingAllLine = "START_CHECKING_ALL_LINE";
    public static readonly string allLineChecked = "ALL_LINE_CHECKED";
    public static readonly string startLineScreening = "START_LINE_SCREENING";
    public static readonly string lineScreenCompleted = "LINE_SCREEN_COMPLETED";




    // 多语言

    private static readonly Dictionary<string, string> _cnDic = new Dictionary<string, string>()
    {
        { gameTip,"XXXXXXXX"},
        { exitGameTip,  "是否退出?" },
        { closeRealTimeVoice, "请先关闭实时语音" },
        { voiceMsgNotBeRecognizedText, "语音消息：无法识别为文字，点击可以自己听" },
        { voiceMsgClickToListen, "语音消息（点击收听）：" },
        { netShutFatal, "下载出错，请重新进入客户端！" },
        { netShut, "网络未连接，请点击确认重试！" },
        { staticDownloadFiles, "资源更新中({0}个文件,{1})..." },
        { connecting, "正在连接..." },
        { disconnectToServerAndConnectAgain, "与服务器断开连接，重连中..." },
        { initingNotInitAgain, "正在初始化，不能重复初始化！" },
        { connectFailOutOfRetryTimes, "连接失败，重试超过最大次数！" },
        { noRightGate, "没有找到延迟合适的gate" },
        { loginFailOrElsewhereLogin, "登录校验错误或者已经在别处登录，点击确定自动回到登录界面" },
        { sessionFailTryAgain, "会话失效，点击确定自动回到登录界面" },
        { loading, "加载中...." },
        { loadingGameTip, "XXXXXXXXXXXX"},
        { connectingServer, "正在连接服务器..." },
        { reconnectingServer, "连接失败，正在尝试重新连接..." },
        { tryingToReconnectServer, "尝试重新连接服务器..." },
        { requestingDontTryAgain, "向服务器发送请求中，请勿重复操作！" },
        { gettingRespath, "正在获取资源路径..." },
        { gettingRespathAgain, "尝试重新获取资源路径..." },
        { checkingVersion, "正在检测版本，请耐心等待..." },
        { file, "文件：" },
        { loadfinish, "加载完成！" },
        { requestingData, "正在请求数据...." },
        { staticLoadFiles, "资源加载中(不消耗流量,{0}个文件,{1})..." },
        { tryToGetConfigAgain, "尝试重新获取配置..." },
        { operateBusyLogouting, "操作繁忙, 正在登出！" },
        { gettingAnnounce, "正在获取公告..." },
        { announcement, "公告" },
        { onestringRegister, "游客" },
        { logonOrigin, "登录"},
        { languagechossebtn, "语言"},
        { version, "版本:"},
        { logon, "登录"},
        { logonaccount, "登录账号"},
        { switchAccount, "切换账号"},
        { register, "注册"},
        { return_, "返回"},
        { inputAccountTip, "请输入账号" },
        { inputPasswordTip, "请输入密码" },
        { confirmPasswordTip, "请确认密码" },
        { usernameEmperty, "X用户名为空！" },
        { usernameFormatTip, "用户名只能使用英文字母和数字" },
        { usernameAlreadyUsed, "X用户名已被使用" },
        { usernameCorrect, "√用户名可用" },
        { passwardLengthErrorTip, "密码不少于6位！" },
        { confirmPasswordErrorTip, "两次输入的密码不一致，请重新输入!" },
        { registerNoComplete, "注册信息不完整" },
        { passwordException, "密码包含异常字符" },
        { enterGameTip, "点击任意位置进入" },
        { onestringRegistering, "游客登录处理中..." },
        { onestringRegisterSuccess, "游客登录成功" },
        { userCancelLogon, "用户取消登录" },
        { logoning, "登录中..." },
        { initingSdk , "正在初始化SDK..."},
        { initSdkFail , "SDK初始化失败，请点击重试！错误详情："},
        { notInheritThirdInterfaceTip , "未继承第三方登陆接口！" },
        { notInheritInterfaceTip , "接口未继承！" },
        { checkFail, "校验未通过，未选择服务器！"},
        { confirm, "确定" },
        { cancel, "取消" },
        //时间格式化
        { aMonthAgo, "一月前" },
        { aWeekAgo, "一周前" },
        { aDayAgo, "一天前" },
        { day, "天" },
        { hour, "小时" },
        { minute, "分钟" },
        { second, "秒" },
        {emialEmpty, "邮箱地址不能为空"},
        {passwardLengthTooLongTip, "密码不大于30位！" },
        { steamLogin, "Steam账号登录" },
        { usernameAlreadyUsed2, "用户名已被使用" },
        { usernameException, "用户名包含异常字符" },
        { usernamePasswordWrong, "用户名或密码错误" },
        { inputEmailTip, "请输入邮箱地址" },
        { retrievePass, "忘记密码" },
        { retrievePassTip, "已向你的邮箱发送邮件,请按照邮件提示修改密码" },
        { retrievePassEmailTip, "请输入注册账号时填写的邮箱地址" },
        { usernameEmperty2, "用户名不能为空" },



        { readyToFix, "准备修复" },
        { tryToRepair, "修复失败，尝试重新修复" },
        { fixFromLocal, "准备从本地修复" },
        { fixFromNetwork, "准备从网络修复" },
        { performFixFromNetwork, "从网络执行修复" },
        { noNeedToFix, "检测到不需要修复" },
        { tryFixFailed, "尝试修复失败" },
        
        { initAndResetNet, "初始化 ,重置网络模块" },
        { getVersionInfo, "获取版本服务器信息" },
        { fixSuccessStartScreening, "从网络修复成功,开始筛选最佳线路" },
        { screeningSuccessful, "成功筛选到最佳线路" },
        { waitForConinfoResponse, "请求连接信息等待响应" },
        { waitConinfoSuccessful, "响应请求连接信息成功" },
        { constructConinfo, "构造连接信息" },
        { startConnectToConnector, "开始连接服务器" },
        { connectToConnectorOk, "成功连接到服务器" },
        { moreThanMaxNumOfConnect, "超过最大连接次数，请重启或者联系客服" },
        { tryReconnectToConnector, "连接服务器失败，尝试重新连接" },
        { startCheckingEachLine, "开始检查每条线路" },
        { thisLineChecked, "该条线路检查完毕" },
        { checkingLine, "正在检查线路" },
        { aLineWithSomeProblem, "某条线路存在问题" },
        { startCheckingAllLine, "开始检查所有线路" },
        { allLineChecked, "所有线路检查完毕" },
        { startLineScreening, "开始线路筛选" },
        { lineScreenCompleted, "线路筛选完毕" },



    };

    /// <summary>
    /// This Traditional Chinese table is built in the same static initialization pass. It holds an
    /// entry for every key field, in the same order as _cnDic. A new key added to one table gets an
    /// entry here too, keeping the three tables aligned.
    /// </summary>
    private static readonly Dictionary<string, string> _twDic = new Dictionary<string, string>()
    {
        { gameTip,""},
        { exitGameTip,  "是否退出遊戲?" },
        { closeRealTimeVoice,"請關閉實時語音"},
        { voiceMsgNotBeRecognizedText, "語音消息：無法識別為文字，點擊可以自己聽" },
        { voiceMsgClickToListen, "語音消息（點擊收聽）：" },
        { netShutFatal, "下載出錯，請重新進入客戶端！" }, 
        { netShut, "大人，敵方宵小切斷了我們的網絡，請點擊確認重試！" }, 
        { staticDownloadFiles, "資源更新中({0}個文件,{1})..." },
        { connecting, "正在連接..." },
        { disconnectToServerAndConnectAgain, "與服務器斷開連接，重連中..." }, 
        { initingNotInitAgain, "正在初始化，不能重複初始化！" }, 
        { connectFailOutOfRetryTimes, "連接失敗，重試超過最大次數！" }, 
        { noRightGate, "沒有找到合適的gate" },
        { loginFailOrElsewhereLogin, "登錄校驗錯誤或者已經在別處登錄，點擊確定自動回到登陸界面" },
        { sessionFailTryAgain, "會話失效，點擊確定自動回到登陸界面" },
        { loading, "加載中...." }, 
        { loadingGameTip,""},
        { connectingServer, "正在連接服務器..." },
        { reconnectingServer, "連接失敗，正在嘗試重新連接..." },
        { tryingToReconnectServer, "嘗試重新連接服務器..." },
        { requestingDontTryAgain, "向服務器發送請求中，請勿重複操作！" },
        { gettingRespath, "正在獲取資源路徑..." },
        { gettingRespathAgain, "嘗試重新獲取資源路徑..." },
        { checkingVersion, "正在檢測版本，請耐心等待..." },
        { file, "文件：" },
        { loadfinish, "加載完成！" },
        { requestingData, "正在請求數據...." },
        { staticLoadFiles, "資源加載中(不消耗流量,{0}個文件,{1})..." },
        { tryToGetConfigAgain, "嘗試重新獲取配置..." },
        { operateBusyLogouting, "操作繁忙,正在登出！" },
        { gettingAnnounce, "正在獲取公告..." },
        { announcement, "公告" },
        { onestringRegister, "遊客" },
        { logonOrigin, "星雲通行證登入"},
        { languagechossebtn, "語言"},
        { version, "版本:"},
        { logon, "登錄"},
        { logonaccount, "登陸賬號"},
        { switchAccount, "切換賬號"},
        { register, "註冊"},
        { return_, "返回"},
        { inputAccountTip, "請輸入賬號" },
        { inputPasswordTip, "請輸入密碼" },
        { confirmPasswordTip, "請確認密碼" },
        { usernameEmperty, "X用戶名為空！" },
        { usernameFormatTip, "用戶名只能使用英文字母和數字" },
        { usernameAlreadyUsed, "X用戶名已被使用" },
        { usernameCorrect, "√用戶名可用" },
        { passwardLengthErrorTip, "密碼不少於6位！" },
        { confirmPasswordErrorTip, "兩次輸入的密碼不一致，請重新出入!" },
        { registerNoComplete, "註冊信息不完整" },
        { passwordException, "密碼包含異常字符" },
        { enterGameTip, "點擊任意位置進入遊戲" },
        { onestringRegistering, "遊客登錄處理中..." },
        { onestringRegisterSuccess, "遊客登錄成功" },
        { userCancelLogon, "用戶取消登錄" },
        { logoning, "登錄中..." },
        { initingSdk , "正在初始化SDK..."},
        { initSdkFail , "SDK初始化失敗，請點擊重試！錯誤詳情："},
        { notInheritThirdInterfaceTip , "未繼承第三方接口！" },
        { notInheritInterfaceTip , "接口為繼承！" },
        { checkFail, "校驗未通過，未選中遊戲服務器！"},
        { confirm, "確定" },
        { cancel, "取消" },
        //時間格式化
        { aMonthAgo, "一月前" },
        { aWeekAgo, "一週前" },
        { aDayAgo, "一天前" },
        { day, "天" },
        { hour, "小時" },
        { minute, "分鐘" },
        { second, "秒" },
        {emialEmpty, "郵箱地址不能為空"},
        {passwardLengthTooLongTip, "密码不大于30位！" },
        { steamLogin, "Steam帳號登錄" },
        { usernameAlreadyUsed2, "用戶名已被使用" },
        { usernameException, "用戶名包含異常字元" },
        { usernamePasswordWrong, "用戶名或密碼錯誤" },
        { inputEmailTip, "請輸入郵箱地址" },
        { retrievePass, "忘記密碼" },
        { retrievePassTip, "已向你的郵箱發送郵件,請按照郵件提示修改密碼" },
        { retrievePassEmailTip, "請輸入註冊帳號時填寫的郵箱地址" },
        { usernameEmperty2, "用戶名不能為空" },

        { readyToFix, "準備修復" },
        { tryToRepair, "修復失敗，嘗試重新修復" },
        { fixFromLocal, "準備從本地修復" },
        { fixFromNetwork, "準備從網路修復" },
        { performFixFromNetwork, "從網路執行修復" },
        { noNeedToFix, "檢測到不需要修復" },
        { tryFixFailed, "嘗試修復失敗" },
        
        { initAndResetNet, "初始化 ,重置網路模組" },
        { getVersionInfo, "獲取版本伺服器資訊" },
        { fixSuccessStartScreening, "從網路修復成功,開始篩選最佳線路" },
        { screeningSuccessful, "成功篩選到最佳線路" },
        { waitForConinfoResponse, "請求連接資訊等待回應" },
        { waitConinfoSuccessful, "回應請求連接資訊成功" },
        { constructConinfo, "構造連接資訊" },
        { startConnectToConnector, "開始連接伺服器" },
        { connectToConnectorOk, "成功連接到伺服器" },
        { moreThanMaxNumOfConnect, "超過最大連接次數，請重啟遊戲或者聯繫客服" },
        { tryReconnectToConnector, "連接伺服器失敗，嘗試重新連接" },
        { startCheckingEachLine, "開始檢查每條線路" },
        { thisLineChecked, "該條線路檢查完畢" },
        { checkingLine, "正在檢查線路" },
        { aLineWithSomeProblem, "某條線路存在問題" },
        { startCheckingAllLine, "開始檢查所有線路" },
        { allLineChecked, "所有線路檢查完畢" },
        { startLineScreening, "開始線路篩選" },
        { lineScreenCompleted, "線路篩選完畢" },
    };

    private static readonly Dictionary<string, string> _enDic = new Dictionary<string, string>()
    {
        { gameTip,""},
        { exitGameTip, "Exit Game?" },
        { closeRealTimeVoice, "Please close\u00A0real\u00A0time\u00A0voice" },
        { voiceMsgNotBeRecognizedText, "Voice: unable to convert to text, tap to listen." },
        { voiceMsgClickToListen, "Voice (tap to listen):" },
        { netShutFatal, "Download\u00A0error,\u00A0please\u00A0re-enter\u00A0the\u00A0client server" }, 
        { netShut, "My lord,\u00A0our internet connection has been interrupted. Please\u00A0try\u00A0again" },
        { staticDownloadFiles, "Resource update ({0} files, {1}) ..." },
        { connecting, "Connecting..." },
        { disconnectToServerAndConnectAgain, "Disconnected to server. Connecting\u00A0again..." }, 
        { initingNotInitAgain, "Initializing,\u00A0unable to repeat" }, 
        { connectFailOutOfRetryTimes, "Connection failed, retry limit exceeded" },
        { noRightGate, "Gate not found" }, 
        { loginFailOrElsewhereLogin, "Login failed, tap to return\u00A0to login\u00A0scene" },
        { sessionFailTryAgain, "Session timed out, tap to return\u00A0to login\u00A0scene" },
        { loading, "Loading...." }, 
        { loadingGameTip, ""},
        { connectingServer, "Connecting..." },
        { reconnectingServer, "Connection failed, reconnecting..." },
        { tryingToReconnectServer, "Reconnecting...." },
        { requestingDontTryAgain, "Connecting\u00A0server,\u00A0please\u00A0wait" },
        { gettingRespath, "Getting resource path ..." },
        { gettingRespathAgain, "Try to regain resource path ..." },
        { checkingVersion, "Checking version...,please wait" },
        { file, "file:" },
        { loadfinish, "Loading complete" },
        { requestingData, "Requesting data ..." },
        { staticLoadFiles, "Loading resources (no traffic, {0} files, {1})..." },
        { tryToGetConfigAgain, "try to get config again..." },
        { operateBusyLogouting, "Busy,\u00A0logging out" },
        { gettingAnnounce, "Getting announcement ..." },
        { announcement, "Announcement " },
        { onestringRegister, "Guest login" },
        { logonOrigin, "Origin login"},
        { languagechossebtn, "Language"},
        { version, "Version:"},
        { logon, "Login"},
        { logonaccount, "Login account"},
        { switchAccount, "Switch account"},
        { register, "Registration"},
        { return_, "Return"},
        { inputAccountTip, "Enter\u00A0username" },
        { inputPasswordTip, "Enter\u00A0password" },
        { confirmPasswordTip, "Confirm your password" },
        { usernameEmperty, "Username\u00A0is\u00A0empty" },
        { usernameFormatTip, "Username\u00A0can\u00A0be\u00A0letters\u00A0and\u00A0numbers only" },
        { usernameAlreadyUsed, "The\u00A0username\u00A0has\u00A0been\u00A0used" },
        { usernameCorrect, "Available" },
        { passwardLengthErrorTip, "Password should be more than 6 characters" },
        { confirmPasswordErrorTip, "Two\u00A0passwords\u00A0are\u00A0different" },
        { registerNoComplete, "Registration information is incomplete" },
        { passwordException, "The password contains an exception character" },
        { enterGameTip, "Tap\u00A0To\u00A0Enter" },
        { onestringRegistering, "Guest login processing ..." },
        { onestringRegisterSuccess, "Guest\u00A0login\u00A0successfully" },
        { userCancelLogon, "User\u00A0login canceled" },
        { logoning, "Logging in..." },
        { initingSdk , "Initializing SDK ..."},
        { initSdkFail , "SDK initialization failed, please click retry! Error details:"},
        { notInheritThirdInterfaceTip , "Not inherited third party login interface" },
        { notInheritInterfaceTip , "Interface not inherited" },
        { checkFail, "Verification failed, no game server selected"},
        { confirm, "OK" },
        { cancel, "Cancel" },
        //時間格式化
        { aMonthAgo, "a month ago" },
        { aWeekAgo, "a week ago" },
        { aDayAgo, "a day ago" },
        { day, "d" },
        { hour, "h" },
        { minute, "m" },
        { second, "s" },
        {emialEmpty, "Email address cannot be empty"},
        {passwardLengthTooLongTip, "Password should be less than 30 characters"},
        { steamLogin, "Steam" },
        { usernameAlreadyUsed2, "The\u00A0username\u00A0has\u00A0been\u00A0used" },
        { usernameException, "The username contains an exception character" },
        { usernamePasswordWrong, "wrong user name or password" },
        { inputEmailTip, "Enter email" },
        { retrievePass, "Retrieve Password" },
        { retrievePassTip, "An email has been sent to your email, please follow the email prompt to change your password." },
        { retrievePassEmailTip, "Please enter the binding mailbox of the account" },
        { usernameEmperty2, "Username can not be empty" },

        { readyToFix, "Ready to fix" },
        { tryToRepair, "Repair fails, try to re-fix" },
        { fixFromLocal, "Ready to fix from local" },
        { fixFromNetwork, "Ready to fix from the network" },
        { performFixFromNetwork, "Perform repairs from the network" },
        { noNeedToFix, "No need to repair" },
        { tryFixFailed, "Try to repair failed" },
        
        { initAndResetNet, "Initialize, reset the network module" },
        { getVersionInfo, "Get version server information" },
        { fixSuccessStartScreening, "From the network repair success, start screening the best route" },
        { screeningSuccessful, "Successfully screened for the best route" },
        { waitForConinfoResponse, "Request connection information to wait for response" },
        { waitConinfoSuccessful, "Successful response to request connection information" },
        { constructConinfo, "Construct connection information" },
        { startConnectToConnector, "Start connecting to the server" },
        { connectToConnectorOk, "Successfully connected to the server" },
        { moreThanMaxNumOfConnect, "More than the maximum number of connections, please restart the game or contact customer service" },
        { tryReconnectToConnector, "Failed to connect to the server, try to reconnect" },
        { startCheckingEachLine, "Start checking each line" },
        { thisLineChecked, "The line is checked" },
        { checkingLine, "Checking line" },
        { aLineWithSomeProblem, "There is a problem with a line" },
        { startCheckingAllLine, "Start checking all lines" },
        { allLineChecked, "All lines have been checked" },
        { startLineScreening, "Start line screening" },
        { lineScreenCompleted, "Line screening completed" },
    };

    /// <summary>
    /// The key is looked up through the _cnDic indexer, so there is no fallback. An unknown key
    /// throws KeyNotFoundException, and a null key throws ArgumentNullException. For example,
    /// GetLoadedString(WMLanguageBuiltin.confirm) returns "确定". The result is the stored string
    /// unchanged, so template entries such as staticLoadFiles still need string.Format.
    /// </summary>
    public static string GetLoadedString(string key)
    {
        // Static initialization has completed before this read, so a duplicate or null key in any
        // of the three tables surfaces as TypeInitializationException, not at the faulty entry.
        return _cnDic[key];
    }

}
