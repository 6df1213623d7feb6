/*
 * Decides on entering the map whether to show a daily reward popup, and moves to the idle state
 * either way. The schedule is kept in PlayerPrefs as DailyRewardData, which holds the next due
 * time in ticks and how many rewards have been shown. After the first read it is cached in a
 * static field. The popup appears only when no animation graph is running and the timer has run
 * out. Closing the popup schedules the next reward 24 hours ahead, bumps the count, saves and goes
 * to idle.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class MapFSMStateDailyReward : FSM.State {
  const string DailyRewardStoredDataKey = "DailyRewardData";

  [Serializable]
  public class DailyRewardData {

    [JsonProperty("st")]
    public long NextSurfaceUTCTicks { get; set; }

    [JsonProperty("sc")]
    public int SurfacesCount { get; set; }

  }

  #region statics

  public static bool FeatureEnabled {
    get {
      var save = ToscanaBlackboard.Instance.savegame;
      var tweaks = TweaksSystem.Instance;
      // Both gates must pass: the current day must be at least DailyRewardMinChapter (default 0),
      // and the next normal-progression level at least DailyRewardMinLevel (default 12).
      var isEnabled = save.CurrentDay >= tweaks.TryGetIntValue("DailyRewardMinChapter", 0);
      isEnabled = isEnabled && save.GetNextLevel(Savegame.GameContext.NormalProgression) >= tweaks.TryGetIntValue("DailyRewardMinLevel", 12);
      return isEnabled;
    }
  }

  /// <summary>
  /// Returns -1 when the feature is off, 0 when a reward is due, and otherwise the whole seconds
  /// left. For example, a due time 90 minutes ahead gives 5400.
  /// </summary>
  public static long GetTimeToNextSurface() {
    var ret = -1L;
    if (FeatureEnabled) {
      var nextSurfaceTicks = StoredDailyRewardData.NextSurfaceUTCTicks;
      var nowTicks = ToscanaBlackboard.NowLocal.Ticks;
      if (nowTicks < nextSurfaceTicks) {
        ret = (long)new TimeSpan(nextSurfaceTicks - nowTicks).TotalSeconds;
      } else {
        ret = 0;
      }
    }
    return ret;
  }

  private static DailyRewardData storedRDData = null;

  public static DailyRewardData StoredDailyRewardData {
    get {
      if (storedRDData == null) {
        storedRDData = DataStore.LoadFromPlayerPrefs<DailyRewardData>(DailyRewardStoredDataKey);

        if (storedRDData == null) {
          // With nothing saved, the due time is set to now and the count to 0, so the first
          // eligible visit gets a reward at once.
          storedRDData = new DailyRewardData() { NextSurfaceUTCTicks = ToscanaBlackboard.NowLocal.Ticks };
        }
      }
      return storedRDData;
    }
  }

  public static void SaveCurrentData() {
    DataStore.SaveIntoPlayerPrefs(StoredDailyRewardData, DailyRewardStoredDataKey);
  }

  #endregion

  public override void Enter() {
    base.Enter();

    var canPopDailyReward = SceneSingleton<MapFSM>.Instance.animationsSequencePlayer.CurrentGraph == null;
    canPopDailyReward &= GetTimeToNextSurface() == 0;

    if (canPopDailyReward) {
      // The tweak key is one-based, so a count of 2 looks up DailyReward_Reward_3.
      var rewardTweakKey = string.Format("DailyReward_Reward_{0}", StoredDailyRewardData.SurfacesCount + 1);
      var tweak = TweaksSystem.Instance;
      var rewardStr = string.Empty;
      if (!tweak.stringValues.ContainsKey(rewardTweakKey)) {
        // overflow
        StoredDailyRewardData.SurfacesCount = 0;
        rewardStr = TweaksSystem.Instance.TryGetStringValue("DailyReward_Reward_1", "900xCoins");
      } else {
        rewardStr = tweak.stringValues[rewardTweakKey];
      }
      RewardPopup.ShowDaily(rewardStr,
                            () => {
                              StoredDailyRewardData.NextSurfaceUTCTicks = ToscanaBlackboard.NowLocal.AddHours(24).Ticks;
                              StoredDailyRewardData.SurfacesCount++;
                              SaveCurrentData();
                              fsm.ChangeState(SceneSingleton<MapFSM>.Instance.stateIdle);
                            });
    } else {
      fsm.ChangeState(SceneSingleton<MapFSM>.Instance.stateIdle);
    }
  }

}
