/*
 * Counts down destroyed layers of tiles with one tile type, colour and layer number. InitComponent
 * sets the counter from MinTileLayersToDestroy. While enabled, each matching OnTileLayerDestroyed
 * event outside a pause lowers the counter by one, clamps it at zero and calls CheckWin, and Check
 * reports a win at zero. GetConditionTile builds a hidden sample tile of the same type and colour,
 * kept under this object, to stand for the goal.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
    public class DestroyTileLayerWinCondition : AbstractWinCondition
    {
        public float MinTileLayersToDestroy;
        [HideInInspector] [SerializeField] public TileType tileType;
        [HideInInspector] [SerializeField] public TileColorType tileColor;
        public int layerNum;
        /// <summary>
        /// Hidden sample tile created on the first request and reused afterwards.
        /// </summary>
        public DefaultTile cachedTile;
        public float CurrentTileLayersLeft { get; protected set; }

        public override void InitComponent()
        {
            base.InitComponent();
            CurrentTileLayersLeft = MinTileLayersToDestroy;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            LayeredTile.OnTileLayerDestroyed += HandleOnTileLayerDestroyed;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            LayeredTile.OnTileLayerDestroyed -= HandleOnTileLayerDestroyed;
        }

        public override float CalculateObjectiveProgress()
        {
            // Remaining fraction: a minimum of 10 with 4 layers left gives 0.4. A minimum of zero
            // or less gives 0.
            float progress = MinTileLayersToDestroy > 0 ? (float)CurrentTileLayersLeft / (float)MinTileLayersToDestroy : 0;
            return progress;
        }

        protected override void UpdateMinimumWinRequirement()
        {
            return;
        }

        public override bool Check()
        {
            bool isWin = CurrentTileLayersLeft <= 0;
            return isWin;
        }

        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            return GetWinCondTypeDescription();
        }

        public override string GetWinCondTypeDescription()
        {
            return string.Format("Destroy {0} Tiles of type: {1}", MinTileLayersToDestroy, tileType);
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            if (other != null && other is DestroyTileLayerWinCondition)
            {
                DestroyTileLayerWinCondition otherWinCondition = (DestroyTileLayerWinCondition)other;
                // The running count is copied with the settings, so the copy carries on from the
                // other condition's progress.
                CurrentTileLayersLeft = otherWinCondition.CurrentTileLayersLeft;
                layerNum = otherWinCondition.layerNum;
                MinTileLayersToDestroy = otherWinCondition.MinTileLayersToDestroy;
                tileColor = otherWinCondition.tileColor;
                tileType = otherWinCondition.tileType;
            }
        }
        private void HandleOnTileLayerDestroyed(LayeredTile layeredTile, int layerNum)
        {
            if (!IsPaused && IsValidTile(layeredTile, layerNum))
            {
                CurrentTileLayersLeft--;
                // Clamping keeps destructions after the goal is met from making the counter
                // negative.
                if (CurrentTileLayersLeft < 0)
                {
                    CurrentTileLayersLeft = 0;
                }
                CheckWin();
            }
        }

        public virtual bool IsValidTile(DefaultTile tile, int layerNum)
        {
            // All three must match: tile type, colour, and the destroyed layer number compared
            // with the configured layerNum field.
            return tile != null && tile.TileType == tileType && tile.TileColor == tileColor && this.layerNum == layerNum;
        }
        public override Match3BoardElement GetConditionTile()
        {
            if (cachedTile == null)
            {
                // A provider among the parents is preferred. The current board provider of the
                // game logic singleton is the fallback.
                BoardDataProvider provider = GetComponentInParent<BoardDataProvider>();
                if (provider == null)
                {
                    provider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider;
                }
                cachedTile = provider.GetTile<DefaultTile>(tileType, tileColor);
                if (cachedTile != null)
                {
                    // The tile is renamed, moved under this object and deactivated, so it stays
                    // with this condition and is not shown.
                    cachedTile.name = "TileWinCondition";
                    cachedTile.transform.parent = transform;
                    cachedTile.gameObject.SetActive(false);
                }
                else
                {
                    // On failure the cache stays null, so the next call tries again.
                    Debug.LogError("Error trying instantiate Condition Tile");
                }
            }
            return cachedTile;
        }

        public override List<Match3BoardElement> GetConditionTiles()
        {
            // Wraps the single sample tile, which may be null if creating it failed.
            return new List<Match3BoardElement>() { GetConditionTile() };
        }
    }
}
