/*
 * Counts down how many layers of one board piece type and layer number the player still has to
 * destroy. InitComponent sets the counter from MinBoardPieceLayerToDestroy. While enabled, each
 * matching OnBoardPieceLayerDestroyed event lowers the counter by one and calls CheckWin, and
 * Check reports a win once it reaches zero.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
	public class DestroyBoardPieceLayerWinCondition : AbstractWinCondition
	{
		/// <summary>
		/// Hidden board piece fetched once from the board data provider and reused as the display
		/// element for this goal.
		/// </summary>
		protected Match3BoardElement cachedElement;
		public float MinBoardPieceLayerToDestroy;
		[HideInInspector]public BoardPieceType boardPieceType;
		public int layerNum;
        /// <summary>
        /// Kept as a float like the minimum. It starts at the minimum and is clamped so it never
        /// goes below zero.
        /// </summary>
        public float CurrentBoardPieceLayersLeft { get; protected set; }

        public override void InitComponent()
        {
            base.InitComponent();
            CurrentBoardPieceLayersLeft = MinBoardPieceLayerToDestroy;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            LayeredBoardPiece.OnBoardPieceLayerDestroyed += HandleOnBoardPieceLayerDestroyed;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            LayeredBoardPiece.OnBoardPieceLayerDestroyed -= HandleOnBoardPieceLayerDestroyed;
        }

        public override float CalculateObjectiveProgress()
        {
            // Remaining fraction: with a minimum of 8 and 2 layers left this returns 0.25. A
            // minimum of zero or less gives 0.
            float progress = MinBoardPieceLayerToDestroy > 0 ? (float)CurrentBoardPieceLayersLeft / (float)MinBoardPieceLayerToDestroy : 0;
            return progress;
        }

        protected override void UpdateMinimumWinRequirement()
        {
            return;
        }

        public override bool Check()
        {
            bool isWin = CurrentBoardPieceLayersLeft <= 0;
            return isWin;
        }

        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            return GetWinCondTypeDescription();
        }

        public override string GetWinCondTypeDescription()
        {
            return string.Format("Destroy {0} Board Pieces of type: {1}", MinBoardPieceLayerToDestroy, boardPieceType);
        }

        public override int GetObjectivesLeft()
        {
            // The float is truncated toward zero, so 2.5 layers left reports 2.
            return (int)CurrentBoardPieceLayersLeft;
        }

        public override Match3BoardElement GetConditionTile()
        {
            if (cachedElement == null)
            {
                // Fetched only on the first call and hidden at once, so later calls return the
                // same inactive instance.
                var boardDataProvider = GetComponentInParent<BoardDataProvider>();
                if (boardDataProvider == null)
                {
                    boardDataProvider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider;
                }
                cachedElement = boardDataProvider.GetBoardPiece<Match3BoardPiece>(boardPieceType);
                cachedElement.gameObject.SetActive(false);
            }
            return cachedElement;
        }

        public override List<Match3BoardElement> GetConditionTiles()
        {
            return new List<Match3BoardElement>() {GetConditionTile()};
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            if (other != null && other is DestroyBoardPieceLayerWinCondition)
            {
                DestroyBoardPieceLayerWinCondition otherWinCondition = (DestroyBoardPieceLayerWinCondition)other;
                boardPieceType = otherWinCondition.boardPieceType;
                // The current count is copied along with the settings, so the copy continues from
                // the other condition's progress instead of restarting.
                CurrentBoardPieceLayersLeft = otherWinCondition.CurrentBoardPieceLayersLeft;
                layerNum = otherWinCondition.layerNum;
                MinBoardPieceLayerToDestroy = otherWinCondition.MinBoardPieceLayerToDestroy;
            }
        }
        private void HandleOnBoardPieceLayerDestroyed(Match3BoardPiece layeredBoardPiece, int layerNum)
        {
            // Destroy events are ignored while paused, and only pieces that match both type and
            // layer count.
            if (!IsPaused && IsValidBoardPiece(layeredBoardPiece, layerNum))
            {
                CurrentBoardPieceLayersLeft--;
                // Clamping keeps further destructions after the goal is met from driving the
                // counter negative.
                if (CurrentBoardPieceLayersLeft < 0)
                {
                    CurrentBoardPieceLayersLeft = 0;
                }
                CheckWin();
            }
        }

        public virtual bool IsValidBoardPiece(Match3BoardPiece piece, int layerNum)
        {
            // The parameter shadows the field, so this.layerNum is the configured layer and
            // layerNum is the layer just destroyed.
            return piece != null && piece.boardPieceType == boardPieceType && this.layerNum == layerNum;
        }
	}
}
