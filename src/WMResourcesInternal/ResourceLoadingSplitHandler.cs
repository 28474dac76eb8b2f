/*
 * Loads assets in split mode from asset bundles that must already be in the dictionary given to
 * the constructor. A caller's path is rooted under Assets/ResourcesHot/ and mapped to a bundle
 * name through WMUtilPath. That bundle is then looked up in the dictionary, and no bundle is
 * loaded here. ProcessAssetPath picks the asset name handed to LoadAsset or LoadAssetAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace WMResourcesInternal
{
    /// <summary>
    ///  分包模式的资源加载
    /// </summary>
    public class ResourceLoadingSplitHandler : ResourceLoadingHandler
    {
        /// <summary>
        /// Bundles keyed by bundle name, held by reference, so bundles the caller adds to the same
        /// dictionary later are found here too.
        /// </summary>
        private Dictionary<string, AssetBundle> _dicLoadedAssets;
        public ResourceLoadingSplitHandler(Dictionary<string, AssetBundle> dicLoadedAssets)
        {
            _dicLoadedAssets = dicLoadedAssets;
        }

        public override UnityEngine.Object DoLoadResource(string path, Type type)
        {
            try
            {
                string assetPath = GetAssetPath(path);
                AssetBundle assetBundle = GetAssetBundle(assetPath);
                if (assetBundle == null)
                {
                    Debug.LogError("没有找到资源：" + assetPath);
                    return null;
                }

                string newpath = ProcessAssetPath(assetPath, type);//hand资源如果没有后缀会加载不到
                UnityEngine.Object loadedAsset = null;
                // A null type loads by name with no type filter.
                if (type != null)
                {
                    loadedAsset = assetBundle.LoadAsset(newpath, type);
                }
                else
                {
                    loadedAsset = assetBundle.LoadAsset(newpath);
                }

                if (loadedAsset == null)
                {
                    Debug.LogError("没有在ab包中找到资源文件：" + assetPath + "，type：" + type + "，bundleName：" + assetBundle.name);
                }
                return loadedAsset;
            }
            catch (Exception e)
            {
                // Any exception, such as the one a null path raises in GetAssetPath, is logged and
                // turned into a null result.
                Debug.LogError(e);
                return null;
            }

        }

        /// <summary>
        /// loadedObj is always left null, so the result must be read from asyncOperation, which
        /// stays null when no bundle is found; unlike the sync path, exceptions are not caught
        /// here.
        /// </summary>
        public override void DoLoadResourceAsync(string path, Type type, out AsyncOperation asyncOperation, out UnityEngine.Object loadedObj)
        {
            loadedObj = null;
            asyncOperation = null;
            string assetPath = GetAssetPath(path);
            AssetBundle assetBundle = GetAssetBundle(assetPath);
            if (assetBundle == null)
            {
                Debug.LogError("没有找到资源：" + assetPath + "， type：" + type);
                return;
            }

            string newpath = ProcessAssetPath(assetPath, type);
            if (type != null)
            {
                asyncOperation = assetBundle.LoadAssetAsync(newpath, type);
            }
            else
            {
                asyncOperation = assetBundle.LoadAssetAsync(newpath);
            }
        }

        /// <summary>
        /// Without an extension, GameObject adds .prefab and Material adds .mat, e.g.
        /// Assets/ResourcesHot/ui/panel becomes Assets/ResourcesHot/ui/panel.prefab; any other or
        /// null type falls back to the bare name panel, which cannot tell apart two files of that
        /// name in one bundle.
        /// </summary>
        public static string ProcessAssetPath(string assetPath, Type type)
        {
            string newpath = null;
            if (Path.HasExtension(assetPath))
            {
                newpath = assetPath;
            }
            else if (type == typeof(GameObject))
            {
                newpath = assetPath + ".prefab";
            }
            else if (type == typeof(Material))
            {
                newpath = assetPath + ".mat";
            }
            else
            {
                newpath = Path.GetFileNameWithoutExtension(assetPath);
                Debug.LogError("传入路径没有后缀，如果同一个ab包出现同名文件则无法识别！ 资源路径：" + assetPath);
            }

            return newpath;
        }
        private string GetAssetPath(string path)
        {
            // A leading '/' is removed only when the path has at least two characters, a leading
            // '\' in any case; e.g. /ui/a.png becomes Assets/ResourcesHot/ui/a.png.
            if (path.Length >= 2 && path.StartsWith("/") || path.StartsWith("\\"))
            {
                path = path.Substring(1);
            }
            
            path = "Assets/ResourcesHot/" + path;
            return path;
        }

        private AssetBundle GetAssetBundle(string assetPath)
        {

            string bundleName = WMUtilPath.GetBundleNameByAssetPath(WMUtilPath.DirBuildOut, assetPath);

            if (string.IsNullOrEmpty(bundleName))
            {
                Debug.LogError("根据文件路径没有识别到ab包，文件路径：" + assetPath);
                return null;
            }

            if (_dicLoadedAssets.ContainsKey(bundleName))
            {
                return _dicLoadedAssets[bundleName];
            }

            Debug.LogError("根据文件路径没有找到已加载的ab包，文件路径：" + assetPath + "，bundleName：" + bundleName);
            return null;
        }


        public override void Clear()
        {
        }
    }

}
