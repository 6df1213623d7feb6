using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>
    /// Moves to a day with the given steps of its graph open, as node indices separated by ','
    /// ("3,5"); with none given the day starts from its beginning.
    /// </summary>
    public void SetCurrentDayAndNodes(int day, string nodes)
    {
        savegame.CurrentDay = day;
        savegame.OpenNodesIDs = null;
        if (nodes != null)
        {
            var graph = Resources.Load<DayGraph>(DayPath(day));
            savegame.OpenNodesIDs = nodes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(idx => ((SequenceBaseNode)graph.nodes[int.Parse(idx)]).NodeGuid)
                .ToList();
        }
        savegame.Save();
    }

    /// <summary>
    /// The day and the indices of its open steps, as SetCurrentDayAndNodes takes them: "1_0,2"; the
    /// day alone ("1") when none are saved, which leaves them unsaved.
    /// </summary>
    public string GetDayAndCurrentNodes()
    {
        if (savegame.OpenNodesIDs == null)
        {
            return savegame.CurrentDay.ToString();
        }
        var graph = Resources.Load<DayGraph>(DayPath(savegame.CurrentDay));
        var nodes = graph == null
            ? Enumerable.Empty<string>()
            : savegame.OpenNodesIDs.Select(id => graph.nodes.FindIndex(node => ((SequenceBaseNode)node).NodeGuid == id).ToString());
        return savegame.CurrentDay + "_" + string.Join(",", nodes);
    }

    private static string DayPath(int day)
    {
        return "Day_" + day.ToString().PadLeft(4, '0');
    }

    void Awake()
    {
        IsFirstSession = !Savegame.Exists();
        savegame = Savegame.Load();
        savegame.Save();
    }
}
