/*
 * Holds loaded assets keyed by path, where one path can hold several assets of different types.
 * Each AssetEntry keeps the first asset added as a default, and later additions go into a list. A
 * lookup with no type returns the default, while a typed lookup prefers a matching list entry over
 * the default. A second map records the path each asset was last added under.
 */
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using UnityEngine;

namespace WMResourcesInternal
{
    public class ResourceCache : MonoBehaviour
    {
        private class AssetEntry
        {
            private class AssetTypePair
            {
                public Object asset;
                public System.Type type;
            }

            private Object _defaultAsset;
            private System.Type _defaultType;
            private List<AssetTypePair> _samePathAssets;


            public AssetEntry(Object asset, System.Type type)
            {
                // A null type records the asset's runtime type, so later typed lookups can match
                // it.
                if (type == null)
                {
                    type = asset.GetType();
                }

                _defaultAsset = asset;
                _defaultType = type;
            }

            /// <summary>
            /// Example: an entry added as Texture2D with a Sprite listed returns the Sprite for
            /// typeof(Sprite), the Texture2D for typeof(Texture2D) and null for typeof(Texture);
            /// matching is exact type equality, not assignability.
            /// </summary>
            public Object Get(System.Type type)
            {
                if (type == null)
                {
                    return _defaultAsset;
                }

                Object asset = null;

                if (_samePathAssets != null)
                {
                    // The loop does not stop at a match, so with duplicate types the last matching
                    // pair wins.
                    for (int i = 0; i < _samePathAssets.Count; i++)
                    {
                        AssetTypePair pair = _samePathAssets[i];
                        if (pair.type == type)
                        {
                            asset = pair.asset;
                        }
                    }
                }

                if (asset == null && _defaultType == type)
                {
                    asset = _defaultAsset;
                }

                return asset;
            }

            public void Add(Object asset, System.Type type)
            {
                if (type == null)
                {
                    type = asset.GetType();
                }

                if (_defaultType == null)
                {
                    _defaultAsset = asset;
                    _defaultType = type;
                    return;
                }

                if (_samePathAssets == null)
                {
                    _samePathAssets = new List<AssetTypePair>();
                }

                // Adding the same type twice appends a second pair rather than replacing the
                // first.
                _samePathAssets.Add(new AssetTypePair
                {
                    asset = asset,
                    type = type
                });
            }
        }

        private Dictionary<string, AssetEntry> _cache = new Dictionary<string, AssetEntry>();
        private Dictionary<Object, string> _assetPathCache = new Dictionary<Object, string>();

        public Object GetResource(string path, System.Type type)
        {
            AssetEntry entry = null;
            if (_cache.TryGetValue(path, out entry))
            {
                return entry.Get(type);
            }

            return null;
        }

        /// <summary>
        /// For a new path the entry is built from this asset; for an existing path Dictionary.Add
        /// throws ArgumentException, and the catch merges the asset into that path's entry.
        /// </summary>
        public void AddResource(string path, Object asset, System.Type type)
        {
            // Each asset maps to the path it was most recently added under.
            _assetPathCache[asset] = path;

            try
            {
                _cache.Add(path, new AssetEntry(asset, type));
            }
            catch (Exception)
            {
                AssetEntry entry = null;
                if (_cache.TryGetValue(path, out entry))
                {
                    entry.Add(asset, type);
                }
                else
                {
                    Debug.LogError("AddResource failed, path:" + path + " asset:" + asset + " type:" + type);
                }
            }
        }

        /// <summary>
        /// Only references are dropped; unloading the assets is left to the caller, as
        /// WMResources.ClearCache does.
        /// </summary>
        public void Clear()
        {
            _cache.Clear();
            _assetPathCache.Clear();
        }
    }
}
