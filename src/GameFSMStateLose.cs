/*
 * Shows the lose panel when the game FSM enters this state and turns its buttons into a paid
 * continue, a retry offer or an exit. Enter branches on the reason: end of moves shows the full
 * panel with close and continue buttons and subscribes to clicks only once the show animation
 * ends, while an explicit retry or quit hides those buttons and goes straight to
 * AnimateAndShowRetryIfPossible. That method unsubscribes, animates only when a life can be taken,
 * then opens the level info popup or changes to the quit state. Paying the continue cost returns
 * to the running state with extra moves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TweaksSystemInternal;
using static FSM;
using Pelmelio.Core.Input;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Localization;
using Pelmelio.Core.Data;
using Pelmelio.Core;
using Pelmelio.Core.Services;

[System.Serializable]
public class GameFSMStateLose : State1Param<GameFSMStateLose.LoseReason>
{
	/// <summary>
	/// Found by the ButtonContinue search in Enter and kept across entries; that search also writes
	/// the cost label, so the label text is set only on the first end-of-moves entry.
	/// </summary>
	private Animator continueBtnAnimator;

	private UIAnimations losePanelUIAnimations;

	/// <summary>
	/// Queried from the tweaks on each access with 900 as fallback, so the label, the coin check
	/// and the deduction each read it separately.
	/// </summary>
	private int ContinueCost
	{
		get { return TweaksSystem.Instance.TryGetIntValue("MoreMovesCost", 900); }
	}

	public enum LoseReason
	{
		EndOfMoves,
		ExplicitRetry,
		ExplicitQuit,
	}

	/// <summary>
	/// Stored here because the onFinish lambda in AnimateAndShowRetryIfPossible reads the reason
	/// later, after the animation ends.
	/// </summary>
	public LoseReason loseReason;

	public Text loseReasonText;

	public GameObject buttonClose;

	public GameObject buttonContinue;

	public GameObject losePanelInfiniteLivesPivot;

	public GameObject losePanelNormalLivesPivot;

	public override void Enter(LoseReason _reason)
	{
		loseReason = _reason;

		// Input is disabled only when the component is active and enabled.
		if (AbstractTileInput.Instance.isActiveAndEnabled)
		{
			AbstractTileInput.Instance.DisableInput();
		}

		GameObject losePanel = SceneSingleton<GameFSM>.Instance.losePanel;
		LivesDestroyer livesDestroyer = fsm.gameObject.GetComponent<GameFSM>().livesDestroyer;

		if (losePanelUIAnimations == null)
		{
			losePanelUIAnimations = losePanel.GetComponent<UIAnimations>();
		}

		/// OK, this part with findrecursively it's a temporal hack for avoid modify the scene (Im not able to save the updated prefab)
		if (losePanelInfiniteLivesPivot == null)
		{
			Debug.LogWarning("Infinite lives pivot is not set in FSM lose state");
			losePanelInfiniteLivesPivot = losePanel.transform.FindRecursively("InfiniteLivesInfo").gameObject;
		}

		if (losePanelNormalLivesPivot == null)
		{
			Debug.LogWarning("Normal lives pivot is not set in FSM lose state");
			losePanelNormalLivesPivot = losePanel.transform.FindRecursively("NormalLivesLivesInfo").gameObject;
		}

		// Exactly one of the two pivots is shown, chosen by whether lives are infinite.
		losePanelInfiniteLivesPivot.SetActive(LivesSystem.InfiniteLives);
		losePanelNormalLivesPivot.SetActive(!LivesSystem.InfiniteLives);

		switch (loseReason)
		{
		case LoseReason.ExplicitRetry:
		case LoseReason.ExplicitQuit:

			// The panel is shown only when a life will be taken; otherwise it stays hidden and
			// AnimateAndShowRetryIfPossible runs onFinish at once without animating.
			losePanel.SetActive(livesDestroyer.CanDestroyLife);
			buttonClose.SetActive(false);
			buttonContinue.SetActive(false);
			loseReasonText.gameObject.SetActive(false);

			AnimateAndShowRetryIfPossible("ShowRetry");
                break;
		default:


			losePanel.SetActive(true);
			buttonClose.SetActive(true);
			buttonContinue.SetActive(true);
			loseReasonText.gameObject.SetActive(true);
			// The objective display is pointed at the current board's win condition so the panel
			// shows what was left to do.
			ObjectiveDisplayer displayer = losePanel.gameObject.GetComponentInChildren<ObjectiveDisplayer>();
			displayer.winCondition = Match3BoardGameLogic.Instance.CurrentBoardData.WinCondition;

			if (continueBtnAnimator == null)
			{
				UIButtonClick[] buttons = losePanel.GetComponentsInChildren<UIButtonClick>();
				foreach (UIButtonClick uibutton in buttons)
				{
					if (uibutton.id == "ButtonContinue")
					{
						uibutton.GetComponentInChildren<Text>().text = ContinueCost.ToString();
						continueBtnAnimator = uibutton.GetComponentInParent<Animator>();
						break;
					}
				}
			}

			// The button sits in its "Empty" state during the show animation and switches to
			// "Idle" in the callback, where clicks are also subscribed, so presses before the
			// panel finishes showing are ignored.
			continueBtnAnimator.SetTrigger("Empty");

			losePanelUIAnimations.PlayShowAnimation(() =>
				{
					SubscribeToEvents(true);
					continueBtnAnimator.SetTrigger("Idle");
				});

			break;
		}
	}

	public override void Exit()
	{
		base.Exit();

		// Need to check we have destroyed the singleton
		if (SceneSingleton<GameFSM>.Instance != null && SceneSingleton<GameFSM>.Instance.losePanel != null)
		{
			SceneSingleton<GameFSM>.Instance.losePanel.SetActive(false);
		}

		// Removing a handler that was never added is a no-op for C# events, so this is harmless
		// when the explicit retry or quit path never subscribed.
		SubscribeToEvents(false);
	}

	private void SubscribeToEvents(bool subscribe)
	{
		if (subscribe)
		{
			UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
		}
		else
		{
			UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
		}

	}

	private void UIButtonClick_onAnyButtonClick(string _btnTag, UIButtonClick _btn)
	{
		if (_btnTag == "ButtonClose")
		{
			// Closing the panel plays the "LivesInfo" animation instead of "ShowRetry" and then
			// takes the same retry-or-exit path.
			AnimateAndShowRetryIfPossible("LivesInfo");
		}
		else if (_btnTag == "ButtonContinue")
		{
			// Example with a cost of 900: 1000 coins allows the continue and leaves 100; 800 coins
			// opens the store popup and the panel stays up.
			bool canGetContinueButtons = ToscanaBlackboard.Instance.savegame.coins >= ContinueCost;
			if (canGetContinueButtons)
			{
				ToscanaBlackboard.Instance.savegame.coins -= ContinueCost;
				Analytics.Instance.LogVCTransaction("ExtraMoves", new Reward[1] { new Reward(Reward.RewardNames.ExtraMoves, 1) }, ContinueCost);
				
				AbstractTileInput.Instance.DisableInput();

				// Cleared before the moves are added so the board logic treats the game as live
				// again when the AddMoves callback restarts it.
				Match3BoardGameLogic.Instance.IsGameOver = false;

				int extraMoves = TweaksSystem.Instance.TryGetIntValue("MoreMovesAmount", 5);
				MonoBehaviour.FindObjectOfType<GameMovesLabel>().AddMoves(extraMoves, 
					() => 
						{
							Match3BoardGameLogic.Instance.Restart();
							Match3BoardGameLogic.Instance.UpdateConditions(extraMoves);
							AbstractTileInput.Instance.EnableInput();
							Match3BoardGameLogic.Instance.TryCheckStableBoard();
						}
				);
				
				SoundManager.Instance.PlayMusic(SoundEvents.MUSIC_SCENE_GAME);
				
				// The state change happens now, not in the AddMoves callback; this state's Exit
				// hides the panel and unsubscribes before the callback re-enables input.
				fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateRunning);
			}
			else
			{
				StorePopup.Show();
			}
		}
	
	}
	
	private void AnimateAndShowRetryIfPossible(string animationToPlay)
	{
		// Unsubscribed first so further button clicks cannot start this sequence a second time.
		SubscribeToEvents(false);

		LivesDestroyer livesDestroyer = fsm.gameObject.GetComponent<GameFSM>().livesDestroyer;


		Action onFinish = () =>
		{
			switch (loseReason)
			{
			case LoseReason.ExplicitQuit:
				fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateQuit, GameFSMStateQuitExitType.Map);
				break;
			default:
				// Example: with 3 lives the popup appears; with 1 life and a life that can be
				// taken, it goes straight to the map. When no life can be taken, the popup appears
				// regardless of the count.
				if(LivesSystem.Instance.Lives > 1 || !livesDestroyer.CanDestroyLife)
				{
					ShowLevelInfoPopup();
				}
				else
				{
					fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateQuit, GameFSMStateQuitExitType.Map);
				}
				break;
			}
		};

		if (livesDestroyer.CanDestroyLife)
		{
			losePanelUIAnimations.PlayAnimation(animationToPlay, onFinish);
		}
		else
		{
			onFinish();
		}
	}

	private void ShowLevelInfoPopup()
	{
		LevelInfoPopup.Show(
		() => { fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateQuit, GameFSMStateQuitExitType.Retry); },
		() => { fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateQuit, GameFSMStateQuitExitType.Map); });

		// Set on the popup just shown, so it can only be dismissed through one of its two choices.
		PopupManager.Instance.frontPopup.closeOnBackgroundClicked = false;
	}
}
