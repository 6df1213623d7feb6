using System;
using System.Collections.Generic;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
	/// <summary>
	/// The effects a combined effect may spawn when one of its source tiles is of sourceTileType;
	/// one of them is picked at random.
	/// </summary>
	[Serializable]
	public class SpawnEffectForTile
	{
		public TileType sourceTileType;
		public List<GameObject> effectsRandomToSpawn = new List<GameObject>();
	}
}
