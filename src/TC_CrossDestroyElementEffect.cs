/*
 * Directional line-clear effect that waits a set delay, then plays its sound and all of its child
 * particle systems, and finally runs the base cross destruction.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using System;
using UnityEngine;

public class TC_CrossDestroyElementEffect : CrossDestroyElementEffect {

    [Header(" - TC_CrossDestroyElementEffect - ")]
    public float delay;

    public override void Execute(Match3BoardElement elementPosition, Action<AbstractDestroyElementEffect> onFinish = null)
    {
        // Passing true also collects inactive child systems, so all of them play after the delay.
        ParticleSystem[] allParticleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);

        this.DoAfterSeconds(delay, () =>
        {
            SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_DIRECTIONAL);
            foreach (var particleSystem in allParticleSystems)
            {
                particleSystem.Play();
            }
            base.Execute(elementPosition, onFinish);
        });
    }


}
