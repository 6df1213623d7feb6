/*
 * Applies and reads back debug cheat values keyed by ActionCheat.tagAction. ExecuteAction parses
 * the entered text and writes it into time scale, savegame, lives, power-up, tutorial, node or
 * language state, refreshing map UI where a MapFSM exists. UpdateValue shows each current value in
 * the first given object's CheatItem, so the popup opens with live values. Unknown tags do nothing
 * in either method.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class GeneralCheatsActions : AbstractCheatActions
{
    public override void ExecuteAction(ActionCheat _actionCheat, string _value)
    {
        // Every numeric case uses int.TryParse, so text that is not a whole number, e.g. 1.5 or
        // empty, leaves the state unchanged.
        int _assignValue = 0;
        switch (_actionCheat.tagAction)
        {
            case "timeScale":
                // Only whole-number scales pass here, e.g. 2 doubles speed and 0 pauses.
                if (int.TryParse(_value, out _assignValue))
                    Time.timeScale = _assignValue;
                break;
            case "stars":
                if (int.TryParse(_value, out _assignValue))
                {
                    ToscanaBlackboard.Instance.savegame.starsCount = _assignValue;
                    // The map star display is refreshed only when a MapFSM is present in the
                    // scene.
                    if (SceneSingleton<MapFSM>.Instance != null)
                        SceneSingleton<MapFSM>.Instance.mainUI.GetComponentInChildren<UIStars>().UpdateStarsWithSaveGame();
                }
                break;
            case "coins":
                if (int.TryParse(_value, out _assignValue))
                    ToscanaBlackboard.Instance.savegame.coins = _assignValue;
                break;
            case "level":
                if (int.TryParse(_value, out _assignValue))
                {
                    // Stored as the next level under normal progression; UpdateValue reads it back
                    // from the same context.
                    ToscanaBlackboard.Instance.savegame.SetNextLevel(_assignValue, Savegame.GameContext.NormalProgression);

                    if (SceneSingleton<MapFSM>.Instance != null)
                        SceneSingleton<MapFSM>.Instance.mainUI.GetComponentInChildren<MapLevelButton>().UpdateLevelButtonWithSaveGame();
                }
                    
                break;
            case "powerups":
                if (int.TryParse(_value, out _assignValue))
                    Pelmelio.Core.Data.PowerUpsSet.Instance.GetPrefabByPowerUpType(PowerupType.Hammer).Amount = _assignValue;
                break;
         
			case "lives":
                if (int.TryParse(_value, out _assignValue))
                   LivesSystem.Instance.Lives = _assignValue;
                break;
            case "infiniteLivesTime":
                // Zero or negative amounts are ignored.
                if (int.TryParse(_value, out _assignValue) && _assignValue > 0)
                {
                    LivesSystem.AddInfiniteLivesPeriod(_assignValue, true);
                }
                break;
            case "chooseNode":
                // The value has the form day_nodes. For example, 3_a gives day 3 with nodes a,
                // while 3 alone passes null nodes. A day that is not numeric skips the change.
                // NodeSelectorPopup builds this format.
                var res = _value.Split('_');
                int dayId = 0;
                if (int.TryParse(res[0], out dayId))
                {
                    ToscanaBlackboard.Instance.SetCurrentDayAndNodes(dayId,
                        res.Length > 1 ? res[1] : null);
                }
                break;
            case "noTutorials":
                // Only the exact text ON enables this; any other text, including on, disables
                // tutorials.
                ToscanaBlackboard.Instance.DisableTutorials = _value.Equals("ON");
                break;  
            case "languageSelector":
                // The value must be a SystemLanguage name, as the language item displays it;
                // Enum.Parse throws on any other text.
                var lang = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), _value);
                LocalizationManager.Instance.LoadLanguage(lang, true); 
                break;
        }
    }

    /// <summary>
    /// Expects at least one object with a CheatItem at index 0.
    /// </summary>
    public override void UpdateValue(ActionCheat actionCheat,GameObject[] component)
    {
        switch (actionCheat.tagAction)
        {
            case "timeScale":
               component[0].GetComponent<CheatItem>().ChangeInputFielText(Time.timeScale.ToString());
                break;
            case "stars":
                component[0].GetComponent<CheatItem>().ChangeInputFielText(ToscanaBlackboard.Instance.savegame.starsCount.ToString()); 
                break;
            case "coins":
                component[0].GetComponent<CheatItem>().ChangeInputFielText(ToscanaBlackboard.Instance.savegame.coins.ToString());
                break;
            case "level":
                component[0].GetComponent<CheatItem>()
                    .ChangeInputFielText(ToscanaBlackboard.Instance.savegame.GetNextLevel(Savegame.GameContext.NormalProgression).ToString() );
                break;
            case "powerups":
                component[0].GetComponent<CheatItem>().ChangeInputFielText(Pelmelio.Core.Data.PowerUpsSet.Instance.GetPrefabByPowerUpType(PowerupType.Hammer).Amount.ToString());
                break;
            case "lives":
                component[0].GetComponent<CheatItem>().ChangeInputFielText(LivesSystem.Instance.Lives.ToString() );
                break;
            case "infiniteLivesTime":
                // Shows ON or OFF rather than a duration. Applying that text unchanged fails
                // TryParse in ExecuteAction and adds no time.
                component[0].GetComponent<CheatItem>().ChangeInputFielText(LivesSystem.InfiniteLives ? "ON" : "OFF");
                break;
            case "noTutorials":
                break;
            case "languageSelector":
                // Language and node items show their value in itemText rather than through the
                // input field.
                component[0].GetComponent<CheatItem>().itemText.text = LocalizationManager.Instance.GetLanguageLoaded();
                break;
            case "chooseNode":
                component[0].GetComponent<CheatItem>().itemText.text =
                    ToscanaBlackboard.Instance.GetDayAndCurrentNodes();
                break;
        }
    }
}
