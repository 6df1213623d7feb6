/*
 * Plays a MultiClipSoundEffect as stacked layers. InitComponent creates one audio source per clip,
 * and each Play starts all of them together. Sources at or below CurrentLayerIndex play at full
 * volume, and the rest play silently. AddLayer and RemoveLayer move the index by one and apply the
 * new volumes at once, so layers come in or drop out while all sources stay in step. For any other
 * SoundEffect type, every call falls back to the base SoundEffectController.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Sounds
{
    public class MultiClipSoundEffectController : SoundEffectController
    {
        /// <summary>
        /// The highest audible layer. AddLayer and RemoveLayer keep it between 0 and
        /// maxAudioSources - 1. For example, a value of 2 with four clips means clips 0, 1 and 2
        /// are heard.
        /// </summary>
        public int CurrentLayerIndex;

        public MultiClipSoundEffectController()
        {

        }

        public override void InitComponent(SoundEffect sndEffect)
        {
            if (IsValid(sndEffect))
            {
                MultiClipSoundEffect multiClipSoundEffect = (MultiClipSoundEffect)sndEffect;

                sound = sndEffect;
                Id = sndEffect.id;

                // Clips is indexed up to maxAudioSources - 1, so maxAudioSources must not exceed
                // Clips.Count. The MultiClipSoundEffect constructor sets the two equal.
                audioSourceBuffer = new List<AudioSource>(sound.maxAudioSources);

                for (int i = 0; i < sound.maxAudioSources; i++)
                {
                    // Each clip gets its own SoundEffect carrying the parent's settings, so all
                    // layers share pan, pitch, volume, looping and delays.
                    SoundEffect s = new SoundEffect(multiClipSoundEffect.Clips[i]);
                    s.defaultPan = multiClipSoundEffect.defaultPan;
                    s.defaultPitch = multiClipSoundEffect.defaultPitch;
                    s.defaultVolume = multiClipSoundEffect.defaultVolume;
                    s.loop = multiClipSoundEffect.loop;
                    s.delayUntilNextPlay = multiClipSoundEffect.delayUntilNextPlay;
                    s.multiplePlayDelay = multiClipSoundEffect.multiplePlayDelay;

                    audioSourceBuffer.Add(CreateAudioSource(s));
                }

                // Only the first layer is audible after initialization.
                CurrentLayerIndex = 0;
            }
            else
            {
                base.InitComponent(sndEffect);
            }
        }

        public override void Play()
        {
            if (IsValid(sound))
            {
                if (!CanPlay())
                {
                    return;
                }

                MultiClipSoundEffect multiClipEffect = (MultiClipSoundEffect)sound;

                // The loop runs over Clips.Count while indexing audioSourceBuffer, so the buffer
                // must hold at least that many sources.
                for (int i = 0, len = multiClipEffect.Clips.Count; i < len; ++i)
                {
                    AudioSource source = audioSourceBuffer[i];
                    // Every layer is stopped and restarted from the beginning, which keeps all
                    // layers aligned.
                    if(source.isPlaying)
                    {
                        source.Stop();
                    }

                    // A pitch of zero is set back to the normal value of 1 before playing.
                    if (source.pitch == 0)
                    {
                        source.pitch = 1;
                    }
                    // Every layer plays, but only layers up to CurrentLayerIndex are heard. A
                    // layer added later therefore comes in at the same playback position as the
                    // others.
                    if (i <= CurrentLayerIndex)
                    {
                        source.volume = 1.0f;
                    }
                    else
                    {
                        source.volume = 0f;
                    }
                    Debug.Log("Playing effect: " + source.clip);
                    source.Play();
                }
            }
            else
            {
                base.Play();
            }
        }

        /// <summary>
        /// Works like Play, except that each source starts after delay seconds through
        /// AudioSource.PlayDelayed.
        /// </summary>
        public override void PlayDelayed(float delay)
        {
            if (IsValid(sound))
            {
                if (!CanPlay())
                {
                    return;
                }

                MultiClipSoundEffect multiClipEffect = (MultiClipSoundEffect)sound;

                for (int i = 0, len = multiClipEffect.Clips.Count; i < len; ++i)
                {
                    AudioSource source = audioSourceBuffer[i];
                    if (source.isPlaying)
                    {
                        source.Stop();
                    }

                    if (source.pitch == 0)
                    {
                        source.pitch = 1;
                    }
                    if (i <= CurrentLayerIndex)
                    {
                        source.volume = 1.0f;
                    }
                    else
                    {
                        source.volume = 0f;
                    }

                    source.PlayDelayed(delay);
                }
            }
            else
            {
                base.PlayDelayed(delay);
            }
        }

        /// <summary>
        /// Only the index is reset. Sources already playing keep their volumes until RestoreVolumes
        /// runs or Play is called again.
        /// </summary>
        public override void Reset()
        {
            CurrentLayerIndex = 0;
        }

        public virtual void AddLayer()
        {
            if (IsValid(sound))
            {
                CurrentLayerIndex++;
                // The index is clamped at the top. With three clips, calling AddLayer at index 2
                // leaves it at 2.
                if(CurrentLayerIndex >= sound.maxAudioSources)
                {
                    CurrentLayerIndex = sound.maxAudioSources - 1;
                }

                RestoreVolumes();
            }
        }

        public virtual void RemoveLayer()
        {
            if (IsValid(sound))
            {
                CurrentLayerIndex--;
                // The index is clamped at zero, so the first layer always stays audible.
                if (CurrentLayerIndex < 0)
                {
                    CurrentLayerIndex = 0;
                }

                RestoreVolumes();
            }
        }

        /// <summary>
        /// Changes volumes without stopping or restarting any source, which lets layers change
        /// while the effect is playing.
        /// </summary>
        protected virtual void RestoreVolumes()
        {
            if (IsValid(sound))
            {
                MultiClipSoundEffect multiClipEffect = (MultiClipSoundEffect)sound;

                for (int i = 0, len = multiClipEffect.Clips.Count; i < len; ++i)
                {
                    AudioSource source = audioSourceBuffer[i];
                    if (i <= CurrentLayerIndex)
                    {
                        source.volume = 1.0f;
                    }
                    else
                    {
                        source.volume = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// This type check is what makes every override fall back to the base controller for plain
        /// SoundEffect instances.
        /// </summary>
        protected virtual bool IsValid(SoundEffect effect)
        {
            return effect != null && effect is MultiClipSoundEffect;
        }
    }
}
