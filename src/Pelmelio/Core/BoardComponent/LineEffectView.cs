/*
 * Destruction effect for a single line: after the inherited delay it enables effect, plays the
 * Animator and starts FinishDestruction.
 */
using System.Collections;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{

    public class LineEffectView : StrechyEffectView
    {
        public bool isRow;



        protected override IEnumerator StartDestruction()
        {

            yield return new WaitForSeconds(delayToStartEffect);

            effect.SetActive(true);
            if (animator != null)
            {
                // row is only written when isRow is true; otherwise the Animator keeps whatever
                // row value it already holds.
                if (isRow)
                {
                    animator.SetBool("row", isRow);
                }
                animator.SetTrigger("play");
            }
            StartCoroutine(FinishDestruction());
        }
    }

}
