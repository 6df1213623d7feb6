/*
 * Rebuilds a level game object from saved level info; this class has no Serialize step. The level
 * is renamed to the saved id and its lose-condition set is looked up by name. A saved global lose
 * condition is then rebuilt under the level from that set, or from the default set. Each saved
 * board info entry is turned into a game object and parented to the level, and entries that
 * produce null are skipped.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Serialization
{
	[System.Serializable]
	public class LevelDataInfoSO
	{
		public string id;

		[JsonProperty("lcs")] public string loseConditionsSet;

		[JsonProperty("glc")] public AbstractLoseConditionSO globalLoseCondition;

		[JsonProperty("bs")] public List<BoardDataInfoSO> boardDatas;

		public LevelDataInfoSO()
		{

		}

		public void Deserialize(object obj)
		{
			LevelData originalObject = obj as LevelData;

			originalObject.gameObject.name = id;

			if (loseConditionsSet != null)
			{
				originalObject.LoseConditionsSet = DataController.GetConfigSet<LoseConditionSet>(loseConditionsSet);
			}

			if (globalLoseCondition != null)
			{
				// A global condition with no named set still loads, because the default
				// lose-condition set is used. A warning is logged only if that set is also null or
				// the rebuild returns null.
				if (originalObject.LoseConditionsSet == null)
				{
					originalObject.LoseConditionsSet = DataController.GetDefaultConfigSet<LoseConditionSet>();
				}

				if (originalObject.LoseConditionsSet != null)
				{
					AbstractLoseCondition loseCondition = LevelGameObjectSerializer.DeserializeSetItem<AbstractLoseCondition>(
						originalObject.LoseConditionsSet,
						globalLoseCondition,
						globalLoseCondition.name,
						originalObject.transform
					);

					if (loseCondition == null)
					{
						Debug.LogWarning("[BoardDataSO] There is no Lose Condition Set selected or it is empty.");
					}
				}
				else
				{
					Debug.LogWarning("[BoardDataSO] There is no Lose Condition Set selected or it is empty.");
				}
			}

			if (boardDatas != null && boardDatas.Count > 0)
			{
				for (int i = 0; i < boardDatas.Count; i++)
				{
					GameObject boardDataGameObject = LevelGameObjectSerializer.DeserializeBoardDataInfoToGameObject(boardDatas[i]);
					if (boardDataGameObject == null)
					{
						continue;
					}

					boardDataGameObject.transform.SetParent(originalObject.transform);
				}
			}
		}
	}
}
