/*
 * Places configured tiles on random board cells; each PowerUpTileInfo asks for an amount of tiles
 * of one type and color. When executeAfterShowBoard is set, Init uses the power-up at once if the
 * current board is active, or otherwise waits for the board's show event. Execute starts a
 * coroutine that picks the target cells, retains them, spawns one tile per cell with a pause after
 * each, releases the cells and then calls Finish. Cells are drawn without repetition from
 * non-empty, unowned pieces whose tile is a Default tile not being destroyed, so no cell receives
 * two tiles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    /// <summary>
    /// One spawn request: amount tiles of tileType and tileColor. Serializable so that lists of it
    /// can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class PowerUpTileInfo
    {
        public TileType tileType;
        public TileColorType tileColor;
        public int amount;
    }
    public class InstanceTilesPowerUp : AbstractPowerUp
    {
        #region Public attributes
        public List<PowerUpTileInfo> tilesConfig;
        /// <summary>
        /// Seconds waited after each spawned tile, including the last one.
        /// </summary>
        public float timeBetweenSpawns;
        /// <summary>
        /// Optional object that is instantiated as a child of every spawned tile, at the tile's
        /// position.
        /// </summary>
        public GameObject effectToSpawn;
        #endregion
        #region Private attributes
        private BoardData boardData;
        #endregion
        #region Properties
        /// <summary>
        /// Returns the cached board while it is active in the hierarchy. If it is null or inactive,
        /// the game logic's current board is fetched again, so a board swap is picked up on the
        /// next read.
        /// </summary>
        public BoardData BoardData
        {
            get
            {
                if (boardData == null || !boardData.gameObject.activeInHierarchy)
                {
                    boardData = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData;
                }

                return boardData;
            }
        }
        #endregion
        #region Times Spawning Configuration
        /// <summary>
        /// When false, Init does nothing, so the power-up runs only if something else uses it.
        /// </summary>
        public bool executeAfterShowBoard = true;
        /// <summary>
        /// Delay before the first spawn, applied only when the board was not ready at Init.
        /// </summary>
        public float timeBeforeExecuteEffectAfterShowBoard = 1.5f;
        /// <summary>
        /// Set only when Init found the board already active; nothing here resets it.
        /// </summary>
        private bool isBoardReady = false;
        #endregion
        #region Life-Cycle
        public override void Init()
        {
            if (executeAfterShowBoard)
            {
                // The board is missing or inactive, so use is deferred until OnShowBoard fires.
                if (Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData == null || !Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.gameObject.activeInHierarchy)
                {
                    Match3BoardGameLogic.OnShowBoard += HandleOnShowBoard;
                }
                else
                {
                    isBoardReady = true;
                    Use();
                }
            }
        }

        public override void Clean()
        {
            // Unsubscribing here covers a board that was never shown, so the handler does not
            // outlive the power-up.
            Match3BoardGameLogic.OnShowBoard -= HandleOnShowBoard;
            base.Clean();
        }

        
        #endregion
        #region Power-Up
        public override void Execute(Action finishCallback = null)
        {
            // Unity runs a coroutine up to its first yield inside StartCoroutine, so the target
            // cells are chosen and retained before base.Execute is called.
            StartCoroutine(SpawnTiles());
            base.Execute(finishCallback);
        }

        /// <summary>
        /// Routine that spawns all el selected tiles in the board
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator SpawnTiles()
        {
            // First, select the tiles to spawn
            var spawnInfo = SelectBoardCoordsToSpawn();
            // With no configs the dictionary is empty and the coroutine goes straight to Finish; a
            // config that got no cells simply spawns nothing.
            if (spawnInfo != null && spawnInfo.Count > 0)
            {
                // Each chosen piece is retained by this power-up for the whole spawn sequence, and
                // ReleaseBoardCoords undoes this at the end.
                RetainBoardCoords(spawnInfo);
                if (!isBoardReady)
                {
                    // This is a deferred start after the board was shown, so the board gets
                    // timeBeforeExecuteEffectAfterShowBoard seconds before the first tile appears.
                    yield return new WaitForSeconds(timeBeforeExecuteEffectAfterShowBoard);
                }
                // Tiles appear one at a time. With two configs of amount 3 and timeBetweenSpawns
                // 0.2, the sequence takes 6 × 0.2 = 1.2 seconds after any initial delay.
                foreach (PowerUpTileInfo tileConfig in spawnInfo.Keys)
                {
                    foreach (var coord in spawnInfo[tileConfig])
                    {
                        SpawnTile(coord, tileConfig.tileType, tileConfig.tileColor);
                        yield return new WaitForSeconds(timeBetweenSpawns);
                    }
                }
                ReleaseBoardCoords(spawnInfo);
            }

            // Finish is reached whether or not anything was spawned.
            Finish();
            yield return null;
        }

        /// <summary>
        /// Select the board piece according to the current configuration. The result 
        /// is a Dictionary with all the PowerUpTileInfo and all the BoardCoords needs to be processed.
        /// </summary>
        /// <returns></returns>
        protected virtual Dictionary<PowerUpTileInfo, List<BoardCoord>> SelectBoardCoordsToSpawn()
        {
            Dictionary<PowerUpTileInfo, List<BoardCoord>> result = new Dictionary<PowerUpTileInfo, List<BoardCoord>>();
            var board = BoardData;
            int rows = board.NumRows;
            int cols = board.NumColumns;
            List<BoardCoord> validCoords = new List<BoardCoord>();
            // Every candidate cell is collected before any config is served, so all configs draw
            // from one shared pool.
            board.ApplyActionToAll((piece) =>
            {
                if (IsValidBoardPieceToSpawn(piece) && IsValidTileToChange(piece.Tile))
                {
                    validCoords.Add(piece.BoardCoord);
                }
            }, true);
            //For each configuration
            for (int i = 0; i < tilesConfig.Count; i++)
            {
                var tileInfo = tilesConfig[i];
                var coordList = new List<BoardCoord>();
                result.Add(tileInfo, coordList);
                // Each draw removes its cell from the pool. With 5 valid cells and configs asking
                // for 3 and 4 tiles, the first config gets 3 cells and the second gets the
                // remaining 2; then an error is logged and its loop stops.
                for (int j = 0; j < tileInfo.amount; ++j)
                {
                    if (validCoords.Count == 0)
                    {
                        Debug.LogError("[InstanceTilesPowerUp] There aren't valid coordinate to instantiate power up");
                        break;
                    }
                    var randomIndex = UnityEngine.Random.Range(0, validCoords.Count);
                    var coord = validCoords[randomIndex];
                    //Remove valid coordinates from the list and add it to the current
                    validCoords.Remove(coord);
                    coordList.Add(coord);
                }
            }

            return result;
        }

        /// <summary>
        /// Determine if the current Board Piece is valid to spawn the power ups.
        /// </summary>
        /// <returns><c>true</c>, if valid board piece to spawn was ised, <c>false</c> otherwise.</returns>
        /// <param name="boardPiece">Board piece.</param>
        protected virtual bool IsValidBoardPieceToSpawn(Match3BoardPiece boardPiece)
        {
            // A piece qualifies only if it is not empty and no owner holds it.
            return !boardPiece.IsEmpty && boardPiece.owner == null;
        }

        /// <summary>
        /// Checks if the current tile is valid to change.
        /// </summary>
        /// <returns><c>true</c>, if tile to change is valid, <c>false</c> otherwise.</returns>
        /// <param name="tile">Tile.</param>
        protected virtual bool IsValidTileToChange(DefaultTile tile)
        {
            // Only plain Default tiles that are not being destroyed are replaced, so existing
            // special tiles are never overwritten.
            return tile != null && tile.TileType == TileType.Default && !tile.IsDestroying;
        }

        protected virtual void SpawnTile(BoardCoord boardCoord, TileType type, TileColorType color)
        {
            var tileInstance = BoardData.BoardRenderer.SpawnSpecificTileAt(boardCoord, type, color, null, false);
            if (effectToSpawn != null)
            {
                // The effect is parented to the tile, so it follows the tile's transform.
                var effectInstance = Instantiate(effectToSpawn, tileInstance.transform.position, Quaternion.identity, tileInstance.transform);
            }
        }

        private void HandleOnShowBoard(BoardData board)
        {
            // Unsubscribing first means a later show event cannot use the power-up a second time.
            Match3BoardGameLogic.OnShowBoard -= HandleOnShowBoard;
            Use();
        }

        private void RetainBoardCoords(Dictionary<PowerUpTileInfo, List<BoardCoord>> spawnInfo)
        {
            foreach(var list in spawnInfo.Values)
            {
                RetainBoardCoords(list.ToList());
            }
        }

        private void RetainBoardCoords(List<BoardCoord> coords)
        {
            if (coords is null && coords.Count == 0)
            {
                return;
            }

            for (int i = 0; i < coords.Count; ++i)
            {
                // Coordinates for which the board's indexer returns null are skipped.
                Match3BoardPiece board = BoardData[coords[i]];
                if(board != null)
                {
                    board.Retain(this, false);
                }
            }
        }

        private void ReleaseBoardCoords(Dictionary<PowerUpTileInfo, List<BoardCoord>> spawnInfo)
        {
            foreach(var list in spawnInfo.Values)
            {
                ReleaseBoardCoords(list.ToList());
            }
        }

        private void ReleaseBoardCoords(List<BoardCoord> coords)
        {
            if (coords is null && coords.Count == 0)
            {
                return;
            }

            for (int i = 0; i < coords.Count; ++i)
            {
                // As in RetainBoardCoords, coordinates with no piece are skipped.
                Match3BoardPiece board = BoardData[coords[i]];
                if (board != null)
                {
                    board.Release();
                }
            }
        }
        #endregion
        
    }
}
