/*
 * Serializable pair of a spawn count and a list of tile types, editable together in the Unity
 * inspector.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using UnityEngine;
using UnityEngine.Serialization;
using Pelmelio.Core.Types;

namespace Pelmelio.Core.Controller
{
	[Serializable]
	public class ComboTileSpawnTileByNum
    {
        public int numSpawn;
        public List<TileType> comboTileSpawnTypeList;
    }
}
