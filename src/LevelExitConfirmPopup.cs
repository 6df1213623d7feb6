/*
 * Asks the player to confirm leaving or retrying a level. Show sets the callbacks and the isRetry
 * flag before the popup runs. Start fills the title with the next level's number, gives the
 * current win condition to the child ObjectiveDisplayer, and relabels the exit button. The "exit"
 * and "continue" tags close the popup through PopupManager.Done with the matching callback.
 */
using Pelmelio.Core;
using Pelmelio.Core.Utils;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelExitConfirmPopup : Popup
{
    public Text titleLabel;

    public System.Action onContinue;

    public System.Action onExit;

    private bool isRetry;

    private void Awake()
    {
        var levelPrefab = Resources.Load<GameObject>(ToscanaBlackboard.Instance.PathForNextLevel);
    }

    private void Start()
    {
        // The GAME_LEVEL_IDX text is a format string whose {0} receives the next level index,
        // upper-cased.
        titleLabel.text = string.Format(LocalizationManager.Instance.GetText("GAME_LEVEL_IDX"),
            ToscanaBlackboard.Instance.savegame.GetNextLevel().ToString().ToUpper());

        ObjectiveDisplayer objectiveDisplayer = GetComponentInChildren<ObjectiveDisplayer>();
        // Setting winCondition reveals the objective slots and fills in their remaining counts.
        objectiveDisplayer.winCondition = Singleton<Match3BoardGameLogic>.Instance.CurrentWinCondition;

        foreach (PopupButton button in GetComponentsInChildren<PopupButton>())
        {
            LocalizedText localizedText = button.GetComponentInChildren<LocalizedText>();
            // Only the button whose id is "exit" is relabelled, and only when it has a
            // LocalizedText child.
            if (button.id == "exit" && localizedText != null)
            {
                localizedText.key = isRetry ? "RETRY" : "EXIT";
            }
        }
    }

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "exit")
        {
            PopupManager.Instance.Done(this, () => onExit.SafeInvoke());
        }
        else if (_buttonTag == "continue")
        {
            PopupManager.Instance.Done(this, () => onContinue.SafeInvoke());
        }
    }

    public static void Show(bool isRetry = false, System.Action _onContinue = null, System.Action _onExit = null)
    {
        LevelExitConfirmPopup popup = PopupManager.CreatePopupFromName("Game/LevelExitConfirmPopup").GetComponent<LevelExitConfirmPopup>();
        popup.onContinue = _onContinue;
        popup.onExit = _onExit;
        // Start reads isRetry, so it must be set here, before the popup is shown.
        popup.isRetry = isRetry;
        PopupManager.Instance.Show(popup);
    }
}
