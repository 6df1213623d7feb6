/*
 * Serializable settings entry that pairs two tile types with what combining them yields: a result
 * tile type or an effect prefab, an affected ratio and an unlock delay.
 */
using Pelmelio.Core.Types;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    [System.Serializable]
    public class ComboTilesResult
    {
        public List<Pelmelio.Core.Types.TileType> tilesTypeToCombine;
        [Space]
        public Pelmelio.Core.Types.TileType tileTypeResult;
        public int affectedRatio = 1;
        public float delayToUnlockSources = 1f;
        [Space]
        public GameObject effectResultPrefab;
        public Pelmelio.Core.Types.TileType master;
    }
}
