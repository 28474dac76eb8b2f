using static WMUtils;
using UnityEngine;

#if NET_4_6
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
#endif
using System;
using System.Collections.Generic;
using System.IO;
using Encryptspace;

public enum NET_TYPE
{
    TCP = 0,
    HTTP
}

public delegate void OnEDTcpClientConnectRst(string connectionId, bool succuss);

public delegate void OnEDTcpClientDisConnected(string connectionId, string errmsg);

public delegate void OnEDTcpClientRead(string connectionId, TcpReadData readData);

public class RpcCommon
{
    
    public static string COMPRESS_NONE = "none";
    public static string RPC_REQUEST_CLIENT_RESPONSE = "connector.logic_responseServer.on_response";//请求客户端响应，比如私聊消息
    public static string RPC_GET_BUNDLE_INFO = "logon.logic_logon.on_getBundleInfo";//获取资源版本号和下载地址
    public static string RPC_GET_DIC_CONNECTORS = "version.logic_version.on_getDicConnectors";//获取带port的connector
    public static string RPC_PING_HTTP = "connector.logic_responseServer.on_PingByHttp";//验证网络 https -> ws
    //des加密密钥
    private static byte[] Keys = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

    /// <summary>
    /// Des加密
    /// </summary>
    /// <param name="rscBytes">资料</param>
    /// <returns></returns>
    public static Byte[] EDEncrypt(Byte[] rscBytes)
    {
        byte[] rgbKey = Keys;
        byte[] rgbIV = Keys;
        System.Security.Cryptography.DESCryptoServiceProvider dESCryptoServiceProvider = new System.Security.Cryptography.DESCryptoServiceProvider();
        MemoryStream mStream = new MemoryStream();
        System.Security.Cryptography.CryptoStream cStream = new System.Security.Cryptography.CryptoStream(mStream, dESCryptoServiceProvider.CreateEncryptor(rgbKey, rgbIV), System.Security.Cryptography.CryptoStreamMode.Write);
        cStream.Write(rscBytes, 0, rscBytes.Length);
        cStream.FlushFinalBlock();
        return mStream.ToArray();
    }

    /// <summary>
    /// Des解密
    /// </summary>
    /// <param name="encryptBytes"></param>
    /// <returns></returns>
    public static byte[] EDDecrypt(Byte[] encryptBytes)
    {
        byte[] rgbKey = Keys;
        byte[] rgbIV = Keys;
        System.Security.Cryptography.DESCryptoServiceProvider dESCryptoServiceProvider = new System.Security.Cryptography.DESCryptoServiceProvider();
        MemoryStream mStream = new MemoryStream();
        System.Security.Cryptography.CryptoStream cStream = new System.Security.Cryptography.CryptoStream(mStream, dESCryptoServiceProvider.CreateDecryptor(rgbKey, rgbIV), System.Security.Cryptography.CryptoStreamMode.Write);
        cStream.Write(encryptBytes, 0, encryptBytes.Length);
        cStream.FlushFinalBlock();
        return mStream.ToArray();
    }


    /// <summary>
    /// 写byte资料到本地文件
    /// </summary>
    /// <param name="fullLocalPath">本地完整路径</param>
    /// <param name="bytes">要写入的资料</param>
    /// <returns></returns>
    public static string WriteToFile(string fullLocalPath, Byte[] bytes)
    {
        string saveEnd = "";
        try
        {
            using (FileStream fs = new FileStream(fullLocalPath, FileMode.Create))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
            return saveEnd;
        }
        catch (IOException e )
        {
            Debug.LogError("WriteToFile Exception : " + e.Message);
            return e.Message;
        }
    }


    public struct ConnectorAddress
    {
        public string host;
        public int tcpPort;
        public int webPort;
        public int sslPort;

        public void init()
        {
            host = "0.0.0.0";
            tcpPort = 0;
            webPort = 0;
            sslPort = 0;
        }
    }

    public delegate void WMCallBackCommon(string err, object obj);

    public delegate void CallbackObjectAndCallBackCommon(object obj, WMCallBackCommon callback);

    public delegate void CallBackConnect(string ConHost, int ConTcpPort, int ConHttp, int ConHttps);

    public delegate void CallBackGate(ConnData data);

    public delegate void callBackSetNetProgress(float progress, string text);

    public delegate void callBackVersionConnector(Dictionary<string, RpcCommon.ConnectorAddress> dicVersion);//登陆之前获取Connector 带port

    public delegate void CallBackSpecialError(string code, string defaultMsg);
}
