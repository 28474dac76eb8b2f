/*
 * Builds pay command names and sends RPC calls to the server as JSON posts, handing each reply to
 * a callback as an error string or a data object. GetPayCmd picks a QR-code or H5 command for a
 * pay type, and Request is what the UI manager's request wrapper goes through.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TALTARENHelper {
    #region PAY
	/// <summary>
	/// Returns an empty string for any pay type other than Alipay or Wechat.
	/// </summary>
	public static string GetPayCmd (TALTARENPayType payType) {
		string cmd = "";
		if (payType == TALTARENPayType.Alipay) {
			if (IsPC) {
				cmd = "taltaren.logic_pay_alipay_qrcode.do";
			} else {
				cmd = "taltaren.logic_pay_alipay_h5.do";
			}
		} else if (payType == TALTARENPayType.Wechat) {
			if (IsPC) {
				cmd = "taltaren.logic_pay_wechat_qrcode.do";
			} else {
				cmd = "taltaren.logic_pay_wechat_h5.do";
			}
		}	
		return cmd;
	}
	#endregion //PAY

    #region REQUEST 
    /// <summary>
    /// Fixed to false, so GetPayCmd yields only the h5 commands.
    /// </summary>
    private static bool IsPC {
        get {
            return false;
		}
    }
    
	public static void Request(string taltarenServerUrl, string subUrl, Dictionary<string, object> dicReq, WMCallBackCommon callback) {
        if (TALTAREN.language == null) {
            callback("_language == null", null);
            return;
        }
		// Written into the caller's dictionary, so that dictionary keeps the key after the call.
		dicReq["__forceLanguage"] = TALTAREN.language;
		WMHttpClient.GetInstance().wwwPostJson(taltarenServerUrl + "/rpc/"+subUrl, WMJson.Serialize(dicReq), (string json, int size) => {
			if (string.IsNullOrEmpty(json)) {
				callback("NET ERROR", null);
				return;
			}
			var dataObj = WMJson.Deserialize(json) as Dictionary<string, object>;
            string errmsg = dataObj["errmsg"].ToString();
            // Only an empty errmsg counts as success; the data field then goes back with a null
            // error.
            if (errmsg != "") {
                callback(errmsg, null);
                return;
            }
			object rst = dataObj["data"];
			callback(null, rst);
		}, (string err) => {
			Debug.LogError(err);
			callback(err, null);
		});
	}
	#endregion //REQUEST

}
