/*
 * Shows a list of rewards and awards them when Collect is pressed, then saves and runs the
 * callback. Items are cloned from a hidden template into layout groups; only the first group
 * starts visible, and further groups are switched on as grid groups fill. ShowDaily parses a
 * reward string into the daily variant, while Show displays a list handed in by the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

public class RewardPopup : Popup {
    public LayoutGroup[] layoutGroups;
    public GameObject rewardItemPrefab;

    Action onDone;
    List<Reward> rewards = new List<Reward>();

    public int maxRewarsPerLine = int.MaxValue;
    
    void Awake() {
        // With no groups assigned, the layout group holding the template is used.
        if (layoutGroups.Length == 0) {
            layoutGroups = new LayoutGroup[] { rewardItemPrefab.transform.GetComponentInParent<LayoutGroup>() };
        }
        
        for (int i = 1; i < layoutGroups.Length; i++) {
            layoutGroups[i].gameObject.SetActive(false);
        }
        rewardItemPrefab.SetActive(false);
    }

    void Start() {
        int idx = 0;
        int itemsAdded = 0;
        foreach (var reward in rewards) {

            var rewardItem = rewardItemPrefab.InstantiateOnParent(layoutGroups[idx].transform).GetComponent<RewardItem>();
            rewardItem.SetRewardInfo(reward);
            rewardItem.gameObject.SetActive(true);
            itemsAdded++;
            
            var grid = layoutGroups[idx] as GridLayoutGroup;
            // A grid group is full at constraintCount items; the next group opens only if one
            // exists and rewards remain. Two grids of 3 with five rewards give 3 and 2; with no
            // spare group, further items stay in the last one, and non-grid groups never switch.
            if (grid != null && itemsAdded == grid.constraintCount) {
                var newIdx = idx + 1;
                if (newIdx < layoutGroups.Length && reward != rewards.Last()) {
                    idx = newIdx;
                    itemsAdded = 0;
                    layoutGroups[idx].gameObject.SetActive(true);
                }
            }
            
        }
    }

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        if(_buttonTag == "collect") {
            PopupManager.Instance.Done(this, () => {
                foreach (var reward in rewards) {
                    reward.Award();
                }
                var savegame = ToscanaBlackboard.Instance.savegame;
                savegame.Save();
                onDone.SafeInvoke();
            });
        }
    }

    public static void ShowDaily(string _rewardsStr, Action _onDone) {
        var popup = PopupManager.CreatePopupFromName("Map/DailyRewardPopup").GetComponent<RewardPopup>();
        popup.onDone = _onDone;
        popup.rewards.AddRange(Reward.TryParseRewards(_rewardsStr));

        PopupManager.Instance.Show(popup);
    }

    public static void Show(List<Reward> _rewards, Action _onDone) {
        var popup = PopupManager.CreatePopupFromName("Map/RewardPopup").GetComponent<RewardPopup>();
        popup.onDone = _onDone;
        // The caller's list is used directly rather than copied.
        popup.rewards = _rewards;

        PopupManager.Instance.Show(popup, true);
    }
}
