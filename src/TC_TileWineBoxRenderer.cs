/*
 * The crate's view, holding up to MAX_LAYERS bottle slots filled from index zero upward.
 * currentLayers counts the bottles still expected, so the next free slot is MAX_LAYERS minus it.
 * AddBottleAnimation flies a bottle's view into that slot, reveals the slot, punches the crate's
 * scale and calls onDone after a delay. It claims the slot at once, so a second bottle in flight
 * aims at the next one.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class TC_TileWineBoxRenderer : TC_TileView {

    private const int MAX_LAYERS = 4;

    public GameObject coverClose;
    public GameObject[] bottles;

    [Header("Open animation")]
    public Animator rendererAnimator;

    [Header("Add bottle animation")]
    public GameObject addBottleParticlesPrefab;

    
    private bool isOpen = false;
    
    private int currentLayers = 0;

    private int CurrentBottlePosition
    {
        get
        {
            return MAX_LAYERS - currentLayers;
        }
    }

    public float punchEffect = 0.1f;
    public float showNewBottleDelay = .1f;
    public float addBottleAnimationDuration = .6f;
    public float showParticlesDelay = .5f;

    public void Open(int initialLayers)
    {
        // Only the first call plays the animation and sets the layers; later calls change nothing.
        if (!isOpen)
        {
            isOpen = true;
            rendererAnimator.SetTrigger("Open");

            SetInitialLayers(initialLayers);
        }
    }

    public void SetInitialLayers(int _layers)
    {
        currentLayers = _layers;

        for (int i = 0; i < bottles.Length; i++)
        {
            // With 3 layers the position is 1, so only bottles[0] is shown.
            bottles[i].SetActive(CurrentBottlePosition > i);
        }
    }
    public Transform NextBottlePivot()
    {
        // Gives null once the position reaches the end of the bottles array, as after every
        // expected bottle has been claimed.
        if (bottles != null && bottles.Length > CurrentBottlePosition)
        {
            return bottles[CurrentBottlePosition].transform.Find("Pivot").transform;
        }

        return null;
    }

    public void AddBottleAnimation(TC_TileWineBottle bottle, Action onDone)
    {
        Transform nextPivot = NextBottlePivot();
        TC_TileWineBottleRenderer renderer = bottle.view as TC_TileWineBottleRenderer;

        if (renderer != null && nextPivot != null)
        {
            // The bottle tile loses its view and the view leaves its parent, so it flies on its
            // own and is destroyed here on arrival.
            bottle.view = null;
            renderer.KillShockwave();
            renderer.transform.parent = null;
            
            renderer.FlyToBox(nextPivot.position, () =>
            {
                Destroy(renderer.gameObject);

                this.DoAfterSeconds(showNewBottleDelay, () =>
                {
                    nextPivot.parent.gameObject.SetActive(true);
                });
                
                this.DoAfterSeconds(addBottleAnimationDuration, onDone);
                transform.DOPunchScale(Vector3.one * punchEffect, .5f, 1, .5f);
            });

            this.DoAfterSeconds(showParticlesDelay, () =>
            {
                GameObject _particles = addBottleParticlesPrefab.InstantiateOnParent(nextPivot);
                _particles.transform.parent = this.transform;
            });
        }
        
        // Decremented even when nothing is animated. In that case onDone runs right away, so the
        // bottle still counts as the crate's hit and the win/lose hold is released.
        currentLayers--;

        if (renderer == null || nextPivot == null)
        {
            onDone?.Invoke();
        }
    }
}
