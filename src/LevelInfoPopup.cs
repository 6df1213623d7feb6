/*
 * Pre-level popup that loads the next level's board data, logs a missionOpened event, shows the
 * level number and objective, and passes booster choices on when the player plays. Level data
 * comes from a level object already present in a map scene, or else is deserialized from the next
 * level's JSON resource. Awake loads the data so Start can read its win condition. Play and close
 * run the callbacks given to Show once the popup has closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using Pelmelio.Serialization;
using Pelmelio.Core.Data;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Pelmelio.Core.Utils;

public class LevelInfoPopup : Popup {
    public Text titleLabel;

    public Action onPlay;
    public Action onClose;
    public BoostersDisplayer boostersDisplayer;

    private Match3BoardRenderer levelRenderer;

    private BoardData levelData;

    private void Awake() {
        var levelInfo = LoadLevelInfo();
        levelData = levelInfo.GetComponentInChildren<BoardData>();

        var savegame = ToscanaBlackboard.Instance.savegame;
        var analytics = Singleton<Analytics>.Instance;

        // Counts as a tutorial only in normal progression and when a tutorial resource exists for
        // the next level number.
        var isTutorial = savegame.CurrentGameContext == Savegame.GameContext.NormalProgression &&
            Resources.Load("Levels/Tutorials/Tutorial_Level_" + savegame.GetNextLevel(Savegame.GameContext.NormalProgression)) != null;
        analytics.Log("missionOpened", new Dictionary<string, object> {
            {"context", savegame.CurrentGameContext.ToString()},
            {"missionName", Analytics.NextLevelAnalyticsName},
            {"realMissionName", Analytics.NextRealLevelAnalyticsName},
            {"feature", "tbd"},
            {"winCondition", levelData.WinCondition.GetLevelType(levelData.LoseCondition) },
            {"isTutorial", isTutorial }
        });
    }

    /// <summary>
    /// Returns the next level's GameObject, either found in the scene or built from data.
    /// </summary>
    private GameObject LoadLevelInfo() {
        GameObject levelInfo = null;

        // In a map scene the level objects already exist, so the one named Level_ plus the next
        // real level index is reused.
        if(SceneManager.GetActiveScene().name.Contains("Map")) {
            List<LevelData> objs = ToscanaTools.FindObjectsOfTypeInScene<LevelData>();

            for(int i = 0; i < objs.Count; i++)
            {
                if(objs[i].name == ("Level_" + ToscanaBlackboard.Instance.NextLevelRealIndex))
                {
                    levelInfo = objs[i].gameObject;
                    break;
                }
            }
        }

        // Without a scene object, the level is built from its JSON resource at the blackboard's
        // path for the next level.
        if(levelInfo == null)
        {
            var levelPath = ToscanaBlackboard.Instance.PathForNextLevel;
            var levelJson = Resources.Load<TextAsset>(levelPath);
            levelInfo = LevelGameObjectSerializer.DeserializeLevelDataInfoToGameObjectFromStringText(levelJson.text);

            // levelInfo goes to scene hierarchy after being instantiated and needs to be removed or set as inactive gameObject
            ToscanaBlackboard.Instance.DoOnNextFrame(() => levelInfo.gameObject.SetActive(false));
        }

        return levelInfo.gameObject;
    }


    private void Start() {
        // The inspector value of titleLabel is replaced by the first Text found among the
        // children.
        titleLabel = GetComponentInChildren<Text>();
        titleLabel.text = string.Format(LocalizationManager.Instance.GetText("GAME_LEVEL_IDX"), ToscanaBlackboard.Instance.savegame.GetNextLevel()).ToUpper();

        var objective = GetComponentInChildren<ObjectiveDisplayer>();
        objective.winCondition = levelData.WinCondition;
    }

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        if(_buttonTag == "close") {
            PopupManager.Instance.Done(this,() => {
                onClose.SafeInvoke();
            });
        }
        else if(_buttonTag == "play") {
            if(boostersDisplayer != null) {
                var boosters = boostersDisplayer.GetSelectedBoosters();
                // The shared booster list is cleared first so only this selection is carried into
                // the level.
                ToscanaBlackboard.Instance.boostersToExecuteInGame.Clear();
                for(int i = 0; i < boosters.Count; i++) {
                    ToscanaBlackboard.Instance.boostersToExecuteInGame.Add(boosters[i]);
                }
            }
            PopupManager.Instance.Done(this,() => {
                onPlay.SafeInvoke();
            });
        }
        else if(_buttonTag.StartsWith("Booster")) {
            // Booster tags carry the id after the prefix, so "Booster2" selects booster 2; parsing
            // throws if the rest is not a number.
            int boosterId = int.Parse(_buttonTag.Replace("Booster", string.Empty));
            if(boostersDisplayer != null) {
                boostersDisplayer.SelectItem(boosterId);
            }
        }
    }

    public static void Show(Action _onPlay = null, Action _onClose = null) {
        var popup = PopupManager.CreatePopupFromName("Map/LevelInfoPopup").GetComponent<LevelInfoPopup>();
        popup.onPlay = _onPlay;
        popup.onClose = _onClose;

        PopupManager.Instance.Show(popup);
    }
}
