/*
 * Handler that loads through Unity's Resources API, removing the file extension first because
 * Resources paths are given without one. Async loads always return a ResourceRequest for
 * ResourceLoading to poll and never an object.
 */
using UnityEngine;
using System.IO;

namespace WMResourcesInternal
{
    public class ResourceLoadingFullHandler : ResourceLoadingHandler
    {
        public override Object DoLoadResource(string path, System.Type type)
        {
            path = GetPathWithoutExtension(path);
            if (type == null)
            {
                return Resources.Load(path);
            }

            return Resources.Load(path, type);
        }

        public override void DoLoadResourceAsync(string path, System.Type type, out AsyncOperation asyncOperation,
            out Object loadedObj)
        {
            loadedObj = null;
            path = GetPathWithoutExtension(path);
            if (type != null)
            {
                asyncOperation = Resources.LoadAsync(path, type);
            }
            else
            {
                asyncOperation = Resources.LoadAsync(path);
            }
        }

        /// <summary>
        /// Example: "UI/icon.png" becomes "UI/icon", and a path with no extension is returned
        /// unchanged; only the last extension is removed, so "a.b.c" becomes "a.b".
        /// </summary>
        private string GetPathWithoutExtension(string path)
        {
            string extension = Path.GetExtension(path);
            if (!string.IsNullOrEmpty(extension))
            {
                path = path.Substring(0, path.Length - extension.Length);
            }

            return path;
        }

        public override void Clear()
        {
        }
    }
}
