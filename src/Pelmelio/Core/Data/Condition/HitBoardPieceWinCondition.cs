/*
 * Counts down the layers still to be knocked off board pieces of one boardPieceType and reports a
 * win when none are left. The count starts at MinBoardPieceLayerToDestroy in Awake. It drops
 * through a static LayeredBoardPiece event that is subscribed only while the component is enabled.
 * IsValidBoardPiece is the type filter shared by the event handler and GetRandomElementTarget, and
 * subclasses may override it. GetConditionTile lazily creates and caches a hidden sample board
 * piece from the data provider.
 */
using Pelmelio.Core.AssetLocator;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Game;
using Pelmelio.Core.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIDAZO.USECASES;
using Pelmelio.Core.Utils;
using PRIDAZO.USECASES.CORE;

namespace Pelmelio.Core.Data.Condition
{
    public class HitBoardPieceWinCondition : AbstractWinCondition
    {
        public float MinBoardPieceLayerToDestroy = 0;
        public BoardPieceType boardPieceType;
        public Match3BoardPiece cachedBoardPiece = null;
        
        /// <summary>
        /// Counts remaining layers, not destroyed ones, and the handler keeps it from dropping
        /// below 0.
        /// </summary>
        public float CurrentBoardPieceLayersLeft { get; protected set; }

        protected override void Awake()
        {
            base.Awake();
            // A zero minimum starts the count at 0, so Check reports a win straight away.
            CurrentBoardPieceLayersLeft = MinBoardPieceLayerToDestroy;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The event is static, so the matching removal in OnDisable is what stops a disabled
            // or destroyed condition from still being called.
            LayeredBoardPiece.OnBoardPieceLayerDestroyed += HandleOnBoardPieceLayerDestroyed;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            LayeredBoardPiece.OnBoardPieceLayerDestroyed -= HandleOnBoardPieceLayerDestroyed;
        }

        public override float CalculateObjectiveProgress()
        {
            // Uses layers left, so the value falls as play goes on. Example: 3 left of 12 gives
            // 0.25, a fresh condition gives 1, and a zero minimum gives 0.
            float progress = MinBoardPieceLayerToDestroy > 0 ? (float)CurrentBoardPieceLayersLeft / MinBoardPieceLayerToDestroy : 0;
            return progress;
        }
        protected override void UpdateMinimumWinRequirement()
        {
        }
        public override bool Check()
        {
            // Unlike the tile conditions, this Check does not call UpdateMinimumWinRequirement.
            bool win = CurrentBoardPieceLayersLeft <= 0;
            return win;
        }

        public override string GetLevelType(AbstractLoseCondition loseConditions)
        {
            return GetWinCondTypeDescription();
        }

        public override string GetWinCondTypeDescription()
        {
            return string.Format("Destroy {0} Board Pieces of type: {1}", MinBoardPieceLayerToDestroy, boardPieceType.ToString());
        }
        
        public override int GetObjectivesLeft()
        {
            // Truncates the float count, e.g. 2.0 gives 2.
            return (int)CurrentBoardPieceLayersLeft;
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
            // This copies from DestroyBoardPieceLayerWinCondition or HitBoardPieceWinCondition sources.
            if (other != null && other is DestroyBoardPieceLayerWinCondition)
            {
                DestroyBoardPieceLayerWinCondition destroyBoardPiece = (DestroyBoardPieceLayerWinCondition)other;
                this.boardPieceType = destroyBoardPiece.boardPieceType;
                this.CurrentBoardPieceLayersLeft = destroyBoardPiece.CurrentBoardPieceLayersLeft;
                this.MinBoardPieceLayerToDestroy = destroyBoardPiece.MinBoardPieceLayerToDestroy;
            }
            else if (other != null && other is HitBoardPieceWinCondition)
            {
                HitBoardPieceWinCondition hitBoardPiece = (HitBoardPieceWinCondition)other;
                this.boardPieceType = hitBoardPiece.boardPieceType;
                this.CurrentBoardPieceLayersLeft = hitBoardPiece.CurrentBoardPieceLayersLeft;
                this.MinBoardPieceLayerToDestroy = hitBoardPiece.MinBoardPieceLayerToDestroy;
            }
        }
        public override Match3BoardElement GetRandomElementTarget()
        {
            List<Match3BoardElement> candidates = new List<Match3BoardElement>();
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll((piece) =>
            {
                
                // The target returned is the tile resting on a matching piece, not the piece
                // itself.
                if (piece.Tile != null && piece.owner == null && IsValidBoardPiece(piece))
                {
                    candidates.Add (piece.Tile);
                }

            }, true);
            
            if (candidates.Count > 0)
            {
                return candidates[UnityEngine.Random.Range(0, candidates.Count)];
            }

            return null;
        }

        public override Match3BoardElement GetConditionTile()
        {
            if (cachedBoardPiece == null)
            {
                var boardDataProvider = GetComponentInParent<BoardDataProvider>();

                if (boardDataProvider == null)
                {
                    boardDataProvider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider;
                }
                // Built once and cached. On failure it stays null and the next call retries.
                cachedBoardPiece = boardDataProvider.GetBoardPiece<Match3BoardPiece>(boardPieceType);

                if (cachedBoardPiece != null)
                {
                    cachedBoardPiece.name = "BoardPieceWinCondition";
                    cachedBoardPiece.transform.parent = transform;
                    cachedBoardPiece.gameObject.SetActive (false);
                }
                else
                {
                    Debug.LogError("Error trying instantiate Condition Board Piece");
                }
            }
            
            return cachedBoardPiece;
        }

        public override List<Match3BoardElement> GetConditionTiles()
        {
            return new List<Match3BoardElement> { GetConditionTile()};
        }

        private void HandleOnBoardPieceLayerDestroyed(Match3BoardPiece layeredBoardPiece, int layerNum)
        {
            // Events are ignored while the condition is paused, so layers broken then are not
            // counted.
            if (IsPaused == false && IsValidBoardPiece(layeredBoardPiece))
            {
                CurrentBoardPieceLayersLeft--;

                // Keeps extra layer hits from pushing the count below zero.
                if (CurrentBoardPieceLayersLeft < 0)
                {
                    CurrentBoardPieceLayersLeft = 0;
                }

                CheckWin();
            }
        }

        public virtual bool IsValidBoardPiece(Match3BoardPiece piece)
        {
            var isValid = piece != null && piece.boardPieceType == boardPieceType;
            return isValid;
        }
    }
}
