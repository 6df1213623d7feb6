using System;
using Pelmelio.Core.Utils;
using UnityEngine;

/// <summary>
/// Game-wide state shared by the scenes: the savegame and the session's flags.
/// </summary>
public class ToscanaBlackboard : PersistentSingleton<ToscanaBlackboard>
{
    private static readonly DateTime sessionStart = DateTime.Now;

    public Savegame savegame;

    public bool DisableTutorials { get; set; }

    /// <summary>
    /// True when this run started with no saved progress.
    /// </summary>
    public bool IsFirstSession { get; private set; }

    /// <summary>
    /// The local time, moving on with the game's clock from the start of the session.
    /// </summary>
    public static DateTime NowLocal
    {
        get { return sessionStart.AddSeconds(Time.realtimeSinceStartup); }
    }

    void Awake()
    {
        IsFirstSession = !Savegame.Exists();
        savegame = Savegame.Load();
        savegame.Save();
    }
}
