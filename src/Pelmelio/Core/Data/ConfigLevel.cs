/*
 * Per-level switches set in the inspector for combos, side moves, spawners, reshuffling, borders
 * and the final party. The last three default to enabled.
 */
using Pelmelio.Core.Command;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Types;
using System.Diagnostics;
using Pelmelio.Core.Utils;
using Debug = UnityEngine.Debug;

namespace Pelmelio.Core.Data
{
    using UnityEngine;

    public class ConfigLevel : MonoBehaviour
    {
        public bool CombosEnabled;

        public bool SideMoves;

        public bool SpawnersEnabled;

        public bool Reshuffle = true;
        
        public bool EnableBorders = true;
        
        public bool EnableFinalParty = true;
    }
}
