/*
 * Handler whose loads all throw NotSupportedException, so with the Mini bundle type every cache
 * miss in ResourceLoading raises an exception; its Clear does nothing.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WMResourcesInternal
{
    public class ResourceLoadingMiniHandler : ResourceLoadingHandler
    {
        public override Object DoLoadResource(string path, Type type)
        {
            throw new NotSupportedException();
        }

        public override void DoLoadResourceAsync(string path, Type type, out AsyncOperation asyncOperation,
            out Object loadedObj)
        {
            throw new NotSupportedException();
        }

        public override void Clear()
        {
        }
    }
}
