using System;
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
	/// <summary>
	/// A trail that flies from where it was spawned to a target element, then (if asked) destroys
	/// the target's tile, calls back and removes itself.
	/// </summary>
	public class TargetTravellerElementEffect : MonoBehaviour
	{
		public float travelDuration = 0.4f;

		protected bool destroyTargetOnArrival;
		protected Action<TargetTravellerElementEffect> onArrived;

		public void Init(bool destroyTargetOnArrival, Action<TargetTravellerElementEffect> onArrived)
		{
			this.destroyTargetOnArrival = destroyTargetOnArrival;
			this.onArrived = onArrived;
		}

		public virtual void TravelToTarget(Match3BoardElement target)
		{
			TravellerEffectView travellerView = GetComponentInChildren<TravellerEffectView>();
			if (travellerView != null)
				travellerView.StartTravel();
			transform.DOMove(target.transform.position, travelDuration).OnComplete(() =>
			{
				if (travellerView != null)
					travellerView.FinishTravel();
				if (destroyTargetOnArrival && target != null)
				{
					Match3BoardPiece piece = target as Match3BoardPiece;
					Match3BoardElement element = piece != null ? piece.Tile : target;
					if (element != null)
						element.Destroy(this);
				}
				if (onArrived != null)
					onArrived(this);
				Destroy(gameObject);
			});
		}
	}
}
