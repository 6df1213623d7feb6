/*
 * Keeps the list of power-up prefabs and a count of remaining uses for each id. InitComponent
 * builds the counts and must run before any selection, giving each id the value from
 * GetPowerUpsAvailables. SelectPowerUp checks the count, instantiates a copy of the matching
 * prefab and starts it, and CancelCurrentPowerUp cancels that copy and forgets it. While the
 * component is enabled, it listens to the static power-up events and lowers an id's count by one
 * each time a power-up reports that it is being used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class PowerUpProvider : MonoBehaviour
    {
        #region Public Attributes
        
        [HideInInspector]
        public List<BasicPowerUp> PowerUpsAvailables;
        /// <summary>
        /// Remaining uses per id. It is null until InitComponent runs, and its indexer throws for
        /// ids that are missing from it.
        /// </summary>
        public Dictionary<string, int> PowerUpsCount;
        /// <summary>
        /// El power up que el usuario esta usando actualmente.
        /// </summary>
        [HideInInspector]
        public BasicPowerUp currentPowerUp = null;
        #endregion
        #region Life-Cycle

        /// <summary>
        /// These are static events, so disabling the component is what stops the counting.
        /// </summary>
        protected virtual void OnEnable()
        {
            BasicPowerUp.OnUsingPowerUp += HandleOnUsingPowerUp;
            BasicPowerUp.OnFinishUsingPowerUp += HandleOnFinishUsingPowerUp;
        }

        protected virtual void OnDisable()
        {
            BasicPowerUp.OnUsingPowerUp -= HandleOnUsingPowerUp;
            BasicPowerUp.OnFinishUsingPowerUp -= HandleOnFinishUsingPowerUp;
        }
        #endregion
        #region PowerUp Selection

        /// <summary>
        /// seleccionar el PowerUp que quiere utilizar el usuario, si aún quedan disponibles.
        /// </summary>
        /// <param name="id"></param>
        public virtual void SelectPowerUp(string id)
        {
            // An id with zero uses left makes the call do nothing.
            if(PowerUpsCount[id] > 0)
            {
                // Each selection instantiates a new copy of the prefab.
                currentPowerUp = GetPowerUp<BasicPowerUp>(id);
                UseCurrentPowerUp();
            }
        }

        public virtual void UseCurrentPowerUp()
        {
            if (currentPowerUp != null)
            {
                currentPowerUp.StartUsingPowerUP();
            }
        }

        public virtual void CancelCurrentPowerUp()
        {
            if (currentPowerUp != null)
            {
                currentPowerUp.CancelUsingPowerUp();
                currentPowerUp = null;
            }
        }
        #endregion

        public virtual void InitComponent()
        {
            PowerUpsCount = new Dictionary<string, int>();
            if (PowerUpsAvailables != null)
            {
                // Dictionary.Add throws on a repeated id. The catch logs it and stops the loop, so
                // ids after the duplicate get no count.
                try
                {
                    foreach (var item in PowerUpsAvailables)
                    {
                        PowerUpsCount.Add(item.id, GetPowerUpsAvailables(item.id));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Debug.LogError("[PowerUpProvider] There are two or more power ups with the same id.");
                }
            }
        }

        /// <summary>
        /// Instantiate power up.
        /// </summary>
        /// <returns>The power up.</returns>
        /// <param name="id">Identifier.</param>
        public virtual T GetPowerUp<T>(string id) where T : BasicPowerUp
        {
            foreach (var item in PowerUpsAvailables)
            {
                if (item.id == id)
                {
                    // Returns a new instance of the first prefab whose id matches, or null if none
                    // matches.
                    return Instantiate(item) as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the power up prefab.
        /// </summary>
        /// <returns>The power up prefab.</returns>
        /// <param name="id">Identifier.</param>
        public virtual T GetPowerUpPrefab<T>(string id) where T : BasicPowerUp
        {
            foreach (var item in PowerUpsAvailables)
            {
                if (item.id == id)
                {
                    // Unlike GetPowerUp, this returns the prefab itself without making a copy.
                    return item as T;
                }
            }
            return null;
        }

        #region Utilities
        /// <summary>
        /// Gets the default amount of power ups.
        /// </summary>
        /// <returns>The power ups.</returns>
        /// <param name="id">Identifier.</param>
        protected virtual int GetPowerUpsAvailables(string id)
        {
            // Every id starts with 3 uses; subclasses can override this to supply other amounts.
            return 3;
        }
        #endregion
        #region Events Responses
        protected virtual void HandleOnUsingPowerUp(BasicPowerUp obj)
        {
            // One use is spent per OnUsingPowerUp event, and the count is clamped at zero, e.g. 0
            // → -1 → 0.
            PowerUpsCount[obj.id]--;
            if(PowerUpsCount[obj.id] <= 0)
            {
                PowerUpsCount[obj.id] = 0;
            }
        }

        protected virtual void HandleOnFinishUsingPowerUp(BasicPowerUp obj)
        {
            
        }
        #endregion
    }
}
