/*
 * Sliding notice banner kept as a single persistent instance. Show loads the prefab only when no
 * banner exists, sets its sorting order and slides the content in. Every Show, whether it built a
 * new banner or reused the current one, replaces the text and click action and restarts a
 * three-second timer. When the timer ends the banner slides away and is destroyed. ShowAlertBind
 * and ShowAlertRealname are presets whose click opens the bind or real-name flow.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TALTARENLoginAlertInfo : MonoBehaviour {
    public GameObject goContent;
    public Text textInfo;
    static TALTARENLoginAlertInfo _inst;
    Coroutine _destroyCor;
    WMCallBackVoid _onClick;
	// Use this for initialization
	void Start () {
		
	}

    public static void ShowAlertBind(string taltarenServerUrl, string appId,string username,bool isGuest)
    {
        Show(TALTARENTextLanguage.GetLang("TO_BIND_TIPS"), new WMCallBackVoid(() =>
        {
            // An empty or null err means the bind succeeded, so a success alert is shown instead
            // of the error.
            WMSDKUIHelper.BeginWithBind(taltarenServerUrl, appId,username, isGuest, new WMCallBackString((err) => {
                if (!string.IsNullOrEmpty(err))
                {
                    AlertManager.Show(err, "");
                    return;
                }
                AlertManager.Show(TALTARENTextLanguage.GetLang("BIND_OK_TIPS"), "");
            }), () => { });
        }));
    }

    public static void ShowAlertRealname(string taltarenServerUrl, string appId, string username, string info)
    {
        Show(info, new WMCallBackVoid(() =>
        {
            // Only failures are reported; a successful check leads to no further action here.
            WMSDKUIHelper.BeginWithCheckRealname(taltarenServerUrl, appId, username, null, true, new WMCallBackString((err) => {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.LogError(err);
                    AlertManager.Show(err, "");
                    return;
                }
            }));
        }));
    }

	public static void Show(string info,WMCallBackVoid onClick = null)
    {
        if(_inst == null)
        {
            var go = GameObject.Instantiate(Resources.Load("TALTARENLoginPrefabs/TALTARENLoginAlertInfo") as GameObject);
            go.GetComponent<Canvas>().sortingOrder = WMSDKUIHelper.SORT_ORDER_ALERTINFO;
            GameObject.DontDestroyOnLoad(go);
            _inst = go.GetComponent<TALTARENLoginAlertInfo>();
            Vector3 posCenter = _inst.goContent.transform.localPosition;
            // Moves the content 100 units up so the 0.3 s tween back to posCenter slides it down
            // into place; for a centre of (0,0,0) it starts at (0,100,0).
            _inst.goContent.transform.localPosition += new Vector3(0, 100, 0);
            _inst.goContent.transform.DOLocalMove(posCenter, 0.3f);
        }
        _inst.Init(info,onClick);
    }

    public void Init(string info,WMCallBackVoid onClick)
    {
        _onClick = onClick;
        this.textInfo.text = info;
        // Stopping the old timer means that repeated Show calls keep the banner up for three
        // seconds after the latest call, not the first.
        if (_destroyCor != null)
        {
            StopCoroutine(_destroyCor);
        }
        _destroyCor = StartCoroutine(delayDestroy());
    }

    IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(3);
        Vector3 posCenter = _inst.goContent.transform.localPosition;
        Vector3 posDest = posCenter - new Vector3(0, 100, 0);
        _inst.goContent.transform.DOLocalMove(posDest, 0.3f).OnComplete(() => {
            GameObject.Destroy(this.gameObject);
        });
        // Cleared right away rather than in OnComplete, so a Show during the 0.3 s exit slide
        // builds a new banner instead of reusing this one.
        _inst = null;
        _destroyCor = null;
    }

    /// <summary>
    /// Runs the action from the most recent Init; a null action, as TALTARENForgetView passes, makes
    /// clicks do nothing.
    /// </summary>
    public void OnClickThis()
    {
        if (_onClick != null)
        {
            _onClick();
        }
    }
	// Update is called once per frame
	void Update () {
		
	}
}
