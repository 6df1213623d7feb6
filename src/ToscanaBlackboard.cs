using System;
using System.Collections.Generic;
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

    /// <summary>The boosters chosen before a level, spent when the level starts.</summary>
    public List<PowerupType> boostersToExecuteInGame = new List<PowerupType>();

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

    /// <summary>
    /// The number of the level played next: the next level in normal progression; in the
    /// end-content challenge, the level its list holds at the challenge's next position.
    /// </summary>
    public int NextLevelRealIndex
    {
        get
        {
            if (savegame.CurrentGameContext == Savegame.GameContext.EndLevelContent)
            {
                var info = savegame.GetProgressionInfo<Savegame.EndLevelContentProgressionInfo>(Savegame.GameContext.EndLevelContent);
                return info.levelsIdxs[info.nextLevel - 1];
            }
            return savegame.GetNextLevel(Savegame.GameContext.NormalProgression);
        }
    }

    /// <summary>The Resources path of the next level's JSON, e.g. "Levels/Level_3".</summary>
    public string PathForNextLevel
    {
        get { return LevelPath(NextLevelRealIndex); }
    }

    /// <summary>True once normal progression has passed the last level there is.</summary>
    public bool EndOfLevelsReached
    {
        get { return Resources.Load<TextAsset>(LevelPath(savegame.GetNextLevel(Savegame.GameContext.NormalProgression))) == null; }
    }

    private static string LevelPath(int level)
    {
        return "Levels/Level_" + level;
    }

    void Awake()
    {
        IsFirstSession = !Savegame.Exists();
        savegame = Savegame.Load();
        savegame.Save();
    }
}
