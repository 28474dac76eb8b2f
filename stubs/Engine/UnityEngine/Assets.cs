// Stand-in for the Unity engine's assets: Resources and AssetBundle loading from plain files
// (.txt/.json/.bytes a TextAsset, .png a Texture2D or Sprite, a name.spriteatlas folder of .png a
// SpriteAtlas, .prefab a JSON description of a GameObject), and the asset types themselves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.U2D;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class Material : Object { }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string foldersRoot;
        static List<string> folders;

        static IEnumerable<string> ResourceFolders()
        {
            if (foldersRoot != Application.dataPath)
            {
                foldersRoot = Application.dataPath;
                folders = new List<string>();
                Collect(new DirectoryInfo(foldersRoot));
            }
            return folders;
        }

        static void Collect(DirectoryInfo dir)
        {
            foreach (var d in dir.EnumerateDirectories())
            {
                if (d.Name.StartsWith(".") || d.Name == "bin" || d.Name == "obj") continue;
                if (d.Name == "Resources") folders.Add(d.FullName);
                Collect(d);
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            foreach (var folder in ResourceFolders())
            {
                var full = Path.Combine(folder, path);
                var dir = Path.GetDirectoryName(full);
                if (!Directory.Exists(dir)) continue;
                var name = Path.GetFileName(full);
                foreach (var entry in Directory.EnumerateFileSystemEntries(dir, name + ".*").OrderBy(e => e))
                {
                    var asset = LoadFile(entry, type);
                    if (asset != null) return asset;
                }
            }
            return null;
        }

        /// <summary>Reads one asset file as the given type; null where it is not of that type.</summary>
        internal static Object LoadFile(string file, Type type)
        {
            if (type == null) type = typeof(Object);
            var ext = Path.GetExtension(file).ToLowerInvariant();
            bool wantsSprite = type == typeof(Sprite);
            var key = file + "|" + (ext == ".png" && wantsSprite ? "sprite" : "");
            if (!loaded.TryGetValue(key, out var asset) || !asset)
            {
                var name = Path.GetFileNameWithoutExtension(file);
                switch (ext)
                {
                    case ".txt": case ".json": case ".bytes": asset = new TextAsset(File.ReadAllBytes(file)); break;
                    case ".png": asset = wantsSprite ? (Object)MakeSprite(file) : ReadPng(file); break;
                    case ".spriteatlas": asset = Directory.Exists(file) ? new SpriteAtlas(Directory.GetFiles(file, "*.png").Select(MakeSprite)) : null; break;
                    case ".prefab": asset = Prefab.Read(file); break;
                    default: return null;
                }
                if (asset == null) return null;
                asset.name = name;
                loaded[key] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Texture2D ReadPng(string file)
        {
            var b = File.ReadAllBytes(file);
            if (b.Length < 24) return new Texture2D(0, 0);
            return new Texture2D((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
        }

        static Sprite MakeSprite(string file)
        {
            return new Sprite { texture = ReadPng(file), name = Path.GetFileNameWithoutExtension(file) };
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { loaded = Load(path, type) }; }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unity unloads only assets that nothing references any more. This stub drops every
            // cached asset except GameObjects, whether or not it is still in use. A later Load
            // then gives a new object rather than the one still held.
            foreach (var k in loaded.Where(p => !(p.Value is GameObject)).Select(p => p.Key).ToList()) loaded.Remove(k);
            return new AsyncOperation();
        }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A bundle named after the folder, whose assets are its files keyed by their asset path
        /// (the path below the folder, under Assets/ResourcesHot/).</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            // Unity reads a bundle from an archive file. Here the path must be a folder: a real
            // bundle file logs this error and gives null, just as a missing path does.
            if (!Directory.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var bundle = new AssetBundle { name = Path.GetFileName(path.TrimEnd('/')) };
            foreach (var f in Directory.EnumerateFileSystemEntries(path, "*", SearchOption.AllDirectories))
            {
                if (Directory.Exists(f) && !f.EndsWith(".spriteatlas")) continue;
                if (Path.GetDirectoryName(f).EndsWith(".spriteatlas")) continue;
                var rel = Path.GetRelativePath(path, f).Replace('\\', '/');
                bundle.files["Assets/ResourcesHot/" + rel] = f;
                bundle.files[Path.GetFileName(f)] = f;
                bundle.files[Path.GetFileNameWithoutExtension(f)] = f;
            }
            return bundle;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type)
        {
            return files.TryGetValue(name, out var f) ? Resources.LoadFile(f, type) : null;
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { loaded = LoadAsset(name, type) }; }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        internal SpriteAtlas(IEnumerable<Sprite> list) { foreach (var s in list) sprites[s.name] = s; }
        public int spriteCount { get { return sprites.Count; } }
        /// <summary>
        /// Unity's GetSprite returns a new clone of the matching sprite on each call. This stub
        /// hands back the same shared Sprite every time, so a change made to it is seen by every
        /// caller.
        /// </summary>
        public Sprite GetSprite(string name) { return sprites.TryGetValue(name, out var s) ? s : null; }
    }
}
