using System;
using System.Collections.Generic;
using Pelmelio.Core.Finder;
using UnityEngine;

namespace Pelmelio.Core.BoardElement
{
	/// <summary>
	/// A cell with layers (its Health). A layer comes off when a tile on it is destroyed or
	/// detached, or a match happens next to it, as its flags say; each is announced with its number.
	/// </summary>
	public class LayeredBoardPiece : Match3BoardPiece
	{
		public static event Action<Match3BoardPiece, int> OnBoardPieceLayerDestroyed;

		[SerializeField] private bool destroyLayerOnDestroyTile = true;
		[SerializeField] private bool destroyLayerOnDetachTile;
		[SerializeField] private bool destroyLayerOnNearbyMatch;

		public bool DestroyLayerOnDestroyTile { get => destroyLayerOnDestroyTile; set => destroyLayerOnDestroyTile = value; }
		public bool DestroyLayerOnDetachTile { get => destroyLayerOnDetachTile; set => destroyLayerOnDetachTile = value; }
		public bool DestroyLayerOnNearbyMatch { get => destroyLayerOnNearbyMatch; set => destroyLayerOnNearbyMatch = value; }

		public override void RaiseEventTileDestroyed(DefaultTile destroyedTile)
		{
			base.RaiseEventTileDestroyed(destroyedTile);
			if (destroyLayerOnDestroyTile)
				RemoveLayer();
		}

		public override void RaiseEventTileDetached(DefaultTile detachedTile)
		{
			base.RaiseEventTileDetached(detachedTile);
			if (destroyLayerOnDetachTile)
				RemoveLayer();
		}

		protected override void NearbyMatchDetected(MatchRuleBase matchRule, List<DefaultTile> tileList)
		{
			base.NearbyMatchDetected(matchRule, tileList);
			if (destroyLayerOnNearbyMatch)
				RemoveLayer();
		}

		protected void RemoveLayer()
		{
			if (Health <= 0)
				return;
			int layer = Health;
			DamageElement(1);
			if (view != null)
				view.Hit(this, true, null);
			OnBoardPieceLayerDestroyed?.Invoke(this, layer);
		}
	}
}
