/*
 * Asset holding dynamic difficulty settings: an enable flag, default values, per-level ranges and
 * a list of excluded levels. GetConfig initialises lazily and then returns the first range that
 * contains the level. Initialisation runs once per loaded instance, because initialized is not
 * serialized. When no ranges are configured it supplies a single default range covering levels from
 * 0 up, and an empty blacklist when none is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Data {
	[System.Serializable]
	public class DynamicDiffucultyData : ScriptableObject {
		public bool DynamicDifficultyEnabled;

        public static string DYNAMIC_DIFFICULTY_PREFIX = "DynamicDifficulty";

        [System.Serializable]
		public class DDRange {
			/// <summary>
			/// Inclusive bounds; a level matches when fromLevel ≤ level ≤ toLevel.
			/// </summary>
			public int fromLevel;
			public int toLevel;

			/// <summary>
			/// Retry thresholds that feed the by-retries configuration's interpolation.
			/// </summary>
			public int minRetries;
			public int maxRetries;

			// Severity from 0 to 1 related to max and min retries, will change relevant tiles spawn probability.
			public float minSeverity;
			public float maxSeverity;
			// Max +- value added to interpolated % to get change the minSeverity and maxSeverity values.
			public float swingSeverity;

			public override string ToString() {
				return $"[DDRange]\nFromLevel:{fromLevel}\nToLevel:{toLevel}\nMinRetries:{minRetries}\nMaxRetries:{maxRetries}\nMinSeverity:{minSeverity}\nMaxSeverity:{maxSeverity}\nSwingSeverity:{swingSeverity}";
			}
		}

		/// <summary>
		/// Copied into the single range that InitDefaultValues creates.
		/// </summary>
		[SerializeField] public int defaultMinRetries = 2;
		[SerializeField] public int defaultMaxRetries = 15;
		[SerializeField] public float defaultMaxSeverity = 0.5f;
		[SerializeField] public float defaultMinSeverity = 0f;  
		[SerializeField] public float defaultSwingSeverity;

		[SerializeField] public List<DDRange> allRanges;
		[SerializeField] public List<int> levelsBlackList;

		protected bool initialized;

		/// <summary>
		/// forceInit rebuilds the lists even after the first run, discarding any ranges added
		/// since.
		/// </summary>
		private void Initialize(bool forceInit = false, string data = "") {
			if (!initialized || forceInit) {
				if (forceInit || allRanges == null || allRanges.Count == 0) {
					allRanges = new List<DDRange>();
					InitDefaultValues();
				}
				if (forceInit || levelsBlackList == null) {
					levelsBlackList = new List<int>();
				}

				initialized = true;
			}
		}

		protected virtual void InitDefaultValues() {
			DDRange newRange = new DDRange();

			newRange.minRetries = defaultMinRetries;
			newRange.minSeverity = defaultMinSeverity;

			newRange.fromLevel = 0;
			// int.MaxValue makes the default range cover every level from 0 up.
			newRange.toLevel = int.MaxValue;

			newRange.maxRetries = defaultMaxRetries;
			newRange.maxSeverity = defaultMaxSeverity;

			newRange.swingSeverity = defaultSwingSeverity;

			allRanges.Add(newRange);
		}

		protected virtual void DeserializeValues(string data) { }

		protected virtual void SerializaValues() { }

		/// <summary>
		/// A blacklisted level returns null even if a range covers it. Otherwise ranges are checked
		/// in list order, so the earliest of overlapping ranges wins, and null comes back when none
		/// match.
		/// </summary>
		public DDRange GetConfig(int level) {
			Initialize();

			if (levelsBlackList.Contains(level)) {
				return null;
			}

			DDRange ret = null;
			foreach (var item in allRanges) {
				if (level >= item.fromLevel && level <= item.toLevel) {
					ret = item;
					break;
				}
			}

			return ret;
		}
	}
}
