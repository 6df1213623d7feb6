/*
 * Tracks which rows of the current board are in play and builds spawn-mask objects beside board
 * pieces. InitializeController subscribes to the board-stable and camera-scroll-finished events,
 * and each event refreshes the cached board data from Match3BoardGameLogic. On a stable board the
 * handler also advances FirstEmptyRow across fully cleared rows, then sets BottomRow that many
 * visible rows further down. ConfigureMask depends on the camera-tagged anchor found during
 * initialisation. Mask offsets and scale come from the public fields or from SetConfiguration.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;

namespace Pelmelio.Core.Utils
{
    public class BoardCameraController : AbstractController
    {
        public const string TAG_GAME_CAMERA = "GameCamera";

        public Vector3 bottomMaskOffset = Vector3.zero;
        public Vector3 topMaskOffset = Vector3.zero;
        public Vector2 maskScale = Vector2.one;

        BoardData							boardData;
        Transform 							bottomMask;
        bool 								isBoardHidden;
        GameObject 							maskAnchor;

        protected string prefabTopSpawnMaskPath = "GM3Framework/Prefabs/Spawners/SpawnMaskBoard";

        public override void InitializeController()
        {
            // Both events are static, so OnDestroy must remove these handlers. Otherwise the
            // events would keep calling into a destroyed controller.
            Match3BoardGameLogic.OnStableBoard += HandleOnStableBoard;
            CameraSize.OnFinishCameraScroll += HandleOnFinishCameraScroll;

            // The object tagged GameCamera becomes the parent of every spawn mask, so
            // ConfigureMask needs this lookup to have run first.
            maskAnchor = GameObject.FindGameObjectWithTag(TAG_GAME_CAMERA);
        }

        void HandleOnFinishCameraScroll()
        {
            // Update new reference of board data
            boardData = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData;
        }

        /// <summary>
        /// Order matters here: FirstEmptyRow must be recalculated before BottomRow is derived from
        /// it. For example, FirstEmptyRow 5 with 8 visible rows gives BottomRow 13.
        /// </summary>
        void HandleOnStableBoard()
        {	
            // Update new reference of board data
            boardData = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData;

            // Calculate new layer available
            CalculateFirstEmptyRow();

            // This is new position for camera
            boardData.BottomRow = boardData.FirstEmptyRow + boardData.NumVisibleRows;
        }

        void HandleOnNotMatchesFound()
        {
            if (boardData.BottomRow < boardData.NumRows - 1)
            {
                boardData.ApplyActionToRow(boardData.BottomRow - (boardData.NumVisibleRows - 1), (piece) =>
                {
                    if (piece.Tile != null && !piece.Tile.IsDestroying)
                    {
                        piece.Tile.Destroy(this, true, false, null);
                    }
                }, true);
            }
        }

        protected override void OnDestroy()
        {
            Match3BoardGameLogic.OnStableBoard -= HandleOnStableBoard;
            CameraSize.OnFinishCameraScroll -= HandleOnFinishCameraScroll;

            base.OnDestroy();
        }

        /// <summary>
        /// Scans rows from BottomRow down to FirstEmptyRow + 1. A row counts as empty only when
        /// every column holds a piece with no tile; a null piece keeps the row non-empty. The
        /// result is the highest row of the unbroken run of empty rows starting at FirstEmptyRow +
        /// 1. If that row is not empty, FirstEmptyRow stays the same.
        /// </summary>
        void CalculateFirstEmptyRow()
        {
            // Calculate new layer available
            int oldFirstEmptyPos = boardData.FirstEmptyRow;
            int finalFirstEmptyPos = oldFirstEmptyPos;

            // Verificamos desde la última fila hasta la primera vacía
            for (int row = boardData.BottomRow; row > boardData.FirstEmptyRow; row--)
            {
                // Counts down once for each piece with no tile. Reaching zero means the whole row
                // is cleared.
                int emptyPositions = boardData.NumColumns;

                for (int column = 0; column < boardData.NumColumns; column++)
                {					
                    Match3BoardPiece piece = boardData[row, column];

                    if (piece != null && piece.Tile == null)
                    {
                        emptyPositions--;
                    }
                }

                // Si es la pieza actual está vacía esta linea del tablero también
                if (emptyPositions <= 0)
                {
                    // Aumentamos la linea vacía del tablero
                    finalFirstEmptyPos = row;

                    // En caso de que sea la primera vacía de la fila actual nos quedaremos guardada esta
                    if (oldFirstEmptyPos == boardData.FirstEmptyRow)
                    {
                        // Only the first empty row seen after a reset is kept. Because the scan
                        // moves downward, that row is the highest index of the current run.
                        oldFirstEmptyPos = finalFirstEmptyPos;
                    }
                }
                else
                {
                    // La línea no está vacía por tanto volvemos a la fila inicial
                    oldFirstEmptyPos = boardData.FirstEmptyRow;
                }   
            }

            // For example, with FirstEmptyRow 2 and BottomRow 8, rows 3 to 5 and 7 empty, and rows
            // 6 and 8 not: row 7 sets the candidate to 7, row 6 resets it to 2, row 5 sets it to
            // 5, and rows 4 and 3 keep 5. The result is 5.
            boardData.FirstEmptyRow = oldFirstEmptyPos;
        }

        protected void ConfigureMask(Match3BoardPiece piece, bool top = false)
        {
            Transform spawnMask = ((GameObject) UnityEngine.Object.Instantiate(Resources.Load(prefabTopSpawnMaskPath))).transform;
            spawnMask.name = String.Format("SpawnMaskMain_{0}", piece);

            if (!top)
            {
                // The mask has no parent yet, so localPosition here is a world position. The
                // bottom mask sits half a unit left of and below the piece, and the top mask half
                // a unit left of and above it.
                spawnMask.localPosition = piece.transform.position - new Vector3(0.5f, 0.5f, 0f);
            }
            else
            {
                spawnMask.localPosition = piece.transform.position - new Vector3(0.5f, -0.5f, 0f);
            }

            Vector3 offset = bottomMaskOffset;

            if (top)
            {
                offset = topMaskOffset;
            }

            spawnMask.localPosition += offset;

            // Assigning Transform.parent keeps the world position already set, so the mask stays
            // where it was placed and now moves with the camera anchor.
            spawnMask.parent = maskAnchor.transform;

            // Only the bottom mask is stored in bottomMask. A top mask is turned 90 degrees about
            // the z axis and is not kept.
            if (top)
            {
                spawnMask.Rotate(Vector3.forward, 90);
            }
            else
            {
                bottomMask = spawnMask;
            }

            EnlargeMask(spawnMask);
        }

        /// <summary>
        /// Scales x and y by maskScale and leaves z unchanged. For example, scale (1,1,1) with
        /// maskScale (2,1.5) becomes (2,1.5,1).
        /// </summary>
        protected void EnlargeMask(Transform spawnMask)
        {
            Vector3 scale = spawnMask.localScale;

            scale.x *= maskScale.x;
            scale.y *= maskScale.y;

            spawnMask.localScale = scale;
        }

        /// <summary>
        /// Copies values only. Masks that already exist keep their old offsets and scale.
        /// </summary>
        public void SetConfiguration(GM3GameCameraConfig otherConfig)
        {
            bottomMaskOffset = otherConfig.bottomMaskOffset;
            topMaskOffset = otherConfig.topMaskOffset;
            maskScale = otherConfig.maskScale;
        }
    }
}
