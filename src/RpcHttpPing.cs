/*
 * Picks the connector line with the lowest measured HTTP round trip. PingHttpWay stores the
 * addresses and callbacks in static fields and starts one PingHttpLine coroutine per line, plus
 * watch. Each PingHttpLine sends TotalPingTimes pings, IntervalTimes apart, and fast replies add
 * their elapsed time to that line's list. watch waits until every line is marked done or its own
 * limit expires. It then trims extremes, drops slow samples, averages each line and reports the
 * lowest through _cbSuccess, or reports _cbError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RpcHttpPing : MonoBehaviour
{
    /// <summary>
    /// Creates a GameObject with this component on first access so the coroutines have a
    /// MonoBehaviour to run on; later calls reuse _inst.
    /// </summary>
    public static RpcHttpPing inst
    {
        get {
            if (_inst == null)
            {
                GameObject go = new GameObject("RpcHttpPing");
                _inst = go.AddComponent<RpcHttpPing>();
            }
            return _inst;
        }
    }

    //调整几个关键数据
    public static Dictionary<string, string> dicPingStates = new Dictionary<string, string>();
    public static Dictionary<string, List<long>> dicListPingHttps = new Dictionary<string, List<long>>();

    //1. 对每条线路连续 PingHttp 6 次
    static int TotalPingTimes = 6;
    //2. 连续请求 Ping 每次的间隔
    static float IntervalTimes = 1f;
    //3. 没有数据报相应的超时 1 秒
    static int TimeOut = 1000;

    //4. 筛选ping最低值线路， 最高值的线路舍弃的个数 （前 N 个最大值）
    static int frontDeleteCount = 1;
    //5. 筛选ping最低值线路， 最低值的线路舍弃的个数 （后 N 个最小值）
    static int tailDeleteCount = 1;

    /// <summary>
    /// These are static, so a new PingHttpWay call replaces the addresses and callbacks that a run
    /// still in progress will use.
    /// </summary>
    static Dictionary<string, RpcCommon.ConnectorAddress> _dicCon = new Dictionary<string, RpcCommon.ConnectorAddress>();
    static RpcCommon.callBackSetNetProgress _setNetProgress = null;
    static RpcCommon.CallBackConnect _cbSuccess;
    static WMCallBackString _cbError;

    static RpcHttpPing _inst = null;
    /// <summary>
    /// The setters write static tuning fields, so a change affects every instance and all later
    /// pings and trimming.
    /// </summary>
    public int _TotalPingTimes { set { TotalPingTimes = value; } }
    public float _IntervalTimes { set { IntervalTimes = value; } }
    public int _TimeOut { set { TimeOut = value; } }
    public int _frontDeleteCount { set { frontDeleteCount = value; } }
    public int _tailDeleteCount { set { tailDeleteCount = value; } }

    IEnumerator PingHttpLine(string httpHost, int httpPort, string device)
    {
        _setNetProgress(0.52f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.startCheckingEachLine));

        dicListPingHttps[device].Clear();
        int alreadyPingTimes = 0;

        while (alreadyPingTimes < TotalPingTimes)
        {
            // The start time is taken before sending and the request is not awaited, so pings go
            // out every IntervalTimes even if earlier replies are still pending.
            httpPing(WMUtils.GetTimeStamp(false), httpHost, httpPort, device);
            yield return new WaitForSeconds(IntervalTimes);
            alreadyPingTimes++;
        }
        // The line is marked done once its last request is sent; that reply may still be pending.
        dicPingStates[device] = "true";
        _setNetProgress(0.55f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.thisLineChecked));
    }

    

    private static void httpPing(long beginTimeStamp, string httpHost, int httpPort, string device)
    {
        _setNetProgress(0.53f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.checkingLine));
        RpcClient.inst.RpcHttpWithOutInit(httpHost, httpPort, RpcCommon.RPC_PING_HTTP, null, true,false, (object rst) =>
        {
            long endTimeStamp = WMUtils.GetTimeStamp(false);
            // Only replies faster than TimeOut become samples. Slow replies and failures add
            // nothing, so a line can end with fewer than TotalPingTimes values, or none.
            if (endTimeStamp - beginTimeStamp < TimeOut)
            {
                dicListPingHttps[device].Add(endTimeStamp - beginTimeStamp);
                DebugHelper.LogColor("httpPing(" + device + ") (" + httpHost + ") 成功", Color.green);
            }
            else
            {
                DebugHelper.LogColor("httpPing(" + device + ") (" + httpHost + ") 成功,但是超时", Color.yellow);
            }
        }, err =>
        {
            _setNetProgress(0.53f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.aLineWithSomeProblem));
            Debug.LogError("httpPing(" + device + ") (" + httpHost + ") (" + httpPort + ")失败err:" + WMJson.Serialize(err));
        }
        );
    }

    public void PingHttpWay(Dictionary<string, RpcCommon.ConnectorAddress> dicCon, RpcCommon.callBackSetNetProgress setNetProgress
        , RpcCommon.CallBackConnect cbSuccess, WMCallBackString cbError)
    {
        _dicCon = dicCon;
        // Clearing the shared tables keeps samples from an earlier run out of this one.
        dicPingStates.Clear();
        dicListPingHttps.Clear();
        _cbSuccess = cbSuccess;
        _cbError = cbError;
        _setNetProgress = setNetProgress;
        _setNetProgress(0.5f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.startCheckingAllLine));

        foreach (KeyValuePair<string, RpcCommon.ConnectorAddress> kvp in dicCon)
        {
            // With exactly one line, it is reported through cbSuccess at once. No ping is sent and
            // watch never starts.
            if (dicCon.Count == 1)
            {
                DebugHelper.LogColor("只有一条线路， 不PING直接返回:" + kvp.Value.host, Color.green);
                cbSuccess(kvp.Value.host, kvp.Value.tcpPort, kvp.Value.webPort, kvp.Value.sslPort);
                return;
            }
            DebugHelper.LogColor("httpPing Con:" + kvp.Value.host, Color.green);

            dicPingStates[kvp.Key] = "false";
            dicListPingHttps[kvp.Key] = new List<long>();
            StartCoroutine(PingHttpLine(kvp.Value.host, kvp.Value.webPort, kvp.Key));
        }
        // With an empty dicCon, no line coroutine starts. watch then counts zero lines, exits
        // after one wait and reports no usable line through _cbError.
        StartCoroutine(watch());
    }

    IEnumerator watch()
    {
        int totalPing = dicPingStates.Count;
        int alreadyOver = 0;

        // Each pass counts finished lines, waits one second and decrements this value. If a line
        // never finishes, the loop breaks after 16 passes, about 16 seconds.
        int intervalTime = 15;//watch-function 运行时间差不多为 watchpinghttp 的2倍多多
        bool timeOutReached = false;

        do
        {
            //每次进来都重新判断，不要用break 跳出循环
            alreadyOver = 0;
            foreach (KeyValuePair<string, string> kvp in dicPingStates)
            {
                if (kvp.Value == "true")
                {
                    alreadyOver++;
                }
            }
            yield return new WaitForSeconds(1f);
            intervalTime--;

            if (intervalTime < 0)
            {
                Debug.LogError("watchPingHttpIsOver 超时");
                timeOutReached = true;
                break;
            }
        } while (alreadyOver != totalPing);

        if (!timeOutReached)
        {
            DebugHelper.LogColor("所有线路ping完毕", Color.green);
        }
        _setNetProgress(0.56f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.allLineChecked));


        DebugHelper.LogColor("获取最佳connector : 筛选线路：" + WMJson.Serialize(dicListPingHttps), Color.green);
        _setNetProgress(0.57f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.startLineScreening));
        // Trimming runs before the TimeOut filter. With the default counts, sorted
        // [35,40,45,50,60,90] becomes [40,45,50,60].
        SortToDeleteMaxAndMin(frontDeleteCount, tailDeleteCount);
        deleteOverTimePing();

        //开始计算avg
        Dictionary<string, long> dicavg = new Dictionary<string, long>();
        DebugHelper.LogColor("获取最佳connector :计算avg ping 值。", Color.green);
        foreach (KeyValuePair<string, List<long>> kvp in dicListPingHttps)
        {
            if (kvp.Value.Count == 0)
            {
                continue;
            }

            long allPing = 0;
            foreach (long val in kvp.Value)
            {
                allPing += val;
            }
            // Integer division truncates: [40,45,50,60] sums to 195 and averages 48.
            dicavg[kvp.Key] = allPing / kvp.Value.Count;
        }

        if (dicavg.Count == 0)
        {
            DebugHelper.LogColor("当前无可用线路，重启httpPing", Color.green);
            _cbError("当前无可用线路，重启httpPing");
            yield break;
        }

        DebugHelper.LogColor("线路avg ping 值为: " + WMJson.Serialize(dicavg), Color.green);


        string miniAvgKey = "";
        long miniAvgNum = 0;
        foreach (KeyValuePair<string, long> kvp in dicavg)
        {
            if (miniAvgKey == "")
            {
                miniAvgNum = kvp.Value;
                miniAvgKey = kvp.Key;
            }

            // Using >= means that, on equal averages, the line enumerated later wins.
            if (miniAvgNum >= kvp.Value)
            {
                miniAvgNum = kvp.Value;
                miniAvgKey = kvp.Key;
            }
        }

        DebugHelper.LogColor("获取最佳connector :选出最小 avg ping 线路key :" + miniAvgKey, Color.green);
        _setNetProgress(0.6f, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.lineScreenCompleted));
        if (miniAvgKey != "")
        {
            RpcCommon.ConnectorAddress addr = _dicCon[miniAvgKey];
            _cbSuccess(addr.host, addr.tcpPort, addr.webPort, addr.sslPort);
            DebugHelper.LogColor("HttpPing获得最优线路 host:" + addr.host + " tcp:" + addr.tcpPort + " web:" 
                + addr.webPort + " ssl" + addr.sslPort, Color.green);
        }
        else
        {
            Debug.LogError("miniAvgKey 为空");
            _cbError("没有找到延迟合适的Connector");
        }
    }

    /// <summary>
    /// /仅取得avg中最好的几个值
    /// </summary>
    /// <param name="MaxNumber"></param>
    /// <param name="MiniNumber"></param>
    static void SortToDeleteMaxAndMin(int MaxNumber, int MiniNumber)
    {
        DebugHelper.LogColor("获取最佳connector :执行到筛选去除极值。", Color.green);
        // If the two counts together reach TotalPingTimes, no line is trimmed and an error is
        // logged; with 6 pings, 3 and 3 trigger this.
        if (MaxNumber + MiniNumber >= TotalPingTimes)
        {
            Debug.LogError("获取最优线路，筛选ping值时，去除极值出错。去除个数超过总个数半数。无效 MaxNumber 参数传入");
            return;
        }

        foreach (KeyValuePair<string, List<long>> kvp in dicListPingHttps)
        {
            //每个线路能Response数为多少。
            if (MaxNumber + MiniNumber >= kvp.Value.Count)
            {
                continue;
            }
            kvp.Value.Sort();
            //连续删除N个数据(最大值)
            for (int i = 0; i < MaxNumber; i++)
            {
                // After the ascending sort the largest values sit at the end, so MaxNumber removes
                // from the tail and MiniNumber from the head.
                kvp.Value.RemoveAt(kvp.Value.Count - 1);
            }
            //连续删除N个数据(最小值)
            for (int i = 0; i < MiniNumber; i++)
            {
                kvp.Value.RemoveAt(0);
            }

        }

        DebugHelper.LogColor("去除(" + MaxNumber + ")个极大值 和 ("+ MiniNumber + ")个极小值的条线路ping值为:" + WMJson.Serialize(dicListPingHttps), Color.green);
    }

    static void deleteOverTimePing()
    {
        //删除超时ping值
        foreach (KeyValuePair<string, List<long>> kvp in dicListPingHttps)
        {
            // Keeps samples strictly below TimeOut and refills the same list, so the dictionary
            // itself is not modified while it is enumerated.
            List<long> inTimePings = new List<long>();
            foreach (long val in kvp.Value)
            {
                if (val < TimeOut)
                {
                    inTimePings.Add(val);
                }
            }
            kvp.Value.Clear();
            kvp.Value.AddRange(inTimePings);
        }

        DebugHelper.LogColor("删除过期ping值之后:" + WMJson.Serialize(dicListPingHttps), Color.green);
    }
}
