/*
 * Marks a UI object as a drop target. When a drag is released over it, it hands itself and its
 * flag to the dragged object's WMDragCtrl, which raises OnDroped. Objects dragged without a
 * WMDragCtrl are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WMDropCtrl : MonoBehaviour, IDropHandler
{
    public int flag { get; private set; }
    
    public static void Init(GameObject go, int flag = 0)
    {
        WMDropCtrl dragCom = go.GetComponent<WMDropCtrl>();
        if (dragCom == null)
        {
            dragCom = go.AddComponent<WMDropCtrl>();
        }
        
        dragCom.flag = flag;
    }

    void IDropHandler.OnDrop (PointerEventData eventData)
    {
        GameObject dragObj = eventData.pointerDrag;
        GameObject dropObj = this.gameObject;
        
        WMDragCtrl dragCom = dragObj.GetComponent<WMDragCtrl>();
        if (dragCom != null) 
        {
            dragCom.OnDropTo(dropObj, this.flag);
        }
    }
}
