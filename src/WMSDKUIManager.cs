/*
 * Runs inside the SDK UI scene: it switches which content panel is visible, shows tip text on the
 * current panel, and sends server requests one at a time behind a loading indicator. After login
 * it asks the server for the account's real-name, age, bind and guest state and records it. It
 * then sets the payment limits for minors and decides whether to require a real-name check, start
 * guest or minor play-time checks, prompt binding, or refuse login. Static helpers check a price
 * against those limits; others store login details in PlayerPrefs and mask phone numbers. Awake
 * registers the instance as inst, and Init must run before Request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WMSDKUIManager : MonoBehaviour {
	/// <summary>
	/// Name of the scene that WMSDKUIHelper loads and unloads.
	/// </summary>
	public static string SCENE_NAME = "WMSDKUICanvas";

	public GameObject ContentPay;
	public GameObject ContentLogin;
	public GameObject ContentRegister;
	public GameObject ContentRegisterVerify;
	public GameObject ContentModify;
	public GameObject ContentForget;
	public GameObject ContentBind;
    public GameObject ContentDeleteUser;
	public GameObject ContentReportBug;
	public GameObject ContentAutoLogin;
    public GameObject ContentRealname;
    public GameObject BtnClose = null;
    public TALTARENTabOperation tabOperation;
    private string _taltarenServerUrl = "";
    private string _appId = "";
    private TALTARENLoginAlertLoading _alertLoading;
    public string appId {
        get { return _appId; }
    }
    public TALTARENLoginAlertLoading alertLoading {
        get { return _alertLoading; }
    }

	/// <summary>
	/// Payment limits for the current account, set by InitNonageMaxPayPrice. int.MaxValue means no
	/// limit, and an empty tip means no limit message is shown.
	/// </summary>
	public static int MaxPayOncePrice = int.MaxValue;
	public static int MaxPayMonthPrice = int.MaxValue;
	public static string MaxPayPriceTips = "";

	private static WMSDKUIManager _inst;
	public static WMSDKUIManager inst {
		get { return _inst; }
	}
	
	/// <summary>
	/// Registers the latest instance as inst and puts its canvas at the login sort order.
	/// </summary>
	private void Awake () {
		_inst = this;
		this.GetComponent<Canvas>().sortingOrder = WMSDKUIHelper.SORT_ORDER_LOGIN_VIEW;
	}

    /// <summary>
    /// Called by WMSDKUIHelper.OpenScene right after the scene loads. Request uses the stored
    /// server URL, and alertLoading is null until this runs.
    /// </summary>
    public void Init (string taltarenServerUrl, string appId) {
        _alertLoading = TALTARENLoginAlertLoading.Create(this.transform);
        _taltarenServerUrl = taltarenServerUrl;
        _appId = appId;
    }

	#region INFO
	#region SHOW CONTENT
	private void HideAll () {
		ContentPay.SetActive(false);
		ContentLogin.SetActive(false);
		ContentRegister.SetActive(false);
		ContentRegisterVerify.SetActive(false);
		ContentModify.SetActive(false);
		ContentForget.SetActive(false);
		ContentBind.SetActive(false);
        ContentDeleteUser.SetActive(false);

		ContentReportBug.SetActive(false);
        ContentRealname.SetActive(false);
		ContentAutoLogin.SetActive(false);

		BtnClose.SetActive(false);
	}

	private GameObject _curContent;
	public GameObject curContent {
		get {
			return _curContent;
		}
	}
	/// <summary>
	/// Shows only goContent, clears its tip text and resets tab navigation for its children; the
	/// close button stays hidden unless requested.
	/// </summary>
	public void Show (GameObject goContent, bool needCloseBtn = false) {
		HideAll();
		this._curContent = goContent;
		goContent.SetActive(true);
		this.AlertTips("", false);
        tabOperation.ResetItems(goContent.transform);
		if (needCloseBtn) {
			this.BtnClose.SetActive(true);
		}
	}
	#endregion //SHOW CONTENT

	#region UUID
	string uuid;
	/// <summary>
	/// A loading indicator from AlertManager stays up for as long as this manager is enabled and is
	/// removed by its id when the manager is disabled.
	/// </summary>
	void OnEnable () {
		uuid = AlertManager.ShowLoading();
	}

	void OnDisable () {
		AlertManager.HideLoading(uuid);
	}
	#endregion //UUID

	#region REQUEST
	/// <summary>
	/// Allows one request in flight; a second call before the reply gets "ERROR: BUSY" and nothing
	/// is sent.
	/// </summary>
	private bool _isRequesting = false;
	public void Request(string rpcCmd, Dictionary<string, object> dicReq, WMCallBackCommon callback) {
		if (_isRequesting) {
			Debug.LogError("请求中，请稍后...");
			callback("ERROR: BUSY", null);
			return;
		}
		_isRequesting = true;
		string uuid = _alertLoading.ShowLoading();
		TALTARENHelper.Request(_taltarenServerUrl, rpcCmd, dicReq, (string err, object rst) => {
			// The flag and loading indicator are reset before the caller's callback, so that the
			// callback can send the next request.
			_isRequesting = false;
			_alertLoading.HideLoading(uuid);
			callback(err, rst);
		});
	}
	#endregion //REQUEST
	
	#region CLOSE
	public void OnClickClose () {
		WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishCancel, "", "");
	}
	#endregion //CLOSE
	
	public void AlertTips (string msg, bool isError) {
		AlertTips(msg, isError, Color.red);
	}

	public void AlertTips (string msg, bool isError, Color color) {
		if (this._curContent == null) {
			return;
		}

		// Tip text lives on a child named Tips of the current panel; without one, the message is
		// only logged.
		var trans = this._curContent.transform.Find("Tips");
		if (trans == null) {
			Debug.LogError("此界面没有Tips对象，无法显示提示，提示：" + msg);
			return;
		}
		
		var txt = trans.GetComponent<Text>();
		txt.text = msg;
		txt.color = color;
	}
	#endregion //INFO

	#region NONAGE
	//年龄限制
	public static void InitNonageMaxPayPrice (bool needCheckRealname, int realNameAge) {
		// If a real-name check is still needed, nothing may be paid. Otherwise limits follow age:
		// under 8, nothing; 8 to 15, at most 50 per payment and 200 per month; 16 and 17, at most
		// 100 and 400; 18 and up, no limit. For example, age 15 gives 50 and 200.
		if (needCheckRealname) {
			MaxPayOncePrice = MaxPayMonthPrice = 0;
			MaxPayPriceTips = "根据实名制规定，实名认证后才能付费";
			return;
		}
		if (realNameAge < 8) {
			MaxPayOncePrice = MaxPayMonthPrice = 0;
			MaxPayPriceTips = "未满8岁的用户不能充值";
		} else if (realNameAge < 16) {
			MaxPayOncePrice = 50;
			MaxPayMonthPrice = 200;
			MaxPayPriceTips = "8岁以上未满16岁的用户，单次充值金额不得超过" + MaxPayOncePrice + "元人民币，每月充值金额累计不得超过" + MaxPayMonthPrice + "元人民币，请合理消费。";
		} else if (realNameAge < 18) {
			MaxPayOncePrice = 100;
			MaxPayMonthPrice = 400;
			MaxPayPriceTips = "16岁以上未满18岁的用户，单次充值金额不得超过" + MaxPayOncePrice + "元人民币，每月充值金额累计不得超过" + MaxPayMonthPrice + "元人民币，请合理消费。";
		} else {
			MaxPayOncePrice = int.MaxValue;
			MaxPayMonthPrice = int.MaxValue;
			MaxPayPriceTips = "";
		}
	}

	//current pay percent check
	public static void CheckPayMaxPrice (string taltarenServerUrl, string appId, float price, float totalMonthPay, WMCallBackBool callback) {
		// Reports true when the payment may go ahead. A missing login result or an account outside
		// the real-name pattern passes at once.
		if (TALTAREN.lastLoginRst == null) {
			callback(true);
			return;
		}
		//is realname pattern
		if (!TALTAREN.lastLoginRst.isRealnamePattern) {
			callback(true);
			return;
		}
		//is need checkRealname
		if (TALTAREN.lastLoginRst.needCheckRealname) {
			// Opens the real-name view for the user and reports false right away; the real-name
			// result only drives alerts here, and the payment is not retried.
			WMSDKUIHelper.BeginWithCheckRealname(taltarenServerUrl, appId, TALTAREN.lastLoginRst.username, "根据实名制规定，实名认证后才能进行支付", true, (string err) => {
				if (!string.IsNullOrEmpty(err))
				{
					Debug.LogError(err);
					AlertManager.Show(err);
				}
			});
			callback(false);
			return;
		}

		// A non-empty tip means a limit applies, so the tip is shown first and the check runs once
		// it is dismissed. With limits 50 and 200, a price of 60 fails the single limit, and a
		// price of 30 with 180 already paid this month fails the monthly limit because 210 exceeds
		// 200.
		if (!string.IsNullOrEmpty(MaxPayPriceTips)) {
			AlertManager.ShowModalWithOnlyOk(MaxPayPriceTips, ()=> {
				if (price > MaxPayOncePrice) {
					AlertManager.ShowModalWithOnlyOk("单次充值金额超过上限，禁止充值此商品!\n" + MaxPayPriceTips, () => {
						callback(false);
					});
					return;
				} 

				if (totalMonthPay + price > MaxPayMonthPrice) {
					AlertManager.ShowModalWithOnlyOk("本月充值达到上限，禁止充值此商品!\n" + MaxPayPriceTips, () => {
						callback(false);
					});
					return;
				}
				callback(true);
			});
			return;
		}
		// An empty tip means no limit, so the payment passes without any dialog.
		callback(true);
	}
	#endregion

	#region LOGIN SERCURITY

	/// <summary>
	/// Asks the server whether the account needs real-name checks and builds LoginResultData from
	/// the reply. Every branch ends the login flow through FinishWithSafeCallback except closing
	/// the real-name view, which returns to the login view.
	/// </summary>
	public void DoLoginComplete (string username, bool isAutoLogin, bool isWithoutBind = false) {
		var dic = new Dictionary<string, object>();
		dic["appId"] = _appId;
		dic["username"] = username;
		WMSDKUIManager.inst.Request("taltaren.logic_realname.checkNeed", dic, (string errmsg, object objRst) => {
			if (!string.IsNullOrEmpty(errmsg)) {
				WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, errmsg, null);
				return;
			}
			var dicData = objRst as Dictionary<string, object>;
            
            var isRealnamePattern = bool.Parse(dicData["isRealnamePattern"].ToString());
			var needRealname = bool.Parse(dicData["needRealname"].ToString());
            var realNameAge = int.Parse(dicData["realNameAge"].ToString());
			var needBind = bool.Parse(dicData["needBind"].ToString());
            var bindedPhone = dicData["bindedPhone"].ToString();
            var bindedEmail = dicData["bindedEmail"].ToString();
			var isGuest = bool.Parse(dicData["isGuest"].ToString());
            var isDeleting = bool.Parse(dicData["isDeleting"].ToString());
            
            Debug.Log("年龄：" + realNameAge);

            var loginRst = new LoginResultData(username, isAutoLogin, isGuest, needBind, bindedPhone, bindedEmail, isRealnamePattern, needRealname, realNameAge, isDeleting);
			TALTAREN.lastLoginRst = loginRst;
			
			// isWithoutBind finishes right after storing the result, skipping pay limits, timers
			// and prompts.
			if (isWithoutBind) {
				WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, "", loginRst);
				return;
			}
			
			InitNonageMaxPayPrice(needRealname, realNameAge);
			bool isOpenGuestTimer = false;
			// The guest timer starts only for a guest who still needs a real-name check and has
			// guest time left; otherwise it is stopped.
			if (isGuest && needRealname && TALTARENLoginOnlineChecker.inst.GuestRemainTime > 0) {
				isOpenGuestTimer = true;
				TALTARENLoginOnlineChecker.inst.StartCheckGuest(_taltarenServerUrl, _appId, username);
			} else {
				TALTARENLoginOnlineChecker.inst.StopCheckGuest();
			}
			if (needRealname) {
				TALTARENLoginOnlineChecker.inst.StopCheckNonage();
				// With guest time left, the guest-mode alert is shown and login finishes;
				// otherwise the real-name view is opened.
				if (isOpenGuestTimer) {
					//游客模式
					TALTARENLoginAlertGuestMode.Show(_taltarenServerUrl, _appId, username, isGuest, needBind);					
					WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, "", loginRst);
				} else {
					//实名认证
					TALTARENRealnameView.Show(username, null, true, (string err) => {
						// A real-name error is shown, but login still finishes with no error and
						// the original result.
						if (!string.IsNullOrEmpty(err)) {
							AlertManager.Show(err);
							WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, "", loginRst);
							return;
						}
					
						if (needBind) {
							TALTARENLoginAlertInfo.ShowAlertBind(_taltarenServerUrl, _appId, username, isGuest);
						}
						
						TALTARENRealnameView.ShowExistedTips();
						WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, "", loginRst);
						
					}, () => {
						//登录界面
						TALTARENLoginView.Show();
					});
				}
			} else {
				if (isRealnamePattern) {
					if (!isAutoLogin) {
						//提示实名制内容
						TALTARENRealnameView.ShowExistedTips();
					}

					// Minors are refused when outside the allowed hours or when their stored
					// seconds for this user reach NonageTimeoutS; otherwise the minor play-time
					// check starts.
					if (realNameAge < 18) {
						//未成年人认证
						if (!TALTARENLoginOnlineChecker.inst.IsNonageInTime) {
							//不在时限内
							string tips = "您处于禁用时间段登陆，系统将强制下线休息，请合理安排游戏时间，注意休息。";
							WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, tips, null);
							return;
						}

						if (TALTARENLoginOnlineChecker.GetNonageSeconds(username) >= TALTARENLoginOnlineChecker.NonageTimeoutS) {
							//超时
							string tips = "您今日的累计游戏体验时长已达到限定时间，您将被强制下线休息，请合理安排游戏时间，做适当身体活动。";
							WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, tips, null);
							return;
						}
						
						TALTARENLoginOnlineChecker.inst.StartCheckNonage(username);
					} else {
						TALTARENLoginOnlineChecker.inst.StopCheckNonage();
					}
				} else {					
					TALTARENLoginOnlineChecker.inst.StopCheckNonage();
				}
				if (needBind) {
					TALTARENLoginAlertInfo.ShowAlertBind(_taltarenServerUrl, _appId, username, isGuest);
				}
				
				WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin, "", loginRst);
			}
		});
	}
	#endregion

	#region VERIY
	/// <summary>
	/// Sends the verify-code request with the app id and passes the reply to the caller unchanged.
	/// </summary>
	public void RequestGetVerifyCode(string destAddress, string username, string verifyType, WMCallBackCommon callback) {
		var dic = new Dictionary<string, object>();
		dic["appId"] = WMSDKUIManager.inst.appId;
		dic["destAddress"] = destAddress;
		dic["username"] = username;
		dic["verifyType"] = verifyType;	
		WMSDKUIManager.inst.Request("taltaren.logic_verify_code.ajaxGetVerifyCode", dic, (string err, object objRst) => {
			callback(err, objRst);
		});
	}

    public void RequestLastUsersByDevice (WMCallBackCommon callback) {
        var dic = new Dictionary<string, object>();
        dic["appId"] = WMSDKUIManager.inst.appId;
		dic["deviceId"] = WMSDKUIManager.inst.deviceId;
        WMSDKUIManager.inst.Request("taltaren.logic_login.getLastLoginUser", dic, (errmsg, objRst) => {
            callback(errmsg, objRst);
        });
    }
    #endregion

    #region COOKIE
    /// <summary>
    /// Guest and normal logins use separate keys (guest_username versus username), so both can be
    /// kept at once. The password is stored encrypted with WMUtilEncrypt.
    /// </summary>
    public void SaveLoginCookie (bool isGuest, string username, string password) {
        string prefix = isGuest ? "guest_" : "";
        PlayerPrefs.SetString(prefix + "username", username);
        PlayerPrefs.SetString(prefix + "password", WMUtilEncrypt.WMEncrypt(password));
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Missing keys read as empty strings before decryption.
    /// </summary>
    public Dictionary<string, string> GetLoginCookie (bool isGuest) {
        string prefix = isGuest ? "guest_" : "";
		var username = PlayerPrefs.GetString(prefix + "username", "");
		var password = WMUtilEncrypt.WMDecrypt(PlayerPrefs.GetString(prefix + "password", ""), false);
		return new Dictionary<string,string>{
			{"username", username},  
			{"password", password}
		};
    }
    #endregion

    #region deviceID
    public string deviceId {
        get { return WMUtilDeviceId.Get(); }
    }
    #endregion

    #region PHONE
    /// <summary>
    /// Replaces the last four characters with ****, so 13812345678 becomes 1381234****. Strings
    /// shorter than four characters become just ****.
    /// </summary>
    public static string GetHidedPhone (string phone) {
        var hiddenCount = 4;
		if (phone.Length < hiddenCount) {
			return "****";
		} else {
			return phone.Substring(0, phone.Length - hiddenCount) + "****";
		}
    }
    #endregion //PHONE
}
