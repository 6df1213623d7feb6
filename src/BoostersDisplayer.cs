/*
 * Builds one booster slot per child of this object and pairs slot i with boosters[i], so the
 * boosters array needs at least as many entries as there are children. SelectItem toggles a slot's
 * selection and opens a purchase popup when an empty booster is selected. GetSelectedBoosters
 * reads the selection back from the slots' own state.
 */
using System.Collections.Generic;
using Pelmelio.Core.Data;
using Pelmelio.Core.PowerUps;
using UnityEngine;

public class BoostersDisplayer : MonoBehaviour
{
    public BoostersDisplayerItem boosterDisplayerItemPrefab;

    public AbstractPowerUp[] boosters;

    /// <summary>
    /// Filled in Start in child order, so its indices match boosters and the popup button ids.
    /// </summary>
    List<BoostersDisplayerItem> boosterItems = new List<BoostersDisplayerItem>();

#region MonoBehaviour

    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject boosterItemGO = boosterDisplayerItemPrefab.gameObject.InstantiateOnParent(transform.GetChild(i));

            boosterItems.Add(boosterItemGO.GetComponent<BoostersDisplayerItem>());
            boosterItemGO.name = "BoosterItem";

            // A locked booster leaves powerupType null, which Refresh shows as the locked state.
            if (boosters[i].IsUnlocked)
            {
                boosterItems[i].powerupType = boosters[i].type;
            }

            boosterItems[i].Refresh();
            // Ids run "Booster0", "Booster1" and so on, by child index.
            boosterItems[i].GetComponent<PopupButton>().id = BoostersDisplayerItem.POPUP_BUTTON_ID + i;
        }
    }

#endregion

    public void SelectItem(int index)
    {
        BoostersDisplayerItem boosterItem = boosterItems[index];

        if (!boosterItem.IsUnlocked)
        {
            return;
        }

        // Selection flips: a selected slot is deselected and an unselected one is selected.
        bool shouldLock = !boosterItem.IsSelected;
        AbstractPowerUp boosterPrefab = boosters[index];

        if (shouldLock && boosterPrefab.Amount <= 0)
        {
            // The first callback refreshes the slot as selected and the second as not selected.
            PowerupPurchasePopup.Show(boosterPrefab, () => boosterItem.Refresh(true), () => boosterItem.Refresh(false));
        }
        else
        {
            boosterItem.Refresh(shouldLock);
        }
    }

    public List<PowerupType> GetSelectedBoosters() 
    {
        var list = new List<PowerupType>();
        foreach(BoostersDisplayerItem item in boosterItems) 
        {
            if(item.powerupType.HasValue) 
            {
                PowerupType tp = item.powerupType.Value;
                // Several slots of the same type yield a single entry.
                if (item.IsSelected && !list.Contains(tp)) 
                {
                    list.Add(tp);
                }
            }
        }
        return list;
    }
}
