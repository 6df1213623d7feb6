using System;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
	/// <summary>
	/// How a board (or a whole level) is lost. Each move the player makes is told with NewMove;
	/// a subclass checks its limit and raises OnLoseChecked when it is reached.
	/// </summary>
	public abstract class AbstractLoseCondition : MonoBehaviour
	{
		public event Action OnLoseChecked;
		public event Action OnNewMove;

		[SerializeField] private LoseConditionSet loseConditionsSet;
		protected bool paused;

		public LoseConditionSet LoseConditionsSet { get => loseConditionsSet; set => loseConditionsSet = value; }
		public bool IsPaused => paused;

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual void InitComponent()
		{
			paused = false;
		}

		public abstract bool Check();

		public virtual void NewMove()
		{
			OnNewMove?.Invoke();
		}

		public virtual void DoWin()
		{
		}

		public virtual void Pause(bool pause)
		{
			paused = pause;
		}

		protected void RaiseOnLoseChecked()
		{
			OnLoseChecked?.Invoke();
		}

		/// <summary>Gives the player more of what this condition counts (moves, seconds...).</summary>
		public virtual void UpdateCondition(int condition)
		{
		}

		public virtual void InitWith(AbstractLoseCondition other)
		{
			if (other != null)
				LoseConditionsSet = other.LoseConditionsSet;
		}

		public virtual string GetLoseCondTypeDescription()
		{
			return GetType().Name;
		}

		public virtual int GetLoseCondLeft()
		{
			return Check() ? 0 : 1;
		}

		public virtual string GetCurrentStatusString()
		{
			return string.Format("{0}: {1} left", GetLoseCondTypeDescription(), GetLoseCondLeft());
		}
	}
}
