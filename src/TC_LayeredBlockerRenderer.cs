/*
 * Layered blocker renderer that shows the child of layersPivot matching the owner's Health, on
 * setup and after each hit. Per-hit particles are chosen by Health, and destruction shrinks the
 * tile over 0.5 s before calling back.
 */
using System;
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using UnityEngine;

public class TC_LayeredBlockerRenderer : TC_LayeredRenderer
{
	public Transform layersPivot;

    private const float hitParticlesTime = 3f;

	public override void SetupView()
	{
        base.SetupView();

		this.SetInitialLayers(this.ownerElement.Health);
	}

    public virtual void SetInitialLayers(int _layers)
    {
	    this.ShowLayer(_layers);
    }

    public override void DestroyView(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
    {
	    SoundManager.Instance.PlaySound(SoundEvents.LAYERED_BLOCKER_DESTROY);
        // Destruction reuses the first hit-particle prefab when one exists.
        if (this.hitParticles.Length > 0)
        {
            this.SpawnParticles(this.hitParticles[0]);
        }
        this.transform.DOScale(0f, 0.5f).OnComplete(() => {
            endCallback.SafeInvoke(this);
		});
	}

	public override void Hit(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
	{
        SoundManager.Instance.PlaySound(SoundEvents.LAYERED_BLOCKER_HIT);

        GameObject particle = null;
        // hitParticles is indexed by Health, so only Health values within the array spawn
        // particles; an entry left null also spawns nothing.
        if (this.ownerElement.Health <= (this.hitParticles.Length - 1))
        {
	        particle = hitParticles[this.ownerElement.Health];
        }

        if (particle != null)
        {
            this.SpawnParticles(particle);
        }

        this.ShowLayer(this.ownerElement.Health);

		endCallback.SafeInvoke(this);
	}

	private void ShowLayer(int layerIdx)
	{
        // Child i is active only when i == layerIdx - 1: Health 2 shows child 1 alone, and 0 hides
        // every child.
        for (int i = 0; i < this.layersPivot.childCount; i++)
        {
            this.layersPivot.GetChild(i).gameObject.SetActive(i == (layerIdx - 1));
        }
	}

    private void SpawnParticles(GameObject goParticles)
    {
	    // The instance is detached right after creation, so it keeps playing while the tile
	    // shrinks or is removed, and it is destroyed after hitParticlesTime seconds.
	    GameObject particles = goParticles.InstantiateOnParent(this.transform);
        particles.transform.parent = null;
		GameObject.Destroy(particles, hitParticlesTime);
	}

}
