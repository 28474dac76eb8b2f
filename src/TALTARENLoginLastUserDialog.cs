/*
 * Creates a dialog under a given parent and fills its grid with one clickable row per saved
 * username, giving every row the same callback. Create only instantiates and places the dialog, so
 * Init must be called afterwards to add the rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class TALTARENLoginLastUserDialog : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    public Transform grid;

    public static TALTARENLoginLastUserDialog Create(Transform parent, List<string> usernames)
    {
        var prefab = Resources.Load("TALTARENLoginPrefabs/TALTARENLoginLastUserDialog") as GameObject;
        var prefabInst = GameObject.Instantiate(prefab);
        // After parenting, the RectTransform is reset: zero offset, zero sizeDelta so its size
        // comes only from its anchors, unit scale and no rotation.
        prefabInst.transform.parent = parent;
        var rectTrans = prefabInst.GetComponent<RectTransform>();
        if (rectTrans != null)
        {
            rectTrans.localPosition = Vector3.zero;
            rectTrans.sizeDelta = Vector2.zero;
            rectTrans.localScale = Vector3.one;
            rectTrans.eulerAngles = Vector3.zero;
        }
        return prefabInst.GetComponent<TALTARENLoginLastUserDialog>();
    }

    ScrollGridAutoSetup _gridSetup;
    public void Init(List<string> usernames, WMCallBackString onClickItem)
    {
        for (int i = 0; i < usernames.Count; i++)
        {
            TALTARENLoginLastUserItem.Show(grid, usernames[i], onClickItem);
        }

        // The layout helper is added to the enclosing ScrollRect once and reused, and RefreshGrid
        // runs after every fill. Rows from earlier Init calls stay in the grid.
        if (_gridSetup == null)
        {
            _gridSetup = grid.GetComponentInParent<UnityEngine.UI.ScrollRect>().gameObject.AddComponent<ScrollGridAutoSetup>();
        }
        _gridSetup.RefreshGrid();
    }

    public void OnClickClose()
    {
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    void Update()
    {

    }
}
