/*
 * Keeps one TCP connection to a host and port going for Unity code and hands its events to game
 * callbacks on the frame loop. CreateTcpClient attaches the manager to a GameObject, and Init
 * stores wrapped callbacks and starts a connection attempt watched by a timeout coroutine. Network
 * callbacks from EDTcpClient are checked against the current connection id and only queued under a
 * static lock. A per-frame coroutine ticks the client, drains the queues and calls the success,
 * reconnect, failure, disconnect and read callbacks. A failed attempt or a drop schedules
 * delayReconnect, which waits for canReconnct and a short interval and then connects again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EDTcpClientManager : MonoBehaviour
{
    string _id = "";
    string _ip = "";
    int _port;
    EDTcpClient _tcp;
    /// <summary>
    /// Static, so one lock is shared by every manager instance; it guards the four event queues
    /// that the network handlers fill and UpdateIgnoreTimeScale drains.
    /// </summary>
    private static object lock_msg = new object();
    /// <summary>
    /// Global gate for reconnection: while it is false, a pending delayReconnect checks again every
    /// 0.5 s and does not connect.
    /// </summary>
    public static bool canReconnct = true;
    /// <summary>
    /// The returned manager is already connecting, because Init starts the first attempt before
    /// this method returns.
    /// </summary>
    public static EDTcpClientManager CreateTcpClient(GameObject goParent, string id, string ip, int port, WMCallBackVoid onConnectedSuccuss, WMCallBackVoid onDisconnected,
    	WMCallBackVoid onReconnected, CallBackTcpReadData onRead, CallBackTcpReadData onBroadcastRead, CallBackTcpReadData onRequestClient)
    {
        // Without a parent, a new GameObject named after the id is created and kept across scene
        // loads, so the connection outlives scene changes.
        if (goParent == null)
        {
            goParent = new GameObject("EDTcpClientManager:" + id);
            GameObject.DontDestroyOnLoad(goParent);
        }
        EDTcpClientManager manager = WMUtils.RequireComponent<EDTcpClientManager>(goParent);
        manager.Init(id, ip, port, onConnectedSuccuss, onDisconnected, onReconnected, onRead, onBroadcastRead, onRequestClient);
        return manager;
    }
    /// <summary>
    /// Stops both coroutines, drops every callback and queued event, and destroys the client. The
    /// component and its GameObject stay, and _isFirstConnected is reset so a later Init reports a
    /// first connect again.
    /// </summary>
    public void DestroyThis()
    {
        _id = "";
        _ip = "";
        _port = 0;
        _isFirstConnected = true;

        if (_connectTimerCor != null) StopCoroutine(_connectTimerCor);
        if (_reconnectCor != null) StopCoroutine(_reconnectCor);
        _connectTimerCor = null;
        _reconnectCor = null;
        isReConnecting = false;

        ResetCallback();

        // Queued events are thrown away under the lock, so nothing received before teardown is
        // delivered on the next frame.
        lock(lock_msg)
        {
        	_lstConnectSuccussMsgs.Clear();
        	_lstConnectErrorMsgs.Clear();
        	_lstReadMsgs.Clear();
        	_lstDisConnectedMsgs.Clear();
        }

        DestroyTcpClient();
      
    }
    /// <summary>
    /// This calls the disconnect callback directly instead of going through the queue. With the
    /// callbacks from Init that also schedules a reconnect; after DestroyThis the callback is null
    /// and nothing follows.
    /// </summary>
    public void Disconnect()
    {
        DestroyTcpClient();
        
        if(_internalDisconnected != null)
        {
            _internalDisconnected();
        }
        
    }
    void DestroyTcpClient()
    {
        Debug.Log("call DestroyTcpClient");

        if(_tcp != null)
        {
            _tcp.DestroyThis();
            _tcp = null;
        }
    }
    public bool IsConnected
    {
        get { return _tcp != null && _tcp.isConnected; }
    }
    public long ServerTime
    {
    	get
    	{
    		// Reports 0 while no client exists.
    		if (_tcp == null) return 0;
    		return _tcp.ServerTime;
    	}
    }
    /// <summary>
    /// Seconds that delayReconnect waits after canReconnct allows reconnecting.
    /// </summary>
    float reconnectInterval = 1;
    /// <summary>
    /// Decides which callback a success fires: the first success goes to onConnectSuccuss and later
    /// ones go to onReconnected.
    /// </summary>
    bool _isFirstConnected = true;
    /// <summary>
    /// Each user callback is wrapped in a null check, so any of them may be passed as null.
    /// </summary>
    void Init(string id, string ip, int port, WMCallBackVoid onConnectSuccuss, WMCallBackVoid onDisconnected,
    	WMCallBackVoid onReconnected, CallBackTcpReadData onRead, CallBackTcpReadData onBroadcastRead, CallBackTcpReadData onRequestClient)
    {
        _id = id;
        _ip = ip;
        _port = port;
        _beginConnect(
            ()=>{
                if(onConnectSuccuss != null) onConnectSuccuss();
            },
            ()=>{
                if(onReconnected != null) onReconnected();
            },
            ()=>{
                if(onDisconnected != null) onDisconnected();
                _reconnectCor = StartCoroutine(delayReconnect());
            },
            ()=>{
                if(onDisconnected != null) onDisconnected();
                _reconnectCor = StartCoroutine(delayReconnect());
            },
            (TcpReadData readData)=>{
                if(onRead != null) onRead(readData);
            },
            (TcpReadData readData)=>{
                if(onBroadcastRead != null) onBroadcastRead(readData);
            },
            (TcpReadData readData)=>{
                if(onRequestClient != null) onRequestClient(readData);
            }
            );
    }
    bool isReConnecting = false;
    Coroutine _reconnectCor;
    /// <summary>
    /// The isReConnecting flag lets only one wait run at a time. After the gate opens and the
    /// interval passes, a new attempt starts with the callbacks already stored.
    /// </summary>
    IEnumerator delayReconnect()
    {
        if (isReConnecting == true)
        {
            Debug.LogError("严重错误! 正在重连！");
            yield break;
        }
        
        Debug.LogError(reconnectInterval + "秒后重新连接...");
        isReConnecting = true;
        // While canReconnct stays false the loop keeps holding the retry; if it is already true
        // the loop exits at once and the total wait is the 1 s interval.
        while(true)
        {
            if (canReconnct == true) break;
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(reconnectInterval);
        // Cleared before the new attempt, so a failure of that attempt can schedule the next
        // retry.
        isReConnecting = false;
        BeginConnectWithTimeout();
    }
    void ResetCallback()
    {
        _internalConnectSuccuss = null;
        _internalReConnectedSuccuss = null;
        _internalConnectFail = null;
        _internalDisconnected = null;
        _internalRead = null;
        _internalBroadcastRead = null;
        _internalRequestClientRead = null;
    }
    WMCallBackVoid _internalConnectSuccuss;
    WMCallBackVoid _internalReConnectedSuccuss;
    WMCallBackVoid _internalConnectFail;
    WMCallBackVoid _internalDisconnected;

    CallBackTcpReadData _internalRead;
    CallBackTcpReadData _internalBroadcastRead;
    CallBackTcpReadData _internalRequestClientRead;

    /// <summary>
    /// Stores the callbacks that the frame loop dispatches to; they stay set across reconnects
    /// until ResetCallback clears them.
    /// </summary>
    void _beginConnect(WMCallBackVoid internalConnectSuccuss,WMCallBackVoid internalReConnectedSuccuss, WMCallBackVoid internalConnectFail, WMCallBackVoid internalDisconnected,
        CallBackTcpReadData internalRead, CallBackTcpReadData internalBroadcastRead, CallBackTcpReadData internalRequestClientRead)
    {
        _internalConnectSuccuss = internalConnectSuccuss;
        _internalReConnectedSuccuss = internalReConnectedSuccuss;
        _internalConnectFail = internalConnectFail;
        _internalDisconnected = internalDisconnected;

        _internalRead = internalRead;
        _internalBroadcastRead = internalBroadcastRead;
        _internalRequestClientRead = internalRequestClientRead;
        BeginConnectWithTimeout();

    }
    /// <summary>
    /// Set once the current attempt has a result, real or from the timeout, so only the first
    /// result counts.
    /// </summary>
    bool _haveRecvConnectRst = false;
    /// <summary>
    /// Id of the current attempt; callbacks that carry any other id come from an older attempt and
    /// are dropped.
    /// </summary>
    string _connectionId;
    void BeginConnectWithTimeout()
    {
        _haveRecvConnectRst = false;
        // Reconnects reuse an existing client object; only DestroyTcpClient releases it.
        if(_tcp == null)
            _tcp = new EDTcpClient();
        _connectionId = _tcp.EDBeginConnect(_ip ,_port, (connectionId, succuss) =>
            {
                this.OnConnectRst(connectionId, succuss);
            }, (connectionId, readData) =>
            {
                this.OnRead(connectionId, readData);
            }, (connectionId, errmsg) =>
            {
                this.OnDisConnected(connectionId, errmsg);
            });
        // A timer left from an earlier attempt is stopped so it cannot report a timeout for this
        // one.
        if (_connectTimerCor != null) StopCoroutine(_connectTimerCor);
        _connectTimerCor = StartCoroutine(startConnectTimer(_connectionId));
    }
    Coroutine _connectTimerCor;
    int _connectTimeout = 5;//秒

    /// <summary>
    /// If the connect succeeds after 3 s, the flag is already set at 5 s and the timer just ends.
    /// If nothing arrives by 5 s, it reports a failure, and OnConnectRst ignores a success that
    /// arrives later.
    /// </summary>
    IEnumerator startConnectTimer(string connectionId)
    {
        yield return new WaitForSeconds(_connectTimeout);
        if(_haveRecvConnectRst == true)
        {
            Debug.Log("连接已经响应，删除连接超时计时器，连接ID：" + connectionId);
            yield break;
        }
        _connectTimerCor = null;
        Debug.LogError("EDTcpClientManager: 连接超时，大于" + _connectTimeout + "秒");
        OnConnectRst(connectionId, false);
    }
    /// <summary>
    /// Sends only while the client reports it is connected; otherwise it logs and returns false,
    /// and the message is not kept.
    /// </summary>
    public bool Send(ushort mainCmd,ushort subCmd, object msg)
    {
        if (_tcp != null && _tcp.isConnected == true)
        {
            return _tcp.EDBeginSend(mainCmd,subCmd, msg);
        }
        else
        {
            Debug.LogError("SendString： 未连接");
            return false;
        }
    }
    /// <summary>
    /// Only records the result; the callbacks run later in UpdateIgnoreTimeScale.
    /// </summary>
    void OnConnectRst(string connectionId, bool succuss)
    {
        if(_connectionId != connectionId)
        {
            Debug.LogError("收到网络回调，但不是属于当前连接，忽略！");
            return;
        }
        if(_haveRecvConnectRst == true)
        {
            Debug.LogError("已经处理过连接失败的回调！可能是已经连接超时，超时后才连接成功，忽略！");
            return;
        }
        _haveRecvConnectRst = true;
        lock(lock_msg)
        {
        	if (succuss == true)
        	{
        		// The string content is not used; only whether the queue is non-empty matters.
        		_lstConnectSuccussMsgs.Add("");
        	}
        	else
        	{
        		_lstConnectErrorMsgs.Add("");
        	}
        }
    }
    /// <summary>
    /// Queues the error text, though the drain step only checks that the queue is non-empty.
    /// </summary>
    void OnDisConnected(string connectionId, string errmsg)
    {
        if(_connectionId != connectionId)
        {
            Debug.LogError("收到网络回调，但不是属于当前连接，忽略！");
            return;
        }
        lock(lock_msg)
        {
        	_lstDisConnectedMsgs.Add(errmsg);
        }
    }
    void OnRead(string connectionId, TcpReadData readData)
    {
        if(_connectionId != connectionId)
        {
            Debug.LogError("收到网络回调，但不是属于当前连接，忽略！");
            return;
        }
        lock(lock_msg)
        {
            _lstReadMsgs.Add(readData);
        }
    }
    void Start()
    {
        StartCoroutine(CorStart());
    }
    /// <summary>
    /// Yields one frame per loop, so the client ticks and events are handled once per frame.
    /// </summary>
    IEnumerator CorStart()
    {
        while (true)
        {
            UpdateIgnoreTimeScale();
            yield return 0;
        }
    }
    /// <summary>
    /// Event queues that the network handlers fill and each frame empties; they are read and
    /// written only under lock_msg.
    /// </summary>
    List<string> _lstConnectSuccussMsgs = new List<string>();
    List<string> _lstConnectErrorMsgs = new List<string>();
    List<TcpReadData> _lstReadMsgs = new List<TcpReadData>();
    List<string> _lstDisConnectedMsgs = new List<string>();

    void UpdateIgnoreTimeScale()
    {
        // Passes unscaled elapsed milliseconds, truncated, so a 16.7 ms frame passes 16.
        if(_tcp!=null)
        	_tcp.RunTime((int)(Time.unscaledDeltaTime * 1000));

        // Callbacks run while lock_msg is held, so any queuing from another thread waits until the
        // drain ends.
        lock(lock_msg)
        {
        	// Several successes queued in one frame still produce a single callback, because the
        	// queue is only tested for being non-empty and then cleared.
        	if (_lstConnectSuccussMsgs.Count > 0)
        	{
        		try
        		{
        			if(_isFirstConnected == true)
        			{
        				_isFirstConnected = false;
        				if(_internalConnectSuccuss != null)
        				{
	        				_internalConnectSuccuss();
	        			}
        			}
        			else
        			{
        				if(_internalReConnectedSuccuss != null)
        				{
	        				_internalReConnectedSuccuss();
	        			}
        			}
        			
        		}
        		catch(System.Exception ex)
        		{
        			Debug.LogError("error！ 逻辑处理失败: " + ex);
        		}
        	}
        	// Cleared outside the try, so a throwing callback cannot leave the entry to fire again
        	// on the next frame.
        	_lstConnectSuccussMsgs.Clear();

        	if (_lstConnectErrorMsgs.Count > 0)
        	{
        		try
        		{
        			if(_internalConnectFail != null)
        			{
	        			_internalConnectFail();
	        		}
        		}
        		catch(System.Exception ex)
        		{
        			Debug.LogError("error！ 逻辑处理失败: " + ex);
        		}
        	}
        	_lstConnectErrorMsgs.Clear();

        	if (_lstDisConnectedMsgs.Count > 0)
        	{
        		try
        		{
        			if(_internalDisconnected != null)
        			{
	        			_internalDisconnected();
	        		}
        		}
        		catch(System.Exception ex)
        		{
        			Debug.LogError("error！ 逻辑处理失败: " + ex);
        		}
        	}
        	_lstDisConnectedMsgs.Clear();

            // Reads are dispatched one by one in arrival order, each in its own try, so a throwing
            // handler loses only that message.
            for (int i = 0; i < _lstReadMsgs.Count; ++i)
            {
                try
                {
                    // Main TCP_MAIN_CMD_KN with sub TCP_BROAD_CAST goes to the broadcast callback,
                    // with TCP_REQUEST_CLIENT to the request-client callback, and every other pair
                    // goes to the general read callback.
                    if(_lstReadMsgs[i].mainCmd == TcpDefine.TCP_MAIN_CMD_KN && _lstReadMsgs[i].subCmd == TcpDefine.TCP_BROAD_CAST)
                    {
                        if(_internalBroadcastRead != null)
                        {
                            _internalBroadcastRead(_lstReadMsgs[i]);
                        }
                    }
                    else if(_lstReadMsgs[i].mainCmd == TcpDefine.TCP_MAIN_CMD_KN && _lstReadMsgs[i].subCmd == TcpDefine.TCP_REQUEST_CLIENT)
                    {
                        if(_internalRequestClientRead != null)
                        {
                            _internalRequestClientRead(_lstReadMsgs[i]);
                        }
                    }
                    else
                    {
                        if(_internalRead != null)
                        {
                            _internalRead(_lstReadMsgs[i]);
                        }
                    }
                }
                catch(System.Exception ex)
                {
                    Debug.LogError("error！ 逻辑处理失败: " + ex);
                }
                
            }
            _lstReadMsgs.Clear();
        }
    }
    /// <summary>
    /// Signature shared by the read, broadcast and request-client callbacks.
    /// </summary>
    public delegate void CallBackTcpReadData(TcpReadData sValue);
}
