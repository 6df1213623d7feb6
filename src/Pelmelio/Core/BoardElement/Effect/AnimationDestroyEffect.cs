/*
 * Removes a board element through an effect that can hide its renderer and then report completion.
 * Hide disables the first renderer found under the tile. FinishDestroy hands the stored tile back
 * through the stored callback, passing this effect along so the receiver knows which effect
 * finished.
 */
using System;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class AnimationDestroyEffect : AbstractDestroyElementEffect
    {
        public bool spineAnimation = false;

        private Match3BoardElement tileToDestroy;
        private Action<AbstractDestroyElementEffect, Match3BoardElement> tileFinishedAction;
        public override void GetAffectedElements()
        {
        }

        private void FinishDestroy()
        {
            FinishTileDestruction(tileToDestroy, tileFinishedAction);
        }

        private void FinishTileDestruction(Match3BoardElement tile, Action<AbstractDestroyElementEffect, Match3BoardElement> onDestroyTileFinished)
        {
            // Without a callback nothing is reported, so nothing learns that the tile finished.
            if (onDestroyTileFinished != null)
            {
                onDestroyTileFinished(this, tile);
            }
        }

        private void Hide()
        {
            Renderer renderer = tileToDestroy.GetComponentInChildren<Renderer>();
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }
    }
}
