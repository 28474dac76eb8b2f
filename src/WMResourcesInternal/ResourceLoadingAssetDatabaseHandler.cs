/*
 * Handler that maps an asset path under Assets/ResourcesHot/ using the split handler's path rules.
 * Its synchronous load throws here. Its async load runs the synchronous one and reports the result
 * as an already loaded object with no operation.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

namespace WMResourcesInternal
{
    public class ResourceLoadingAssetDatabaseHandler : ResourceLoadingHandler
    {
        public override Object DoLoadResource(string path, Type type)
        {
            path = ProcessAssetPath(path, type);
            throw new Exception("ERROR NOT IN EDITOR");
        }

        public static string ProcessAssetPath(string assetPath, Type type)
        {
            return "Assets/ResourcesHot/" + ResourceLoadingSplitHandler.ProcessAssetPath(assetPath, type);
        }

        public override void DoLoadResourceAsync(string path, Type type, out AsyncOperation asyncOperation,
            out Object loadedObj)
        {
            loadedObj = DoLoadResource(path, type);
            asyncOperation = null;
        }

        public override void Clear()
        {
        }
    }
}
