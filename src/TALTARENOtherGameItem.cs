/*
 * Builds one entry of an other-games list: Show instantiates the item prefab from Resources under
 * a parent, and Init fills its name and icon and keeps the link that a click opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class TALTARENOtherGameItem : MonoBehaviour {
    public Text textName;
    public Image imgIcon;

    private string _url;
    
    public static void Show(Transform parent, string gameName, string iconFile, string url)
    {
        GameObject go = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("TALTARENLoginPrefabs/TALTARENOtherGameItem"));
        var item = go.GetComponent<TALTARENOtherGameItem>();
        go.transform.SetParent(parent);
        // SetParent keeps the world transform, so the local scale is reset to one afterward.
        go.transform.localScale = Vector3.one;
        item.Init(gameName, iconFile, url);
    }
    private void Init(string gameName, string iconFile, string url)
    {
        textName.text = gameName;
        imgIcon.sprite = Resources.Load<Sprite>("OtherGames/" + iconFile);
        _url = url;
    }
    public void OnClickItem()
    {
        Debug.Log("打开URL: " + _url);
        Application.OpenURL(_url);
    }
}
