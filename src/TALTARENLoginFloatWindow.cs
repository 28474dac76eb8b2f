/*
 * Builds the user-center window from TALTAREN.lastLoginRst. It holds the account lines, a guest
 * time warning, the delete or restore button label and an optional list of other games. Each
 * button hands off to a WMSDKUIHelper flow or a dialog and reports errors or results in the tips
 * text. Enabling the window shows a loading indicator and makes the floating icon opaque.
 * Disabling it, which includes destroying it, hides that indicator and sets the icon back to 0.35
 * alpha at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TALTARENLoginFloatWindow : MonoBehaviour
{
    public Text textUserInfo, textTips, textBtnDelete;
    public GameObject rootOtherGames;
    public GameObject gridOtherGames;
    public GridLayoutGroup btnsLayout;

    string uuid;

    // export api
    public static void Show()
    {
        var go = Instantiate(Resources.Load("TALTARENLoginPrefabs/TALTARENLoginFloatWindow") as GameObject);
        var canvas = go.GetComponent<Canvas>();
        canvas.sortingOrder = WMSDKUIHelper.SORT_ORDER_USER_CENTER;
        go.GetComponent<TALTARENLoginFloatWindow>().Init();
    }

    void OnEnable()
    {
        // The uuid stored here is the one OnDisable hides, so these two handlers must stay paired.
        uuid = AlertManager.ShowLoading();
        TALTARENLoginFloatIcon.SetAlpha(false, true);
    }

    void OnDisable()
    {
        AlertManager.HideLoading(uuid);
        TALTARENLoginFloatIcon.SetAlpha(true, true);
    }

    public void Init()
    {
        var guestTimeout = "";

        var remainTime = TALTARENLoginOnlineChecker.inst.GuestRemainTime;
        // The warning appears only for a guest who still needs real-name verification and has time
        // left; otherwise the tips text is set empty. Example: 90 seconds left rounds up to 2
        // minutes.
        if (TALTAREN.lastLoginRst.isGuest && TALTAREN.lastLoginRst.needCheckRealname && remainTime > 0)
        {
            int minutes = Mathf.CeilToInt(remainTime / 60.0f);
            guestTimeout = TALTARENTextLanguage.GetLang("REALNAME_GUEST_REMAINTIME_TIPS").Replace("#", minutes + "");
        }
        AlertTips(guestTimeout);
        
        
        RefreshUserInfo();

        // The button layout's row spacing is 20 when the games list is shown and 50 when it is
        // hidden.
        if (TALTAREN.needOtherGames)
        {
            rootOtherGames.SetActive(true);
            btnsLayout.spacing = new Vector2(btnsLayout.spacing.x, 20);
            // The config is read as a JSON array of entries, and each entry is an array whose
            // fields are taken by position: show flag, title, icon, url.
            var str = Resources.Load<TextAsset>("OtherGames/config_games").text;
            var list = WMJson.Deserialize(str) as List<object>;
            for (int i = 0; i < list.Count; i++)
            {
                var game = list[i] as List<object>;
                int field = 0;
                // Only a show flag whose text is exactly "1" lists the game, and an entry with
                // fewer than four fields throws on indexing.
                var isShow = game[field++].ToString() == "1";
                var title = game[field++].ToString();
                var icon = game[field++].ToString();
                var url = game[field++].ToString();

                if (isShow)
                {
                    TALTARENOtherGameItem.Show(gridOtherGames.transform, title, icon, url);
                }
            }
        }
        else
        {
            rootOtherGames.SetActive(false);
            btnsLayout.spacing = new Vector2(btnsLayout.spacing.x, 50);
        }
    }

    void RefreshUserInfo()
    {
        // Lines are joined with "\n": the username first, then the masked phone and the plain
        // email, each only when non-empty.
        var strUser = TALTARENTextLanguage.GetLang("FLOAT_WINDOW_TIPS_USER") + TALTAREN.lastLoginRst.username;
        var phone = TALTAREN.lastLoginRst.bindedPhone;
        var email = TALTAREN.lastLoginRst.bindedEmail;
        if (!string.IsNullOrEmpty(phone))
        {
            strUser = strUser + "\n" + TALTARENTextLanguage.GetLang("FLOAT_WINDOW_TIPS_BINDPHONE") + WMSDKUIManager.GetHidedPhone(phone);
        }
        if (!string.IsNullOrEmpty(email))
        {
            strUser = strUser + "\n" + TALTARENTextLanguage.GetLang("FLOAT_WINDOW_TIPS_BINDEMAIL") + email;
        }
        textUserInfo.text = strUser;

        // One button both restores a deleting account and starts a deletion, so its label follows
        // isDeleting.
        textBtnDelete.text = TALTAREN.lastLoginRst.isDeleting ? TALTARENTextLanguage.GetLang("FLOAT_WINDOW_BUTTON_RESTOREDELETE") : TALTARENTextLanguage.GetLang("FLOAT_WINDOW_BUTTON_DELETEUSER");
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }

    public void OnClickClose()
    {
        DestroySelf();
    }

    public void OnClickLogout()
    {
        // Destroying first triggers OnDisable, which hides the loading indicator and fades the
        // icon before logout starts.
        DestroySelf();
        TALTAREN.Logout();
    }

    public void OnClickDeleteUser()
    {
        string username = TALTAREN.lastLoginRst.username;
        bool curIsDeleting = TALTAREN.lastLoginRst.isDeleting;
        string phone = TALTAREN.lastLoginRst.bindedPhone;
        string email = TALTAREN.lastLoginRst.bindedEmail;
        // The phone takes priority over the email as the contact sent to the delete flow, and the
        // value is empty when neither is set.
        string bindString = !string.IsNullOrEmpty(phone) ? phone : !string.IsNullOrEmpty(email) ? email : "";

        // A pending deletion is undone instead: the window closes before the restore alert opens.
        if (curIsDeleting)
        {
            // [MA-13353] 账号注销目前还没删除，点击收号
            DestroySelf();
            TALTAREN.AlertRestoreDeletingUser(TALTAREN.lastLoginRst.username);
        }
        else
        {
            // Without a bound phone or email the delete flow is not started, and only a tip is
            // shown.
            if (string.IsNullOrEmpty(bindString))
            {
                AlertTips(TALTARENTextLanguage.GetLang("DELETE_USER_FAIL_NOTBIND"));
                return;
            }
            WMSDKUIHelper.BeginWithDeleteUser(TALTAREN.taltarenUrl,
                TALTAREN.appId,
                username,
                bindString,
                (string err) => 
                {
                    if (!string.IsNullOrEmpty(err))
                    {
                        AlertManager.Show(err);
                        return;
                    }
                    AlertTips(TALTARENTextLanguage.GetLang("DELETE_USER_SUCCESS"));
                    // Rereads lastLoginRst so the labels and button text match its current values.
                    RefreshUserInfo();
                },
                () => 
                {
                    
                });
        }
    }

    public void OnClickBind()
    {
        // When needBind is false the bind flow is not started, and only a tip is shown.
        if (!TALTAREN.lastLoginRst.needBind)
        {
            AlertTips(TALTARENTextLanguage.GetLang("BIND_FAIL_NOREPEAT"));
            return;
        }

        WMSDKUIHelper.BeginWithBind(TALTAREN.taltarenUrl,
            TALTAREN.appId,
            TALTAREN.lastLoginRst.username,
            TALTAREN.lastLoginRst.isGuest,
            (string err) => {
                if (!string.IsNullOrEmpty(err))
                {
                    AlertTips(err);
                    return;
                }
                AlertTips(TALTARENTextLanguage.GetLang("BIND_OK_TIPS"));
                RefreshUserInfo();
            },
            () => {

            });
    }

    public void OnClickServiceInfo()
    {
        // The result is ignored; ServiceInfo opens on the first page and never stores the
        // agreement flag.
        TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.ServiceInfo, false, (bool isOk) =>
        {
            // ok
        });
    }

    public void OnClickPrivicy()
    {
        TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.Privacy, false, (bool isOk) =>
        {
            // ok
        });
    }

    public void OnClickBugReport()
    {
        WMSDKUIHelper.BeginWithReportBug(TALTAREN.taltarenUrl,
            TALTAREN.appId,
            TALTAREN.lastLoginRst.username,
            (string err) => {
                if (!string.IsNullOrEmpty(err))
                {
                    AlertTips(err);
                }
            });
    }

    public void OnClickModifyPassword()
    {
        WMSDKUIHelper.BeginWithModifyPassword(TALTAREN.taltarenUrl,
        TALTAREN.appId,
        (string err) => {
            if (!string.IsNullOrEmpty(err))
            {
                AlertTips(err);
            }
        });
    }

    public void OnClickForgetPassword()
    {
        WMSDKUIHelper.BeginWithForgetPassword(TALTAREN.taltarenUrl,
            TALTAREN.appId,
            (string err) => {
                if (!string.IsNullOrEmpty(err))
                {
                    AlertTips(err);
                }
            });
    }

    void AlertTips(string tips)
    {
        // Each call replaces the previous tip, and an empty string clears it.
        textTips.text = tips;
    }

    void Update()
    {
        
    }
}
