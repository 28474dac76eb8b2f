/*
 * Shows one shared confirm dialog. GetInstance builds it lazily from the "AlertBox" prefab and
 * keeps it hidden. Show then sets its text, buttons, modal flag and callbacks and activates it.
 * Button handlers hide it before running the stored callback, and a mask click counts as Cancel
 * only for non-modal dialogs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertBox : MonoBehaviour
{

    public GameObject BtnOk;
    public GameObject BtnCancel;
    public Text OKBtnText;
    public Text LabelContent;

    public WMCallBackVoid onOk;
    public WMCallBackVoid onCancel;

    private static AlertBox _instance;
    private bool _isModal = true;


    public static AlertBox GetInstance()
    {
        if (_instance == null)
        {
            _instance = AlertManager.InstantiateAlert<AlertBox>("AlertBox");
            _instance.gameObject.SetActive(false);
        }
        return _instance;
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    public void Show(string msg, string title, bool showOk, bool showCancel, bool isModal, WMCallBackVoid fOnOk, WMCallBackVoid fOnCancel, string btnOkLabel = "")
    {
        Debug.Log("AlertBox.Show: " + msg);
        this.onOk = fOnOk;
        this.onCancel = fOnCancel;
        this.LabelContent.text = WMUtils.Text(this.LabelContent, msg);
        this.BtnOk.SetActive(showOk);
        this.BtnCancel.SetActive(showCancel);
        this._isModal = isModal;

        // An empty label falls back to the built-in "confirm" string, so a label from an earlier
        // call does not carry over.
        if (btnOkLabel != "")
        {
            this.OKBtnText.text = WMUtils.Text(this.OKBtnText, btnOkLabel);
        }
        else
        {
            this.OKBtnText.text = WMUtils.Text(this.OKBtnText, WMLanguageBuiltin.GetLoadedString(WMLanguageBuiltin.confirm));
        }

        // Moves the dialog to the end of its parent's children so it draws above earlier alerts.
        this.transform.SetSiblingIndex(int.MaxValue);

        this.gameObject.SetActive(true);
    }

    public void OnBtnClickOk()
    {
        // Hiding first means a callback that calls Show again leaves the new dialog open.
        this.Hide();
        if (this.onOk != null)
        {
            this.onOk();
        }
    }

    public void OnBtnClickCancel()
    {
        this.Hide();
        if (null != this.onCancel)
        {
            this.onCancel();
        }
    }

    public void OnBtnClickMask()
    {
        if (this._isModal)
            return;

        this.OnBtnClickCancel();
    }

    private void Hide()
    {
        this.gameObject.SetActive(false);
    }


}
