/*
 * Base for minigames in which every UIDraggableImage child must be dragged and dropped.
 * PrepareToShow gathers the images, inactive ones included, and disables them; StartActivity
 * enables them and hooks their drag events. Each drop adds to the count, then fades or animates
 * the image and hides it. The drop that reaches the total disables all dragging and, after its
 * animation, calls OnAllImagesDragged. The callback given to OnAllImagesDragged completes the
 * minigame. Subclasses adjust the behaviour through OnImageDragBegin, OnImageDrop and
 * AnimateImageDrop.
 */
using System;
using UnityEngine;
using DG.Tweening;

public abstract class DragAndDropMinigame : MiniGameActivity
{
	public int draggedImagesCount{ get; private set; }
	public int imagesToDragCount{ get { return imagesToDrag.Length; } }

	public bool autoFadesWhenDropped = true;
    public AnimationCurve autoFadeCurve;

    public float autoFadeDuration = 0.3f;
	protected UIDraggableImage[] imagesToDrag;

	protected abstract void OnAllImagesDragged(Action _onDone);

	public override void PrepareToShow ()
	{
		imagesToDrag = GetComponentsInChildren<UIDraggableImage>(true);
        EnableDragInteractions(false);
    }

	public override void StartActivity ()
	{
        EnableDragInteractions(true);
		foreach(UIDraggableImage img in imagesToDrag)
		{
			img.OnImageDragBegin += (_img, _event)=>
			{
				OnImageDragBegin(_img);
			};

			img.OnImageDragEnd += (_img, _event)=>
			{
				draggedImagesCount ++;

				// Turning off raycasts stops a dropped image from catching more pointer input
				// while it fades.
				_img.image.raycastTarget = false;
                // Evaluated now and captured, so the callback uses the count at this drop rather
                // than the count when the animation finishes.
                bool gameCompleted = draggedImagesCount >= imagesToDrag.Length;

                if (gameCompleted)
                {
                    EnableDragInteractions(false);
                }

                Action<bool> onDropAnimationComplete = (_gameCompleted) =>
                {
                    _img.gameObject.SetActive(false);
                    if (_gameCompleted)
                    {
                        OnAllImagesDragged(() =>
                        {
                            OnMinigameCompleted();
                        });
                    }
                };

                OnImageDrop(_img);
                if (autoFadesWhenDropped)
                {
                    // When there is a CanvasGroup it is faded instead of the Image, so child
                    // graphics fade too.
                    CanvasGroup canvGroup = _img.GetComponent<CanvasGroup>();
                    if (canvGroup == null)
                    {
                        _img.image.DOFade(0, autoFadeDuration).SetEase(autoFadeCurve).OnComplete(() => onDropAnimationComplete(gameCompleted));
                    }
                    else
                    {
                        canvGroup.DOFade(0, autoFadeDuration).SetEase(autoFadeCurve).OnComplete(() => onDropAnimationComplete(gameCompleted));
                    }
                }
                else
                {
                    // When auto-fade is off, an override of AnimateImageDrop has to call _onDone.
                    // Only then is the image hidden and, on the last drop, the game completed.
                    AnimateImageDrop(img, () => onDropAnimationComplete(gameCompleted));
                }
            };
        }
	}

    /// <summary>
    /// Switches the component on each image. Dragging is locked before the start and after the last
    /// drop.
    /// </summary>
    private void EnableDragInteractions(bool _enable)
    {
        foreach(UIDraggableImage item in imagesToDrag)
        {
            item.enabled = _enable;
        }
    }

	protected virtual void OnImageDragBegin (UIDraggableImage _img)
	{
		
	}

	protected virtual void OnImageDrop (UIDraggableImage _img)
	{
        SoundManager.Instance.PlayMusic("UICustomizableItemPanelOut");
    }

	protected virtual void AnimateImageDrop(UIDraggableImage _img, Action _onDone)
	{
	}
}
