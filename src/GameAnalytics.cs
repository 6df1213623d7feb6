/*
 * Gathers per-mission statistics from board and game events and sends them to Analytics: a
 * missionStarted event when a game starts, and one finish event when the game state machine moves
 * into its quit state. Start subscribes only to the start-game event. That handler builds the
 * shared base parameters, reads the starting figures and subscribes the move, win, board, shuffle,
 * power-up and state handlers, which OnDestroy removes. The finish event copies the base
 * parameters, so a game start must be handled before the quit transition. Apart from accumCombos,
 * the counters only grow during one component's lifetime.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;

public class GameAnalytics : MonoBehaviour
{
    /// <summary>
    /// One GUID per component instance, sent as missionID in every event.
    /// </summary>
    private string uniqueGameId;

    private Pelmelio.Core.Match3BoardGameLogic gameLogic;
    private Dictionary<string, object> baseGameEventParams;
    /// <summary>
    /// The number of available combos the board provider reports at game start.
    /// </summary>
    private int initialSpecialTilesCount;
    /// <summary>
    /// The moves left on the lose condition at game start.
    /// </summary>
    private int userMaxMoves;
    private int userMoves;
    /// <summary>
    /// The longest chain of matches seen after a single move; see MatchRuleBaseOnOnMatchRuleRaised.
    /// </summary>
    private int maxCombo;
    /// <summary>
    /// The number of matches in the current move's chain; reset to 1 on each new move.
    /// </summary>
    private int accumCombos;
    private int totalDestroyedTiles;
    private int activatedSingleSpecials;
    private int activatedMixSpecials;
    private int userCreatedSpecials;
    private int powerUpUsed;
    private int totalReshuffles;

    // ROUTINES
    void Start()
    {
        gameLogic = Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Match3BoardGameLogic>.Instance;

        uniqueGameId = Guid.NewGuid().ToString();

        Pelmelio.Core.Match3BoardGameLogic.OnStartGame += Match3BoardGameLogic_OnStartGame;
    }

    void OnDestroy()
    {
        Pelmelio.Core.Match3BoardGameLogic.OnStartGame -= Match3BoardGameLogic_OnStartGame;
        Pelmelio.Core.Match3BoardGameLogic.OnWinBoard -= Match3BoardGameLogicOnOnWinBoard;

        // These checks let unsubscribing run even when the game logic, state machine or controller
        // manager is absent.
        if(gameLogic != null && gameLogic.CurrentLoseCondition != null)
        {
            gameLogic.CurrentLoseCondition.OnNewMove -= GameLogic_loseConditions_OnNewMove;
        }
        if(SceneSingleton<GameFSM>.Instance != null && SceneSingleton<GameFSM>.Instance.fsm != null)
        {
            SceneSingleton<GameFSM>.Instance.fsm.OnStateChanged -= GameFSM_Instance_fsm_OnStateChanged;
        }
        
        Match3BoardElement.OnAnyElementDestroyed -= Match3BoardElementOnOnAnyElementDestroyed;
        MatchRuleComboBase.OnMatchComboCreated -= OnMatchComboCreated;
        MatchRuleBase.OnMatchRuleRaised -= MatchRuleBaseOnOnMatchRuleRaised;
        BoardShuffleController.OnBoardShuffleDetected -= BoardShuffleController_OnBoardShuffleRequired;

        if (Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Controller.ControllerManager>.IsInstanceValid)
        {
            var PUController = Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Controller.ControllerManager>.Instance.GetController<Pelmelio.Core.Controller.PowerUpsController>();

            if (PUController != null)
            {
                PUController.OnPowerUpUsed -= OnOnPowerUpUsed;
            }
        }
    }
    
    private void Match3BoardGameLogic_OnStartGame()
    {
        // Kept for the whole mission and copied into the finish event; "feature" is sent as the
        // literal "tbd".
        baseGameEventParams = new Dictionary<string, object>
        {
            { "isTutorial", SceneSingleton<ToscanaTutorialManager>.Instance != null },
            { "context", ToscanaBlackboard.Instance.savegame.CurrentGameContext.ToString() },
            { "missionID", uniqueGameId },
            { "missionName", Analytics.NextLevelAnalyticsName },
            { "realMissionName", Analytics.NextRealLevelAnalyticsName },
            { "winCondition", gameLogic.CurrentWinCondition.GetLevelType(gameLogic.CurrentLoseCondition) },
            { "feature", "tbd"}
        };

        Singleton<Analytics>.Instance.Log("missionStarted", baseGameEventParams);

        initialSpecialTilesCount = gameLogic.CurrentBoardData.Provider.GetAvailableCombos().Count;
        userMaxMoves = gameLogic.CurrentLoseCondition.GetLoseCondLeft();

        gameLogic.CurrentLoseCondition.OnNewMove += GameLogic_loseConditions_OnNewMove; //un-sub in OnDestroy
        Pelmelio.Core.Match3BoardGameLogic.OnWinBoard += Match3BoardGameLogicOnOnWinBoard; //un-sub in OnDestroy

        MatchRuleBase.OnMatchRuleRaised += MatchRuleBaseOnOnMatchRuleRaised;

        Match3BoardElement.OnAnyElementDestroyed += Match3BoardElementOnOnAnyElementDestroyed;
        MatchRuleComboBase.OnMatchComboCreated += OnMatchComboCreated;
        BoardShuffleController.OnBoardShuffleDetected += BoardShuffleController_OnBoardShuffleRequired;

        SceneSingleton<GameFSM>.Instance.fsm.OnStateChanged += GameFSM_Instance_fsm_OnStateChanged;

        Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Controller.ControllerManager>.Instance.GetController<Pelmelio.Core.Controller.PowerUpsController>().OnPowerUpUsed += OnOnPowerUpUsed;
    }

    private void Match3BoardGameLogicOnOnWinBoard(BoardData _boardData)
    {
        // Moves stop being counted only once the last board is won; on earlier boards the handler
        // stays.
        if (!Pelmelio.Core.Match3BoardGameLogic.Instance.HasNextBoard())
        {
            //last board!
            gameLogic.CurrentLoseCondition.OnNewMove -= GameLogic_loseConditions_OnNewMove;
        }
    }

    private void GameFSM_Instance_fsm_OnStateChanged(FSM _fsm, FSM.StateI _prevState, FSM.StateI _newState)
    {
        // Only transitions into the quit state log anything, and the previous state picks the
        // reason. Lose reasons other than the three listed log nothing.
        if (_newState == SceneSingleton<GameFSM>.Instance.stateQuit)
        {
            if (_prevState == SceneSingleton<GameFSM>.Instance.stateWin)
            {
                LogGameFinished(terminationReason: "missionCompleted");
            }
            else if (_prevState == SceneSingleton<GameFSM>.Instance.stateLose)
            {
                switch (SceneSingleton<GameFSM>.Instance.stateLose.loseReason)
                {
                    case GameFSMStateLose.LoseReason.EndOfMoves:
                        LogGameFinished(terminationReason: "missionFailed");
                        break;
                    case GameFSMStateLose.LoseReason.ExplicitRetry:
                    case GameFSMStateLose.LoseReason.ExplicitQuit:
                        LogGameFinished(terminationReason: "missionAbandoned");
                        break;
                }
            }
        }
    }


    /// <summary>
    /// Log once the Win / Lose / Leave Game Finished event.
    /// </summary>
    private void LogGameFinished(string terminationReason)
    {
        // A new dictionary seeded from the base parameters, so the additions here leave
        // baseGameEventParams unchanged.
        var eventParams = new Dictionary<string, object>(baseGameEventParams)
        {
            { "totalSpecialsInitial", initialSpecialTilesCount },
            { "userMaxMoves", userMaxMoves },
            { "userMoves", userMoves },
            { "maxCombo", maxCombo },
            { "totalTiles", totalDestroyedTiles },
            { "totalSingleSpecialsComboUsed", activatedSingleSpecials },
            { "totalDoubleSpecialsComboUsed", activatedMixSpecials },
            { "totalSpecialsCombo", userCreatedSpecials },
            { "totalPUUsed", powerUpUsed },
            { "totalReshuffles", totalReshuffles },
        };

        // A win also adds a reward of the win state's level coins plus one star, and whether free
        // fall was skipped.
        if (terminationReason == "missionCompleted")
        {
            int levelCompletedCoinsEarned = SceneSingleton<GameFSM>.Instance.stateWin.TotalLevelCompletedCoins;

            Reward levelRewardCoins = new Reward(Reward.RewardNames.Coins, levelCompletedCoinsEarned);
            Reward levelRewardStars = new Reward(Reward.RewardNames.Stars, 1);

            Dictionary<string, object> levelRewardParams = Reward.GetAnalyticsInfo(levelRewardCoins, levelRewardStars);
            Dictionary<string, object> missionCompletedReward = new Dictionary<string, object>(levelRewardParams);
            // rewardName is set on a copy rather than on the dictionary returned by
            // GetAnalyticsInfo.
            missionCompletedReward["rewardName"] = "missionCompletedReward";

            eventParams["reward"] = missionCompletedReward;

            eventParams["skipFreeFall"] = SceneSingleton<GameFSM>.Instance.stateRunning.freeFallSkipped;
        }

        // The termination reason doubles as the event name.
        Singleton<Analytics>.Instance.Log(terminationReason, eventParams);
    }


    #region LOGGING ON BOARD EVENTS


    private void OnMatchComboCreated(MatchRuleBase _rule)
    {
        // A combined-tiles rule counts as a double special; any other combo rule counts as a
        // special the user created.
        if (_rule is ComboMatchRuleTilesCombined)
        {
            activatedMixSpecials++;
        }
        else
        {
            userCreatedSpecials++;
        }
    }

    private void Match3BoardElementOnOnAnyElementDestroyed(Match3BoardElement _boardElem)
    {
        // Only DefaultTile elements count. ComboTileBase is tested inside that branch, so a
        // special tile counts as an activated single special and not as a plain destroyed tile.
        if (_boardElem is DefaultTile)
        {
            if (_boardElem is ComboTileBase)
            {
                activatedSingleSpecials++;
            }
            else
            {
                totalDestroyedTiles++;
            }
        }
    }
    #endregion

    /***
     * When a new move is performed, increase the move count by 1, and set the accumulative combos = 1 (do not rebound the MAX CONBO)
     * */
    private void GameLogic_loseConditions_OnNewMove()
    {
        userMoves++;
        // The chain starts at 1 rather than 0 because the move's own match is its first link; each
        // later cascade adds one.
        accumCombos = 1;
    }

    private void MatchRuleBaseOnOnMatchRuleRaised(MatchRuleBase _rule, List<DefaultTile> _tiles)
    {
        // A match that contains any tile the user moved is the move's direct match: it makes
        // maxCombo at least 1 and does not extend the chain.
        foreach (var tile in _tiles)
        {
            if (tile.tileMovedByUser)
            {
                maxCombo = Mathf.Max(maxCombo, 1);
                return;
            }
        }

        //pro-rebound
        if (!gameLogic.CurrentWinCondition.isCompleted)
        {
            // Cascades extend the chain only while the win condition is not yet completed.
            accumCombos++;
        }

        // Example: a move sets accumCombos to 1 and its direct match leaves it there; two cascades
        // then raise it to 2 and 3, so maxCombo becomes 3 if it was lower.
        maxCombo = Mathf.Max(maxCombo, accumCombos);
    }

    private void OnOnPowerUpUsed(string _powerUpId)
    {
        powerUpUsed++;
    }

    private void BoardShuffleController_OnBoardShuffleRequired()
    {
        // One count per shuffle the board detects.
        totalReshuffles++;
    }
}
