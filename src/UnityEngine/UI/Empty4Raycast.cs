/*
 * A UI graphic that emits no geometry, because OnPopulateMesh clears the mesh, but still takes
 * part in raycasts through its Graphic base.
 */
using UnityEngine;
namespace UnityEngine.UI
{
    /// <summary>
    /// 空白不显示任何东西，只是一个射线响应的模板（响应后自行处理）///// </summary>
    public class Empty4Raycast : MaskableGraphic
    {
        protected Empty4Raycast()
        {
            useLegacyMeshGeneration = false;
        }
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }
        //raycastTarget 属性在基类：Graphic 里
    }
}
