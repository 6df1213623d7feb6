/*
 * Turns a level's retry count into a spawn severity. The count is mapped between the two retry
 * thresholds onto the inherited minSeverity..maxSeverity range, and a random swing is then added.
 * The controller builds one of these per game start from the level's range and reads
 * CalculatedSeverity afterwards. Only int parameters are handled; any other type is out of range
 * with severity 0.
 */
using UnityEngine;

namespace Pelmelio.Core.Data {
	[System.Serializable]
	public class DynamicDifficultyConfigurationByRetries : DynamicDifficultyConfigurationAbstract
	{
		/// <summary>
		/// Retry count that must be exceeded before the configuration applies; it is also the start
		/// of the interpolation.
		/// </summary>
		public int minRetriesThreshold;
		/// <summary>
		/// Retry count at which interpolation reaches maxSeverity; counts above it stay at
		/// maxSeverity before swing.
		/// </summary>
		public int maxRetriesThreshold;


		public DynamicDifficultyConfigurationByRetries() { }

		public DynamicDifficultyConfigurationByRetries(int minRetriesThreshold, float minSeverity, int maxRetriesThreshold, float maxSeverity, float swingSeverity) {
			this.minRetriesThreshold = minRetriesThreshold;
			this.minSeverity = minSeverity;
			this.maxRetriesThreshold = maxRetriesThreshold;
			this.maxSeverity = maxSeverity;
			this.swingSeverity = swingSeverity;
		}

		public override bool IsInRange<T>(T parameter) {
	        if (typeof (T) == typeof (int)) {
				int actualRetries = (int)(object)parameter;
				// Strictly greater: with minRetriesThreshold 2, a count of 2 is out of range and 3
				// is in range.
				return actualRetries > minRetriesThreshold;
			}

			return false;
		}

		protected override float GetInterpolatedSeverity<T>(T retries) {
			if (typeof(T) == typeof(int)) {
				int actualRetries = (int)(object)retries;
				// InverseLerp clamps to 0..1, so counts outside the thresholds give the end
				// severities. Example: min 2, max 15, retries 9 gives t ≈ 0.54, and with
				// severities 0 and 0.5 that is about 0.27.
				float calculatedSeverity = Mathf.Lerp(minSeverity, maxSeverity, Mathf.InverseLerp(minRetriesThreshold, maxRetriesThreshold, actualRetries));
	            float swingSeverity = Random.Range(-1 * this.swingSeverity, this.swingSeverity);
	            // Only the upper bound is capped, so the swing can push the result below
	            // minSeverity.
	            return System.Math.Min(calculatedSeverity + swingSeverity, maxSeverity);
	        }

			return 0f;
		}

		protected override string InRangeLog<T>(T parameter) {
			if (typeof(T) == typeof(int)) {
				return $"{ToString()}: Reached level retries threshold. Actual value {parameter}, min threshold {minRetriesThreshold} ";
			} else {
				return $"{ToString()}: Type mistmach";
			}
		}

		protected override string NotInRangeLog<T>(T parameter) {
			if (typeof(T) == typeof(int)) {
				return $"{ToString()}: Didn't reached level retries threshold. Actual value {parameter}, min threshold {minRetriesThreshold} ";
			} else {
				return $"{ToString()}: Type mistmach";
			}
		}

		protected override string CalculatedSeverityLog() {
			return $"{ToString()}: Calculated severity = {CalculatedSeverity}";
		}
	}
}
