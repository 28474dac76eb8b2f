/*
 * Shows a single push banner created on first use of inst. Show toggles it, raises it above its
 * siblings and sets its text, and OnClickClose hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AlertPush  : MonoBehaviour {
    public GameObject bg1;
    public GameObject bg2;
    public GameObject bg3;

    public Text labelText;

    static AlertPush _inst;    

    void Awake()
    {
        
    }


    public static AlertPush inst
    {
        get
        { 
            // Unity's == treats a destroyed object as null, so a destroyed banner is rebuilt here.
            if (_inst ==null)
            {
                _inst = AlertManager.InstantiateAlert<AlertPush>("AlertPush");
            }
            return _inst;
        }
    
    }

    public void Show(bool isShow, string msg="")
    {
        this.gameObject.SetActive(isShow);
       
        this.GetComponent<RectTransform>().SetSiblingIndex(int.MaxValue);

        this.labelText.text = WMUtils.Text(this.labelText, msg);
    }

    public void OnClickClose()
    {
        this.Show(false);
    }

    void OnFinishedHide()
    {

    }
}
