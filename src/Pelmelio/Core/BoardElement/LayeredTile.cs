using System;

namespace Pelmelio.Core.BoardElement
{
	/// <summary>
	/// A tile with layers (its Health): each hit takes a layer off, and the last one destroys it.
	/// Every layer taken off is announced with its number (the top layer is Health before the hit).
	/// </summary>
	public class LayeredTile : DefaultTile
	{
		public static event Action<LayeredTile, int> OnTileLayerDestroyed;

		protected override void EndHit(Action onFinishHit = null)
		{
			OnTileLayerDestroyed?.Invoke(this, Health + 1);
			base.EndHit(onFinishHit);
		}

		protected override void EndDestroy(Action onFinishDestroy = null)
		{
			OnTileLayerDestroyed?.Invoke(this, 1);
			base.EndDestroy(onFinishDestroy);
		}
	}
}
