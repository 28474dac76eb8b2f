/*
 * Shows a single guest-mode popup whose text gives the guest minutes left, read from
 * TALTARENLoginOnlineChecker, and holds an AlertManager loading indicator while open. Show closes
 * any open popup before creating a new one. Dismissing it opens the bind alert when needBind was
 * true. Choosing verification closes the popup first and opens the bind alert only after
 * verification returns no error.
 */
using UnityEngine;
using UnityEngine.UI;

public class TALTARENLoginAlertGuestMode : MonoBehaviour
{
    /// <summary>
    /// Set by Show and cleared by Close; the online checker's loops wait while this is non-null.
    /// </summary>
    static TALTARENLoginAlertGuestMode _inst;
    public static TALTARENLoginAlertGuestMode inst
    {
        get
        {
            return _inst;
        }
    }

    public Text textTips;

    string _taltarenServerUrl;
    string _appId;
    string _username;
    bool _isGuest;
    bool _needBind;

    string uuid;
    // export api
    public static void Show(string taltarenServerUrl, string appId, string username, bool isGuest, bool needBind)
    {
        if (_inst != null)
        {
            _inst.Close();
        }

        var go = Instantiate(Resources.Load("TALTARENLoginPrefabs/TALTARENLoginAlertGuestMode") as GameObject);
        DontDestroyOnLoad(go);
        _inst = go.GetComponent<TALTARENLoginAlertGuestMode>();
        _inst.Init(taltarenServerUrl, appId, username, isGuest, needBind);
    }

    void Init(string taltarenServerUrl, string appId, string username, bool isGuest, bool needBind)
    {
        _taltarenServerUrl = taltarenServerUrl;
        _appId = appId;
        _username = username;
        _isGuest = isGuest;
        _needBind = needBind;

        // Rounds up so a part minute still counts: 3000 seconds left gives 50, and 10 seconds left
        // gives 1. The number replaces "#" in the localized text.
        int minutes = Mathf.CeilToInt(TALTARENLoginOnlineChecker.inst.GuestRemainTime / 60.0f);
        textTips.text = TALTARENTextLanguage.GetLang("REALNAME_GUEST_REMAINTIME_TIPS").Replace("#", minutes + "");

        // The handle is kept so Close hides this same indicator.
        uuid = AlertManager.ShowLoading();
    }

    void Close()
    {
        AlertManager.HideLoading(uuid);
        Destroy(gameObject);
        // Clearing the reference lets the next Show and the checker's waits see that no popup is
        // open.
        _inst = null;
    }

    public void OnClickClose()
    {
        CheckAlertBind();
        Close();
    }

    public void OnClickCheckRealname()
    {
        Close();
        WMSDKUIHelper.BeginWithCheckRealname(_taltarenServerUrl,
            _appId,
            _username,
            null,
            true,
            (string err) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.LogError(err);
                    AlertManager.Show(err);
                    return;
                }
                CheckAlertBind();
            });
    }

    void CheckAlertBind()
    {
        if (_needBind)
        {
            TALTARENLoginAlertInfo.ShowAlertBind(_taltarenServerUrl, _appId, _username, _isGuest);
        }
    }

    void Update()
    {
        
    }
}
