/*
 * Logs first-time-user analytics for normal-progression levels up to 15, and removes itself in
 * other contexts or on later levels. Each event name joins the level, a two-digit step counter and
 * a label. For level 3, game start gives "300_Level3Start", and the first tutorial step then gives
 * "301_TutorialStep01". Each tutorial-step, tutorial-finish, win and collect event advances the
 * step by one.
 */
using UnityEngine;
using Pelmelio.Core.Controller;

public class GameFtueLogger : MonoBehaviour {

    /// <summary>
    /// Stays -1 until Start reads the next level from the save game.
    /// </summary>
    int currentLevel = -1;
    int step;
	// Use this for initialization
	void Awake () {
        if(ToscanaBlackboard.Instance.savegame.CurrentGameContext != Savegame.GameContext.NormalProgression)
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
            return;
        }
        step = 0;
	}

	private void Start()
	{
        currentLevel = ToscanaBlackboard.Instance.savegame.GetNextLevel(Savegame.GameContext.NormalProgression);
        if (currentLevel > 15) {
            Destroy (this);
            return;
        }

        Pelmelio.Core.Match3BoardGameLogic.OnStartGame += Match3BoardGameLogic_OnStartGame;

		ToscanaTutorialManager.OnStartAnyAction += HandleOnTutorialStepShow;
		ToscanaTutorialManager.OnFinishAllActions += HandleOnTutorialFinished;

		GameFSMStateWin.OnLevelWin += GameFSMStateWin_OnLevelWin;
		GameFSMStateWin.OnCollectGameRewards += GameFSMStateWin_OnCollectGameRewards;
	}

	/// <summary>
	/// Removing a handler that was never added has no effect, so this also holds after an early
	/// Destroy.
	/// </summary>
	private void OnDestroy()
	{
		GameFSMStateWin.OnCollectGameRewards -= GameFSMStateWin_OnCollectGameRewards;
        Pelmelio.Core.Match3BoardGameLogic.OnStartGame -= Match3BoardGameLogic_OnStartGame;
		GameFSMStateWin.OnLevelWin -= GameFSMStateWin_OnLevelWin;
		ToscanaTutorialManager.OnStartAnyAction -= HandleOnTutorialStepShow;
		ToscanaTutorialManager.OnFinishAllActions -= HandleOnTutorialFinished;
	}

    private void Match3BoardGameLogic_OnStartGame()
    {
        // The start event reuses the current step without advancing it.
        FTUELogger.LogFTUEAnalytic(string.Format("{0}{1}_Level{0}Start", currentLevel, step.ToString("00")));
    }

	void HandleOnTutorialStepShow(int _step)
	{
        step++;
        FTUELogger.LogFTUEAnalytic(string.Format("{0}{1}_TutorialStep{1}", currentLevel, step.ToString("00")));
    }

    void HandleOnTutorialFinished()
    {
        step++;
        FTUELogger.LogFTUEAnalytic(string.Format("{0}{1}_PlayerFree", currentLevel, step.ToString("00")));
    }

	void GameFSMStateWin_OnLevelWin()
	{
        step++;
        FTUELogger.LogFTUEAnalytic(string.Format("{0}{1}_PlayerWin", currentLevel, step.ToString("00")));

    }

	void GameFSMStateWin_OnCollectGameRewards()
	{
        step++;
        FTUELogger.LogFTUEAnalytic(string.Format("{0}{1}_PlayerCollect", currentLevel, step.ToString("00")));
    }
}
