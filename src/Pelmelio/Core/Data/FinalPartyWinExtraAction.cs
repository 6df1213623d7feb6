/*
 * Ends a win sequence either with the final party or with a plain delay, chosen by
 * Match3BoardGameLogic.Instance.FinalPartyEnabled. Both paths run as coroutines, so DoActions
 * returns at once. The callback reaches Finish only when the chosen path completes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Pelmelio.Core.Controller;
using Debug = UnityEngine.Debug;

namespace Pelmelio.Core.Data
{
    using UnityEngine;
    
    public class FinalPartyWinExtraAction : WinExtraAction
    {
        public float timeToEndWhenNotEnabled = 1f;

        protected override void DoActions(Action<WinExtraAction> OnWinExtraActionFinishedCallback)
        {
            if (Match3BoardGameLogic.Instance.FinalPartyEnabled)
            {
                StartCoroutine(DoActionsCoroutine(OnWinExtraActionFinishedCallback));
            }
            else
            {
                StartCoroutine(DoFailActionsCoroutine(OnWinExtraActionFinishedCallback));
            }
        }

        protected virtual IEnumerator DoActionsCoroutine(Action<WinExtraAction> OnWinExtraActionFinishedCallback)
        {
            // Looked up once per run, so a FinalPartyController must be active in the scene for
            // Play to be called.
            FinalPartyController finalPartyController = FindObjectOfType<FinalPartyController>();
            yield return new WaitForSeconds(.1f);
            finalPartyController.Play(true);
            // Checks every frame until the controller clears isRunning, so Finish comes after the
            // whole party.
            yield return new WaitWhile(() => finalPartyController.isRunning);

            Finish(OnWinExtraActionFinishedCallback);
            yield return null;
        }
        
        protected virtual IEnumerator DoFailActionsCoroutine(Action<WinExtraAction> OnWinExtraActionFinishedCallback)
        {
            yield return new WaitForSeconds(timeToEndWhenNotEnabled);

            Finish(OnWinExtraActionFinishedCallback);
            yield return null;
        }
    }

}
