using Match3Engine;
using Pelmelio.Core;
using Pelmelio.Core.Controller;

/// <summary>
/// Throws the boosters chosen before the level (ToscanaBlackboard.boostersToExecuteInGame) onto the
/// board when the game starts: each one is selected as its power-up and one of it is spent. A
/// tutorial holds throwLock, and while it is locked nothing is thrown.
/// </summary>
public class TC_BoostersController : AbstractController
{
    public LockCounter throwLock = new LockCounter();

    public override void InitializeController()
    {
        Match3BoardGameLogic.OnStartGame += ThrowBoosters;
    }

    public override void Clean()
    {
        Match3BoardGameLogic.OnStartGame -= ThrowBoosters;
    }

    private void ThrowBoosters()
    {
        // Only the level's first start throws; a continue after losing restarts without it.
        Match3BoardGameLogic.OnStartGame -= ThrowBoosters;
        var boosters = ToscanaBlackboard.Instance.boostersToExecuteInGame;
        if (throwLock.IsLocked)
        {
            return;
        }

        var powerUps = ControllerManager.Instance.GetController<PowerUpsController>();
        foreach (var booster in boosters)
        {
            var powerUp = powerUps.SelectPowerUp(booster.ToString(), false);
            if (powerUp != null)
            {
                powerUp.Amount--;
            }
        }
        boosters.Clear();
        ToscanaBlackboard.Instance.savegame.Save();
    }
}
