/*
 * Renderer for the colored blocker tile. It shows a colored sprite picked by name plus one visible
 * layer object per remaining Health, spawns hit particles chosen by Health, and plays a short
 * burst when the blocker is removed while Health remains.
 */
using System;
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using UnityEngine;

public class TC_NormalTileBlockerRenderer : TC_LayeredRenderer
{
	public GameObject[] layers;
	public Sprite[] colors;
	public SpriteRenderer tileRenderer;

	public override void SetupView()
	{
        base.SetupView();
        // The owner must be a TC_NormalTileBlockerTile; otherwise the as-cast yields null and this
        // line throws.
        this.SetColor((ownerElement as TC_NormalTileBlockerTile).TileColor);
		this.SetInitialLayers(this.ownerElement.Health);
	}

	public void SetInitialLayers(int _layers)
	{
        this.SetLayers(_layers);
	}

	public override void Hit(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
    {
        // A hit that leaves Health at 0 spawns no particles and keeps the layers as they are; the
        // callback runs in every case.
        if (this.ownerElement.Health > 0)
        {
            SoundManager.Instance.PlaySound(SoundEvents.NORMAL_TILE_BLOCKER_HIT);
            GameObject newHitParticles = GameObject.Instantiate(this.hitParticles[this.ownerElement.Health]);
            newHitParticles.transform.position = this.transform.position;
            Destroy(newHitParticles, 2f);
            this.SetLayers(this.ownerElement.Health);
        }
        endCallback.SafeInvoke(this);
    }

    public void SetColor(TileColorType color)
    {
	    for (int i = 0; i < this.colors.Length; i++)
	    {
		    Sprite sprite = this.colors[i];
		    // Case-insensitive substring match on the enum name: a color named Red picks the first
		    // sprite whose name contains "red". If nothing matches, the current sprite stays.
		    if (sprite.name.ToLower().Contains(color.ToString().ToLower()))
		    {
			    this.tileRenderer.sprite = sprite; 
			    break;
		    }
	    }
    }

	public override void DestroyView(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
    {
        this.DeactivateAllLayers();
        // While Health is above 0, all layers are hidden, hitParticles[0] plays, and completion is
        // reported after 0.7 s; at 0 the base renderer handles destruction.
        if (this.ownerElement.Health > 0)
        {
            GameObject go = this.hitParticles[0].InstantiateOnParent(this.transform);
            Destroy(go, 2f);
            this.DoAfterSeconds(0.7f, () =>
            {
	            endCallback.SafeInvoke(this);
			});
        }
        else
        {
            base.DestroyView(sourceDestroy, useEffect, endCallback);
        }
    }

	private void SetLayers(int numLayers)
    {
        this.DeactivateAllLayers();
        // numLayers is 1-based: Health 2 shows layers[1] only. The tile sprite object is
        // re-enabled every time.
        this.layers[numLayers-1].SetActive(true);
        this.tileRenderer.gameObject.SetActive(true);
    }

    private void DeactivateAllLayers()
    {
        foreach (GameObject layer in this.layers)
        {
            layer.SetActive(false);
        }
    }
}
