/*
 * Gift minigame. Pieces are dragged off a box, each is brought to the front when grabbed, and
 * drops play no sound. When all pieces are off, it subscribes to button clicks and, half a second
 * later, plays the open-box sound and sends itself a "ClickToOpenBox" click. That click
 * unsubscribes, triggers the Animator's "Open" and completes the game 2.5 seconds later.
 */
using System;
using UnityEngine;

public class GiftMiniGame : DragAndDropMinigame
{
	public GameObject openBoxButton;

	public override void PrepareToShow ()
	{
		base.PrepareToShow ();
		openBoxButton.SetActive(false);
	}

	public override Transform ItemTransformToHighlight ()
	{
		Transform toHighlight = null;
		if(openBoxButton.activeSelf)
		{
			toHighlight = openBoxButton.transform;
		}
		else
		{
			// Walks from the last image to the first and picks the first one still active and
			// enabled, so dropped, hidden pieces are skipped.
			for(int i = 0; i < imagesToDrag.Length; i ++)
			{
				int imgIdx = imagesToDrag.Length - i - 1;
				if(imagesToDrag[imgIdx].isActiveAndEnabled)
				{
					toHighlight = imagesToDrag[imgIdx].transform; 
					break;
				}
			}
		}
		return toHighlight;
	}

	protected override void OnImageDrop (UIDraggableImage _img)
	{
	}

	protected override void OnImageDragBegin (UIDraggableImage _img)
	{
		base.OnImageDragBegin (_img);
		// Moving the piece to the last sibling draws it over the other pieces while it is dragged.
		_img.image.rectTransform.SetAsLastSibling();
		SoundManager.Instance.PlaySound(SoundEvents.MAP_REMOVE_PAPER);
	}

	protected override void OnAllImagesDragged (Action _onDone)
	{
		SubscribeToEvents(true);
		this.DoAfterSeconds(0.5f, () =>
		{
			SoundManager.Instance.PlaySound(SoundEvents.MAP_OPEN_BOX);
			// A null button is passed because the handler reads only the name.
			UIButtonClick_onAnyButtonClick("ClickToOpenBox", null);
		});
	}

	void SubscribeToEvents(bool subscribe)
	{
		if(subscribe)
		{
			UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
		}
		else
		{
			UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
		}
	}

    void UIButtonClick_onAnyButtonClick (string arg1, UIButtonClick arg2)
	{
        if (arg1.Equals("ClickToOpenBox"))
		{
            SubscribeToEvents(false);
            openBoxButton.SetActive(false);
			GetComponent<Animator>().SetTrigger("Open");
			this.DoAfterSeconds(2.5f, OnMinigameCompleted);
		}
	}
}
