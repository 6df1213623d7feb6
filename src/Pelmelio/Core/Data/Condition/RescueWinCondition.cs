/*
 * Wins once CurrentRescues reaches MinRescues. The count is cleared in Awake, copied by InitWith,
 * and read by Check, progress and objectives-left.
 */
using Pelmelio.Core.BoardElement;
using UnityEngine;
namespace Pelmelio.Core.Data.Condition
{
	public class RescueWinCondition: AbstractWinCondition
	{
        public float MinRescues = 3;
        public float CurrentRescues { get; set; }
        protected override void Awake()
        {
            base.Awake();
            CurrentRescues = 0;
        }
        public override bool Check()
        {
            UpdateMinimumWinRequirement();
            bool win = CurrentRescues >= MinRescues;
            Debug.Log("[RescueWinCondition] Check Condition: " + win);
            return win;
        }
        public override float CalculateObjectiveProgress()
        {
            // Example: 1 of 3 gives about 0.33. A zero target gives 0.
            float progress = MinRescues == 0 ? 0 : (float)CurrentRescues / MinRescues;
            return progress;
        }
        protected override void UpdateMinimumWinRequirement()
        {
        }
        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            // Formats the text directly rather than through GetWinCondTypeDescription.
            string type = string.Format("Rescue {0}", MinRescues);
            return type;

        }
        public override int GetObjectivesLeft()
        {
            // The float difference is floored, so 3 - 1.5 gives 1.
            return Mathf.FloorToInt(MinRescues - CurrentRescues);
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            if (other != null && other is RescueWinCondition)
            {
                RescueWinCondition otherWinCondition = (RescueWinCondition)other;
                this.MinRescues = otherWinCondition.MinRescues;
                this.CurrentRescues = otherWinCondition.CurrentRescues;
            }
        }
    }
}
