/*
 * DES for stored files and records, through RpcCommon's DES and its key.
 */
using System;
using System.Text;

public class WMUtilEncrypt
{
    public static byte[] DESEncrypt(byte[] bytes)
    {
        return RpcCommon.EDEncrypt(bytes);
    }

    public static byte[] DESDecrypt(byte[] bytes)
    {
        return RpcCommon.EDDecrypt(bytes);
    }

    /// <summary>
    /// Text to a stored record, Base64 of the DES bytes of its UTF-8 form, as WMDecrypt reads it.
    /// </summary>
    public static string WMEncrypt(string text)
    {
        return Convert.ToBase64String(DESEncrypt(Encoding.UTF8.GetBytes(text)));
    }

    /// <summary>
    /// A stored record, Base64 of the DES bytes of UTF-8 text, back to its text.
    /// </summary>
    public static string WMDecrypt(string record, bool logError)
    {
        try
        {
            return Encoding.UTF8.GetString(DESDecrypt(Convert.FromBase64String(record)));
        }
        catch (Exception e)
        {
            if (logError) UnityEngine.Debug.LogError("WMDecrypt failed: " + e.Message);
            return "";
        }
    }
}
