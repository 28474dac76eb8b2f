/*
 * Unity singleton component that finds a connector server, keeps one TCP connection to it and runs
 * JSON request/response traffic over that connection or over HTTP. Init resets state, asks a
 * version server over HTTP for a dictionary of connector addresses, lets RpcHttpPing pick one (or
 * picks one at random after repeated failures), then opens the TCP client through CreateTcpClient,
 * retrying each stage after two seconds. Only after that chain sets _IsInitSuccuss will the Rpc*
 * and RpcHttp* methods send. Outgoing requests that expect an answer wait in _dicRequest keyed by
 * sendId until a matching response arrives or the BeginManageRequest sweep times them out.
 * Broadcasts and server-initiated requests are routed by their cmd field to listeners registered
 * with On and OnServerRequest, and SetupUid supplies the uid and token attached to every later
 * request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Rpc客户端类
/// 负责：
///     通过WMJson网络传输数据
///     通过TCP协议发送消息
/// </summary>
public class RpcClient : MonoBehaviour
{
    /// <summary>
    /// Compared by exact string equality in ProcessSpecialError against error text from TCP
    /// responses and from HTTP failures, so the server must send exactly this value for
    /// OnSpecialError to fire.
    /// </summary>
    public static string SESSION_EXPIRED = "SESSION_EXPIRED";
    public static string SIGN_ERROR = "SIGN_ERROR";

    /// <summary>
    /// Receives the id that CallBackShowUI returned, so each wait indicator can be hidden on its
    /// own while others stay open.
    /// </summary>
    public delegate void CallBackHideUI(string uiUUID);
    /// <summary>
    /// Returns an id for the indicator it opened; that id is stored (in _uuidForWaitConn or a
    /// request's wait id) and later handed to CallBackHideUI.
    /// </summary>
    public delegate string CallBackShowUI (string sValue);


    /// <summary>
    /// Created on first use of inst, which builds a GameObject named "RpcClient", adds this
    /// component and marks it DontDestroyOnLoad so the connection and pending requests survive
    /// scene changes.
    /// </summary>
    private static RpcClient _inst = null;
    public static RpcClient inst
    {
        get
        {
            if (_inst == null)
            {
                GameObject go = new GameObject("RpcClient");
                _inst = go.AddComponent<RpcClient>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            return _inst;
        }
    }

    /// <summary>
    /// Set true only in TryConnectToConnector's success path and cleared by Reset; RpcTcp and
    /// RpcHttpWithInit refuse every request while it is false.
    /// </summary>
    private bool _IsInitSuccuss;

    /// <summary>
    /// Blocks a second Init while one runs; cleared on connect success, on a "fixing" or non-"ok"
    /// version status and when retries run out. Reset does not clear it.
    /// </summary>
    private bool _isIniting;

    public bool IsInitSuccuss
    {
        get { return _IsInitSuccuss; }
    }



    /// <summary>
    /// Sent inside every RpcRequest built by RpcTcp and passed to BeginRpcHttp; Init sets it after
    /// Reset has blanked it.
    /// </summary>
    private string _language = "";

    /// <summary>
    /// Caps the version-server attempts (via _getGateRetryCount) and the TCP connect attempts (via
    /// _getConnectorRetryCount); the int.MaxValue default means no cap until Init stores the
    /// caller's value.
    /// </summary>
    private int _maxRetryCount = int.MaxValue;

    /// <summary>
    /// Filled by parseConnectorInfo from the version response, keyed by the server's own keys;
    /// handed to RpcHttpPing for selection and used for the random fallback when selection keeps
    /// failing.
    /// </summary>
    private Dictionary<string, RpcCommon.ConnectorAddress> _dicCon = new Dictionary<string, RpcCommon.ConnectorAddress>();
    /// <summary>
    /// Host and ports of the chosen connector, rebuilt on every TryConnectToConnector attempt;
    /// CreateTcpClient reads the TCP port and RpcHttpWithInit the HTTP port. It stays null until
    /// the first connect attempt.
    /// </summary>
    private ConnData _connData = null;
    /// <summary>
    /// Picks the version address round-robin: attempt n uses versionAddresses[n % length].
    /// </summary>
    private int _connVersionRetryCount = 0;
    /// <summary>
    /// Counts version-server attempts; compared with _maxRetryCount for giving up and with 5 for
    /// falling back to a random connector.
    /// </summary>
    private int _getGateRetryCount = 0;
    /// <summary>
    /// Counts TCP connect attempts in TryConnectToConnector; reaching _maxRetryCount ends the retry
    /// loop with an error.
    /// </summary>
    private int _getConnectorRetryCount = 0;

    /// <summary>
    /// Owns the socket; Reset destroys it and sets it to null, and CreateTcpClient refuses to build
    /// a new one while it is still set.
    /// </summary>
    EDTcpClientManager _tcpM;

    /// <summary>
    /// Called with a progress fraction and a message at each init stage (0.1 up to 0.8); the stages
    /// call it without a null check, so Init must receive a non-null delegate.
    /// </summary>
    public RpcCommon.callBackSetNetProgress _setNetProgress = null;

    /// <summary>
    /// Id of the "connecting" or "reconnecting" indicator, kept so the next connection event can
    /// hide it before showing another.
    /// </summary>
    private string _uuidForWaitConn;

    /// <summary>
    /// Together with _token, copied into each RpcRequest; both are blank until SetupUid and again
    /// after ClearUid or Reset.
    /// </summary>
    private string _uid = "";
    private string _token = "";
    /// <summary>
    /// Seconds between timeout sweeps in BeginManageRequest; read anew on every loop, so a change
    /// applies after the current wait.
    /// </summary>
    private int _checkInterval = 1;
    /// <summary>
    /// Default request timeout in seconds, turned into milliseconds by the sweep; a per-request
    /// "timeoutMS" option replaces it.
    /// </summary>
    private int _checkTimeout = 8;
    /// <summary>
    /// Requests awaiting a reply, keyed by sendId; an entry leaves when its response arrives or the
    /// sweep times it out, whichever comes first, so each request gets at most one callback from
    /// this map.
    /// </summary>
    private Dictionary<string, RpcRequest> _dicRequest = new Dictionary<string, RpcRequest>();
    /// <summary>
    /// One broadcast handler per cmd; On overwrites any earlier handler for the same cmd.
    /// </summary>
    private Dictionary<string, WMCallBackobject> _dicBroadcastListener = new Dictionary<string, WMCallBackobject>();
    /// <summary>
    /// One handler per server-initiated request cmd; the handler gets the data plus a reply
    /// callback that sends the answer back.
    /// </summary>
    private Dictionary<string, RpcCommon.CallbackObjectAndCallBackCommon> _dicServerRequestListener = new Dictionary<string, RpcCommon.CallbackObjectAndCallBackCommon>();

    public RpcClient()
    {
    }

    /// <summary>
    /// Raised from the TCP manager's disconnect and reconnect callbacks set up in CreateTcpClient.
    /// </summary>
    public event WMCallBackVoid OnDisconnected;
    public event WMCallBackVoid OnReconnected;

    /// <summary>
    /// Raised by ProcessSpecialError with the error code and a message to show for SESSION_EXPIRED
    /// or SIGN_ERROR.
    /// </summary>
    public event RpcCommon.CallBackSpecialError OnSpecialError;

    // for test
    public event WMCallBackobject OnRpcBackWithObjData;

    /// <summary>
    /// Optional hooks; when either is null, SafeCallShowInfo and SafeCallHideInfo only log, and
    /// SafeCallShowInfo returns a null id.
    /// </summary>
    private CallBackShowUI _onShowInfo = null;
    private CallBackHideUI _onHideInfo = null;

    /// <summary>
    /// Should be called before requests that need a wait indicator; indicators shown earlier carry
    /// null ids from the logging fallback.
    /// </summary>
    public void SetupWaitUI(CallBackShowUI onShowInfo, CallBackHideUI onHideInfo)
    {
        _onShowInfo = onShowInfo;
        _onHideInfo = onHideInfo;
    }

    /// <summary>
    /// 默认不加密
    /// </summary>
    /// <param name="versionAddresses">version地址</param>
    /// <param name="version">客户端版本</param>
    /// <param name="language">语言设置</param>
    /// <param name="maxRetryCount">最大重试次数</param>
    /// <param name="cbSuccess">连接成功回调</param>
    /// <param name="cbError">连接失败回调</param>
    public void Init(string[] versionAddresses, string version, string language, int maxRetryCount, RpcCommon.callBackSetNetProgress SetNetProgress, WMCallBackVoid cbSuccess, WMCallBackString cbError, WMCallBackString cbVersion)
    {
        // A second Init while one is running reports through cbError without touching the running
        // chain, so cbError must not be null.
        if (_isIniting)
        {
            cbError(WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.initingNotInitAgain));
            return;
        }
        _isIniting = true;

        // 先重置之前的数据
        Reset();

        _setNetProgress = SetNetProgress;

		// First progress step; later stages report 0.2 through 0.8 as the chain advances.
		_setNetProgress(0.1f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.initAndResetNet));

        _language = language;
        _maxRetryCount = maxRetryCount;

        // 从Version服务器上请求得到Connector服务器地址
        TryGetConnectorInfoFromVersion(versionAddresses, version, delegate (string ConHost, int ConTcpPort, int ConHttp, int ConHttps)
        {
			DebugHelper.LogColor ("the best connector info is :host - " + ConHost + " ,port - "+ ConTcpPort, Color.green);
            TryConnectToConnector(ConHost, ConTcpPort, ConHttp, ConHttps, cbSuccess, cbError);
        } , cbError, cbVersion);
    }

    /// <summary>
    /// 重置，包括请求IP，网关信息，TCP通讯模块，Uid，Sign等
    /// </summary>
    public void Reset()
    {
        // Leaves _dicRequest, the listener maps, events, wait-UI hooks and _isIniting untouched,
        // so pending requests and registered listeners survive a reset.
        _IsInitSuccuss = false;

        _language = "";

        _connData = null;
        _connVersionRetryCount = 0;
        _getGateRetryCount = 0;
        _getConnectorRetryCount = 0;

        _setNetProgress = null;

        // Destroying the manager closes the connection; nulling it lets the next CreateTcpClient
        // build a fresh one.
        if (_tcpM != null)
        {
            _tcpM.DestroyThis();
            _tcpM = null;
        }

        _uid = "";
        _token = "";
    }

    /// <summary>
    /// 设置语言
    /// </summary>
    /// <param name="language">语言</param>
    public void SetLanguage(string language)
    {
        _language = language;
    }

    /// <summary>
    /// 是否连接成功
    /// </summary>
    /// <returns>指示是否连接成功</returns>
    public bool isConnected
    {
        get
        {
            // False both before any TCP client exists and when the client exists but has lost its
            // connection.
            return _tcpM != null && _tcpM.IsConnected;
        }
    }

    /// <summary>
    /// Artificial delay in seconds applied through judgeTestDelay to TCP responses, broadcasts and
    /// HTTP successes; 0 turns it off.
    /// </summary>
    private float _testDelay = 0;

    /// <summary>
    /// 延时发消息和接收消息的时间
    /// </summary>
    public float TestDelay
    {
        set { _testDelay = value; }
    }

    /// <summary>
    /// 是否延迟运行
    /// </summary>
    /// <param name="cb"></param>
    private void judgeTestDelay(WMCallBackVoid cb)
    {
        // A positive delay queues the callback in DelayCallback, where UpdateIgnoreTimeScale runs
        // it once _testDelay*1000 ticks have passed; otherwise it runs at once.
        if (_testDelay > 0)
        {
            DelayCallback(cb);
        }
        else
        {
            cb();
        }
    }

    /// <summary>
    /// 得到服务器当前时间Ms（1551685911620）
    /// </summary>
    /// <returns></returns>
    public long ServerTimeMS
    {
        get
        {
            // Returns 0 when no TCP client exists, so callers cannot tell "no connection" from a
            // real time of zero.
            if (_tcpM != null)
            {
                return _tcpM.ServerTime;
            }
            return 0;
        }
    }
    /// <summary>
    /// 得到服务器当前时间（父类相应的TimeUtils里有更多方法）
    /// </summary>
    /// <returns></returns>
    public long ServerTime
    {
        get
        {
            if (_tcpM != null)
            {
                // Integer division truncates to whole seconds: 1999 ms gives 1.
                return _tcpM.ServerTime / 1000;
            }
            return 0;
        }
    }

    public ConnData GateData
    {
        get { return _connData; }
    }

    private void CreateTcpClient(WMCallBackVoid cbSuccess, WMCallBackString cbError)
    {
        // A connector with no TCP port counts as connected at once, so init succeeds with only
        // HTTP available and the timeout sweep is never started.
        if (_connData.connTcpPort == 0) // 没有配置TCP端口，不进行创建TCP客户端，因此直接调用成功回调
        {
            cbSuccess();
            return;
        }

        // Refuses to build a second manager; the error goes to TryConnectToConnector's failure
        // handler, which retries or gives up.
        if(_tcpM != null)
        {
            cbError("_tcpM != null");
            return;
        }

        string machineName = "RPC_CLIENT";

        // 移除旧的显示
        SafeCallHideInfo(_uuidForWaitConn);
        _uuidForWaitConn = SafeCallShowInfo(WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.connecting));

        // The callbacks below are, in order: connected, disconnected, reconnected, response to our
        // request, broadcast, and request from the server.
        _tcpM = EDTcpClientManager.CreateTcpClient(gameObject, machineName, _connData.connHost, _connData.connTcpPort,
            // 成功
            () =>
            {
                // 移除旧的显示
                SafeCallHideInfo(_uuidForWaitConn);

                // The timeout sweep runs from the moment the connection comes up until this
                // component stops its coroutines.
                StartCoroutine(BeginManageRequest());

                cbSuccess();
            },

            // 断开
            () =>
            {
                // The reconnecting indicator is shown only when the manager's static canReconnct
                // flag is set; OnDisconnected is raised either way.
                if(EDTcpClientManager.canReconnct)
                {
                    // 移除旧的显示
                    SafeCallHideInfo(_uuidForWaitConn);
                    _uuidForWaitConn = SafeCallShowInfo(WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.disconnectToServerAndConnectAgain));
                }

                if (null != OnDisconnected)
                    OnDisconnected();
            },

            // 重连
            () =>
            {
                // 移除旧的显示
                SafeCallHideInfo(_uuidForWaitConn);
                if (null != OnReconnected)
                    OnReconnected();
            },


            // 收到客户端请求的返回数据
            (TcpReadData readData) =>
            {
                // Handling runs through judgeTestDelay, so with a test delay set the response is
                // matched against _dicRequest only after the delay, which can let the sweep time
                // it out first.
                judgeTestDelay(() =>
                {
                    Dictionary<string, object> dic = null;

                    string msg = readData.data;

                    try
                    {
                        dic = WMJson.Deserialize(msg) as Dictionary<string, object>;
                        if (dic == null)
                        {
                            Debug.LogError("ERROR! dic==null!，解析失败的消息:" + msg);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("error！ JSON解析失败: " + ex.Message + ", JSON内容：" + msg);
                        return;
                    }

                    // A response must carry sendId, errmsg and data; anything else is logged and
                    // dropped, leaving the request to time out.
                    if (!dic.ContainsKey("sendId") || !dic.ContainsKey("errmsg") || !dic.ContainsKey("data"))
                    {
                        Debug.LogError("没有找到sendId、errmsg或者data字段，解析失败的消息:" + msg);
                        return;
                    }

                    string sendId = dic["sendId"].ToString();
                    string errmsg = dic["errmsg"].ToString();

                    if (_dicRequest.ContainsKey(sendId))
                    {
                        RpcRequest request = _dicRequest[sendId];
                        // Receive tick stamped so the log below can print round-trip time as
                        // __recvTime minus __sendTime.
                        request.__recvTime = readData.recvTick;
                        // Passing a null error callback makes ProcessResult only hide this
                        // request's wait indicator.
                        ProcessResult(request.rpcCmd, request.__waitUUID, null, "");

                        Debug.Log("<----收到Rpc(Tcp)络返回消息，tick:" + WMUtils.Tick + "，命令码：【" + request.rpcCmd + "】，请求ID:【" + sendId +
                            "】，此次耗时：【" + (request.__recvTime - request.__sendTime) + "ms】，数据内容：" + msg);

                        // Removed before the callbacks run, so a second reply with the same sendId
                        // lands in the late-arrival branch below.
                        _dicRequest.Remove(sendId);


                        // An empty errmsg means success: OnRpcBackWithObjData sees the data first,
                        // then the request's own success callback.
                        if (string.IsNullOrEmpty(errmsg))
                        {
                            object rst = dic["data"];
                            if (null != OnRpcBackWithObjData)
                            {
                                OnRpcBackWithObjData(rst);
                            }
                            if (request.cbSuccuss != null)
                            {
                                request.cbSuccuss(rst);
                            }
                        }
                        else
                        {
                            // SESSION_EXPIRED and SIGN_ERROR raise OnSpecialError before the
                            // request's own error callback runs.
                            ProcessSpecialError(errmsg);

                            if (request.cbError != null)
                            {
                                request.cbError(errmsg);
                            }
                        }
                    }
                    else // 收到了服务器返回的消息，但是请求容器中已经没有此请求ID了，说明此请求已经超时返回，手机端也已经有响应超时了！
                    {
                        // Reached when the sweep already removed the request or it never expected
                        // a reply; the data is only logged.
                        Debug.LogError("【超时接收】收到服务器返回消息，但是请求容器中已经没有此请求ID了！ 收到的消息: " + msg);
                    }
                });
            },

            // 收到广播消息
            (TcpReadData readData) =>
            {
                judgeTestDelay(() =>
                {
                    Dictionary<string, object> dic = null;

                    // The outer try also catches exceptions thrown by the listener, so a failing
                    // handler is logged and does not reach the TCP manager.
                    try
                    {
                        string json = readData.data;
                        try
                        {
                            dic = WMJson.Deserialize(json) as Dictionary<string, object>;
                            if (dic == null)
                            {
                                Debug.LogError("ERROR! dic==null!，解析失败的消息:" + json);
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("error！ JSON解析失败: " + ex.StackTrace);
                            Debug.LogError("解析失败的消息:" + json);
                            return;
                        }

                        // A broadcast needs both data and cmd; cmd picks the handler registered
                        // with On.
                        if (!dic.ContainsKey("data") || !dic.ContainsKey("cmd"))
                        {
                            Debug.LogError("没有找到data或者cmd字段，解析失败的消息:" + json);
                            return;
                        }

                        object data = dic["data"];
                        string cmd = dic["cmd"].ToString();

                        Debug.Log("收到广播消息，命令码：【" + cmd + "】，数据内容：" + WMJson.Serialize(data));

                        if (_dicBroadcastListener.ContainsKey(cmd) && _dicBroadcastListener[cmd] != null)
                        {
                            _dicBroadcastListener[cmd](data);
                        }
                        else
                        {
                            Debug.LogError("error! 收到未监听的命令：" + cmd);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("error！ 广播逻辑处理失败: " + ex.ToString());
                    }
                });
            },

            // 收到服务器的主动请求
            (TcpReadData readData) =>
            {
                // Every failure here, including bad JSON, a payload that is not an object or a
                // missing field, ends in the outer catch and is only logged; no reply is sent for
                // that message.
                try
                {
                    string json = readData.data;
                    Dictionary<string, object> dic = null;

                    try
                    {
                        dic = WMJson.Deserialize(json) as Dictionary<string, object>;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("error！ JSON解析失败: " + ex.StackTrace + "\n解析失败的消息:" + json);
                    }

                    if (!dic.ContainsKey("sendId"))
                    {
                        throw new Exception("服务器的主动请求中没有找到sendId字段，解析失败的请求消息:" + json);
                    }

                    string sendId = dic["sendId"].ToString();

                    if (!dic.ContainsKey("data") || !dic.ContainsKey("cmd"))
                    {
                        throw new Exception("没有找到data或者cmd字段，解析失败的请求消息:" + json);
                    }

                    object data = dic["data"];
                    string cmd = dic["cmd"].ToString();

                    Debug.Log("收到服务器主动请求消息，命令码：【" + cmd + "】，数据内容：" + WMJson.Serialize(data));

                    if (_dicServerRequestListener.ContainsKey(cmd) && _dicServerRequestListener[cmd] != null)
                    {
                        // The handler gets the data and a reply callback; calling it sends
                        // RPC_REQUEST_CLIENT_RESPONSE carrying the same sendId, errMsg and data as
                        // a request that expects no answer.
                        _dicServerRequestListener[cmd](data, delegate (string err, object rst) {
                            // 此处的cmd是T_RPC_RESPONSE
                            Dictionary<string, object> dicData = new Dictionary<string, object>();
                            dicData["sendId"] = sendId;
                            dicData["errMsg"] = err;
                            dicData["data"] = rst;

                            RpcWithoutBack(RpcCommon.RPC_REQUEST_CLIENT_RESPONSE, dicData);
                        });
                    }
                    else
                    {
                        // An unhandled cmd is still answered with an error for the same sendId, so
                        // the server receives a reply for it.
                        Debug.LogError("error! 收到未监听的请求：" + cmd);
                        // 没有监听此请求，则应该返回请求异常的消息给服务器
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData["sendId"] = sendId;
                        dicData["errMsg"] = "error! 收到未监听的请求" + cmd;
                        dicData["data"] = new Dictionary<string, object>();

                        // 此处的cmd是T_RPC_RESPONSE
                        RpcWithoutBack(RpcCommon.RPC_REQUEST_CLIENT_RESPONSE, dicData);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("error！ 服务器主动请求逻辑处理失败: " + ex.ToString());
                }
            }
         );
    }

    /// <summary>
    /// Only the two exact codes trigger OnSpecialError; any other error text is ignored here.
    /// </summary>
    private void ProcessSpecialError(string errmsg)
    {
        if (errmsg == SESSION_EXPIRED)
        {
            Debug.LogError(errmsg);
            if (null != OnSpecialError)
            {
                OnSpecialError(errmsg, "会话失效，点击确定自动回到登录界面");
            }
        }
        else if (errmsg == SIGN_ERROR)
        {
            Debug.LogError(errmsg);
            if (null != OnSpecialError)
            {
                OnSpecialError(errmsg, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.loginFailOrElsewhereLogin));
            }
        }
    }

    private int _timeZoneOffset = 0;

    public int TimeZoneOffset
    {
        get { return _timeZoneOffset; }
    }

    /// <summary>
    /// Uid and token go into every request built afterwards; interval and timeout change how the
    /// next sweep runs; timeZoneOffset is only stored for the TimeZoneOffset getter.
    /// </summary>
    public void SetupUid(string uid, string token, int checkInterval, int checkTimeout, int timeZoneOffset)
    {
        _uid = uid;
        _token = token;
        _checkInterval = checkInterval;
        _checkTimeout = checkTimeout;
        _timeZoneOffset = timeZoneOffset;
    }

    /// <summary>
    /// Leaves the check settings and time zone as they are; IsVerified turns false.
    /// </summary>
    public void ClearUid()
    {
        _uid = "";
        _token = "";
    }

    /// <summary>
    /// True once a non-empty token is set, whatever the uid holds.
    /// </summary>
    public bool IsVerified {
        get
        {
            return !string.IsNullOrEmpty(_token);
        }
    }

    /// <summary>
    /// Infinite loop: each pass waits _checkInterval seconds, then times out pending requests.
    /// </summary>
    private IEnumerator BeginManageRequest()
    {
        while (true)
        {
            yield return new WaitForSeconds(_checkInterval);

            // Requests are gathered first and removed afterwards, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            List<RpcRequest> timedOutRequests = new List<RpcRequest>();
            //遍历_dicRequest去处理超时的请求
            foreach (KeyValuePair<string, RpcRequest> kv in _dicRequest)
            {
                RpcRequest request = kv.Value;
                int timeout = _checkTimeout * 1000; // 得到请超时时间
                if (request.options != null && request.options.ContainsKey("timeoutMS"))
                {
                    // The option value is unboxed with a cast, so "timeoutMS" must hold an int, as
                    // RpcWithTimeout stores it.
                    timeout = (int)request.options["timeoutMS"];
                }
                // With the default 8 s the limit is 8000: a request sent at tick 1000 is still
                // kept at 9000 (8000 is not more) and removed at 9500 (8500 is more).
                if (WMUtils.Tick - request.__sendTime > timeout)
                {
                    timedOutRequests.Add(request);
                }
            }

            if (timedOutRequests.Count > 0)
            {
                string dataMsg = "";
                for (int i = 0; i < timedOutRequests.Count; i++)
                {
                    // Rechecks membership because a reply may have removed the entry; such a
                    // request is logged and still gets the timeout callback below.
                    if (_dicRequest.ContainsKey(timedOutRequests[i].sendId))
                    {
                        dataMsg += ("\n" + timedOutRequests[i].rpcCmd + " : " + timedOutRequests[i].sendId + ";");
                        _dicRequest.Remove(timedOutRequests[i].sendId);
                    }
                    else
                    {
                        Debug.LogError("error! 没有这个sendId: " + timedOutRequests[i]);
                    }
                }


                Debug.LogError("【超时删除】此次删除的所有过期请求（数量：" + timedOutRequests.Count+"）：" + dataMsg + "\n\n");

                //处理结果
                for (int i = 0; i < timedOutRequests.Count; i++)
                {
                    RpcRequest request = timedOutRequests[i];
                    ProcessResult(request.rpcCmd, request.__waitUUID, request.cbError, "Client Time Out !");
                }
                timedOutRequests.Clear();
            }
        }
    }

    /// <summary>
    ///  监听连接器的指令，同时只能有一个回调监听
    /// </summary>
    /// <param name="cmd">命令码</param>
    /// <param name="cbReadBroadCast">收到数据的监听方法</param>
    public void On(string cmd, WMCallBackobject cbReadBroadCast)
    {
        // A null handler is rejected and leaves any existing handler for the cmd in place.
        if (cbReadBroadCast == null)
        {
            Debug.LogError(string.Format("监听命令失败:{0}，未监听！", cmd));
            return;
        }

        // Replaces any earlier handler for cmd, since only one handler per command is kept.
        _dicBroadcastListener[cmd] = cbReadBroadCast;
        Debug.Log(string.Format("广播命令（{0}）开始监听...", cmd));
    }


    /// <summary>
    /// 移除指令当前监听的回调方法
    /// </summary>
    /// <param name="cmd">命令码</param>
    public void RemoveOn(string cmd)
    {
        // Removing a cmd that was never registered is a no-op apart from the log line.
        if (_dicBroadcastListener.ContainsKey(cmd))
        {
            _dicBroadcastListener.Remove(cmd);
        }
        Debug.Log(string.Format("广播命令（{0}）监听移除成功", cmd));
    }

    public void OnServerRequest(string cmd, RpcCommon.CallbackObjectAndCallBackCommon cbReadBroadCast)
    {
        // A null handler is rejected; otherwise it replaces any earlier handler for cmd.
        if (cbReadBroadCast == null)
        {
            Debug.LogError(string.Format("监听命令失败{0}，未监听", cmd));
            return;
        }

        _dicServerRequestListener[cmd] = cbReadBroadCast;
    }


    /// <summary>
    /// 移除指令当前监听的回调方法
    /// </summary>
    /// <param name="cmd">命令码</param>
    public void RemoveOnServerRequest(string cmd)
    {
        if (_dicServerRequestListener.ContainsKey(cmd))
        {
            _dicServerRequestListener.Remove(cmd);
        }
        Debug.Log(string.Format("广播命令（{0}）监听移除成功", cmd));
    }

    /// <summary>
    /// 向服务器发起请求，并且立即返回，方便有的地方连续发起同一个请求
    /// </summary>
    /// <param name="rpcCmd">请求的命令码</param>
    /// <param name="data">请求的数据</param>
    /// <param name="cbSuccuss">成功回调</param>
    /// <param name="cbError">失败回调</param>
    /// <returns>指向请求对象的指针，可用于取消请求，不需要可以丢弃</returns>
    public RpcRequest Rpc(string rpcCmd, object data, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // Expects a reply and shows no wait indicator.
        return RpcTcp(rpcCmd, data, true, false, null, cbSuccuss, cbError);
    }

    /// <summary>
    /// 向服务器发起请求，并且立即返回，方便有的地方连续发起同一个请求
    /// 开始请求后，如果锁屏，则会自动显示转圈图片（可以通过接口参数控制是否显示转圈），避免请求无返回造成的未知情况
    /// 在收到返回后，会自动取消锁屏转圈
    /// 如果失败，则会自动显示相应的错误提示框，用户只能等提示框自动关掉以后才能进一步操作
    /// </summary>
    /// <param name="rpcCmd">请求的命令码</param>
    /// <param name="data">请求的数据</param>
    /// <param name="cbSuccuss">成功回调</param>
    /// <param name="cbError">失败回调</param>
    /// <returns>指向请求对象的指针，可用于取消请求，不需要可以丢弃</returns>
    public RpcRequest RpcWait(string rpcCmd, object data, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // Same as Rpc but shows a wait indicator until the reply, a timeout or a send failure.
        return RpcTcp(rpcCmd, data, true, true, null, cbSuccuss, cbError);
    }

    /// <summary>
    /// 向服务器发起请求，并且立即返回，方便有的地方连续发起同一个请求
    /// 开始请求后，如果锁屏，则会自动显示转圈图片（可以通过接口参数控制是否显示转圈），避免请求无返回造成的未知情况
    /// 在收到返回后，会自动取消锁屏转圈
    /// 如果失败，则会自动显示相应的错误提示框，用户只能等提示框自动关掉以后才能进一步操作
    /// </summary>
    /// <param name="rpcCmd">请求的命令码</param>
    /// <param name="data">请求的数据</param>
    /// <param name="cbSuccuss">成功回调</param>
    /// <param name="cbError">失败回调</param>
    /// <returns>指向请求对象的指针，可用于取消请求，不需要可以丢弃</returns>
    public RpcRequest RpcWithTimeout(string rpcCmd, object data, bool isWait, int timeoutMS, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // The "timeoutMS" option replaces _checkTimeout for this request only in the sweep, and
        // isWait chooses whether an indicator is shown.
        return RpcTcp(rpcCmd, data, true, isWait, new Dictionary<string, object>
        {
            {"timeoutMS", timeoutMS }
        }, cbSuccuss, cbError);
    }

    /// <summary>
    /// 向服务器发起请求，并且立即返回，不关注返回结果
    /// </summary>
    /// <param name="rpcCmd">请求的命令码</param>
    /// <param name="data">请求的数据</param>
    public RpcRequest RpcWithoutBack(string rpcCmd, object data)
    {
       // Success is reported (with "") right after a successful send, and no entry is kept in
       // _dicRequest.
       return RpcTcp(rpcCmd, data, false, false, null, null, null);
    }

    /// <summary>
    /// 通过HTTP协议向服务器发起请求，必须显式指示收到数据后的执行逻辑
    /// </summary>
    /// <param name="rpcCmd">请求的命令码</param>
    /// <param name="data">请求的数据</param>
    public void RpcHttp(string rpcCmd, object data, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // Uses the connector's HTTP port, so it needs a finished Init and a nonzero connHttpPort.
        RpcHttpWithInit(rpcCmd, data, true, false, cbSuccuss, cbError);
    }

    /// <summary>
    /// 通过HTTP协议向服务器发起请求，必须显式指示收到数据后的执行逻辑
    /// </summary>
    /// <param name="rpcCmd">请求的命令码</param>
    /// <param name="data">请求的数据</param>
    public void RpcHttpWait(string rpcCmd, object data, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // Same as RpcHttp but shows a wait indicator until the HTTP call ends.
        RpcHttpWithInit(rpcCmd, data, true, true, cbSuccuss, cbError);
    }

    /// <summary>
    /// 通过HTTP协议向服务器发起请求，异步请求，不对返回结果做任何处理
    /// </summary>
    /// <param name="rpcCmd">请求的命令码</param>
    /// <param name="data">请求的数据</param>
    public void RpcHttpWithoutBack(string rpcCmd, object data)
    {
        // The HTTP call still runs; only the result callbacks are left out.
        RpcHttpWithInit(rpcCmd, data, false, false, null, null);
    }


    /// <summary>
    /// 和框架内部分片RPC接口有些许不同点：
    /// 1、不会弹窗提示，性质类似于 RpcWithoutBack
    /// 2、所有的Rpc命令都遵循一个规范，都依赖于一个业务无关的相同的Rpc命令，所以第一个数据块不发送实际的业务命令,
    /// 改为在数据中增加字段 realRpcCmd 来表示业务的RPC命令，并且 rpcCmd 改为框架级的接口命令
    /// </summary>
    /// <param name="rpcCmd"></param>
    /// <param name="data"></param>
    public void RpcShardWithoutBack(string rpcCmd, object data)
    {
        // Data is split by the private RpcShard overload; no reply is expected and no indicator is
        // shown.
        RpcShard(rpcCmd, data, false);
    }

    public void RpcShard(string rpcCmd, object data, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // Only the last shard (or the single unsplit message) carries the reply callbacks.
        RpcShard(rpcCmd, data, true, cbSuccuss, cbError);
    }

    /// <summary>
    /// Size is measured in characters of the serialized JSON against TCP_PACKAGE_SIZE, and no path
    /// here shows a wait indicator.
    /// </summary>
    private void RpcShard(string rpcCmd, object data, bool needBack, WMCallBackobject cbSuccuss = null, WMCallBackString cbError = null)
    {
        string dataString = WMJson.Serialize(data);
        int shardSize = (int)TcpDefine.TCP_PACKAGE_SIZE;

        if (dataString.Length <= shardSize)
        {
            // Small payloads go out as one ordinary request under the original rpcCmd.
            RpcTcp(rpcCmd, data, needBack, false, null, cbSuccuss, cbError);
            return;
        }

        List<string> shardList = new List<string>();
        // Worked example with shardSize 1000: length 2500 gives count ceil(2.5) = 3 and remainder
        // 500, so shards are [0,1000), [1000,2000), [2000,2500).
        int shardCount = Mathf.CeilToInt((float)dataString.Length / shardSize);
        int lastShardSize = dataString.Length % shardSize;
        // A zero remainder means the last shard is full: length 3000 gives remainder 0, so the
        // last shard is 1000 characters.
        lastShardSize = lastShardSize == 0 ? shardSize : lastShardSize;

        for (int i = 0; i < shardCount; i++)
        {
            int currentSize = shardSize;
            if (i == shardCount - 1)
            {
                currentSize = lastShardSize;
            }
            string currentData = dataString.Substring(shardSize * i, currentSize);
            shardList.Add(currentData);
        }

        //按点分割命令，取服务名和协议接口命令
        string service = rpcCmd.Split('.')[0];
        // rpcCmd must have at least three dot-separated parts; with fewer, indexing [2] throws
        // IndexOutOfRangeException.
        string protocolCmd = rpcCmd.Split('.')[2];

        //转换帧级别的Rpc命令
        string frameRpcCmd = service + ".public_logic_common.on_processShardData";

        //本次分片数据的唯一标识
        string dataId = System.Guid.NewGuid().ToString();

        for (int i = 0; i < shardList.Count; i++)
        {

            //协议头
            Dictionary<string, object> shardData = new Dictionary<string, object>();
            shardData["dataId"] = dataId;
            shardData["index"] = i;
            shardData["shard"] = shardList[i];

            //第一个数据块发送实际的业务命令
            if (0 == i)
            {
                shardData["count"] = shardCount;
                shardData["realRpcCmd"] = rpcCmd;
            }

            // Shards before the last are sent without a reply; the last carries needBack and the
            // callbacks, so one result covers the whole payload.
            if (i != shardList.Count - 1)
            {
                RpcTcp(frameRpcCmd, shardData, false, false, null, null, null);
            }
            else
            {
                RpcTcp(frameRpcCmd, shardData, needBack, false, null, cbSuccuss, cbError);
            }
        }
    }

    /// <summary>
    /// Checks run in order: null command, finished init, wait indicator, connection, send, then
    /// registration; each failure after the indicator is shown goes through ProcessResult so the
    /// indicator is hidden again.
    /// </summary>
    private RpcRequest RpcTcp(string rpcCmd, object data, bool needBack, bool needWait, Dictionary<string, object> options, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        if (rpcCmd == null)
        {
            if (cbError != null)
            {
                cbError("rpcCmd == null！");
            }

            return null;
        }

        // Returns null without touching the network, so callers must handle a null RpcRequest.
        if (!_IsInitSuccuss)
        {
            Debug.LogError("还没有初始化完成，不能发起请求！请求命令：" + rpcCmd);
            if (cbError != null)
            {
                cbError("ERROR: HAVE NOT INIT");
            }
            return null;
        }

        string internalWaitUUID = null;
        if (needWait)
        {
            // Shown before the connection check so that the failure paths below have an id to
            // hide.
            internalWaitUUID = SafeCallShowInfo("");
        }

        if (_tcpM == null || !_tcpM.IsConnected)
        {
            Debug.LogError("ERROR！还没有连接成功！");
            ProcessResult(rpcCmd, internalWaitUUID, cbError, "ERROR: NOT CONNECTED");
            return null;
        }

        // The request takes the current language, uid and token; its sendId is the key used to
        // match the reply.
        RpcRequest sendData = new RpcRequest(_language, _uid, _token, needBack, rpcCmd, data, internalWaitUUID, options, cbSuccuss, cbError);

        Dictionary<string, object> dic = sendData.serialize();

        Debug.Log("---->发送Rpc(Tcp)消息，tick:" + WMUtils.Tick + "，命令码：【" + rpcCmd + "】，请求ID:【" + sendData.sendId + "】，请求内容:【" + WMJson.Serialize(dic) + "】");

        // A false result from Send means nothing was queued; the caller gets "ERROR: SEND ERROR"
        // and nothing is kept in _dicRequest.
        if (!_tcpM.Send(TCP_CLIENT_RPC_CMD.MAIN_CMD, TCP_CLIENT_RPC_CMD.SUB_COMMON_CMD, dic))
        {
            Debug.LogError("TCP模块发送失败！");
            ProcessResult(rpcCmd, internalWaitUUID, cbError, "ERROR: SEND ERROR");
            return null;
        }

        // 需要返回数据
        if (sendData.needBack)
        {
            // This check runs after the message has already been sent; on a duplicate id the new
            // request is reported as failed and the existing entry is kept.
            if (_dicRequest.ContainsKey(sendData.sendId))
            {
                Debug.LogError("此sendId正在请求中，sendId: " + sendData.sendId);
                ProcessResult(rpcCmd, internalWaitUUID, cbError, "ERROR: REPEAT SENDID");
                return null;
            }
            _dicRequest[sendData.sendId] = sendData;
        }
        else
        {
            // 移除转圈
            ProcessResult(rpcCmd, internalWaitUUID, null, "");

            if (cbSuccuss != null)
            {
                cbSuccuss("");
            }
        }

        return sendData;
    }

    /// <summary>
    /// 安全的进行显示提示信息调用（框架内部使用）
    /// </summary>
    /// <param name="info">提示的文字</param>
    /// <returns>显示的uuid标识</returns>
    private string SafeCallShowInfo(string info = "")
    {
        // The returned id is null when no show hook is set; ProcessResult then skips hiding.
        if (_onShowInfo != null)
        {
            return _onShowInfo(info);
        }
        else
        {
            Debug.Log("网络提示信息：" + info);
            return null;
        }
    }

    /// <summary>
    /// 安全的进行隐藏提示信息调用（框架内部使用）
    /// </summary>
    /// <param name="alertUUID">网络提示框的uuid标识</param>
    private void SafeCallHideInfo(string alertUUID)
    {
        // Passes the id through as it is, including null.
        if (_onHideInfo != null)
        {
            _onHideInfo(alertUUID);
        }
        else
        {
            Debug.Log("隐藏提示信息，alertUUID：" + alertUUID);
        }
    }

    /// <summary>
    /// 框架内部，处理返回结果
    /// </summary>
    /// <param name="rpcCmd">命令关键字</param>
    /// <param name="internalWaitUUID">显示提示对话框的uuid</param>
    /// <param name="cbError">请求错误时执行的回调</param>
    /// <param name="cbErrorMsg">回调的参数</param>
    private void ProcessResult(string rpcCmd, string internalWaitUUID, WMCallBackString cbError, string cbErrorMsg)
    {
        // 移除旧的显示
        if (internalWaitUUID != null)
        {
            SafeCallHideInfo(internalWaitUUID);
        }

        // error
        try
        {
            if (cbError != null)
            {
                cbError(cbErrorMsg);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(string.Format("【ERROR】请检查此命令的失败逻辑处理：{0}，失败回调的逻辑处理出错：{1}", rpcCmd, ex.ToString()));
        }
    }

    /// <summary>
    /// 不需要先初始化Gate，直接调用请求，常用于version请求
    /// </summary>
    /// <param name="rpcCmd"></param>
    /// <param name="data"></param>
    /// <param name="needWait"></param>
    /// <param name="cbSuccuss"></param>
    /// <param name="cbError"></param>
    public void RpcHttpWithOutInit(string httpHost, int httpPort, string rpcCmd, object data, bool needBack, bool needWait, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        Debug.Log("发送Rpc(HTTP)消息，命令码：" + rpcCmd + ",内容：" + WMJson.Serialize(data));

        BeginRpcHttp(httpHost, httpPort, _language, "", "", needBack, rpcCmd, data, needWait, (rst) =>
        {
            if (cbSuccuss != null)
            {
                cbSuccuss(rst);
            }
        }, (err) =>
        {
            Debug.LogError(err);
            if (cbError != null)
            {
                cbError(err);
            }

            ProcessSpecialError(err);
        });
    }

    /// <summary>
    /// Requires finished init and a nonzero HTTP port; on success it sends to the chosen connector
    /// with the current uid and token.
    /// </summary>
    private void RpcHttpWithInit(string rpcCmd, object data, bool needBack, bool needWait, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        if (!_IsInitSuccuss)
        {
            Debug.LogError("还没有初始化完成，不能发起请求！请求命令：" + rpcCmd);
            if (cbError != null)
            {
                cbError("ERROR: HAVE NOT INIT");
            }
            return;
        }

        // Port 0 marks a connector with no HTTP port, so the request is refused before any network
        // call.
        if (_connData.connHttpPort == 0)
        {
            Debug.LogError("没有配置HTTP端口，不能进行HTTP访问！");
            if (cbError != null)
            {
                cbError("ERROR: NOT CONFIG HTTP PORT");
            }
            return;
        }

        Debug.Log("发送Rpc(HTTP)消息，命令码：" + rpcCmd + ",内容：" + WMJson.Serialize(data));

        BeginRpcHttp(_connData.connHost, _connData.connHttpPort, _language, _uid, _token, needBack, rpcCmd, data, needWait, (rst) =>
        {
            if (cbSuccuss != null)
            {
                cbSuccuss(rst);
            }
        }, (err)=>
        {
            Debug.LogError(err);
            if (cbError != null)
            {
                cbError(err);
            }

            ProcessSpecialError(err);
        });
    }

    /// <summary>
    /// 启动Http请求任务
    /// </summary>
    /// <param name="ip"> 服务器IP </param>
    /// <param name="port">Http协议的端口，注意不是TCP协议的端口</param>
    /// <param name="language">语言</param>
    /// <param name="uid">用户ID</param>
    /// <param name="token">鉴权</param>
    /// <param name="needBack">是否需要返回</param>
    /// <param name="rpcCmd">命令</param>
    /// <param name="data">请求数据</param>
    /// <param name="needWait">是否需要显示锁界面动作</param>
    /// <param name="cbSuccuss">完成回调</param>
    /// <param name="cbError">失败回调</param>
    private void BeginRpcHttp(string ip, int port, string language, string uid, string token, bool needBack, string rpcCmd, object data, bool needWait, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // The indicator id is captured by both callbacks so whichever ends the call hides it.
        string uuid = null;
        if (needWait)
        {
            uuid = SafeCallShowInfo("");
        }

        BeginRpcHttpWithoutUI(ip, port, language, uid, token, needBack, rpcCmd, data, (rst) =>
        {
            // Only success goes through judgeTestDelay; errors are reported at once.
            judgeTestDelay(() =>
            {
                // 移除旧的显示
                ProcessResult(rpcCmd, uuid, null, "");

                if (cbSuccuss != null)
                {
                    cbSuccuss(rst);
                }
            });
        }, (err) =>
        {
            ProcessResult(rpcCmd, uuid, cbError, err);
        });
    }

    /// <summary>
    /// 启动Http请求任务（框架内部调用，没有UI提示）
    /// </summary>
    /// <param name="ip">IP地址</param>
    /// <param name="port">端口号</param>
    /// <param name="language">语言</param>
    /// <param name="uid">UID</param>
    /// <param name="token">TOKEN</param>
    /// <param name="needBack">是否关注返回值</param>
    /// <param name="rpcCmd">命令</param>
    /// <param name="data">请求的数据</param>
    /// <param name="cbSuccuss">成功回调</param>
    /// <param name="cbError">失败回调</param>
    private void BeginRpcHttpWithoutUI(string ip, int port, string language, string uid, string token, bool needBack, string rpcCmd, object data, WMCallBackobject cbSuccuss, WMCallBackString cbError)
    {
        // Built without wait id, options or callbacks; it is used here only to produce the
        // serialized request body.
        RpcRequest sendData = new RpcRequest(language, uid,  token, needBack, rpcCmd, data, null, null, null, null);

        string url = string.Format("http://{0}:{1}", ip, port);

        Dictionary<string, object> req = sendData.serialize();
        // The extra "_post_version" field is added only to HTTP requests.
        req["_post_version"] = "2.0";

        // cbSuccuss and cbError are called without null checks, so callers must pass both; every
        // caller here passes lambdas.
        WMHttpClient.GetInstance().wwwPostJson(url, WMJson.Serialize(req), (backJson, size) =>
        {
            Dictionary<string, object> rst = null;
            try
            {
                // A parse exception reports "Decode Error! code:1"; a result that is not a JSON
                // object reports "code:2".
                rst = WMJson.Deserialize(backJson) as Dictionary<string, object>;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                cbError("Decode Error! code:1");
                return;
            }
            if (rst == null)
            {
                cbError("Decode Error! code:2");
                return;
            }

            // The response must contain both "errmsg" and "data"; a non-empty errmsg is the error
            // text.
            string errmsg = rst["errmsg"].ToString();
            if (!String.IsNullOrEmpty(errmsg))
            {
                cbError(errmsg);
                return;
            }

            object backData = rst["data"];
            cbSuccuss(backData);
        }, (err) =>
        {
            cbError(err);
        });
    }

    private void OnDestroy()
    {
        // Destroys the TCP manager together with this component so the connection does not outlive
        // it.
        if (_tcpM != null)
        {
            _tcpM.DestroyThis();
        }
    }

    /// <summary>
    /// 尝试通过Version获取Connector服务器地址
    /// </summary>
    /// <param name="versionAddresses"></param>
    /// <param name="version"></param>
    /// <param name="cbSuccess"></param>
    /// <param name="cbError"></param>
    private void TryGetConnectorInfoFromVersion(string[] versionAddresses, string version, RpcCommon.CallBackConnect cbSuccess, WMCallBackString cbError ,WMCallBackString cbVersion)
    {
        // Runs once per attempt, including each retry started by DelayTryGetConnectorInfo.
        _setNetProgress(0.2f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.getVersionInfo));

        // Round-robin: with three addresses, attempts 0, 1, 2, 3 use indices 0, 1, 2, 0.
        string versionAddress = versionAddresses[_connVersionRetryCount % versionAddresses.Length];
        string versionHost = versionAddress.Split(':')[0];
        // Each address must be "host:port" with an integer port, or int.Parse throws.
        int versionPort = int.Parse(versionAddress.Split(':')[1]);

        DebugHelper.LogColor("从版本version服务器上获取Connector服务器信息，version地址：" + versionHost + ":" + versionPort, Color.green);

        // Both counters grow on every attempt, whether a retry came from a version failure or a
        // ping failure.
        _connVersionRetryCount++;
        _getGateRetryCount++;

        GetDicConnectorInfosFromVersion(versionHost, versionPort, version, _language,
            () =>
            {
                _setNetProgress(0.5f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.fixSuccessStartScreening));

                // RpcHttpPing chooses among _dicCon and reports the chosen host and ports;
                // progress moves to 0.6 on success.
                RpcHttpPing.inst.PingHttpWay(_dicCon, _setNetProgress, delegate (string ConHost, int ConTcpPort, int ConHttp, int ConHttps)
                {
                    _setNetProgress(0.6f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.screeningSuccessful));
                    cbSuccess(ConHost, ConTcpPort, ConHttp, ConHttps);
                },
                    (string err) =>
                     {
                         Debug.LogError("Connector选择失败，开始重试！错误信息：" + err);

                        // 超过重试次数了，则直接连接到一个已知的Connector
                        if (_getGateRetryCount >= 5 && _dicCon.Count > 0)
                         {   // 直接连接到一个Connector
                             Debug.LogError("最优Connector选择失败，重试超过最大次数！");

                             RpcCommon.ConnectorAddress connector = new RpcCommon.ConnectorAddress();
                             connector.host = "";
                             connector.tcpPort = 0;
                             connector.webPort = 0;
                             connector.sslPort = 0;

                            // 随机拿一个Connector出来进行连接
                            int index = UnityEngine.Random.Range(1, _dicCon.Count + 1);
                             foreach (KeyValuePair<string, RpcCommon.ConnectorAddress> kv in _dicCon)
                             {
                                 index--;
                                 if (index == 0)// 到达目标
                                 {
                                     connector.host = kv.Value.host;
                                     connector.tcpPort = kv.Value.tcpPort;
                                     connector.webPort = kv.Value.webPort;
                                     connector.sslPort = kv.Value.sslPort;

                                     break;
                                 }
                             }

                             // A connector with host "" and ports 0 is passed on only if the loop
                             // matched nothing.
                             cbSuccess(connector.host, connector.tcpPort, connector.webPort, connector.sslPort);
                         }
                         else
                         {
                             // With fewer than five attempts, or no known connectors, the whole
                             // version lookup runs again after two seconds.
                             StartCoroutine(DelayTryGetConnectorInfo(versionAddresses, version, cbSuccess, cbError, cbVersion));
                         }
                     });
            },
            (string err) =>
            {
                // version服务器访问失败后的重试
                if (_getGateRetryCount >= _maxRetryCount)
                {
                    _isIniting = false;
                    Debug.LogError("连接失败，重试超过最大次数！");
                    cbError(WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.connectFailOutOfRetryTimes));
                }
                else
                {
                    Debug.LogError("从Version获取Connector服务器信息失败，开始重试！错误信息：" + err);
                    StartCoroutine(DelayTryGetConnectorInfo(versionAddresses, version, cbSuccess, cbError, cbVersion));
                }
            }, cbVersion);
    }

    /// <summary>
    /// 向version服务器发起请求结果来词典型的connector服务器地址
    /// </summary>
    /// <param name="versionHost">version地址的host</param>
    /// <param name="versionPort">version地址的port</param>
    /// <param name="version">客户端版本</param>
    /// <param name="language">语言</param>
    /// <param name="cbSuccess">成功的回调</param>
    /// <param name="cbError">失败的回调</param>
    private void GetDicConnectorInfosFromVersion(string versionHost, int versionPort, string version, string language, WMCallBackVoid cbSuccess, WMCallBackString cbError ,WMCallBackString cbVersion)
    {
        Debug.Log("开始请求version，地址：" + versionHost + ":" + versionPort);
        Dictionary<string, object> data = new Dictionary<string, object>();

        data["version"] = version;
		_setNetProgress(0.3f,WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.waitForConinfoResponse));

        BeginRpcHttp(versionHost, versionPort, language, "", "", true, RpcCommon.RPC_GET_DIC_CONNECTORS, data, true, (rst) =>
        {
            DebugHelper.LogColor("RPC_BERSION_BackData:" + WMJson.Serialize(rst), Color.green);
            // The response must have "status": "fixing" sends fixedNotice to cbVersion and ends
            // the chain without an error; any other non-"ok" value fails.
            if ((rst as Dictionary<string, object>)["status"].ToString() == "fixing")
            {
                _isIniting = false;
                DebugHelper.LogColor((rst as Dictionary<string, object>)["fixedNotice"].ToString(), Color.green);
                cbVersion((rst as Dictionary<string, object>)["fixedNotice"].ToString());
                return;
            }
            else if ((rst as Dictionary<string, object>)["status"].ToString() != "ok")
            {
                // Clears _isIniting before calling cbError, which is
                // TryGetConnectorInfoFromVersion's failure handler that retries or gives up.
                _isIniting = false;
                Debug.LogError("从version获取dicConnectorInfo失败");
                cbError("从version获取dicConnectorInfo失败");
                return;
            }
			_setNetProgress(0.4f,WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.waitConinfoSuccessful));
            // Ping settings are parsed before the connector list; both "returnPingConfig" and
            // "DicConnectorInfo" are read without key checks.
            Dictionary<string, object> httpPingInfo = (rst as Dictionary<string, object>)["returnPingConfig"] as Dictionary<string, object>;
            // 解析HTTP-Ping相关配置
            parseHttpPingInfo(httpPingInfo);

            Dictionary<string, object> dicConnector = (rst as Dictionary<string, object>)["DicConnectorInfo"] as Dictionary<string, object>;
            // 解析Connector服务器的信息
            parseConnectorInfo(dicConnector);

            cbSuccess();

        }, (err)=>
        {
            cbError(err);
        });
    }

    /// <summary>
    /// 解析Connector服务器的信息
    /// </summary>
    /// <param name="dic"></param>
    private void parseConnectorInfo(Dictionary<string, object>dic)
    {
        // Clears earlier results so a repeated lookup does not keep connectors missing from the
        // newest response.
        _dicCon.Clear();

        foreach (KeyValuePair<string, object> kv in dic)
        {
            RpcCommon.ConnectorAddress con = new RpcCommon.ConnectorAddress();
            // init() sets the starting field values; each field below is overwritten only when its
            // key is present, non-null and non-empty.
            con.init();

            // Each entry value must be a JSON object; ports arrive as strings or numbers and go
            // through int.Parse on their text.
            Dictionary<string, object> connVal = kv.Value as Dictionary<string, object>;
            if (connVal.ContainsKey("connector_Host") && connVal["connector_Host"] != null && "" != connVal["connector_Host"].ToString())
            {
                con.host = connVal["connector_Host"].ToString();
            }
            if (connVal.ContainsKey("connector_TcpPort") && connVal["connector_TcpPort"] != null && "" != connVal["connector_TcpPort"].ToString())
            {
                con.tcpPort = int.Parse(connVal["connector_TcpPort"].ToString());
            }
            if (connVal.ContainsKey("connector_WebPort") && connVal["connector_WebPort"] != null && "" != connVal["connector_WebPort"].ToString())
            {
                con.webPort = int.Parse(connVal["connector_WebPort"].ToString());
            }
            if (connVal.ContainsKey("connector_SslPort") && connVal["connector_SslPort"] != null && "" != connVal["connector_SslPort"].ToString())
            {
                con.sslPort = int.Parse(connVal["connector_SslPort"].ToString());
            }

            _dicCon[kv.Key] = con;
        }
    }

    /// <summary>
    /// 解析HTTP-Ping相关配置
    /// </summary>
    /// <param name="pingInfoDic"></param>
    private void parseHttpPingInfo(Dictionary<string, object> pingInfoDic)
    {
        // Writes straight into the RpcHttpPing singleton; fields whose keys are missing, null or
        // empty keep their current values.
        if (pingInfoDic.ContainsKey("tailDeleteCount") && pingInfoDic["tailDeleteCount"] != null && "" != pingInfoDic["tailDeleteCount"].ToString())
        {
            RpcHttpPing.inst._tailDeleteCount = int.Parse(pingInfoDic["tailDeleteCount"].ToString());
        }

        if (pingInfoDic.ContainsKey("frontDeleteCount") && pingInfoDic["frontDeleteCount"] != null && "" != pingInfoDic["frontDeleteCount"].ToString())
        {
            RpcHttpPing.inst._frontDeleteCount = int.Parse(pingInfoDic["frontDeleteCount"].ToString());
        }

        if (pingInfoDic.ContainsKey("IntervalTimes") && pingInfoDic["IntervalTimes"] != null && "" != pingInfoDic["IntervalTimes"].ToString())
        {
            // float.Parse follows the current culture, so the decimal separator in this value must
            // match it.
            RpcHttpPing.inst._IntervalTimes = float.Parse(pingInfoDic["IntervalTimes"].ToString());
        }

        if (pingInfoDic.ContainsKey("TotalPingTimes") && pingInfoDic["TotalPingTimes"] != null && "" != pingInfoDic["TotalPingTimes"].ToString())
        {
            RpcHttpPing.inst._TotalPingTimes = int.Parse(pingInfoDic["TotalPingTimes"].ToString());
        }

        if (pingInfoDic.ContainsKey("TimeOut") && pingInfoDic["TimeOut"] != null && "" != pingInfoDic["TimeOut"].ToString())
        {
            RpcHttpPing.inst._TimeOut = int.Parse(pingInfoDic["TimeOut"].ToString());
        }
    }


    /// <summary>
    /// Two-second pause between version-server attempts.
    /// </summary>
    private IEnumerator DelayTryGetConnectorInfo(string[] versionAddresses, string version, RpcCommon.CallBackConnect cbSuccess, WMCallBackString cbError, WMCallBackString cbVersion)
    {
        yield return new WaitForSeconds(2);
        TryGetConnectorInfoFromVersion(versionAddresses, version, cbSuccess, cbError, cbVersion);
    }

    /// <summary>
    /// Counts each attempt and rebuilds _connData from the chosen connector before opening the TCP
    /// client.
    /// </summary>
    private void TryConnectToConnector(string ConHost, int ConPort, int ConHttp, int ConHttps, WMCallBackVoid cbSuccess, WMCallBackString cbError)
    {
        _getConnectorRetryCount++;

        // 通过获取到的Connector设置连接数据
        _connData = new ConnData(ConHost, ConPort, ConHttp, ConHttps);

        _setNetProgress(0.7f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.startConnectToConnector));

        // 使用TCP连接到Connector服务器
        CreateTcpClient(delegate ()
        {
            // Init finishes here: requests are allowed and Init can be called again.
            _IsInitSuccuss = true;
            _isIniting = false;

            _setNetProgress(0.8f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.connectToConnectorOk));

            if (cbSuccess != null)
            {
                cbSuccess();
            }
        },
        delegate (string err)
        {
            // 失败后的重试
            if (_getConnectorRetryCount >= _maxRetryCount)
            {
                _isIniting = false;
                cbError(err);
                cbError(WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.connectFailOutOfRetryTimes));
                _setNetProgress(0.7f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.moreThanMaxNumOfConnect));
            }
            else
            {
                StartCoroutine(DelayTryConnectToConnector(ConHost, ConPort, ConHttp, ConHttps, cbSuccess, cbError));
            }
        });
    }

    /// <summary>
    /// Retries the same connector after two seconds and reports progress 0.7 again.
    /// </summary>
    private IEnumerator DelayTryConnectToConnector(string ConHost, int ConPort, int ConHttp, int ConHttps, WMCallBackVoid cbSuccess, WMCallBackString cbError)
    {
        yield return new WaitForSeconds(2);
        _setNetProgress(0.7f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.tryReconnectToConnector));
        TryConnectToConnector(ConHost, ConPort, ConHttp, ConHttps, cbSuccess, cbError);
    }

    /// <summary>
    /// 统计ping
    /// </summary>
    private void startCountPingTime(Dictionary<string, RpcCommon.ConnectorAddress> dicCon)
    {
        // Hands the connector map and three fixed settings to CountPing.inst.init.
        Debug.Log("开始 startCountPingTime");
        CountPing.inst.init(dicCon, 10, 5, 2);
    }

    /// <summary>
    /// Logs CountPing's averages for the keys "cn" and "am" every four seconds by starting itself
    /// again.
    /// </summary>
    private IEnumerator printAvgTime()
    {
        yield return new WaitForSeconds(4);
        Debug.Log("cn: " + CountPing.inst.getAvgPingTime("cn"));
        Debug.Log("am: " + CountPing.inst.getAvgPingTime("am"));

        StartCoroutine(printAvgTime());
    }

    private void Start()
    {
        // Starts the per-frame loop that runs delayed test callbacks.
        StartCoroutine(CorStart());
    }

    private IEnumerator CorStart()
    {
        while (true)
        {
            UpdateIgnoreTimeScale();
            // Yielding 0 resumes the loop on the next frame.
            yield return 0;
        }
    }

    /// <summary>
    /// Two maps sharing the same UUID keys: start tick and callback for each delayed item.
    /// </summary>
    Dictionary<string, float> _dicDelayBeginTime = new Dictionary<string, float>();
    Dictionary<string, WMCallBackVoid> _dicDelayCallback = new Dictionary<string, WMCallBackVoid>();
    private void DelayCallback(WMCallBackVoid callback)
    {
        // A fresh UUID keeps separate delays from overwriting each other.
        string id = WMUtils.UUID();
        float time = WMUtils.Tick;

        _dicDelayBeginTime[id] = time;
        _dicDelayCallback[id] = callback;
    }

    /// <summary>
    /// Runs each frame; a callback is due once WMUtils.Tick has moved _testDelay*1000 past its
    /// start, so a 0.5 s delay needs 500.
    /// </summary>
    private void UpdateIgnoreTimeScale()
    {
        if (_dicDelayBeginTime.Count > 0)
        {
            float curTime = WMUtils.Tick;
            // Due ids are collected first, because changing _dicDelayBeginTime while enumerating
            // it would throw.
            List<string> removeList = new List<string>();

            foreach (var item in _dicDelayBeginTime)
            {
                if (curTime - item.Value >= _testDelay*1000)
                {
                    removeList.Add(item.Key);
                }
            }

            for(int i=0;i<removeList.Count;i++)
            {
                try
                {
                    // Exceptions from a callback are logged, and its entries are removed either
                    // way so it never runs twice.
                    _dicDelayCallback[removeList[i]]();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                }

                _dicDelayBeginTime.Remove(removeList[i]);
                _dicDelayCallback.Remove(removeList[i]);
            }
        }
    }
}
