/*
 * Provides WMResourceRequest variants whose asset and isDone come from different sources. One is a
 * shared, always-finished empty request, one wraps an object that is already loaded, and one is
 * completed by a SetDone call. The last forwards to an inner request that can be assigned after
 * creation.
 */
using System;
using UnityEngine;

namespace WMResourcesInternal
{
    /// <summary>
    /// 空资源
    /// </summary>
    public class ResourceRequestNull : WMResourceRequest
    {
        /// <summary>
        /// One instance is shared by every caller, since it carries no state.
        /// </summary>
        public static ResourceRequestNull shared = new ResourceRequestNull();

        public override UnityEngine.Object asset => null;
        public override bool isDone => true;
    }

    /// <summary>
    /// 已加载完的
    /// </summary>
    public class ResourceRequestLoaded : WMResourceRequest
    {
        private UnityEngine.Object _loadedAsset;
        public ResourceRequestLoaded(UnityEngine.Object loadedAsset)
        {
            _loadedAsset = loadedAsset;
        }
        public override UnityEngine.Object asset => _loadedAsset;
        public override bool isDone => true;
    }

    /// <summary>
    /// 由外部手动设置加载结果
    /// </summary>
    public class ResourceRequestManualSet : WMResourceRequest
    {
        private UnityEngine.Object _asset;
        /// <summary>
        /// Stays false until SetDone is called, even if that call passes a null asset.
        /// </summary>
        private bool _isDone;

        public override UnityEngine.Object asset => _asset;
        public override bool isDone => _isDone;

        /// <summary>
        /// 外部设置加载完成的资源对象
        /// </summary>
        /// <param name="asset">加载出来的资源对象</param>
        public void SetDone(UnityEngine.Object asset)
        {
            _asset = asset;
            _isDone = true;
        }
    }

    public class ResourceRequestNested : WMResourceRequest
    {
        private WMResourceRequest _innerRequest;

        /// <summary>
        /// With no inner request the asset is null and isDone is false, so the request only
        /// finishes once innerRequest is set and that request finishes.
        /// </summary>
        public override UnityEngine.Object asset => _innerRequest != null ? _innerRequest.asset : null;
        public override bool isDone => _innerRequest != null && _innerRequest.isDone;
        public WMResourceRequest innerRequest { get { return _innerRequest; } set { _innerRequest = value; } }
    }
}
