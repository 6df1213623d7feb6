/*
 * On each game start, records one more retry for the current level in PlayerPrefs and turns the
 * retry count into a severity using the level's configured range. It then raises the spawn
 * probability of the colours the win condition needs and lowers the others. When the win extra
 * action starts, the board goes back to its default probabilities. SetData must come before
 * InitializeController, which reads data, resolves currentRange and only then subscribes to
 * events. The static CurrentSeverity is shared with other code through IsActive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using UnityEngine;

using Pelmelio.Core.Controller;
using Pelmelio.Core.Utils;

namespace Pelmelio.Core.Data {
	public class DynamicDifficultyController : AbstractController
	{
		/// <summary>
		/// Formatted with the chapter, so each chapter stores a single record for one level.
		/// Playing a different level in the same chapter overwrites it.
		/// </summary>
		public static string RETRIES_LEVEL_INFO_KEY = "RetriesLevelInfo{0}";

		[Serializable]
		public class RetriesLevelInfo
		{
			public int currentLevel;
			public int nRetries;
		}

		/// <summary>
		/// -1 means no severity has been computed. It is only written when a configuration exists
		/// and is never reset here, so it keeps the last level's value.
		/// </summary>
		public static float CurrentSeverity = -1f;
		public DynamicDiffucultyData data;

		public DynamicDifficultyConfigurationAbstract currentConfiguration { get; private set; }
		protected DynamicDiffucultyData.DDRange currentRange;
		/// <summary>
		/// Filled by ActiveDynamicDifficultyData. SetDifficultyConfiguration reads it, so it must
		/// be filled first.
		/// </summary>
		protected List<DefaultTile> relevantTileColors;

		private void SusbcribeEvents() {
			Match3BoardGameLogic.OnStartGame += Match3BoardGameLogic_OnStartGame;
			WinExtraAction.OnStartWinExtraAction += Match3BoardGameLogic_OnWinFinished;
		}

		private void UnsubscribeEvents() {
			Match3BoardGameLogic.OnStartGame -= Match3BoardGameLogic_OnStartGame;
			WinExtraAction.OnStartWinExtraAction -= Match3BoardGameLogic_OnWinFinished;
		}

		/// <summary>
		/// Removing handlers that were never added does nothing, so this is harmless if
		/// InitializeController never ran.
		/// </summary>
		protected override void OnDestroy() {
			UnsubscribeEvents();
		}

		public void ActiveDynamicDifficultyData() {
			relevantTileColors = GetRelevantTileColorsInBoard();
		}

		public void SetDifficultyConfiguration() {
			if (!IsValid()) {
				Debug.Log($"[Dynamic Difficulty] Configuration is disabled.");
				return;
			}

			DynamicDifficultyConfigurationByRetries levelDifficultyConfiguration = GetLevelDifficultyConfiguration();
			if (levelDifficultyConfiguration != null) {
				// On the first start of a level AddLevelRetry has just stored 0, so the count is
				// 0, the second start gives 1, and so on.
				int nRetries = GetLevelRetries() == null ? 0 : GetLevelRetries().nRetries;
				levelDifficultyConfiguration.CalculateSeverity(nRetries);
				CurrentSeverity = levelDifficultyConfiguration.CalculatedSeverity;
			}

			var configurations = new List<DynamicDifficultyConfigurationAbstract>
			{
				levelDifficultyConfiguration
			};
			configurations.RemoveAll(c => c == null);
			// Clean configuration if there are no applicable values, for example retries low 
			// threshold wasn't reached.
			configurations.RemoveAll(c => c.CalculatedSeverity == -1f);
			// Highest severity first, so if several configurations are listed the strongest one is
			// applied.
			configurations = configurations.OrderByDescending(c => c.CalculatedSeverity).ToList();

			if (configurations.Count > 0 && configurations[0] != null) {
				currentConfiguration = configurations[0];
				Debug.Log("[Dynamic Difficulty] Appying configuration: " + configurations[0].ToString() + " with severity " + configurations[0].CalculatedSeverity);

				// A null result means no skew is possible, and the board keeps its current
				// probabilities.
				var modifiedTileProbabilities = CalculateBestColorCandidates(relevantTileColors, configurations[0].CalculatedSeverity);

				if (modifiedTileProbabilities != null) {
					ModifySpawnProbability(modifiedTileProbabilities);
				}
			}
			else {
				Debug.Log($"[Dynamic Difficulty] There is no configurations that reached the min threshold.");
			}
		}

		public bool IsActive() {
			// Both a severity of 0 and the unset value -1 count as inactive.
			return IsValid() && CurrentSeverity > 0f;
		}

		public void SetData(DynamicDiffucultyData newData) {
			data = newData;
		}

		public override void InitializeController() {
			// A null range, from a blacklisted level or from no matching range, makes IsValid
			// false and turns the feature off for this level.
			currentRange = data.GetConfig(LevelManager.Instance.CurrentLevel);
			initialized = true;
			SusbcribeEvents();
		}

		private bool IsValid() {
			return data.DynamicDifficultyEnabled && currentRange != null;
		}

		private void Match3BoardGameLogic_OnWinFinished(WinExtraAction winExtraAction) {
			if (Match3BoardGameLogic.Instance.CurrentBoardData.ProbabilisticBoardController != null) {
				Debug.Log("[Dynamic Difficulty] Win game, spawn probability modified to default values.");
				Match3BoardGameLogic.Instance.CurrentBoardData.ProbabilisticBoardController.DisableCustomColorProbability();
			}
		}

		/// <summary>
		/// The order matters: tiles are gathered, then the retry is stored before it is read, then
		/// probabilities are applied using those tiles.
		/// </summary>
		private void Match3BoardGameLogic_OnStartGame() {
			ActiveDynamicDifficultyData();
			AddLevelRetry();
			SetDifficultyConfiguration();
		}

		private DynamicDifficultyConfigurationByRetries GetLevelDifficultyConfiguration() {
			return new DynamicDifficultyConfigurationByRetries(currentRange.minRetries, currentRange.minSeverity, currentRange.maxRetries, currentRange.maxSeverity, currentRange.swingSeverity);
		}

		/// <summary>
		/// -1 selects the current level. The same -1 is passed on to GetLevelRetries, which
		/// resolves it the same way.
		/// </summary>
		private void AddLevelRetry(int levelIndex = -1) {
			int currentLevel = levelIndex == -1 ? LevelManager.Instance.CurrentLevel : levelIndex;

			RetriesLevelInfo retriesLevelInfo = GetLevelRetries(levelIndex);

			if (retriesLevelInfo != null) {
				retriesLevelInfo.nRetries++;
			}
			else {
				retriesLevelInfo = new RetriesLevelInfo();
				retriesLevelInfo.currentLevel = currentLevel;
				retriesLevelInfo.nRetries = 0;
			}
			PlayerPrefs.SetString(string.Format(RETRIES_LEVEL_INFO_KEY, LevelManager.Instance.CurrentChapter), JsonUtility.ToJson(retriesLevelInfo));
		}

		private RetriesLevelInfo GetLevelRetries(int levelIndex = -1) {
			int currentLevel = levelIndex == -1 ? LevelManager.Instance.CurrentLevel : levelIndex;

			// Only one record exists per chapter, so a record for a different level counts as
			// none.
			string retriesLevelInfoStr = PlayerPrefs.GetString(string.Format(RETRIES_LEVEL_INFO_KEY, LevelManager.Instance.CurrentChapter));

			if (!string.IsNullOrEmpty(retriesLevelInfoStr)) {
				RetriesLevelInfo retriesLevelInfo = JsonUtility.FromJson<RetriesLevelInfo>(retriesLevelInfoStr);
				if (retriesLevelInfo.currentLevel == currentLevel) {
					return retriesLevelInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns an empty list when there is no win condition. In that case no relevant colours
		/// are known and the random padding below chooses them.
		/// </summary>
		private List<DefaultTile> GetRelevantTileColorsInBoard() {
			if (Match3BoardGameLogic.Instance.CurrentWinCondition == null) {
				Debug.LogError("[DynamicDifficultyController] NULL WIN CONDITION");
				return new List<DefaultTile>();
			}

			List<DefaultTile> relevantColorTileData = new List<DefaultTile>();
			List<Match3BoardElement> conditionTiles = new List<Match3BoardElement>();

			conditionTiles = Match3BoardGameLogic.Instance.CurrentWinCondition.GetConditionTiles();

			if (conditionTiles != null) {
				foreach (var relevantTile in conditionTiles) {
					relevantColorTileData.Add(relevantTile as DefaultTile);
				}
			}

			return relevantColorTileData;
		}

		/// <summary>
		/// Builds a palette-index-to-probability map. Every available colour starts at 1/n. The set
		/// of needed colours is padded to at least two, then each needed colour gains severity/k
		/// and each other colour loses severity/(n−k), so the total stays 1. Example: n 5, one
		/// needed colour padded to 2, severity 0.3: needed colours get 0.35 each and the other
		/// three get 0.1 each.
		/// </summary>
		private Dictionary<int, float> CalculateBestColorCandidates( List<DefaultTile> relevantColorTileData, float interpolatedSeverity) {
			BoardDataProvider provider = Match3BoardGameLogic.Instance.CurrentBoardData.Provider;
			int nColors = provider.GetAvailableColors().Count;


			//  Remove repeated tiles so it counts only how many variations of relevant colors to clear there are
			var relevantColorTileList = relevantColorTileData
			.GroupBy(t => t.TileColor)
			.Select(g => g.First())
			.ToList();

			// A collection is made up of tiles of the same color
			List<TileColorType> differentRelevantTileColors = relevantColorTileData
			.Select(t => t.TileColor)
			.Distinct()
			.ToList();

			// When every available colour is already needed there is nothing to lower, so null is
			// returned.
			if (relevantColorTileList.Count < nColors) {

				Dictionary<int, float> allProbabilityModifications = new Dictionary<int, float>();

				// By default all the colors have the same spawn probability.
				float initialSpawnProbability = 1f / nColors;
				for (int i = 0; i < provider.GetAvailableColors().Count; i++) {
					int paletteIndex = provider.GetIndexForColor(provider.GetAvailableColors()[i]);
					allProbabilityModifications.Add(paletteIndex, initialSpawnProbability);
				}

				// We select colors randomly until we have two different colors to complete along the relevant colors.
				while (differentRelevantTileColors.Count < 2) {
					// Picks a random available colour that is not yet in the set and adds it,
					// until two colours are needed.
					var exclude = differentRelevantTileColors;
					var indexsRange = Enumerable.Range(0, nColors).Where(i => !exclude.Contains(provider.GetAvailableColors()[i])).ToList();

					System.Random random = new System.Random();
					int randomIndex = random.Next(0, indexsRange.Count);
					differentRelevantTileColors.Add(provider.GetAvailableColors()[indexsRange.ElementAt(randomIndex)]);
				}

				// Capped at the combined starting share of the other colours, so none of them can
				// drop below zero. With the example above the cap is 0.2 × 3 = 0.6.
				float difficultyIncrease = Mathf.Clamp(interpolatedSeverity, 0f, (initialSpawnProbability * (nColors - differentRelevantTileColors.Count)));

				// With severity = 0, min spawn probability of relevant = initialSpawnProbability.

				float relevantSpawnProbabilityDifficultyBonus = difficultyIncrease / differentRelevantTileColors.Count;
				float irrelevantSpawnProbabilityDifficultyBonus = difficultyIncrease / (nColors - differentRelevantTileColors.Count);			

				Dictionary<int, float> finalProbabilityModifications = new Dictionary<int, float>();

				foreach (var paletteColor in allProbabilityModifications) {
					// Palette keys are converted back to colours to test whether they are needed.
					if (differentRelevantTileColors.Contains(provider.GetColorForIndex(paletteColor.Key))) {
						finalProbabilityModifications.Add(paletteColor.Key, allProbabilityModifications[paletteColor.Key] + relevantSpawnProbabilityDifficultyBonus);
					} else {
						finalProbabilityModifications.Add(paletteColor.Key, allProbabilityModifications[paletteColor.Key] - irrelevantSpawnProbabilityDifficultyBonus);
					}
				}

				allProbabilityModifications = finalProbabilityModifications;

				return allProbabilityModifications;
			} else {
				Debug.Log("[Dynamic Difficulty] Can't apply dynamic difficulty algorithm.");
				return null;
			}
		}

		/// <summary>
		/// Does nothing when the board has no probabilistic controller.
		/// </summary>
		private void ModifySpawnProbability(Dictionary<int, float> spawnProbabilities) {
			ProbabilisticBoardController probCtrl = Match3BoardGameLogic.Instance.CurrentBoardData.ProbabilisticBoardController;

			if (probCtrl != null) {
				probCtrl.SetCustomColorProbability(spawnProbabilities);
				Debug.Log("[Dynamic Difficulty] Spawn probability modified to:");
				foreach (var item in spawnProbabilities) {
					Debug.Log("[Dynamic Difficulty] Index: " + item.Key + " - Color: " + Match3BoardGameLogic.Instance.CurrentBoardData.Provider.GetColorForIndex(item.Key) + " = " + item.Value);
				}
	        }
	    }
	}
}
