/*
 * Ends a level: unless the level was won, it takes a life when the lives destroyer allows it, then
 * loads a scene. Exit unloads the game sound bank.
 */
using static FSM;
using Pelmelio.Core.Utils;
using Pelmelio.Core;
using UnityEngine.SceneManagement;

[System.Serializable]
public class GameFSMStateQuit : State1Param<GameFSMStateQuitExitType>
{
	public override void Enter(GameFSMStateQuitExitType exitType)
	{
		if (!Match3BoardGameLogic.Instance.IsLevelWon)
		{
			LivesDestroyer livesDestroyer = fsm.gameObject.GetComponent<GameFSM>().livesDestroyer;

			if (livesDestroyer.CanDestroyLife)
			{
				livesDestroyer.DestroyLife();
			}
		}

		GoToScene(exitType);
	}

	public override void Exit()
	{
		base.Exit();

		WWiseSoundManager soundManager = SoundManager.Instance as WWiseSoundManager;
		soundManager.UnloadBank(SoundEvents.BANK_GAME);
	}

	private void GoToScene(GameFSMStateQuitExitType exitType)
	{
		// Lives is read after the possible DestroyLife call in Enter; a Retry with no lives left,
		// or any other exit type, loads Map.
		if (exitType == GameFSMStateQuitExitType.Retry && LivesSystem.Instance.Lives > 0)
		{
			SoundManager.Instance.PlaySound(SoundEvents.MUSIC_RETRY_LEVEL);
			SceneLoader.LoadScene(SceneManager.GetActiveScene().name);
		}
		else
		{
			SceneLoader.LoadScene("Map");
		}
	}
}
