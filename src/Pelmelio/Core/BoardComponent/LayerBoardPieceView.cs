/*
 * Sprite view for a layered board piece: it shows the owner's Health in an optional text mesh and
 * tints the sprite on hits and destruction.
 */
using UnityEngine;
using System;
using Pelmelio.Core.BoardElement;
using DG.Tweening;

namespace Pelmelio.Core.BoardComponent
{
	public class LayerBoardPieceView : View
	{

		public TextMesh layerText;

		[SerializeField]
		public Color HitColor;
		public Color DestroyedColor = Color.black;

		private Color initialColor;
		private SpriteRenderer viewRenderer;
		#region Init

		public override void Init(object element = null, bool forceInit = false)
		{
			base.Init(element, forceInit);
			viewRenderer = GetComponent<SpriteRenderer>();
			// The colour captured here is what a hit flash returns to, so Init must run before
			// Hit.
			initialColor = viewRenderer.color;
			UpdateHealthText();
		}

		#endregion
		
		public override void Hit(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
		{
			base.Hit(sourceDestroy, useEffect, endCallback);
			// The tint returns to the starting colour once it completes.
			viewRenderer.DOKill();
			viewRenderer.DOColor(HitColor, 0.2f).SetEase(Ease.InBounce).OnComplete(() => viewRenderer.DOColor(initialColor, 0.2f));
			UpdateHealthText();
		}

		public override void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
		{
			base.DestroyView(sourceDestroy, useEffect, endCallback);
			// Killing running tweens first stops a pending hit flash from restoring initialColor
			// over the destroyed tint.
			viewRenderer.DOKill();
			viewRenderer.DOColor(DestroyedColor, 0.2f).SetEase(Ease.InBounce);
			UpdateHealthText();
			// Raised right away, without waiting for the 0.2 second tint.
			RaiseOnDestroyViewFinished();
		}

		private void UpdateHealthText()
		{
			if(layerText != null) layerText.text = (owner as Match3BoardElement).Health.ToString();
		}
	}
}
