/*
 * Passes a list of sound effects to SoundManager.Instance, optionally during Awake, and then
 * removes this component.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.Utils;

namespace Pelmelio.Sounds
{
	public class SoundRegister : MonoBehaviour 
	{
		public bool registerOnAwake;
		public List<SoundEffect> registerSoundsList = new List<SoundEffect>();

		public void Awake()
		{
			if(registerOnAwake)
			{
				RegisterSounds();
			}

			// The component is removed whether or not registration ran.
			Destroy(this);
		}

		public void RegisterSounds()
		{
			for(int i=0; i< registerSoundsList.Count; i++)
			{
				SoundManager.Instance.RegisterSound(registerSoundsList[i], true);
			}
		}
	}
}
