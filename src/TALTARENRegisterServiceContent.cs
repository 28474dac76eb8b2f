/*
 * Holds the service and privacy agreement toggles and opens each agreement text on request.
 * CheckSelected shows a tip and returns false unless both toggles are on.
 */
using UnityEngine;
using UnityEngine.UI;

public class TALTARENRegisterServiceContent : MonoBehaviour {
    public Toggle toggleService, togglePrivacy;
	
	public void OnClickServiceInfo()
	{
		TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.ServiceInfo, true, delegate(bool isOk) {
		});
	}

	public void OnClickPrivicy()
	{
		TALTARENLoginAlertService.Show(TALTARENLoginAlertServiceType.Privacy, true, delegate(bool isOk) {
		});
	}

	public bool CheckSelected()
	{
		if (!toggleService.isOn || !togglePrivacy.isOn)
		{
			TALTARENLoginAlertInfo.Show(TALTARENTextLanguage.GetLang("LOGIN_SERVICE_CHECK_TIPS"), null);
			return false;
		}

		return true;
	}
}
