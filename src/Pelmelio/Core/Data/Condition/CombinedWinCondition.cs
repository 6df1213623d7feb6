/*
 * Treats several win conditions as one goal. The goal is met only when every child is either
 * optional or reports Check() as true. InitComponent takes the child list from the serialized list
 * or, when that is empty, from the components below this object, then flags each child as combined
 * and initializes it. While enabled, the group listens to the static OnConditionUpdated event, so
 * a change in any child calls CheckWin on the group. Progress, objectives left, status text,
 * colours and target tiles are all gathered from the children.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
	public class CombinedWinCondition : AbstractWinCondition
	{
		[HideInInspector]
		[SerializeField]
		protected List<AbstractWinCondition> conditions;

		public List<AbstractWinCondition> Conditions
		{
			get
			{
				if (conditions == null)
					conditions = new List<AbstractWinCondition>();

				return conditions;
			}
			set { conditions = value; }
		}

		public static event Action<CombinedWinCondition> OnCombinedConditionUpdated;

		public override void InitComponent()
		{
			// An empty serialized list counts as unset, so the children are found instead.
			// GetComponentsInChildren also returns components on this same GameObject, which is
			// why this instance is filtered out below; otherwise the group would contain itself.
			if(conditions == null || conditions.Count == 0)
			{
				conditions = new List<AbstractWinCondition>();
				AbstractWinCondition[] levelConditions = GetComponentsInChildren<AbstractWinCondition>();
				if (levelConditions != null && levelConditions.Length > 0)
				{
					foreach (AbstractWinCondition condition in levelConditions)
					{
						if (condition != this)
						{
							conditions.Add(condition);
							condition.isCombined = true;
							condition.InitComponent();
						}
					}
				}
			}
			else
			{
				conditions.RemoveAll(c => c == this);
				foreach (AbstractWinCondition cond in conditions)
				{
					// A serialized list may still hold this instance, so it is removed and skipped to
					// keep the group from calling itself without end.
					if (cond == this)
						continue;

					cond.isCombined = true;
					cond.InitComponent();
				}
			}
		}

		/// <summary>
		/// The handler is removed here as well as in OnDisable because the event is static and
		/// would otherwise keep a reference to this object.
		/// </summary>
		protected virtual void OnDestroy()
		{
			AbstractWinCondition.OnConditionUpdated -= HandleOnConditionUpdated;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			AbstractWinCondition.OnConditionUpdated += HandleOnConditionUpdated;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			AbstractWinCondition.OnConditionUpdated -= HandleOnConditionUpdated;
		}

		public override bool Check()
		{
			UpdateMinimumWinRequirement();
			// Optional children count as satisfied. With an empty list, TrueForAll returns true,
			// so an empty group passes.
			return (conditions != null && conditions.TrueForAll(ConditionIsTrue));
		}

		public override float CalculateObjectiveProgress()
		{
			float progress = 0;
			if (conditions != null && conditions.Count > 0)
			{
				// Completed fraction: with 3 children of which 1 is done, GetObjectivesLeft gives
				// 2 and progress is (3 - 2) / 3, about 0.33.
				progress = (float)(conditions.Count - GetObjectivesLeft()) / conditions.Count;
			}
			return progress;
		}

		protected override void UpdateMinimumWinRequirement()
		{
			return;
		}

		public override string GetLevelType(AbstractLoseCondition loseConditions)
		{
			return GetWinCondTypeDescription();
		}

		public override string GetWinCondTypeDescription()
		{
			return "Combined Conditions";
		}

		public override int GetObjectivesLeft()
		{
			int result = 0;
			if (conditions != null && conditions.Count > 0)
			{
				// A child is done when ConditionIsTrue accepts it, so optional children always
				// count as done and null entries count as left.
				List<AbstractWinCondition> winConditionsDone = conditions.FindAll(ConditionIsTrue);
				result = winConditionsDone != null ? conditions.Count - winConditionsDone.Count : conditions.Count;
			}
			return result;
		}

		public override string GetCurrentStatusString()
		{
			// Builds text such as "Combined Conditions: [x], [y]", with each child's own status in
			// brackets and a separator only between entries.
			string status = GetWinCondTypeDescription() + ": ";
			if (conditions != null && conditions.Count > 0)
			{
				for (int i = 0; i < conditions.Count; i++)
				{
					AbstractWinCondition condition = conditions[i];
					status += "[" + condition.GetCurrentStatusString() + "]";
					if (i != conditions.Count - 1)
					{
						status += ", ";
					}
				}
			}
			return status;
		}

		public override void Pause(bool pause)
		{
			base.Pause(pause);
			// Pause is applied to the group itself and then forwarded to every child.
			if (conditions != null && conditions.Count > 0)
			{
				foreach (var cond in conditions)
				{
					cond.Pause(pause);
				}
			}
		}

		public override void InitWith(AbstractWinCondition other)
		{
			base.InitWith(other);
			if (other != null && other is CombinedWinCondition)
			{
				CombinedWinCondition otherWinCondition = (CombinedWinCondition)other;
				// The list reference is taken over, not copied, so both groups then share and
				// change the same child list.
				conditions = otherWinCondition.Conditions;
			}
		}

		public override Match3BoardElement GetRandomElementTarget()
		{
			Match3BoardElement boardElement = null;
			if (conditions != null && conditions.Count > 0)
			{
				// Unity's integer Random.Range excludes its upper bound, so any index from 0 to
				// Count - 1 may be picked. The chosen child supplies the target, and a null entry
				// yields null.
				AbstractWinCondition cond = conditions[UnityEngine.Random.Range(0, conditions.Count)];
				if (cond != null)
				{
					boardElement = cond.GetRandomElementTarget();
				}
			}
			return boardElement;
		}

		public override List<Match3BoardElement> GetConditionTiles()
		{
			List<Match3BoardElement> matchingElements = new List<Match3BoardElement>();
			if (conditions != null)
			{
				foreach (var condition in conditions)
				{
					// One tile per child, in child order. The result is empty, not null, when
					// there are no children.
					matchingElements.Add(condition.GetConditionTile());
				}
			}
			return matchingElements;
		}

		public override bool ContainsTileOf(TileType tileType, TileColorType tileColor, out AbstractWinCondition winCondition)
		{
			foreach (var condition in conditions)
			{
				AbstractWinCondition foundWinCond = null;
				if (condition.ContainsTileOf(tileType, tileColor, out foundWinCond))
				{
					winCondition = foundWinCond;
					return true;
				}
			}
			winCondition = null;
			return false;
		}

		public override Match3BoardElement GetConditionTile()
		{
			List<Match3BoardElement> tiles = GetConditionTiles();
			return tiles.Count > 0 ? tiles[UnityEngine.Random.Range(0, tiles.Count)] : null;
		}

		public override List<TileColorType> GetWinConditionColors()
		{
			List<TileColorType> colors = new List<TileColorType>();
			if (conditions != null)
			{
				List<TileColorType> condColors;
				foreach (var condition in conditions)
				{
					// Colours are merged without duplicates, in order of first appearance.
					// Children that return null or an empty list are skipped.
					condColors = condition.GetWinConditionColors();
					if (condColors == null || condColors.Count == 0) continue;

					foreach (var color in condColors)
					{
						if (!colors.Contains(color))
						{
							colors.Add(color);
						}
					}
				}
			}
			return colors;
		}

		public override void SetObjective(int objective)
		{
			// Uses the Conditions property, so a null list becomes empty instead of throwing.
			// Every child gets the same objective value.
			foreach (var condition in Conditions)
			{
				condition.SetObjective(objective);
			}
		}

		protected virtual bool IsConditionCompleted(AbstractWinCondition condition)
		{
			return condition != null ? (condition.isOptional || condition.Check()) : false;
		}

		protected virtual void HandleOnConditionUpdated(AbstractWinCondition obj)
		{
			// Unity's overloaded equality reports a destroyed object as null. A handler still
			// attached to the static event after destruction therefore removes itself here and
			// logs the error.
			if (this == null)
			{
				AbstractWinCondition.OnConditionUpdated -= HandleOnConditionUpdated;
				Debug.LogError("[CombinedWinCondition] WARNING: Subscription to AbstractWinCondition.OnConditionUpdated without unsubscription");
				return;
			}

			// Updates raised by this group itself are ignored. An update from any other condition,
			// including a child, leads to a re-check of the whole group.
			if(obj != null && obj != this)
			{
				CheckWin();
			}
		}

		public bool ConditionIsTrue(AbstractWinCondition obj)
		{
			// Optional entries short-circuit before Check(), so Check() is never called on them.
			return obj != null && (obj.isOptional || (obj.Check() == true));
		}
	}
}
