/*
 * Hides the particle child on wake. On destroy it waits delayToStartDestruction, then either shows
 * the particles and reports finished after destroyDuration, or reports finished at once when there
 * are no particles or no effect is requested.
 */
using Pelmelio.Core.BoardComponent;
using System.Collections;
using UnityEngine;

public class TC_DirectionalTileEffectRenderer : View
{
    public GameObject particlesEffect = null;
    public float destroyDuration = 0.3f;
    public float delayToStartDestruction = 0.3f;

    protected override void Awake()
    {
        base.Awake();
        if (particlesEffect != null)
        {
            particlesEffect.SetActive(false);
        }
    }

    public override void DestroyView(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback = null)
    {
        base.DestroyView(sourceDestroy, useEffect, endCallback);
        // The delay starts after the base call; with the defaults, the finish is reported 0.3 s
        // later without particles and 0.6 s later with them.
        StartCoroutine(DelayedDestruction(useEffect));
    }

    protected IEnumerator DelayedDestruction(bool useEffect)
    {
        yield return new WaitForSeconds(delayToStartDestruction);
        if (particlesEffect != null && useEffect)
        {
            particlesEffect.SetActive(true);
            StartCoroutine(FinishDestruction());
        }else
        {
            RaiseOnDestroyViewFinished();
        }
    }
    IEnumerator FinishDestruction()
    {
        yield return new WaitForSeconds(destroyDuration);
        RaiseOnDestroyViewFinished();
    }
}
