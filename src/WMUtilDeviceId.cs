/*
 * A stable id of this device: the MD5 of Unity's device identifier, so it is short and free of the
 * characters the server refuses.
 */
using UnityEngine;

public class WMUtilDeviceId
{
    public static string Get()
    {
        return WMUtils.GetMD5(SystemInfo.deviceUniqueIdentifier);
    }
}
