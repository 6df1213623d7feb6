/*
 * Shown when no levels remain: close runs the Show callback, and play closes this popup and then
 * opens the end-content challenge popup.
 */
using UnityEngine;
using System;

public class NoMoreLevelsPopup : Popup {

    Action onClose;

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        if (_buttonTag == "close") {
            PopupManager.Instance.Done(this, () => {
                onClose.SafeInvoke();
            });
        }
        else if (_buttonTag == "play") {
            PopupManager.Instance.Done(this, () => {
                EndContentChallengePopup.Show();
            });
        }
    }

    public static void Show(Action onClose = null) {
        var popup = PopupManager.CreatePopupFromName("Map/NoMoreLevelsPopup").GetComponent<NoMoreLevelsPopup>();
        popup.onClose = onClose;
        PopupManager.Instance.Show(popup);
    }
}
