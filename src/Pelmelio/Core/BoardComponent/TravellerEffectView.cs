/*
 * Tile view for a travelling piece: StartTravel fires the up trigger and LoopTravelEnd fires down,
 * while LoopTravelStart and FinishTravel are empty hooks for subclasses.
 */
using Pelmelio.Core.Utils;
using System;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class TravellerEffectView : StrechyTileView
    {
        public GameObject destructionParticle;

        public override void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
        {
            if (destructionParticle != null)
            {
                // The optional particle object is switched on before the inherited DestroyView
                // decides whether to play destroy or finish at once.
                destructionParticle.SetActive(true);
            }
            base.DestroyView(sourceDestroy, useEffect, endCallback);

        }
        public virtual void StartTravel()
        {
            if (animator != null)
            {
                animator.SetTrigger("up");
            }
        }

        public virtual void LoopTravelStart()
        {
        }

        public virtual void LoopTravelEnd()
        {

            if (animator != null)
            {
                animator.SetTrigger("down");
            }
        }

        public virtual void FinishTravel()
        {
        }
    }
}
