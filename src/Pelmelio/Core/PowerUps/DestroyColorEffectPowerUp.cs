/*
 * Destroys tiles by colour. The tapped tile's colour is recorded and Use is run. InstanceEffect
 * loads the effect asset, gets an instance from the board provider and places it on the chosen
 * piece. It sets the colour when the effect is a colour-destroy effect, passes on the affected
 * ratio and executes it. The finish callback is forwarded once the effect reports completion.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Input;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;

using System;

using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class DestroyColorEffectPowerUp : InstanceEffectPowerUp
    {
        #region Protected properties

        protected TileColorType color;

        #endregion

        #region Public Methods

        public override void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
        {
            base.OnNewBoardPieceSelected(boardPiece, touchInfo);
            Boolean canBeDestroyed = false;
            DefaultTile tileSelected = boardPiece.Tile;
            if (!tileSelected.IsMoving && tileSelected.IsDestructible && !tileSelected.IsDestroying)
            {
                canBeDestroyed = true;
                // The colour is recorded only when the tile can be destroyed; otherwise Use is not
                // called.
                color = tileSelected.TileColor;
            }
            if (canBeDestroyed)
            {
                Use(HandleFinishUsePowerUp);
            }
        }

        protected override void InstanceEffect(Action finishCallback = null)
        {
            effectInstance = AssetPath.Load<AbstractDestroyElementEffect>(this.effect);
            // If the provider returns null, no effect runs and finishCallback is never called.
            AbstractDestroyElementEffect destroyEffect = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetDestroyEffect(this.effectInstance.gameObject);
            if (destroyEffect != null)
            {
                destroyEffect.gameObject.SetActive(true);
                destroyEffect.transform.position = selectedBoardPiece.transform.position;
                destroyEffect.Init(null);
                // Only a colour-destroy effect is given the colour; other effect types run with
                // their own targeting.
                if (destroyEffect is DestroyByColorElementEffect)
                {
                    (destroyEffect as DestroyByColorElementEffect).SetDestroyColor(color,false);
                }
                // Passes the power-up's affectedRatio on to the effect before it executes.
                destroyEffect.affectedRatio = affectedRatio;
                destroyEffect.Execute(selectedBoardPiece, (effectCallback) =>
                {
                    if (finishCallback != null)
                    {
                        finishCallback();
                    }
                });
            }
        }
        #endregion
    }
}
