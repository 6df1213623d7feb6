/*
 * Counts rescue tiles that remove themselves from the board and wins once CurrentDrops reaches
 * MinDrops. HandleOnTileDestroyed does the counting, while the detach handler is overridden empty
 * so a detach alone adds nothing. GetRandomElementTarget aims at tiles lying in rows under rescue
 * tiles in the same column. When none exist, it falls back to a random normal tile.
 * GetConditionTile lazily builds and caches one hidden RESCUE_1 tile, which ContainsTileOf
 * compares against.
 */
using Pelmelio.Core.AssetLocator;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Game;
using System;
using System.Collections.Generic;

using Pelmelio.Core.Animation;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Newtonsoft.Json;
using UnityEngine;
namespace Pelmelio.Core.Data.Condition
{
    public class DropTileWinCondition : AbstractWinCondition
    {
        /// <summary>
        /// Held as a float but truncated to int when objectives left are reported.
        /// </summary>
        public float MinDrops = 3;

        public float CurrentDrops { get; set; }

        public DefaultTile cachedTile = null;
        public override void InitComponent()
        {
            base.InitComponent();
            // Progress restarts at zero each time the component is initialised.
            CurrentDrops = 0;
        }
        public override bool Check()
        {
            UpdateMinimumWinRequirement();
            bool win = CurrentDrops >= MinDrops;
            Debug.Log("[RescueWinCondition] Check Condition: " + win);
            return win;
        }
        public override float CalculateObjectiveProgress()
        {
            // Example: 1 of 3 drops gives about 0.33. A zero target gives 0.
            float progress = MinDrops == 0 ? 0 : (float)CurrentDrops / MinDrops;
            return progress;
        }
        protected override void UpdateMinimumWinRequirement()
        {
        }
        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            string _type = GetWinCondTypeDescription();
            return _type;

        }
        public override string GetWinCondTypeDescription()
        {
            return string.Format("Rescue {0}", MinDrops);
        }
        public override int GetObjectivesLeft()
        {
            // Both values are truncated before subtracting, e.g. 3 and 1 give 2.
            int min = (int)MinDrops;
            return min - (int)CurrentDrops;
        }

        /// <summary>
        /// Left empty without a base call, so the base detach handling does not run for this
        /// condition.
        /// </summary>
        protected override void HandleOnTileDetached(Match3BoardPiece piece, DefaultTile tile)
        {
        }

        protected override void HandleOnTileDestroyed(Match3BoardElement tile)
        {
            // Only a RescueTile flagged IsSelfRemoved counts. Rescue tiles destroyed any other way
            // do not.
            if (tile is RescueTile && (tile as RescueTile).IsSelfRemoved )
            {
                CurrentDrops++;
                CheckWin();
            }
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            if (other != null && other is DropTileWinCondition)
            {
                DropTileWinCondition otherWinCondition = (DropTileWinCondition)other;
                this.MinDrops = otherWinCondition.MinDrops;
                this.CurrentDrops = otherWinCondition.CurrentDrops;
            }
        }
        public override Match3BoardElement GetRandomElementTarget()
        {
            List<Match3BoardElement> candidates = new List<Match3BoardElement>();
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll((piece) =>
            {
                
                // The candidate added is not the rescue tile itself but a tile picked from some
                // row under it.
                if (piece.Tile != null && piece.owner == null && IsCorrectTile(piece.Tile) == true)
                {
                    DefaultTile tempTile = GetRandomTileBelow(piece);
                    if (tempTile != null)
                    {
                        candidates.Add(tempTile);
                    }
                }

            }, true);
            
            if (candidates.Count > 0)
            {
                return candidates[UnityEngine.Random.Range(0, candidates.Count)];
            }
            else
            {
                // Used when no rescue tile has a tile under it, for example when every rescue tile
                // sits on the last row.
                return GetRandomElementTargetNormal();
            }
        }

        public override Match3BoardElement GetConditionTile()
        {
            if (cachedTile == null)
            {
                
                var boardDataProvider = GetComponentInParent<BoardDataProvider>();

                if (boardDataProvider == null)
                {
                    boardDataProvider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider;
                }
                // The condition tile is the RESCUE_1 type with no color.
                cachedTile = boardDataProvider.GetTile<DefaultTile>(TileType.RESCUE_1, TileColorType.None);
                
                
                if (cachedTile != null)
                {
                    cachedTile.name = "TileWinCondition";
                    cachedTile.transform.parent = transform;
                    cachedTile.gameObject.SetActive (false);
                }
                else
                {
                    Debug.LogError("Error trying instantiate Condition Tile");
                }
            }
            
            return cachedTile;
        }

        public Match3BoardElement GetRandomElementTargetNormal()
        {
            List<Match3BoardElement> candidates = new List<Match3BoardElement>();
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll((piece) =>
            {
                
                // Only NORMAL tiles on unowned pieces qualify. Returns null when there are none.
                if (piece.Tile != null && piece.owner == null && piece.Tile.TileType == TileType.NORMAL)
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
        protected bool IsCorrectTile(DefaultTile tile)
        {
            // Any RescueTile qualifies; its type and color are not checked.
            return tile != null && 
                   tile is RescueTile;
        }
        
        public override bool ContainsTileOf(TileType tileType, TileColorType tileColor, out AbstractWinCondition winCondition)
        {
            winCondition = this;
            // This call builds the cached tile on first use. False is returned if building it
            // fails.
            if (GetConditionTile() != null)
            {
                return cachedTile.TileType == tileType && cachedTile.TileColor == tileColor;
            }

            return false;
        }
        
        protected DefaultTile GetRandomTileBelow(Match3BoardPiece piece)
        {
            // The int Range excludes NumRows. When the piece is on the last row there is no row
            // below it, so no tile is returned.
            if (piece.BoardCoord.row + 1 >= Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumRows)
            {
                return null;
            }
            // Example: on a board of 8 rows, a piece on row 5 draws row 6 or 7 of the same column.
            int rowRandom = UnityEngine.Random.Range(piece.BoardCoord.row + 1, Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumRows);
            return Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData[rowRandom, piece.BoardCoord.col].Tile;
        }

        public override void SetObjective(int objective)
        {
            base.SetObjective(objective);
            MinDrops = objective;
            if (objective == 0)
            {
                // This is the same as setting the count to 0. Any other objective leaves the count
                // untouched.
                CurrentDrops = objective;
            }
        }
    }
}
