/*
 * Counts the coins earned from special tiles destroyed during the final party and raises
 * OnCoinsUpdated so displays can refresh. While the final party controller reports
 * DestroyingCombos, each destroyed special tile spawns a pooled coin effect and adds its value. If
 * the final party is skipped, per-tile counting stops and the controller's per-type counts are
 * added in one batch. The value of each tile type comes from tweaks, with built-in defaults.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pelmelio.Core.Controller;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;

public class Match3CoinsSystem : MonoBehaviour {
	public event Action<Match3CoinsSystem> OnCoinsUpdated;

	FinalPartyController finalPartyController;

	public GameObject coinEffect;

	/// <summary>
	/// Running total of free-fall coins; reset to 0 in Awake.
	/// </summary>
	public int freeFallCoins;

	[HideInInspector]
	public bool freeFallStarted;

	private void Awake()
	{
		freeFallStarted = false;
		freeFallCoins = 0;
	}

	private void Start()
	{
		finalPartyController = Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Controller.ControllerManager>.Instance.GetController<FinalPartyController>();
		SubscribeToButtons(true);
	}

	private void OnDestroy()
	{
		SubscribeToButtons(false);
	}

	private void SubscribeToButtons(bool subscribe)
	{
		if(subscribe)
		{
			if (finalPartyController != null)
			{
                finalPartyController.OnFinalPartySkipped += Match3BoardGameLogic_OnSkipFreeFall;
                (finalPartyController as TC_FinalPartyController).OnSkipFreeFallCountCoins += Match3BoardGameLogic_OnSkipFreeFallCountCoins;
			}
			Match3BoardElement.OnAnyElementDestroyed += Match3Tile_OnAnyTileDestroyed;
		} 
		else
		{
			if (finalPartyController != null)
			{
                finalPartyController.OnFinalPartySkipped -= Match3BoardGameLogic_OnSkipFreeFall;
                (finalPartyController as TC_FinalPartyController).OnSkipFreeFallCountCoins -= Match3BoardGameLogic_OnSkipFreeFallCountCoins;
			}
			Match3BoardElement.OnAnyElementDestroyed -= Match3Tile_OnAnyTileDestroyed;
		}
	}

	private void Match3Tile_OnAnyTileDestroyed(Match3BoardElement element)
	{
		
		DefaultTile specialTile = element as DefaultTile;
		if(specialTile == null)
		{
			return;
		}
		if(finalPartyController != null && finalPartyController.DestroyingCombos)
		{
			TileType tileType = specialTile.TileType;
			// NONE tiles give no coins and spawn no effect.
			if(tileType != TileType.NONE)
			{
				SoundManager.Instance.PlaySound(SoundEvents.WIN_BOARD_COIN);
				// The effect is spawned at the tile's x and y, with z fixed at -6.
				GameObject coin = PoolManager.Get(coinEffect, new Vector3(specialTile.transform.position.x, specialTile.transform.position.y, -6), default(Quaternion));
				TextMesh[] text = coin.GetComponentsInChildren<TextMesh>();

				int coinEarned = GetTileTypeCoins(tileType);

				freeFallCoins = freeFallCoins + coinEarned;
				// The update is raised 0.5 s later; freeFallCoins already holds the new total.
				this.DoAfterSeconds(0.5f, () => {
					OnCoinsUpdated.SafeInvoke(this);
				});

				if(text != null && text.Length > 0)
				{
					foreach (TextMesh txt in text)
					{
						txt.text = string.Format("+{0}", coinEarned);
					}
				}

				// The pooled effect is deactivated after 1.2 s rather than destroyed.
				this.DoAfterSeconds(1.2f, () =>
				{
					coin.SetActive(false);
				});
			}
		}
	}

	/// <summary>
	/// Returns zero when TweaksSystem is missing or the type has no entry; the defaults are 1 for
	/// directionals, 1 for airplanes, 2 for bombs and 5 for color bombs.
	/// </summary>
	private int GetTileTypeCoins(TileType tileType)
	{
		int coinEarned = 0;
		if(TweaksSystem.Instance != null)
		{
			if(tileType == TileType.SPECIAL_ROW ||
			tileType == TileType.SPECIAL_COLUMN)
			{
				coinEarned = TweaksSystem.Instance.TryGetIntValue("CoinsPerDirectional", 1);
			}
			else if(tileType == TileType.SPECIAL_AIRPLANE)
			{
				coinEarned = TweaksSystem.Instance.TryGetIntValue("CoinsPerSquareMatch", 1);
			}
			else if(tileType == TileType.SPECIAL_BOMB)
			{
				coinEarned = TweaksSystem.Instance.TryGetIntValue("CoinsPerBomb", 2);
			}
			else if(tileType == TileType.SPECIAL_BOMB_COLOR)
			{
				coinEarned = TweaksSystem.Instance.TryGetIntValue("CoinsPerColorbomb", 5);
			}
			
		}

		return coinEarned;
	}

	private void Match3BoardGameLogic_OnSkipFreeFall()
	{
		
		// After a skip, tiles destroyed later no longer add per-tile coins on top of the batch
		// count.
		Match3BoardElement.OnAnyElementDestroyed -= Match3Tile_OnAnyTileDestroyed;
	}


	private void Match3BoardGameLogic_OnSkipFreeFallCountCoins(Dictionary<TileType, int> triggersCounter)
	{
		// With default tweaks, 3 bombs and 1 color bomb add 3 × 2 + 1 × 5 = 11 coins.
		foreach (TileType key in triggersCounter.Keys)
		{
			// OnCoinsUpdated is raised once, after all counts are added.
			freeFallCoins += GetTileTypeCoins(key) * triggersCounter[key];
		}
		OnCoinsUpdated.SafeInvoke(this);
	}
}
