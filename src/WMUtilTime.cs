/*
 * Turns second counts into clock-style or unit-labelled strings, and converts between Unix
 * timestamps, day numbers and "yyyy-MM-dd HH:mm:ss" strings using whole-hour time zone offsets.
 * Every member is static and independent of the others except along one chain. GetTimeZone reads
 * the machine's current UTC offset. TimeUnix uses it to shift the epoch count, TimeMan adds that
 * count back onto a 1970 base whose hour is the offset, and the day-index and seconds-of-day
 * methods add the offset before dividing. Date strings can be shape-checked with TimeManVerify
 * before TimeUnix(int, string) parses them.
 */
using System;
using UnityEngine;



public class WMUtilTime
{
    /// <summary>
    /// Holds no state; all members are static.
    /// </summary>
    public WMUtilTime()
    {
    }
    /// <summary>
    /// 输入秒转换如 1:00
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string ConvertToCountTime(int seconds, bool mustHour = false, bool mustMinutes = false)
    {
        int hour = seconds / 3600;                      // 时
        int minute = (seconds % 3600) / 60;             // 分
        int second = seconds % 60;                      // 秒

        string sHour = "";
        string sMinutes = "";
        string sSecond;
        // 时:分:秒
        if (hour > 0)
        {
            // The "00" format pads to at least two digits but never truncates, so 100 hours prints
            // as "100:".
            sHour = hour.ToString("00") + ":";
        }
        else if (mustHour)
        {
            sHour = "00:";
        }
        // Minutes are shown whenever hours are, even at zero, so 3605 gives "01:00:05", while 5
        // with no flags gives just "05".
        if (hour > 0 || minute > 0)
        {
            sMinutes = minute.ToString("00") + ":";
        }
        else if (mustMinutes)
        {
            sMinutes = "00:";
        }
        sSecond = second.ToString("00");
        return sHour  + sMinutes  + sSecond ;
    }
    #region Time时间
    /// <summary>
    /// 按本地时区返回当前时间是1970年以来的第几天
    /// </summary>
    /// <returns></returns>
    public static int GetDayIndex()
    {
        // Whole hours since the epoch plus the local offset, divided by 24, count local days;
        // e.g., timestamp 57600 with offset 8 gives (16 + 8) / 24 = day 1.
        return (int)((TimeUnix() / 3600 + GetTimeZone()) / 24);
    }
    public static int GetDayIndex(int timeUnix)
    {
        // Integer division truncates, so any hour inside a local day maps to that day's index.
        return (timeUnix / 3600 + GetTimeZone()) / 24;
    }
    /// <summary>
    /// 传入时间戳Unix,返回格式2019-01-01 00:00:00里的00:00:00对应的秒数
    /// </summary>
    /// <param name="time">时间戳Unix</param>
    /// <returns></returns>
    public static int GetSeconds(int time)
    {
        // Adds the offset in seconds and keeps the remainder of one day; e.g., time 3600 with
        // offset 8 gives 32400, which is 09:00:00 local.
        return (time + GetTimeZone() * 3600) % 86400;
    }

    /// <summary>
    /// 输入活动开始时间戳Time和活动时长Duration,当前时间戳Time,返回剩余时长
    /// </summary>
    /// <param name="curTime"></param>
    /// <param name="totalTime"></param>
    /// <param name="beginTime"></param>
    /// <returns></returns>
    public static int GetRemainTime(int curTime, int totalTime, int beginTime)
    {
        // Elapsed time is subtracted from the duration and clamped at zero; e.g., begin 1000,
        // total 600, now 1300 gives 300, and any now from 1600 on gives 0.
        int remain = totalTime - (curTime - beginTime);
        remain = remain < 0 ? 0 : remain;
        return remain;
    }


    /// <summary>
    /// 获取当前本地时间的毫秒数
    /// </summary>
    /// <returns>返回毫秒数的绝对值,从公元1年开始计数</returns>
    public static long TickMS()
    {
        DateTime dt = System.DateTime.Now;
        // DateTime ticks are 100 ns, so dividing by 10,000 gives milliseconds.
        return dt.Ticks / TimeSpan.TicksPerMillisecond;// 取得毫秒数时间  
    }
    /// <summary>
    /// 获取当前本地时间的微秒数
    /// </summary>
    /// <returns></returns>
    public static long TickMM()
    {
        DateTime dt = System.DateTime.Now;
        // Ten ticks make one microsecond.
        return dt.Ticks / 10;// 取得微秒数时间  
    }

    public static int GetTimeZone()
    {
        DateTime now = System.DateTime.Now;
        // TimeSpan.Hours is only the hour component, so an offset of +05:30 yields 5 and the
        // minutes are dropped.
        return System.TimeZone.CurrentTimeZone.GetUtcOffset(now).Hours;
    }

    /// <summary>
    /// 当前时间戳Unix
    /// </summary>
    /// <param name="zoneOffset">时区,999代表本地时区</param>
    /// <returns></returns>
    public static long TimeUnix(int zoneOffset = 999)
    {
        if(zoneOffset == 999)
        {
            zoneOffset = GetTimeZone();
        }
        DateTime now = System.DateTime.Now;
        long curTicks = now.Ticks;
        int curZoneTimeOffset = TimeZone.CurrentTimeZone.GetUtcOffset(now).Hours;  // 当前时区的和0区时差 正负8
        // ToLocalTime treats the unspecified-kind epoch as UTC and shifts it to local wall time,
        // so it matches DateTime.Now, which is also local.
        DateTime localZeroTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
        long localZeroTicks = localZeroTime.Ticks;   // 本地时区1970年零点的Ticks
        // Subtracting two local wall-clock values gives seconds since the epoch, and the last term
        // adds (zoneOffset − current offset) hours, which is zero by default; e.g., local +8 with
        // zoneOffset 9 adds 3600.
        return  (curTicks- localZeroTicks) / TimeSpan.TicksPerSecond + (zoneOffset - curZoneTimeOffset) * 3600;
    }

    public static long TimeUnix(int zoneOffset, string timeMan)
    {
        // Expects the exact layout TimeManVerify checks; a missing space or field throws
        // IndexOutOfRangeException, and non-digits make int.Parse throw FormatException.
        string[] strTime = timeMan.Split(' ');
        string[] dateParts = strTime[0].Split('-');
        string[] timeParts = strTime[1].Split(':');
        DateTime targetTime = new System.DateTime(int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]), int.Parse(timeParts[0]), int.Parse(timeParts[1]), int.Parse(timeParts[2]),0);
        long targetTimeTicks = targetTime.Ticks;
        DateTime zoneZeroTime = new System.DateTime(1970, 1, 1, zoneOffset, 0, 0, 0);
        long zoneZeroTimeTicks = zoneZeroTime.Ticks;
        // Reads the string as wall time in zoneOffset by subtracting the epoch taken at that hour;
        // e.g., "1970-01-02 08:00:00" with offset 8 gives 86400. zoneOffset is used as a DateTime
        // hour, so it must lie in 0 to 23 or the constructor throws.
        return (targetTimeTicks - zoneZeroTimeTicks)/ TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// 当前时间字符
    /// </summary>
    /// <param name="format">日期格式</param>
    /// <returns></returns>
    public static string TimeMan(string format = null)
    {
        // Supplies the machine's current offset as the zone.
        return TimeMan(GetTimeZone(), format:format);
    }
    public static string TimeMan(int zoneOffset, string format = null)
    {
        long utcTicks = TimeUnix() * TimeSpan.TicksPerSecond;
        long zoneZeroTicks = new System.DateTime(1970, 1, 1, zoneOffset, 0, 0).Ticks;
        // Adds the Unix seconds onto 1970-01-01 at hour zoneOffset, giving the wall time in
        // that zone.
        DateTime zoneLast = new System.DateTime(zoneZeroTicks + utcTicks);
        if (format == null)
        {
            return zoneLast.ToString("yyyy-MM-dd HH:mm:ss");
        }
        else
        {
            return zoneLast.ToString(format);
        }
    }
    public static string TimeMan(int zoneOffset, long timeUnix, string format = "yyyy-MM-dd HH:mm:ss")
    {
        long utcTicks = timeUnix * TimeSpan.TicksPerSecond;
        long zoneZeroTicks = new System.DateTime(1970, 1, 1, zoneOffset, 0, 0).Ticks;
        DateTime zoneLast = new System.DateTime(zoneZeroTicks + utcTicks);
        // The base already carries the zone hour, so offset 8 with timestamp 0 prints "1970-01-01
        // 08:00:00".
        return zoneLast.ToString(format);
    }
    public static bool TimeManVerify(string timeMan)
    {
        // Checks shape only, meaning part counts and lengths and not digits or ranges, so
        // "2019-13-40 99:99:99" passes; each failure logs an error and returns false.
        string[] strTime = timeMan.Split(' ');
        if(strTime.Length!=2)
        {
            UnityEngine.Debug.LogError("必须用空格分隔为2个字符串");
            return false;
        }
        string[] dateParts = strTime[0].Split('-');
        string[] timeParts = strTime[1].Split(':');
        if(dateParts.Length!=3)
        {
            UnityEngine.Debug.LogError("必须被-号分隔为3个字符串");
            return false;
        }
        if(timeParts.Length!=3)
        {
            UnityEngine.Debug.LogError("必须被:号分隔成3个字符串");
            return false;
        }
        if (dateParts[0].Length!=4|| dateParts[1].Length != 2 || dateParts[2].Length != 2)
        {
            UnityEngine.Debug.LogError("有项目长度不正确");
            return false;
        }
        if (timeParts[0].Length != 2 || timeParts[1].Length != 2 || timeParts[2].Length != 2)
        {
            UnityEngine.Debug.LogError("有项目长度不正确");
            return false;
        }
        return true;
    }
    #endregion

    #region 判断当前时间是否在事件内

    /// <summary>
    /// 事件节点
    /// </summary>
    /// <param name="curTime">当前时间</param>
    /// <param name="beginTime">必须比开始时间大</param>
    /// <param name="endTime">必须比结束时间小</param>
    /// <returns></returns>
    public static bool IsTimeOn(int curTime, int beginTime, int endTime)
    {
        int delta1 = TimeSpacing(beginTime, curTime);
        int delta2 = TimeSpacing(curTime, endTime);
        // TimeSpacing clamps negatives to zero, so delta1 is positive only before beginTime and
        // delta2 only after endTime; both ends are inclusive, e.g., begin 100 and end 200 accept
        // 100 and 200 but reject 201.
        if (delta1 > 0 || delta2 > 0)
        {
            return false;
        }
        return true;
    }
    public static int TimeSpacing(int laterTime, int beforeTime)
    {
        // Returns laterTime − beforeTime, or 0 when that difference is negative.
        int delta = laterTime - beforeTime;
        delta = delta < 0 ? 0 : delta;
        return delta;
    }
    #endregion
    #region 秒转时间
    public static string ConvertToTime(int seconds)
    {
        int hour = seconds / 3600;                      // 时
        int minute = (seconds % 3600) / 60;             // 分
        int second = seconds % 60;                      // 秒

        // Hours are not folded into days, so 90000 gives "25:00:00".
        string sHour = hour.ToString("00");
        string sMinutes = minute.ToString("00");
        string sSecond = second.ToString("00");

        // 时:分:秒
        return sHour + ":" + sMinutes + ":" + sSecond;
    }

    public static string CovertToTimeUnit(int seconds)
    {
        string[] timeUnit = new string[] { "天", "时", "分", "秒" };
        // Each field is taken from the total with its own modulus; e.g., 90061 gives day 1, hour
        // 1, minute 1 and second 1.
        int day = seconds / (3600 * 24);
        int hour = seconds / 3600 % 24;
        int minute = (seconds % 3600) / 60;
        int second = seconds % 60;

        string sDay = "";
        string sHour = "";
        string sMinutes = "";
        string sSecond = "";

        if (day > 0)
        {
            sDay = day + timeUnit[0];
        }
        else if (second >= 0)
        {
            // Seconds are appended only when there are no whole days, while hours and minutes
            // appear whenever nonzero, so 90061 gives "1天1时1分", 61 gives "1分1秒" and 0 gives "0秒".
            sSecond = second + timeUnit[3];
        }

        if (hour > 0)
        {
            sHour = hour + timeUnit[1];
        }

        if (minute > 0)
        {
            sMinutes = minute + timeUnit[2];
        }
        return sDay + sHour + sMinutes + sSecond;
    }

    /// <summary>
    /// 秒转换如13:08:06时分秒
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string CovertToNumberTime(int seconds)
    {

        int hour = seconds / 3600;                      // 时
        int minute = (seconds % 3600) / 60;             // 分
        int second = seconds % 60;                      // 秒

        string sHour = hour.ToString();
        string sMinutes = minute.ToString();
        string sSecond = second.ToString();
        // Pads each field by hand to two digits; e.g., 3725 gives "01:02:05".
        if (hour < 10)
            sHour = "0" + sHour;
        if (minute < 10)
            sMinutes = "0" + sMinutes;
        if (second < 10)
            sSecond = "0" + sSecond;

        // 时:分:秒
        return string.Format("{0}:{1}:{2}", sHour, sMinutes, sSecond);
    }

    /// <summary>
    /// 时分秒转换成秒
    /// </summary>
    /// <param name="timeStr"></param>
    /// <returns></returns>
    public static int TimeTotimestamp(string timeStr)
    {
        // Needs at least three colon-separated numbers, and any extra parts are ignored; e.g.,
        // "01:02:03" gives 3 + 120 + 3600 = 3723.
        string[] tArr = timeStr.Split(':');
        var hour = tArr[0];
        var minute = tArr[1];
        var second = tArr[2];
        return int.Parse(second) + int.Parse(minute) * 60 + int.Parse(hour) * 3600;
    }
    /// <summary>
    /// 秒转换如03:08时分秒
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string CovertToSimpleNumberTime(int seconds)
    {
        string result = "";
        int hour = seconds / 3600;                      // 时
        int minute = (seconds % 3600) / 60;             // 分
        int second = seconds % 60;                      // 秒

        string sHour = hour.ToString();
        string sMinutes = minute.ToString();
        string sSecond = second.ToString();
        // Hours are included only when nonzero, minutes when they or the hours are, and seconds
        // always; e.g., 125 gives "02:05", 3605 gives "01:00:05" and 5 gives "05".
        if (hour > 0)
        {
            if (hour < 10)
                sHour = "0" + sHour;
            result = sHour + ":";
        }

        if (minute > 0 || hour > 0)
        {
            if (minute < 10)
            {
                sMinutes = "0" + sMinutes;
            }

            result = result + sMinutes + ":";
        }

        if (second < 10)
            sSecond = "0" + sSecond;
        result += sSecond;
        return result;
    }

    #endregion
}
