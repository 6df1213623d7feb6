/*
 * Handles island matches that produce a line-clearing special. After the inherited point actions,
 * it picks the row special or the column special at random and spawns it on the piece of the first
 * matched tile. The tile is placed at once, with no animation wait and no locks. Unlike the plain
 * island rule, it never sets the tile's color.
 */
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Finder {
    /// <summary>
    /// Special Tile for two line combo horizontal & vertical
    /// </summary>
    /// <seealso cref="Pelmelio.Core.Finder.MatchRulePoints" />
    public class MatchRuleIslandLineCombo : MatchRulePoints {

        #region Fields

        /// <summary>
        /// Special tile to spawn in NewTile action
        /// </summary>
        [HideInInspector, SerializeField]
        public TileType specialTileForRow;
        /// <summary>
        /// Special tile to spawn in NewTile action
        /// </summary>
        [HideInInspector, SerializeField]
        public TileType specialTileForColumn;

        #endregion

        #region Methods

        #region Overriden members
        /// <inheritdoc />
        protected override bool CheckRuleEnabled()
        {
            // Read fresh on every call from the level's CombosEnabled, with no cached copy.
            bool retVal = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ConfigLevel.CombosEnabled;
            return retVal;
        }
        /// <inheritdoc />
        public override void RaiseMatchActions(List<DefaultTile> tileList, bool avoidSpecials = false, bool destroyTileList = true) {
            Debug.Log("[MatchRuleIslandLineCombo] MatchActions!! ");
            Match3BoardPiece lastBpUsed = null;
            if (tileList != null && tileList.Count > 0) {
                // The piece is captured before the base actions run, because they receive
                // destroyTileList unchanged and may remove the matched tiles.
                lastBpUsed = tileList[0].BoardPiece;
            }
            base.RaiseMatchActions(tileList, avoidSpecials, destroyTileList);
            if (lastBpUsed != null) {
                TileType specialToSpawn = specialTileForRow;
                // Random.Range with floats can return both 0 and 1. Values below 0.5 choose the
                // column special, and the rest keep the row special. For example, 0.3 gives the
                // column special and 0.5 gives the row special.
                var randVal = Random.Range(0f, 1f);
                if (randVal < 0.5f) {
                    specialToSpawn = specialTileForColumn;
                }
                var boardRenderer = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer;
                var newTile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(specialToSpawn, TileColorType.None);
                newTile.transform.parent = boardRenderer.transform;
                newTile.InitComponent(false);
                // No color is set here, so the counter sees whatever color the provider gave a
                // tile requested with TileColorType.None.
                boardRenderer.IncrementTileCounter(newTile.TileType, newTile.TileColor);
              
                var nextCol = lastBpUsed.BoardPosition.col;
                var nextRow = lastBpUsed.BoardPosition.row;

                newTile.name = string.Format("[{0},{1}] {2}", nextRow, nextCol, newTile.name);
                boardRenderer.AttachTileToBoardAt(nextRow, nextCol, newTile, false, false, true, false);
            }
        }


        public override void InitWith(MatchRuleBase other) {
            base.InitWith(other);
            
            // Both special types are copied only from another MatchRuleIslandLineCombo. Any other
            // source leaves them unchanged.
            if (other != null && other is MatchRuleIslandLineCombo) {
                MatchRuleIslandLineCombo otherIsland = (MatchRuleIslandLineCombo)other;
                this.specialTileForRow = otherIsland.specialTileForRow;
                this.specialTileForColumn = otherIsland.specialTileForColumn;
            }
        }
        #endregion

        #endregion
    }
}
