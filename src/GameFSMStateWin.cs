/*
 * Rewards a won level: Enter raises OnLevelWin, hides the game UI, adds the level coins, advances
 * the next level, saves, moves the board aside and sets up the congratulations panel. Button
 * clicks are subscribed only once the panel's initialize callback runs. The "close" button plays
 * the reward animations, shows an unlock popup when a powerup was unlocked, then quits to the map.
 */
using System;
using static FSM;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Utils;
using UnityEngine;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core;
using Pelmelio.Core.Services;

[Serializable]
public class GameFSMStateWin : State
{
	public static event Action OnLevelWin;

	public static event Action OnCollectGameRewards;

	private GameCongratulationPanel congratsPanel;

	private int totalLevelCompletedCoins;

	public int TotalLevelCompletedCoins {
		get { return totalLevelCompletedCoins; }
	}

	private AbstractPowerUp powerupToUnlock;

	public GameFSMStateWin()
	{

	}

	public override void Enter()
	{
		base.Enter();

		OnLevelWin.SafeInvoke();

		SceneSingleton<GameFSM>.Instance.gameUI.SetActive(false);

		int coinsToReward = TweaksSystem.Instance.TryGetIntValue("CoinsPerLevelCompleted", 50);
		var freeFall = MonoBehaviour.FindObjectOfType<Match3CoinsSystem>();

		// Example: a tweak value of 50 plus 30 free-fall coins gives 80, which is both added to
		// the savegame and shown by the panel.
		totalLevelCompletedCoins = coinsToReward + freeFall.freeFallCoins;

		Savegame savegame = ToscanaBlackboard.Instance.savegame;
		savegame.SetNextLevel(savegame.GetNextLevel()+1);
		savegame.coins += totalLevelCompletedCoins;
		if(savegame.CurrentGameContext == Savegame.GameContext.NormalProgression)
		{
			savegame.starsCount++;
			// Runs after the level advance above, so CheckUnlocks compares unlock levels with the
			// already advanced next level.
			powerupToUnlock = CheckUnlocks();
			if(powerupToUnlock != null)
			{
				// The unlocked powerup's amount is set to its free amount, replacing any previous
				// count.
				PowerUpsSet.Instance.GetPrefabByPowerUpType(powerupToUnlock.type).Amount = powerupToUnlock.FreeAmount;
				ToscanaBlackboard.Instance.savegame.Save();
			}
		}
		savegame.Save();

		HideBoard();

		congratsPanel = SceneSingleton<GameFSM>.Instance.congratulationsPanel.GetComponent<GameCongratulationPanel>();
		congratsPanel.Initialize(totalLevelCompletedCoins, () => {
			SubscribeToEvents(true);
		});
	}

	public override void Exit()
	{
		base.Exit();

		SubscribeToEvents(false);
	}

	private void SubscribeToEvents(bool subscribe)
	{
		if(subscribe)
		{
			UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
		}
		else
		{
			UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
		}
	}

	void UIButtonClick_onAnyButtonClick (string arg1, UIButtonClick arg2)
	{
		if (arg1 == "close") 
		{
			// The close button is hidden at once so a second press cannot repeat the reward
			// sequence.
			arg2.gameObject.SetActive (false);

			Action continueAction = () => {
				fsm.ChangeState(SceneSingleton<GameFSM>.Instance.stateQuit, GameFSMStateQuitExitType.Map );
			};

			OnCollectGameRewards.SafeInvoke();
			congratsPanel.DoExtraAnimations();
			congratsPanel.DoMainRewardAnimation();

			congratsPanel.DoCoinsAnimation(totalLevelCompletedCoins, () => 
					{
						if(powerupToUnlock != null)
						{
							ItemUnlockedPopup.Show(powerupToUnlock, ()=>
							{
								continueAction();
							});
						}
						else
						{
							continueAction();
						}
					});
		}
	}

	/// <summary>
	/// Returns the first available powerup whose unlock level equals the next normal-progression
	/// level, or null when none matches.
	/// </summary>
	private AbstractPowerUp CheckUnlocks()
	{
		AbstractPowerUp powerUpToUnlock = null;

		var powerups = ControllerManager.Instance.GetController<PowerUpsController>().PowerUpsAvailables;

		foreach(var powerup in powerups)
		{
			if(powerup.UnlockLevel == ToscanaBlackboard.Instance.savegame.GetNextLevel(Savegame.GameContext.NormalProgression))
			{
				powerUpToUnlock = powerup;
				break;
			}
		}

		return powerUpToUnlock;
	}

	private void HideBoard()
	{
		Vector3 tempPosition = Match3BoardGameLogic.Instance.CurrentBoardData.transform.position;
		// The board is moved 1000 units along x rather than disabled, which takes it out of view.
		Match3BoardGameLogic.Instance.CurrentBoardData.transform.position = new Vector3(tempPosition.x + 1000f, tempPosition.y,tempPosition.z);
	}
}
