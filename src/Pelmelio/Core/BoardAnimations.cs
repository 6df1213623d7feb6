/*
 * Plays DOTween animations for tile swaps and combines on the board, and reports their start and
 * end through events and optional callbacks. Each animation locks the board pieces involved, flags
 * tiles as moving and starts tweens toward target positions. A single finishing step then clears
 * the flags, unlocks the pieces, invokes the caller's callback and raises the finished event. When
 * no tween can start, that step runs before the method returns, so the callback arrives
 * synchronously. Combo combines count their pending tweens and finish only after the last one
 * completes.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Pelmelio.Core
{
    public class BoardAnimations : MonoBehaviour
    {
        public Transform pivot;

        /// <summary>
        /// Easing per animation kind: SwitchTiles uses switchTilesEasetype, CombineTiles uses
        /// combineTilesEasetype and CombineTilesForComboInPiece uses combineTilesForComboEasetype.
        /// </summary>
        public Ease switchTilesEasetype = Ease.InSine;
        public Ease combineTilesEasetype = Ease.InSine;
        public Ease combineTilesForComboEasetype = Ease.InOutSine;

        /// <summary>
        /// Tween length in seconds for both SwitchTiles and CombineTiles; combo combines use
        /// combineAnimationDuration instead.
        /// </summary>
        public float switchAnimationDuration = 0.3f;
        public float delayToSpawnSpecial = 0.3f;
        public float combineAnimationDuration = 0.3f;
        public float delayBetweenCombineAndUnlockSources = 0.3f;

        /// <summary>
        /// Carries the tiles read at the start of the switch, not the pieces. The finished event
        /// fires after the caller's callback.
        /// </summary>
        public event Action<BoardAnimations, DefaultTile, DefaultTile, bool> onSwitchAnimationStarted;
        public event Action<BoardAnimations, DefaultTile, DefaultTile, bool> onSwitchAnimationFinished;

        /// <summary>
        /// Raised by both CombineTiles and CombineTilesForComboInPiece. For CombineTiles the list
        /// holds the source and destination tiles, and either may be null.
        /// </summary>
        public event Action<BoardAnimations, List<DefaultTile>, Match3BoardPiece> onCombineTilesForComboFinished;
        public event Action<BoardAnimations, List<DefaultTile>, Match3BoardPiece> onCombineTilesForComboStarted;

        /// <summary>
        /// Reads each tile's BoardPiece, so both tiles must be non-null. Wraps the callback so it
        /// receives the original tiles instead of the pieces.
        /// </summary>
        public virtual void SwitchTiles(DefaultTile src, DefaultTile dst, bool userFired, Action<BoardAnimations, DefaultTile, DefaultTile, bool> onAnimFinished = null)
        {
            this.SwitchTiles(src.BoardPiece, dst.BoardPiece, userFired, (sd, srcBP, dstBP, isUserFired) =>
            {
                if (onAnimFinished != null)
                {
                    onAnimFinished.Invoke(this, src, dst, userFired);
                }
            });
        }

        /// <summary>
        /// Slides only the source tile onto the destination piece; the destination tile stays in
        /// place. Only the source tile is flagged as moving here, though the finishing step clears
        /// the flag on both tiles.
        /// </summary>
        public void CombineTiles(Match3BoardPiece srcBoardPiece, Match3BoardPiece dstBoardPiece, bool userFired, Action<BoardAnimations, Match3BoardPiece, Match3BoardPiece, bool> onAnimFinished = null)
        {
            var srcTile = srcBoardPiece.Tile;
            var dstTile = dstBoardPiece.Tile;

            List<DefaultTile> tilesCombined = new List<DefaultTile>();
            tilesCombined.Add(srcTile);
            tilesCombined.Add(dstTile);

            // Listeners run before the two pieces are locked.
            RaiseOnCombineTilesForComboStarted(this, tilesCombined, dstBoardPiece);

            if (srcTile != null)
            {
                srcTile.IsMoving = true;
            }

            srcBoardPiece.Lock();
            dstBoardPiece.Lock();

            // A piece can animate when nothing owns it and its tile is either absent or still
            // seated on it and not being destroyed. Example: if the destination tile has started
            // destroying, only the source qualifies, and its tile is tweened back to its own piece
            // rather than onto the destination.
            var srcBoardPiececCanAnimate = srcBoardPiece != null && srcBoardPiece.owner == null && (srcTile == null || (!srcTile.IsDestroying && srcBoardPiece.Tile == srcTile));
            var dstBoardPieceCanAnimate = dstBoardPiece != null && dstBoardPiece.owner == null && (dstTile == null || (!dstTile.IsDestroying && dstBoardPiece.Tile == dstTile));
            Tweener tweenerSrcToDst = null,
                tweenerDstToSrc = null;

            if (dstBoardPieceCanAnimate && srcBoardPiececCanAnimate)
            {
                if (srcTile != null)
                    tweenerSrcToDst = srcTile.transform.DOLocalMove(dstBoardPiece.LocalPosition, this.switchAnimationDuration).SetEase(this.combineTilesEasetype);
            }
            else if (srcBoardPiececCanAnimate)
            {
                if (srcTile != null)
                    tweenerSrcToDst = srcTile.transform.DOLocalMove(srcBoardPiece.LocalPosition, this.switchAnimationDuration).SetEase(this.combineTilesEasetype);
            }

            // Ensures the finishing step runs at most once, however many times it is invoked.
            bool? callBackFired = false;

            Action callBack = null;

            callBack = () =>
            {
                if (callBackFired.Value == true)
                {
                    return;
                }

                callBackFired = true;

                if (srcTile != null)
                {
                    srcTile.IsMoving = false;
                }

                if (dstTile != null)
                {
                    dstTile.IsMoving = false;
                }

                srcBoardPiece.Unlock();
                dstBoardPiece.Unlock();

                if (onAnimFinished != null)
                {
                    onAnimFinished.Invoke(this, srcBoardPiece, dstBoardPiece, userFired);
                }

                RaiseOnCombineTilesForComboFinished(this, tilesCombined, dstBoardPiece);
            };

            // With no tween, for example when the source piece cannot animate or has no tile, the
            // finishing step runs synchronously.
            if (tweenerSrcToDst != null)
            {
                tweenerSrcToDst.OnComplete(() => callBack());
            }
            else
            {
                callBack();
            }
        }

        /// <summary>
        /// When both pieces can animate, each tile slides to the other piece's position. Otherwise
        /// each tile whose piece can animate slides back to its own piece, which gives a snap-back.
        /// Nothing here reassigns the pieces' Tile references; only transforms move.
        /// </summary>
        public virtual void SwitchTiles(Match3BoardPiece srcBoardPiece, Match3BoardPiece dstBoardPiece, bool userFired, Action<BoardAnimations, Match3BoardPiece, Match3BoardPiece, bool> onAnimFinished = null)
        {
            var srcTile = srcBoardPiece.Tile;
            var dstTile = dstBoardPiece.Tile;

            RaiseOnSwitchAnimationStarted(this, srcTile, dstTile, userFired);

            if (srcTile != null)
            {
                srcTile.IsMoving = true;
            }

            if (dstTile != null)
            {
                dstTile.IsMoving = true;
            }

            srcBoardPiece.Lock();
            dstBoardPiece.Lock();

            var srcBoardPiececCanAnimate = srcBoardPiece != null && srcBoardPiece.owner == null && (srcTile == null || (!srcTile.IsDestroying && srcBoardPiece.Tile == srcTile));
            var dstBoardPieceCanAnimate = dstBoardPiece != null && dstBoardPiece.owner == null && (dstTile == null || (!dstTile.IsDestroying && dstBoardPiece.Tile == dstTile));
            Tweener tweenerSrcToDst = null,
                tweenerDstToSrc = null;

            if (dstBoardPieceCanAnimate && srcBoardPiececCanAnimate)
            {
                if (srcTile != null)
                    tweenerSrcToDst = srcTile.transform.DOLocalMove(dstBoardPiece.LocalPosition, this.switchAnimationDuration).SetEase(this.switchTilesEasetype);
                if (dstTile != null)
                    tweenerDstToSrc = dstTile.transform.DOLocalMove(srcBoardPiece.LocalPosition, this.switchAnimationDuration).SetEase(this.switchTilesEasetype);
            }
            else
            {
                if (srcBoardPiececCanAnimate)
                {
                    if (srcTile != null)
                        tweenerSrcToDst = srcTile.transform.DOLocalMove(srcBoardPiece.LocalPosition, this.switchAnimationDuration).SetEase(this.switchTilesEasetype);
                }
                if (dstBoardPieceCanAnimate)
                {
                    if (dstTile != null)
                        tweenerDstToSrc = dstTile.transform.DOLocalMove(dstBoardPiece.LocalPosition, this.switchAnimationDuration).SetEase(this.switchTilesEasetype);
                }
            }

            // Both tweens call the same finishing step and share one duration. The flag lets the
            // first completion finish the switch and turns the second into a no-op, so pieces are
            // unlocked and callbacks are raised only once.
            bool? callBackFired = false;

            Action callBack = null;

            callBack = () =>
            {
                if (callBackFired.Value == true)
                {
                    return;
                }

                callBackFired = true;

                if (srcTile != null)
                {
                    srcTile.IsMoving = false;
                }

                if (dstTile != null)
                {
                    dstTile.IsMoving = false;
                }

                srcBoardPiece.Unlock();
                dstBoardPiece.Unlock();

                if (onAnimFinished != null)
                {
                    onAnimFinished.Invoke(this, srcBoardPiece, dstBoardPiece, userFired);
                }
                
                RaiseOnSwitchAnimationFinished(this, srcTile, dstTile, userFired);
            };

            // If neither tile moves, for example because both pieces are owned, the switch
            // finishes immediately.
            if (tweenerSrcToDst != null || tweenerDstToSrc != null)
            {
                if (tweenerSrcToDst != null)
                    tweenerSrcToDst.OnComplete(() => callBack());
                if (tweenerDstToSrc != null)
                    tweenerDstToSrc.OnComplete(() => callBack());
            }
            else
            {
                callBack();
            }
        }

        /// <summary>
        /// Slides every tile whose piece allows destruction onto dstBoardPiece and reports
        /// completion once. The callback receives dstBoardPiece as both source and destination,
        /// with userFired false.
        /// </summary>
        public virtual void CombineTilesForComboInPiece(List<DefaultTile> tiles, Match3BoardPiece dstBoardPiece, Action<BoardAnimations, Match3BoardPiece, Match3BoardPiece, bool> onAnimFinished = null)
        {
            this.RaiseOnCombineTilesForComboStarted(this, tiles, dstBoardPiece);

            // Starts at 1 as a guard, so finishing cannot happen while the loop is still starting
            // tweens. Example with 3 tiles, 2 of them movable: the count is 3 after the loop, the
            // call after the loop leaves 2, and the two tween completions bring it to 0 and
            // finish. With an empty list or no movable tiles, the final call finishes at once.
            int pendingCombines = 1;

            Action combineFinished = () =>
            {
                pendingCombines--;

                if (pendingCombines != 0)
                {
                    return;
                }

                if (onAnimFinished != null)
                {
                    onAnimFinished.Invoke(this, dstBoardPiece, dstBoardPiece, false);
                }

                RaiseOnCombineTilesForComboFinished(this, tiles, dstBoardPiece);
            };

            foreach (var tile in tiles)
            {
                // Tiles on pieces that forbid destruction do not move and are marked as not
                // combining at once. The finished event and onAnimFinished run once every
                // started tween has completed.
                if (tile.BoardPiece.AllowTileDestroy)
                {
                    tile.IsTileCombining = true;
                    // MoveEnabled is turned off and is not restored here, while IsTileCombining is
                    // cleared when the tile's tween completes.
                    tile.MoveEnabled = false;
                    pendingCombines++;

                    tile.transform.DOLocalMove(dstBoardPiece.LocalPosition, this.combineAnimationDuration).SetEase(this.combineTilesForComboEasetype).OnComplete(() =>
                    {
                        tile.IsTileCombining = false;
                        combineFinished();
                    });
                }
                else
                {
                    tile.IsTileCombining = false;
                }
            }

            combineFinished();
        }

        /// <summary>
        /// Hook for subclasses; the base class accepts every list.
        /// </summary>
        public virtual bool CanCombineTiles(List<DefaultTile> _tileList)
        {
            return true;
        }

        /// <summary>
        /// Virtual so subclasses can change how the switch events are raised; invokes only when
        /// there are subscribers.
        /// </summary>
        protected virtual void RaiseOnSwitchAnimationFinished(BoardAnimations sender, DefaultTile src, DefaultTile dst, bool userFired)
        {
            if (onSwitchAnimationFinished != null)
            {
                onSwitchAnimationFinished(sender, src, dst, userFired);
            }
        }

        protected virtual void RaiseOnSwitchAnimationStarted(BoardAnimations sender, DefaultTile src, DefaultTile dst, bool userFired)
        {
            if (onSwitchAnimationStarted != null)
            {
                onSwitchAnimationStarted(sender, src, dst, userFired);
            }
        }

        protected void RaiseOnCombineTilesForComboStarted(BoardAnimations sender, List<DefaultTile> tiles, Match3BoardPiece target)
        {
            if (onCombineTilesForComboStarted != null)
            {
                this.onCombineTilesForComboStarted(sender, tiles, target);
            }
        }

        protected void RaiseOnCombineTilesForComboFinished(BoardAnimations sender, List<DefaultTile> tiles, Match3BoardPiece target)
        {
            if (onCombineTilesForComboFinished != null)
            {
                this.onCombineTilesForComboFinished(sender, tiles, target);
            }
        }
    }
}
