/*
 * Tracks each color accumulator tile that raises the static init event after this condition's
 * Awake, dropping it again on the destroy event, and uses that set to decide which tiles can
 * attract an objective destroyer effect. It also supplies a hidden, cached accumulator tile as the
 * condition's tile. The subscriptions made in Awake are removed in OnDestroy, so the static events
 * stop reaching a destroyed component.
 */
using System.Collections.Generic;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

public class TC_DestroyColorAccumulatorTileWinCondition : TC_DestroyTileWinCondition
{
    private HashSet<TC_ColorAccumulatorTile> allColorAccumulatorTiles;
    
    protected override void Awake()
    {
        base.Awake();

        allColorAccumulatorTiles = new HashSet<TC_ColorAccumulatorTile>();
        TC_ColorAccumulatorTile.OnInitColorAccumulator += TcColorAccumulatorTileOnOnInitColorAccumulator;
        TC_ColorAccumulatorTile.OnDestroyColorAccumulator += TcColorAccumulatorTileOnOnDestroyColorAccumulator;
    }

    public override bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile _inBoardTile)
    {
        bool isCandidate = false;
        
        // Only empty-type tiles qualify, and only when their color equals the current color of at
        // least one tracked accumulator.
        if (_inBoardTile.TileType == TileType.EMPTY)
        {
            foreach (var accumulatorTile in allColorAccumulatorTiles)
            {
                if (accumulatorTile.currentColor == _inBoardTile.TileColor)
                {
                    isCandidate = true;
                    break;
                }
            }
        }

        return isCandidate;
    }

    public override Match3BoardElement GetConditionTile()
    {
        // The tile is fetched once; if fetching fails the field stays null and the next call tries
        // again.
        if (cachedTile == null)
        {
            BoardDataProvider provider;
            // A provider on a parent object is preferred; the board data of the running game logic
            // is the fallback.
            provider = GetComponentInParent<BoardDataProvider>();
            if (provider == null)
            {
                provider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider;
            }

            cachedTile = provider.GetTile<DefaultTile>(TileType.COLOR_ACCUMULATOR,TileColorType.None);
            if (cachedTile != null)
            {
                cachedTile.name = "ColorAccumulatorTileWinCondition";
                cachedTile.transform.parent = transform;
                cachedTile.gameObject.SetActive(false);
                // The parent here is this condition's own transform, moved to the world origin,
                // and the inactive tile is placed at local (1000, 1000, 1000) under it.
                cachedTile.transform.parent.position = Vector3.zero;
                cachedTile.transform.localPosition = Vector3.zero + new Vector3(1000f, 1000f, 1000f);
            }
            else
            {
                Debug.LogError("Error trying instantiate Condition Tile");
            }
        }

        return cachedTile;
    }

    private void OnDestroy()
    {
        TC_ColorAccumulatorTile.OnInitColorAccumulator -= TcColorAccumulatorTileOnOnInitColorAccumulator;
        TC_ColorAccumulatorTile.OnDestroyColorAccumulator -= TcColorAccumulatorTileOnOnDestroyColorAccumulator;
    }

    #region EVENTS RECEIVER

    private void TcColorAccumulatorTileOnOnInitColorAccumulator(TC_ColorAccumulatorTile obj)
    {
        allColorAccumulatorTiles.Add(obj);
    }
    
    private void TcColorAccumulatorTileOnOnDestroyColorAccumulator(TC_ColorAccumulatorTile obj)
    {
        allColorAccumulatorTiles.Remove(obj);
    }
    
    #endregion
}
