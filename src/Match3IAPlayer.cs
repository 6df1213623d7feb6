using Pelmelio.Core;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Input;
using Pelmelio.Core.Utils;
using UnityEngine;

/// <summary>
/// Plays a level as a player would: every secondsBetweenMoves, while the input is on and the board
/// is stable, it taps the first tile of one of the board's possible matches, handled as
/// TileTapInput handles a tap on a tile.
/// </summary>
public class Match3IAPlayer : MonoBehaviour
{
    public float secondsBetweenMoves = 1f;

    private float nextMoveTime;

    /// <summary>The level has started: the first move waits one interval for the board to show.</summary>
    public void OnGameStarted()
    {
        nextMoveTime = Time.time + secondsBetweenMoves;
    }

    void Update()
    {
        if (Time.time < nextMoveTime || !AbstractTileInput.IsInstanceValid || !AbstractTileInput.Instance.IsEnabled || !StabilityChecker.Instance.IsStable())
        {
            return;
        }
        nextMoveTime = Time.time + secondsBetweenMoves;

        PossibleMatchData move = ControllerManager.Instance.GetController<PossibleMatchesController>().GetRandomPossibleMatch();
        if (move != null && move.tile != null)
        {
            move.tile.RaiseEventTileTap();
            if (!Match3BoardGameLogic.Instance.TryToTapTile(move.tile))
            {
                move.tile.TapFail();
            }
        }
    }
}
