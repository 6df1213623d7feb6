/*
 * Describes a clip with its playback defaults and plays it through a fixed ring of AudioSources
 * that InitComponent builds once; InitComponent must run before any play. Each play takes the next
 * source in turn and is refused until delayUntilNextPlay has passed since the last play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Sounds
{
	/// <summary>A sound and how it plays: up to maxAudioSources at once, at least delayUntilNextPlay apart.</summary>
	[Serializable]
	public class SoundEffect
	{
		public string id;
		public AudioClip clip;
		public int maxAudioSources = 1;
		public float defaultPan;
		public float defaultPitch = 1f;
		public float defaultVolume = 1f;
		public bool loop;
		public float delayUntilNextPlay;
		public float multiplePlayDelay;

		public SoundEffect()
		{
		}

		public SoundEffect(AudioClip clip)
		{
			this.clip = clip;
			id = clip != null ? clip.name : null;
		}
	}

	/// <summary>
	/// Plays one SoundEffect through a small buffer of audio sources, taking them in turn, so a
	/// sound can overlap itself up to maxAudioSources times.
	/// </summary>
	public class SoundEffectController
	{
		protected SoundEffect sound;
		protected string Id;
		protected List<AudioSource> audioSourceBuffer;

		private int nextSource;
		private float lastPlayTime = float.MinValue;

		public SoundEffectController()
		{
		}

		public virtual void InitComponent(SoundEffect sndEffect)
		{
			sound = sndEffect;
			Id = sndEffect.id;
			audioSourceBuffer = new List<AudioSource>(sound.maxAudioSources);
			// At least one source is made even when maxAudioSources is zero, so the modulo in Play
			// never divides by zero.
			for (int i = 0; i < Mathf.Max(1, sound.maxAudioSources); i++)
				audioSourceBuffer.Add(CreateAudioSource(sound));
		}

		protected AudioSource CreateAudioSource(SoundEffect effect)
		{
			AudioSource source = new GameObject("Sound_" + effect.id).AddComponent<AudioSource>();
			source.clip = effect.clip;
			source.volume = effect.defaultVolume;
			source.pitch = effect.defaultPitch;
			source.loop = effect.loop;
			return source;
		}

		public bool CanPlay()
		{
			// lastPlayTime starts at float.MinValue, so the first call passes. With
			// delayUntilNextPlay 0.2 and a play at 3.0, calls are refused until Time.time reaches
			// 3.2.
			return Time.time - lastPlayTime >= sound.delayUntilNextPlay;
		}

		public virtual void Play()
		{
			if (!CanPlay())
				return;
			lastPlayTime = Time.time;
			AudioSource source = audioSourceBuffer[nextSource];
			// Round-robin: with three sources the plays use 0, 1, 2, 0, so the fourth play
			// restarts the oldest source.
			nextSource = (nextSource + 1) % audioSourceBuffer.Count;
			source.Play();
		}

		public virtual void PlayDelayed(float delay)
		{
			if (!CanPlay())
				return;
			// The delay counts toward the gap: a 1s delayed play at 5.0 with delayUntilNextPlay
			// 0.5 refuses further plays until 6.5.
			lastPlayTime = Time.time + delay;
			AudioSource source = audioSourceBuffer[nextSource];
			nextSource = (nextSource + 1) % audioSourceBuffer.Count;
			source.PlayDelayed(delay);
		}

		public virtual void Reset()
		{
			// Only the rotation goes back to the first source; the play-time gap is kept.
			nextSource = 0;
		}
	}
}
