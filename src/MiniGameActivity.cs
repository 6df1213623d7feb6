/*
 * Base for minigames. Play sets the balloon text and calls StartActivity, and subclasses need
 * PrepareToShow first because their StartActivity uses what it sets up. Subclasses call
 * OnMinigameCompleted, which switches music and raises OnCompleted. ShowHint places a highlight
 * effect, created on first use, on whatever ItemTransformToHighlight returns.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SequencePlayer))]
public abstract class MiniGameActivity : MonoBehaviour
{
	public event Action OnCompleted;

	[HideInInspector]public MiniGamesUI minigamesUI;
	GameObject highlightPrefab;
	protected GameObject HighlightPrefab
	{
		get
		{
			if(highlightPrefab == null)
			{
				// Loaded from Resources on first access and kept for later calls.
				highlightPrefab = Resources.Load<GameObject>("Particles/MinigameHighlightInteractionParticles");
			}

			return highlightPrefab;
		}
	}

	public string initialBaloonTextId;
	Action<bool> onDone;
    public bool canBeSkipped=true;
	GameObject hintEffect;

	public SequencePlayer SequencePlayer{ get; private set;}
	protected virtual void Awake()
	{
		SequencePlayer = gameObject.GetOrAddComponent<SequencePlayer>();
	}

	public void Play()
	{
		minigamesUI.SetBalloonText(initialBaloonTextId);
		StartActivity();
	}

	protected void OnMinigameCompleted()
	{
		SoundManager.Instance.PlayMusic("MapBuilding");
		OnCompleted.SafeInvoke();
	}

	public abstract void PrepareToShow();

	public abstract void StartActivity();

	public virtual void EndActivity()
	{
		
	}

	public void Skip()
	{
		// Inactive children are included, so every particle system object is switched off before
		// the subclass's OnSkip runs.
		ParticleSystem[] props = transform.GetComponentsInChildren<ParticleSystem>(true);
		foreach(ParticleSystem prop in props)
		{
			prop.gameObject.SetActive(false);
		}
		OnSkip();
	}

	protected virtual void OnSkip()
	{
	}

	public virtual void ShowHint(bool _show)
	{
		if (_show)
		{
			if (hintEffect == null)
			{
				hintEffect = Instantiate(HighlightPrefab);
			}
			Transform toHighlight = ItemTransformToHighlight();
			// When there is nothing to highlight, the effect is hidden rather than left where it
			// was.
			if (toHighlight != null)
			{
				hintEffect.transform.PositionOnParent(toHighlight, true);
				hintEffect.transform.localPosition += Vector3.forward * -0.1f;
				hintEffect.SetActive(true);
			}
			else
			{
				hintEffect.SetActive(false);
			}
		}
		else if (hintEffect != null)
		{
			hintEffect.SetActive(false);
		}
	}

	public abstract Transform ItemTransformToHighlight ();
}
