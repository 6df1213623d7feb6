/*
 * Saves a power-up provider's available power-ups as prefab ids in the power-up set of the
 * BoardData on the same game object. On load, it turns those ids back into BasicPowerUp
 * components. A null or empty list is saved as null, and a null or empty saved list is restored as
 * null.
 */
using System.Collections.Generic;
using Pelmelio.Core.Data;
using Pelmelio.Core.PowerUps;
using Newtonsoft.Json;
using UnityEngine;

namespace Pelmelio.Serialization
{
	[CustomSerializer(typeof(PowerUpProvider))]
	public class PowerUpProviderSO : ISerializableObject
	{
		[JsonProperty("pu")] public List<string> powerUpsAvailables;

		public PowerUpProviderSO()
		{

		}

		public void Serialize(object obj)
		{
			PowerUpProvider originalObject = obj as PowerUpProvider;

			if (originalObject.PowerUpsAvailables != null && originalObject.PowerUpsAvailables.Count > 0)
			{
				powerUpsAvailables = new List<string>();
				
				// GetComponent looks only on the provider's own game object, not its parents.
				BoardData boardData = originalObject.GetComponent<BoardData>();
				for (int i = 0; i < originalObject.PowerUpsAvailables.Count; i++)
				{
					BasicPowerUp item = originalObject.PowerUpsAvailables[i];
					powerUpsAvailables.Add(boardData.PowerUpSet.GetPrefabId(item.gameObject));
				}
			}
			else
			{
				powerUpsAvailables = null;
			}
		}

		public void Deserialize(object obj)
		{
			PowerUpProvider originalObject = obj as PowerUpProvider;

			if (powerUpsAvailables != null && powerUpsAvailables.Count > 0)
			{
				originalObject.PowerUpsAvailables = new List<BasicPowerUp>();
				
				BoardData boardData = originalObject.GetComponent<BoardData>();
				for (int i = 0; i < powerUpsAvailables.Count; i++)
				{
					string id = powerUpsAvailables[i];

					// Each id is resolved through the power-up set. Entries whose result has no
					// BasicPowerUp component are skipped, so the restored list can be shorter than
					// the saved one.
					BasicPowerUp powerUp = boardData.PowerUpSet.GetPrefabById(id).GetComponent<BasicPowerUp>();
					if (powerUp == null)
					{
						continue;
					}
					
					originalObject.PowerUpsAvailables.Add(powerUp);
				}
			}
			else
			{
				originalObject.PowerUpsAvailables = null;
			}
		}
		
	}
}
