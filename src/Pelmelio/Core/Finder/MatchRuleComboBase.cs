/*
 * Turns a combo-shaped match into a single special tile. The base point actions run first, but the
 * matched tiles are not destroyed there. A target board piece is then chosen: the piece the player
 * moved, or else a fallback the subclass picks. The piece is retained, and a coroutine either
 * animates the tiles into it or destroys them, then spawns the special. Both coroutines take a
 * StabilityChecker lock and lock the target piece, and release both only after the spawn and a
 * configured delay. Subclasses supply the special tile through GetTileForCombo and may change how
 * the target is chosen.
 */
using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Finder {
    /// <summary>
    /// Class MatchRuleComboBase.
    /// This class is used as Match-Rule when match includes a special tile.
    /// </summary>
    /// <seealso cref="Pelmelio.Core.Finder.MatchRulePoints" />
    public class MatchRuleComboBase : MatchRulePoints {

        #region Events

        /// <summary>
        /// Static, so every combo rule instance shares it. RaiseMatchActions raises it with the
        /// rule after the base actions, whether or not a target piece is found later.
        /// </summary>
        public static System.Action<MatchRuleBase> OnMatchComboCreated;
        /// <summary>
        /// Static. Raised with the new tile only after it is attached in SpawnNewTileIn, so it
        /// never fires when ShouldSpawnNewTile is false or GetTileForCombo returns null.
        /// </summary>
        public static System.Action<DefaultTile> OnMatchComboAttached;
        #endregion

        /// <summary>
        /// Will the new special tile be inmediate on the board or after the combine animation
        /// </summary>
        public bool SpawnSpecialInmediate = false;
        /// <summary>
        /// Should wait for combine animation in winCondition
        /// </summary>
        public bool WaitForCombineAnimWithTargetTiles = true;


        /// <summary>
        /// Indicates if combos should be created.
        /// </summary>
        protected bool combosEnabled;

        /// <summary>
        /// When false, the matched tiles are still combined or destroyed and every lock is still
        /// taken and released, but no special tile appears.
        /// </summary>
        [HideInInspector]
        public bool ShouldSpawnNewTile = true;

        #region Init

        /// <summary>
        /// Left empty, so nothing is prepared here. The combo flag is read lazily in
        /// CheckRuleEnabled instead.
        /// </summary>
        public override void Init(bool forceInit = false) {
        }
        #endregion

        #region Override methods

        protected override bool CheckRuleEnabled() {
            // The level's CombosEnabled value is read once and cached. Once initialized is set,
            // later calls return the cached value even if the current board data changes.
            if (!initialized) {
                combosEnabled = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ConfigLevel.CombosEnabled; //if NO, group of special tiles will be breaked but will not create a new combo
                initialized = true;
            }
            return combosEnabled;
        }

        /// <summary>
        /// When a match is found by a specific Rule. This method is executed.
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <param name="avoidSpecials"></param>
        /// <param name="destroyTileList"></param>
        public override void RaiseMatchActions(List<DefaultTile> tileList, bool avoidSpecials = false, bool destroyTileList = true) {
            // Passes false for destroyTileList whatever the caller asked, because the coroutines
            // started below destroy the tiles once a target piece is known.
            base.RaiseMatchActions(tileList, avoidSpecials, false);
            if (OnMatchComboCreated != null) OnMatchComboCreated(this);
            Match3BoardPiece boardPieceForAction = GetBoardPieceForAction(tileList);
            // The target must exist, have no owner and hold a tile, and that tile must pass
            // CheckTileAvailability. If any test fails, nothing is combined or spawned.
            if (boardPieceForAction != null && boardPieceForAction.owner == null && boardPieceForAction.Tile != null && CheckTileAvailability(boardPieceForAction.Tile)) {
                boardPieceForAction.Retain(this);
                // Every tile is flagged as combining before the path is chosen. This matters on
                // the destroy path, whose coroutine never sets the flag itself.
                foreach (var aTile in tileList) aTile.IsTileCombining = true;
                // The board animations decide whether these tiles can be animated into one piece.
                // If they cannot, the tiles are simply destroyed and the special still spawns.
                if (Singleton<Match3BoardGameLogic>.Instance.boardAnimations.CanCombineTiles(tileList)) {
                    StartCoroutine(CombineAndSpawnSpecial(tileList, boardPieceForAction));
                } else {
                    StartCoroutine(DestroyAndSpawnSpecial(tileList, boardPieceForAction));
                }
            }
        }
        #endregion

        #region Coroutines

        /// <summary>
        /// The StabilityChecker lock and the piece Lock and Retain are taken first and undone in
        /// reverse order on the last lines. Every path through this coroutine must therefore reach
        /// its end, or the board stays locked.
        /// </summary>
        protected virtual IEnumerator CombineAndSpawnSpecial(List<DefaultTile> tileList, Match3BoardPiece resultPiece) {
            Singleton<StabilityChecker>.Instance.IncreaseLock(this);
            resultPiece.Lock();
            resultPiece.Retain(this);
            List<DefaultTile> combineTiles = new List<DefaultTile>();
            List<DefaultTile> destroyTiles = new List<DefaultTile>();
            foreach (var aTile in tileList) {
                aTile.IsTileCombining = true;
                // Tiles with more than one health are not pulled into the target. They get a
                // Destroy call with its effect instead. For example, a tile at Health 2 goes to
                // destroyTiles, while a tile at Health 1 is combined.
                if (aTile.Health > 1) {
                    destroyTiles.Add(aTile);
                } else {
                    combineTiles.Add(aTile);
                }
            }
            CombineTilesIn(combineTiles, resultPiece);
            DestroyTiles(destroyTiles);
            if (SpawnSpecialInmediate) {
                SpawnNewTileIn(tileList, resultPiece);
            }
            AbstractWinCondition winCondition = null;
            // The wait is skipped only when WaitForCombineAnimWithTargetTiles is false and the
            // current win condition contains the first tile's type and color. The out value
            // winCondition is never used afterwards.
            if (WaitForCombineAnimWithTargetTiles || !Singleton<Match3BoardGameLogic>.Instance.CurrentWinCondition.ContainsTileOf(tileList[0].TileType, tileList[0].TileColor, out winCondition)) {
                yield return new WaitForSeconds(Singleton<Match3BoardGameLogic>.Instance.boardAnimations.combineAnimationDuration);
            }
            if (!SpawnSpecialInmediate) {
                SpawnNewTileIn(tileList, resultPiece);
            }
            // The combined tiles are destroyed only after the wait and the spawn, with useEffect
            // false, once their combine animation has played.
            DestroyTiles(combineTiles, false);
            yield return new WaitForSeconds(Singleton<Match3BoardGameLogic>.Instance.boardAnimations.delayBetweenCombineAndUnlockSources);
            // Only the tiles that were not combined get IsTileCombining cleared here. The combined
            // ones were destroyed above.
            foreach (var aTile in destroyTiles) aTile.IsTileCombining = false;
            resultPiece.Release();
            resultPiece.Unlock();
            Singleton<StabilityChecker>.Instance.DecreaseLock(this);
        }

        /// <summary>
        /// Runs the same lock, spawn-timing and release sequence as CombineAndSpawnSpecial. Here,
        /// though, every matched tile is destroyed with its effect at the start, and nothing is
        /// animated into the target.
        /// </summary>
        protected virtual IEnumerator DestroyAndSpawnSpecial(List<DefaultTile> tileList, Match3BoardPiece resultPiece) {
            Singleton<StabilityChecker>.Instance.IncreaseLock(this);
            resultPiece.Lock();
            resultPiece.Retain(this);
            DestroyTiles(tileList);
            if (SpawnSpecialInmediate) {
                SpawnNewTileIn(tileList, resultPiece);
            }
            AbstractWinCondition winCondition = null;
            if (WaitForCombineAnimWithTargetTiles || !Singleton<Match3BoardGameLogic>.Instance.CurrentWinCondition.ContainsTileOf(tileList[0].TileType, tileList[0].TileColor, out winCondition)) {
                yield return new WaitForSeconds(Singleton<Match3BoardGameLogic>.Instance.boardAnimations.combineAnimationDuration);
            }
            if (!SpawnSpecialInmediate) {
                SpawnNewTileIn(tileList, resultPiece);
            }
            yield return new WaitForSeconds(Singleton<Match3BoardGameLogic>.Instance.boardAnimations.delayBetweenCombineAndUnlockSources);
            resultPiece.Release();
            resultPiece.Unlock();
            Singleton<StabilityChecker>.Instance.DecreaseLock(this);
        }
        #endregion

        /// <summary>
        /// Move input_tiles that are dynamic to board_pieces_default tile.
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <param name="resultPiece"></param>
        protected virtual void CombineTilesIn(List<DefaultTile> tileList, Match3BoardPiece resultPiece) {
            Singleton<Match3BoardGameLogic>.Instance.boardAnimations.CombineTilesForComboInPiece(tileList, resultPiece);
        }

        /// <summary>
        /// Destroy input_tiles that are dynamic.
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        protected virtual void DestroyTiles(List<DefaultTile> tileList, bool useEffect = true) {
            // Tiles already marked IsDestroying are skipped, so this rule does not issue a second
            // Destroy on them.
            for (var index = 0; index < tileList.Count; ++index) {
                var aTile = tileList[index];
                if (!aTile.IsDestroying) {
                    aTile.Destroy(this, false, useEffect);
                }
            }
        }

        /// <summary>
        /// Spawn new special tile at board. This method attach tile to scene board AND attach tile to board pieces layer.
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <param name="resultPiece"></param>
        protected virtual void SpawnNewTileIn(List<DefaultTile> tileList, Match3BoardPiece resultPiece) {
            // Nothing is placed when spawning is switched off or when GetTileForCombo yields null.
            if (ShouldSpawnNewTile) {
                Match3BoardRenderer boardRenderer = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer;
                DefaultTile tileForCombo = GetTileForCombo(tileList);
                if (tileForCombo != null) {
                    tileForCombo.transform.parent = boardRenderer.transform;
                    tileForCombo.InitComponent(false);
                    // The renderer's counter is bumped with the new tile's type and color before
                    // the tile is attached.
                    boardRenderer.IncrementTileCounter(tileForCombo.TileType, tileForCombo.TileColor);
                    // The target piece's position both names and places the tile. For example, row
                    // 3 and col 5 turn a tile named Star into "[3,5] Star".
                    var tilePosition = resultPiece.BoardPosition;
                    var row = tilePosition.row;
                    var col = tilePosition.col;
                    (tileForCombo).name = string.Format("[{0},{1}] {2}", row, col, (tileForCombo).name);
                    boardRenderer.AttachTileToBoardAt(row, col, tileForCombo, false, false, true, true);
                    if (OnMatchComboAttached != null) OnMatchComboAttached(tileForCombo);
                }
            }
        }

        /// <summary>
        /// Gets the tile for combo.
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <returns>DefaultTile.</returns>
        protected virtual DefaultTile GetTileForCombo(List<DefaultTile> tileList) {
            // The base version yields no tile, so SpawnNewTileIn spawns nothing unless a subclass
            // overrides this.
            return null;
        }

        /// <summary>
        /// Get a valid board piece for a match
        /// </summary>
        /// <param name="tileList"></param>
        /// <returns></returns>
        protected virtual Match3BoardPiece GetBoardPieceForAction(List<DefaultTile> tileList) {
            Match3BoardPiece retVal = null;
            // A null or empty list yields null, which makes RaiseMatchActions skip the combo.
            // Otherwise the piece the player moved wins over the subclass's fallback choice.
            if (tileList != null && tileList.Count > 0) {
                //check if exists a boardPiece of a tile moved by player or with default type)
                retVal = GetBoardPieceMovedByInput(tileList);
                if (retVal == null) {
                    retVal = GetBoardPieceDefaultForAction(tileList);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Picks the non-null tile with the largest movement.deltaMoveTime. The search starts at 0
        /// and uses &gt;=, so ties go to the later tile: times 0.2, 0.5 and 0.5 pick the third. It
        /// returns null only when every entry is null or has a negative time.
        /// </summary>
        protected virtual DefaultTile GetLastTile(List<DefaultTile> tilesList) {
            DefaultTile retVal = null;
            int size = tilesList.Count;
            var maxTimeMoved = 0f;
            for (int i = 0; i < size; i++) {
                if (tilesList[i] != null && tilesList[i].movement.deltaMoveTime >= maxTimeMoved) {
                    retVal = tilesList[i];
                    maxTimeMoved = retVal.movement.deltaMoveTime;
                }
            }
            return retVal;
        }
        
        /// <summary>
        /// Gets the Board Piece for action
        /// in this case: first boardpiece which tile is DefaultTile
        /// </summary>
        /// <param name="tileList">The tile list.</param>
        /// <returns>Object.</returns>
        protected virtual Match3BoardPiece GetBoardPieceDefaultForAction(List<DefaultTile> tileList) {
            Match3BoardPiece retVal = null;
            for (var i = 0; i < tileList.Count; i++) {
                var aTile = tileList[i];
                // Takes the first tile, in list order, whose piece is a ColoredPiece, whose own
                // type is DefaultTile and whose piece has no owner. Returns null if no tile
                // qualifies.
                if (aTile.BoardPiece.boardPieceType == BoardPieceType.ColoredPiece
                    && aTile.TileType == TileType.DefaultTile
                    && aTile.BoardPiece.owner == null) {
                    retVal = aTile.BoardPiece;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Get the pieceBoard that is moved by player
        /// </summary>
        /// <param name="tileList"></param>
        /// <returns></returns>
        protected virtual Match3BoardPiece GetBoardPieceMovedByInput(List<DefaultTile> tileList) {
            Match3BoardPiece retVal = null;
            // The loop stops at the first tile flagged movedByInput, so list order decides when
            // several tiles were moved.
            for (int i = 0; i < tileList.Count && retVal == null; i++) {
                if (tileList[i].movedByInput) retVal = tileList[i].BoardPiece;
            }
            return retVal;
        }

        private bool CheckTileAvailability(DefaultTile tile) {
            var retVal = false;
            // A DefaultTile is accepted even while it is being destroyed. Any other tile type is
            // accepted only if it is not being destroyed.
            if (tile.TileType == TileType.DefaultTile || !tile.IsDestroying) {
                retVal = true;
            }
            return retVal;
        }
    }
}
