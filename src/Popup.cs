/*
 * Base popup whose state (Hidden, AnimatingIn, Idle, AnimatingOut) is set by PopupManager.
 * AnimateIn adds an Animation component holding the show and hide clips on first use and passes
 * the show clip with speed 1 to DoAfterAnimation. AnimateOut uses the hide clip, or the show clip
 * at speed -1. With no clip it calls _onDone at once. Escape on the idle front popup sends "close"
 * to OnPopupPanelButtonClick, which subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;


public class Popup : MonoBehaviour
{
	public enum State
	{
		Hidden,
		AnimatingIn,
		Idle,
		AnimatingOut
	}

	[HideInInspector] public State state = State.Hidden;
	[HideInInspector] public bool destroyAfterAnim = false;
	public bool closeOnBackgroundClicked = true;

	#region Show/Hide fields

	public UnityEngine.AnimationClip showAnimation;
	public UnityEngine.AnimationClip hideAnimation;

	private Animation animation;

	#endregion

	public bool InBackground
	{
		get { return PopupManager.Instance.frontPopup != this; }
	}

	protected virtual void Update()
	{
		// Escape reacts only on the front popup, only when idle, and only if background closing is
		// allowed.
		if (Input.GetKeyUp(KeyCode.Escape) && this.state == State.Idle && closeOnBackgroundClicked && !InBackground)
		{
			OnPopupPanelButtonClick("close");
		}
	}

	private const string SHOW_ANIM_NAME = "Show";
	private const string HIDE_ANIM_NAME = "Hide";

	public virtual void OnPopupPanelButtonClick(string buttonTag)
	{
	}

	public virtual void AnimateIn(Action _onDone)
	{	
		if (showAnimation == null)
		{
			_onDone();
		}
		else
		{
			// Clips are added once, so later changes to showAnimation or hideAnimation are not
			// picked up.
			if (animation == null)
			{
				animation = gameObject.AddComponent<UnityEngine.Animation>();
				animation.playAutomatically = false;
				animation.AddClip(showAnimation, SHOW_ANIM_NAME);
				if (hideAnimation != null)
				{
					animation.AddClip(hideAnimation, HIDE_ANIM_NAME);
				}
			}

			this.DoAfterAnimation(SHOW_ANIM_NAME, 1f, _onDone);
		}
	}

	public virtual void AnimateOut(Action _onDone)
	{	
		if (animation == null)
		{
			_onDone();
		}
		else if (animation.isPlaying || hideAnimation == null)
		{
			this.DoAfterAnimation(SHOW_ANIM_NAME, -1f, _onDone);
		}
		else
		{
			this.DoAfterAnimation(HIDE_ANIM_NAME, 1f, _onDone);
		}
	}
}
