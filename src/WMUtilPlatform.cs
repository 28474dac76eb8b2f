using System;
using UnityEngine;

public class WMUtilPlatform
{
    #region Define Region Custom
    public static WMOSPlatform OSPlatform
    {
#if UNITY_WEBGL
        get { return WMOSPlatform.WEB; }
#elif UNITY_IOS
        get { return WMOSPlatform.IOS; }
#elif UNITY_ANDROID || UNITY_PS5
        get { return WMOSPlatform.ANDROID; }
#elif WMPACK_STEAM
        get { return WMOSPlatform.STEAM; }
#elif UNITY_STANDALONE_WIN
        get { return WMOSPlatform.WIN; }
#elif UNITY_STANDALONE_LINUX
        get { return WMOSPlatform.LINUX; }
#elif UNITY_STANDALONE_OSX
        get { return WMOSPlatform.MACOS; }
#else
        get { throw new Exception("No Define!"); }
#endif
    }
    #endregion

    public static bool IsIL2CPP
    {
        get
        {
#if ENABLE_IL2CPP
            return true;
#else
            return false;
#endif
        }
    }

    public static bool IsEditor
    {
        get
        {
#if UNITY_EDITOR
            return true;
#else
            return false;
#endif
        }
    }

    /// <summary>
    /// 是否是PC端
    /// </summary>
    public static bool IsPC { get => OSPlatform == WMOSPlatform.WIN || OSPlatform == WMOSPlatform.LINUX || OSPlatform == WMOSPlatform.MACOS || OSPlatform == WMOSPlatform.STEAM; }

    /// <summary>
    /// 是否是移动端
    /// </summary>
    public static bool IsMobile { get => OSPlatform == WMOSPlatform.ANDROID || OSPlatform == WMOSPlatform.IOS; }

    /// <summary>
    /// 是否是Web端
    /// </summary>
    public static bool IsWeb { get => OSPlatform == WMOSPlatform.WEB; }

    public static void EditorRefreshAssetDatabase()
    {
#if UNITY_EDITOR
        UnityEditor.AssetDatabase.Refresh();
#endif
    }

    public static void EditorSetCookie(string key, string value)
    {
#if UNITY_EDITOR
        UnityEditor.EditorPrefs.SetString(key, value);
#endif
    }
}
