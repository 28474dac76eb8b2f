/*
 * Gathers small shared helpers: cached device identity, Android calls through the current Unity
 * activity, list and string utilities, Vector3 text conversion, hashes, stack traces and time
 * stamps. DeviceInfo is built once, on first access, from SystemInfo values passed through
 * ReplaceJsonSpecialChars and Trunc, which share one static string builder. Tick measures from
 * class initialization, and GetTimeStamp measures from the Unix epoch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Net.NetworkInformation;
using UnityEngine.UI;
using System.Reflection;

/// <summary>
/// Plain holder for the three device strings; WMUtils.DeviceInfo fills it once and caches it.
/// </summary>
public class DeviceInfo
{
    public string deviceId;
    public string deviceModel;
    public string deviceSystem;

    public DeviceInfo(string deviceId, string deviceModel, string deviceSystem)
    {
        this.deviceId = deviceId;
        this.deviceModel = deviceModel;
        this.deviceSystem = deviceSystem;
    }
}

public class WMUtils
{
    public static object CreateInstance(Type type)
    {
        // string has no parameterless constructor, so Activator.CreateInstance would throw for it;
        // an empty string is returned instead.
        if (type == typeof(string))
        {
            return "";
        }
        return Activator.CreateInstance(type);
    }

    public static void QuitGame()
    {
        Application.Quit();
    }
    public static int AndroidApiLevel
    {
        get
        {
            // On failure, such as outside Android where the Java class cannot be found, the error
            // is logged and int.MaxValue is returned, so a check such as AndroidApiLevel >= 29
            // passes.
            int res = int.MaxValue;
            try
            {
                using (AndroidJavaClass clz = new AndroidJavaClass("android.os.Build$VERSION"))
                {
                    res = clz.GetStatic<int>("SDK_INT");
                }
            }
            catch (Exception e)
            {

                Debug.LogError(e.ToString());

            }
            return res;
        }
    }

    /// <summary>
    /// 移除List中的Null数据：使用了LIST的RemoveRange，所以是O(n)级别的算法
    /// </summary>
    public static void RemoveListNullItems<T>(List<T> list)
    {
        // Compacts the list in place in one pass, keeping order: each non-null item after the
        // first null moves down into the next free slot, then the tail is cut. For [a, null, b,
        // null, c], b moves to index 1 and c to index 2, and the last two slots are removed,
        // leaving [a, b, c].
        int freeIndex = -1;
        int nullCount = 0;
        for (int i = 0; i < list.Count; i++)
        {
            T item = list[i];
            // For value types T this comparison is never true, so the list is left unchanged.
            if (item == null)
            {
                nullCount++;
                if (freeIndex == -1)
                {
                    freeIndex = i;
                }
                continue;
            }
            if (freeIndex != -1)
            {
                list[freeIndex] = item;
                freeIndex++;
            }
        }
        if (nullCount > 0)
        {
            list.RemoveRange(list.Count - nullCount, nullCount);
        }
    }

    /// <summary>
    /// 如果对象没有对应组件就添加之，如果已经有了，就返回那个组件
    /// </summary>
    public static T RequireComponent<T>(GameObject gameObject) where T : Component
    {
        T c = gameObject.GetComponent<T>();
        // Uses the bool conversion of UnityEngine.Object, so a destroyed component counts as
        // missing and a new one is added.
        if (c)
        {
            return c;
        }
        else
        {
            return gameObject.AddComponent<T>();
        }
    }

    public static string Trunc(string str, int length)
    {
        // A negative length, or a string that is already short enough, is returned unchanged;
        // Trunc("abcdef", 3) gives "abc".
        if (length < 0 || str.Length <= length)
        {
            return str;
        }
        return str.Substring(0, length);
    }

    /// <summary>
    /// Each of these characters is replaced by the character at the same index in _jsonReplaces.
    /// </summary>
    private static char[] _jsonSpecialChars = new char[] { '\'', '\\', '/' };
    private static char[] _jsonReplaces = new char[] { '_', '_', '_' };
    /// <summary>
    /// Every ReplaceChars call shares this builder, so calls must not overlap across threads;
    /// ToString copies the result out before the next call clears it.
    /// </summary>
    private static StringBuilder _replaceBuilder = new StringBuilder();
    public static string ReplaceJsonSpecialChars(string str)
    {
        return ReplaceChars(str, _jsonSpecialChars, _jsonReplaces);
    }

    public static string ReplaceChars(string str, char[] oldValues, char[] newValues)
    {
        // The two arrays pair up by index, and the first matching entry in oldValues wins. null or
        // empty input returns an empty string. With the JSON replacements, a/b'c becomes a_b_c.
        if (newValues.Length != oldValues.Length)
        {
            throw new ArgumentException("length of oldValues and newVaules are not same");
        }
        var sb = _replaceBuilder;
        sb.Length = 0;
        if (!string.IsNullOrEmpty(str))
        {
            sb.Append(str);
        }
        char c;
        for (int i = 0; i < sb.Length; i++)
        {
            c = sb[i];
            for (int j = 0; j < oldValues.Length; j++)
            {
                if (c == oldValues[j])
                {
                    sb[i] = newValues[j];
                    break;
                }
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// 向量的存储格式   x;y;z
    /// </summary>
    /// <param name="v3"></param>
    /// <returns></returns>
    public static string Vector3ToString(Vector3 v3)
    {
        // Components are rounded to whole numbers, so anything below one unit is lost: (1.6, -2.4,
        // 0.2) becomes 2;-2;0.
        return Mathf.RoundToInt(v3.x) + ";" + Mathf.RoundToInt(v3.y) + ";" + Mathf.RoundToInt(v3.z);
    }

    /// <summary>
    /// 将保存的x;y;z转成Vector3
    /// </summary>
    /// <param name="sVector3"></param>
    /// <returns></returns>
    public static Vector3 StringToVector3(string sVector3, string seperator = ";")
    {
        if (string.IsNullOrEmpty(sVector3))
        {
            Debug.LogError("err!");
            return Vector3.zero;
        }
        // Only the first character of seperator is used for splitting. A count other than three
        // parts logs an error and gives Vector3.zero. Parts are parsed with the current culture,
        // and non-numeric parts make Single.Parse throw.
        sVector3 = sVector3.Trim();

        // split
        string[] sArray = sVector3.Split(seperator.ToCharArray()[0]);

        // store as a Vector3
        if (sArray.Length != 3)
        {
            Debug.LogError("ERROR! 坐标错误！需要用英文分号分隔为3个部分，当前坐标:" + sVector3);
            return Vector3.zero;
        }


        var x = Single.Parse(sArray[0]);
        var y = Single.Parse(sArray[1]);
        var z = Single.Parse(sArray[2]);
        return new Vector3(x, y, z);
    }

    public static void Assert(object obj, string errmsg = null)
    {
        // Fails only on null, an empty string or false; other values, such as 0, pass.
        if (obj == null || (obj is string && (string)obj == "") || (obj is bool && (bool)obj == false))
        {
            if (string.IsNullOrEmpty(errmsg)) { errmsg = "WMAssert Error"; }
            throw new Exception("ASSERT ERROR: " + errmsg);
        }
    }

    /// <summary>
    /// 仅仅进行类型转换而已
    /// </summary>
    public static List<T> ToList<T>(IEnumerable<T> ienum)
    {
        var list = new List<T>();
        foreach (var item in ienum)
        {
            list.Add(item);
        }
        return list;
    }

    //获取项目特征值，暂时的应用是获取服务器地址，方便日志上传
    public static string GetProjectKey()
    {
        // The key is the Base64 of the UTF-8 bytes of the process's current directory, so it
        // differs between install locations.
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Directory.GetCurrentDirectory());
        return Convert.ToBase64String(bytes, 0, bytes.Length);
    }

    public static string GetStackTrace()
    {
        System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
        var frames = st.GetFrames();
        string result = "";
        // Frames run innermost first, so the list starts with GetStackTrace itself; entries are
        // joined by a newline and "<- ".
        for (int i = 0; i < frames.Length; ++i)
        {
            var item = frames[i];
            var method = item.GetMethod();

            if (result != "")
            {
                result += "\n<- ";
            }
            result += method.DeclaringType.FullName + "." + method.Name;
        }
        return "stackTrace:" + result;
    }

    public static string UUID()
    {
        return Guid.NewGuid().ToString();
    }

    static DeviceInfo _deviceInfo = null;
    /// <summary>
    /// 要求：1、deviceId一定要长度不超过127，特殊字符不能有*、/等特殊字符，否则php服务器上会报错
    /// 1、deviceModel，一定要加MD5，长度不能过长
    /// 2、system，暂不清楚是否要处理没有特殊字符
    /// </summary>
    /// <value></value>
    public static DeviceInfo DeviceInfo
    {
        get
        {
            if (_deviceInfo == null)
            {
                // deviceId and operatingSystem have single quotes, backslashes and slashes
                // replaced by _ and are cut to 127 characters. The value from WMUtilDeviceId.Get()
                // is stored as deviceModel without that treatment. The object is built on first
                // access and reused afterwards.
                _deviceInfo = new DeviceInfo(Trunc(ReplaceJsonSpecialChars(SystemInfo.deviceUniqueIdentifier), 127), WMUtilDeviceId.Get(), Trunc(ReplaceJsonSpecialChars(SystemInfo.operatingSystem), 127));
            }
            return _deviceInfo;
        }
    }
    public static string GetMD5(string str)
    {
        // null or empty input gives an empty string rather than the digest of zero bytes;
        // otherwise the result is 32 lowercase hex characters.
        if (string.IsNullOrEmpty(str))
        {
            return "";
        }
        var bytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
            sb.Append(bytes[i].ToString("x2"));
        }
        return sb.ToString();
    }

    public static string GetMacAddress()
    {
        NetworkInterface[] netWorkInterfaceArr = NetworkInterface.GetAllNetworkInterfaces();
        PhysicalAddress address;
        foreach (var netWorkInterface in netWorkInterfaceArr)
        {
            address = netWorkInterface.GetPhysicalAddress();
            // Returns the first interface with a non-empty address, in the order the system lists
            // them, or an empty string when none has one.
            if (address.ToString() != "")
            {
                return address.ToString();
            }
        }
        return "";
    }

    /// <summary>
    /// Set when WMUtils is initialized, so Tick counts milliseconds from then. The int cast holds
    /// only up to int.MaxValue milliseconds, about 24.8 days.
    /// </summary>
    private static DateTime _start = DateTime.Now;

    public static int Tick => (int)(DateTime.Now - _start).TotalMilliseconds;

    //处理后的文字由以下组件进行赋值
    //Message/MessageText
    //Alert/Decription
    //Narration/Text
    //String2TlerateCommaMark/Text
    //Book/StoryText
    //DialogTips2/TextContent
    public static string Text(UnityEngine.UI.Text textComponent, string str, bool useHinduNumber = true)
    {
        // Returns str unchanged; textComponent and useHinduNumber are not used.
        return str;//不再对经文进行特效处理，包括数字断行。
    }

    private static AndroidJavaObject _GetCurrentAndroidJavaObject()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Fetches the running activity from Unity's UnityPlayer Java class, which only exists in
        // an Android player.
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jc.Dispose();
        return jo;
    }

    /// <summary>
    /// 调用安卓非静态函数 com.unity3d.player.UnityPlayer
    /// </summary>
    /// <param name="methodName"></param>
    public static void AndroidCall(string methodName, params System.Object[] args)
    {
        Debug.Log("Unity3D  com.unity3d.player.UnityPlayer " + methodName + " calling...");
        AndroidJavaObject jo = _GetCurrentAndroidJavaObject();
        if (jo != null)
        {
            Debug.Log(jo.ToString());
            Debug.Log("Call Unity3D  com.unity3d.player.UnityPlayer " + methodName + " calling...");
            // Invokes an instance method on that activity, passing args through as the Java call's
            // arguments.
            jo.Call(methodName, args);
            jo.Dispose();
        }
    }


    /// <summary>
    /// 调用安卓静态函数
    /// </summary>
    /// <param name="methodName"></param>
    public static void AndroidCallStatic(string className, string methodName, params System.Object[] args)
    {
        Debug.Log("Unity3D  com.example.payment.MainActivity " + methodName + " calling...");
        // The using block releases the Java class reference after the single static call.
        using (AndroidJavaClass jc = new AndroidJavaClass(className))
        {
            jc.CallStatic(methodName, args);
        }
    }
    /// <summary> 
    /// 获取时间戳 
    /// </summary> 
    /// <returns></returns> 
    public static long GetTimeStamp(bool inSeconds = true)
    {
        // Measures from the Unix epoch in UTC. inSeconds true gives whole seconds and false gives
        // milliseconds, with Convert.ToInt64 rounding the fraction to the nearest value.
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long ret;
        if (inSeconds)
            ret = Convert.ToInt64(ts.TotalSeconds);
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds);
        return ret;
    }
}
