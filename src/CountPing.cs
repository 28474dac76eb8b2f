/*
 * Periodically pings each connector host and keeps a bounded history of round-trip times per area.
 * init resolves each host to its first DNS address and starts one self-rescheduling StartPing
 * coroutine per resolved area. Each cycle runs countPing, which polls a Unity Ping until it
 * finishes or times out, then records a PingData and trims the queue. After each sample it passes
 * the latest-per-area dictionary to the callback. getAvgPingTime averages the stored non-timeout
 * samples. The instance is created lazily on a GameObject kept across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using static RpcCommon;

public class PingData {
    public int time;
    public long pingTime;
    public bool isTimeOut;
}

public class CountPing : MonoBehaviour {
    private Dictionary<string, ConnectorAddress> m_dicCon = new Dictionary<string, ConnectorAddress>();
    /// <summary>
    /// Per-area sample history, oldest first, trimmed to m_maxQueueCount after each enqueue.
    /// </summary>
    private Dictionary<string, Queue<PingData>> m_areaData = new Dictionary<string, Queue<PingData>>();
    /// <summary>
    /// Holds only the newest sample per area; the same dictionary instance is handed to every
    /// callback.
    /// </summary>
    private Dictionary<string, PingData> m_nowPingData = new Dictionary<string, PingData>();

    private float m_timeOut;
    private float m_IntervalTime;
    private int m_maxQueueCount;

    public System.Action<Dictionary<string, PingData>> callback_getNowPingData = null;
    public int m_ConnectorCount = 0; // 总的节点个数

    public Dictionary<string, ConnectorAddress> getDicCon {
        get {
            return m_dicCon;
        }
    }

    private static CountPing _inst;
    public static CountPing inst {
        get {
            if( _inst == null ) {
                GameObject obj = new GameObject( "CountPing" );
                _inst = obj.AddComponent<CountPing>();
                DontDestroyOnLoad( obj );
            }
            return _inst;
        }
    }

    /// <summary>
    /// intervalTime and timeOut are treated as seconds, because they feed WaitForSeconds and the
    /// 0.1-second countdown.
    /// </summary>
    public void init(Dictionary<string, ConnectorAddress> dicCon, int maxQueueCount, int intervalTime, int timeOut) {
        m_maxQueueCount = maxQueueCount;
        m_dicCon = dicCon;
        m_ConnectorCount = dicCon.Count;
        m_timeOut = timeOut;
        m_IntervalTime = intervalTime;

        foreach( var item in m_dicCon ) {
            // The queue is created before DNS lookup, so an unresolvable host yields -1 from
            // getAvgPingTime rather than the missing-area error.
            m_areaData[item.Key] = new Queue<PingData>();

            System.Net.IPAddress[] ips;
            try {
                ips = System.Net.Dns.GetHostAddresses( item.Value.host );
            } catch( System.Net.Sockets.SocketException ) {
                ips = new System.Net.IPAddress[0];
            }
            string ip = null;

            // Only the first resolved address is pinged.
            foreach( var address in ips ) {
                ip = address.ToString();
                break;
            }

            if( ip == null ) {
                Debug.LogWarning( "dns解析失败，host：" + item.Value.host );
            } else {
                StartCoroutine( StartPing( item.Key, ip ) );
            }
        }
    }

    // 计算当前ping
    IEnumerator countPing( string area, string ip ) {
        Ping ping = new Ping( ip );
        PingData pingData = new PingData();
        pingData.pingTime = RpcClient.inst.ServerTime;
        float remainTimeOut = m_timeOut;

        // 每0.1秒，看看ping对象isDone属性是不是完成状态，完成状态赋值，如果超时还没有完成赋-1
        while( true ) {
            yield return new WaitForSeconds( 0.1f );
            // With timeOut 2, the loop runs for about 20 polls (roughly 2 seconds) before the
            // sample is recorded as a timeout with time -1.
            remainTimeOut -= 0.1f;
            if( ping.isDone ) {
                pingData.time = ping.time;
                pingData.isTimeOut = false;
                break;
            }

            if( remainTimeOut < 0 ) {
                pingData.time = -1;
                pingData.isTimeOut = true;
                break;
            }
        }
        ping.DestroyPing();
        // 将pingTime加入队列
        m_areaData[area].Enqueue( pingData );

        // 加入最新的pingData
        m_nowPingData[area] = pingData;

        // With maxQueueCount 10, an eleventh sample pushes out the oldest, leaving the newest 10.
        if( m_areaData[area].Count > m_maxQueueCount )
            m_areaData[area].Dequeue();

        // 回调
        if( callback_getNowPingData != null )
            callback_getNowPingData( m_nowPingData );
    }

    // 开始ping
    IEnumerator StartPing( string area, string ip ) {
        // The measurement runs as a separate coroutine, so pings start every interval; if timeOut
        // exceeds the interval, several pings to one area overlap.
        StartCoroutine( countPing( area, ip ) );
        yield return new WaitForSeconds( m_IntervalTime );
        StartCoroutine( StartPing( area, ip ) );
    }

    public float getAvgPingTime( string area ) {
        if( !m_areaData.ContainsKey( area ) ) {
            Debug.LogError( "不存在地区 (" + area + ")的数据" );
            return -1;
        }

        // 超时的ping（time为-1）不计入平均值；没有有效数据时返回-1
        float sumPingTime = 0;
        int count = 0;
        foreach( var item in m_areaData[area] ) {
            if( item.isTimeOut ) continue;
            sumPingTime += item.time;
            count++;
        }

        // Samples 30, timeout and 50 average to 40.
        return count > 0 ? sumPingTime / count : -1;
    }
}
