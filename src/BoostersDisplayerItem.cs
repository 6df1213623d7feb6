/*
 * Shows a booster slot in one of four states (locked, selected, empty or available) by enabling
 * exactly one child Transform and filling in its icon and amount. The selected state has no field
 * of its own. IsSelected reads whether selectedContent is active, so each Refresh call sets it
 * anew from its argument.
 */
using Pelmelio.Core.Data;
using UnityEngine;

[RequireComponent(typeof(PopupButton))]
public class BoostersDisplayerItem : MonoBehaviour
{
    public const string POPUP_BUTTON_ID = "Booster";

    public Transform lockedContent;
    public Transform unlockedContent;
    public Transform emptyContent;
    public Transform selectedContent;

    /// <summary>
    /// Null means locked; BoostersDisplayer sets it only for unlocked boosters.
    /// </summary>
    public PowerupType? powerupType;

    public bool IsUnlocked => powerupType != null;
    public bool IsSelected => selectedContent.gameObject.activeSelf;

    /// <summary>
    /// Calling with the default false clears any selection, because all four states are switched
    /// off first.
    /// </summary>
    public void Refresh(bool selected = false)
    {
        lockedContent.gameObject.SetActive(false);
        unlockedContent.gameObject.SetActive(false);
        emptyContent.gameObject.SetActive(false);
        selectedContent.gameObject.SetActive(false);

        Transform currentState;
        Pelmelio.Core.PowerUps.AbstractPowerUp bootserPrefab = null;

        if (powerupType == null)
        {
            currentState = lockedContent;
        }
        else
        {
            // The amount comes from the PowerUpsSet entry for this type, not from the displayer's
            // boosters array.
            bootserPrefab = PowerUpsSet.Instance.GetPrefabByPowerUpType(powerupType.Value);
            if (selected)
            {
                currentState = selectedContent;
            }
            else if (bootserPrefab.Amount == 0)
            {
                currentState = emptyContent;
            }
            else
            {
                currentState = unlockedContent;
            }
        }

        currentState.gameObject.SetActive(true);
        // The PopupButton is enabled only for unlocked slots.
        GetComponent<PopupButton>().enabled = IsUnlocked;

        if (IsUnlocked)
        {
            // The icon and amount text are looked up inside the active state's subtree only.
            UnityEngine.UI.Image icon = currentState.Find("Booster_Icon").GetComponent<UnityEngine.UI.Image>();
            if (icon != null)
                icon.sprite = bootserPrefab.icon;

            UnityEngine.UI.Text boosterAmount = currentState.GetComponentInChildren<UnityEngine.UI.Text>();
            if (boosterAmount != null)
                boosterAmount.text = bootserPrefab.Amount.ToString();
        }
    }
}
