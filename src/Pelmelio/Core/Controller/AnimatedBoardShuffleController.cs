/*
 * Animates a board reshuffle in two legs: each tile that can move flies along a curved path to the
 * point held in toPosition, then, after a pause, flies to its final board piece.
 * ExecuteChangeAnimation starts AnimateShuffleCoroutine, which disables the MoveController for the
 * whole animation and enables it again once both legs have ended. Each leg starts one tween per
 * frame. It then waits until a shared counter reaches zero. A tween's completion callback lowers
 * the counter, and a tile that cannot move lowers it straight away.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using Random = UnityEngine.Random;

using UnityEngine;
using UnityEngine.Assertions;

using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Interface;
using Pelmelio.Core.Utils;
using Pelmelio.Core.UI;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils.Extensions;
using DG.Tweening;
using Pelmelio.Core.Finder;

namespace Pelmelio.Core.Controller
{
    /// <summary>
    /// Shuffle animation
    /// </summary>
    public class AnimatedBoardShuffleController : BoardShuffleController
    {
        /// <summary>
        /// Duration in seconds of each flight, used for both legs.
        /// </summary>
        public float timeTravel;
        /// <summary>
        /// Pause in seconds between arriving at the gathering point and leaving for the board
        /// pieces.
        /// </summary>
        public float delayBetweenTravels;
        /// <summary>
        /// Gathering point that every movable tile flies to in the first leg.
        /// </summary>
        public Transform toPosition;

        protected override void ExecuteChangeAnimation(List<ShuffleInfo> shuffles)
        {
            // Launch animation
            StartCoroutine(AnimateShuffleCoroutine(shuffles));
        }

        /// <summary>
        /// Run coroutine to obtain a smooth animation
        /// </summary>
        /// <param name="shuffles"></param>
        /// <returns></returns>
        protected IEnumerator AnimateShuffleCoroutine(List<ShuffleInfo> shuffles)
        {
            // Disable movements of others elements
            Singleton<ControllerManager>.Instance.GetController<MoveController>().enabled = false;

            // animation
            yield return StartCoroutine(TravelToPoint(shuffles, toPosition));
            yield return new WaitForSeconds(delayBetweenTravels);
            yield return StartCoroutine(TravelToBoardPieces(shuffles));

            // Enable user control
            Singleton<ControllerManager>.Instance.GetController<MoveController>().enabled = true;
        }

        /// <summary>
        /// Travel to point
        /// </summary>
        /// <param name="shuffles"></param>
        /// <param name="dstPosition"></param>
        /// <returns></returns>
        protected IEnumerator TravelToPoint(List<ShuffleInfo> shuffles, Transform dstPosition)
        {
            // The counter is decremented by callbacks and awaited, so the coroutine returns
            // when the tweens finish.
            int counter = shuffles.Count; // remainingMoves

            // With an empty list this only waits one frame; the loop then does nothing and the
            // final wait passes at once.
            if(counter <= 0)
            {
                yield return null;
            }

            for(int i = 0; i < shuffles.Count; i++)
            {
                if (shuffles[i].tile.CanBeMovedOnReshuffle)
                {
                    Travel(shuffles[i].tile.transform, toPosition.position, () => 
                    {
                        counter--;
                    });
                }
                else
                {
                    // Tiles that stay put count as finished here, so the final wait can still
                    // reach zero.
                    counter--;
                }

                // Yielding once per tile starts the tweens one frame apart, which staggers the
                // flights.
                yield return null;
            }

            // The coroutine ends only after every tween callback has fired, so
            // AnimateShuffleCoroutine cannot start the second leg early.
            yield return new WaitUntil(() => counter <= 0);
        }

        /// <summary>
        /// Travel to board piece
        /// </summary>
        /// <param name="shuffles"></param>
        /// <returns></returns>
        protected IEnumerator TravelToBoardPieces(List<ShuffleInfo> shuffles)
        {
            int remainingMoves = shuffles.Count;

            if (remainingMoves <= 0)
            {
                yield return null;
            }

            for (int i = 0; i < shuffles.Count; i++)
            {
                // A tile with no final piece flies back to the piece it currently sits on.
                Vector3 destiny = shuffles[i].finalBoardPiece != null ? shuffles[i].finalBoardPiece.transform.position : shuffles[i].tile.BoardPiece.transform.position;

                if (shuffles[i].tile.CanBeMovedOnReshuffle)
                {
                    Travel(shuffles[i].tile.transform, destiny, () =>
                    {
                        remainingMoves--;
                    });
                }
                else
                {
                    remainingMoves--;
                }

                yield return null;
            }

            yield return new WaitUntil(() => remainingMoves <= 0);
        }

        private void Travel(Transform element, Vector3 dstPosition, System.Action onFinished = null)
        {
            float time = timeTravel;
            // This value is passed as the curveOffset argument, so each path bows 0.5 units
            // sideways at its midpoint, with 0.5 also passed as middlePointPos.
            float delay = 0.5f;

            // Travel
            var tweener = PelmelioTools.MoveTweenActionWithPath(element, dstPosition, time, delay, 0.5f, () =>
            {
                if (onFinished != null)
                {
                    onFinished();
                }
            });

            // Ease applies to the whole path tween, so the tile is slow at both ends of each leg.
            tweener.SetEase(Ease.InOutQuad);
        }
    }
}
