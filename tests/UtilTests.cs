/*
 * Tests the static helper classes for INI parsing, time formatting, general utilities, object
 * pools, built-in text, platform flags, JSON and zlib string compression. Each test feeds fixed
 * inputs and compares exact outputs, so the expected strings document the formats produced.
 */
using System;
using System.Collections.Generic;
using ComponentAce.Compression.Libs.zlib;
using Stringcp.Compress;
using UnityEngine;
using Xunit;

public class UtilTests : EngineTest
{
    [Fact]
    public void IniTextIsReadIntoSections()
    {
        // The input mixes CRLF and LF endings, comments, trailing comments and an equals sign
        // inside a value.
        var ini = WMUtilIni.ReadWholeIni("# top\r\n[net]\r\nhost = 127.0.0.1 # local\r\nurl=a=b\n[net]\nport=1\n\n[ui]\nlang=cn");
        Assert.Equal("1", ini["net"]["port"]);
        Assert.False(ini["net"].ContainsKey("host"));   // a repeated header starts the section again
        Assert.Equal("cn", ini["ui"]["lang"]);
        Assert.Equal("a=b", WMUtilIni.ReadWholeIni("[s]\nurl=a=b")["s"]["url"]);
        // Keys before any header go into the section named by the empty string.
        Assert.Equal("before any section", WMUtilIni.ReadWholeIni("key=before any section")[""]["key"]);
        Assert.Equal("v", WMUtilIni.ReadWholeIni("[s] # note\nk=v")["s"]["k"]);
    }

    [Fact]
    public void TimeStringsAndConversions()
    {
        // Hours do not wrap at a day: 90000 s is 25 whole hours.
        Assert.Equal("25:00:00", WMUtilTime.ConvertToTime(90000));
        Assert.Equal("01:05", WMUtilTime.ConvertToCountTime(65));
        // With both flags set, five seconds gets a zero hour field as well as minutes.
        Assert.Equal("00:00:05", WMUtilTime.ConvertToCountTime(5, true, true));
        // 90061 = 86400 + 3600 + 60 + 1, shown as day, hour and minute, with the single second
        // dropped.
        Assert.Equal("1天1时1分", WMUtilTime.CovertToTimeUnit(90061));
        Assert.Equal("1分1秒", WMUtilTime.CovertToTimeUnit(61));
        Assert.Equal("01:02:05", WMUtilTime.CovertToNumberTime(3725));
        // The simple form leaves out the hour field for 125 s, but shows it once the value reaches
        // an hour, as with 3605 s.
        Assert.Equal("02:05", WMUtilTime.CovertToSimpleNumberTime(125));
        Assert.Equal("01:00:05", WMUtilTime.CovertToSimpleNumberTime(3605));
        // 3723 = 1*3600 + 2*60 + 3.
        Assert.Equal(3723, WMUtilTime.TimeTotimestamp("01:02:03"));
        // In zone +8, 08:00 local on 1970-01-02 is 86400 s after the epoch.
        Assert.Equal(86400, WMUtilTime.TimeUnix(8, "1970-01-02 08:00:00"));
        Assert.Equal("1970-01-01 08:00:00", WMUtilTime.TimeMan(8, 0L));
        // The end bound is inclusive: 200 is inside 100..200, and 201 is not.
        Assert.True(WMUtilTime.IsTimeOn(200, 100, 200));
        Assert.False(WMUtilTime.IsTimeOn(201, 100, 200));
        Assert.Equal(50, WMUtilTime.GetRemainTime(150, 100, 100));
        Assert.True(WMUtilTime.TimeManVerify(WMUtilTime.TimeMan()));
        int zone = (WMUtilTime.GetTimeZone() + 1 + 24) % 24;   // another zone than the machine's
        var inZone = DateTime.ParseExact(WMUtilTime.TimeMan(zone), "yyyy-MM-dd HH:mm:ss", null);
        Assert.InRange((inZone - DateTime.UtcNow.AddHours(zone)).TotalSeconds, -5, 5);
        // A one-digit month fails the verification, while text from TimeMan passes.
        Assert.False(WMUtilTime.TimeManVerify("2019-1-01 00:00:00"));
        // The day index is the local hour count since the epoch divided by 24.
        Assert.Equal((int)((WMUtilTime.TimeUnix() / 3600 + WMUtilTime.GetTimeZone()) / 24), WMUtilTime.GetDayIndex());
    }

    [Fact]
    public void SharedHelpersInWMUtils()
    {
        var list = new List<string> { "a", null, "b", null, "c" };
        WMUtils.RemoveListNullItems(list);
        Assert.Equal(new[] { "a", "b", "c" }, list);
        Assert.Equal("abc", WMUtils.Trunc("abcdef", 3));
        Assert.Equal("a_b_c", WMUtils.ReplaceJsonSpecialChars("a/b'c"));
        Assert.Throws<ArgumentException>(() => WMUtils.ReplaceChars("x", new[] { 'a' }, new char[0]));
        // Each component is rounded: 1.6 to 2, -2.4 to -2, 0.2 to 0.
        Assert.Equal("2;-2;0", WMUtils.Vector3ToString(new Vector3(1.6f, -2.4f, 0.2f)));
        Assert.Equal(new Vector3(1, 2, 3), WMUtils.StringToVector3("1;2;3"));
        // A string with fewer than three parts gives the zero vector.
        Assert.Equal(Vector3.zero, WMUtils.StringToVector3("1;2"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", WMUtils.GetMD5("abc"));
        // An empty input gives an empty string rather than a digest.
        Assert.Equal("", WMUtils.GetMD5(""));
        Assert.Throws<Exception>(() => WMUtils.Assert(false, "boom"));
        WMUtils.Assert(0);
        // The timestamp without the flag is in milliseconds and the default is in seconds. Both
        // agree to within a second.
        Assert.InRange(WMUtils.GetTimeStamp(false) - WMUtils.GetTimeStamp() * 1000, -1000, 1000);
        Assert.Equal("", WMUtils.CreateInstance(typeof(string)));

        var go = new GameObject("holder");
        var group = WMUtils.RequireComponent<CanvasGroup>(go);
        // RequireComponent returns the existing component while it exists, and adds a new one
        // after it is destroyed.
        Assert.Same(group, WMUtils.RequireComponent<CanvasGroup>(go));
        UnityEngine.Object.Destroy(group);
        Assert.NotSame(group, WMUtils.RequireComponent<CanvasGroup>(go));

        var info = WMUtils.DeviceInfo;
        // The device model is the 32-character id returned by WMUtilDeviceId.Get.
        Assert.Equal(32, info.deviceModel.Length);
        Assert.Equal(WMUtilDeviceId.Get(), info.deviceModel);
        Assert.DoesNotContain("/", info.deviceId + info.deviceSystem);

        // On this non-Android host the API level is int.MaxValue, and Android calls throw.
        Assert.Equal(int.MaxValue, WMUtils.AndroidApiLevel);
        Assert.ThrowsAny<Exception>(() => WMUtils.AndroidCall("finish"));
        Assert.ThrowsAny<Exception>(() => WMUtils.AndroidCallStatic("com.example.A", "run"));
    }

    [Fact]
    public void PoolsHandBackWhatWasPut()
    {
        var cache = new WMObjectCache<string>(1);
        Assert.Null(cache.Take());
        cache.Put("a"); cache.Put("b");
        // Putting a second item into the cache of capacity 1 grows it to 2.
        Assert.Equal(2, cache.capacity);
        // Take returns the item put last.
        Assert.Equal("b", cache.Take());
        Assert.Equal(1, cache.count);

        var arrays = new WMObjectArrayCache<string>(4);
        // This call yields a four-slot array and applies the initializer to it.
        var made = arrays.Take(3, a => a[0] = "new", 4);
        Assert.Equal(4, made.Length);
        Assert.Equal("new", made[0]);
        arrays.Put(made);
        // Arrays that are put back are handed out again, including a ten-slot one.
        Assert.Same(made, arrays.Take(4, null, 1));
        var big = new string[10];
        arrays.Put(big);
        Assert.Same(big, arrays.Take(10, null, 0));
        // This Take returns null without running the initializer, since the throwing lambda is
        // never invoked.
        Assert.Null(arrays.Take(1, a => throw new InvalidOperationException(), 0));
    }

    [Fact]
    public void BuiltInTextIsTheChineseTable()
    {
        Assert.Equal("确定", WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.confirm));
        Assert.Equal("是否退出?", WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.exitGameTip));
        Assert.Throws<KeyNotFoundException>(() => WMLanguageBuiltin.GetLoadedString("NO_SUCH_KEY"));
    }

    [Fact]
    public void PlatformIsAStandaloneLinuxPlayer()
    {
        // The test host is expected to be a standalone Linux player that is not IL2CPP and not the
        // editor.
        Assert.Equal(WMOSPlatform.LINUX, WMUtilPlatform.OSPlatform);
        Assert.True(WMUtilPlatform.IsPC);
        Assert.False(WMUtilPlatform.IsMobile || WMUtilPlatform.IsWeb || WMUtilPlatform.IsEditor || WMUtilPlatform.IsIL2CPP);
        // Refreshing the asset database outside the editor returns without throwing.
        WMUtilPlatform.EditorRefreshAssetDatabase();
    }

    [Fact]
    public void JsonRoundTripsNestedValues()
    {
        var text = "{\"a\":[1,2.5,\"x\",[true,null]],\"b\":{\"c\":-3},\"s\":\"引号\\\"\"}";
        var obj = (Dictionary<string, object>)WMJson.Deserialize(text);
        var a = (List<object>)obj["a"];
        // Integers come back as long and fractional numbers as double.
        Assert.Equal(1L, a[0]);
        Assert.Equal(2.5, a[1]);
        Assert.Equal(new List<object> { true, null }, a[3]);
        Assert.Equal(-3L, ((Dictionary<string, object>)obj["b"])["c"]);
        // Serializing the parsed object gives back the exact input text, escaped quote and
        // non-ASCII text included.
        Assert.Equal(text, WMJson.Serialize(obj));
        // The float 0.01 is written as 0.01, and a typed string dictionary is written as an
        // object.
        Assert.Equal("[0.01,{\"k\":\"v\"},3]", WMJson.Serialize(new object[] { 0.01f, new Dictionary<string, string> { { "k", "v" } }, 3 }));
        Assert.ThrowsAny<Exception>(() => WMJson.Deserialize("{broken"));
    }

    [Fact]
    public void ZlibTextRoundTripsAndRefusesOtherData()
    {
        var text = new string('天', 3000) + "end";
        var packed = ZlibCompress.CompressString(text);
        // Three thousand repeats of one character pack into a shorter encoded string.
        Assert.True(packed.Length < text.Length);
        Assert.Equal(text, ZlibCompress.DecompressString(packed));
        // Text that is not base64 and base64 that is not zlib data both raise ZStreamException.
        Assert.Throws<ZStreamException>(() => ZlibCompress.DecompressString("not base64 !"));
        Assert.Throws<ZStreamException>(() => ZlibCompress.DecompressString(Convert.ToBase64String(new byte[] { 1, 2, 3, 4 })));
    }
}
