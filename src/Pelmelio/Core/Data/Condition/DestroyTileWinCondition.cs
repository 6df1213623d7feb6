/*
 * Tracks how many tiles of a configured type and color are destroyed and reports a win once
 * CurrentTiles reaches MinTiles. Destroy events pass through HandleOnTileDestroyed and
 * IsCorrectTile. ContainsTileOf applies the same flag logic to a type and color pair, and
 * GetRandomElementTarget uses IsCorrectTile to pick a matching tile from the live board.
 * GetConditionTile lazily builds one hidden sample tile from the board's data provider and caches
 * it under this object. SetObjective and InitWith overwrite the target and progress from outside.
 */
using Pelmelio.Core.AssetLocator;
using Pelmelio.Core.BoardElement;

using System;
using System.Collections.Generic;

using Pelmelio.Core.Animation;
using Pelmelio.Core.Board.Actions;
using Pelmelio.Core.Game;
using Pelmelio.Core.Types;
using Pelmelio.Core.UI;
using Pelmelio.Core.Utils;
using PRIDAZO.USECASES;
using PRIDAZO.USECASES.CORE;
using Newtonsoft.Json;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
    public class DestroyTileWinCondition : AbstractWinCondition
    {
        public int MinTiles = 10;
        public bool CheckTileType = true;

        [HideInInspector]
        public TileType TileType;

        [HideInInspector]
        public TileColorType TileColor;

        public bool CheckTileColor = false;

        [HideInInspector]
        public int CurrentTiles;

        /// <summary>
        /// Returned as-is by GetTileColorGroup. -1 is the default when no group is configured.
        /// </summary>
        public int TileGroup = -1;

        /// <summary>
        /// Filled on the first successful GetConditionTile call and reused after that.
        /// </summary>
        protected DefaultTile cachedTile = null;
        public override bool Check()
        {
            UpdateMinimumWinRequirement();
            bool win = CurrentTiles >= MinTiles;
            // isCompleted is only set to true here and is not cleared by this method.
            if (win) isCompleted = true;
            return win;
        }
        public override float CalculateObjectiveProgress()
        {
            // Example: 3 of 10 gives 0.3. The value is not capped at 1, and it is 0 when MinTiles
            // is 0.
            var progress = MinTiles == 0 ? 0 : (float) CurrentTiles / MinTiles;
            return progress;
        }
        protected override void UpdateMinimumWinRequirement()
        {
        }
        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            string type = GetWinCondTypeDescription();
            return type;
        }
        public override string GetWinCondTypeDescription()
        {
            return string.Format("Tiles of Custom Type {0}", MinTiles);
        }
        public override int GetObjectivesLeft()
        {
            return Mathf.FloorToInt(MinTiles - CurrentTiles);
        }
        public override int GetTileColorGroup ()
        {
            return TileGroup;
        }

        protected override void HandleOnTileDestroyed(Match3BoardElement tile)
        {
            // Elements that are not a DefaultTile become null through the cast and are rejected.
            if (IsCorrectTile(tile as DefaultTile)) {
                CurrentTiles++;
                
                RaiseOnConditionUpdatedForTile(tile as DefaultTile);
                
                CheckWin();   
            }
        }


        protected bool IsCorrectTile(DefaultTile tile)
        {
            // A disabled flag makes that attribute match anything. With CheckTileType true and
            // CheckTileColor false, every tile of TileType counts whatever its color.
            return tile != null && 
                   (!CheckTileType || tile.TileType == TileType) && 
                   (!CheckTileColor || tile.TileColor == TileColor);
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith (other);
            if(other != null && other is DestroyTileWinCondition)
            {
                DestroyTileWinCondition destroyTileWinCondition = (DestroyTileWinCondition)other;
                this.CheckTileColor = destroyTileWinCondition.CheckTileColor;
                this.CheckTileType = destroyTileWinCondition.CheckTileType;
                this.CurrentTiles = destroyTileWinCondition.CurrentTiles;
                this.MinTiles = destroyTileWinCondition.MinTiles;
                this.TileColor = destroyTileWinCondition.TileColor;
                this.TileType = destroyTileWinCondition.TileType;
                this.TileGroup = destroyTileWinCondition.TileGroup;
            }
        }
        public override Match3BoardElement GetRandomElementTarget()
        {
            List<Match3BoardElement> candidates = new List<Match3BoardElement>();
            
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll((piece) => {
                
                // Skips tiles already being destroyed, tiles or pieces that have an owner, and
                // tiles still moving, so the chosen target is not already taken or in motion.
                if (piece.Tile != null && piece.Tile.sourceDestroy == null && piece.Tile.owner == null && 
                    piece.owner == null && IsCorrectTile(piece.Tile) == true && 
                    !piece.Tile.IsMoving)
                {
                    candidates.Add (piece.Tile);
                }

            }, true);
            
            if (candidates.Count > 0)
            {
                // The integer Range excludes its upper bound, so the index falls in 0 to Count -
                // 1.
                return candidates[UnityEngine.Random.Range(0, candidates.Count)];
            }

            return null;
        }

        public override Match3BoardElement GetConditionTile()
        {
            if (cachedTile == null)
            {
                // A provider on this object or a parent is used first. The current board's
                // provider is the fallback.
                var boardDataProvider = GetComponentInParent<BoardDataProvider>();

                if (boardDataProvider == null)
                {
                    boardDataProvider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider;
                }
                cachedTile = boardDataProvider.GetTile<DefaultTile>(TileType,TileColor);

                if (cachedTile != null)
                {
                    cachedTile.name = "TileWinCondition";
                    cachedTile.transform.parent = transform;
                    cachedTile.gameObject.SetActive (false);
                    // This moves the parent, which is this condition's own transform, to the world
                    // origin. The next line then places the hidden tile 1000 units off on each
                    // local axis.
                    cachedTile.transform.parent.position = Vector3.zero;
                    cachedTile.transform.localPosition = Vector3.zero + new Vector3(1000f, 1000f, 1000f); 
                }
                else
                {
                    // cachedTile stays null, so the next call tries to build it again.
                    Debug.LogError("Error trying instantiate Condition Tile");
                }
            }

            return cachedTile;
        }

        public override List<Match3BoardElement> GetConditionTiles()
        {
            return new List<Match3BoardElement> { GetConditionTile()};
        }

        public override bool ContainsTileOf(TileType tileType, TileColorType tileColor, out AbstractWinCondition winCondition)
        {
            // The out value is this condition whether or not the pair matches.
            winCondition = this;
            return (!CheckTileType || tileType == TileType) && (!CheckTileColor || tileColor == TileColor);
        }

        public override void SetObjective(int objective)
        {
            base.SetObjective(objective);
            MinTiles = objective;
            // Progress is cleared only for a zero target. Any other value keeps CurrentTiles, so 3
            // destroyed with a new target of 5 leaves 2.
            if (objective == 0)
            {
                CurrentTiles = 0;
            }
        }
    }
}
