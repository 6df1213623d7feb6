using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The play button's label: the next level of the normal progression.
/// </summary>
public class MapLevelButton : MonoBehaviour
{
    public Text label;

    void OnEnable()
    {
        UpdateLevelButtonWithSaveGame();
    }

    public void UpdateLevelButtonWithSaveGame()
    {
        var level = ToscanaBlackboard.Instance.savegame.GetNextLevel(Savegame.GameContext.NormalProgression);
        label.text = string.Format(LocalizationManager.Instance.GetText("GAME_LEVEL_IDX_SHORT"), level);
    }
}
