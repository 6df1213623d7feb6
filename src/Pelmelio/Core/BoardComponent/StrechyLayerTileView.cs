/*
 * Layered tile view that shows the owner's Health in an optional TextMesh, refreshing it after
 * base initialization and after each base Hit.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class StrechyLayerTileView : StrechyTileView
    {
        public TextMesh layerText;

        public override void Init(object element, bool forceInit = false)
        {


            base.Init(element, forceInit);
            UpdateHealthText();
        }

        public override void Hit(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
        {

            base.Hit(sourceDestroy, useEffect, endCallback);
            UpdateHealthText();
        }

        void UpdateHealthText()
        {
            if (layerText != null)
            {
                // Casts owner directly to Match3BoardElement, so owner must be one whenever
                // layerText is set.
                layerText.text = ((Pelmelio.Core.BoardElement.Match3BoardElement)owner).Health.ToString();
            }
        }
    }
}
