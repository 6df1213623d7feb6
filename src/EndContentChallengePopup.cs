/*
 * Runs a timed end-of-content challenge: a shuffled set of levels is split among chests, and each
 * chest pays out once shown progress passes its level threshold. Awake reads chest thresholds and
 * reward strings from tweaks and builds a pool of reward slots sized for the largest chest. It
 * also starts a new round when the previous one is finished and its cooldown has run out. Start
 * compares the last animated level with the saved next level and, when they differ, plays the key
 * animation, advances the shown progress and opens a reward popup for a chest just passed.
 * RefreshUI switches between the active view and the cooldown countdown.
 */
using UnityEngine;
using DG.Tweening;
using Pelmelio.Serialization;
using Pelmelio.Core.Data;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using System.Linq;

public class EndContentChallengePopup : Popup {

    public Text progressionText;
    public GameObject rewardItemPrefab;
    public RewardView[] rewardViews;
    public GameObject activePivot;
    public GameObject cooldownPivot;
    public UICountdownText countdown;
    public GameObject rewardPanelPopup;

    public float newKeyAnimationDuration = 1f;

    /// <summary>
    /// Round state: levelsIdxs holds the chosen levels, nextLevel and lastAnimLevel count positions
    /// from 1, and lastAnimLevel above the level count means the round is finished.
    /// </summary>
    private Savegame.EndLevelContentProgressionInfo progressionInfo;
    private Animator progressAnimator;
    /// <summary>
    /// Reusable reward slots cloned in Awake; SelectRewardView fills and shows as many as the
    /// chosen chest needs.
    /// </summary>
    private List<RewardItem> instantiatedRewards = new List<RewardItem>();
    /// <summary>
    /// True while the key and reward sequence started in Start runs; button clicks are ignored
    /// until it clears.
    /// </summary>
    private bool animating;

	[Serializable]
	public class RewardView {
        public CanvasGroup canvas;
		public Text requiredLevelsLabel;
        public PopupButton button;
        public GameObject indicator;

		/// <summary>
		/// Filled in Awake from the chest's tweak string, so it is not set in the inspector.
		/// </summary>
		[HideInInspector]
		public List<Reward> rewards = new List<Reward>();
	}

    private void Awake() {
		progressionInfo = ToscanaBlackboard.Instance.savegame.GetProgressionInfo<Savegame.EndLevelContentProgressionInfo>(Savegame.GameContext.EndLevelContent);
        progressAnimator = activePivot.GetComponent<Animator>();
        // The prefab only serves as the template for the slots created below, so it stays hidden.
        rewardItemPrefab.SetActive(false);

        var tweaks = TweaksSystem.Instance;
        // Fallback reward strings, picked by chest index when the tweak is absent.
        var defaultRewards = new string[] {
            "100xCoins",
            "500xCoins|1xLives",
            "1000xCoins|2xLives|1xHammerPowerUp"
        };

        int maximumRequiredLevels = 0;
        int maximumRewardsPerChest = 0;

        for (int i = 0; i < rewardViews.Length; i++) {
            var rewardView = rewardViews[i];

            // Tweak keys count from 1, so chest index 0 reads EndContentChallenge_Chest1NumLevels;
            // the threshold is kept in the label, which GetCurrentChestIndex parses back.
            var requiredLevels = tweaks.TryGetIntValue($"EndContentChallenge_Chest{i + 1}NumLevels", 1);
            rewardView.requiredLevelsLabel.text = requiredLevels.ToString();
            // The largest threshold sets how many levels a round has.
            maximumRequiredLevels = Math.Max(maximumRequiredLevels, requiredLevels);

            var rewardsStr = tweaks.TryGetStringValue($"EndContentChallenge_Chest{i + 1}Reward", defaultRewards[i]);
            rewardView.rewards.AddRange(Reward.TryParseRewards(rewardsStr));
            maximumRewardsPerChest = Mathf.Max(maximumRewardsPerChest, rewardView.rewards.Count);
        }

        // One slot per reward of the biggest chest, so SelectRewardView can show any chest without
        // creating objects.
        for (int j = 0; j < maximumRewardsPerChest; j++) {
            var reward = rewardItemPrefab.InstantiateOnParent(rewardItemPrefab.transform.parent).GetComponent<RewardItem>();
            instantiatedRewards.Add(reward);
        }

        // A new round is generated only when the old one is finished and endTime has passed; a
        // finished round still in cooldown is left untouched.
        if (progressionInfo.lastAnimLevel > progressionInfo.levelsIdxs.Count) {
            if (progressionInfo.endTime <= ToscanaBlackboard.NowLocal.Ticks) {
                progressionInfo.levelsIdxs.Clear();
                progressionInfo.nextLevel = 1;
                progressionInfo.lastAnimLevel = 1;
                progressionInfo.generationsCount += 1;
                progressionInfo.missionId = Guid.NewGuid().ToString();

                int minLevel = tweaks.TryGetIntValue("EndContentChallenge_MinLevel", 15);

				// Range(min, 101 - min) yields min through 100; with the default 15 that is 86
				// candidates, shuffled and cut to the largest threshold, so thresholds 3, 6 and 10
				// keep ten levels.
				var levelsPool = Enumerable.Range(minLevel, 101 - minLevel).ToArray();
				levelsPool.Shuffle();

				foreach (var levelIdx in levelsPool) {
                    progressionInfo.levelsIdxs.Add(levelIdx);
                    if (progressionInfo.levelsIdxs.Count == maximumRequiredLevels) {
                        break;
                    }
                }

                // Saving here persists the new levels, mission id and generation count before the
                // start event is logged.
                ToscanaBlackboard.Instance.savegame.Save();
                LogEvent("challengeStarted");
            }
        }
    }

    private void Start() {
        // The UI is drawn first with the progress as last animated, before any new progress is
        // played.
        RefreshUI();
        progressionInfo = ToscanaBlackboard.Instance.savegame.GetProgressionInfo<Savegame.EndLevelContentProgressionInfo>(Savegame.GameContext.EndLevelContent);

        // A difference between the two counters means progress that has not been animated yet.
        if (progressionInfo.lastAnimLevel != progressionInfo.nextLevel) {
            animating = true;
            progressAnimator.SetTrigger("Active_Key");
            this.DoAfterSeconds(newKeyAnimationDuration, () => {
                // The chest index is taken before and after advancing lastAnimLevel; a change
                // means a threshold was crossed. With thresholds 3, 6, 10 and lastAnimLevel moving
                // from 3 to 4, the index goes from 0 to 1, so chest 1's rewards are shown.
                var cachedChestIdx = GetCurrentChestIndex();
                progressionInfo.lastAnimLevel = progressionInfo.nextLevel;
                var chestIdx = GetCurrentChestIndex();
                RefreshProgressView();

                // Repaints with the new progress and re-enables the buttons.
                Action done = () => {
                    RefreshUI();
                    animating = false;
                };

                if (chestIdx != cachedChestIdx) {
                    this.DoAfterSeconds(0.25f, () => {
                        var rewards = rewardViews[cachedChestIdx].rewards;
                        RewardPopup.Show(rewards, () => {
                            var rewardInfo = Reward.GetAnalyticsInfo(rewards.ToArray());
                            var analyticsParams = new Dictionary<string, object>(rewardInfo);
                            analyticsParams["rewardName"] = $"Chest_{cachedChestIdx + 1}";
                            LogEvent("challengeRewarded", new Dictionary<string, object> { { "reward", analyticsParams }, { "isTutorial", false } });
                            // When this reward ends the round, endTime is set from the cooldown
                            // tweak (24 hours by default) and saved, which keeps Awake from
                            // starting a new round before then.
                            if (progressionInfo.lastAnimLevel > progressionInfo.levelsIdxs.Count) {
                                progressionInfo.endTime = ToscanaBlackboard.NowLocal.AddHours(TweaksSystem.Instance.TryGetIntValue("EndContentChallenge_CooldownHours", 24)).Ticks;
                                ToscanaBlackboard.Instance.savegame.Save();
                                LogEvent("challengeCompleted");
                            }
                            done();
                        });
                    });
                } else {
                    done();
                }
            });
        }
    }

    /// <summary>
    /// Returns the first chest whose threshold is at least lastAnimLevel, the chest still being
    /// worked towards; with thresholds 3, 6, 10 and lastAnimLevel 4 it returns 1, and past the last
    /// threshold it returns the chest count.
    /// </summary>
    int GetCurrentChestIndex() {
        for (int i = 0; i < rewardViews.Length; i++) {
            var rewardView = rewardViews[i];
            int requiredLevels = int.Parse(rewardView.requiredLevelsLabel.text);
            if (requiredLevels >= progressionInfo.lastAnimLevel) {
                return i;
            }
        }

        return rewardViews.Length;
    }

    void RefreshUI() {

        // Active while some chosen level is still ahead of lastAnimLevel; otherwise the round is
        // done and the countdown to endTime is shown.
        if (progressionInfo.lastAnimLevel <= progressionInfo.levelsIdxs.Count) {
            // Active
            cooldownPivot.SetActive(false);
            activePivot.SetActive(true);

            int chestIdx = GetCurrentChestIndex();
            // Chests before the current one are already earned, so they are dimmed and their
            // buttons disabled.
            DisableRewards(chestIdx);
            SelectRewardView(chestIdx);
            RefreshProgressView();
        } else {
            DisableRewards();

            // Cooldown
            cooldownPivot.SetActive(true);
            activePivot.SetActive(false);
            countdown.Init(progressionInfo.endTime);
        }

    }

    /// <summary>
    /// Dims and disables chests with an index below the limit; the default limit covers all chests,
    /// as used during cooldown.
    /// </summary>
    void DisableRewards(int _limitReward = int.MaxValue) {
        for (int i = 0; i < rewardViews.Length; i++) {
            if (i >= _limitReward) {
                break;
            }

            var rewardView = rewardViews[i];
            rewardView.canvas.alpha = 0.25f;
            rewardView.button.enabled = false;
        }
    }

    /// <summary>
    /// Fills the pooled slots with this chest's rewards, hides the rest and moves the indicator to
    /// this chest; the index must lie within rewardViews.
    /// </summary>
    void SelectRewardView(int _rewardIdx) {
        var rewardView = rewardViews[_rewardIdx];

        for (int i = 0; i < instantiatedRewards.Count; i++) {
            var instantiatedReward = instantiatedRewards[i];

            if (i < rewardView.rewards.Count) {
                instantiatedReward.SetRewardInfo(rewardView.rewards[i]);
                instantiatedReward.gameObject.SetActive(true);
            } else {
                instantiatedReward.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < rewardViews.Length; i++) {
            rewardViews[i].indicator.SetActive(i == _rewardIdx);
        }
    }

    void RefreshProgressView() {
        // Shows completed levels over total, so lastAnimLevel 4 with ten levels reads "3/10".
        progressionText.text = $"{progressionInfo.lastAnimLevel - 1}/{progressionInfo.levelsIdxs.Count}";
    }

    /// <summary>
    /// Hides the inherited LogEvent and adds the mission id, context and a mission name with the
    /// generation count padded to four digits, so 7 gives EndLevelContent_0007; custom keys
    /// clashing with these are dropped.
    /// </summary>
    private new void LogEvent(string _eventName, Dictionary<string, object> _customParams = null) {
        var context = Savegame.GameContext.EndLevelContent.ToString();
        var info = new Dictionary<string, object> {
			{ "missionID", progressionInfo.missionId },
			{ "context", context },
			{ "missionName", $"{context}_{progressionInfo.generationsCount.ToString().PadLeft(4, '0')}" },
		};

        if (_customParams != null) {
            foreach (var keyValuePair in _customParams) {
                if (!info.ContainsKey(keyValuePair.Key)) {
                    info.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }

        Analytics.Instance.Log(_eventName, info);
    }

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        if (animating) {
            return;
        }

        if (_buttonTag == "play") {
            PopupManager.Instance.Done(this, () => {
                MapFSM.Instance.stateIdle.CheckLivesAndShowNextLevel();
            });
        } else if (_buttonTag == "close") {
            PopupManager.Instance.Done(this, () => { });
        } else if (_buttonTag.StartsWith("reward_selected")) {
            // The tag must equal a chest button's id to select that chest.
            int index = Array.FindIndex(rewardViews, rv => rv.button.id == _buttonTag);

            SelectRewardView(index);
        }
    }

    public static void Show() {
        var popup = PopupManager.CreatePopupFromName("Map/EndContentChallengePopup").GetComponent<EndContentChallengePopup>();
        PopupManager.Instance.Show(popup);
    }

}
