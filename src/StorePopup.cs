/*
 * Store popup whose only handled button is close, which runs the callback given to Show after the
 * popup has closed.
 */
using UnityEngine;
using System;

public class StorePopup : Popup {

    public Action onClose;

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        if(_buttonTag == "close") {
            PopupManager.Instance.Done(this,() => {
                onClose.SafeInvoke();
            });
        }
    }

    public static void Show(Action _onClose = null) {
        var popup = PopupManager.CreatePopupFromName("Map/StorePopup").GetComponent<StorePopup>();
        popup.onClose = _onClose;

        PopupManager.Instance.Show(popup);
    }

}
