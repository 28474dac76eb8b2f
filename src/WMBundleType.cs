using UnityEngine;

public enum WMBundleType
{
    /// <summary>
    /// 无
    /// </summary>
    None = 0,

    /// <summary>
    /// 映射加载
    /// </summary>
    AssetDatabase,

    /// <summary>
    /// 完整模式
    /// </summary>
    Full,

    /// <summary>
    /// 分包模式
    /// </summary>
    Split,

    /// <summary>
    /// 极简模式
    /// </summary>
    Mini,
}
