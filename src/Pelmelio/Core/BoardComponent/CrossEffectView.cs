/*
 * Destruction effect that waits the inherited delayToStartEffect, turns on effect and plays two
 * optional rocket Animators, then starts FinishDestruction as a separate coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
     public class CrossEffectView : StrechyEffectView
    {
        public Animator v_rocket;
        public Animator h_rocket;

        protected override IEnumerator StartDestruction()
        {
            yield return new WaitForSeconds(delayToStartEffect);

            effect.SetActive(true);
            // The two rockets differ only in the row flag: v_rocket gets false and h_rocket gets
            // true.
            if (v_rocket != null)
            {
                v_rocket.SetBool("row", false);
                v_rocket.SetTrigger("play");
            }
            if (h_rocket != null)
            {
                h_rocket.SetBool("row", true);
                h_rocket.SetTrigger("play");
            }
            StartCoroutine(FinishDestruction());
        }
    }


}
