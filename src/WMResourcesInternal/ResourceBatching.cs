/*
 * Collects load requests into batches of up to five and handles one queued batch per frame from
 * Update, spreading loads over frames. A request whose asset is already cached skips batching and
 * is handled at once. Each Update first flushes the partly filled batch, so a request waits at
 * most one frame before its batch is queued; batches then drain in arrival order. Request and
 * batch objects are pooled through WMObjectCache and reset before reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WMResourcesInternal
{
    public class ResourceBatching : MonoBehaviour
    {
        /// <summary>
        /// When request is set it is completed instead of calling callback; LoadBatched always
        /// passes null for it.
        /// </summary>
        private class AssetRequest
        {
            public string path;
            public System.Type type;
            public bool async;
            public WMResources.OnFinishLoad callback;
            public WMResourceRequest request;
        }

        private class Batch
        {
            public List<AssetRequest> requests = new List<AssetRequest>();
        }

        /// <summary>
        /// Once the current batch reaches this count it is queued, and the next request starts a
        /// new batch.
        /// </summary>
        private int _maxAssetCountPerBatch = 5;
        private Queue<Batch> _batchQueue = new Queue<Batch>();
        private Batch _currentBatch;
        private WMObjectCache<Batch> _batchCache = new WMObjectCache<Batch>();
        private WMObjectCache<AssetRequest> _requestCache = new WMObjectCache<AssetRequest>();

        public int totalAssetsCount
        {
            get { return CalcTotalRequestsCount(); }
        }

        private AssetRequest CreateRequest(string path, System.Type type, bool async,
            WMResourceRequest request, WMResources.OnFinishLoad callback)
        {
            // Take may return null when the pool is empty, and a fresh instance is made then.
            AssetRequest req = _requestCache.Take();
            if (req == null)
            {
                req = new AssetRequest();
            }

            req.path = path;
            req.type = type;
            req.async = async;
            req.request = request;
            req.callback = callback;
            return req;
        }

        private void AddRequest(AssetRequest request)
        {
            // On a cache hit the request is handled right away, so the callback may run before
            // LoadBatched returns.
            if (WMResources.loading.GetResourceFromCache(request.path, request.type))
            {
                HandleRequest(request);
                return;
            }

            if (_currentBatch == null)
            {
                _currentBatch = CreateBatch();
            }

            _currentBatch.requests.Add(request);
            // Example: the fifth request fills the batch, which is queued; a sixth request starts
            // a new batch.
            if (_currentBatch.requests.Count >= _maxAssetCountPerBatch)
            {
                _batchQueue.Enqueue(_currentBatch);
                _currentBatch = null;
            }
        }

        private Batch CreateBatch()
        {
            Batch batch = _batchCache.Take();
            if (batch == null)
            {
                batch = new Batch();
            }

            return batch;
        }

        public void LoadBatched(string path, System.Type type, bool async, WMResources.OnFinishLoad callback)
        {
            if (!ResourceLoading.IsValidPath(path))
            {
                if (callback != null)
                {
                    callback(null);
                    return;
                }
            }

            AssetRequest assetReq = CreateRequest(path, type, async, null, callback);
            AddRequest(assetReq);
        }

        /// <summary>
        /// Queues the partly filled batch so it is handled without waiting to reach five; Update
        /// calls this every frame as well.
        /// </summary>
        public void FlushBatch()
        {
            if (_currentBatch != null)
            {
                _batchQueue.Enqueue(_currentBatch);
                _currentBatch = null;
            }
        }

        void Update()
        {
            UpdateBatches();
        }

        private void UpdateBatches()
        {
            FlushBatch();

            // Only one batch is dequeued per frame, so five full batches take five frames.
            if (_batchQueue.Count > 0)
            {
                Batch batch = _batchQueue.Dequeue();
                for (int i = 0; i < batch.requests.Count; i++)
                {
                    AssetRequest req = batch.requests[i];
                    HandleRequest(req);
                    // The request is reset and pooled straight after handling; an async request's
                    // callback has already been handed to WMResources.LoadAsync, so clearing it
                    // here does not drop it.
                    RecycleRequest(req);
                }

                RecycleBatch(batch);
            }
        }

        /// <summary>
        /// Async requests go to the loader, either filling a nested request's inner request or
        /// passing the callback on; sync requests load now and then complete the request or run the
        /// callback.
        /// </summary>
        private void HandleRequest(AssetRequest req)
        {
            if (req.async)
            {
                if (req.request != null)
                {
                    WMResourceRequest subRequest = WMResources.LoadAsync(req.path, req.type);
                    (req.request as ResourceRequestNested).innerRequest = subRequest;
                }
                else
                {
                    WMResources.LoadAsync(req.path, req.type, req.callback);
                }
                return;
            }

            Object loadedObject = WMResources.Load(req.path, req.type);
            if (req.request != null)
            {
                (req.request as ResourceRequestManualSet).SetDone(loadedObject);
            }
            else
            {
                try
                {
                    if (req.callback != null)
                    {
                        req.callback(loadedObject);
                    }
                }
                catch (System.Exception ex)
                {
                    // Callback exceptions are logged so the remaining requests in the batch are
                    // still handled.
                    Debug.LogError(ex);
                }
            }
        }

        private void RecycleRequest(AssetRequest req)
        {
            req.path = null;
            req.type = null;
            req.callback = null;
            req.request = null;
            _requestCache.Put(req);
        }

        private void RecycleBatch(Batch batch)
        {
            batch.requests.Clear();
            _batchCache.Put(batch);
        }

        /// <summary>
        /// Counts only queued batches; the batch still being filled is left out.
        /// </summary>
        private int CalcTotalRequestsCount()
        {
            int totalCount = 0;
            foreach (var batch in _batchQueue)
            {
                totalCount += batch.requests.Count;
            }

            return totalCount;
        }
    }
}
