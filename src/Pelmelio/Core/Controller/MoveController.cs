/*
 * Keeps a list of board moves ordered by highest row, then highest column, and on each physics
 * step executes those that are MoveByController instances in that order. Moves enter when the game
 * starts, taken from each board tile, or when a tile attaches to the board. They leave when their
 * element starts being destroyed. The list is fed through static events subscribed in
 * InitializeController and unsubscribed on destroy.
 */
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Pelmelio.Core.Controller
{
    public class MoveController : AbstractController
    {
        public bool isEnabled = true;
        /// <summary>
        /// Sorted by row descending, then column descending; rebuilt by AddMove and trimmed by
        /// RemoveMove and Clean.
        /// </summary>
        private List<Move> sortListInverse;

        public override void InitializeController()
        {
            sortListInverse = new List<Move>();
            SubcribeEvents();
        }
        private void FixedUpdate()
        {
            // isEnabled pauses execution without clearing the list; entries of other Move types
            // stay listed but are skipped.
            if (initialized && isEnabled)
            {
                for (int i = 0; i < sortListInverse.Count; i++)
                {
                    Move myMove = sortListInverse[i];
                    if (myMove != null && myMove is MoveByController)
                    {
                        (myMove as MoveByController).ExecuteMove();
                    }
                }
            }
        }

        public override void Clean()
        {
            sortListInverse.Clear();
        }

        /// <summary>
        /// Replaces the base override, so Clean is not run here; only the event subscriptions are
        /// dropped.
        /// </summary>
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
        }

        public void SubcribeEvents()
        {
            Match3BoardGameLogic.OnStartGame += HandleOnStartGame;
            DefaultTile.OnAnyTileAttachedToBoard += HandleOnAnyTileAttachedToBoard;
            Match3BoardElement.OnStartElementDestroy += HandleOnAnyElementDestroyed;
        }

        public void UnsubscribeEvents()
        {
            Match3BoardGameLogic.OnStartGame -= HandleOnStartGame;
            DefaultTile.OnAnyTileAttachedToBoard -= HandleOnAnyTileAttachedToBoard;
            Match3BoardElement.OnStartElementDestroy -= HandleOnAnyElementDestroyed;
        }

        protected void HandleOnAnyTileAttachedToBoard(Match3BoardElement element)
        {
            // Moves already listed are ignored, so a tile attaching more than once adds its move
            // once.
            if ((element.movement != null) && (!sortListInverse.Contains(element.movement)))
            {
                AddMove(element.movement);
            }

        }

        protected void HandleOnAnyElementDestroyed(Match3BoardElement element)
        {
            if ((element.movement != null) && (sortListInverse.Contains(element.movement)))
            {
                RemoveMove(element.movement);
            }
        }

        protected void HandleOnStartGame()
        {
            // Only pieces with a Tile contribute; AddMove itself skips tiles without a Move
            // component or without a BoardPiece.
            Match3BoardGameLogic.Instance.CurrentBoardData.ApplyActionToAll(
                (boardPiece) =>
                {
                    if (boardPiece.Tile != null)
                    {
                        Move componentMove = boardPiece.Tile.GetComponent<Move>();
                        AddMove(componentMove);
                    }
                }, true);
        }

        public void AddMove(Move move)
        {
            lock (this) //synchronised to counter thread issues
            {
                // Rejects null moves, moves whose tile has no BoardPiece, and duplicates;
                // move.tile must be non-null here.
                if (((move == null)
                    || (move.tile.BoardPiece == null)) //we need to make sure the element ins't destroyed
                    || (sortListInverse.Contains(move)))
                {
                    return;
                }

                try
                {
                    sortListInverse.Add(move);

                    if ((sortListInverse != null) && CanSort(sortListInverse))
                    {
                        // Re-sorts the whole list on each add and drops any entry without a tile
                        // or BoardPiece; for example, moves at (row 2, col 1), (5, 0) and (5, 3)
                        // end up ordered (5, 3), (5, 0), (2, 1).
                        sortListInverse = (from x in sortListInverse where x != null && (x.tile != null) && (x.tile.BoardPiece != null) orderby x.tile.BoardPiece.BoardPosition.row descending,x.tile.BoardPiece.BoardPosition.col descending select x).ToList();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("exception : " + e);
                }
            }
        }

        protected bool CanSort(List<Move> elements)
        {
            // Always returns true; its work is removing entries whose tile or BoardPiece is gone
            // before sorting.
            for (int i = 0; i < sortListInverse.Count; i++)
            {
                Move myMove = sortListInverse[i];
                if ((myMove == null) || (myMove.tile == null) || (myMove.tile.BoardPiece == null))
                {
                    sortListInverse.Remove(myMove);
                }
            }
            return true;
        }

        public void RemoveMove(Move move)
        {
            // A move whose BoardPiece is already null is not removed here; it is only dropped by
            // the next AddMove's pruning.
            if ((move == null) || (move.tile == null) || (move.tile.BoardPiece == null) || (!sortListInverse.Contains(move)))
            {
                return;
            }
            try
            {
                sortListInverse.Remove(move);
            }
            catch (Exception e)
            {
                Debug.LogError("exception : " + e);
            }
        }
    }
}
