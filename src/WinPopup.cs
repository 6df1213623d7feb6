/*
 * Win popup created by Show from the Game/WinPopup prefab. Pressing the button tagged "close"
 * passes the popup to PopupManager.Done, and onClose runs in that call's completion callback.
 */
using System;

public class WinPopup : Popup
{
    public Action onClose;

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

    public static void Show(Action _onClose = null)
    {
        var popup = PopupManager.CreatePopupFromName("Game/WinPopup").GetComponent<WinPopup>();
        popup.onClose = _onClose;
        PopupManager.Instance.Show(popup);
    }
}
