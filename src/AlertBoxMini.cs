/*
 * Shows stacking toast messages, and every GetInstance call creates a new box. Show places the box
 * above centre, nudges each box already on screen upward, scales the new one in and hands it to a
 * fade whose end callback destroys it. The static list holds the live boxes, and OnDisable takes
 * each one out when it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AlertBoxMini : MonoBehaviour
{
    public Text labelText;

    static List<AlertBoxMini> _instances = new List<AlertBoxMini>() ;
	void OnEnable()
	{
       
	}

    void OnDisable()
    {
        _instances.Remove(this);
    }

    public static AlertBoxMini GetInstance()
    {
        return AlertManager.InstantiateAlert<AlertBoxMini>("AlertBoxMini");
    }

    public void Show(string msg)
    {
        this.transform.localPosition = new Vector3(0,600,0);
        this.labelText.text = WMUtils.Text(this.labelText, msg);
        this.MoveOldBoxs();
        _instances.Add(this);

        this.StartAnimShow();
    }

    private void MoveOldBoxs()
    {
        // Each newer toast starts an 80-unit, 1.5 s upward move for every older box, measured from
        // where that box is at that moment.
        for (int i = 0; i < _instances.Count; i++)
        {
            var item = _instances[i];
            if (item != this)
            {
                item.StartAnimMoveOldUp();
            }
            
        }
    }

    void StartAnimShow()
    {
        this.transform.localScale = new Vector3(1,0.5f,1);
        float dur = 0.3f;
        this.transform.DOScaleY(1,dur);
        
        WMAnimFade.ShowFadeOut(this.gameObject, EndAnimDestroy, 3f);
        
    }

    private void StartAnimMoveOldUp()
    {
        float dis = 80;
        float dur = 1.5f;
        Vector3 pos = this.transform.localPosition + new Vector3(0,dis,0);
        this.transform.DOLocalMove(pos,dur);
    }

    private void EndAnimDestroy()
    {
        GameObject.Destroy(this.gameObject);
    }

    void OnFinishedHide()
    {

    }
}
