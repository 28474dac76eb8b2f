/*
 * Tab-key focus cycling for a form. ResetItems collects the focusable InputFields and Buttons
 * under a root, and Update moves the EventSystem selection to the next of them on each Tab press.
 * ResetItems must run first, because it fills the list and caches EventSystem.current for Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TALTARENTabOperation : MonoBehaviour
{
    public List<GameObject> lstObj = new List<GameObject>();
    public GameObject rootObj;
    public GameObject selectedObj;
    EventSystem system;
    int index = 0;

    public void ResetItems(Transform rootObj)
    {
        this.rootObj = rootObj.gameObject;
        this.system = EventSystem.current;
        this.lstObj.Clear();
        index = 0;
        // The order of the returned components, depth-first through the hierarchy, becomes the Tab
        // order. Inactive objects aren't returned, non-interactable InputFields are skipped, and
        // an object with several matching components is added once.
        Component[] cptsInRoot = rootObj.GetComponentsInChildren<Component>();
        for(int i =0;i < cptsInRoot.Length; i++)
        {
            if (cptsInRoot[i] is InputField || cptsInRoot[i] is Button)
            {
                if (cptsInRoot[i] is InputField
                    && ((InputField)cptsInRoot[i]).interactable == false)
                {
                    continue;
                }
                if(lstObj.IndexOf(cptsInRoot[i].gameObject) == -1)
                {
                    lstObj.Add(cptsInRoot[i].gameObject);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (lstObj.Count <= 0)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            GameObject obj;
            obj = system.currentSelectedGameObject;
            if (obj == null)
            {
                // With nothing selected, Tab starts at the first item.
                obj = lstObj[0].gameObject;
            }
            else
            {
                // A selection outside the list gives IndexOf −1, and (−1+1) % n is 0, so focus
                // jumps to the first item. The last item wraps round: index 2 of 3 gives 0.
                int objIndex = lstObj.IndexOf(obj);
                objIndex = (objIndex + 1) % (lstObj.Count);
                obj = lstObj[objIndex];
            }
            SelectObj(obj);
        }
    }

    void SelectObj(GameObject obj)
    {
        this.selectedObj = obj;
        this.system.SetSelectedGameObject(obj, new BaseEventData(this.system));
    }

}
