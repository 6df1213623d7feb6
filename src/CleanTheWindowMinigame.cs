/*
 * Window-cleaning minigame. Drags from CleanImage move a cleaning pencil and mark cells of a 3x2
 * grid, and a drag that ends with four or more cells marked completes the game. PrepareToShow
 * renders the camera once with a black clear. StartActivity then sets the clear flags to Nothing,
 * so earlier frames are kept, and subscribes to the drag events.
 */
using UnityEngine;
using DG.Tweening;

public class CleanTheWindowMinigame : MiniGameActivity
{
	public CleanImage cleanImage;
	public Camera cleanCamera;
	public Transform cleanPencil;

	private UIAnimations uiAnimations;

	private const int checkW = 3;
	private const int checkH = 2;
	private bool[,] cleanPortion = new bool[checkW,checkH];

	/// <summary>
	/// True between drags, so the cleaning sound starts only on the first move of each drag.
	/// </summary>
	private bool dragEnded = true;

	public override void PrepareToShow ()
	{
		uiAnimations = GetComponent<UIAnimations>();
		uiAnimations.PlayShowAnimation();
		cleanCamera.enabled = false;
		cleanCamera.clearFlags = CameraClearFlags.SolidColor;
		cleanCamera.backgroundColor = Color.black;
		cleanCamera.Render();
	}

	public override void StartActivity ()
	{
		cleanCamera.clearFlags = CameraClearFlags.Nothing;
		cleanCamera.enabled = true;
		cleanImage.onDrag += OnImageDrag;
		cleanImage.onDragEnd += OnImageDragEnd;
	}

	public override void EndActivity ()
	{
		uiAnimations.PlayHideAnimation();
	}

	protected override void OnSkip ()
	{
		uiAnimations.PlayHideAnimation();
	}

	void OnImageDrag (Vector3 _pos)
	{
		if(dragEnded)
		{
			dragEnded = false;
			SoundManager.Instance.PlayMusic(SoundEvents.WINDOW_CLEAN);
		}

		ShowHint(false);
		cleanPencil.localPosition = _pos;
		// Positions of about -0.5..0.5 are shifted to 0..1 and scaled to a cell index. For
		// example, x 0.1 gives 0.6*3 = 1.8, which is cell 1. The clamp keeps edge values such as
		// 0.5 (which gives 3) inside the grid.
		int x = Mathf.Clamp((int)((_pos.x + 0.5f) * checkW), 0, checkW - 1);
		int y = Mathf.Clamp((int)((_pos.y + 0.5f) * checkH), 0, checkH - 1);
		cleanPortion[x, y] = true;
	}

	void OnImageDragEnd ()
	{
		dragEnded = true;
		int cleanCount = 0;
		foreach(bool cleaned in cleanPortion)
		{
			cleanCount += cleaned ? 1 : 0;
		}
		// cleanCount is an integer, so this means four or more of the six cells.
		if(cleanCount > 3.9f)
		{
			cleanPencil.DOScale(7, 3);
			OnMinigameCompleted();
		}
	}

	public override Transform ItemTransformToHighlight ()
	{
		return cleanImage.transform;
	}
}
