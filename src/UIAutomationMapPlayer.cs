/*
 * Clicks through the map scene automatically. It follows MapFSM state changes, replaying the
 * current state at once, and turns on a DialogManagerAutoplayer. In the sequence state it loops
 * every few seconds, answering dialog choices, skipping minigames and closing end-of-day,
 * task-completed and piggy-naming popups. In the idle state it buys the first affordable open
 * task, or else presses Play and the level popup's play button. In the edit state it picks a
 * random map option and presses Done. Buttons are pressed by calling OnPointerUp(null) on them,
 * and each state change stops the previous coroutine.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIAutomationMapPlayer : MonoBehaviour
{
    public bool skipTasks = false;
    
    private Coroutine stateCoroutine;

    private void OnEnable()
    {
        if (SceneSingleton<MapFSM>.Instance != null)
        {
            SceneSingleton<MapFSM>.Instance.fsm.OnStateChanged += FsmOnOnStateChanged;

            // Unlike the game player, the replay is immediate and happens only when a current
            // state exists.
            if (SceneSingleton<MapFSM>.Instance.fsm != null && SceneSingleton<MapFSM>.Instance.fsm.currentState != null)
            {
                FsmOnOnStateChanged(SceneSingleton<MapFSM>.Instance.fsm, null,
                    SceneSingleton<MapFSM>.Instance.fsm.currentState);
            }
        }

        var dialogsanddays = gameObject.GetOrAddComponent<DialogManagerAutoplayer>();
        dialogsanddays.autoplay = true;
    }

    private void OnDisable()
    {
        if (SceneSingleton<MapFSM>.Instance != null)
        {
            SceneSingleton<MapFSM>.Instance.fsm.OnStateChanged -= FsmOnOnStateChanged;
        }
    }

    private void FsmOnOnStateChanged(FSM fsm, FSM.StateI prevState, FSM.StateI newState)
    {
        if (stateCoroutine != null)
        {
            StopCoroutine(stateCoroutine);
        }

        // newState is not null-checked here, unlike in the game player, so a null state throws.
        if (newState.ToString() == nameof(MapFSMStateSequence))
        {
            stateCoroutine = StartCoroutine(StateSequenceCoroutine());
        }
        else if (newState.ToString() == nameof(MapFSMStateIdle))
        {
            stateCoroutine = StartCoroutine(StateIdleCoroutine());
        }
        else if (newState.ToString() == nameof(MapFSMStateEdit))
        {
            stateCoroutine = StartCoroutine(StateEditCoroutine());
        }
    }

    IEnumerator StateEditCoroutine()
    {
        yield return new WaitForSeconds(2);

        // Random.Range with ints excludes the maximum, so the index runs from 0 to Length - 1; an
        // empty array makes the index 0 and the access throws.
        var options = FindObjectOfType<MapOptionSelector>(). GetComponentsInChildren<UIButtonClick>();
        options[Random.Range(0, options.Length)].OnPointerUp(null);
        
        yield return new WaitForSeconds(2);

        // BtnDone is searched for by name below the MapUI object.
        var doneBtn = GameObject.Find("MapUI").transform.FindRecursively("BtnDone").GetComponent<UIButtonClick>();
        doneBtn.OnPointerUp(null);
    }

    IEnumerator StateIdleCoroutine()
    {
        yield return new WaitForSeconds(3);

        // A tasks popup left open is closed first so the map buttons can be reached.
        var tasksPopup = FindObjectOfType<TasksPopup>();
        if (tasksPopup != null)
        {
            tasksPopup.OnPopupPanelButtonClick("close");
            yield return new WaitForSeconds(2);
        }

        var currStars = ToscanaBlackboard.Instance.savegame.starsCount;
        Task taskToDo = null;
        // Takes the first open task the player can afford, in the order GetOpenTasks gives; with 5
        // stars and costs 8, 3, 2, the task costing 3 is chosen.
        var tasks = SceneSingleton<MapFSM>.Instance.daySequencePlayer.GetOpenTasks().Select(tn => tn.task);
        foreach (var task in tasks)
        {
            if (task.Cost <= currStars)
            {
                taskToDo = task;
                break;
            }
        }
        
        // Tasks
        if (taskToDo != null && !skipTasks)
        {
            var tasksBtn = GameObject.Find("MapUI").transform.FindRecursively("BtnTasks").GetComponent<UIButtonClick>();
            tasksBtn.OnPointerUp(null);
            
            yield return new WaitForSeconds(2);
            
            // The popup opened by BtnTasks is searched again after the wait, because it is only
            // created or shown by that click.
            var taskviews = FindObjectOfType<TasksPopup>().GetComponentsInChildren<TaskView>();
            foreach (var taskview in taskviews)
            {
                // There is no break, so every view showing this task gets its button pressed.
                if (taskview.Task == taskToDo)
                {
                    taskview.GetComponentInChildren<PopupButton>().OnPointerUp(null);
                }
            }
        }
        else
        {
            // Play
            var playbtn = GameObject.Find("MapUI").transform.FindRecursively("BtnPlay").GetComponent<UIButtonClick>();
            playbtn.OnPointerUp(null);
        
            yield return new WaitForSeconds(2);
        
            var popup = FindObjectOfType<LevelInfoPopup>();
            // ButtonPlay is inside the level info popup, which must have appeared during the
            // 2-second wait.
            popup.transform.FindRecursively("ButtonPlay").GetComponent<PopupButton>().OnPointerUp(null);
        }
    }

    IEnumerator StateSequenceCoroutine()
    {
        // Never returns on its own; it runs until the next state change stops it.
        while (true)
        {
            yield return new WaitForSeconds(3);

            var dialogOptions = FindObjectOfType<DialogSelectOptionsPopup>();
            // Each pass checks the popups in a fixed order, and each one is optional.
            if (dialogOptions != null && dialogOptions.gameObject.activeSelf)
            {
                yield return new WaitForSeconds(2);

                var optionButtons = dialogOptions.gameObject.GetComponentsInChildren<UIButtonClick>();
                optionButtons[Random.Range(0, optionButtons.Length)].OnPointerUp(null);

                yield return new WaitForSeconds(2);
            }

            var minigamesUI = FindObjectOfType<MiniGamesUI>();
            if (minigamesUI != null && minigamesUI.gameObject.activeSelf)
            {
                // After canBeSkipped is set, the loop below polls every 5 seconds until a
                // UIButtonClick appears under the minigames UI.
                minigamesUI.GetComponentInChildren<MiniGameActivity>().canBeSkipped = true;

                UIButtonClick skipButton = null;
                while (skipButton == null)
                {
                    yield return new WaitForSeconds(5);
                    skipButton = minigamesUI.GetComponentInChildren<UIButtonClick>();
                }
                    
                
                skipButton.OnPointerUp(null);

                yield return new WaitForSeconds(2);
            }

            var endOfDayPopup = FindObjectOfType<UIEndOfDayPopup>();
            if (endOfDayPopup != null)
            {
                yield return new WaitForSeconds(3);

                var button = endOfDayPopup.GetComponentInChildren<UIButtonClick>();
                button.OnPointerUp(null);

                yield return new WaitForSeconds(2);
            }

            var taskCompletedPopup = FindObjectOfType<UITaskCompletedPopup>();
            if (taskCompletedPopup != null)
            {
                yield return new WaitForSeconds(3);

                // The second null check matters because the popup may be destroyed during the
                // wait, and a destroyed Unity object compares equal to null; Reward_UI must be a
                // direct child.
                if (taskCompletedPopup != null && taskCompletedPopup.transform.Find("Reward_UI").gameObject.activeSelf)
                {
                    yield return new WaitForSeconds(5);

                    taskCompletedPopup.OnPopupPanelButtonClick("close");
                }
            }

            var namePiggypopup = FindObjectOfType<NamePiggyPopup>();
            if (namePiggypopup != null)
            {
                yield return new WaitForSeconds(3);

                // The name is filled in before OK is pressed so the popup gets a value.
                namePiggypopup.inputField.text = "RoboPig";
                namePiggypopup.OnPopupPanelButtonClick("ok");

                yield return new WaitForSeconds(5);
            }
        }
    }
}
