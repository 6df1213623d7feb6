/*
 * Switches the objective panel from targets to a coin counter when the final party starts, then
 * keeps the counter in step with Match3CoinsSystem. Awake needs a Match3CoinsSystem in the scene
 * and subscribes to coin updates and game start. The final-party handler is added only on game
 * start, if the controller manager exists, and both sets of handlers are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Pelmelio.Core.Controller;

public class GameFreeFallCoins : MonoBehaviour {

	public GameObject objectiveTargets;
	public GameObject objectiveCoins;

	[Header("Coins")]
	public Text coinsText;

	Match3CoinsSystem coinsSystem;

	Tweener displayTween;

	private void Awake()
	{
		coinsSystem = FindObjectOfType<Match3CoinsSystem>();
		objectiveTargets.SetActive(true);
		objectiveCoins.SetActive(false);

		SubscribeToEvents(true);
	}
	private void OnDestroy()
	{
		SubscribeToEvents(false);
		SubscribeToMatch3Events(false);
	}

	private void UpdateCoins(bool animated = false)
	{
		// The shown total is the free-fall coins plus the level reward from tweaks (default 50); 7
		// free-fall coins with the default show 57.
		int coinPerlevel = TweaksSystem.Instance.TryGetIntValue("CoinsPerLevelCompleted", 50);
		coinsText.text = (coinsSystem.freeFallCoins + coinPerlevel).ToString();

		if(animated)
		{
			// A new punch starts only when none is playing, so rapid updates do not stack scale
			// punches.
			if (displayTween == null || !displayTween.IsActive() || !displayTween.IsPlaying())
			{
				displayTween = objectiveCoins.GetComponent<RectTransform>().DOPunchScale(Vector3.one * 0.2f, 0.3f, 1, 0.1f);
			}
		}
	}

	private void SubscribeToEvents(bool subscribe)
	{
		if(subscribe)
		{
			Pelmelio.Core.Match3BoardGameLogic.OnStartGame += Match3BoardGameLogic_OnStartGame;
			coinsSystem.OnCoinsUpdated += CoinsSystem_OnCoinsUpdated;
		}
		else
		{
			Pelmelio.Core.Match3BoardGameLogic.OnStartGame -= Match3BoardGameLogic_OnStartGame;
			coinsSystem.OnCoinsUpdated -= CoinsSystem_OnCoinsUpdated;
		}
	}

	private void SubscribeToMatch3Events(bool subscribe)
	{
		// Without a valid controller manager there is nothing to add or remove.
		if (!Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Controller.ControllerManager>.IsInstanceValid)
		{
			return;
		}

        var finalPartyController = Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Controller.ControllerManager>.Instance.GetController<FinalPartyController>();
        if (finalPartyController != null)
        {
			if(subscribe)
			{
				finalPartyController.OnFinalPartyStarted += Match3BoardGameLogic_Instance_OnFreeFall_OnEventRaised;
			}
			else
			{
				finalPartyController.OnFinalPartyStarted -= Match3BoardGameLogic_Instance_OnFreeFall_OnEventRaised;
			}
        }

	}

	private void CoinsSystem_OnCoinsUpdated(Match3CoinsSystem obj)
	{
		UpdateCoins(true);
	}

	private void Match3BoardGameLogic_Instance_OnFreeFall_OnEventRaised()
	{
		UpdateCoins(false);

		// The targets shrink over 0.2 s and are hidden when that ends; the coins grow from zero
		// after a 0.1 s delay, so the two animations overlap briefly.
		Tweener scale = objectiveTargets.transform.DOScale(0, 0.2f);
		scale.OnComplete(() =>
		{
			objectiveTargets.SetActive(false);
		});

		objectiveCoins.SetActive(true);
        objectiveCoins.transform.localScale = Vector3.zero;
        objectiveCoins.transform.DOScale(1, 0.2f).SetDelay(0.1f).SetEase(Ease.OutQuad);
    }

    private void Match3BoardGameLogic_OnStartGame()
    {
        SubscribeToMatch3Events(true);
    }
}
