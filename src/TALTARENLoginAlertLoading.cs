/*
 * Reference-counted loading spinner. Create instantiates it hidden under a parent. Each
 * ShowLoading hands out a fresh GUID token and brings the spinner to the front. HideLoading drops
 * one token and hides the spinner only when no tokens remain; HideLoadingForce drops them all.
 * FixedUpdate keeps the image turning.
 */
using System.Collections.Generic;
using UnityEngine;

public class TALTARENLoginAlertLoading : MonoBehaviour {

    public GameObject goImg;
    
    public static TALTARENLoginAlertLoading Create(Transform parent)
    {
        GameObject go = GameObject.Instantiate(Resources.Load("TALTARENLoginPrefabs/TALTARENLoginAlertLoading") as GameObject);
        go.transform.parent = parent;
        RectTransform rt = go.GetComponent<RectTransform>();
        if (rt != null)
        {
            // Resets position, size, scale and rotation after reparenting, so the prefab's own
            // values don't leave it offset or scaled inside the new parent.
            rt.localPosition = Vector3.zero;
            rt.sizeDelta = Vector2.zero;
            rt.localScale = Vector3.one;
            rt.eulerAngles = Vector3.zero;
        }
        TALTARENLoginAlertLoading inst = go.GetComponent<TALTARENLoginAlertLoading>();
        go.SetActive(false);
        return inst;
    }

    Dictionary<string, string> _dicWaitUUID = new Dictionary<string, string>();
    public string ShowLoading()
    {
        string uuid = System.Guid.NewGuid().ToString();
        Debug.Log("call ShowLoading, uuid:" + uuid);
        _dicWaitUUID.Add(uuid, uuid);
        this.gameObject.SetActive(true);
        // Being the last sibling draws it above the parent's other children.
        this.transform.SetAsLastSibling();
        return uuid;
    }

    public void HideLoading(string uuid)
    {
        Debug.Log("call HideLoading, uuid:" + uuid);
        // A null uuid removes nothing, but the spinner still hides if no tokens are left. Example:
        // overlapping requests get tokens A and B; HideLoading(A) keeps it spinning and
        // HideLoading(B) hides it.
        if (uuid != null)
        {
            _dicWaitUUID.Remove(uuid);
        }
        if(_dicWaitUUID.Count == 0)
        {
            Debug.Log("HideLoading: 持有的剩余UUID数量为0，实际销毁！");
            realHide();
        }
        else
        {
            string uuids = "";
            foreach(var kVal in _dicWaitUUID)
            {
                uuids = uuids + "\n" + kVal.Key;
            }
            Debug.Log("HideLoading：持有的剩余UUID:" + uuids);
        }
    }

    public void HideLoadingForce()
    {
        Debug.Log("call HideLoadingForce");
        _dicWaitUUID.Clear();
        realHide();
    }

    private void realHide()
    {
        this.gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        // Turns −10 degrees per physics step, so speed follows the fixed timestep: 500 degrees per
        // second at the default 0.02 s.
        this.goImg.transform.Rotate(new Vector3(0, 0, 1), -10);
    }
}
