/*
 * Shows the level objective for a moment: the popup closes itself showTime seconds after Start (2
 * by default) and then runs onClose through PopupManager.Done; it handles no buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivePopup : Popup
{
    public System.Action onClose;
    public float showTime = 2.0f;

    void Start()
    {
        this.DoAfterSeconds(showTime, () => {
            PopupManager.Instance.Done(this, () => onClose.SafeInvoke());
        });
    }

    public static void Show(System.Action _onClose = null)
    {
        ObjectivePopup popup = PopupManager.CreatePopupFromName("Game/ObjectivePopup").GetComponent<ObjectivePopup>();
        popup.onClose = _onClose;

        PopupManager.Instance.Show(popup);
    }
}
