/*
 * Opens the map pause popup, setting the callbacks held by GamePausePopup, and logs an options
 * analytics event each time it is shown.
 */
using UnityEngine;
using System;

public class MapPausePopup : GamePausePopup {

    public static void Show(Action<string> _onOptionSelected = null, Action _onClose = null) {
        var popup = PopupManager.CreatePopupFromName("Map/PausePopup").GetComponent<MapPausePopup>();
        popup.onClose = _onClose;
        popup.onOptionSelected = _onOptionSelected;

        Analytics.Instance.Log("options", new System.Collections.Generic.Dictionary<string, object> {
            {"option", "tbd" },
            {"action", "tbd" }
        });
        PopupManager.Instance.Show(popup);
    }

}
