/*
 * Recognises cross- and T-shaped matches from each tile's per-direction neighbour counts, and
 * turns them into one configured special tile through the inherited combo flow. RuleCompleted
 * first drops tiles that are not part of a line of three, then looks for a centre tile. When a
 * centre is found, a match that another rule already recorded with that centre is absorbed into
 * this rule's list and removed from the finder's shared data. Placement prefers the moved piece,
 * then the most recently moved tile, then the middle of the list.
 */
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Finder {
    /// <summary>
    /// Class MatchRuleCross.
    /// This class is used as Match-Rule when match includes a special tile.
    /// </summary>
    /// <seealso cref="Pelmelio.Core.Finder.MatchRuleComboBase" />
    public class MatchRuleCross : MatchRuleComboBase {
        /// <summary>
        /// Special tile to spawn in NewTile action
        /// </summary>

        [SerializeField]
        public TileType specialTileForCross;
        /// <summary>
        /// Indicates if match grid corresponds with tile rule
        /// This method is executed when a match is finded and match ruleset is validated
        /// </summary>
        /// <param name="tilesList">tile list</param>
        /// <returns>
        ///   <c>true</c> if [is matched]; otherwise, <c>false</c>.
        /// </returns>
        public override bool RuleCompleted(ref List<DefaultTile> tilesList) {
            var retVal = false;
            // Before any shape test, the list must hold at least MinTiles tiles and pass
            // AreNormalTiles.
            if (tilesList != null && tilesList.Count >= MinTiles && AreNormalTiles(tilesList)) {
                // The list is passed by ref, so the filtered list replaces the caller's list
                // whether or not a centre is found.
                FilterList(ref tilesList);
                var crossCenter = GetCrossCenter(tilesList);
                if (crossCenter != null) {
                    retVal = true;
                    CheckForOtherRulesWithATile(crossCenter, tilesList);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Keeps only tiles whose matchCount shows at least two neighbours along one axis. Index 0
        /// is read as up, 2 as down, 1 as left and 3 as right. For example, up 1 plus down 1 gives
        /// 2 and the tile is kept, while a tile with only up 1 is dropped. Null entries are dropped
        /// as well.
        /// </summary>
        protected void FilterList(ref List<DefaultTile> tilesList) {
            List<DefaultTile> cleanList = new List<DefaultTile>();

            for (int i = 0; i < tilesList.Count; i++) {
                if (tilesList[i] == null) continue;
                var m = tilesList[i].matchCount;
                var dirUpCount = m[0];
                var dirDownCount = m[2];
                var dirLeftCount = m[1];
                var dirRightCount = m[3];
                if ((dirUpCount + dirDownCount) > 1 || (dirLeftCount + dirRightCount) > 1) {
                    cleanList.Add(tilesList[i]);
                }
            }
            tilesList = new List<DefaultTile>(cleanList);
        }

        /// <summary>
        /// Gets the tile for combo.
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <returns>DefaultTile.</returns>
        protected override DefaultTile GetTileForCombo(List<DefaultTile> tileList) {
            // The special is requested from the board's provider with TileColorType.None, so the
            // match's color plays no part.
            var newTile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(specialTileForCross, TileColorType.None);
            return newTile;
        }

        /// <summary>
        /// Gets the Board Piece for action
        /// in this case: 
        /// user-movedTile.boardPiece
        /// or [Default] first-boardpiece which tile is DefaultTile or
        /// createProductsTilesFrom
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <returns>Object.</returns>
        protected override Match3BoardPiece GetBoardPieceDefaultForAction(List<DefaultTile> tileList) {
            Match3BoardPiece retVal = null;
            if (tileList != null) {
                // When no piece was moved by input, the tile with the largest deltaMoveTime is
                // used. The middle of the list is only a fallback for when GetLastTile returns
                // null.
                DefaultTile lastTile = GetLastTile(tileList);
                if (lastTile == null)  //use middleTile
                {
                    if (tileList != null && tileList.Count > 0) {
                        // For five tiles this is ceil(2.5) = 3, the fourth entry; for four tiles
                        // it is 2. If that piece does not allow spawning, the base rule's first
                        // free colored DefaultTile piece is used instead.
                        var middleTilePos = Mathf.CeilToInt((float) tileList.Count / 2);
                        retVal = tileList[middleTilePos].BoardPiece;
                        if (!retVal.AllowSpawnTile()) {
                            return base.GetBoardPieceDefaultForAction(tileList);
                        }
                    }
                }
                else {
                    retVal = lastTile.BoardPiece;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the first tile, in list order, that sits where the two axes meet. It qualifies
        /// with two or more tiles one way vertically and at least one tile on each side
        /// horizontally, the same with the axes swapped, or at least one tile in all four
        /// directions. For example, up 2, left 1 and right 1 qualify. An L corner with up 2 and
        /// right 2 fails every test.
        /// </summary>
        protected DefaultTile GetCrossCenter(List<DefaultTile> tilesList) {
            DefaultTile retVal = null;
            for (int i = 0, size = tilesList.Count; i < size; i++) {
                if (tilesList[i] == null) continue;
                var m = tilesList[i].matchCount;
                var dirUpCount = m[0];
                var dirDownCount = m[2];
                var dirLeftCount = m[1];
                var dirRightCount = m[3];
                if (((dirUpCount > 1 || dirDownCount > 1) && (dirLeftCount > 0 && dirRightCount > 0))
                    || ((dirUpCount > 0 && dirDownCount > 0) && ((dirLeftCount > 1 || dirRightCount > 1))
                        || (dirUpCount > 0 && dirDownCount > 0 && dirLeftCount > 0 && dirRightCount > 0))) {
                    retVal = tilesList[i];
                    break;
                }
            }
            return retVal;
        }


        /// <summary>
        /// Checks not only for more matches in this TilesList, also checks for other rules
        /// for example: there is a T + a cross, in this kind of cases this rule must check
        /// if there is more tiles in other rules with the center tile
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="thisRuleTileList"></param>
        protected void CheckForOtherRulesWithATile(DefaultTile tile, List<DefaultTile> thisRuleTileList) {
            var mFinder = Singleton<Match3BoardGameLogic>.Instance.MatchesFinder;
            var allMatchDataModels = mFinder.matchAdvancedData;
            MatchData foundModel = null;
            // Looks for the first model in the finder's matchAdvancedData that another rule
            // recorded and that includes the centre tile. The outer loop ends as soon as one is
            // found, so at most one model is merged.
            for (int i = 0, c = allMatchDataModels.Count; foundModel == null && i < c; i++) {
                var aDataModel = allMatchDataModels[i];
                MatchRuleBase aDataRule = aDataModel.rule;
                // Models with no rule, or recorded by this same rule, are skipped.
                if (aDataRule != null && !this.Equals(aDataRule)) {
                    //then we have a model of another rule
                    var aDataModelTiles = aDataModel.tiles;
                    var match = false;
                    for (int j = 0, cc = aDataModelTiles.Count; match == false && j < cc; j++) {
                        var aTile = aDataModelTiles[j];

                        if (!tile.Equals(aTile)) continue;
                        foundModel = aDataModel;
                        match = true;
                    }
                }
            }

            // The found model is removed from the finder's shared list so that only this rule
            // handles its tiles, and those tiles are appended to the list RuleCompleted received.
            if (foundModel != null) {
                Debug.Log("[MatchRuleCross] Found Another Rule. Adding tiles... (rule: " + foundModel.rule + ")");
                //remove this model because match will be scouted new and adavanced way
                allMatchDataModels.Remove(foundModel);
                //modify
                foreach (var aTile in foundModel.tiles) {
                    if (!thisRuleTileList.Contains(aTile)) thisRuleTileList.Add(aTile);
                }
            }
        }
    }
}
