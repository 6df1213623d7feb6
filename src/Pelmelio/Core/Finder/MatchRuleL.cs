/*
 * Recognises L-shaped matches, where a corner tile has two or more matching tiles in both a
 * vertical and a horizontal direction. Such a match becomes one configured special tile through
 * the inherited combo flow. Unlike the cross rule, it tests the list as given, with no filtering
 * first. When a corner is found, a match another rule recorded with that corner is absorbed and
 * removed from the finder's data. The special then goes on the moved piece, the last-moved tile or
 * the middle tile.
 */
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Finder {
    /// <summary>
    /// Class MatchRuleL.
    /// This class is used as Match-Rule when match includes a special tile.
    /// </summary>
    /// <seealso cref="Pelmelio.Core.Finder.MatchRuleComboBase" />
    public class MatchRuleL : MatchRuleComboBase {
        /// <summary>
        /// Special tile to spawn in NewTile action
        /// </summary>
        [SerializeField]
        public TileType specialTileForL;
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
            // The list needs at least MinTiles tiles that pass AreNormalTiles. It is then searched
            // for a pivot with no filtering.
            if (tilesList != null && tilesList.Count >= MinTiles && AreNormalTiles(tilesList)) {
                var totalTiles = tilesList.Count;
                var pivotTile = GetPivotTile(tilesList);
                if (pivotTile != null) {
                    retVal = true;
                    // Any tiles merged from another rule's match are appended to the caller's
                    // list, so the list the caller keeps grows.
                    CheckForOtherRulesWithATile(pivotTile, tilesList);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gets the tile for combo.
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <returns>DefaultTile.</returns>
        protected override DefaultTile GetTileForCombo(List<DefaultTile> tileList) {
            // The special is requested from the board's provider with TileColorType.None, whatever
            // the matched color.
            var newTile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(specialTileForL, TileColorType.None);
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
                // The tile with the largest deltaMoveTime is preferred. The middle index is used
                // only when GetLastTile finds no tile.
                DefaultTile lastTile = GetLastTile(tileList);
                if (lastTile == null)  //use middleTile
                {
                    if (tileList != null && tileList.Count > 0) {
                        // Seven tiles give ceil(3.5) = 4, the fifth entry. If that piece does not
                        // allow spawning, the base rule's search for a free colored DefaultTile
                        // piece decides instead.
                        var middleTilePos = Mathf.CeilToInt((float)tileList.Count / 2);
                        retVal = tileList[middleTilePos].BoardPiece;
                        if (!retVal.AllowSpawnTile()) {
                            return base.GetBoardPieceDefaultForAction(tileList);
                        }
                    }
                } else {
                    retVal = lastTile.BoardPiece;
                }
            }
            return retVal;
        }

        protected DefaultTile GetPivotTile(List<DefaultTile> tilesList) {
            DefaultTile retVal = null;
            for (int i = 0, size = tilesList.Count; i < size; i++) {
                if (tilesList[i] == null) continue;
                var m = tilesList[i].matchCount;
                var dirUpCount = m[0];
                var dirDownCount = m[2];
                var dirLeftCount = m[1];
                var dirRightCount = m[3];
                // Needs two or more tiles in at least one vertical direction and two or more in at
                // least one horizontal direction. For example, down 2 and left 2 mark the corner.
                // A T centre with up 2, left 1 and right 1 fails this test.
                if ((dirUpCount >= 2 || dirDownCount >= 2) && (dirLeftCount >= 2 || dirRightCount >= 2)) {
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
            // The loop stops at the first model from another rule that contains the pivot, so at
            // most one extra match is merged.
            for (int i = 0, c = allMatchDataModels.Count; foundModel == null && i < c; i++) {
                var aDataModel = allMatchDataModels[i];
                MatchRuleBase aDataRule = aDataModel.rule;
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

            // The merged model is taken out of the finder's shared list so that only this rule
            // handles its tiles. Those tiles are appended to the list RuleCompleted received.
            if (foundModel != null) {
                Debug.Log("[MatchRuleL] Found Another Rule. Adding tiles... (from rule: " + foundModel.rule + ")");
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
