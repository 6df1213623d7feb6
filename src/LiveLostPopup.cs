/*
 * Shows a lives-lost notice that closes itself showTime seconds after Start (3 by default) and
 * then runs onClose through PopupManager.Done; it handles no buttons.
 */
using UnityEngine;

public class LiveLostPopup : Popup
{
    public float showTime = 3.0f;
    public System.Action onClose;

    public void Start()
    {
        this.DoAfterSeconds(showTime, () => {
            PopupManager.Instance.Done(this, () => onClose.SafeInvoke());
        });

    }

    public static void Show(System.Action _onClose = null)
    {
        LiveLostPopup popup = PopupManager.CreatePopupFromName("Game/LiveLostPopup").GetComponent<LiveLostPopup>();
        popup.onClose = _onClose;

        PopupManager.Instance.Show(popup);
    }
}
