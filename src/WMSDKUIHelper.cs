/*
 * Opens the SDK UI scene on top of the game for one flow at a time (login, bind, delete user,
 * real-name check, pay, password change or reset, bug report) and reports the flow's result back
 * to the caller. Each BeginWith method goes through OpenScene, which refuses a second flow while
 * isOpened is set. It then clears all callbacks, stores the caller's callback in a static field
 * and shows the flow's view. Views end the flow through FinishWithSafeCallback, which unloads the
 * scene, clears isOpened and invokes the stored callback matching the finish type. LoginResultData
 * holds the account state reported at login.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WMSDKUIHelper : MonoBehaviour {

	/// <summary>
	/// Canvas sorting orders for SDK layers; the manager's canvas uses the login value 200.
	/// </summary>
	[HideInInspector]
	public static int SORT_ORDER_LOGIN_VIEW = 200;
	[HideInInspector]
	public static int SORT_ORDER_USER_CENTER = 100;
	[HideInInspector]
	public static int SORT_ORDER_SERVICE = 800;
	[HideInInspector]
	public static int SORT_ORDER_ALERTINFO = 999;
	
	/// <summary>
	/// Set by OpenScene and cleared only once the unload started by FinishWithSafeCallback
	/// completes; while it is set, any new BeginWith call fails with BUSY.
	/// </summary>
	public static bool isOpened = false;

	public static bool IsBusy {
		get {
			return isOpened;
		}
	}

	#region  CALLBACK
	/// <summary>
	/// One slot per flow. ClearCallback empties them all before a flow stores its own, so only
	/// callbacks of the current flow are held.
	/// </summary>
	private static WMCallBackVoid _callbackCancel;
	private static CallbackTALTARENLoginCompleted _callbackFinishLogin;
	private static WMCallBackString _callbackFinishBind;
    private static WMCallBackString _callbackFinishDeleteUser;
	private static WMCallBackString _callbackFinishCheckRealname;
	private static TALTARENCallbackSelectPayType _callbackFinishPay;
	private static WMCallBackString _callbackFinishModify;
	private static WMCallBackString _callbackFinishForget;
	private static WMCallBackString _callbackFinishReport;

	private static void ClearCallback () { 
		_callbackCancel = null;
		_callbackFinishLogin = null;
		_callbackFinishBind = null;
		_callbackFinishDeleteUser = null;
		_callbackFinishCheckRealname = null;
		_callbackFinishPay = null;
		_callbackFinishModify = null;
		_callbackFinishForget = null;
		_callbackFinishReport = null;
	}
	#endregion //CALLBACK

	#region 启动加载
	//先打开界面再切换模式
	#region LOGIN
	public static void BeginWithLogin (TALTARENFirstViewType firstView, string taltarenServerUrl, string appId, CallbackTALTARENLoginCompleted callbackFinish) {
		// On a scene error the caller gets the error at once and no callback is stored. Otherwise
		// the view matching firstView is shown; a value other than the three checked shows no
		// view.
		OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
			if (!string.IsNullOrEmpty(err)) {
				callbackFinish(err, null);
				return;
			}
			ClearCallback();
			_callbackFinishLogin = callbackFinish;
			if (firstView == TALTARENFirstViewType.Login) {
				TALTARENLoginView.Show();
			}
			if (firstView == TALTARENFirstViewType.AutoLogin) {
				TALTARENAutoLogin.Show();
			}
			if (firstView == TALTARENFirstViewType.RegisterWithoutLogin) {
				TALTARENRegisterView.Show(true, true);
			}
		});
	}
	#endregion

	#region BIND
	public static void BeginWithBind (string taltarenServerUrl, string appId, string username, bool isGuest, WMCallBackString onFinish, WMCallBackVoid onCancel) {
		OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
			if (!string.IsNullOrEmpty(err)) {
				if (onFinish != null ) {
					onFinish(err);
				}
				return;
			}
			ClearCallback();
			_callbackFinishBind = onFinish;
			// A finished bind passes its error on. Cancel first empties the stored bind callback,
			// so finishing does not also call onFinish, and runs onCancel after the unload has
			// been started.
			TALTARENBindView.Show(username, isGuest, (string err2) =>
			{
                FinishWithSafeCallback(TALTARENFinishType.FinishBind, err2, "");
			}, () => {
                _callbackFinishBind = null;
				FinishWithSafeCallback(TALTARENFinishType.FinishBind, "", "");
                if (onCancel != null ) {
                    onCancel();
                }
			});
		});
	}
	#endregion

    #region DELETE USER
    public static void BeginWithDeleteUser (string taltarenServerUrl, string appId, string username, string address, WMCallBackString onFinish, WMCallBackVoid onCancel) {
        OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
            if (!string.IsNullOrEmpty(err)) {
                if (onFinish != null ) {
                    onFinish(err);
                }
                return;
            }
            ClearCallback();
            _callbackFinishDeleteUser = onFinish;
            TALTARENDeleteUserView.Show(username, address, () =>
            {
                // Marks the last login result as being deleted before the flow finishes with no
                // error.
                TALTAREN.lastLoginRst.isDeleting = true;
                FinishWithSafeCallback(TALTARENFinishType.FinishDeleteUser, "", "");
            }, () => {
                _callbackFinishDeleteUser = null;
                FinishWithSafeCallback(TALTARENFinishType.FinishDeleteUser, "", "");
                if (onCancel != null ) {
                    onCancel();
                }
            });
        });
    }
    #endregion DELETE USER
    
	#region REALNAME
	public static void BeginWithCheckRealname (string taltarenServerUrl, string appId, string username, string tips, bool showClose, WMCallBackString callback) {
		OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
			if (!string.IsNullOrEmpty(err)) {
				callback(err);
				return;
			}
			ClearCallback();
			_callbackFinishCheckRealname = callback;
			// On success the real-name tips are shown before the scene is unloaded; closing the
			// view finishes with an empty error as well.
			TALTARENRealnameView.Show(username, tips, showClose, (string err2) =>{
				if (string.IsNullOrEmpty(err2)) {
					TALTARENRealnameView.ShowExistedTips();
				}
				FinishWithSafeCallback(TALTARENFinishType.FinishCheckRealname, err2, "");
			}, () =>{
				FinishWithSafeCallback(TALTARENFinishType.FinishCheckRealname, "", "");
			});
		});
	}
	#endregion

	#region PAY
	public static void BeginWithPay (string taltarenServerUrl, string appId, string goodsTitle, float goodsPrice, TALTARENCallbackSelectPayType callbackSelectPayType, WMCallBackVoid callbackCancel) {
		OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
			if (!string.IsNullOrEmpty(err)) {
				// Errors reach the caller with pay type None.
				callbackSelectPayType(err, TALTARENPayType.None);
				return;
			}
			ClearCallback();
			_callbackCancel = callbackCancel;
			_callbackFinishPay = callbackSelectPayType;
			// A view error goes straight to the caller without FinishWithSafeCallback. A chosen
			// type travels as its int value in a string, so a type whose value is 2 becomes "2",
			// which FinishWithSafeCallback parses back to the enum.
			TALTARENPayView.Show(goodsTitle, goodsPrice, (string errmsg, TALTARENPayType selectType) => {
				if (!string.IsNullOrEmpty(errmsg)) {
					callbackSelectPayType(errmsg, TALTARENPayType.None);
					return;
				}
				FinishWithSafeCallback(TALTARENFinishType.FinishPay, "", "" + (int)selectType);
			});
		});
    }
	#endregion

	#region MODIFY
	public static void BeginWithModifyPassword (string taltarenServerUrl, string appId, WMCallBackString callbackFinish) {
		OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
			if (!string.IsNullOrEmpty(err)) {
				callbackFinish(err);
				return;
			}
			ClearCallback();
			_callbackFinishModify = callbackFinish;
			// The modify, forget and report flows finish with an empty error once their view
			// reports done.
			TALTARENModifyView.Show(true, () => {
				FinishWithSafeCallback(TALTARENFinishType.FinishModifyPassword, "", "");
			});
		});
	}
	#endregion

	#region FORGET
	public static void BeginWithForgetPassword (string taltarenServerUrl, string appId, WMCallBackString callbackFinish) {
		OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
			if (!string.IsNullOrEmpty(err)) {
				callbackFinish(err);
				return;
			}
			ClearCallback();
			_callbackFinishForget = callbackFinish;
			TALTARENForgetView.Show(true, () => {
				FinishWithSafeCallback(TALTARENFinishType.FinishForgetPassword, "", "");
			});
		});
	} 
	#endregion

	#region REPORT
	public static void BeginWithReportBug (string taltarenServerUrl, string appId, string username, WMCallBackString callbackFinish) {
		OpenScene(taltarenServerUrl, appId, (string err, object obj) => {
			if (!string.IsNullOrEmpty(err)) {
				callbackFinish(err);
				return;
			}
			ClearCallback();
			_callbackFinishReport = callbackFinish;
			TALTARENReportBugView.Show(username, () => {
				FinishWithSafeCallback(TALTARENFinishType.FinishReport, "", "");
			});
		});
	}
	#endregion
	#endregion

	#region WMSDKUIManager
	/// <summary>
	/// Additively loads the SDK scene and hands its WMSDKUIManager, initialised with the server URL
	/// and app id, to the callback. The lookup runs inside the WaitObj callback because a scene
	/// loaded with SceneManager.LoadScene is only ready from the next frame.
	/// </summary>
	private static void OpenScene (string taltarenServerUrl, string appId, WMCallBackCommon callback) {
		if (isOpened) {
			Debug.LogError("不能重复打开SDK登陆界面");
			callback("BUSY", null);
			return;
		}
		isOpened = true;
		SceneManager.LoadScene(WMSDKUIManager.SCENE_NAME, LoadSceneMode.Additive);
        WaitObj.inst.Wait(null, () => {
			Scene scene = SceneManager.GetSceneByName(WMSDKUIManager.SCENE_NAME);
			GameObject[] rootObjs = scene.GetRootGameObjects();
			WMSDKUIManager manager = null;
			// Takes the first root object that carries a WMSDKUIManager.
			for (int i = 0; i < rootObjs.Length; i++) {
				manager = rootObjs[i].GetComponent<WMSDKUIManager>();
				if (manager != null) {
					break;
				}
			}
			manager.Init(taltarenServerUrl, appId);
			callback(null, manager);
		});
	}

	/// <summary>
	/// Unloads the SDK scene. After the unload it clears isOpened, runs the stored callback for
	/// finishType and then empties all callbacks. isOpened is cleared before the callback so that
	/// the callback may open another flow.
	/// </summary>
	public static void FinishWithSafeCallback (TALTARENFinishType finishType, string errmsg, object backRst) {
		AsyncOperation async = SceneManager.UnloadSceneAsync(WMSDKUIManager.SCENE_NAME);
		WaitObj.inst.Wait(async, () => {
			isOpened = false;
			// Cancel comes from the manager's close button and runs only the pay flow's cancel
			// callback, since BeginWithPay is the only flow that stores one.
			if (finishType == TALTARENFinishType.FinishCancel) {
				if (_callbackCancel != null) {
					_callbackCancel();
				}
				ClearCallback();
				return;
			}
			if (finishType == TALTARENFinishType.FinishLogin) {
				if (_callbackFinishLogin != null) {
					_callbackFinishLogin(errmsg, (LoginResultData)backRst);
				}
				ClearCallback();
				return;
			}
			if (finishType == TALTARENFinishType.FinishBind) {
				if (_callbackFinishBind != null) {
					_callbackFinishBind(errmsg);
				}
				ClearCallback();
				return;
			}
            if (finishType == TALTARENFinishType.FinishDeleteUser) {
				if (_callbackFinishDeleteUser != null) {
					_callbackFinishDeleteUser(errmsg);
				}
				ClearCallback();
				return;
            }
            if (finishType == TALTARENFinishType.FinishCheckRealname) {
				if (_callbackFinishCheckRealname != null) {
					_callbackFinishCheckRealname(errmsg);
				}
				ClearCallback();
				return;
			}
			if (finishType == TALTARENFinishType.FinishModifyPassword) {
				if (_callbackFinishModify != null) {
					_callbackFinishModify(errmsg);
				}
				ClearCallback();
				return;
			}
			if (finishType == TALTARENFinishType.FinishForgetPassword) {
				if (_callbackFinishForget != null) {
					_callbackFinishForget(errmsg);
				}
				ClearCallback();
				return;
			}
			if (finishType == TALTARENFinishType.FinishReport) {
				if (_callbackFinishReport != null) {
					_callbackFinishReport(errmsg);
				}
				ClearCallback();
				return;
			}
			if (finishType == TALTARENFinishType.FinishPay) {
				if (_callbackFinishPay != null) {
					// backRst holds the pay type as a numeric string, so it is parsed and cast
					// back to TALTARENPayType.
					_callbackFinishPay(errmsg, (TALTARENPayType)int.Parse("" + backRst));
				}
				ClearCallback();
				return;
			}
			// An unmatched type is only logged, and the stored callbacks stay in place.
			Debug.LogError("未知结束类型：" + finishType);
        });
	}

	#endregion //LOADING
}



/// <summary>
/// Account state from the login check. DoLoginComplete fills it from the server reply and keeps it
/// as TALTAREN.lastLoginRst, which the pay and delete flows read.
/// </summary>
public class LoginResultData {
	public string username;
	public bool isAutoLogin;
	public bool isGuest;
	public bool needBind;
    public string bindedPhone;
    public string bindedEmail;
    public bool isRealnamePattern;
	public bool needCheckRealname;
    public int realNameAge;
    public bool isDeleting;

	public LoginResultData (string username, bool isAutoLogin, bool isGuest, bool needBind, string bindedPhone, string bindedEmail, bool isRealnamePattern, bool needCheckRealname, int realNameAge, bool isDeleting) {
		this.username = username;
		this.isAutoLogin = isAutoLogin;
		this.isGuest = isGuest;
		this.needBind = needBind;
        this.bindedPhone = bindedPhone;
        this.bindedEmail = bindedEmail;
		this.isRealnamePattern = isRealnamePattern;
		this.needCheckRealname = needCheckRealname;
        this.realNameAge = realNameAge;
        this.isDeleting = isDeleting;
	}
}
