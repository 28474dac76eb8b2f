/*
 * Describes one RPC call: the fields sent to the server plus local bookkeeping, namely a wait id,
 * send and receive ticks and result callbacks. The constructor signs the request, and serialize
 * returns only the fields that are sent.
 */
using System.Collections.Generic;

public class RpcRequest
{
    public string language;
    public string sendId;
    public string uid;
    public string sign;
    public bool needBack;
    public string rpcCmd;
    public object data;
    public Dictionary<string, object> options;

    public string __waitUUID;
    public int __sendTime;  //发送时的Tick
    public int __recvTime;  //接收到返回的Tick

    public WMCallBackobject cbSuccuss;
    public WMCallBackString cbError;

    public RpcRequest(string language, string uid, string token, bool needBack, string rpcCmd, object data, string waitUUID, Dictionary<string, object> options, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        this.language = language;
        // Each request gets a fresh GUID, which also feeds the signature.
        this.sendId = System.Guid.NewGuid().ToString();
        this.uid = uid;
        // The signature is the MD5 of sendId, uid and token joined together; the token itself is
        // not kept.
        this.sign = WMUtils.GetMD5(sendId + uid + token);
        this.needBack = needBack;
        this.rpcCmd = rpcCmd;
        this.data = data;
        this.options = options;

        this.__waitUUID = waitUUID;
        this.cbSuccuss = cbSuccuss;
        this.cbError = cbError;

        __sendTime = WMUtils.Tick;
        // Starts at 0, meaning no reply has been recorded yet.
        __recvTime = 0;
    }
    /// <summary>
    /// Leaves out the double-underscore fields and callbacks, and sends needBack as the string "1"
    /// or "0".
    /// </summary>
    public Dictionary<string, object> serialize()
    {
        return new Dictionary<string, object>
        {
            { "language", language},
            { "sendId", this.sendId },
            { "uid", this.uid },
            { "sign", this.sign },
            { "needBack", this.needBack ? "1" : "0" },
            { "rpcCmd", this.rpcCmd },
            { "data", this.data },
            { "options", this.options }
        };
    }
}
