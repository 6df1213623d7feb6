/*
 * A touch power-up that, when a tapped board piece holds a tile that is not moving, is
 * destructible and is not already being destroyed, loads the configured destroy-effect asset,
 * takes a matching effect from the board's provider, places it on that piece and runs it. Select
 * switches input from tiles to the board, and Cancel and Deselect switch it back. Use hands
 * base.Use a callback that runs InstanceEffect with the caller's callback. When the effect reports
 * completion, the power-ups controller is told to finish this power-up by id.
 */
using System;
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class InstanceEffectPowerUp : AbstractTouchablePowerUp
    {
        [AssetPath.Attribute(typeof(AbstractDestroyElementEffect))]
        public string effect;
        public int affectedRatio;
        protected AbstractDestroyElementEffect effectInstance;

        #region Life-Cycle
        public override void Init()
        {
            base.Init();
        }

        public override void Cancel()
        {
            base.Cancel();
            ChangeInputsToTiles();
        }

        public override void Deselect()
        {
            base.Deselect();
            ChangeInputsToTiles();
        }

        public override void Select()
        {
            base.Select();
            ChangeInputsToBoard();
        }

        public override void Use(Action finishCallback = null)
        {
            base.Use(() => InstanceEffect(finishCallback));
        }

        public override void Finish()
        {
            base.Finish();
        }
        #endregion
        #region PowerUps functionality
        public override void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
        {
            base.OnNewBoardPieceSelected(boardPiece, touchInfo);
            bool validSelection = false;
            DefaultTile tile = boardPiece.Tile;

            // Only a still, destructible tile that is not already being destroyed starts the
            // power-up; any other tap does nothing here.
            if (!tile.IsMoving && tile.IsDestructible && !tile.IsDestroying)
            {
                validSelection = true;
            }

            if (validSelection)
            {
                // HandleFinishUsePowerUp is the callback run once the effect reports that it has
                // ended.
                Use(HandleFinishUsePowerUp);
            }
        }

        protected void HandleFinishUsePowerUp()
        {
            Singleton<ControllerManager>.Instance.GetController<PowerUpsController>().FinishPowerUp(id);
        }
        #endregion
        #region Effects
        protected virtual void InstanceEffect(Action finishCallback = null)
        {
            effectInstance = AssetPath.Load<AbstractDestroyElementEffect>(effect);
            // The effect that runs is the one the provider returns for the loaded asset's game
            // object, not the loaded asset itself.
            AbstractDestroyElementEffect destroyEffect = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetDestroyEffect(
                effectInstance.gameObject);

            // If the provider returns null, no effect runs and finishCallback is never called.
            if (destroyEffect != null)
            {
                destroyEffect.gameObject.SetActive(true);
                destroyEffect.transform.position = selectedBoardPiece.transform.position;
                destroyEffect.Init(null);
                destroyEffect.affectedRatio = affectedRatio;
                destroyEffect.Execute(selectedBoardPiece, (effectCallback) =>
                {
                    if (finishCallback != null)
                    {
                        finishCallback.Invoke();
                    }
                });

            }
        }
         
        #endregion
    }
}
