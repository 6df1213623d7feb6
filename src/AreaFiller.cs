/*
 * Selects a skin on every CustomizableItem under this object: a non-negative fillOption picks that
 * index, a negative one picks a random index from 0 to 2, and single-skin items get skin 0.
 */
using UnityEngine;

public class AreaFiller : MonoBehaviour {

    public bool animated = false;

    public void Fill(int fillOption)
    {
        // Customization buildings (for now, there's no other kind)
        var customizables = GetComponentsInChildren<CustomizableItem>();
        foreach (CustomizableItem c in customizables)
        {
            if (c.HasMultipleSkins)
            {
                c.SelectSkin(fillOption >= 0 ? fillOption : Random.Range(0, 3), animated, null, true, animated);
            }
            else
            {
                c.SelectSkin(0, true);
            }
        }
    }
}
