/*
 * Makes a bomb tile clear a square area sized by expansiveRadiusArea, then runs the shared combo
 * destruction effect.
 */
using System;
using Pelmelio.Core.BoardElement.Effect;

namespace Pelmelio.Core.BoardElement
{
	public class BombTile : ComboTileBase
	{
		public int expansiveRadiusArea;

		protected override void PlayDestructionEffect (AbstractDestroyElementEffect destructionInstance, Action endCallback)
		{
			// Any other effect type is passed through unchanged.
			if (destructionInstance != null && destructionInstance is SquareDestroyElementEffect) {
				(destructionInstance as SquareDestroyElementEffect).affectedRatio = expansiveRadiusArea;
			}

			base.PlayDestructionEffect (destructionInstance, endCallback);
		}
	}
}
