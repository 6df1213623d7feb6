/*
 * Tile view that animates a tile on the board: a scale-in on spawn or level show, a squash on tap,
 * animator triggers for falling and state changes, and a staggered destruction sequence. SetupView
 * caches the owner as a Match3BoardElement, and both the show animation and IlluminateBackground
 * rely on that cache, so SetupView must run first.
 */
using System;
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Finder;
using Pelmelio.Core.PowerUps;
using UnityEngine;

public class TC_TileView : TC_View
{
    protected const float TRIGGER_TILE_ANIMATION_ADVANCE_DELAY = 0f;
    /// <summary>
    /// Set only when SetupView finds an owner; the cast throws if the owner is not a
    /// Match3BoardElement.
    /// </summary>
    protected Match3BoardElement ownerElement;
    public Animator destroyAnimator;
    /// <summary>
    /// The end callback fires at 80% of this value, so the default 0.3 gives 0.24 s.
    /// </summary>
    public float destroyDuration = 0.3f;

    [Header("Effects")]
	public GameObject matchEffect;

    /// <summary>
    /// Set by StartMove only when an animator exists and consumed by EndMove, so the landing sound
    /// plays once per fall.
    /// </summary>
    private bool falling;
    
    public override void SetupView()
    {
	    base.SetupView();
	    if (this.owner != null)
	    {
		    ownerElement = (Match3BoardElement)this.owner;
	    }
    }

    public override void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
    {
        // Inactive views, combo matches and power-ups skip the animation and report completion at
        // once.
        if (!this.isActiveAndEnabled || sourceDestroy is MatchRuleComboBase || sourceDestroy is AbstractPowerUp)
        {
	        endCallback.SafeInvoke(this);
            return;
        }

        // Each tile starts after a random 0 to 0.15 s, so tiles destroyed together are staggered.
        this.DoAfterSeconds(UnityEngine.Random.Range(0f, 0.15f), () =>
        {
            AdvanceStateAnim();

            if (this.matchEffect != null)
	        {
		        GameObject matchEffectInstance = this.matchEffect.InstantiateOnParent(this.transform);
		        Destroy(matchEffectInstance, 2f);
	        }

	        Transform localView = this.transform;

            // The dip runs only when no shock-wave tween exists: down to -0.08 over 0.3 s, then
            // back over 0.15 s.
            if (this.shockWaveTween == null)
            {
                Sequence seq = DOTween.Sequence();
                seq.Append(localView.DOLocalMoveY(-0.08f, 0.3f, false));
                seq.Append(localView.DOLocalMoveY(0f, 0.15f, false));
            }

            Vector3 eulerAngles = localView.eulerAngles;
            eulerAngles.z = UnityEngine.Random.Range(-20f, 20f);

            localView.DORotate(eulerAngles, 0.3f, RotateMode.Fast).SetDelay(0.2f);

            TC_DefaultTile tcOwner = owner as TC_DefaultTile;
            // Mirrors TC_DefaultTile: a tile that still counts toward an unfinished destroy-tile
            // objective gets no destroy trigger, while owners that are not TC_DefaultTile always
            // get it when useEffect is set.
            if (useEffect && (tcOwner == null || tcOwner.ShouldUseDestructionEffect()))
            {
	            this.DoAfterSeconds(TRIGGER_TILE_ANIMATION_ADVANCE_DELAY, () =>
	            {
		            if (this.destroyAnimator != null)
		            {
			            destroyAnimator.SetTrigger("Destroy");
		            }
	            });
            }
            

            // Completion is reported before the dip and tilt finish: with the defaults, 0.24 s
            // after the stagger, while the tilt ends at 0.5 s.
            this.DoAfterSeconds(this.destroyDuration * 0.8f, () => {
	            endCallback.SafeInvoke(this);
			});
        });

    }

    public override void PlaySpawnAnimation()
    {
        this.transform.localScale = Vector3.zero;

        Sequence seq = DOTween.Sequence();
        seq.Append(this.transform.DOScale(Vector3.one, 0.15f));
        seq.Append(this.transform.DOPunchScale(Vector3.one * 0.35f, 0.2f, 1, 0.5f));
        seq.Play();
    }

    public override void PlayShowAnimation()
    {
        this.transform.localScale = Vector3.zero;

        int row = ((ownerElement as DefaultTile).BoardPiece).BoardPosition.row;
        int col = ((ownerElement as DefaultTile).BoardPiece).BoardPosition.col;

        float rowColDelay = 0.04f;
        
        Sequence seq = DOTween.Sequence();
        
        // Tiles appear in a diagonal wave: row 2, col 3 waits 0.1 + 0.04 × 5 = 0.3 s.
        seq.AppendInterval(0.1f + (rowColDelay * (row + col)));
        seq.Append(this.transform.DOScale(Vector3.one, 0.15f));
        seq.Append(this.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 1, 0.5f));
        seq.Play();
    }

    public void IlluminateBackground(bool illuminate, bool temporal = false)
    {
        if (this.ownerElement is DefaultTile && (this.ownerElement as DefaultTile).BoardPiece != null && (this.ownerElement as DefaultTile).BoardPiece is TC_DefaultBoardPiece)
        {
            // Only three combinations act: on, off, and the temporary destroyed background;
            // illuminate false with temporal true does nothing.
            if (illuminate && !temporal)
                ((this.ownerElement as DefaultTile).BoardPiece as TC_DefaultBoardPiece).TurnOnObjective();
            else if (!illuminate && !temporal)
                ((this.ownerElement as DefaultTile).BoardPiece as TC_DefaultBoardPiece).TurnOffObjective();
            else if (illuminate && temporal)
                ((this.ownerElement as DefaultTile).BoardPiece as TC_DefaultBoardPiece).TurnTileDestroyedBackground();
        }
    }

    public override void PlayTapAnimation()
    {
        this.transform.DOPunchScale(Vector3.one * -0.1f, 0.2f, 1, 0.5f);
    }

    public void GoToIdleState()
    {
        if(this.animator != null)
        {
            this.animator.SetTrigger("GoToIdle");
        }
    }

    public override void StartMove()
    {
	    if (this.animator != null)
	    {
		    falling = true;
		    this.animator.SetTrigger("StartGravity");
	    }
    }

    public override void EndMove()
    {
	    // Without a preceding StartMove, neither the sound nor the trigger fires.
	    if (this.animator != null && falling)
        {
            falling = false;
            SoundManager.Instance.PlaySound(SoundEvents.TILE_FALL);
			this.animator.SetTrigger("FinishGravity");
        }
    }

    public void AdvanceStateAnim()
    {
        if (this.animator != null)
        {
            this.animator.SetTrigger("Advance");
        }
    }
}
