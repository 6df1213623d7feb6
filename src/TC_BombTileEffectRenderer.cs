/*
 * View for a bomb's blast effect. It keeps its particle object hidden until it is destroyed, then
 * signals that the destroy view has finished after a fixed delay, or after the delay plus the
 * particle duration when the effect is used.
 */
using System.Collections;
using Pelmelio.Core.BoardComponent;
using UnityEngine;

public class TC_BombTileEffectRenderer : View
{
	public GameObject particlesEffect;
    public float destroyDuration = 0.3f;
    public float delayToStartDestruction = 0.3f;

    protected override void Awake()
    {
        base.Awake();

        // Particles start hidden, so they appear only once a destruction runs.
        if (particlesEffect != null)
        {
            particlesEffect.SetActive(false);
        }
    }

    public override void DestroyView(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback = null)
    {
        base.DestroyView(sourceDestroy, useEffect, endCallback);

        // The base view runs first; the finish signal comes from the coroutine. With the defaults
        // that is 0.3 s without the effect, or 0.3 + 0.3 = 0.6 s with it.
        StartCoroutine(DelayedDestruction(useEffect));
    }

    protected IEnumerator DelayedDestruction(bool useEffect)
    {
        yield return new WaitForSeconds(delayToStartDestruction);

        if (particlesEffect != null  && useEffect)
        {
            particlesEffect.SetActive(true);

            StartCoroutine(FinishDestruction());
        }
        else
        {
            RaiseOnDestroyViewFinished();
        }
    }

    private IEnumerator FinishDestruction()
    {
        yield return new WaitForSeconds(destroyDuration);

        RaiseOnDestroyViewFinished();
    }
}
