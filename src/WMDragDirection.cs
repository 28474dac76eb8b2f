/// <summary>
/// Three drag constraints: movement along both axes, horizontal only, or vertical only.
/// </summary>
public enum WMDragDirection
{
    AllDirection,
    Horizontal,
    Vertical
}
