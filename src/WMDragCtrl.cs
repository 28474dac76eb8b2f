/*
 * Lets a UI element follow the pointer while dragged and reports each drag through static events
 * shared by every instance, with OnDroped carrying the dragged object and the drop target. Nothing
 * happens until Init has run on the object. A drag whose first movement does not match the allowed
 * direction is passed to an enclosing ScrollRect so the list still scrolls. A WMDropCtrl under the
 * pointer calls OnDropTo when the drag is released. At drag end, a one-frame coroutine reports a
 * null target if no drop happened and then resets the drag state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WMDragCtrl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static event UnityAction<PointerEventData> onBeginDrag;
    public static event UnityAction<PointerEventData> onDrag;
    public static event UnityAction<PointerEventData> onEndDrag;
    public static event UnityAction<GameObject, GameObject> OnDroped;

    public int flag { get; private set; }
    public bool isDragging { get; private set; }

    private WMDragDirection _dragDirection;
    private ScrollRect _nestedInScrollRect;
    private RectTransform _canvasRect;
    
    private bool _inited = false;

    /// <summary>
    /// True only when the current drag matched the allowed direction; it decides whether drag
    /// events move this object or go to the ScrollRect, and whether a drop raises OnDroped.
    /// </summary>
    private bool _canDragMove = false;
    /// <summary>
    /// Set by OnDropTo so the end-of-drag coroutine knows a target was already reported.
    /// </summary>
    private bool _isDropToOther = false;

    /// <summary>
    /// The pending reset coroutine, kept so a new drag can stop it.
    /// </summary>
    private Coroutine _resetCor;

    /// <summary>
    /// Adds the component if absent and caches the nearest parent ScrollRect and Canvas; calling
    /// again overwrites direction and flag. The object must sit under a Canvas, or reading its
    /// RectTransform throws.
    /// </summary>
    public static void Init(GameObject go, WMDragDirection dragDirection, int flag = 0)
    {
        WMDragCtrl dragCom = go.GetComponent<WMDragCtrl>();
        if (dragCom == null)
        {
            dragCom = go.AddComponent<WMDragCtrl>();
        }

        dragCom._dragDirection = dragDirection;
        dragCom._nestedInScrollRect = go.GetComponentInParent<ScrollRect>();
        dragCom._canvasRect = go.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        dragCom._inited = true;
        
        dragCom.flag = flag;
    }

    public void SetDragDirection(WMDragDirection dragDirection)
    {
        _dragDirection = dragDirection;
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (!_inited)
        {
            return;
        }

        // 拖动开始时就不执行OnDropTo
        if (_resetCor != null)
        {
            // Left running, the reset would also clear isDragging and _canDragMove in the middle
            // of the new drag.
            StopCoroutine(_resetCor);
        }
        isDragging = true;
        _canDragMove = false;
        _isDropToOther = false;

        // 处理拖动方向
        if (_dragDirection == WMDragDirection.AllDirection)
        {
            BeginDrag(eventData);
        }
        else if (_dragDirection == WMDragDirection.Vertical
            && Mathf.Abs(eventData.delta.x) <= Mathf.Abs(eventData.delta.y))
        {
            // Direction is judged from the first movement delta only; for Vertical, delta (3, 5)
            // starts a drag and (6, 5) goes to the ScrollRect, while equal components count for
            // either direction.
            BeginDrag(eventData);
        }
        else if (_dragDirection == WMDragDirection.Horizontal
            && Mathf.Abs(eventData.delta.x) >= Mathf.Abs(eventData.delta.y))
        {
            BeginDrag(eventData);
        }
        else if (_nestedInScrollRect != null)
        {
            // Because _canDragMove stays false, the later OnDrag and OnEndDrag calls are forwarded
            // to the same ScrollRect.
            _nestedInScrollRect.OnBeginDrag(eventData);
        }
    }

    private void BeginDrag(PointerEventData eventData)
    {
        _canDragMove = true;
        if (onBeginDrag != null)
        {
            onBeginDrag.Invoke(eventData);
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (!_inited)
        {
            return;
        }

        if (_canDragMove)
        {
            RefreshPosition(eventData);

            if (onDrag != null)
            {
                onDrag.Invoke(eventData);
            }
        }
        else if (_nestedInScrollRect != null)
        {
            _nestedInScrollRect.OnDrag(eventData);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (!_inited)
        {
            return;
        }

        if (_canDragMove)
        {
            if (onEndDrag != null)
            {
                onEndDrag.Invoke(eventData);
            }
        }
        else if (_nestedInScrollRect != null)
        {
            _nestedInScrollRect.OnEndDrag(eventData);
        }
        
        // Deferred by a frame so that a drop reported during this release has already set
        // _isDropToOther before the check.
        _resetCor = StartCoroutine(resetDragStatus());
    }

    private IEnumerator resetDragStatus()
    {
        // Yielding 0 waits one frame.
        yield return 0;

        if (!_isDropToOther)
        {
            // No target claimed the drop, so a drop onto null is reported; OnDropTo itself stays
            // silent when the drag was forwarded to the ScrollRect.
            OnDropTo(null, 0);
        }

        isDragging = false;
        _canDragMove = false;
        _isDropToOther = false;
        _resetCor = null;
    }

    public void OnDropTo(GameObject dropObj, int flag)
    {
        // Set before the _canDragMove check, so even a forwarded drag counts as handled and the
        // coroutine sends no null report.
        _isDropToOther = true;

        if (!_canDragMove)
        {
            return;
        }

        if (OnDroped != null)
        {
            OnDroped.Invoke(this.gameObject, dropObj);
        }
    }

    /// <summary>
    /// 更新位置
    /// </summary>
    /// <param name="data"></param>
    private void RefreshPosition(PointerEventData data)
    {
        RectTransform selfRect = this.gameObject.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // Projects the screen point onto the canvas plane in world space so the element's pivot
        // follows the pointer; when the point misses that plane, the position is left unchanged.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_canvasRect, data.position, data.pressEventCamera, out globalMousePos))
        {
            selfRect.position = globalMousePos;
        }
    }
}
