using Pelmelio.Core.BoardComponent;
using System;
using System.Collections;
using UnityEngine;


namespace Pelmelio.Core.BoardComponent
{
    /// <summary>
    /// View whose destruction can play an effect object before reporting that destruction is
    /// finished.
    /// </summary>
    public class StrechyEffectView : View
    {
        public GameObject effect;
        public float delayToStartEffect;
        public float delayToFinishEffect = 0.5f;

        protected override void Awake()
        {
            base.Awake();
            if (effect != null)
            {
                effect.SetActive(false);
            }

        }

        /// <summary>
        /// The finished signal is raised on both paths: straight away when no effect is set or
        /// useEffect is false, otherwise after both delays. With the defaults, that is 0 + 0.5 =
        /// 0.5 s.
        /// </summary>
        public override void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback = null)
        {
            base.DestroyView(sourceDestroy, useEffect, endCallback);

            if (effect != null && useEffect)
            {
                StartCoroutine(StartDestruction());
            }
            else
            {
                RaiseOnDestroyViewFinished();
            }

        }

        protected virtual IEnumerator StartDestruction()
        {
            yield return new WaitForSeconds(delayToStartEffect);

            effect.SetActive(true);

            if (animator != null)
            {
                // The trigger is only set when an animator is present; the effect object is
                // activated either way.
                animator.SetTrigger("play");
            }

            // The finish wait starts only after the effect is activated, so the two delays add up.
            StartCoroutine(FinishDestruction());


        }

        protected IEnumerator FinishDestruction()
        {
            yield return new WaitForSeconds(delayToFinishEffect);
            RaiseOnDestroyViewFinished();
        }
    }
}
