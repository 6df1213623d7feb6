using System;
using UnityEngine;

namespace Pelmelio.Core.Data
{
	/// <summary>
	/// Something a won board does before the win is declared (e.g. the final party). The game
	/// logic instantiates it, starts it and destroys it when it calls back.
	/// </summary>
	public abstract class WinExtraAction : MonoBehaviour
	{
		public static event Action<WinExtraAction> OnStartWinExtraAction;
		public static event Action<WinExtraAction> OnFinishWinExtraAction;

		public void StartActions(Action<WinExtraAction> onFinished)
		{
			OnStartWinExtraAction?.Invoke(this);
			DoActions(onFinished);
		}

		protected abstract void DoActions(Action<WinExtraAction> onFinished);

		protected void Finish(Action<WinExtraAction> onFinished)
		{
			OnFinishWinExtraAction?.Invoke(this);
			onFinished?.Invoke(this);
		}
	}
}
