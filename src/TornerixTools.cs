using System.Collections.Generic;

namespace Tornerix.Audio
{
    /// <summary>
    /// Scene helpers of the in-house Tornerix library, as the project's own ToscanaTools has them.
    /// </summary>
    public static class TornerixTools
    {
        /// <summary>Every component of the type in the loaded scenes, inactive ones too.</summary>
        public static List<T> FindObjectsOfTypeInScene<T>()
        {
            return ToscanaTools.FindObjectsOfTypeInScene<T>();
        }
    }
}
