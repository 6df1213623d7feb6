/*
 * Runs the tutorial step components attached to its own GameObject one after another, starting one
 * second after the board game starts. While it lives, hints are turned off once play starts and
 * booster throws are locked; destroying it restores both and hides the tutorial overlay. Steps
 * chain through ExecuteNextAction, which each step's completion calls again.
 */
using System;
using Pelmelio.Core;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using UnityEngine;

public class ToscanaTutorialManager : SceneSingleton<ToscanaTutorialManager>
{
    /// <summary>
    /// How to:
    /// Create a new prefab from ToscanaTutorial.prefab
    /// Attach the correct tutorial script to it
    /// Add the tutorial to the list of actions on the loaded level
    /// </summary>
    [HideInInspector]
    public ToscanaTutorialBase[] actions;
    [HideInInspector]
    public int actionIdx;
    [HideInInspector]
    public GameObject dialogManagerSelectorPrefab;
    [HideInInspector]
    public GameObject highlightEffect;

    private HintsController hintsController = null;
    private TC_BoostersController boostersController;
    private Action handleOnStartGame = null;

    public static Action<int> OnStartAnyAction;
    public static Action OnFinishAllActions;
    //------------------------------------------------
    void Start()
    {
        // With tutorials disabled the object removes itself at once, and OnDestroy still hides the
        // overlay's parent.
        if(ToscanaBlackboard.Instance.DisableTutorials)
        {
            Destroy(this.gameObject);
            return;
        }

        this.highlightEffect = Resources.Load("Levels/Tutorials/Effect_Tutorial_MarkObjective") as GameObject;

        var controllerManager = Pelmelio.Core.Utils.Singleton<ControllerManager>.Instance;
        hintsController = controllerManager.GetController<HintsController>();
        this.boostersController = controllerManager.GetController<TC_BoostersController>();

        this.boostersController.throwLock.Lock();

        // Steps run in the order GetComponents returns them.
        actions = GetComponents<ToscanaTutorialBase>();

        if (actions.Length > 0)
        {
            foreach (var action in actions)
            {
                // All steps start disabled, and only the running one is enabled.
                action.enabled = false;
            }

            GameFSM.Instance.tutorialsHighlight.transform.parent.gameObject.SetActive(true);
            GameFSM.Instance.tutorialsHighlight.SetActive(false);

            // The first DialogManagerSelector under the overlay, found even if inactive, becomes
            // the template that Highlight takes pooled copies of.
            dialogManagerSelectorPrefab = GameFSM.Instance.tutorialsHighlight.GetComponentInChildren<DialogManagerSelector>(true).gameObject;
            dialogManagerSelectorPrefab.SetActive(false);

            // Runs once: it unsubscribes itself first, so a later OnStartGame does not restart the
            // sequence.
            handleOnStartGame = () =>
            {
                Match3BoardGameLogic.OnStartGame -= handleOnStartGame;

                hintsController.Enable(false);

                this.DoAfterSeconds(1.0f, () => 
                {
                    ExecuteNextAction();
                });
            };

            Match3BoardGameLogic.OnStartGame += handleOnStartGame;
        }
    }
    //------------------------------------------------
    void OnDestroy()
    {
        if (this.handleOnStartGame != null)
            Match3BoardGameLogic.OnStartGame -= this.handleOnStartGame;
        if (SceneSingleton<GameFSM>.Instance != null &&
            SceneSingleton<GameFSM>.Instance.tutorialsHighlight != null &&
            SceneSingleton<GameFSM>.Instance.tutorialsHighlight.transform.parent != null)
        {
            SceneSingleton<GameFSM>.Instance.tutorialsHighlight.transform.parent.gameObject.SetActive(false);
        }

        if (this.hintsController != null)
            this.hintsController.Enable(true);

        if (this.boostersController != null)
            this.boostersController.throwLock.Unlock(false);
    }
    //------------------------------------------------
    private void ExecuteNextAction()
    {
        // actionIdx counts the steps already started, so it also indexes the next one.
        if (actionIdx < actions.Length)
        {
            // disable previous action
            if (this.actionIdx >= 1)
            {
                this.actions[actionIdx - 1].enabled = false;
            }

            // start the new action
            var action = this.actions[actionIdx++];
            action.enabled = true;
            action.GoBase(this, ExecuteNextAction);

            // Fires after GoBase with the incremented index, so listeners see 1 for the first
            // step.
            OnStartAnyAction.SafeInvoke(this.actionIdx);
        }
        else
        {
            OnFinishAllActions.SafeInvoke();

            // Destroying the manager triggers OnDestroy, which re-enables hints and unlocks
            // boosters.
            Destroy(gameObject);
        }
    }
}
