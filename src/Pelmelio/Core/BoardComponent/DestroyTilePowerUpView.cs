/*
 * Shows the destroy-tile power-up's sprite. Awake shrinks the sprite to zero scale so it starts
 * hidden. Use runs a coroutine that moves this view onto the board piece selected by the owning
 * touchable power-up, then scales the sprite up to 1 with a bouncing ease and calls the end
 * callback when that tween completes. Init and Select only pass through to the base view.
 */
using System.Collections;
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.PowerUps;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class DestroyTilePowerUpView : PowerUpView
    {
        public GameObject sprite;
        public float animDuration = 1;
        
        void Awake() {
            if (sprite != null) {
                sprite.transform.DOScale(0, 0);
            }
        }

        public override void Init(AbstractPowerUp powerUp = null)
        {
            base.Init(powerUp);
        }

        public override void Select()
        {
            base.Select();
        }
        
        public override void Use(System.Action endCallback = null)
        {
            StartCoroutine(UseAnimation(endCallback));
        }

        private IEnumerator UseAnimation(System.Action endCallback)
        {
            // Needs Init to have set owner to an AbstractTouchablePowerUp whose selectedBoardPiece
            // is already chosen, since both are dereferenced here.
            this.transform.position = ((owner as AbstractTouchablePowerUp).selectedBoardPiece).transform.position;
            if (sprite != null) {
                // The end callback is only invoked from this tween's completion, so when sprite is
                // null no callback is made.
                sprite.transform.DOScale(1, 0.3f).SetEase(Ease.InOutBounce).OnComplete(() =>
                {
                    if (endCallback != null)
                        endCallback();
                });
            }

            yield return null;
        }
    }
}
