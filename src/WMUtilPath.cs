/*
 * Builds the folder paths used for resources: streaming assets read through WWW, downloaded
 * bundles under the persistent data path, and the editor's bundle build folder.
 * GetBundleNameByAssetPath maps an asset path under a root folder to its AssetBundle name, and
 * GetMP4LocalUrl uses that name to find downloaded videos. Editor checks come from
 * WMUtilPlatform.IsEditor.
 */
using System.IO;
using UnityEngine;
using System;

/// <summary>
/// 工程中资源读取文件夹规范
/// 下载下来的资源：地址是本地的持久化路径
/// 安装包带的资源：地址是Application.streamingAssetsPath + "/Resources/" + 文件路径
/// </summary>
public class WMUtilPath
{

    static string _windowsPersistPath = "";

    public const string
    DirSprites = "Assets/Atlas/",
    FILENAME_BUNDLE_CONFIG = "bundle_config.json",
    FILENAME_BUNDLE_VER = "bundle_version_v2.txt";

    public static string
    DirBuildOut = "Assets/ResourcesHot/",
    DirBuildOutMP4 = DirBuildOut + "MP4",
    DirNameAtlas = "SpriteAtlas",
    DirBuildOutAtlas = DirBuildOut + DirNameAtlas,
    BundleExt = ".ab",
    MP4Ext = ".mp4",
    BundleCookie_TEST_URL = "TEST_BUNDLE_URL";

    public static string GetStreamAssetsPathWWW()
    {
        // Application.streamingAssetsPath在不同平台有不同返回格式，见官方文档
        return Application.streamingAssetsPath;
    }
    public static string GetStreamAssetsPathIO()
    {
        // Always throws, so GetPublicBuildConfig(true) and BundleStreamDirIO always throw as well.
        throw new Exception("安卓和UWP不能通过文件IO方式读取stream文件夹中的文件！");
    }

    public static string CheckWWWPath(string path)
    {
        return path;
    }
    public static string GetDownloadDir()
    {
        return Application.persistentDataPath;
    }
    public static string GetPublicBuildConfig(bool isIO)
    {
        if (isIO) { return GetStreamAssetsPathIO() + "/config_build_public.ini"; }
        else { return GetStreamAssetsPathWWW() + "/config_build_public.ini"; }
    }

    public static string GetMP4LocalUrl(string mp4Name)
    {
        // Adds .mp4 when it is missing. In the editor the file is read from the project's
        // Assets/ResourcesHot/MP4 folder; elsewhere it is the bundle file in the download folder,
        // so intro becomes resourceshot_mp4_intro.mp4 under BundleDownloadDir.
        if (!mp4Name.EndsWith(WMUtilPath.MP4Ext)) { mp4Name += WMUtilPath.MP4Ext; }
        string path = null;
        if (WMUtilPlatform.IsEditor)
        {
            path = Path.Combine(Application.dataPath, "../" + WMUtilPath.DirBuildOutMP4 + "/" + mp4Name);
        }
        else
        {
            var bundleName = WMUtilPath.GetBundleNameByAssetPath(WMUtilPath.DirBuildOut, WMUtilPath.DirBuildOutMP4 + "/" + mp4Name);
            path = WMUtilPath.BundleDownloadDir + "/" + bundleName;
        }
        return Path.GetFullPath(path);
    }

    /// <summary>
    /// Both paths are normalized to forward slashes. rootDir must end in / and be a prefix of
    /// assetPath, otherwise an error is logged and null returned.
    /// </summary>
    public static string GetBundleNameByAssetPath(string rootDir, string assetPath)
    {
        rootDir = rootDir.Replace("\\", "/");
        assetPath = assetPath.Replace("\\", "/");
        //根路径必须以斜杠结尾。
        if (!rootDir.EndsWith("/")) {
            Debug.LogError("根路径必须以反斜杠结尾，rootDir:" + rootDir);
            return null;
        }
        if (!assetPath.StartsWith(rootDir))
        {
            Debug.LogError("ERROR! assetPath必须是以rootDir为根路径为的路径！ rootDir：" + rootDir + "，assetPath：" + assetPath);
            return null;
        }
        #region 确定ABName
        // With rootDir Assets/ResourcesHot/, rootName becomes ResourcesHot and subPath is the part
        // of the path below the root.
        var subPath = assetPath.Replace(rootDir, "");
        var rootName = rootDir.Substring(0, rootDir.Length - 1);
        rootName = Path.GetFileName(rootName);

        string dirName = "";
        //如果是MP4视频，每个视频一个AssetBundle
        if (subPath.EndsWith(MP4Ext))
        {
            // Each video gets its own name without the .ab extension: MP4/intro.mp4 becomes
            // resourceshot_mp4_intro.mp4.
            dirName = subPath.Replace("/", "_");
            return (rootName + "_" + dirName).ToLower();
        }

        //否则当前子级1级目录作为一个AssetBundle，根目录下的文件夹。
        if (subPath.Contains("/"))
        {
            // Other assets share one bundle per first-level folder, so UI/Login/btn.png becomes
            // resourceshot_ui.ab. A file directly in the root has an empty folder part, giving
            // resourceshot_.ab.
            dirName = subPath.Substring(0, subPath.IndexOf("/"));
        }
        //如果是以.unity结尾的文件，那么绝不会和目录冲突，可以直接后缀加上unity。
        if (assetPath.EndsWith(".unity"))
        {
            // Scenes get a bundle of their own: Scenes/Main.unity becomes
            // resourceshot_scenes_unity.ab, separate from the other assets in Scenes.
            dirName += "_unity";
        }
        return (rootName + "_" + dirName + BundleExt).ToLower();
        #endregion

    }
    //静止状态下，用它来寻找资源包中的内容。
    //Notes,Application.streamingAssetsPath 必须用WWW来加载资源。
    public static string BundleDownloadDir
    {
        get { return GetDownloadDir() + "/WMAssetBundles"; }
    }
    public static string BundleStreamDirIO
    {
        get { return GetStreamAssetsPathIO() + "/WMAssetBundles"; }
    }
    public static string BundleStreamDirWWW
    {
        get { return GetStreamAssetsPathWWW() + "/WMAssetBundles"; }
    }

    public static string BundleBuildDir
    {
        get
        {
            if (!WMUtilPlatform.IsEditor)
            {
                throw new Exception("only editor");
            }
            // Editor only. The folder is named after the project folder and sits beside the
            // project: with Application.dataPath /work/Game/Assets, this gives
            // /work/Product/WMAssetBundles/Game.
            var dirName = Path.GetFileName(Path.GetFullPath(Path.Combine(Application.dataPath, "..")));
            return Path.GetFullPath(Path.Combine(Application.dataPath, "../../Product/WMAssetBundles/" + dirName));
        }
    }

    //以下是通用路径。用在例如清空缓存的时候会需要。
    public static string GetBundlePlatform(bool isForBuild)
    {
        //暂时全部用android
        return "android";
    }


    public static string FilePathToAssetPath(string path)
    {
        // Forward slashes are tried first, then backslashes. The result keeps the original
        // separators from Assets onward, so C:\proj\Assets\UI\a.png gives Assets\UI\a.png. The
        // result is null when neither form occurs.
        var index = path.IndexOf("Assets/");
        if (index == -1)
        {
            index = path.IndexOf("Assets\\");
            if (index == -1)
            {
                Debug.LogError("此路径不是Asset路径：" + path);
                return null;
            }
        }
        return path.Substring(index);
    }


}
