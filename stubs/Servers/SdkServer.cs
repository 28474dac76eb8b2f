// Stand-in for the SDK server, the sign-in and payment service (not rebuilt): POST /rpc/<cmd> answers
// the kit's three commands, and the pages its web view opens redirect back to onClose: login and
// register with the account it keeps for the device, payments without any payment (it answers
// unpaid), the wechat and alipay h5 ones to their apps' links.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;

namespace StandIns
{
    public class SdkServer : HttpStandIn
    {
        readonly ConcurrentDictionary<string, string> accounts = new ConcurrentDictionary<string, string>();

        public string LoginUIType = "0";
        public string PayType = "TALTAREN";
        public string UiType = "0";
        public string NeedOtherGames = "1";
        public double TotalMonthPay = 0;
        public Dictionary<string, object> AppLanguage = new Dictionary<string, object>();
        /// <summary>Every path and query asked for, with the Referer it came with, in order.</summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<string> Restored = new ConcurrentQueue<string>();

        public SdkServer(int httpPort) : base(httpPort) { }

        /// <summary>The account this server keeps for a device, made on its first sign-in.</summary>
        public string AccountOf(string deviceId) { return accounts.GetOrAdd(deviceId, _ => "user" + (accounts.Count + 1)); }

        protected override void Answer(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            Requests.Enqueue(request.RawUrl + (request.Headers["Referer"] != null ? " Referer:" + request.Headers["Referer"] : ""));
            var cmd = path.StartsWith("/rpc/") ? path.Substring(5) : path;
            string onClose = Url + "/rpc/taltaren.index.onClose";
            if (request.HttpMethod == "GET")
            {
                switch (cmd)
                {
                    case "taltaren.logic_login.login":
                    case "taltaren.logic_login.register":
                        Redirect(response, onClose + "?uid=" + AccountOf(request.QueryString["deviceId"]));
                        return;
                    case "taltaren.logic_pay_wechat_h5.do":
                        Redirect(response, "weixin://wap/pay?appid=" + request.QueryString["appId"]);
                        return;
                    case "taltaren.logic_pay_alipay_h5.do":
                        Redirect(response, "alipays://platformapi/startapp?appId=" + request.QueryString["appId"]);
                        return;
                    case "taltaren.logic_pay.do":
                    case "taltaren.logic_pay_wechat_qrcode.do":
                    case "taltaren.logic_pay_alipay_qrcode.do":
                        Redirect(response, onClose);
                        return;
                    default:
                        Write(response, "<html></html>");
                        return;
                }
            }
            var req = WMJson.Deserialize(body) as Dictionary<string, object>;
            object data = new Dictionary<string, object>();
            string errmsg = "";
            switch (cmd)
            {
                case "taltaren.logic_login.getLoginUIType":
                    data = new Dictionary<string, object> { { "loginUIType", LoginUIType }, { "dicAppLanguage", AppLanguage }, { "needOtherGames", NeedOtherGames } };
                    break;
                case "taltaren.logic_pay.getSdkPayTypeV2":
                    data = new Dictionary<string, object> { { "payType", PayType }, { "uiType", UiType }, { "totalMonthPay", TotalMonthPay }, { "dicAppLanguage", AppLanguage } };
                    break;
                case "taltaren.logic_deleteUser.restoreDeletingUser":
                    Restored.Enqueue(req["username"].ToString());
                    break;
                default:
                    errmsg = "unknown command: " + cmd;
                    break;
            }
            Write(response, WMJson.Serialize(new Dictionary<string, object> { { "errmsg", errmsg }, { "data", data } }));
        }
    }
}
