/*
 * Offers retry, quit or close after a lost level. Each of the three tags closes the popup through
 * PopupManager.Done and then runs its own callback, and any other tag is ignored. Show wires up
 * all three callbacks before it shows the popup.
 */
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Utils;
using UnityEngine;

public class LosePopup : Popup
{
    public System.Action onRetry;
    public System.Action onQuit;
    public System.Action onClose;

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "quit")
        {
            PopupManager.Instance.Done(this, () => onQuit.SafeInvoke());
        }
        else if (_buttonTag == "retry")
        {
            PopupManager.Instance.Done(this, () => onRetry.SafeInvoke());
        }
        else if (_buttonTag == "btnClose")
        {
            PopupManager.Instance.Done(this, () => onClose.SafeInvoke());
        }
    }

    public static void Show(System.Action _onRetry = null, System.Action _onQuit = null, System.Action _onClose = null)
    {
        LosePopup popup = PopupManager.CreatePopupFromName("Game/LosePopup").GetComponent<LosePopup>();
        popup.onQuit = _onQuit;
        popup.onRetry = _onRetry;
        popup.onClose = _onClose;
        PopupManager.Instance.Show(popup);
    }
}
