/*
 * Closes on any button; after closing, a "playLevel" tag is forwarded to the map's idle state as a
 * play-button click when a map state machine exists.
 */
using UnityEngine;

public class GameLoopPopup : Popup {

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        PopupManager.Instance.Done(this, () => {
            MapFSM mapFSM = MapFSM.Instance;
            if (_buttonTag == "playLevel" && mapFSM != null) {
                mapFSM.stateIdle.UIButtonClick_onAnyButtonClick("BtnPlay", null);
            }
        });
    }

    public static void Show() {
        var popup = PopupManager.CreatePopupFromName("Map/GameLoopPopup").GetComponent<GameLoopPopup>();
        PopupManager.Instance.Show(popup);
    }
}
