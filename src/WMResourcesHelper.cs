/*
 * Helpers that put textures and atlas sprites onto UI and sprite components. Texture loading goes
 * through WMResources.LoadBatched, so the RawImage is filled in a later frame, or at once on a
 * cache hit. Sprite loading is synchronous: it loads a SpriteAtlas by a path built from the atlas
 * name and takes the named sprite from it. After a sprite load the target is enabled and its
 * GameObject activated even when loading failed, so it keeps its previous sprite.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using WMResourcesInternal;

public static class WMResourcesHelper
{
    /// <summary>
    /// 该方法主要用于加载Texture2D类型的单个资源，为了节省内存我们会将大多数Texture2D打包到Atlas中，除非该Texture2D没有打包到Atlas中或者是从服务器下载到本地的（这种资源无法预先打包到Atlas）
    /// </summary>
    public static void LoadTextureToRawImage(RawImage rawImage, string path, Action<Texture> callback = null, bool active = true)
    {
        if (!ResourceLoading.IsValidPath(path))
        {
            if (callback != null)
            {
                callback.Invoke(null);
                return;
            }
        }

        if (!rawImage)
        {
            Debug.LogError("null RawImage");
            if (callback != null)
            {
                callback.Invoke(null);
                return;
            }
        }

        // async is false, so when the batch is processed the texture loads synchronously inside
        // ResourceBatching.Update; the lambda checks rawImage again because the object may have
        // been destroyed since the call.
        LoadTextureFromContainerBatched(path, false,
            (texture) =>
            {
                if (rawImage)
                {
                    if (texture)
                    {
                        rawImage.texture = texture;
                    }
                    else
                    {
                        Debug.LogError("load texture failed, path:" + path);
                    }

                    // The RawImage is enabled and set to the requested active state even on
                    // failure; the callback then receives the texture or null.
                    rawImage.enabled = true;
                    rawImage.gameObject.SetActive(active);
                    if (callback != null) callback(texture);
                }
            });
    }

    private static void LoadTextureFromContainerBatched(string path, bool async, Action<Texture> callback)
    {
        if (!ResourceLoading.IsValidPath(path))
        {
            if (callback != null)
            {
                callback.Invoke(null);
            }
            return;
        }

        // Texture paths are resolved under BuildOut/Textures/ before batching, so the cache key is
        // the prefixed path.
        string containerPath = GetTextureContainerPath(path);
        WMResources.LoadBatched<Texture>(containerPath, async,
            (res) =>
            {
                Texture texture = res as Texture;
                if (texture)
                {
                    if (callback != null)
                        callback.Invoke(texture);
                }
                else
                {
                    Debug.LogError("load texture failed, subPath: " + path + "， containerPath: " + containerPath);
                    if (callback != null)
                        callback.Invoke(null);
                }
            });
    }

    /// <summary>
    /// Example: both "Icons/a.png" and "BuildOut/Textures/Icons/a.png" map to
    /// "BuildOut/Textures/Icons/a.png"; a null path would throw here, so callers validate first.
    /// </summary>
    private static string GetTextureContainerPath(string texturePath)
    {
        if (!texturePath.StartsWith("BuildOut/Textures/"))
        {
            texturePath = "BuildOut/Textures/" + texturePath;
        }

        return texturePath;
    }

    /// <summary>
    /// 此方法主要用于在代码模式下加载单张Sprite资源
    /// </summary>
    public static Sprite LoadSpriteFromContainer(string atlasName, string spriteName)
    {
        string containerPath = GetSpriteContainerPath(atlasName);
        // The container path always ends with atlasName plus ".spriteatlas", so this rejects a
        // null or empty atlasName or one whose last segment is "0".
        if (!ResourceLoading.IsValidPath(containerPath))
        {
            return null;
        }

        // The atlas comes through the cache, so only the first successful call per atlas path does
        // a real load.
        SpriteAtlas atlas = WMResources.Load<SpriteAtlas>(containerPath);
        if (atlas && atlas.GetSprite(spriteName))
        {
            return atlas.GetSprite(spriteName);
        }

        Debug.LogError("load sprite failed, atlasName:" + atlasName + " spriteName:" + spriteName);
        return null;
    }

    /// <summary>
    /// 立即加载Sprite到Image(不使用异步读取)
    /// </summary>
    public static void LoadSpriteToImage(Image image, string atlasName, string spriteName)
    {
        // Unity's == null also catches an Image that has been destroyed.
        if (image == null)
        {
            Debug.LogError("null image");
            return;
        }

        Sprite sprite = LoadSpriteFromContainerBatched(atlasName, spriteName);
        if (sprite)
        {
            image.sprite = sprite;
        }
        else
        {
            Debug.LogError("load sprite failed, atlas:" + atlasName + " sprite:" + spriteName);
        }

        image.enabled = true;
        image.gameObject.SetActive(true);
    }

    /// <summary>
    /// 加载图片专用方法
    /// </summary>
    public static void LoadSpriteToHotImage(HotImage hotImage, string atlasName, string spriteName)
    {
        if (hotImage == null)
        {
            Debug.LogError("null hotImage");
            return;
        }

        Sprite sprite = LoadSpriteFromContainerBatched(atlasName, spriteName);
        if (sprite)
        {
            hotImage.sprite = sprite;
        }
        else
        {
            // The GameObject name is added so the HotImage whose sprite failed can be found in the
            // scene.
            Debug.LogError("load sprite failed, atlas:" + atlasName + " sprite:" + spriteName + " objname:" +
                           hotImage.gameObject.name);
        }

        hotImage.enabled = true;
        hotImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// 立即加载Sprite到SpriteRenderer(不使用异步读取)
    /// </summary>
    public static void LoadSpriteToSpriteRenderer(SpriteRenderer render, string atlasName, string spriteName)
    {
        if (render == null)
        {
            Debug.LogError("null render");
            return;
        }

        Sprite sprite = LoadSpriteFromContainerBatched(atlasName, spriteName);
        if (sprite)
        {
            render.sprite = sprite;
        }
        else
        {
            Debug.LogError("load sprite failed, atlas:" + atlasName + " sprite:" + spriteName);
        }

        render.enabled = true;
        render.gameObject.SetActive(true);
    }

    /// <summary>
    /// Loads synchronously through WMResources.Load; it calls GetSprite once and logs a different
    /// message for a missing atlas and for a missing sprite.
    /// </summary>
    private static Sprite LoadSpriteFromContainerBatched(string atlasName, string spriteName)
    {
        string containerPath = GetSpriteContainerPath(atlasName);
        if (!ResourceLoading.IsValidPath(containerPath))
        {
            return null;
        }

        SpriteAtlas atlas = WMResources.Load<SpriteAtlas>(containerPath);
        if (atlas == null)
        {
            Debug.LogError("load sprite failed 2, atlasName:" + atlasName + " spriteName:" + spriteName);
            return null;
        }

        Sprite sprite = atlas.GetSprite(spriteName);
        if (sprite == null)
        {
            Debug.LogError("load sprite failed 1, atlasName:" + atlasName + " spriteName:" + spriteName);
            return null;
        }

        return sprite;
    }

    /// <summary>
    /// Example: atlasName "Common" gives WMUtilPath.DirNameAtlas + "/Common.spriteatlas".
    /// </summary>
    public static string GetSpriteContainerPath(string atlasName)
    {
        return WMUtilPath.DirNameAtlas + "/" + atlasName + ".spriteatlas";
    }
}
