/*
 * Honey-tile renderer in which each layer beyond the first is a cover object. A hit tears one
 * cover off as a physics object, and destruction plays a break effect and shrinks the tile.
 */
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using UnityEngine;

public class TC_HoneyTileRenderer : TC_LayeredBlockerRenderer
{
	public GameObject[] covers;

    [Header("Effects")]
	public GameObject destroyEffect;

	public override void SetInitialLayers(int _layers)
	{
        base.SetInitialLayers(_layers);
        this.HideCovers();
		// With _layers 3, covers 0 and 1 are shown; with _layers 1 none are.
		if (_layers > 1)
		{
			for (int i = 0; i < _layers - 1; i++)
			{
				this.covers[i].SetActive(true);
			}
		}
	}

    public override void DestroyView(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
	{
        SoundManager.Instance.PlaySound(SoundEvents.TILE_HONEY_BREAK);
        GameObject newDestroyEffect = GameObject.Instantiate(this.destroyEffect);
        newDestroyEffect.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -3.52f);
        this.transform.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
        {
            endCallback.SafeInvoke(this);
        });
	}

	public override void Hit(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
	{
        switch (this.ownerElement.Health)
        {
            case 2:
                SoundManager.Instance.PlaySound(SoundEvents.TILE_HONEY_POP_1);
                break;
            case 1:
                SoundManager.Instance.PlaySound(SoundEvents.TILE_HONEY_POP_2);
                break;
        }

        // Index Health - 1 pairs with SetInitialLayers: starting from 3 layers, Health 2 takes
        // cover 1 and Health 1 takes cover 0. The cover is unparented so it falls freely, and it
        // is removed after 5 s.
        GameObject cover = this.covers[this.ownerElement.Health - 1];
        cover.transform.parent = null;
        Autodestroy ac = cover.AddComponent<Autodestroy>();
        ac.lifeTime = 5f;

        PhysicsComponent rb = cover.GetComponent<PhysicsComponent>();
        rb.ActivatePhysics();

		endCallback.SafeInvoke(this);
	}

	private void HideCovers()
	{
		foreach (GameObject cover in this.covers)
		{
			cover.SetActive(false);
		}
	}
}
