/*
 * Board-piece view that stacks honey layers, addressed from 1 by the _limit argument, so layer
 * _limit sits at array index _limit - 1. At most one scale tween is tracked, and each call
 * completes the previous tween before starting its own.
 */
using DG.Tweening;
using Pelmelio.Core.Utils;
using UnityEngine;

public class TC_HoneyBoardPieceView : TC_DefaultBoardPieceView
{
	public GameObject[] honeyLayers;

    [Header("Effects")]
	public GameObject destroyEffect;

    private Tweener currentHoneyTween;

	public override void Init(object element = null, bool forceInit = false)
	{
		base.Init(element, forceInit);
		foreach (GameObject layer in honeyLayers)
		{
			layer.SetActive(false);
		}
	}

	public void PutHoney(int _limit)
	{
        if(currentHoneyTween != null)
        {
			currentHoneyTween.Complete();
        }

		honeyLayers[_limit - 1].SetActive(true);
		// Deeper layers end smaller: _limit 1 scales to 1, _limit 3 to 0.8.
		float to = 1f - (_limit - 1) * 0.1f;
        currentHoneyTween = honeyLayers[_limit - 1].transform.DOScale(to, 0.2f).SetEase(Ease.InOutBack).OnComplete(()=>
        {
            currentHoneyTween = null;
        });
	}

	public void RemoveHoney(int _limit, int _counter)
	{
        SoundManager.Instance.PlaySound(SoundEvents.TILE_HONEY_MATCH);
        if (currentHoneyTween != null)
        {
            currentHoneyTween.Complete();
        }
        GameObject go = this.destroyEffect.InstantiateOnParent(base.transform);
        go.transform.localPosition = Vector3.forward * 0.065f;
		// The layer index is _limit - _counter, clamped at 0: _limit 3 with _counter 1 clears
		// index 2, and a _counter above _limit clears index 0.
		int layerIndex = _limit - _counter;
		if (layerIndex < 0)
		{
			layerIndex = 0;
		}
		this.honeyLayers[layerIndex].transform.localScale = Vector3.zero;
		this.honeyLayers[layerIndex].SetActive(false);
	}
}
