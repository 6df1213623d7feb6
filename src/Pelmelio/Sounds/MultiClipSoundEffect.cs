/*
 * A sound effect that holds several clips to be played together as layers. The constructor copies
 * the given clips and sets maxAudioSources to their count, so there is one audio source per clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Sounds
{
    public class MultiClipSoundEffect : SoundEffect
    {
        public List<AudioClip> Clips;

        public MultiClipSoundEffect()
        {
            Clips = new List<AudioClip>();
        }

        public MultiClipSoundEffect(List<AudioClip> _audioClips, string _id) : this()
        {
            id = _id;
            // With a null list, Clips stays empty and maxAudioSources keeps the value inherited
            // from SoundEffect.
            if (_audioClips != null)
            {
                foreach (AudioClip clip in _audioClips)
                {
                    Clips.Add(clip);
                }

                maxAudioSources = Clips.Count;
            }
        }
    }
}
