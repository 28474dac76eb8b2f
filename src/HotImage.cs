/*
 * A UI Image that, while the game is playing and path is non-empty, loads its sprite from
 * atlasName and spriteName before the base Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotImage : Image
{
    [SerializeField]
    public string path = "";
    [SerializeField]
    public string atlasName = "";
    [SerializeField]
    public string spriteName = "";
    protected override void Awake()
    {
        if (Application.isPlaying)
        {
            if (!string.IsNullOrEmpty(path))
                WMResourcesHelper.LoadSpriteToHotImage(this, atlasName, spriteName);
        }

        base.Awake();
    }

    protected override void UpdateMaterial()
    {
        base.UpdateMaterial();
    }
}
