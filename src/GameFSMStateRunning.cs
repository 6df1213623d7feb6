/*
 * Runs normal play: Enter shows the game UI, enables tile input and subscribes to button, popup,
 * board win/lose, win-extra-action, final-party and shuffle events, and Exit unsubscribes them
 * with guards for singletons already gone. Popups toggle tile input, a finished lose moves to the
 * lose state with EndOfMoves, and a finished win extra action moves to the win state. Execute
 * turns the Escape key into a pause press. The final-party events set freeFallStarted, which
 * decides whether the skip button appears after the objective-completed panel.
 */
using System;
using UnityEngine;
using static FSM;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Input;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Controller;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core;
using DG.Tweening;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;

[Serializable]
public class GameFSMStateRunning : State
{
	private ObjectiveDisplayer objectiveDisplayer;

	private AbstractWinCondition winCondition;

	private FinalPartyController finalPartyController;

	/// <summary>
	/// Set by the final-party start and finish events and read in the objective panel callback to
	/// decide whether to show the skip button.
	/// </summary>
	public bool freeFallStarted;
	/// <summary>
	/// Reset on each Enter and set when the skip button is pressed.
	/// </summary>
	public bool freeFallSkipped;

	public int maxReshuffleTries = 3;

	private int reshufleTries = 0;

	public GameFSMStateRunning()
	{

	}

	public override void Enter()
	{
		base.Enter();

		SceneSingleton<GameFSM>.Instance.gameUI.SetActive(true);

		// Fetched before SubscribeToEvents because the final-party subscriptions are skipped when
		// this is null.
		finalPartyController = ControllerManager.Instance.GetController<FinalPartyController>();

		AbstractTileInput.Instance.EnableInput();

		SubscribeToEvents(true);

		freeFallSkipped = false;

	}

	public override void Execute()
	{
		base.Execute();

		// Quick pause for android devices.
		if (Input.GetKey(KeyCode.Escape))
		{
			// Only when the pause button is visible, no popup is up and no tutorial manager
			// exists; once the pause popup shows, the popup check blocks repeats while the key
			// stays held. The null button sends the handler to its tag branches.
			if (SceneSingleton<GameFSM>.Instance.pauseButton.activeInHierarchy &&
				!PopupManager.Instance.IsShowingPopups
				&& SceneSingleton<ToscanaTutorialManager>.Instance == null)
			{
				UIButtonClick_onAnyButtonClick("BtnPause", null);
			}
		}
	}

	public override void Exit()
	{
		base.Exit();

		SubscribeToEvents(false);
	}

	private void SubscribeToEvents(bool subscribe)
	{
		if (subscribe)
		{
			UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
			PopupManager.Instance.OnPopupShow += PopupManager_Instance_OnPopupShow ;
			PopupManager.Instance.OnPopupHide += PopupManager_Instance_OnPopupHide ;
			Match3BoardGameLogic.OnLosePending += HandleWinLosePending;
			Match3BoardGameLogic.OnWinPending += HandleWinLosePending;
			Match3BoardGameLogic.OnLoseFinished += HandleLoseFinished;
			WinExtraAction.OnStartWinExtraAction += WinExtraAction_OnStartWinExtraAction;
			WinExtraAction.OnFinishWinExtraAction += WinExtraAction_OnFinishWinExtraAction;

			if(finalPartyController != null)
			{
				finalPartyController.OnFinalPartyStarted += HandleOnFreeFall;
				finalPartyController.OnFinalPartyFinished += HandleOnStopFreeFall;
			}
			BoardShuffleController.OnBoardShuffleDetected += HandleOnReshuffleRequired;
		}
		else
		{
			UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;

			// These guards let Exit run during scene teardown, when the singletons may already be
			// destroyed.
			if(PopupManager.Instance != null)
			{
				PopupManager.Instance.OnPopupShow -= PopupManager_Instance_OnPopupShow ;
				PopupManager.Instance.OnPopupHide -= PopupManager_Instance_OnPopupHide ;
			}

			if(Match3BoardGameLogic.IsInstanceValid)
			{
				Match3BoardGameLogic.OnLosePending -= HandleWinLosePending;
				Match3BoardGameLogic.OnWinPending -= HandleWinLosePending;
				Match3BoardGameLogic.OnLoseFinished -= HandleLoseFinished;
				WinExtraAction.OnStartWinExtraAction -= WinExtraAction_OnStartWinExtraAction;
				WinExtraAction.OnFinishWinExtraAction -= WinExtraAction_OnFinishWinExtraAction;
				BoardShuffleController.OnBoardShuffleDetected -= HandleOnReshuffleRequired;
			}

			if(finalPartyController != null)
			{
				finalPartyController.OnFinalPartyStarted -= HandleOnFreeFall;
				finalPartyController.OnFinalPartyFinished -= HandleOnStopFreeFall;
			}
		}
	}

	/// <summary>
	/// Each popup shown disables tile input and each popup hidden enables it again.
	/// </summary>
	private void PopupManager_Instance_OnPopupShow(Popup obj)
	{
		AbstractTileInput.Instance.DisableInput();
	}

	private void PopupManager_Instance_OnPopupHide(Popup obj)
	{
		AbstractTileInput.Instance.EnableInput();
	}

	private void WinExtraAction_OnStartWinExtraAction(WinExtraAction obj)
	{
		// The empty callback only satisfies the parameter; nothing follows the panel here.
		ShowObjectiveCompletedPanel(()=>{
		});
	}

	void WinExtraAction_OnFinishWinExtraAction (WinExtraAction obj)
	{
		// The skip button is hidden before the win state takes over.
		SceneSingleton<GameFSM>.Instance.skipFreeFallBtn.SetActive(false);
		fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateWin);
	}

	private void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button)
	{
		// A button carrying a powerup component is handled here first, whatever its tag. Pressing
		// it while the powerup is in use cancels it; otherwise it starts when allowed.
		if (button != null && button.GetComponent<GamePowerupButton>())
		{
			GamePowerupButton powerupBtn = button.GetComponent<GamePowerupButton>();
			AbstractPowerUp powerup = powerupBtn.powerup;
			if(powerupBtn.IsUsingPowerup)
			{
				powerupBtn.CancelPowerup();
			}
			else if(powerupBtn.CanUsePowerup())
			{
				Action StartPowerup = () => {
					powerupBtn.StartPowerup(() => {
						// The amount drops only when StartPowerup invokes this callback, not when
						// the button is pressed.
						powerup.Amount--;
					});
				};

				if(powerup.Amount > 0)
				{
					StartPowerup();
				}
				else
				{
					// With none left, the purchase popup opens and the powerup starts only from
					// its callback.
					PowerupPurchasePopup.Show(powerup,()=>{
						StartPowerup();
					});
				}
			}
		}
		else if (tag == "BtnPause")
		{
			GamePausePopup.Show((option) => 
				{
					// The option "retry" becomes ExplicitRetry and any other option ExplicitQuit;
					// the state changes only from the confirm popup's second callback, while the
					// first just closes it.
					LevelExitConfirmPopup.Show(option == "retry",
						() => {},// close confirm popup 
						() => {fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateLose, option == "retry" ? GameFSMStateLose.LoseReason.ExplicitRetry : GameFSMStateLose.LoseReason.ExplicitQuit);});
				});
		}
		else if (tag.Equals("skipFreeFall"))
		{
			// The button is disabled so the skip cannot be requested twice.
			button.enabled = false;
			freeFallSkipped = true;
			ControllerManager.Instance.GetController<FinalPartyController>().Skip();
		}
	}

	private void HandleWinLosePending()
	{
		// Win and lose pending share this handler; it only stops tile input while the board result
		// settles.
		if (AbstractTileInput.Instance.isActiveAndEnabled)
		{
			AbstractTileInput.Instance.DisableInput();
		}

	}

	private void HandleLoseFinished()
	{
		SoundManager.Instance.PlaySound(SoundEvents.MUSIC_SCENE_GAME_LOSE);
		// Running out of moves is reported to the lose state as EndOfMoves, which shows the paid
		// continue option.
		fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateLose, GameFSMStateLose.LoseReason.EndOfMoves);
	}

	private void HandleOnFreeFall()
	{
		freeFallStarted =true;
		// A pause popup open when the final party begins is closed so it cannot sit over the
		// ending.
		if(PopupManager.Instance.frontPopup is GamePausePopup)
		{
			PopupManager.Instance.Done(PopupManager.Instance.frontPopup, null);
		}
		var scaleTransform = SceneSingleton<GameFSM>.Instance.gameUI.transform.Find("BtnPause").transform;

		// The pause button is shrunk to zero over half a second so it cannot be pressed during the
		// final party.
		scaleTransform.DOScale (0f, 0.5f).SetEase (Ease.InSine);

		ShowObjectiveCompletedPanel();
	}

	void HandleOnStopFreeFall ()
	{
		freeFallStarted = false;
	}

	private void ShowObjectiveCompletedPanel(Action _onDone = null)
	{
		SoundManager.Instance.PlaySound(SoundEvents.MUSIC_SCENE_GAME_WIN);
		SceneSingleton<GameFSM>.Instance.objectiveCompletedPanel.SetActive(true);
		SceneSingleton<GameFSM>.Instance.objectiveCompletedPanel.GetComponent<UIAnimations>().PlayShowAnimation(()=>
			{
				if(freeFallStarted)
				{
					SceneSingleton<GameFSM>.Instance.skipFreeFallBtn.SetActive (true);
				}
				SceneSingleton<GameFSM>.Instance.objectiveCompletedPanel.SetActive(false);
				// _onDone is optional; HandleOnFreeFall calls this without one.
				_onDone.SafeInvoke();
			});
	}

	private void HandleOnReshuffleRequired()
	{
		SceneSingleton<GameFSM>.Instance.reshufflePanel.SetActive(true);
		// The shuffle panel is visible only for its show animation and is hidden again in the
		// callback.
		SceneSingleton<GameFSM>.Instance.reshufflePanel.GetComponent<UIAnimations>().PlayShowAnimation(()=>
			{
				SceneSingleton<GameFSM>.Instance.reshufflePanel.SetActive(false);
			});
	}
}
