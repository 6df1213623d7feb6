/*
 * Shows a pause popup whose two buttons turn sound effects and music on or off through
 * SoundManager, and passes any other button tag back to the caller. Show builds the popup from a
 * named resource, stores the callbacks, logs an analytics event and hands the popup to
 * PopupManager. While the popup exists it listens for the level-win event and closes itself
 * through the same "close" path that a button uses.
 */
using UnityEngine;
using System.Collections.Generic;
using Pelmelio.Core.Utils;

public class GamePausePopup : Popup
{
    public PopupButton sfxButton;
    public PopupButton musicButton;

    public System.Action<string> onOptionSelected;
    public System.Action onClose;

    void Awake()
    {
        UpdateUI();
        // The handler is removed both in OnDestroy and inside the handler itself, so a win closes
        // the popup at most once; removing a handler that is no longer attached has no effect on a
        // C# event.
        GameFSMStateWin.OnLevelWin += GameFsmStateWinOnOnLevelWin;
    }

    void OnDestroy()
    {
        GameFSMStateWin.OnLevelWin -= GameFsmStateWinOnOnLevelWin;
    }

    /// <summary>
    /// Each button needs a child named "Check", which is shown while that channel is disabled, so
    /// the mark means "off".
    /// </summary>
    void UpdateUI()
    {
        GameObject soundOnOffEnabled = sfxButton.transform.Find("Check").gameObject;
        soundOnOffEnabled.gameObject.SetActive(SoundManager.Instance.sfxEnabled == true ? false : true);

        GameObject musicOnOffEnabled = musicButton.transform.Find("Check").gameObject;
        musicOnOffEnabled.gameObject.SetActive(SoundManager.Instance.musicEnabled == true ? false : true);
    }

    private void GameFsmStateWinOnOnLevelWin()
    {
        GameFSMStateWin.OnLevelWin -= GameFsmStateWinOnOnLevelWin;
        OnPopupPanelButtonClick("close");
    }

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "toggleFX")
        {
            SoundManager.Instance.EnableSFX(!SoundManager.Instance.sfxEnabled);
            // Redrawing right after the toggle keeps the mark in step with the new SoundManager
            // state.
            UpdateUI();
        }
        else if (_buttonTag == "toggleMusic")
        {
            SoundManager.Instance.EnableMusic(!SoundManager.Instance.musicEnabled);
            UpdateUI();
        }
        else if (_buttonTag == "close")
        {
            PopupManager.Instance.Done(this, () => onClose.SafeInvoke());
        }
        else
        {
            // Any tag not matched above is passed unchanged to onOptionSelected once the popup is
            // done.
            PopupManager.Instance.Done(this, () => onOptionSelected.SafeInvoke(_buttonTag));
        }
    }

    public static void Show(System.Action<string> _onOptionSelected = null, System.Action _onClose = null)
    {
        GamePausePopup popup = PopupManager.CreatePopupFromName("Game/PausePopup").GetComponent<GamePausePopup>();
        popup.onClose = _onClose;
        popup.onOptionSelected = _onOptionSelected;
        Singleton<Analytics>.Instance.Log("options", new Dictionary<string, object>
        {
            {"option", "tbd" },
            {"action", "tbd" }
        });
        PopupManager.Instance.Show(popup);
    }
}
