/*
 * Base tile view that drives its Animator with fall, stopfall and destroy triggers and animates
 * scale with DOTween. Awake records the starting scale in initialScale; the spawn animation grows
 * to that value and each Hit halves it. DestroyView links the end callback through the base class.
 * It then either plays destroy and reports completion after half a second, or reports at once.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using System;
using System.Collections;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class StrechyTileView : View
    {
        /// <summary>
        /// Typed copy of owner, filled by SetupView only when owner is non-null.
        /// </summary>
        protected Match3BoardElement ownerElement;

        private Vector3 initialScale = Vector3.one;

        protected override void Awake()
        {
            base.Awake();
            initialScale = transform.localScale;
        }

        public override void SetupView()
        {
            base.SetupView();
            if (owner != null)
            {
                ownerElement = (Match3BoardElement)owner;
            }
        }

        public override void Init(object element = null, bool forceInit = false)
        {
            base.Init(element, forceInit);
        }

        public override void StartMove()
        {
            if (animator != null)
            {
                // Both triggers are cleared before one is set, since an Animator trigger left
                // pending would fire later and replay the opposite state.
                animator.ResetTrigger("fall");
                animator.ResetTrigger("stopfall");
                animator.SetTrigger("fall");
            }
        }

        public override void EndMove()
        {
            if (animator != null)
            {
                animator.ResetTrigger("fall");
                animator.ResetTrigger("stopfall");
                animator.SetTrigger("stopfall");
            }
        }

        public override void Hit(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
        {
            base.Hit(sourceDestroy, useEffect, endCallback);
            // Each hit stores half the scale at call time and tweens to it over 0.2 s; for
            // example, 1 becomes 0.5 and a later hit gives 0.25.
            initialScale = transform.localScale / 2f;
            transform.DOScale(initialScale, .2f).SetEase(Ease.InBounce);
        }

        private void OnMoveStartedCallbak(Move movement)
        {
            if (animator != null)
            {
                animator.SetTrigger("fall");
            }
            Debug.LogError("Starting move for " + movement.owner);
        }

        private void OnMoveEndedCallbak(Move movement)
        {
            if (animator != null)
            {
                animator.SetTrigger("stopfall");
            }
        }

        protected IEnumerator SetTriggerDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (animator != null)
            {
                animator.SetTrigger("fall");
            }
        }

        public override void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback = null)
        {
            // The base call must come first: it links endCallback to OnDestroyViewFinished, which
            // both branches below end up raising.
            base.DestroyView(sourceDestroy, useEffect, endCallback);
            if (animator != null && useEffect)
            {
                animator.SetTrigger("destroy");
                StartCoroutine(FinishDestruction());
            }
            else
            {
                RaiseOnDestroyViewFinished();
            }
        }

        protected virtual IEnumerator FinishDestruction()
        {
            // Fixed half-second wait before reporting completion, independent of the destroy
            // clip's length.
            yield return new WaitForSeconds(.5f);
            RaiseOnDestroyViewFinished();
        }

        public override void PlaySpawnAnimation()
        {
            // Starts from zero, grows to initialScale in 0.15 s, then punches by 35% of it over
            // 0.2 s with one vibration.
            transform.localScale = Vector3.zero;
            Sequence spawnSequence = DOTween.Sequence();
            spawnSequence.Append(transform.DOScale(initialScale, .15f));
            spawnSequence.Append(transform.DOPunchScale(initialScale * .35f, .2f, 1, .5f));
            spawnSequence.Play();
        }

        public override void PlayShowAnimation()
        {
        }

        public override void PlayTapAnimation()
        {
            // Punches scale by -0.1 on each axis, a brief squash that DOTween returns to the
            // starting scale.
            transform.DOPunchScale(Vector3.one * -.1f, .2f, 1, .5f);
        }
    }
}
