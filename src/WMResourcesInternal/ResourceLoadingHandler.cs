/*
 * Contract for load back ends: a synchronous load, an async load that reports either an operation
 * or an already loaded object, and Clear.
 */
using UnityEngine;

namespace WMResourcesInternal
{
    public abstract class ResourceLoadingHandler
    {
        public abstract Object DoLoadResource(string path, System.Type type);
        public abstract void DoLoadResourceAsync(string path, System.Type type, out AsyncOperation asyncOperation, out Object loadedObj);
        public abstract void Clear();
    }
}
