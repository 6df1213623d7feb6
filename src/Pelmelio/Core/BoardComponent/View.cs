/*
 * Base view for a board element: Init stores the element as owner and calls SetupView, after which
 * callers play animations, react to hits and shockwaves, and toggle highlight layers. Destruction
 * takes two steps. DestroyView stores the end callback as the single OnDestroyViewFinished
 * handler, and subclasses later call RaiseOnDestroyViewFinished, which invokes it and marks the
 * view destroyed. Highlights and Animator callbacks are forwarded as events carrying owner as a
 * Match3BoardElement.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using System;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class View : BoardElementComponent
    {
        public event Action<BoardElementComponent> OnDestroyViewFinished;
        /// <summary>
        /// Static, so one subscription hears highlights from every view.
        /// </summary>
        public static event Action<Match3BoardElement> OnTileHighlight;
        public static event Action<Match3BoardElement> OnTileHighlightPowerup;
        public event Action<Match3BoardElement, Animator, AnimatorStateInfo, int> OnAnimationUpdate;
        public event Action<Match3BoardElement, Animator, AnimatorStateInfo, int> OnAnimationFinished;



        public Animator animator;

        /// <summary>
        /// Set only by RaiseOnDestroyViewFinished; DestroyView checks it just to log a repeat call.
        /// </summary>
        protected bool isViewDestroyed;

        [HideInInspector]
        public bool forceUseEffect;

        /// <summary>
        /// Tween currently running for the shockwave, kept so a new shockwave can kill it first.
        /// </summary>
        protected DG.Tweening.Tweener shockWaveTween { get; set; }

        protected override void Awake()
        {
            base.Awake();
            if (animator == null)
            {
                // Falls back to the first Animator found on this object or its children when none
                // is assigned.
                animator = GetComponentInChildren<Animator>();
            }
            isViewDestroyed = false;
        }

        public override void Init(object element = null, bool forceInit = false)
        {
            // Runs once; later calls are ignored unless forceInit is true, in which case owner is
            // replaced and SetupView runs again.
            if (!initialized || forceInit)
            {
                owner = element;
                SetupView();
                initialized = true;
                IsActive = true;
            }
        }

        public virtual void SetupView()
        {

        }

        public virtual void LinkEvent(Action<BoardElementComponent> endCallback = null)
        {
            if (OnDestroyViewFinished != null)
            {
                Debug.LogError("LINK ERROR");
            }
            // Plain assignment, not +=, so the new callback replaces any earlier handler and a
            // null callback clears it; the log above only flags that a handler was already
            // present.
            OnDestroyViewFinished = endCallback;

        }
        public virtual void PlayShowAnimation()
        {

        }

        public virtual void PlayHideAnimation()
        {

        }

        public virtual void PlaySpawnAnimation()
        {

        }

        public virtual void PlayTapAnimation()
        {

        }

        public virtual void PutBehindMask()
        {

        }

        public virtual void PutAheadOfMask()
        {
            BoardCameraController camController = ControllerManager.Instance.GetController<BoardCameraController>();
            // Places the view one unit below the larger mask z; for example, mask offsets at z 5
            // and 3 give z 4.
            float maskZ = Math.Max(camController.bottomMaskOffset.z, camController.topMaskOffset.z);
            transform.position = new Vector3(transform.position.x, transform.position.y, maskZ - 1);
        }

        public virtual void StartMove()
        {
        }

        public virtual void EndMove()
        {
        }

        public virtual void Hit(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback = null)
        {
            // Completes synchronously here; subclasses call this first, so the callback fires
            // before their hit tweens begin.
            if (endCallback != null)
            {
                endCallback(this);
            }
        }

        public virtual void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback = null)
        {
            if (isViewDestroyed)
            {
                Debug.LogError("isViewDestroyed");
            }
            LinkEvent(endCallback);

        }

        protected virtual void RaiseOnDestroyViewFinished()
        {
            if (OnDestroyViewFinished != null)
            {
                OnDestroyViewFinished(this);
            }
            // Marked after the handler runs, so the handler still sees the view as not destroyed.
            isViewDestroyed = true;
        }



        public virtual void Hightlight()
        {
            if (animator != null)
            {
                // The Highlight layer is driven at half weight; StopHighlight sets it back to 0
                // and clears the pending trigger.
                var index = animator.GetLayerIndex("Highlight");
                animator.SetLayerWeight(index, .5f);
                animator.SetTrigger("highlight");
            }
            if (OnTileHighlight != null)
            {
                OnTileHighlight(owner as Match3BoardElement);
            }
        }
        public virtual void StopHighlight()
        {
            if (animator != null)
            {
                var index = animator.GetLayerIndex("Highlight");
                animator.SetLayerWeight(index, 0);
                animator.ResetTrigger("highlight");
            }
        }
        public virtual void HighlightPowerup()
        {
            if (animator != null)
            {
                var index = animator.GetLayerIndex("Highlight");
                animator.SetLayerWeight(index, 0);
                animator.SetLayerWeight(index, .5f);
                animator.SetTrigger("highlightPowerUp");
            }
            if (OnTileHighlightPowerup != null)
            {
                OnTileHighlightPowerup(owner as Match3BoardElement);
            }
        }
        public virtual void AffectedByShockwave(Vector3 origin)
        {
            if (shockWaveTween != null)
            {
                shockWaveTween.Kill();
            }


            float animTime = .2f;
            float shockIntensity = .1f;
            // Pushes the local position 0.1 away from origin along the parent's direction over 0.2
            // s; for example, origin (0,0,0) and a parent at (3,4,0) with no scale or rotation
            // give (0.06, 0.08, 0).
            shockWaveTween = transform.DOLocalMove(transform.parent.InverseTransformVector((transform.parent.position - origin)).normalized * shockIntensity, animTime).SetEase(Ease.OutCubic)
            .OnComplete(
               () =>

               {
                   // Returns to local zero, so the view is expected to rest at its parent's
                   // origin; the field is cleared only when this second leg finishes.
                   shockWaveTween = transform.DOLocalMove(Vector3.zero, animTime).SetEase(Ease.InCubic).OnComplete
                           (
                   delegate ()
                   {
                       shockWaveTween = null;
                   }
                           );
               }
            );
        }
        public virtual void OnAnimationUpdateCallback(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (OnAnimationUpdate != null)
                OnAnimationUpdate(owner as Match3BoardElement, animator, stateInfo, layerIndex);
        }
        public virtual void OnAnimationFinishedCallback(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (OnAnimationFinished != null)
                OnAnimationFinished(owner as Match3BoardElement, animator, stateInfo, layerIndex);
        }
    }
}
