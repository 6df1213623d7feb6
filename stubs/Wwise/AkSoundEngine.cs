// Stand-in for the Wwise sound engine's Unity integration (AkSoundEngine, AkBankManager): it prints
// each event it posts and answers bank loads, asynchronous ones on the next frame, with their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT { AK_Success = 1, AK_FileNotFound = 66 }

public static class AkSoundEngine
{
    static uint nextPlayingId = 1;
    /// <summary>
    /// Nothing plays: the event is only printed, and the playing IDs just count up from 1.
    /// </summary>
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        Console.Out.WriteLine($"[Wwise] PostEvent {eventName}" + (gameObject != null ? $" on {gameObject.name}" : ""));
        return nextPlayingId++;
    }
    public static AKRESULT Suspend() { Console.Out.WriteLine("[Wwise] Suspend"); return AKRESULT.AK_Success; }
    public static AKRESULT WakeupFromSuspend() { Console.Out.WriteLine("[Wwise] WakeupFromSuspend"); return AKRESULT.AK_Success; }
}

public static class AkCallbackManager
{
    public delegate void BankCallback(uint in_bankID, IntPtr in_InMemoryBankPtr, AKRESULT in_eLoadResult, uint in_memPoolId, object in_Cookie);
}

public static class AkBankManager
{
    static readonly Dictionary<string, uint> loaded = new Dictionary<string, uint>();
    static readonly Queue<Action> pending = new Queue<Action>();
    static uint nextId = 1;
    static AkBankDispatcher dispatcher;

    /// <summary>Delivers the callbacks of asynchronous loads once a frame.</summary>
    public class AkBankDispatcher : MonoBehaviour
    {
        void Update() { while (pending.Count > 0) pending.Dequeue()(); }
    }

    static AKRESULT Load(string name, out uint id)
    {
        id = 0;
        if (string.IsNullOrEmpty(name)) return AKRESULT.AK_FileNotFound;
        if (!loaded.TryGetValue(name, out id)) { id = nextId++; loaded[name] = id; }
        Console.Out.WriteLine($"[Wwise] LoadBank {name}");
        return AKRESULT.AK_Success;
    }

    /// <summary>
    /// The decode flags are ignored and no bank file is read; any non-empty name succeeds.
    /// </summary>
    public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank) => Load(name, out _);

    public static void LoadBankAsync(string name, AkCallbackManager.BankCallback callback = null)
    {
        if (dispatcher == null)
        {
            var go = new GameObject("[AkBankManager]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            dispatcher = go.AddComponent<AkBankDispatcher>();
        }
        pending.Enqueue(() =>
        {
            var result = Load(name, out var id);
            callback?.Invoke(id, IntPtr.Zero, result, 0, null);
        });
    }

    public static void UnloadBank(string name)
    {
        if (!string.IsNullOrEmpty(name) && loaded.Remove(name)) Console.Out.WriteLine($"[Wwise] UnloadBank {name}");
    }
}
