/*
 * Sells a pack of one power-up for coins. Show stores the power-up and the callbacks, and Start
 * fills the optional title, the amount, the cost and the icon from it. "purchase" takes the cost,
 * adds the pack, saves, logs the virtual-currency transaction and closes with onPurchase. When
 * coins fall short it opens StorePopup and stays open. "close" closes with onClose.
 */
using UnityEngine;
using UnityEngine.UI;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Utils;

public class PowerupPurchasePopup : Popup
{
    public Text titleLabel;
    public Text amountLabel;
    public Text costLabel;
    public Image powerupIcon;

    public System.Action onPurchase;
    public System.Action onClose;

    private AbstractPowerUp powerup;

    public void Start()
    {
        // The title label may be left unassigned; the other labels and the icon must be set.
        if (titleLabel != null)
        {
            titleLabel.text = LocalizationManager.Instance.GetText($"POWERUP_{powerup.type}_PURCHASE_TITLE".ToUpper());
        }

        // For example, a PurchaseAmount of 3 shows "x3".
        amountLabel.text = $"x{powerup.PurchaseAmount.ToString()}";
        costLabel.text = powerup.PurchaseCost.ToString();

        powerupIcon.sprite = powerup.icon;
    }

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "close")
        {
            PopupManager.Instance.Done(this, () => onClose.SafeInvoke());
        }
        else if (_buttonTag == "purchase")
        {
            Savegame savegame = ToscanaBlackboard.Instance.savegame;
            // For example, 500 coins and a cost of 300 leave 200 coins and raise Amount by
            // PurchaseAmount.
            bool couldAfford = savegame.coins >= powerup.PurchaseCost;
            if (couldAfford)
            {
                savegame.coins -= powerup.PurchaseCost;
                powerup.Amount += powerup.PurchaseAmount;
                // Saving after both changes stores the coin loss and the new power-up amount
                // together.
                savegame.Save();

                Reward.RewardNames rewardName = Reward.GetPowerUpRewardName(powerup.type);

                // The transaction records the reward name for this power-up type, the amount
                // bought and the coin cost.
                Singleton<Analytics>.Instance.LogVCTransaction("PowerUpPurchase",
                    new Reward[] { new Reward(rewardName, powerup.PurchaseAmount) },
                    powerup.PurchaseCost);

                PopupManager.Instance.Done(this, () => onPurchase.SafeInvoke());
            }
            else
            {
                StorePopup.Show();
            }
        }
    }

    public static void Show(AbstractPowerUp powerup, System.Action _onPurchase, System.Action _onClose = null)
    {
        PowerupPurchasePopup popup = PopupManager.CreatePopupFromName("Game/PowerupPurchasePopup").GetComponent<PowerupPurchasePopup>();
        popup.powerup = powerup;
        popup.onPurchase = _onPurchase;
        popup.onClose = _onClose;
        PopupManager.Instance.Show(popup);
    }
}
