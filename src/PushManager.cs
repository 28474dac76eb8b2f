/*
 * Asks the current Unity Android activity to run its RestartService method, passing push host,
 * port, device id and logon command packed into one string.
 */
using System;
using UnityEngine;

public class PushManager
{
    public static void RestartService(string pushHost, int pushPort, string rpcCmdLogon)
    {
        // Builds comma-separated key:value pairs; for example, port 9000 appears as "port:9000".
        string param = string.Format("ip:{0},port:{1},deviceId:{2},rpcCmdLogon:{3}", pushHost, pushPort, WMUtils.DeviceInfo.deviceId, rpcCmdLogon);
        try
        {
            Debug.Log("call RestartService");
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//程序入口
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");//当前Activity
            jo.Call("RestartService", param);                   //函数名及参数
        }
        catch (Exception ex)
        {
            // Any failure of the Java call is logged and not rethrown, so callers get no error.
            Debug.LogError(ex.ToString());
        }
    }
}
