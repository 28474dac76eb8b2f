/*
 * Auto-login screen. Show opens it and runs Init, which shows the spinner while asking for the
 * device's last users. It then either logs straight in with the returned username or falls back to
 * the login view. The shared background stays hidden while this screen is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class TALTARENAutoLogin : MonoBehaviour {
    public GameObject commonBg;
    private void OnEnable()
    {
        commonBg.SetActive(false);
    }

    private void OnDisable()
    {
        commonBg.SetActive(true);
    }

    public static void Show()
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentAutoLogin,false);
        WMSDKUIManager.inst.ContentAutoLogin.GetComponent<TALTARENAutoLogin>().Init();
    }

    void Init()
    {
        string uuid = WMSDKUIManager.inst.alertLoading.ShowLoading();
        
        WMSDKUIManager.inst.RequestLastUsersByDevice(new WMCallBackCommon((errmsg,objRst)=> {
            // The spinner token is released before the branch, so every path hides it. A request
            // error ends the login flow with that message, and an empty usernameAutoLogin leads to
            // the manual login view.
            WMSDKUIManager.inst.alertLoading.HideLoading(uuid);
            if (!string.IsNullOrEmpty(errmsg))
            {
                WMSDKUIHelper.FinishWithSafeCallback(TALTARENFinishType.FinishLogin,errmsg, null);
                return;
            }
            string username = (objRst as Dictionary<string, object>)["usernameAutoLogin"].ToString();
            if (!string.IsNullOrEmpty(username))
            {
                WMSDKUIManager.inst.DoLoginComplete(username, true, false);
            }
            else
            {
                TALTARENLoginView.Show();
            }
        }));
    }
}
