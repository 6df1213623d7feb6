using System.Collections.Generic;
using Pelmelio.Core.Utils;
using Pelmelio.Sounds;
using UnityEngine;

/// <summary>
/// The game's sound interface. The built game uses the Wwise implementation (WWiseSoundManager),
/// which the Singletons/SoundManager prefab holds. Whether effects and music are on is kept.
/// </summary>
public class SoundManager : PersistentSingleton<SoundManager>
{
    private const string SFX_ENABLED_KEY = "SoundManager_SFXEnabled";
    private const string MUSIC_ENABLED_KEY = "SoundManager_MusicEnabled";

    protected Dictionary<string, SoundEffect> registeredSounds = new Dictionary<string, SoundEffect>();

    public bool sfxEnabled = true;
    public bool musicEnabled = true;

    /// <summary>
    /// Applies the player's saved choices.
    /// </summary>
    public virtual void Init()
    {
        EnableSFX(PlayerPrefs.GetInt(SFX_ENABLED_KEY, 1) == 1);
        EnableMusic(PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) == 1);
    }

    public virtual void EnableSFX(bool enable)
    {
        sfxEnabled = enable;
        PlayerPrefs.SetInt(SFX_ENABLED_KEY, enable ? 1 : 0);
    }

    public virtual void EnableMusic(bool enable)
    {
        musicEnabled = enable;
        PlayerPrefs.SetInt(MUSIC_ENABLED_KEY, enable ? 1 : 0);
    }

    /// <summary>
    /// Makes a sound effect known by its id; an id already known is replaced only when asked to.
    /// </summary>
    public virtual void RegisterSound(SoundEffect sound, bool replace)
    {
        if (replace || !registeredSounds.ContainsKey(sound.id))
        {
            registeredSounds[sound.id] = sound;
        }
    }

    public virtual void PlaySound(string soundId) { }

    public virtual void PlayMusic(string musicId) { }
}
