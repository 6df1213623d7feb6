/*
 * Writes the next level index into the Text once, on Awake, using the localized short level
 * format.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Text))]
public class GameLevelLabel : MonoBehaviour {

    void Awake () {

        GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetText("GAME_LEVEL_IDX_SHORT"), 
                                                  ToscanaBlackboard.Instance.savegame.GetNextLevel().ToString());
    }
}
