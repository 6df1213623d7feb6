/*
 * Win condition met when the number of honey hits reaches minHoneyDestroyed. It listens to the
 * static TC_HoneyBoardPiece.OnAnyHoneyHit only while enabled, and each hit adds to the counter and
 * calls CheckWin. The target comes from GetTweaksDestroyNumber at init, or from another condition
 * or SetObjective. It also supplies a hidden honey board piece as the condition's tile and picks
 * which tiles are candidates for objective-destroyer effects.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;

public class TC_DestroyHoneyBoardPieceWinCondition : AbstractWinCondition
{
    /// <summary>
    /// Changed only by hits and by SetObjective(0), which resets it.
    /// </summary>
    private int currentHoneyDestroyed;
    private Match3BoardPiece cachedBoardPiece;
    /// <summary>
    /// Defaults to 10. It is replaced in ConfigureDestroyNumber, InitWith and SetObjective.
    /// </summary>
    public int minHoneyDestroyed = 10;

    protected override void OnEnable()
    {
        base.OnEnable();

        TC_HoneyBoardPiece.OnAnyHoneyHit += TC_HoneyBoardPiece_OnAnyHoneyHit;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        TC_HoneyBoardPiece.OnAnyHoneyHit -= TC_HoneyBoardPiece_OnAnyHoneyHit;
    }

    public override void InitComponent()
    {
        base.InitComponent();
        ConfigureDestroyNumber();
    }

    public override void ConfigureDestroyNumber()
    {
        minHoneyDestroyed = GetTweaksDestroyNumber(minHoneyDestroyed);
    }

    public override void InitWith(AbstractWinCondition other)
    {
        base.InitWith(other);

        if (other != null && other is TC_DestroyHoneyBoardPieceWinCondition)
        {
            TC_DestroyHoneyBoardPieceWinCondition o = (TC_DestroyHoneyBoardPieceWinCondition)other;
            minHoneyDestroyed = o.minHoneyDestroyed;
        }
    }

    public override bool Check()
    {
        UpdateMinimumWinRequirement();
        bool hasWon = (currentHoneyDestroyed >= minHoneyDestroyed);
        // isCompleted is set here but never cleared in this class.
        if (hasWon) isCompleted = true;
        return hasWon;
    }

    public override float CalculateObjectiveProgress()
    {
        // Not clamped: 12 hits on a target of 10 gives 1.2. A zero target gives 0 instead of a
        // division by zero.
        float progress = (minHoneyDestroyed != 0) ? (float)currentHoneyDestroyed / (float)minHoneyDestroyed : 0f;
        return progress;
    }

    protected override void UpdateMinimumWinRequirement()
    { }

    public override string GetLevelType(AbstractLoseCondition loseConditions)
    {
        return GetWinCondTypeDescription();
    }

    public override string GetWinCondTypeDescription()
    {
        return $"Destry {minHoneyDestroyed} honey layer";
    }

    public override int GetObjectivesLeft()
    {
        // Goes negative once hits pass the target; for example, 12 hits on 10 gives -2.
        return Mathf.FloorToInt(minHoneyDestroyed - currentHoneyDestroyed);
    }

    public override Match3BoardElement GetConditionTile()
    {
        // Fetched on the first call only. The piece is renamed, parented under this condition and
        // deactivated, and later calls return the same piece.
        if (cachedBoardPiece == null)
        {
            var provider = GetComponentInParent<BoardDataProvider>();
            // Falls back to the current board's provider when no BoardDataProvider sits above this
            // object.
            if (provider == null) provider = Match3BoardGameLogic.Instance.CurrentBoardData.Provider;
            cachedBoardPiece = provider.GetBoardPiece<Match3BoardPiece>(BoardPieceType.HONEY);

            if (cachedBoardPiece != null)
            {
                cachedBoardPiece.name = "BoardPieceWinCondition";
                cachedBoardPiece.transform.parent = transform;

                cachedBoardPiece.gameObject.SetActive(false);
            }
            else Debug.LogError("Error trying instantiate Condition Board Piece");
        }

        return cachedBoardPiece;
    }

    public override List<Match3BoardElement> GetConditionTiles()
    {
        // A one-element list, which holds null if the piece could not be obtained.
        return new List<Match3BoardElement>()
        {
            GetConditionTile()
        };
    }

    // Condition Logic Section
    public override bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile _inBoardTile)
    {
        bool isCandidate = false;

        // While honey tiles exist, only HONEY tiles qualify. Otherwise a tile qualifies when its
        // board piece is a honey piece still in the Honey state.
        if (GetAllHoneyTilesOnboard().Count > 0)
        {
            if (_inBoardTile.TileType == TileType.HONEY)
                isCandidate = true;
        }
        else
        {
            // Because of the short-circuit, the cast is reached only after the piece type is found
            // to be HONEY.
            isCandidate = _inBoardTile.BoardPiece.boardPieceType == BoardPieceType.HONEY && ((TC_HoneyBoardPiece)_inBoardTile.BoardPiece).currentState == TC_HoneyBoardPiece.HoneyBoardPieceState.Honey;
        }

        return isCandidate;
    }

    public override void SetObjective(int objective)
    {
        base.SetObjective(objective);

        minHoneyDestroyed = objective;
        // A non-zero objective keeps the current count; a zero objective resets it to zero.
        if (objective == 0) currentHoneyDestroyed = objective;
    }

    // Internal Logic
    private void TC_HoneyBoardPiece_OnAnyHoneyHit(TC_HoneyBoardPiece obj)
    {
        currentHoneyDestroyed++;
        CheckWin();
    }

    private List<DefaultTile> GetAllHoneyTilesOnboard()
    {
        return Match3BoardGameLogic.Instance.CurrentBoardData.GetTilesByTileType(TileType.HONEY);
    }
}
