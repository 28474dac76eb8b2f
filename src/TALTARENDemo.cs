/*
 * Demo screen whose public click handlers each make one call into the account kit: login, account
 * switch, logout, a sample payment and push-tag setup. TALTAREN.Init runs in Start, before any of
 * these handlers can be clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TALTARENDemo : MonoBehaviour
{

    void Start()
    {
        TALTAREN.Init("123" ,"cn");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickLogin()
    {
        // Same call as OnClickSwichAccount except that the first argument is false. A nonzero
        // errcode ends the handler after logging errmsg, so uid is only used on success.
        TALTAREN.Logon(false,(errcode, errmsg,uid) => {
            if (errcode != 0)
            {
                Debug.LogError("LOGON ERROR:"+ errmsg);
                return ;
            }
            Debug.LogError("LOGIN UID:"+ uid);
            },()=> {});
    }

    public void OnClickLogout()
    {
        TALTAREN.Logout();
    }

    public void OnClickSwichAccount()
    {
        TALTAREN.Logon(true, (errcode, errmsg, uid) => {
            if (errcode != 0)
            {
                Debug.LogError("SWITCH ERROR:" + errmsg);
                return;
            }
            Debug.LogError("SWITCH TO UID:" + uid);
        }, () => { });
    }

    public void OnClickPay()
    {
        string serverId = "1001";
        string userid = "userid";
        string goodsId = "goodsId";
        float amount = 0.01f;
        string goodsName = "测试商品";
        string goodsExtraInfo = "your custom info";
        string callbackUrl = "http://www.baidu.com";
        // The last argument is null, so no result callback is passed for the payment.
        TALTAREN.Pay(serverId, userid, goodsId, amount, goodsName, goodsExtraInfo, callbackUrl, null);
    }

    public void OnClickInitPush()
    {
        TALTAREN.SetPushTags("testserver", "testplayer", null);
    }
}
