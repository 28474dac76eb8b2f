/*
 * Collects a bug report. Init stores the username and finish callback and fills the type selector
 * with five localized question types. Submit validates the text, sends it with the selected type's
 * display text, and reports the outcome. The finish callback ends the flow both after a successful
 * submit and on the close button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TALTARENReportBugView : MonoBehaviour
{
    public Dropdown selectorType;
    public InputField inputContent;

    private string _username;
    private WMCallBackVoid _onFinish;
    private string _lastContent;

    public static void Show(string username, WMCallBackVoid onFinish)
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentReportBug);
        WMSDKUIManager.inst.ContentReportBug.GetComponent<TALTARENReportBugView>().Init(username, onFinish);
    }

    private void Init(string username, WMCallBackVoid onFinish)
    {
        _username = username;
        _onFinish = onFinish;

        //初始化选择框
        selectorType.ClearOptions();
        selectorType.AddOptions(new List<string>() { TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_Q1"),
        TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_Q2"),
        TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_Q3"),
        TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_Q4"),
        TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_Q5")});
    }

    public void OnClickSubmit()
    {
        //提交检测
        var content = inputContent.text.Trim();
        if (content == "")
        {
            TALTARENLoginAlertInfo.Show(TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_SUBMIT_EMPTY"), null);
            return;
        }
        
        // Trimmed text must have at least 5 characters. The # in the localized message is replaced
        // by that number, so "abcd" is refused with 5 shown in the text.
        var minLength = 5;
        if (content.Length < minLength)
        {
            TALTARENLoginAlertInfo.Show(TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_SUBMIT_TOOSHORT").Replace("#", "" + minLength), null);
            return;
        }

        // Resending the same text as the last attempt is refused. _lastContent is set before the
        // request and cleared on a server error, so a failed report can be retried unchanged.
        if (_lastContent == content)
        {
            TALTARENLoginAlertInfo.Show(TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_SUBMIT_REPEAT"), null);
            return;
        }
        _lastContent = content;

        // The question type sent is the option's display text, so it depends on the current
        // language.
        var qtype = selectorType.options[selectorType.value].text;

        var param = new Dictionary<string, object>();
        param["appId"] = TALTAREN.appId;
        param["username"] = _username;
        param["questionType"] = qtype;
        param["questionContent"] = content;
        WMSDKUIManager.inst.Request("taltaren.logic_reportBug.onSubmit", param, new WMCallBackCommon((errmsg, objRst) =>
        {
            if (!string.IsNullOrEmpty(errmsg))
            {
                _lastContent = null;
                WMSDKUIManager.inst.AlertTips(errmsg, true);
            }
            else
            {
                TALTARENLoginAlertInfo.Show(TALTARENTextLanguage.GetLang("BUG_REPORT_VIEW_BUTTON_SUBMIT_SUCCESS"), null);
                if (_onFinish != null) _onFinish();
            }
        }));
    }


    public void OnClickClose()
    {
        if (_onFinish != null) _onFinish();
    }
}
