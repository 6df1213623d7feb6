/*
 * Converts a level to and from its saved form. On save, the level's name becomes id, each
 * BoardData found is serialized into the board list, and the lose-condition set is stored by name
 * alongside an optional global lose condition. Deserialize reverses this: it renames the level,
 * resolves the set by name or falls back to the default set, rebuilds the global condition from
 * that set, and parents each rebuilt board under the level. Board entries that serialize or
 * rebuild to null are dropped.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Serialization
{
	[System.Serializable]
	[CustomSerializer(typeof(LevelData))]
	public class LevelDataSO : ISerializableObject
	{
		public string id;

		[JsonProperty("lcs")] public string loseConditionsSet;

		[JsonProperty("glc")] public AbstractLoseConditionSO globalLoseCondition;

		[JsonProperty("bs")] public List<BoardDataSO> boardDatas;

		public LevelDataSO()
		{

		}

		public void Serialize(object obj)
		{
			LevelData originalObject = obj as LevelData;
			id = originalObject.gameObject.name;

			// Searches the level object and its active descendants in hierarchy order, so the
			// saved board order follows the scene order.
			BoardData[] boardDatas = originalObject.GetComponentsInChildren<BoardData>();

			if (boardDatas != null && boardDatas.Length > 0)
			{
				// The list is created only when at least one BoardData exists; otherwise it stays
				// null, and Deserialize skips a null list.
				this.boardDatas = new List<BoardDataSO>();

				for (int i = 0; i < boardDatas.Length; i++)
				{
					BoardData boardData = boardDatas[i];
					BoardDataSO boardDataSO = Serializer.Serialize<BoardDataSO>(boardData);
					if (boardDataSO != null)
					{
						this.boardDatas.Add(boardDataSO);
					}
				}
			}

			if (originalObject.LoseConditionsSet != null)
			{
				// The name is read before the default set is assigned below, so a level without a
				// set saves no set name. Saving such a level also assigns the default set to the
				// live level. On load, the default set is used again when a global condition is
				// present.
				loseConditionsSet = originalObject.LoseConditionsSet.name;
			}

			AbstractLoseCondition globalLoseCondition = originalObject.SearchGlobalLoseCondition();

			if (globalLoseCondition != null)
			{
				if (originalObject.LoseConditionsSet == null)
				{
					originalObject.LoseConditionsSet = DataController.GetDefaultConfigSet<LoseConditionSet>();
				}

				// Stores the condition's own serialized form, whose id comes from its
				// LoseConditionsSet when that is set.
				this.globalLoseCondition = Serializer.Serialize<AbstractLoseConditionSO>(globalLoseCondition);
			}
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
					// Unlike the info variant, this path rebuilds from full BoardDataSO entries.
					GameObject boardDataGameObject = LevelGameObjectSerializer.DeserializeBoardDataToGameObject(boardDatas[i]);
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
