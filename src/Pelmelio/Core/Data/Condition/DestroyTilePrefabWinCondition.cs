/*
 * Counts destroyed tiles that match a reference tile prefab and reports a win once the count
 * reaches MinTiles. Destroy events arrive through HandleOnTileDestroyed. That method filters with
 * IsCorrectTile, increments CurrentTiles, raises the per-tile update and then asks the base class
 * to check the win. Check, progress and objectives-left all read the same two counters. InitWith
 * copies settings and progress from another instance of this same type.
 */
using Pelmelio.Core.AssetLocator;
using Pelmelio.Core.BoardElement;

using System;
using System.Collections.Generic;

using Pelmelio.Core.Animation;
using PRIDAZO.UTILS;
using Newtonsoft.Json;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
    public class DestroyTilePrefabWinCondition : AbstractWinCondition
    {
        public int MinTiles = 10;
        public bool CheckTileType = true;

        [HideInInspector]
        [SerializeField]
        public DefaultTile tilePrefab;

        public bool CheckTileColor;
        protected int CurrentTiles;

        protected override void Awake()
        {
            base.Awake();
        }
        public override bool Check()
        {
            UpdateMinimumWinRequirement();
            // A MinTiles of 0 makes this true before any tile is destroyed.
            bool win = CurrentTiles >= MinTiles;
            Debug.Log("[DestroyTileWinCondition] Check Condition: " + win);
            return win;
        }
        public override float CalculateObjectiveProgress()
        {
            // Example: 4 of 10 gives 0.4. The value is not capped, so 12 of 10 gives 1.2, and a
            // zero target yields 0 instead of dividing by zero.
            float progress = MinTiles == 0 ? 0 : (float)CurrentTiles / MinTiles;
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
            return string.Format("Tiles of Custom Type {0}", MinTiles);
        }

        public override int GetObjectivesLeft()
        {
            // Goes negative once more tiles than required are destroyed, e.g. 10 - 12 gives -2.
            return Mathf.FloorToInt(MinTiles - CurrentTiles);
        }

        protected override void HandleOnTileDestroyed(Match3BoardElement tile)
        {
            if (IsCorrectTile(tile as DefaultTile))
            {
                // The counter is raised before CheckWin so the check sees this tile.
                CurrentTiles++;
                RaiseOnConditionUpdatedForTile(tile as DefaultTile);
                Debug.Log("[DestroyTileWinCondition] CurrentTiles: " + CurrentTiles);
                CheckWin();
            }
        }

        protected bool IsCorrectTile(DefaultTile tile)
        {
            // The tile's runtime class must equal the prefab's exactly, so a subclass of the
            // prefab's type does not match. Type and color are compared only when their flags are
            // set, and a missing prefab rejects every tile.
            return tile != null && tilePrefab != null && tile.GetType().Equals(tilePrefab.GetType()) &&
                   (!CheckTileType || tile.TileType == tilePrefab.TileType) &&
                   (!CheckTileColor || tile.TileColor == tilePrefab.TileColor);
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            if (other != null && other is DestroyTilePrefabWinCondition)
            {
                var destroyTileWinCondition = (DestroyTilePrefabWinCondition)other;
                CheckTileColor = destroyTileWinCondition.CheckTileColor;
                CheckTileType = destroyTileWinCondition.CheckTileType;
                // Progress is copied too, so this instance resumes from the other's count.
                CurrentTiles = destroyTileWinCondition.CurrentTiles;
                MinTiles = destroyTileWinCondition.MinTiles;
                tilePrefab = destroyTileWinCondition.tilePrefab;
            }
        }

        public override Match3BoardElement GetConditionTile()
        {
            return tilePrefab;
        }

        public override List<Match3BoardElement> GetConditionTiles()
        {
            // Always one entry, which is null when no prefab is assigned.
            return new List<Match3BoardElement> {GetConditionTile()};
        }
    }
}
