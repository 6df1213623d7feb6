/*
 * Serializes lose-condition components through the data-set base class. Deserializing runs the
 * base step, then points the condition at the lose-condition set of its nearest parent BoardData
 * when one exists. The id comes from the condition's own set when that is assigned, and otherwise
 * from the base rule: a prefab id in the data set, or the game object's name.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Newtonsoft.Json;

namespace Pelmelio.Serialization
{
	[System.Serializable]
	[CustomSerializer(typeof(AbstractLoseCondition))]
	public class AbstractLoseConditionSO : SerializableObjectWithDataSet
	{

		public AbstractLoseConditionSO() : base() { }

		public AbstractLoseConditionSO(object objectToCompare) : base(objectToCompare) { }
		
		public AbstractLoseConditionSO(BaseSet dataSet) : base(dataSet) { }

		public override void Serialize(object obj)
		{
			base.Serialize(obj);
		}

		public override void Deserialize(object obj)
		{
			base.Deserialize(obj);
			AbstractLoseCondition originalObject = obj as AbstractLoseCondition;

			// GetComponentInParent also checks the condition's own game object before walking up
			// its parents. With no BoardData found, the condition keeps whatever set it already
			// had.
			BoardData boardData = originalObject.GetComponentInParent(typeof(BoardData)) as BoardData;
			if (boardData != null)
			{
				originalObject.LoseConditionsSet = boardData.LoseConditionsSet;
			}
		}

		protected override string SerializeId(object obj)
		{
			string idObject = null;

			AbstractLoseCondition originalObject = obj as AbstractLoseCondition;
			if (originalObject.LoseConditionsSet != null)
			{
				idObject = originalObject.LoseConditionsSet.GetPrefabId(originalObject.gameObject);
			}
			else
			{
				idObject = base.SerializeId(obj);
			}

			return idObject;
		}
	}
}
