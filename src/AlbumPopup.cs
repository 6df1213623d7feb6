/*
 * Map popup that shows one of two texts depending on the saved current day. The "close" button
 * finishes it through the popup manager and then runs the stored close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AlbumPopup : Popup
{
	public System.Action onClose;
	public Text albumNotActiveYet;
	public Text albumActive;
	
	void Start(){
		// Days 0 and 1 show the not-active text and day 2 onward shows the active one, so exactly
		// one of the two is visible.
		albumNotActiveYet.gameObject.SetActive(ToscanaBlackboard.Instance.savegame.CurrentDay <= 1);
		albumActive.gameObject.SetActive(!(ToscanaBlackboard.Instance.savegame.CurrentDay <= 1));
	}

	public override void OnPopupPanelButtonClick(string _buttonTag)
	{
		if (_buttonTag == "close")
		{
			PopupManager.Instance.Done(this, () =>
			{
                onClose.SafeInvoke();                
            });
		}
	}

	public static void Show(System.Action _onClose = null, System.Action _onRefill = null)
	{
		var popup = PopupManager.CreatePopupFromName("Map/AlbumPopup").GetComponent<AlbumPopup>();
		popup.onClose = _onClose;
		PopupManager.Instance.Show(popup, false);
	}
}
