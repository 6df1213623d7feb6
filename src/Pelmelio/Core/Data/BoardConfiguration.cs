/*
 * ScriptableObject asset that holds tile spacing, tile offsets and a 3D mode flag. DataController
 * loads a default instance of it from Resources.
 */
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data
{
    public class BoardConfiguration : ScriptableObject
    {
        public float HorizontalTileDistance = 1f;
        public float VerticalTileDistance = 1f;

        public float HorizontalTileOffset;
        public float VerticalTileOffset = 1f;

        public bool Is3DMode;
    }
}
