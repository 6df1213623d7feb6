/*
 * Counts down play time frame by frame and reports the loss once. InitComponent must run first: it
 * fills TimeLeft from MaxTime, and a TimeLeft still at zero reads as lost on the first Update.
 * Pausing, including through DoWin, stops both the countdown and the notifications.
 */
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
	/// <summary>
	/// The board is lost when MaxTime seconds of unpaused play have passed. Every NotifyInterval
	/// seconds the time left is announced through OnNewMove, as a move would be.
	/// </summary>
	public class TimeLoseCondition : AbstractLoseCondition
	{
		public float MaxTime = 60f;
		public float NotifyInterval = 1f;

		public float TimeLeft { get; set; }

		private float sinceNotify;
		private bool lossRaised;

		public override void InitComponent()
		{
			base.InitComponent();
			TimeLeft = MaxTime;
			lossRaised = false;
		}

		protected virtual void Update()
		{
			if (paused || lossRaised)
				return;
			TimeLeft = Mathf.Max(0f, TimeLeft - Time.deltaTime);
			sinceNotify += Time.deltaTime;
			// The counter restarts at zero and drops any overshoot. With an interval of 1 and two
			// frames of 0.6, the notice comes at 1.2, and the next one comes a full second after
			// that.
			if (sinceNotify >= NotifyInterval)
			{
				sinceNotify = 0f;
				NewMove();
			}
			if (Check())
			{
				lossRaised = true;
				RaiseOnLoseChecked();
			}
		}

		public override bool Check()
		{
			return TimeLeft <= 0f;
		}

		public override void DoWin()
		{
			base.DoWin();
			Pause(true);
		}

		public override void UpdateCondition(int condition)
		{
			base.UpdateCondition(condition);
			// Adds whole seconds. It clears lossRaised so a later run-out raises OnLoseChecked
			// again.
			TimeLeft += condition;
			lossRaised = false;
		}

		public override void InitWith(AbstractLoseCondition other)
		{
			base.InitWith(other);
			TimeLoseCondition otherTime = other as TimeLoseCondition;
			if (otherTime != null)
			{
				MaxTime = otherTime.MaxTime;
				NotifyInterval = otherTime.NotifyInterval;
			}
		}

		public override string GetLoseCondTypeDescription()
		{
			return string.Format("Max Time {0}", MaxTime);
		}

		public override int GetLoseCondLeft()
		{
			// Rounds up, so 0.2 seconds left reads as 1.
			return Mathf.CeilToInt(TimeLeft);
		}
	}
}
