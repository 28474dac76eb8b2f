/*
 * Holds one username row of the last-user list. Show instantiates it under the grid, resets its
 * RectTransform the same way as the dialog does, and stores the name and callback. Clicking the
 * row passes the stored username to that callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class TALTARENLoginLastUserItem : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public Text usernameText;
    WMCallBackString _onClickItem;
    string _username = "";

    public static TALTARENLoginLastUserItem Show(Transform parent, string username, WMCallBackString onClickItem)
    {
        var prefab = Resources.Load("TALTARENLoginPrefabs/TALTARENLoginLastUserItem") as GameObject;
        var prefabInst = GameObject.Instantiate(prefab);
        prefabInst.transform.parent = parent;
        var rectTrans = prefabInst.GetComponent<RectTransform>();
        if (rectTrans != null)
        {
            rectTrans.localPosition = Vector3.zero;
            rectTrans.sizeDelta = Vector2.zero;
            rectTrans.localScale = Vector3.one;
            rectTrans.eulerAngles = Vector3.zero;
        }
        var item = prefabInst.GetComponent<TALTARENLoginLastUserItem>();
        item.Init(username, onClickItem);
        return item;
    }

    void Init(string username, WMCallBackString onClickItem)
    {
        _onClickItem = onClickItem;
        _username = username;
        usernameText.text = username;
    }

    public void OnClickItem()
    {
        // A null callback throws here, since it is invoked without a check.
        _onClickItem(_username);
    }

    void Update()
    {

    }
}
