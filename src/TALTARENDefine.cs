/*
 * The kit's shared enums and callbacks: which screen a login starts on, how an SDK screen ended,
 * the pay types (WMSDKUIHelper carries them as int), and the service agreement pages.
 */
public enum TALTARENFirstViewType
{
    Login,
    AutoLogin,
    RegisterWithoutLogin,
}

public enum TALTARENFinishType
{
    FinishCancel,
    FinishLogin,
    FinishBind,
    FinishDeleteUser,
    FinishCheckRealname,
    FinishPay,
    FinishModifyPassword,
    FinishForgetPassword,
    FinishReport,
}

public enum TALTARENPayType
{
    None = 0,
    Wechat = 1,
    Alipay = 2,
}

public enum TALTARENLoginAlertServiceType
{
    All,
    Service,
    ServiceInfo,
    Privacy,
}

public delegate void CallbackTALTARENLoginCompleted(string errmsg, LoginResultData loginRst);
public delegate void TALTARENCallbackSelectPayType(string errmsg, TALTARENPayType payType);
