/*
 * Forwards each non-empty sound event name to all handlers attached to OnPostEvent on the shared
 * instance.
 */
using System;
using Pelmelio.Core.Utils;

namespace Pelmelio.Sounds
{
	public class SoundEventDispatcher : Singleton<SoundEventDispatcher>
	{
		public Action<string> OnPostEvent;



		public void PostEvent(string eventName)
		{
			if (!string.IsNullOrEmpty(eventName) && OnPostEvent != null) {
				OnPostEvent.Invoke (eventName);
			}
		}
	}
}
