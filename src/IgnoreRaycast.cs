/*
 * Makes Unity UI raycasts always miss this element, so clicks reach whatever lies below it.
 */
using UnityEngine;

public class IgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return false;
    }
}
