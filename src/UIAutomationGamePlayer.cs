/*
 * Plays a match-3 level automatically for testing. On enable it follows GameFSM state changes,
 * turns tutorials off, adds a disabled Match3IAPlayer and, if asked, toggles a
 * GameCheatsController. When the level starts running, win and lose targets are pushed to 9999 and
 * the AI plays for playtestTimeSeconds; then the win target drops to 0 and the moves to 15 so the
 * level ends. On the win state it presses the congratulation panel's button. Only one state
 * coroutine runs at a time.
 */
using System.Collections;
using Pelmelio.Core;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Utils;
using UnityEngine;

public class UIAutomationGamePlayer : MonoBehaviour
{
    public int playtestTimeSeconds = 60;
    public bool addGameCheats;

    private Match3IAPlayer aiPlayer;
    private Coroutine stateCoroutine;

    private void OnEnable()
    {
        if (SceneSingleton<GameFSM>.Instance != null)
        {
            SceneSingleton<GameFSM>.Instance.fsm.OnStateChanged += FsmOnOnStateChanged;

            // The current state is replayed a frame later, with a null previous state, so a level
            // already running is picked up.
            this.DoOnNextFrame(() =>
            {
                FsmOnOnStateChanged(SceneSingleton<GameFSM>.Instance.fsm, null, SceneSingleton<GameFSM>.Instance.fsm.currentState);
            });
        }

        ToscanaBlackboard.Instance.DisableTutorials = true;

        // The AI stays off until the running state enables it.
        aiPlayer = gameObject.GetOrAddComponent<Match3IAPlayer>();
        aiPlayer.enabled = false;
        
        if (addGameCheats)
        {
            var gamelogic = FindObjectOfType<Match3BoardGameLogic>();
            if (gamelogic == null)
            {
                Debug.LogError("There isn't Match3BoardGameLogic in the scene. Can't add Game Cheats");
                return;
            }
            
            // Toggles cheats: an existing controller is removed, otherwise one is added with
            // ForceActivation set.
            var godmode = gamelogic.GetComponent<GameCheatsController>();
            if (godmode != null)
            {
                Destroy(godmode);
            }
            else
            {
                gamelogic.gameObject.AddComponent<GameCheatsController>().ForceActivation = true;    
            }        
        }
    }

    private void OnDisable()
    {
        if (SceneSingleton<GameFSM>.Instance != null)
        {
            SceneSingleton<GameFSM>.Instance.fsm.OnStateChanged -= FsmOnOnStateChanged;
        }
    }

    private void FsmOnOnStateChanged(FSM fsm, FSM.StateI prevState, FSM.StateI newState)
    {
        // Stops the previous state's coroutine so two states never drive the level at once.
        if (stateCoroutine != null)
        {
            StopCoroutine(stateCoroutine);
        }

        if (newState != null)
        {
            // Matches only when the state's ToString equals the bare class name.
            if (newState.ToString() == nameof(GameFSMStateRunning))
            {
                stateCoroutine = StartCoroutine(StateRunningWinCoroutine());
            }
            else if (newState.ToString() == nameof(GameFSMStateWin))
            {
                stateCoroutine = StartCoroutine(StateWinCorotuine());
            }
        } 
    }

    IEnumerator StateWinCorotuine()
    {
        yield return new WaitForSeconds(3);

        var congratulations = FindObjectOfType<GameCongratulationPanel>();
        // OnPointerUp(null) goes through UIButtonClick's own checks, so a non-interactable or
        // delayed button ignores it.
        congratulations.GetComponentInChildren<UIButtonClick>().OnPointerUp(null);
        
        yield return new WaitForSeconds(3);
    }

    IEnumerator StateRunningWinCoroutine()
    {
        var gameLogic = Match3BoardGameLogic.Instance;
        var wc = gameLogic.CurrentWinCondition;
        var lc = gameLogic.CurrentLoseCondition;
        
        // Huge targets keep the level from ending by itself during the playtest.
        SetWinObjective(wc, 9999);
        SetLoseObjective(lc, 9999);
        aiPlayer.enabled = true;
        aiPlayer.OnGameStarted();

        yield return new WaitForSeconds(playtestTimeSeconds);
    
        // A 0 win target completes the level at once; 15 moves are left for the end of the level.
        SetWinObjective(wc, 0);
        SetLoseObjective(lc, 15);
    }

    void SetWinObjective(AbstractWinCondition wc, int objective)
    {
        var destroyWC = wc as DestroyTileWinCondition;
        if (destroyWC != null)
        {
            Debug.Log("setting win condition " + objective);
            // MinTiles is set on every call; the zero branch also marks the condition complete and
            // checks for a win.
            destroyWC.MinTiles = objective;

            if (objective == 0)
            {
                destroyWC.MinTiles = 0;
                destroyWC.CurrentTiles = destroyWC.MinTiles;
                destroyWC.isCompleted = true;
                destroyWC.CheckWin();
            }
        }

        var dropWC = wc as DropTileWinCondition;
        if (dropWC != null)
        {
            Debug.Log("setting win condition " + objective);
            dropWC.MinDrops = objective;

            if (objective == 0)
            {
                dropWC.MinDrops = 0;
                dropWC.CurrentDrops = 0;
                dropWC.isCompleted = true;
                dropWC.CheckWin();
            }
        }
        
        // A combined condition is handled by recursing into each child, so nested combinations
        // also get the objective.
        var combinedWC = wc as CombinedWinCondition;
        if (combinedWC != null)
        {
            foreach (var w in combinedWC.Conditions)
            {
                SetWinObjective(w, objective);
            }
        }
    }

    void SetLoseObjective(AbstractLoseCondition lc, int objective)
    {
        // Only move-based lose conditions change; any other kind is left as it is.
        var moveLoss = lc as MoveLoseCondition;
        if (moveLoss != null)
        {
            moveLoss.MovesLeft = objective;
        }
    }
}
