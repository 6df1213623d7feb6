/*
 * Manages power-ups loaded from a PowerUpsSet: each prefab with an AbstractPowerUp component
 * becomes available. Selecting one instantiates a fresh copy under an ActivePowerUps child object
 * and tracks it as active by id. Deselecting, cancelling and finishing act only on the active copy
 * with that id, and each step raises the matching string event. SelectPowerUp admits at most one
 * active copy per id.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.PowerUps;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public class PowerUpsController : AbstractController
    {
        public event Action<string> OnPowerUpSelected;
        public event Action<string> OnPowerUpUsed;
        public event Action<string> OnPowerUpDeselected;
        public event Action<string> OnPowerUpFinished;
        public event Action<string> OnPowerUpCancelled;

        protected string parentName = "ActivePowerUps";
        protected Transform parent;

        /// <summary>
        /// Parallel to ActivePowerUps: every add and remove touches both lists together.
        /// </summary>
        protected List<string> activePowerUpsIds;
        protected List<AbstractPowerUp> ActivePowerUps;
        /// <summary>
        /// A Set with all PowerUps available
        /// </summary>
        public PowerUpsSet PowerUpsSet;
        /// <summary>
        /// Store all PowerUps loaded from Set;
        /// </summary>
        public List<AbstractPowerUp> PowerUpsAvailables;
        /// <summary>
        /// key = Powerup ID   Value : Count disponible
        /// </summary>
        public Dictionary<string, int> PowerUpsCount;

        public override void InitializeController()
        {
            base.InitializeController();
            // Holder object created on each initialization and parented to this controller; it
            // receives every selected copy.
            parent = new GameObject(parentName).transform;
            parent.transform.parent = this.transform;
            LoadPowerUps();
        }

        protected virtual void LoadPowerUps()
        {
            ActivePowerUps = new List<AbstractPowerUp>();
            activePowerUpsIds = new List<string>();
            // All collections are recreated, so reloading discards any tracked active power-ups
            // and counts.
            PowerUpsCount = new Dictionary<string, int>(); ;

            PowerUpsAvailables = new List<AbstractPowerUp>();
            if (PowerUpsSet != null)
                if (PowerUpsSet.prefabs.Length > 0)
                {
                    foreach (var item in PowerUpsSet.prefabs)
                    {

                        var powerUpPrefab = item.GetComponent<AbstractPowerUp>();
                        if (powerUpPrefab != null)
                        {
                            PowerUpsAvailables.Add(powerUpPrefab);
                            // Dictionary.Add throws on a repeated id, so prefab ids in the set
                            // must be unique; each count starts at GetPowerUpsAvailables(id).
                            PowerUpsCount.Add(powerUpPrefab.id, GetPowerUpsAvailables(powerUpPrefab.id));
                        }

                    }
                }
        }



        public virtual AbstractPowerUp SelectPowerUp(string powerUpId, bool deselectPreviousPowerUps = true)
        {
            if (deselectPreviousPowerUps)
            {
                // Runs before CanSelect, so with the default true, reselecting an active id
                // replaces it with a new copy; with false, the same call returns null.
                DeselectAll();
            }
            AbstractPowerUp result = null;
            if (CanSelect(powerUpId))
            {

                // Instantiates a new copy of the prefab each time; an unknown id logs and returns
                // null.
                var powerUp = GetPowerUp<AbstractPowerUp>(powerUpId);
                if (powerUp == null)
                {
                    Debug.LogError("[PowerUpsController] PowerUp id not found " + powerUpId);
                    return null;
                }

                powerUp.transform.parent = parent;
                ActivatePowerUp(powerUp);
                powerUp.Select();
                // Subscribed after Select, so an OnUsing raised during Select itself would not
                // reach this controller.
                powerUp.OnUsing += PowerUpObject_OnUsing;

                if (OnPowerUpSelected != null)
                    OnPowerUpSelected(powerUp.id);
                result = powerUp;
            }
            return result;
        }

        public void DeselectPowerUp(string powerUpId)
        {


            if (activePowerUpsIds.Contains(powerUpId))
            {
                var powerUp = GetActivePowerUp<AbstractPowerUp>(powerUpId);
                // The copy is removed from tracking and deselected but not destroyed here.
                ActivePowerUps.Remove(powerUp);
                activePowerUpsIds.Remove(powerUpId);
                powerUp.Deselect();
                if (OnPowerUpDeselected != null)
                    OnPowerUpDeselected(powerUp.id);
                
            }
        }

        public void DeselectAll()
        {
            // Walks backwards because DeselectPowerUp removes from activePowerUpsIds; a forward
            // index would skip the entry after each removal.
            for (int i = activePowerUpsIds.Count - 1; i >= 0; i--)
            {
                string item = activePowerUpsIds[i];
                DeselectPowerUp(item);
            }
        }


        public void CancelPowerUp(string powerUpId)
        {


            if (activePowerUpsIds.Contains(powerUpId))
            {
                var powerUp = GetActivePowerUp<AbstractPowerUp>(powerUpId);
                // Only a running power-up is cancelled; it stays active and selected afterwards.
                if (powerUp.IsRunning)
                {
                    powerUp.Cancel();
                    if(OnPowerUpCancelled!=null)
                    OnPowerUpCancelled(powerUp.id);
                }
                

            }
        }

        public void FinishPowerUp(string powerUpId)
        {


            // powerUpId must be active: GetActivePowerUp returns null otherwise and the Finish
            // call throws.
            var powerUp = GetActivePowerUp<AbstractPowerUp>(powerUpId);
            powerUp.Finish();
                // Finish runs before deselection, and OnPowerUpFinished is raised last, after the
                // id has left the active lists.
                DeselectPowerUp(powerUpId);
            if (OnPowerUpFinished != null)
                OnPowerUpFinished(powerUp.id);
        }
        

        protected virtual void PowerUpObject_OnUsing(AbstractPowerUp powerUp)
        {
            // Unsubscribes itself, so OnPowerUpUsed fires at most once per selected copy.
            powerUp.OnUsing -= PowerUpObject_OnUsing;

            if (OnPowerUpUsed != null)
                OnPowerUpUsed(powerUp.id);
        }
        protected void ActivatePowerUp(AbstractPowerUp powerUp)
        {

            ActivePowerUps.Add(powerUp);
            activePowerUpsIds.Add(powerUp.id);
        }

        public virtual T GetPowerUp<T>(string id) where T : AbstractPowerUp
        {
            foreach (var item in PowerUpsAvailables)
            {
                if (item.id == id)
                {
                    // Returns the clone cast to T, or null if the prefab is not a T or the id is
                    // not available.
                    return Instantiate(item) as T;
                }
            }
            return null;
        }

        public virtual T GetActivePowerUp<T>(string id) where T : AbstractPowerUp
        {
            foreach (var item in ActivePowerUps)
            {
                if (item.id == id)
                {
                    // The first active match wins; null if none is active or it is not a T.
                    return item as T;
                }
            }

            return null;
        }
        public virtual bool IsRunningPowerUp(string _powerUpId)
        {
            var powerUp = GetActivePowerUp<AbstractPowerUp>(_powerUpId);
            // False when the id is not active.
            return powerUp != null && powerUp.IsRunning;
        }

        /// <summary>
        /// informs if PowerUp with powerUpId can be selected. it wont be selected if it didnt registered on PowerUpsAvailables and aren't present on activePowerUpsIds
        /// </summary>
        /// <param name="_powerUpId"></param>
        /// <returns></returns>
        public virtual bool CanSelect(string _powerUpId)
        {
            // Checks only that the id is not already active; unknown ids pass here and are
            // rejected later by GetPowerUp returning null.
            return !activePowerUpsIds.Contains(_powerUpId);
        }
        /// <summary>
        /// Get all powerups registered in the powerup controller to be used in selectpowerup method
        /// </summary>
        /// <returns></returns>
        public virtual List<AbstractPowerUp> GetPowerUpsAvailables()
        {
            return PowerUpsAvailables;
        }

        /// <summary>
        /// Discover how much it is available of a powerup to use.
        /// </summary>
        /// <param name="_powerUpId">id of the powerup</param>
        /// <returns>Total quantity available of a powerup</returns>
        public virtual int GetPowerUpsAvailables(string _powerUpId)
        {
            // Returns 3 for every id; LoadPowerUps seeds PowerUpsCount from this, and subclasses
            // may override it.
            return 3;
        }

    }
}
