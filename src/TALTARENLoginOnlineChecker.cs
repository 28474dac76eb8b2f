/*
 * Tracks play time for two limits on a persistent singleton created on first access. For guests, a
 * coroutine adds 5 seconds to a saved counter after each wait. It warns once when 60 seconds or
 * less of the 3600 remain, and at the limit it stops and opens real-name verification. For a minor
 * account, a second coroutine counts seconds per user, and the count resets when the day index
 * changes. It forces a quit outside hours 8 to 21 or after 5400 seconds. Both loops save their
 * counters on every tick, so totals carry over restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TALTARENLoginOnlineChecker : MonoBehaviour
{
    static TALTARENLoginOnlineChecker _inst;
    public static TALTARENLoginOnlineChecker inst
    {
        get
        {
            if (_inst == null)
            {
                var go = new GameObject("__TALTARENLoginOnlineChecker");
                DontDestroyOnLoad(go);
                _inst = go.AddComponent<TALTARENLoginOnlineChecker>();

                // The guest counter is static and stored under one key for every guest account,
                // and it is loaded once when the singleton is made.
                _guestSeconds = PlayerPrefs.GetInt("_GUEST_SECONDS", 0);
            }
            return _inst;
        }
    }

    string _taltarenServerUrl;
    string _appId;
    string _username;

    bool _isCheckGuest;
    Coroutine _guestCheckCor;
    const int CHECK_INTERVAL = 5;
    const int GUEST_TIMEOUT_SECONDS = 3600;
    static int _guestSeconds;

    public int GuestRemainTime
    {
        get
        {
            // Clamped at zero: 3590 counted seconds give 10, and 3700 give 0.
            return Mathf.Max(0, GUEST_TIMEOUT_SECONDS - _guestSeconds);
        }
    }

    public void StartCheckGuest(string taltarenServerUrl, string appId, string username)
    {
        // A second start while running is ignored, even with a different username.
        if (_isCheckGuest)
        {
            return;
        }
        _isCheckGuest = true;
        _taltarenServerUrl = taltarenServerUrl;
        _appId = appId;
        _username = username;
        _guestCheckCor = StartCoroutine(checkGuestTime());
    }

    public void StopCheckGuest()
    {
        _isCheckGuest = false;
        if (_guestCheckCor != null)
        {
            StopCoroutine(_guestCheckCor);
            _guestCheckCor = null;
        }
    }

    IEnumerator checkGuestTime()
    {
        bool hasPreTip = false;
        while (true)
        {
            if (_guestSeconds >= GUEST_TIMEOUT_SECONDS)
            {
                // While another SDK flow is busy or the guest popup is open, the loop retries
                // after the interval without counting it.
                if (WMSDKUIHelper.IsBusy || TALTARENLoginAlertGuestMode.inst != null)
                {
                    yield return new WaitForSeconds(CHECK_INTERVAL);
                    continue;
                }

                StopCheckGuest();
                //切换为强制实名认证
                WMSDKUIHelper.BeginWithCheckRealname(_taltarenServerUrl,
                    _appId,
                    _username, 
                    null,
                    false,
                    (string err) =>
                    {
                        if (!string.IsNullOrEmpty(err))
                        {
                            Debug.LogError(err);
                            AlertManager.Show(err);
                            return;
                        }
                    });
                break;
            }

            // 倒计时最后一分钟
            if (!hasPreTip && GUEST_TIMEOUT_SECONDS - _guestSeconds <= 60)
            {
                if (WMSDKUIHelper.IsBusy || TALTARENLoginAlertGuestMode.inst != null)
                {
                    yield return new WaitForSeconds(CHECK_INTERVAL);
                    continue;
                }

                hasPreTip = true;
                TALTARENLoginAlertInfo.ShowAlertRealname(_taltarenServerUrl, _appId, _username, "您还有1分钟游客体验时间，点击立即认证 >>");
            }
            yield return new WaitForSeconds(CHECK_INTERVAL);
            // Time is counted only after a completed wait, in 5-second steps, and saved at once.
            _guestSeconds += CHECK_INTERVAL;
            PlayerPrefs.SetInt("_GUEST_SECONDS", _guestSeconds);
            PlayerPrefs.Save();
        }
    }

    public const int NonageTimeoutS = 5400; // 90x60s
    string _nonageUsername = null;
    bool _isCheckNonage;
    int _nonageLastRecordDayIndex;
    static int _nonageSeconds;
    public static int GetNonageSeconds(string username)
    {
        return PlayerPrefs.GetInt("_NONAGE_SECONDS_" + username, 0);
    }
    Coroutine _nonageCheckCor;
    public void StartCheckNonage(string username)
    {
        // Starting again for the same user does nothing, and a different user stops the old loop
        // first.
        if (_isCheckNonage)
        {
            if (_nonageUsername == username)
            {
                return;
            }
            StopCheckNonage();
        }
        _isCheckNonage = true;
        _nonageUsername = username;
        _nonageSeconds = GetNonageSeconds(username);


        var curDayIndex = WMUtilTime.GetDayIndex();
        _nonageLastRecordDayIndex = PlayerPrefs.GetInt("_NONAGE_LAST_RECORD_DAY_INDEX_" + _nonageUsername, 0);
        // A stored day index of 0 means none was recorded yet, so today is stored and the loaded
        // seconds are kept; a different stored day resets the count to 0.
        if (_nonageLastRecordDayIndex == 0)
        {
            _nonageLastRecordDayIndex = curDayIndex;
            PlayerPrefs.SetInt("_NONAGE_LAST_RECORD_DAY_INDEX_" + _nonageUsername, curDayIndex);
        }
        else if (_nonageLastRecordDayIndex != curDayIndex)
        {
            _nonageLastRecordDayIndex = curDayIndex;
            PlayerPrefs.SetInt("_NONAGE_LAST_RECORD_DAY_INDEX_" + _nonageUsername, curDayIndex);

            _nonageSeconds = 0;
        }
        _nonageCheckCor = StartCoroutine(checkNonageTime());
    }

    public void StopCheckNonage()
    {
        _isCheckNonage = false;
        if (_nonageCheckCor != null)
        {
            StopCoroutine(_nonageCheckCor);
            _nonageCheckCor = null;
        }
    }

    public bool IsNonageInTime
    {
        get
        {
            var timeMan = WMUtilTime.TimeMan();
            // The hour is the text before the first colon of the second space-separated token: "x
            // 21:30" gives 21 and passes, and 22 fails.
            var hour = int.Parse(timeMan.Split(' ')[1].Split(':')[0]);
            return hour >= 8 && hour < 22;
        }
    }

    void AlertQuit(string tips)
    {
        AlertManager.ShowModalWithOnlyOk(tips, () =>
        {
            Application.Quit();
            // Application.Quit can return without ending the app, as in the editor, so the modal
            // is shown again after each OK.
            AlertQuit(tips);
        });
    }

    public int LeftNonagePlayTime()
    {
        // Example: 5000 counted seconds leave 400, and any count over the limit gives 0.
        int leftSeconds = NonageTimeoutS - _nonageSeconds;
        if (leftSeconds < 0) leftSeconds = 0;
        return leftSeconds;
    }

    IEnumerator checkNonageTime()
    {
        bool hasPreTip = false;
        while (true)
        {
            // The hours check runs before the time limit, so a minor outside hours is sent off
            // even with time left.
            if (!inst.IsNonageInTime)
            {
                StopCheckNonage();
                AlertQuit("您处于禁用时间段登陆，系统将强制下线休息，请合理安排游戏时间，注意休息。");
                break;
            }

            if (_nonageSeconds >= NonageTimeoutS)
            {
                StopCheckNonage();
                AlertQuit("您今日的累计游戏体验时长已达到限定时间，您将被强制下线休息，请合理安排游戏时间，做适当身体活动。");
                break;
            }

            if (!hasPreTip && NonageTimeoutS - _nonageSeconds <= 60)
            {
                hasPreTip = true;
                AlertManager.Show("您即将超过今日未成年人在线时间限制，剩余1分钟");
            }
            yield return new WaitForSeconds(CHECK_INTERVAL);

            var curDayIndex = WMUtilTime.GetDayIndex();
            // On a new day the count restarts at 0, and that interval is not counted.
            if (curDayIndex != _nonageLastRecordDayIndex)
            {
                _nonageSeconds = 0;
                _nonageLastRecordDayIndex = curDayIndex;
                PlayerPrefs.SetInt("_NONAGE_LAST_RECORD_DAY_INDEX_" + _nonageUsername, curDayIndex);
            }
            else
            {
                _nonageSeconds += CHECK_INTERVAL;
            }
            PlayerPrefs.SetInt("_NONAGE_SECONDS_" + _nonageUsername, _nonageSeconds);
            PlayerPrefs.Save();
        }
    }
}
