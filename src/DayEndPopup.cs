/*
 * Popup shown at the end of a day. "close" finishes it through the popup manager and then runs the
 * stored callback, while "link" logs and opens the feedback form address read from tweaks.
 */
using System;
using UnityEngine;

public class DayEndPopup : Popup
{
	public System.Action onClose;

	public override void OnPopupPanelButtonClick(string _buttonTag)
	{
		if (_buttonTag == "close")
		{
			PopupManager.Instance.Done(this, () =>
			{
                onClose.SafeInvoke();                
            });
		}
		else if (_buttonTag == "link")
		{
			Debug.Log("url: " + TweaksSystem.Instance.TryGetStringValue("FeedbackFormURL", string.Empty));
			Application.OpenURL(TweaksSystem.Instance.TryGetStringValue("FeedbackFormURL", string.Empty));
		}
	}

	public static void Show(System.Action _onClose = null)
	{
		var popup = PopupManager.CreatePopupFromName("Map/DayEndPopup").GetComponent<DayEndPopup>();
		popup.onClose = _onClose;        
        PopupManager.Instance.Show(popup, false);
	}
}
