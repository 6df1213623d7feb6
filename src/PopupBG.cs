/*
 * Sends "close" to the front popup when the background is clicked, but only if that popup is Idle
 * and allows closing on background click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupBG : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick (PointerEventData eventData)
	{
		Popup popup = PopupManager.Instance.frontPopup;
		if (popup != null && popup.state == Popup.State.Idle && popup.closeOnBackgroundClicked)
		{
			popup.OnPopupPanelButtonClick("close");
		}
	}
}
