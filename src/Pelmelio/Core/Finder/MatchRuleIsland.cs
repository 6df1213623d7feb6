/*
 * Handles island matches. It runs the inherited point actions, then places a configured special
 * tile, colored like the match, on the piece of the first matched tile. Unlike the cross and L
 * rules, it places the tile at once, with no coroutine, no locks and no animation wait.
 */
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Finder {
    /// <summary>
    /// Special Tile spawned with the color of the island match
    /// </summary>
    /// <seealso cref="Pelmelio.Core.Finder.MatchRulePoints" />
    public class MatchRuleIsland : MatchRulePoints {

        #region Fields

        [HideInInspector, SerializeField]
        public TileType specialTileTypeToSpawn;

        #endregion

        #region Methods

        #region Overriden members

        /// <inheritdoc />
        protected override bool CheckRuleEnabled() {
            // Read on every call with no caching, so it always follows the current level's
            // CombosEnabled.
            bool retVal = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ConfigLevel.CombosEnabled;
            return retVal;
        }

        /// <inheritdoc />
        public override void RaiseMatchActions(List<DefaultTile> tileList, bool avoidSpecials = false, bool destroyTileList = true) {
            Debug.Log("[MatchRuleIsland5] MatchActions!! ");
            Match3BoardPiece lastBpUsed = null;
            // The target piece is taken from the first tile before the base actions run, because
            // those actions may destroy the matched tiles. A null or empty list means no special
            // is spawned.
            if (tileList != null && tileList.Count > 0) {
                lastBpUsed = tileList[0].BoardPiece;
            }
            base.RaiseMatchActions(tileList, avoidSpecials, destroyTileList);
            if (lastBpUsed != null) {
                var boardRenderer = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer;
                var newTile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(specialTileTypeToSpawn, TileColorType.None);
                newTile.transform.parent = boardRenderer.transform;
                newTile.InitComponent(false);
                // The color comes from the tile the saved piece holds at this point. It is set
                // before the counter is incremented, so the counter records the colored tile.
                newTile.TileColor = lastBpUsed.Tile.TileColor;
                boardRenderer.IncrementTileCounter(newTile.TileType, newTile.TileColor);

                var nextCol = lastBpUsed.BoardPosition.col;
                var nextRow = lastBpUsed.BoardPosition.row;

                newTile.name = string.Format("[{0},{1}] {2}", nextRow, nextCol, newTile.name);
                boardRenderer.AttachTileToBoardAt(nextRow, nextCol, newTile, false, false, true, false);
            }
        }

        public override void InitWith(MatchRuleBase other) {
            base.InitWith(other);

            // The spawn type is copied only when the source is also a MatchRuleIsland. Any other
            // rule type leaves the current value in place.
            if (other != null && other is MatchRuleIsland) {
                MatchRuleIsland otherIsland = (MatchRuleIsland)other;
                this.specialTileTypeToSpawn = otherIsland.specialTileTypeToSpawn;
            }
        }

        #endregion
        #endregion
    }
}
