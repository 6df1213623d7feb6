/*
 * Sends the game's sound, music and setting changes to Wwise as posted events, each named by the
 * last '/'-separated segment of its id. Until the default bank finishes loading, events are
 * queued; once it loads, the queue is replayed and base initialization runs. Banks are loaded and
 * unloaded by their short name, and the engine is suspended while the app is paused.
 */
using System.Collections.Generic;
using Pelmelio.Core;
using UnityEngine;

public class WWiseSoundManager : SoundManager
{
    const string SOUND_ID_ENABLE_SFX = "EffectsOn";
    const string SOUND_ID_DISABLE_SFX = "EffectsOff";

    const string SOUND_ID_ENABLE_MUSIC = "MusicOn";
    const string SOUND_ID_DISABLE_MUSIC = "MusicOff";

    public string defaultSoundBank = string.Empty;
    /// <summary>
    /// Maps short bank names to the in-memory pointer reported by a successful async load.
    /// </summary>
    public Dictionary<string, System.IntPtr> bankInfo;

    bool wwiseInitialized = false;
    /// <summary>
    /// Event names already reduced to their last segment, posted in order after the default bank
    /// loads.
    /// </summary>
    Queue<string> pendingSounds = new Queue<string>();

    void OnDestroy()
    {
        // Uses the same name reduction as loading, so the default bank is unloaded under the name
        // it was loaded by.
        AkBankManager.UnloadBank(ToscanaTools.GetSoundEvent(defaultSoundBank));
    }

    public override void Init()
    {
        bankInfo = new Dictionary<string, System.IntPtr>();
        LoadBankAsync(defaultSoundBank,
            () =>
            {
                wwiseInitialized = true;
                // wwiseInitialized is set first, so this posts directly instead of joining the
                // queue.
                SoundManager.Instance.PlaySound(SoundEvents.MUSIC_INIT);
                foreach (string _event in pendingSounds)
                {
                    SendWWiseEvent(ToscanaTools.GetSoundEvent(_event));
                }
                base.Init();
            },
            (_error) =>
            {
                // On failure wwiseInitialized stays false, so every later event is only queued.
                Debug.LogError(_error);
            }
        );
    }

    public override void EnableSFX(bool enable)
    {
        base.EnableSFX(enable);
        // Toggles are also Wwise events, queued like any other before initialization.
        SendWWiseEvent(enable ? SOUND_ID_ENABLE_SFX : SOUND_ID_DISABLE_SFX);
    }

    public override void EnableMusic(bool enable)
    {
        base.EnableMusic(enable);
        SendWWiseEvent(enable ? SOUND_ID_ENABLE_MUSIC : SOUND_ID_DISABLE_MUSIC);
    }

    public override void PlaySound(string soundId)
    {
        SendWWiseEvent(ToscanaTools.GetSoundEvent(soundId));
    }

    public override void PlayMusic(string musicId)
    {
        SendWWiseEvent(ToscanaTools.GetSoundEvent(musicId));
    }

    #region Events
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            AkSoundEngine.Suspend();
        }
        else
        {
            AkSoundEngine.WakeupFromSuspend();
        }
    }
    #endregion

    //Cargas sincronas
    public void LoadBank(string name)
    {
        // The name is passed as given, without the last-segment reduction that the async form
        // applies.
        AkBankManager.LoadBank(name, false, false);
    }

    //Cargas asincronas
    public void LoadBankAsync(
        string _bankName,
        System.Action _OnDone = null,
        System.Action<string> _OnFail = null)
    {
        // For example "Banks/Main" becomes "Main", and a name without '/' is unchanged.
        _bankName = ToscanaTools.GetSoundEvent(_bankName);

        AkBankManager.LoadBankAsync(_bankName,
            (uint in_bankID, System.IntPtr in_InMemoryBankPtr,
                AKRESULT in_eLoadResult, uint in_memPoolId,
                object in_Cookie) =>
            {
                if (in_eLoadResult == AKRESULT.AK_Success)
                {
                    bankInfo[_bankName] = in_InMemoryBankPtr;
                    _OnDone.SafeInvoke();
                }
                else
                {
                    _OnFail.SafeInvoke($"[{GetType().Name}] Error loading bank: {in_bankID} -- {in_eLoadResult}");
                }
            });
    }

    public void UnloadBank(string _bankName)
    {
        _bankName = ToscanaTools.GetSoundEvent(_bankName);
        AkBankManager.UnloadBank(_bankName);
        bankInfo.Remove(_bankName);
    }

    void SendWWiseEvent(string soundId)
    {
        if (!wwiseInitialized)
        {
            pendingSounds.Enqueue(soundId);
            return;
        }

        AkSoundEngine.PostEvent(soundId, this.gameObject);
    }
}
