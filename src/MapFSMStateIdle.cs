/*
 * Idle state of the map state machine. Enter shows the main UI, refreshes the stars and task
 * badge, may arm the automatic tasks popup and subscribes to global button and long-press events,
 * and Exit undoes this. Each Execute enables FreeWill components once, tries one automatic popup
 * and treats Escape as the pause button when no popup is open. Button tags open popups or change
 * state, and a long press on a customizable item switches to the edit state.
 */
using System;
using DG.Tweening;
using Match3Engine;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class MapFSMStateIdle : FSM.State
{
	private bool automaticPopupShown = false;
	private UITasksBadge taskBadge;
	public bool autoshowTasksPopup = false;

	/// <summary>
	/// When the day sequence player has no current graph, the tasks button shows the no-more-tasks
	/// popup instead of the task list.
	/// </summary>
	private bool NoMoreDays
	{
		get
		{
			return SceneSingleton<MapFSM>.Instance.daySequencePlayer.CurrentGraph == null;
		}
	}

    public UICheats cheatsButton;

    private GameObject goMainUI;

    /// <summary>
    /// Set on Enter so FreeWill is switched on in the first Execute rather than in Enter. Exit
    /// disables FreeWill only if that first Execute has already run.
    /// </summary>
    private bool enableFreeWillPending = true;

    public event Action OnTaskButtonClicked;

    public override void Enter()
	{
		base.Enter();

		goMainUI = SceneSingleton<MapFSM>.Instance.mainUI;
		goMainUI.SetActive(true);
		goMainUI.GetComponentInChildren<UIStars>().UpdateStarsWithSaveGame();
		goMainUI.GetComponent<UIAnimations>().PlayShowAnimation(null);
        cheatsButton.ShowCheats();

        taskBadge = SceneSingleton<MapFSM>.Instance.mainUI.GetComponentInChildren<UITasksBadge>();
		taskBadge.UpdateBadge();

		// On day 0, a positive saved DialogUnlockTask_TaskAvailable arms the tasks popup, and -1
		// is the value used when the key is absent.
		if (ToscanaBlackboard.Instance.savegame.CurrentDay == 0 && PlayerPrefs.GetInt("DialogUnlockTask_TaskAvailable", -1) > 0)
		{
			autoshowTasksPopup = true;
		}

        enableFreeWillPending = true;

        SubscribeToEvents(true);
	}

	public override void Execute()
	{
		base.Execute();

        if (enableFreeWillPending)
        {
            enableFreeWillPending = false;
            EnableFreeWill(true);
        }

        CheckAutoshowPopups();

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (PopupManager.Instance.IsShowingPopups == false)
			{
				// Escape reuses the pause handler with a null button, and the BtnPause case does
				// not use the button.
				UIButtonClick_onAnyButtonClick("BtnPause", null);
			}
		}
	}

	public override void Exit()
	{
		base.Exit();
		
		if (goMainUI != null)
			goMainUI.SetActive(false);

		SubscribeToEvents(false);

        if (enableFreeWillPending == false)
        {
            EnableFreeWill(false);
        }

        cheatsButton.HideCheats();
    }

    public void CheckLivesAndShowNextLevel()
	{
		// With lives left, the level info popup appears and confirming it plays the next level;
		// with no lives, the lives popup opens instead.
		if (LivesSystem.Instance.Lives > 0)
		{
			LevelInfoPopup.Show(() =>
			{
				SceneSingleton<MapFSM>.Instance.PlayNextLevel();
			}, null);
		}
		else
		{
			ShowLivesPopup();
		}
	}

	private bool ShouldAutoshowTasks()
	{
		var fsm = SceneSingleton<MapFSM>.Instance;

		// The tasks popup is shown automatically only when the flag is set, at least one task is
		// open and no animation graph is running.
		return autoshowTasksPopup &&
			   fsm.daySequencePlayer.GetOpenTasks().Length > 0 && 
               fsm.animationsSequencePlayer.CurrentGraph == null;
    }

    private void EnableFreeWill(bool _enable)
    {
        var list = ToscanaTools.FindObjectsOfTypeInScene<FreeWill>();
        foreach (var i in list)
        {
            i.enabled = _enable;
        }
    }

    private void SubscribeToEvents(bool subscribe)
	{
		if (subscribe)
		{
			UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
			UILongPress.OnAnyLongPressFinished += UILongPress_OnAnyLongPressFinished;
        }
		else
		{
			UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
			UILongPress.OnAnyLongPressFinished -= UILongPress_OnAnyLongPressFinished;
        }

        // Long-press components are enabled only while this state is subscribed, so long presses
        // are ignored outside it.
        var longPressList = ToscanaTools.FindObjectsOfTypeInScene<UILongPress>();
        foreach (var lp in longPressList)
        {
            lp.enabled = subscribe;
        }
    }

	public void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button)
	{
		switch (tag)
		{
			case "BtnPlay":
			{
				var blackboard = ToscanaBlackboard.Instance;

				// Once past the last level, the context is set to end-of-level content and the
				// no-more-levels popup leads into the challenge popup.
				if (ToscanaBlackboard.Instance.EndOfLevelsReached)
				{
					blackboard.savegame.CurrentGameContext = Savegame.GameContext.EndLevelContent;

					NoMoreLevelsPopup.Show(() =>
					{
						EndContentChallengePopup.Show();
					});
				}
				else
				{
					blackboard.savegame.CurrentGameContext = Savegame.GameContext.NormalProgression;

					CheckLivesAndShowNextLevel();
				}
			}
			break;
			case "BtnPause":
			{
				MapPausePopup.Show(option =>
				{
					if(option == "exit")
					{
                        BackToHome();
                    }
                }, null);
			}
			break;
			case "BtnTasks":
			{
				OnTaskButtonClicked.SafeInvoke();

				if (NoMoreDays)
				{
					NoMoreTasksPopup.Show(null);
					return;
				}
				else
				{
					ShowTasksPopup(button);
				}
			}
            break;
			case "BtnStars":
			{
				GameLoopPopup.Show();
			}
			break;
			case "BtnLives":
			{
				ShowLivesPopup();
			}
			break;
			case "BtnCoins":
			{
				StorePopup.Show(null);
			}
			break;
			case "SpeechBubble":
			{
				// The pivot of the bubble's parent PositionTransfer is the camera target, and a
				// distance of -1 keeps the current camera distance over the 1.5 second move.
				var positionTransfer = button.GetComponentInParent<PositionTransfer>();
				Camera cam = Camera.main;
				Vector3 position = positionTransfer.pivot.transform.position;
				MapCamera mapCamera = Camera.main.GetComponent<MapCamera>();
				mapCamera.MoveToTarget(position, 1.5f, -1f, Ease.InOutQuad);
			}
			break;
            case "BtnAlbum":
            {
                AlbumPopup.Show(null, null);
            }
            break;
        }
	}

	private void CheckAutoshowPopups()
	{
		var fsm = SceneSingleton<MapFSM>.Instance;
		// Nothing is shown while an animation graph plays, and the flag stays set so the check
		// repeats on the next frame.
		if (fsm.animationsSequencePlayer.CurrentGraph != null) return;

		if (fsm.enableAutoShowPopups)
		{
			// Clearing the flag picks at most one popup, in priority order tasks, zero lives, then
			// end content. If no case applies the flag is set again, but if a popup is already
			// showing it stays cleared.
			fsm.enableAutoShowPopups = false;

			if (PopupManager.Instance.IsShowingPopups == false)
			{
				if (ShouldAutoshowTasks())
				{
                    ShowTasksPopup();
                }
                else if (LivesSystem.Instance.Lives == 0)
				{
					ShowLivesPopup();
				}
				else if(ToscanaBlackboard.Instance.savegame.CurrentGameContext == Savegame.GameContext.EndLevelContent)
				{
					EndContentChallengePopup.Show();
				}
				else
				{
					fsm.enableAutoShowPopups = true;
				}
			}
		}
	}

	private void UILongPress_OnAnyLongPressFinished(UILongPress _longPress)
	{
		var item = _longPress.GetComponentInParent<CustomizableItem>();
		if (item != null)
		{
			// Moves to the edit state, passing along the idle state and the pressed item.
			fsm.ChangeState<FSM.State, CustomizableItem>(SceneSingleton<MapFSM>.Instance.stateEdit, SceneSingleton<MapFSM>.Instance.stateIdle, item);
		}
	}

	private void ShowLivesPopup()
	{
		LivesPopup.Show(() => { }, () => { });
	}

	private void ShowTasksPopup(UIButtonClick _button = null)
	{
		TasksPopup.Show(_task =>
		{
			// The chosen task id is looked up among the open tasks and that task is completed.
			var openTask = SceneSingleton<MapFSM>.Instance.daySequencePlayer.GetOpenTaskWithId(_task);
			openTask.task.Complete(false);
            
        }, _button, null);
	}

    private void BackToHome()
    {
        // Leaves the map through the exit state with the Home exit point.
        fsm.ChangeState<MapFSMStateExitPoint>(SceneSingleton<MapFSM>.Instance.stateExit, MapFSMStateExitPoint.Home);
    }

}
