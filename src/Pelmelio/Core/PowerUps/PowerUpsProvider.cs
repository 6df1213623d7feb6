/*
 * Finds the first AbstractPowerUp prefab in PowerUpsAvailables whose id matches and returns a new
 * instance of it, or null when no id matches.
 */
using System.Collections.Generic;
using Pelmelio.Core.Controller;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class PowerUpsProvider : MonoBehaviour
    {
        [HideInInspector]
        public List<AbstractPowerUp> PowerUpsAvailables;

        #region Power-Up
        public virtual T GetPowerUp<T>(string id) where T : AbstractPowerUp
        {
            foreach (var item in PowerUpsAvailables)
            {
                if (item.id == id)
                {
                    return Instantiate(item) as T;
                }
            }
            return null;
        }
        #endregion
    }
}
