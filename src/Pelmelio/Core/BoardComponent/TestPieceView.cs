/*
 * Test view that tints its SpriteRenderer toward HitColor over 0.2 s on each Hit and logs the hit.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using System;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{

    public class TestPieceView : View
    {

        [SerializeField]
        public Color HitColor;
        private Color initialColor;

        private SpriteRenderer viewRenderer;

        public override void Init(object element = null, bool forceInit = false)
        {
            base.Init(element, forceInit);
            // Hit uses viewRenderer, so Init must run first, and the GameObject needs a
            // SpriteRenderer.
            viewRenderer = GetComponent<SpriteRenderer>();
            initialColor = viewRenderer.color;
        }



        public override void Hit(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
        {
            // endCallback fires inside base.Hit, before the tint starts.
            base.Hit(sourceDestroy, useEffect, endCallback);
            Debug.LogError("hit " );

            viewRenderer.DOColor(HitColor, .2f).SetEase(Ease.InBounce);
        }
    }
}
