/*
 * Sizes a ScrollRect's content to fit a child GridLayoutGroup along the scrolling axis, and the
 * other axis keeps its current size. The resize runs once at Start and again on any frame where
 * refreshGrid is true, and Update clears the flag so each request causes exactly one resize. Each
 * check that fails logs an error and leaves the content untouched.
 */
using UnityEngine;
using UnityEngine.UI;


// 用于解决ScrollRect作为滚动容器使用，里面使用GridLayoutGroup布局时，
// ScrollRect不会自动计算width和height的问题
public class ScrollGridAutoSetup : MonoBehaviour
{
    public bool isHorizontal;
    /// <summary>
    /// Extra length added after the last row or column.
    /// </summary>
    public float spaceEnd = 20f;
    void Start()
    {
        RefreshGrid();
    }
    public bool refreshGrid = false;
    void Update()
    {
        if (refreshGrid)
        {
            refreshGrid = false;
            RefreshGrid();
        }
    }


    public void RefreshGrid()
    {
        GridLayoutGroup childGrid = GetComponentInChildren<GridLayoutGroup>();
        if (childGrid == null)
        {
            Debug.LogError("没有找到GridLayoutGroup控件！");
            return;
        }

        // 至少这个值不能为0
        if (childGrid.constraintCount == 0)
        {
            Debug.LogError("Grid的constraintCount不能为0！");
            return;
        }
        var myScrollRect = GetComponent<ScrollRect>();
        if(myScrollRect == null)
        {
            Debug.LogError("没有找到ScrollRect控件！");
            return;
        }
        var size = myScrollRect.content.sizeDelta;
        if (isHorizontal)
        {
            // The number of lines is ceil(children / constraintCount); e.g., 7 children with
            // constraint 3, cell 100, spacing 10 and spaceEnd 20 give 110 × 3 + 20 = 350.
            var width = (childGrid.cellSize.x + childGrid.spacing.x) * Mathf.CeilToInt(childGrid.transform.childCount / (float)childGrid.constraintCount) + spaceEnd;
            myScrollRect.content.sizeDelta = new Vector2(width, size.y);
        }
        else
        {
            var height = (childGrid.cellSize.y + childGrid.spacing.y) * Mathf.CeilToInt(childGrid.transform.childCount / (float)childGrid.constraintCount) + spaceEnd;
            myScrollRect.content.sizeDelta = new Vector2(size.x, height);
        }
        Debug.Log("RefreshGrid:自动设置：" + myScrollRect.content.sizeDelta.ToString());
    }
}
