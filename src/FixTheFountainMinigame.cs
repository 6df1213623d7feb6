/*
 * Leak-fixing minigame. Each child of leaksParent is a leak with "Fixed" and "Broken" children and
 * a UIButtonClick. PrepareToShow resets every leak to broken and the count to zero. After
 * StartActivity, a click whose name starts with "Leak" fixes the clicked leak. Once all leaks are
 * fixed, the game unsubscribes from the global click event and completes.
 */
using System.Collections.Generic;
using UnityEngine;

public class FixTheFountainMinigame : MiniGameActivity
{
	public GameObject leaksParent;

	private int fixedLeaks;
	private List<GameObject> leaks;

	public override void PrepareToShow ()
	{
		SoundManager.Instance.PlaySound(SoundEvents.PIPE_LEAK_START);
		leaks = new List<GameObject>();
		fixedLeaks = 0;
		foreach(Transform leak in leaksParent.transform)
		{
			leaks.Add(leak.gameObject);
			// With fix false, the leak shows Broken and its click is re-enabled, and fixedLeaks is
			// left unchanged.
			FixLeak(leaks.Count - 1, false);
		}
	}

	public override void StartActivity ()
	{
		SubscribeToEvents(true);
	}

	void CheckComplete()
	{
		// fixedLeaks rises only through real fixes after the reset in PrepareToShow, so equality
		// means every leak was fixed once.
		if(fixedLeaks == leaks.Count)
		{
			SoundManager.Instance.PlaySound(SoundEvents.PIPE_LEAK_STOP);
			SubscribeToEvents(false);
			OnMinigameCompleted();
		}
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
		if(arg1.StartsWith("Leak"))
		{
			int leakIdx = leaks.IndexOf(arg2.gameObject);
			FixLeak(leakIdx, true);
			CheckComplete();
		}
	}

	void FixLeak(int leakIdx, bool fix)
	{
		GameObject leak = leaks[leakIdx];
		leak.transform.Find("Fixed").gameObject.SetActive(fix);
		leak.transform.Find("Broken").gameObject.SetActive(!fix);
		leak.GetComponent<UIButtonClick>().enabled = !fix;
		if(fix)
		{
			SoundManager.Instance.PlayMusic("UICustomizableItemPanelOut");
			fixedLeaks++;
		}
	}

	bool IsFixed(int leakIdx)
	{
		return leaks[leakIdx].transform.Find("Fixed").gameObject.activeSelf;
	}

	public override Transform ItemTransformToHighlight ()
	{
		Transform toHighlight = null;
		// The loop does not stop early, so the last unfixed leak in child order wins. It returns
		// null once all leaks are fixed.
		for(int leakIdx = 0; leakIdx < leaks.Count; leakIdx ++)
		{
			if(!IsFixed(leakIdx))
			{
				toHighlight = leaks[leakIdx].transform;
			}
		}
		return toHighlight;
	}
}
