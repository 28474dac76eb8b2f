/*
 * Static entry point to the resource system. Init builds one persistent GameObject that carries
 * the loader, cache and batching components. Every Load, LoadAsync and LoadBatched call is
 * forwarded to those components. A repeated Init keeps the same components but runs the loader's
 * Initialize again, which empties the shared cache and picks a new handler.
 */
using System;

using System.Collections.Generic;
using UnityEngine;
using WMResourcesInternal;
using Object = UnityEngine.Object;

public static class WMResources
{
    private static ResourceLoading _loading;
    private static ResourceCache _cache;
    private static ResourceBatching _batching;
    private static bool _inited = false;

    public static ResourceLoading loading
    {
        get { return _loading; }
    }

    /// <summary>
    /// Adds async loads still in flight to requests waiting in queued batches; requests in the
    /// batch still being filled are not counted.
    /// </summary>
    public static int loadingResourcesCount
    {
        get
        {
            return _loading.asyncRequestsCount + _batching.totalAssetsCount;
        }
    }

    public delegate void OnFinishLoad(Object asset);


    public static Object Load(string path)
    {
        return _loading.Load(path, null);
    }

    public static Object Load(string path, Type type)
    {
        return _loading.Load(path, type);
    }

    public static T Load<T>(string path) where T : Object
    {
        return _loading.Load(path, typeof(T)) as T;
    }

    public static WMResourceRequest LoadAsync(string path)
    {
        return _loading.LoadAsync(path);
    }

    public static WMResourceRequest LoadAsync(string path, Type type)
    {
        return _loading.LoadAsync(path, type);
    }

    public static void LoadAsync(string path, OnFinishLoad callback)
    {
        _loading.LoadAsync(path, null, callback);
    }

    public static void LoadAsync(string path, Type type, OnFinishLoad callback)
    {
        _loading.LoadAsync(path, type, callback);
    }

    /// <summary>
    /// The request is queued and handled in a later frame by ResourceBatching.Update, unless the
    /// asset is already cached, in which case it is handled at once.
    /// </summary>
    public static void LoadBatched<T>(string path, bool async, OnFinishLoad callback)
    {
        _batching.LoadBatched(path, typeof (T), async, callback);
    }

    public static void FlushBatch()
    {
        _batching.FlushBatch();
    }

    /// <summary>
    /// Clearing only drops the cache's references; UnloadUnusedAssets and a GC collection then let
    /// Unity free assets nothing else still holds.
    /// </summary>
    public static void ClearCache(bool unloadUnusedAssets)
    {
        _cache.Clear();
        if (unloadUnusedAssets)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
    
    public static void Init(WMBundleType bundleType, Dictionary<string, AssetBundle> dicLoadedAssets)
    {
        // The components are created once; later calls skip this and only re-run Initialize with
        // the new bundleType.
        if (!_inited)
        {
            GameObject wmResourcesObj = new GameObject("WMResources");
            // DontDestroyOnLoad keeps these components and their Update polling alive across scene
            // loads.
            Object.DontDestroyOnLoad(wmResourcesObj);
            _loading = wmResourcesObj.AddComponent<ResourceLoading>();
            _cache = wmResourcesObj.AddComponent<ResourceCache>();
            _batching = wmResourcesObj.AddComponent<ResourceBatching>();
            _inited = true;
        }

        _loading.Initialize(_cache, bundleType, dicLoadedAssets);
    }
}
