/*
 * Plays a reshuffle by scaling tile views instead of moving them. InCoroutine turns off each
 * tile's animator and shrinks its view to nothing. WaitForReshuffle waits one frame. OutCoroutine
 * snaps each tile to its final piece and grows the view back, enabling the animator again when
 * that tile's sequence completes. Both phases return after fixed waits and do not wait on the
 * sequences themselves.
 */
using UnityEngine;
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using System.Collections;
using System.Collections.Generic;

namespace Pelmelio.Core.Finder
{
    public class AnimBoardShuffleController : BoardShuffleController
    {
        #region Virtual Implementation
        protected override IEnumerator InCoroutine(List<ShuffleInfo> shuffles)
        {
            // Tiles are touched only after the current frame has finished rendering.
            yield return new WaitForEndOfFrame();

            int indexCounter = shuffles.Count;
            foreach (ShuffleInfo chufle in shuffles)
            {
                if (chufle.tile != null)
                {
                    // Detener el animator de los tiles
                    chufle.tile.view.animator.enabled = false;

                    // The root transform is reset to full size, while the shrink runs on the view
                    // transform below.
                    chufle.tile.transform.localScale = Vector3.one;

                    // Boom!
                    Sequence sq = DOTween.Sequence();
                    sq.Append(chufle.tile.view.transform.DOScale(Vector3.zero, 0.15f));
                    sq.Append(chufle.tile.view.transform.DOPunchScale(Vector3.zero * 0.35f, 0.2f, 1, 0.5f));

                    sq.Play();

                    // if is the last one
                    sq.OnComplete(() => indexCounter--);
                }
            }

            // Returns after a fixed 0.3 seconds, while each sequence lasts 0.35 seconds (0.15
            // shrink plus 0.2 punch).
            yield return new WaitForSeconds(0.3f);
        }

        protected override IEnumerator WaitForReshuffle()
        {
            yield return null;
        }

        protected override IEnumerator OutCoroutine(List<ShuffleInfo> shuffles)
        {
            // Si este llega a 0 acaba la animación
            int indexCounter = shuffles.Count;

            // Keeps the board empty-looking for one second before tiles reappear.
            yield return new WaitForSeconds(1f);

            foreach (ShuffleInfo chufle in shuffles)
            {
                if (chufle.tile != null)
                {
                    // Reajustar la posicion final
                    if(chufle.finalBoardPiece != null)
                    {
                        // Only local position is copied, so the tile and its final piece are
                        // expected to share a parent space.
                        chufle.tile.transform.localPosition = chufle.finalBoardPiece.transform.localPosition;
                    }

                    // Starting from zero makes the next tween grow the view from nothing to full
                    // size.
                    chufle.tile.view.transform.localScale = Vector3.zero;

                    Sequence sq = DOTween.Sequence();
                    sq.Append(chufle.tile.view.transform.DOScale(Vector3.one, 0.15f));
                    // Small punch of 0.1 adds an overshoot once full size is reached.
                    sq.Append(chufle.tile.view.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 1, 0.5f));
                    sq.Play();

                    // if is the last one
                    sq.OnComplete(() => 
                    {
                        indexCounter--;
                        // Animator control returns only after this tile's scale sequence has
                        // finished.
                        chufle.tile.view.animator.enabled = true;
                    });
                }
            }

            // Returns one frame after starting the sequences, so they finish after this coroutine
            // has ended.
            yield return null;
        }
        #endregion
    }
}
