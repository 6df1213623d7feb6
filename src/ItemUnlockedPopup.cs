/*
 * Announces a newly unlocked power-up. Show stores the power-up and the close callback before it
 * hands the popup to PopupManager, and Start then fills the icon, title and description from that
 * power-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemUnlockedPopup : Popup
{
    public System.Action onClose;

    public Image powerupIcon;
    public Text titleText;
    public Text descriptionText;

    private Pelmelio.Core.PowerUps.AbstractPowerUp powerup;

    void Start()
    {
        powerupIcon.sprite = powerup.icon;
        // The whole key is upper-cased, including the type; a type that prints as "Bomb" gives
        // "POWERUP_BOMB_UNLOCK_TITLE".
        titleText.text = LocalizationManager.Instance.GetText($"POWERUP_{powerup.type}_UNLOCK_TITLE".ToUpper());
        descriptionText.text = LocalizationManager.Instance.GetText($"POWERUP_{powerup.type}_UNLOCK_MESSAGE".ToUpper());
    }

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "close")
        {
            PopupManager.Instance.Done(this, () => onClose.SafeInvoke());
        }
    }

    public static void Show(Pelmelio.Core.PowerUps.AbstractPowerUp powerup, System.Action _onClose = null)
    {
        ItemUnlockedPopup popup = PopupManager.CreatePopupFromName("Game/ItemUnlockedPopup").GetComponent<ItemUnlockedPopup>();
        // Start reads this field, so it has to be set before the popup's first frame.
        popup.powerup = powerup;
        popup.onClose = _onClose;
        PopupManager.Instance.Show(popup);
    }
}
