/*
 * Counts down destructions of one specific element layer. InitComponent loads the counter from
 * MinLayersToDestroy, each matching OnDestroyLayer event outside a pause lowers it and calls
 * CheckWin, and Check succeeds once it is zero.
 */
using Pelmelio.Core.BoardElement;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
	public class DestroyLayerWinCondition : AbstractWinCondition
	{
		public Match3ElementLayer Layer;
		public int MinLayersToDestroy;
        [HideInInspector]
        public int CurrentLayersLeft { get; protected set; }

        public override void InitComponent()
        {
            base.InitComponent();
            CurrentLayersLeft = MinLayersToDestroy;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Match3ElementLayer.OnDestroyLayer += HandleOnDestroyLayer;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Match3ElementLayer.OnDestroyLayer -= HandleOnDestroyLayer;
        }

        public override float CalculateObjectiveProgress()
        {
            // Remaining fraction: a minimum of 5 with 3 layers left gives 0.6. A minimum of zero
            // or less gives 0.
            float progress = MinLayersToDestroy > 0 ? (float)CurrentLayersLeft / (float)MinLayersToDestroy : 0;
            return progress;
        }

        protected override void UpdateMinimumWinRequirement()
        {
            return;
        }

        public override bool Check()
        {
            bool isWin = CurrentLayersLeft <= 0;
            return isWin;
        }

        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            return GetWinCondTypeDescription();
        }

        public override string GetWinCondTypeDescription()
        {
            // Layer must be assigned before this is called, since its name is read here.
            return string.Format("Destroy {0} elements of type: {1}", MinLayersToDestroy, Layer.name);
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            if(other != null && other is DestroyLayerWinCondition)
            {
                DestroyLayerWinCondition otherWinCondition = (DestroyLayerWinCondition)other;
                // The current count is copied too, so the copy resumes from the other condition's
                // progress.
                CurrentLayersLeft = otherWinCondition.CurrentLayersLeft;
                Layer = otherWinCondition.Layer;
                MinLayersToDestroy = otherWinCondition.MinLayersToDestroy;
            }
        }
        protected virtual void HandleOnDestroyLayer(Match3ElementLayer layer)
        {
            if (!IsPaused && IsValidLayer(layer))
            {
                CurrentLayersLeft--;
                if(CurrentLayersLeft < 0)
                {
                    CurrentLayersLeft = 0;
                }
                CheckWin();
            }
        }
        public virtual bool IsValidLayer(Match3ElementLayer layer)
        {
            // A layer counts only when it equals the configured Layer. A null layer never counts.
            return layer != null && layer.Equals(Layer);
        }
    }
}
