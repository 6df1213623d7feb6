using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's saved progress, kept as JSON in the persistent data folder.
/// </summary>
public class Savegame
{
    /// <summary>Game is another name of NormalProgression: the context of the game's own levels.</summary>
    public enum GameContext { NormalProgression = 1, Game = NormalProgression, EndLevelContent }

    public class ProgressionInfo
    {
        public int nextLevel = 1;
    }

    public class EndLevelContentProgressionInfo : ProgressionInfo
    {
        public int lastAnimLevel = 1;
        public List<int> levelsIdxs = new List<int>();
        public long endTime;
        public int generationsCount;
        public string missionId;
    }

    public class PowerUpInfo
    {
        public int amount;
    }

    public class CharacterInfo
    {
        public string currentSkin = "DefaultSkin";
    }

    private const string FILE_NAME = "savegame.json";

    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

    public int coins;
    public int starsCount;
    public int CurrentDay;
    public GameContext CurrentGameContext = GameContext.NormalProgression;
    public string chapterMd5 = string.Empty;
    /// <summary>GUIDs of the day's open nodes; null when nothing is saved for the day, empty when the day is done.</summary>
    public List<string> OpenNodesIDs;
    public Dictionary<GameContext, ProgressionInfo> progression = new Dictionary<GameContext, ProgressionInfo>
    {
        { GameContext.NormalProgression, new ProgressionInfo() },
        { GameContext.EndLevelContent, new EndLevelContentProgressionInfo() },
    };
    public Dictionary<PowerupType, PowerUpInfo> powerUps = new Dictionary<PowerupType, PowerUpInfo>();
    public Dictionary<string, CharacterInfo> charactersInfo = new Dictionary<string, CharacterInfo>();
    public int lives = 5;
    /// <summary>When the next life is delivered (local ticks), while lives are below the maximum.</summary>
    public long nextLifeTicks;
    public long infiniteLivesEndTicks;
    /// <summary>The skin chosen for each customizable item of the map, by item name.</summary>
    public Dictionary<string, int> itemSkins = new Dictionary<string, int>();

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
    }

    public static bool Exists()
    {
        return File.Exists(FilePath);
    }

    public static Savegame Load()
    {
        return Exists() ? JsonConvert.DeserializeObject<Savegame>(File.ReadAllText(FilePath), settings) : new Savegame();
    }

    public void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented, settings));
    }

    public T GetProgressionInfo<T>(GameContext context) where T : ProgressionInfo
    {
        return progression[context] as T;
    }

    public int GetNextLevel()
    {
        return GetNextLevel(CurrentGameContext);
    }

    public int GetNextLevel(GameContext context)
    {
        return progression[context].nextLevel;
    }

    public void SetNextLevel(int level)
    {
        SetNextLevel(level, CurrentGameContext);
    }

    public void SetNextLevel(int level, GameContext context)
    {
        progression[context].nextLevel = level;
    }

    /// <summary>
    /// Moves on to the next day; its sequence starts from the beginning.
    /// </summary>
    public void NewDay()
    {
        CurrentDay++;
        OpenNodesIDs = null;
        Save();
    }
}
