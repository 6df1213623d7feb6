/*
 * Plays a destroy effect that sends a trail object from this view to each affected board piece.
 * SetupView picks up the owning destroy effect and its per-element delay. DestroyView collects
 * that effect's affected elements, fires the animator's play trigger and spawns the trails. The
 * trails appear either all in one frame or spaced out by a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class ColorTrailEffectView: View
    {
        public AbstractDestroyElementEffect effectSource;
        public List<Match3BoardElement> targetsList;

        public float delayBetweenTrails;
        public float trailSpeed = 1.0f;

        //inspector
        public GameObject trailPrefab;

        protected override void Awake ()
        {
            base.Awake ();      
        }

        public override void Init (object element, bool forceInit = false)
        {   
            base.Init (element, forceInit);
        }

        public override void SetupView ()
        {
            base.SetupView ();
            // The owner must be a BaseDestroyElementEffect for effectSource and the delay to be
            // set; otherwise the delay keeps its inspector value.
            effectSource = owner as BaseDestroyElementEffect;
            if (effectSource != null)
            {
                delayBetweenTrails = (effectSource as BaseDestroyElementEffect).delayBetweenDestroyAffectedElements;
            }
        }

        public void SetTargets (List<Match3BoardElement> targets)
        {
            // Targets accumulate because each call appends, so repeated calls can list the same
            // element more than once.
            if (targetsList == null)
            {
                targetsList = new List<Match3BoardElement> ();
            }
            targetsList.AddRange (targets);
        }

        protected virtual void InstanceTrails ()
        {
            // A zero delay spawns every trail in the current frame. Otherwise, with a delay of 0.2
            // and three targets, the trails start at 0, 0.2 and 0.4 seconds.
            if (delayBetweenTrails == 0)
            {
                InstanceTravellersInmediate();
            }
            else
            {
                StartCoroutine (InstanceTravellersDelayed ());
            }


        }

        public override void DestroyView (object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback = null)
        {
            base.DestroyView (sourceDestroy, useEffect, endCallback);

            if (useEffect)
            {
                if (effectSource != null)
                {
                    SetTargets (effectSource.AffectedElements);
                }
                if (animator != null)
                {
                    animator.SetTrigger ("play");
                }
                InstanceTrails ();
                // Finished is raised right after spawning starts, without waiting for the trails
                // to arrive.
                RaiseOnDestroyViewFinished ();
            }
            else
            {
                RaiseOnDestroyViewFinished ();
            }
        }

        protected IEnumerator FinishEffectView ()
        {
            // Waits one trail duration plus a 0.1 second margin before raising finished.
            yield return new WaitForSeconds (trailSpeed + 0.1f);
            RaiseOnDestroyViewFinished ();
        }

        protected virtual IEnumerator InstanceTravellersDelayed ()
        {
            foreach (Match3BoardElement target in targetsList)
            {   
                // Only pieces holding a tile get a trail, and the test is made when each trail is
                // due. A piece emptied during the wait is therefore skipped, with no delay spent
                // on it.
                if (target is Match3BoardPiece && (target as Match3BoardPiece).Tile != null)
                {
                    InstanceTrailTo (target);
                    yield return new WaitForSeconds (delayBetweenTrails);
                }
            }
        }

        protected virtual void InstanceTravellersInmediate ()
        {
            foreach (Match3BoardElement target in targetsList)
            {
                if (target is Match3BoardPiece && (target as Match3BoardPiece).Tile != null)
                {
                    InstanceTrailTo (target);
                }
            }
        }

        protected virtual void InstanceTrailTo (Match3BoardElement target)
        {
            // Spawned at this view's position with no parent, so destroying this view does not
            // remove the trail.
            GameObject instance = Instantiate (trailPrefab, transform.position, Quaternion.identity, null);
            trailTraveller = instance != null?instance.GetComponent<TargetTravellerElementEffect> () : null;
            if (trailTraveller != null)
            {
                trailTraveller.Init (false, null);
                trailTraveller.TravelToTarget (target);
            }
        }

        /// <summary>
        /// Holds only the most recently spawned traveller.
        /// </summary>
        [HideInInspector]
        public TargetTravellerElementEffect trailTraveller;
    }
}
