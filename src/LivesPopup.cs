/*
 * Shows the player's lives and the time to the next life, and sells a full refill for coins.
 * UpdateUI runs every frame so the counter and timer stay current, switching between infinite,
 * full and recharging layouts. A refill with enough coins spends them, fills lives to the maximum,
 * raises OnLivesRefilled and closes with the refill callback; without enough coins it opens the
 * store instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LivesPopup : Popup {

    public static event Action OnLivesRefilled;

    public RectTransform fullUI;
    public RectTransform rechargingUI;
    public RectTransform buttonOk;
    public RectTransform buttonRefill;

    public Text nextLifeCounter;
    public Action onClose;
    public Action onRefill;

    [Header("Lives Pivots")]
    public GameObject livesPivot;
    public GameObject infiniteLivesPivots;

    /// <summary>
    /// Coin price of a refill, read from tweaks in Start with 900 as default.
    /// </summary>
    int refillCost;

    void Start() {
        refillCost = TweaksSystem.Instance.TryGetIntValue("LivesRefillCost", 900);
        UpdateUI();
    }

    protected override void Update() {
        base.Update();
        UpdateUI();
    }

    void UpdateUI() {

        // Infinite lives hide the counts and the refill button and skip the rest of the update.
        if (LivesSystem.InfiniteLives) {
            livesPivot.SetActive(false);
            infiniteLivesPivots.SetActive(true);
            buttonRefill.gameObject.SetActive(false);
            return;
        }

        livesPivot.SetActive(true);
        infiniteLivesPivots.SetActive(false);

        // Full means at or above the maximum; then only the OK button and count show, otherwise
        // the refill button, timer and count.
        bool livesIsFull = LivesSystem.Instance.Lives >= LivesSystem.Instance.maxLives;
        fullUI.gameObject.SetActive(livesIsFull);
        rechargingUI.gameObject.SetActive(!livesIsFull);

        buttonOk.gameObject.SetActive(livesIsFull);
        buttonRefill.gameObject.SetActive(!livesIsFull);

        if(livesIsFull) {
            fullUI.GetComponentInChildren<Text>().text = string.Format(LocalizationManager.Instance.GetText("N_LIVES"), LivesSystem.Instance.Lives);
        }
        else {
            rechargingUI.Find("Counter").GetComponentInChildren<Text>().text = string.Format(LocalizationManager.Instance.GetText("N_LIVES"), LivesSystem.Instance.Lives);
            nextLifeCounter.text = LivesSystem.GetTimerString(LivesSystem.Instance.TimeUntilNextDelivery());
            buttonRefill.GetComponentInChildren<Text>().text = refillCost.ToString();
        }
    }

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        if(_buttonTag == "close") {
            PopupManager.Instance.Done(this,() => {
                onClose.SafeInvoke();
            });
        }
        else if(_buttonTag == "refill") {
            bool hasCoins = ToscanaBlackboard.Instance.savegame.coins >= refillCost;
            if(hasCoins) {
                ToscanaBlackboard.Instance.savegame.coins -= refillCost;
                LivesSystem.Instance.Lives = LivesSystem.Instance.maxLives;
                OnLivesRefilled.SafeInvoke();
                Analytics.Instance.LogVCTransaction("LivesRefill", new Reward[] { new Reward(Reward.RewardNames.Lives, LivesSystem.Instance.maxLives) }, refillCost);
                PopupManager.Instance.Done(this,() => {
                    onRefill.SafeInvoke();
                });
            }
            else {
                // Nothing is spent and this popup is not closed; the store is opened instead.
                StorePopup.Show();
            }
        }
    }

    public static void Show(Action _onClose = null, Action _onRefill = null) {
        var popup = PopupManager.CreatePopupFromName("Map/LivesPopup").GetComponent<LivesPopup>();
        popup.onClose = _onClose;
        popup.onRefill = _onRefill;

        PopupManager.Instance.Show(popup);
    }

}
