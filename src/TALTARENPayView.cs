/*
 * Shows the payment panel with a goods title and price, and reports the chosen payment type
 * through the callback given to Show.
 */
using UnityEngine.UI;

public class TALTARENPayView : UnityEngine.MonoBehaviour
{
    public Text textGoodsTitle;
    public Text textGoodsPrice;
    private TALTARENCallbackSelectPayType _cbSelectPayType;

    public static void Show(string goodsTitle, float goodsPrice, TALTARENCallbackSelectPayType callbackSelectPayType)
    {
        WMSDKUIManager.inst.Show(WMSDKUIManager.inst.ContentPay, true);
        WMSDKUIManager.inst.ContentPay.GetComponent<TALTARENPayView>().Init(goodsTitle, goodsPrice, callbackSelectPayType);
    }

    private void Init(string goodsTitle, float goodsPrice, TALTARENCallbackSelectPayType callbackSelectPayType)
    {
        this.textGoodsTitle.text = goodsTitle;
        // The float price uses its default string form, so 6.5 reads "6.5" and 6 reads "6".
        this.textGoodsPrice.text = goodsPrice + "";
        this._cbSelectPayType = callbackSelectPayType;
    }

    public void OnClickWechatPay()
    {
        // The callback's first argument is null on both buttons; only the pay type differs.
        _cbSelectPayType(null, TALTARENPayType.Wechat);
    }
    public void OnClickAlipay()
    {
        _cbSelectPayType(null, TALTARENPayType.Alipay);
    }

}
