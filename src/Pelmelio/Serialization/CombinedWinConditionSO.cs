/*
 * Saves a win condition made of other win conditions by serializing each child into a nested list.
 * On load it destroys the child GameObjects and rebuilds them from prefabs by id. Each child is
 * parented under the group and then deserialized. A child can be restored only if the board's
 * WinConditionsSet can instantiate its id.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Pelmelio.Serialization
{
    [Serializable]
    [CustomSerializer(typeof(CombinedWinCondition))]
    public class CombinedWinConditionSO : AbstractWinConditionSO
    {
        [JsonProperty("conds")]
        public List<AbstractWinConditionSO> conditions;

        public CombinedWinConditionSO() { }
        public CombinedWinConditionSO(object objectToCompare) : base(objectToCompare) { }
        /// <summary>
        /// When a list is supplied here, Serialize keeps it and does not build one from the
        /// component.
        /// </summary>
        public CombinedWinConditionSO(object objectToCompare, List<AbstractWinConditionSO> conditions) : this(objectToCompare) 
        { 
            this.conditions = conditions;
        }

        public override void Serialize(object obj)
        {
            base.Serialize(obj);
            var cw = obj as CombinedWinCondition;

            // The list is filled only when none was supplied. A child that Serializer returns as
            // null is skipped, so the list can be shorter than Conditions, and it stays null when
            // there are no children.
            if(conditions == null)
            {
                var conds = cw.Conditions;
                if(conds != null && conds.Count > 0)
                {
                    conditions = new List<AbstractWinConditionSO>();
                    foreach (var condition in conds)
                    {
                        AbstractWinConditionSO c = Serializer.Serialize<AbstractWinConditionSO>(condition);
                        if(c != null)
                        {
                            conditions.Add(c);
                        }
                        
                    }
                }
            }
        }

        public override void Deserialize(object obj)
        {
            base.Deserialize(obj);
            var cw = obj as CombinedWinCondition;
            BoardData boardData = cw.GetComponentInParent<BoardData>();

            // A null or empty list leaves the existing children untouched instead of clearing
            // them.
            if (conditions != null && conditions.Count > 0)
            {
                //destroy childrens
                for (int i = 0; i < cw.Conditions.Count; i++)
                {
                    var condition = cw.Conditions[i];
                    if (condition == null)
                    {
                        continue;
                    }
                    // DestroyImmediate removes the old children at once, so none of them remain
                    // next to the rebuilt ones.
                    UnityEngine.Object.DestroyImmediate(condition.gameObject);
                }
                cw.Conditions.Clear();

                for (int i = 0; i < conditions.Count; i++)
                {
                    var condition = conditions[i];
                    // An id that the set cannot instantiate gives null, and that child is dropped.
                    AbstractWinCondition newCondition = boardData.WinConditionsSet.InstantiatePrefabById<AbstractWinCondition>(condition.id);

                    if (newCondition != null)
                    {
                        // The child is parented before its Deserialize runs, so its own
                        // GetComponentInParent finds the same BoardData.
                        newCondition.transform.parent = cw.transform;

                        condition.Deserialize(newCondition);
                        cw.Conditions.Add(newCondition);
                    }
                }
            }
        }
    }
}
