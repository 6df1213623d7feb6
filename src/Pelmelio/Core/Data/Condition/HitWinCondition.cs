/*
 * Reuses DestroyTileWinCondition's settings and counters but counts tiles being hit rather than
 * destroyed. HandleOnTileHitted filters with IsCorrectTile, increments CurrentTiles and asks the
 * base to check the win. Check, progress and objectives-left read the same CurrentTiles and
 * MinTiles as the parent. GetRandomElementTarget picks any matching tile on an unowned piece.
 */
using Pelmelio.Core.BoardElement;

using System;
using System.Collections.Generic;
using Pelmelio.Core.AssetLocator;
using Pelmelio.Core.Game;
using UnityEngine;
using PRIDAZO.UTILS;
using Pelmelio.Core.Animation;
using Pelmelio.Core.Utils;
using Newtonsoft.Json;

using PRIDAZO.USECASES;
using PRIDAZO.USECASES.CORE;

namespace Pelmelio.Core.Data.Condition
{
    public class HitWinCondition : DestroyTileWinCondition
    {
        public override bool Check()
        {
            UpdateMinimumWinRequirement();
            bool win = CurrentTiles >= MinTiles;
            if (win) isCompleted = true;
            return win;
        }
        public override float CalculateObjectiveProgress()
        {
            var progress = MinTiles == 0 ? 0 : (float) CurrentTiles / MinTiles;
            return progress;
        }
        protected override void UpdateMinimumWinRequirement()
        {
        }
        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            string type = string.Format("Tiles of Custom Type {0}", MinTiles);
            return type;
        }

        public override int GetObjectivesLeft()
        {
            return Mathf.FloorToInt(MinTiles - CurrentTiles);
        }

        protected override void HandleOnTileHitted(Match3BoardPiece piece, DefaultTile tile)
        {
            // Unlike the parent's destroy handler, no per-tile update is raised before the win
            // check.
            if (IsCorrectTile(tile))
            {
                CurrentTiles++;
                CheckWin();
            }
        }

        /// <summary>
        /// Declared with new, so only calls compiled in this class bind here. The parent's methods
        /// keep calling their own version, which applies the same test.
        /// </summary>
        protected new bool IsCorrectTile(DefaultTile tile)
        {
            return tile != null && 
                   (!CheckTileType || tile.TileType == TileType) && 
                   (!CheckTileColor || tile.TileColor == TileColor);
        }

        public override void InitWith(AbstractWinCondition other)
        {
            // Because this type is a DestroyTileWinCondition, the base call already copies these
            // fields and TileGroup. The block below sets them again.
            base.InitWith (other);
            if(other != null && other is HitWinCondition)
            {
                HitWinCondition destroyTileWinCondition = (HitWinCondition)other;
                this.CheckTileColor = destroyTileWinCondition.CheckTileColor;
                this.CheckTileType = destroyTileWinCondition.CheckTileType;
                this.CurrentTiles = destroyTileWinCondition.CurrentTiles;
                this.MinTiles = destroyTileWinCondition.MinTiles;
                this.TileColor = destroyTileWinCondition.TileColor;
                this.TileType = destroyTileWinCondition.TileType;
            }
        }
        public override Match3BoardElement GetRandomElementTarget()
        {
            List<Match3BoardElement> candidates = new List<Match3BoardElement>();
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll((piece) => {
                
                // Looser than the parent's filter: tiles being destroyed, owned or moving are
                // still eligible.
                if (piece.Tile != null && piece.owner == null && IsCorrectTile(piece.Tile))
                {
                    candidates.Add (piece.Tile);
                }

            }, true);
            
            if (candidates.Count > 0)
            {
                return candidates[UnityEngine.Random.Range(0, candidates.Count)];
            }

            return null;
        }
    }
}
