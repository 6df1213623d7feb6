using System;
using System.Collections;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
	/// <summary>
	/// A power-up of the board's PowerUpProvider (the older family). Starting it takes one from
	/// the provider; once its target is chosen, StartPowerUpEffects plays the effect where the
	/// target is and then runs DoPowerUp, which ends it.
	/// </summary>
	public class BasicPowerUp : MonoBehaviour
	{
		public static event Action<BasicPowerUp> OnUsingPowerUp;
		public static event Action<BasicPowerUp> OnFinishUsingPowerUp;

		public string id;
		public GameObject effectPrefab;
		public float effectDuration = 0.5f;

		protected Transform effectPosition;

		protected virtual void Awake()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public bool CanBeUsed()
		{
			PowerUpProvider provider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.PowerUpProvider;
			return provider != null && provider.PowerUpsCount != null && provider.PowerUpsCount.TryGetValue(id, out int count) && count > 0;
		}

		public virtual void StartUsingPowerUP()
		{
			OnUsingPowerUp?.Invoke(this);
		}

		public virtual void CancelUsingPowerUp()
		{
			Destroy(gameObject);
		}

		protected void StartPowerUpEffects()
		{
			StartCoroutine(PlayEffectsThenDoPowerUp());
		}

		private IEnumerator PlayEffectsThenDoPowerUp()
		{
			if (effectPrefab != null && effectPosition != null)
			{
				GameObject effect = Instantiate(effectPrefab, effectPosition.position, Quaternion.identity);
				Destroy(effect, effectDuration + 1f);
				yield return new WaitForSeconds(effectDuration);
			}
			DoPowerUp();
		}

		protected virtual void DoPowerUp()
		{
			OnFinishUsingPowerUp?.Invoke(this);
			Destroy(gameObject);
		}
	}
}
