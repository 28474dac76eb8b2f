/*
 * Checks how WMResources loads assets in each bundle mode, and how WMResourcesHelper fills UI
 * components. Every test calls Init, which resets WMResources' private static initialized flag
 * before starting it in the mode under test. Asynchronous and batched loads finish only as frames
 * are advanced with Frames, so assertions compare state before and after given frame counts. Split
 * mode is fed AssetBundles loaded from the directories under tests/Data/Bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// An empty component that exists only to host StartCoroutine.
/// </summary>
public class Runner : MonoBehaviour { }

public class ResourcesTests : EngineTest
{
    static string Bundles { get { return Path.Combine(Repo, "tests/Data/Bundles"); } }

    /// <summary>WMResources keeps its object for the whole game; a test's fresh engine needs a fresh one.</summary>
    static void Init(WMBundleType type, Dictionary<string, AssetBundle> bundles = null)
    {
        // The flag is set back to false through reflection. This also lets
        // EditorAndMiniModesFailAsWritten call Init twice in a row with different modes.
        typeof(WMResources).GetField("_inited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        WMResources.Init(type, bundles);
    }

    [Fact]
    public void FullModeLoadsFromResourcesAndCaches()
    {
        Init(WMBundleType.Full);
        var text = WMResources.Load("Texts/hello.txt") as TextAsset;
        Assert.Equal("hello", text.text);
        // A sync load is cached under its path, so a second Load returns the same object.
        // ClearCache(true) then empties that entry.
        Assert.Same(text, WMResources.loading.GetResourceFromCache("Texts/hello.txt", null));
        Assert.Same(text, WMResources.Load("Texts/hello.txt"));
        WMResources.ClearCache(true);
        Assert.Null(WMResources.loading.GetResourceFromCache("Texts/hello.txt", null));
        Assert.IsType<Texture2D>(WMResources.Load("BuildOut/Textures/bg", typeof(Texture)));
        Assert.Equal(2, WMResources.Load<SpriteAtlas>("SpriteAtlas/icons.spriteatlas").spriteCount);
        // An empty path, "dir/0.png" and a missing asset all return null. Only the missing one is
        // checked for a log line.
        Assert.Null(WMResources.Load(""));
        Assert.Null(WMResources.Load("dir/0.png"));
        Assert.Null(WMResources.Load("Texts/missing"));
        Assert.True(Logged("资源加载失败: Texts/missing"));
    }

    [Fact]
    public void AsyncLoadsFinishOnALaterFrame()
    {
        Init(WMBundleType.Full);
        // The request is not done on the frame it is made, and it counts toward
        // loadingResourcesCount.
        var request = WMResources.LoadAsync("Texts/hello", typeof(TextAsset));
        Assert.False(request.isDone);
        Assert.Equal(1, WMResources.loadingResourcesCount);
        object yielded = null;
        new GameObject("runner").AddComponent<Runner>().StartCoroutine(Wait(request, r => yielded = r.asset));
        Object viaCallback = null;
        WMResources.LoadAsync("BuildOut/Textures/bg", a => viaCallback = a);
        Frames(3);
        Assert.Equal("hello", ((TextAsset)yielded).text);
        Assert.IsType<Texture2D>(viaCallback);
        Assert.Equal(0, WMResources.loadingResourcesCount);
        // Once the asset is cached, a repeat LoadAsync is done at once.
        Assert.True(WMResources.LoadAsync("Texts/hello", typeof(TextAsset)).isDone);
        Assert.Null(WMResources.LoadAsync("0").asset);
        var missing = WMResources.LoadAsync("Texts/missing");
        Frames(2);
        Assert.True(missing.isDone);
        Assert.Null(missing.asset);
    }

    static IEnumerator Wait(WMResourceRequest r, Action<WMResourceRequest> done)
    {
        yield return r;
        done(r);
    }

    [Fact]
    public void BatchedLoadsRunFiveAFrame()
    {
        Init(WMBundleType.Full);
        var got = new List<Object>();
        // Of six requests, five start loading now and the sixth waits for the next frame, hence
        // counts of 5 and then 6.
        for (int i = 0; i < 6; i++) WMResources.LoadBatched<TextAsset>("Texts/hello", false, a => got.Add(a));
        Assert.Equal(5, WMResources.loadingResourcesCount);
        Frames(1);
        Assert.Equal(5, got.Count);
        Frames(1);
        Assert.Equal(6, got.Count);
        WMResources.LoadBatched<TextAsset>("Texts/hello", false, a => got.Add(a));
        Assert.Equal(7, got.Count);   // cached: answered at once
        // FlushBatch releases the pending request for a missing asset, and two frames later it
        // answers.
        WMResources.LoadBatched<TextAsset>("BuildOut/Textures/missing", true, a => got.Add(a));
        WMResources.FlushBatch();
        Frames(2);
        Assert.Equal(8, got.Count);   // a missing asset still answers, with null
        Assert.Null(got[7]);
    }

    [Fact]
    public void SplitModeLoadsFromBundles()
    {
        var bundles = new Dictionary<string, AssetBundle>();
        foreach (var dir in Directory.GetDirectories(Bundles))
        {
            // Each subdirectory is loaded as a bundle and stored under the bundle's own name.
            var b = AssetBundle.LoadFromFile(dir);
            bundles[b.name] = b;
        }
        Init(WMBundleType.Split, bundles);
        Assert.Equal("hello from bundle", ((TextAsset)WMResources.Load("Texts/hello.txt")).text);
        // A leading slash and a path with no extension still resolve when a type is given, but the
        // missing suffix is logged.
        Assert.Equal("hello from bundle", ((TextAsset)WMResources.Load("/Texts/hello", typeof(TextAsset))).text);
        Assert.True(Logged("传入路径没有后缀"));
        Object loaded = null;
        WMResources.LoadAsync("UI/bg.png", typeof(Texture2D), a => loaded = a);
        Frames(2);
        Assert.IsType<Texture2D>(loaded);
        // No loaded bundle holds this path. The sync load returns null and logs, and the async
        // load answers null within the same call, without a frame.
        Assert.Null(WMResources.Load("Sounds/a.wav"));
        Assert.True(Logged("根据文件路径没有找到已加载的ab包"));
        bool answered = false;
        WMResources.LoadAsync("Sounds/a.wav", a => answered = a == null);
        Assert.True(answered);
    }

    [Fact]
    public void EditorAndMiniModesFailAsWritten()
    {
        Init(WMBundleType.AssetDatabase);
        Assert.Equal("ERROR NOT IN EDITOR", Assert.Throws<Exception>(() => WMResources.Load("Texts/hello.txt")).Message);
        Init(WMBundleType.Mini);
        Assert.Throws<NotSupportedException>(() => WMResources.LoadAsync("Texts/hello.txt"));
    }

    [Fact]
    public void HelperFillsImagesFromTexturesAndAtlases()
    {
        Init(WMBundleType.Full);
        var raw = new GameObject("raw").AddComponent<RawImage>();
        // The image starts disabled. After one frame, the helper has set the 4-pixel-wide texture,
        // passed the same texture to the callback, and enabled the image.
        raw.enabled = false;
        Texture got = null;
        WMResourcesHelper.LoadTextureToRawImage(raw, "bg.png", t => got = t);
        Assert.Null(raw.texture);
        Frames(1);
        Assert.Equal(4, raw.texture.width);
        Assert.Same(raw.texture, got);
        Assert.True(raw.enabled);

        var image = new GameObject("image").AddComponent<Image>();
        WMResourcesHelper.LoadSpriteToImage(image, "icons", "star");
        Assert.Equal("star", image.sprite.name);
        var render = new GameObject("render").AddComponent<SpriteRenderer>();
        WMResourcesHelper.LoadSpriteToSpriteRenderer(render, "icons", "moon");
        Assert.Equal("moon", render.sprite.name);
        Assert.Equal(3, WMResourcesHelper.LoadSpriteFromContainer("icons", "star").texture.height);
        Assert.Null(WMResourcesHelper.LoadSpriteFromContainer("icons", "sun"));
        Assert.True(Logged("load sprite failed, atlasName:icons spriteName:sun"));

        // A HotImage on an inactive object has no sprite. Activating the object loads one from its
        // atlasName and spriteName.
        var hidden = new GameObject("hot");
        hidden.SetActive(false);
        var hot = hidden.AddComponent<HotImage>();
        hot.path = "any"; hot.atlasName = "icons"; hot.spriteName = "moon";
        Assert.Null(hot.sprite);
        hidden.SetActive(true);
        Assert.Equal("moon", hot.sprite.name);
        WMResourcesHelper.LoadSpriteToHotImage(hot, "icons", "star");
        Assert.Equal("star", hot.sprite.name);
        // An unknown atlas leaves a log line naming it.
        WMResourcesHelper.LoadSpriteToHotImage(hot, "nothing", "star");
        Assert.True(Logged("load sprite failed 2, atlasName:nothing"));
    }
}
