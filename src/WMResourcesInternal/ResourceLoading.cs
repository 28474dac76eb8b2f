/*
 * Central loader. Load and the LoadAsync overloads first check the path, then the ResourceCache,
 * and only on a miss call the handler chosen in Initialize, which throws if no handler is set.
 * Synchronous results go straight into the cache. Async loads become AsyncLoadingRequest entries
 * that Update polls each frame; when one finishes, its asset is cached and then either its
 * callback runs or its ResourceRequestManualSet is completed. A handler may answer an async load
 * at once with an object instead of an operation; such a request still completes on the next
 * Update.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WMResourcesInternal
{
    public class ResourceLoading : MonoBehaviour
    {
        private const string _buildOutResourcePath = "BuildOut/";
        private const string _buildOutLanguagePath = "BuildOut/Language/";

        /// <summary>
        /// Counts async requests still waiting to be polled, including ones answered at once that
        /// wait for the next Update.
        /// </summary>
        public int asyncRequestsCount
        {
            get { return _asyncRequests.Count; }
        }

        /// <summary>
        /// On completion, callback runs if set; otherwise manualSetReq.SetDone is called. The
        /// result is cached under userPath.
        /// </summary>
        private class AsyncLoadingRequest
        {
            public string path;
            public string userPath;
            public System.Type type;
            public WMResources.OnFinishLoad callback;

            public AsyncOperation asyncOperation;
            public Object asyncLoadedObj;
            public AssetBundleRequest bundleReq;
            public ResourceRequestManualSet manualSetReq;
        }

        private ResourceCache _cache;

        private ResourceLoadingFullHandler _builtinHandler;
        private ResourceLoadingHandler _customHandler;

        private List<AsyncLoadingRequest> _asyncRequests = new List<AsyncLoadingRequest>();

        public Object GetResourceFromCache(string path, System.Type type)
        {
            return _cache.GetResource(path, type);
        }

        public void Initialize(ResourceCache cache, WMBundleType bundleType,
            Dictionary<string, AssetBundle> dicLoadedAssets)
        {
            // Re-initializing empties the previous cache, which WMResources passes in again, so
            // nothing loaded by the old handler is served afterwards.
            if (_cache != null)
            {
                _cache.Clear();
            }

            _cache = cache;

            if (_customHandler != null)
            {
                _customHandler.Clear();
            }

            switch (bundleType)
            {
                case WMBundleType.AssetDatabase:
                    _customHandler = new ResourceLoadingAssetDatabaseHandler();
                    break;
                case WMBundleType.Full:
                    _customHandler = new ResourceLoadingFullHandler();
                    break;
                case WMBundleType.Split:
                    _customHandler = new ResourceLoadingSplitHandler(dicLoadedAssets);
                    break;
                case WMBundleType.Mini:
                    _customHandler = new ResourceLoadingMiniHandler();
                    break;
                // An unknown bundle type only logs and leaves the previous handler, if any, in
                // place.
                default:
                    Debug.LogError("WMBundleType not support! type:" + bundleType);
                    break;
            }
        }

        /// <summary>
        /// A cache hit returns without using the handler; a miss loads and, on success, caches the
        /// result under path with the requested type.
        /// </summary>
        public Object Load(string path, System.Type type)
        {
            if (!IsValidPath(path))
            {
                return null;
            }

            // Unity's implicit bool treats a destroyed cached asset as missing, so it is loaded
            // again.
            Object resource = _cache.GetResource(path, type);
            if (resource)
            {
                return resource;
            }

            return DoLoadResource(path, type);
        }

        /// <summary>
        /// Example: "UI/icon.png" gives "icon" and is valid; null, "", "UI/", "UI/.png" and
        /// "UI/0.png" are rejected.
        /// </summary>
        public static bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var namePure = Path.GetFileNameWithoutExtension(path);
            if (string.IsNullOrEmpty(namePure) || namePure == "0")
            {
                return false;
            }

            return true;
        }

        public WMResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, null);
        }

        public WMResourceRequest LoadAsync(string path, System.Type type)
        {
            if (!IsValidPath(path))
            {
                // Invalid paths get ResourceRequestNull.shared instead of null, so the caller
                // always receives a request object.
                return ResourceRequestNull.shared;
            }

            Object resource = _cache.GetResource(path, type);
            if (resource)
            {
                // A cache hit is wrapped in a ResourceRequestLoaded without queuing anything.
                return new ResourceRequestLoaded(resource);
            }

            // The cast picks the overload that returns a request; passing null makes it create a
            // fresh ResourceRequestManualSet.
            return DoLoadResourceAsync(path, path, type, (ResourceRequestManualSet)null);
        }

        public void LoadAsync(string path, System.Type type, WMResources.OnFinishLoad callback)
        {
            if (!IsValidPath(path))
            {
                if (callback != null)
                {
                    callback(null);
                }

                return;
            }

            Object resource = _cache.GetResource(path, type);
            // On a cache hit the callback runs synchronously before LoadAsync returns; on a miss
            // it runs from a later Update.
            if (resource)
            {
                if (callback != null)
                {
                    callback(resource);
                }

                return;
            }
            DoLoadResourceAsync(path, path, type, callback);
        }

        private Object DoLoadResource(string path, System.Type type)
        {
            Object asset = null;
            if (_customHandler == null)
            {
                throw new System.Exception("not init ResourceLoadingHandler!");
            }

            asset = _customHandler.DoLoadResource(path, type);

            // A failed load is logged and not cached, so the next call asks the handler again.
            if (asset == null)
            {
                Debug.LogError(_customHandler.GetType().FullName + ": 资源加载失败: " + path +
                               " ( type:" + (type != null ? type.ToString() : "null") + " )");
            }
            else
            {
                _cache.AddResource(path, asset, type);
            }

            return asset;
        }

        private WMResourceRequest DoLoadResourceAsync(string path, string userPath, System.Type type,
            ResourceRequestManualSet originRequest)
        {
            AsyncOperation asyncOperation = null;
            Object loadedObj = null;

            if (_customHandler == null)
            {
                throw new System.Exception("not init ResourceLoadingHandler!");
            }

            // The handler reports either an operation to poll or an object it loaded at once.
            _customHandler.DoLoadResourceAsync(path, type, out asyncOperation, out loadedObj);

            // With neither, nothing is queued and the caller gets the null request immediately.
            if (asyncOperation == null && loadedObj == null)
            {
                Debug.LogError("ResourceRequest and AssetBundleRequest can't be both null! asset path:" + path +
                               " type:" + (type != null ? type.ToString() : "null"));
                return ResourceRequestNull.shared;
            }

            AsyncLoadingRequest req = new AsyncLoadingRequest();
            req.path = path;
            req.userPath = userPath;
            req.type = type;
            req.asyncOperation = asyncOperation;
            req.asyncLoadedObj = loadedObj;
            // When a request is passed in, that same object is completed and returned, so a
            // request the caller already holds is finished by this load.
            if (originRequest != null)
            {
                req.manualSetReq = originRequest;
            }
            else
            {
                req.manualSetReq = new ResourceRequestManualSet();
            }

            _asyncRequests.Add(req);
            return req.manualSetReq;
        }

        private void DoLoadResourceAsync(string path, string userPath, System.Type type, WMResources.OnFinishLoad callback)
        {
            AsyncOperation asyncOperation = null;
            Object loadedObj = null;

            if (_customHandler == null)
            {
                throw new System.Exception("not init ResourceLoadingHandler!");
            }

            _customHandler.DoLoadResourceAsync(path, type, out asyncOperation, out loadedObj);

            if (asyncOperation == null && loadedObj == null)
            {
                Debug.LogError("ResourceRequest and AssetBundleRequest can't be both null! asset path:" + path +
                               "， type:" + (type != null ? type.ToString() : "null"));
                // A handler that gives back nothing fails through the callback with null at once.
                if (callback != null)
                {
                    callback(null);
                }
                return;
            }

            AsyncLoadingRequest req = new AsyncLoadingRequest();
            req.path = path;
            req.userPath = userPath;
            req.type = type;
            req.asyncOperation = asyncOperation;
            req.asyncLoadedObj = loadedObj;
            req.callback = callback;

            _asyncRequests.Add(req);
        }



        void Update()
        {
            UpdateAsyncRequests();
        }

        private void UpdateAsyncRequests()
        {
            bool removed = false;
            // Finished entries are set to null in place rather than removed, keeping indexes valid
            // during the loop, and are compacted afterwards in one pass; requests added by
            // callbacks during the loop are reached in the same pass because Count is read again
            // each iteration.
            for (int i = 0; i < _asyncRequests.Count; i++)
            {
                AsyncLoadingRequest req = _asyncRequests[i];
                Object asset = null;
                if (DoUpdateAsyncRequest(req, out asset))
                {
                    HandleAsyncRequestDone(req, asset);
                    removed = true;
                    _asyncRequests[i] = null;
                }
            }

            if (removed)
            {
                WMUtils.RemoveListNullItems(_asyncRequests);
            }
        }

        private bool DoUpdateAsyncRequest(AsyncLoadingRequest request, out Object asset)
        {
            asset = null;

            // An object the handler returned at once completes on the first poll.
            if (request.asyncLoadedObj != null)
            {
                asset = request.asyncLoadedObj;
                return true;
            }

            if (request.asyncOperation != null)
            {
                AsyncOperation op = request.asyncOperation;

                if (op.isDone)
                {
                    // Type checks are exact: an operation of any other type is logged and finishes
                    // with a null asset.
                    System.Type requestType = op.GetType();
                    if (requestType == typeof (AssetBundleRequest))
                    {
                        asset = (op as AssetBundleRequest).asset;
                    }
                    else if (requestType == typeof (ResourceRequest))
                    {
                        asset = (op as ResourceRequest).asset;
                    }
                    else
                    {
                        Debug.LogError("error type: " + requestType);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            // With neither an object nor an operation the request is finished with null instead of
            // being polled forever.
            Debug.LogError("not async operation: " + request.userPath);
            return true;
        }

        private void HandleAsyncRequestDone(AsyncLoadingRequest request, Object asset)
        {
            if (asset)
            {
                // Only a live asset is cached, keyed by userPath with the requested type.
                _cache.AddResource(request.userPath, asset, request.type);
            }

            // A load that yields no asset still finishes, handing on null.
            if (request.callback != null)
            {
                try
                {
                    // Callback exceptions are logged so other requests in the same polling pass
                    // still complete.
                    request.callback(asset);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
            else if (request.manualSetReq != null)
            {
                request.manualSetReq.SetDone(asset);
            }
        }
    }
}
