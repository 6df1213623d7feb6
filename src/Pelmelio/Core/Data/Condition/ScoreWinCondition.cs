/*
 * Wins once CurrentScore reaches MinScore. The score comes in through its public setter or
 * InitWith, and it is compared in Check and turned into a progress fraction.
 */
using Pelmelio.Core.BoardElement;
using UnityEngine;
namespace Pelmelio.Core.Data.Condition
{
    public class ScoreWinCondition : AbstractWinCondition
    {
        public float MinScore = 100;

        public float CurrentScore { get; set; }

        public override bool Check()
        {
            UpdateMinimumWinRequirement();
            // A MinScore of 0 counts as won at once.
            bool win = CurrentScore >= MinScore;
            return win;
        }
        public override float CalculateObjectiveProgress()
        {
            // Example: 50 of 100 gives 0.5. The value is not capped at 1, and a zero target gives
            // 0.
            float progress = MinScore == 0 ? 0 : (float)CurrentScore / MinScore;
            return progress;
        }
        protected override void UpdateMinimumWinRequirement()
        {
        }
        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            string type = GetWinCondTypeDescription();
            return type;

        }
        public override string GetWinCondTypeDescription()
        {
            return string.Format("Get {0} points", MinScore);
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            if (other != null && other is ScoreWinCondition)
            {
                ScoreWinCondition otherWinCondition = (ScoreWinCondition)other;
                this.MinScore = otherWinCondition.MinScore;
                // The score is copied too, so progress carries over.
                this.CurrentScore = otherWinCondition.CurrentScore;
            }
        }
    }
}
