/*
 * Holds per-level settings, namely id, level prefab and maximum score, in a ScriptableObject list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Data
{
    #region Levels

    [Serializable]
    public class LevelConfig
    {
        public int id;
        public GameObject prefabLevel;
        public float maxScore;

    }
    [Serializable]
    public class Levels : ScriptableObject
    {
        public List<LevelConfig> content;

        public Levels(List<LevelConfig> content)
        {
            this.content = content;
        }

        /// <summary>
        /// Searches by the id field, not by list position, and returns the first match or null. A
        /// level with id 3 can sit at index 0.
        /// </summary>
        public LevelConfig GetLevelInfo(int index)
        {
            foreach (LevelConfig t in content)
            {
                if (t.id == index)
                {
                    return t;
                }
            }

            return null;
        }
    }

    #endregion

  
}
