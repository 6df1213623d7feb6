/*
 * Newspapers are dragged one at a time. The base StartActivity enables every image, then all
 * stacked ones are disabled again and only the popped one is re-enabled; each drop enables the
 * next. Completion is passed straight through _onDone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewspaperStackMinigame : DragAndDropMinigame
{
	public Image picture;
	public GameObject newspaperStack;

	UIDraggableImage currentNewspaper;
	Stack<UIDraggableImage> pendingNewspapers;

	public override void PrepareToShow ()
	{
		base.PrepareToShow ();
		// The constructor pushes in array order, so the last child found is popped, and dragged,
		// first.
		pendingNewspapers = new Stack<UIDraggableImage>(newspaperStack.GetComponentsInChildren<UIDraggableImage>());
	}

	public override void StartActivity ()
	{
		base.StartActivity();
		foreach(UIDraggableImage img in pendingNewspapers)
		{
			img.enabled = false;
		}
		EnableNextNewsPaper();
	}

	void EnableNextNewsPaper()
	{
		if(pendingNewspapers.Count > 0)
		{
			currentNewspaper = pendingNewspapers.Pop();
			currentNewspaper.enabled = true;
		}
	}

	protected override void OnImageDrop (UIDraggableImage _img)
	{
		base.OnImageDrop (_img);
		EnableNextNewsPaper();
	}

	protected override void OnAllImagesDragged (System.Action _onDone) { _onDone(); }

	public override Transform ItemTransformToHighlight ()
	{
		// After the last drop this is still the final newspaper, which by then is hidden.
		return currentNewspaper.transform;
	}

	protected override void OnImageDragBegin (UIDraggableImage _img)
	{
		base.OnImageDragBegin (_img);
		SoundManager.Instance.PlayMusic(SoundEvents.DRAG_PAPER);
	}
}
