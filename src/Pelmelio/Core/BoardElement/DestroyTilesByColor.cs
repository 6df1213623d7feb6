using System;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Types;

namespace Pelmelio.Core.BoardElement
{
	/// <summary>
	/// The colour bomb: it clears every plain tile of one colour, the colour of the tile it was
	/// swapped with, or a random one.
	/// </summary>
	public class DestroyTilesByColor : ComboTileBase
	{
		public TileColorType destroyColor = TileColorType.None;
		public bool randomColor = true;

		public override void RaiseEventSwitchSuccess(DefaultTile neighborTile)
		{
			if (neighborTile != null && neighborTile.TileColor != TileColorType.None)
			{
				destroyColor = neighborTile.TileColor;
				randomColor = false;
			}
			base.RaiseEventSwitchSuccess(neighborTile);
		}

		protected override void PlayDestructionEffect(AbstractDestroyElementEffect destructionInstance, Action endCallback)
		{
			DestroyByColorElementEffect byColorEffect = destructionInstance as DestroyByColorElementEffect;
			if (byColorEffect != null)
			{
				byColorEffect.Init(null);
				byColorEffect.SetDestroyColor(destroyColor, randomColor);
			}
			base.PlayDestructionEffect(destructionInstance, endCallback);
		}
	}
}
