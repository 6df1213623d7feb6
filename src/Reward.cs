using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An amount of one thing the player is given: coins, stars, lives or a power-up's stock. Reward
/// strings list them as "&lt;amount&gt;x&lt;name&gt;" joined by '|', e.g. "500xCoins|1xLives".
/// </summary>
public class Reward
{
    public enum RewardNames
    {
        Coins,
        Stars,
        Lives,
        ExtraMoves,
        HammerPowerUp,
        ExtraRocketsPowerUp,
        ExtraBombsPowerUp,
        ExtraColorBombsPowerUp,
    }

    private const string PowerUpSuffix = "PowerUp";

    public RewardNames name;
    public int amount;

    public Reward(RewardNames _name, int _amount)
    {
        name = _name;
        amount = _amount;
    }

    public static RewardNames GetPowerUpRewardName(PowerupType _type)
    {
        return (RewardNames)Enum.Parse(typeof(RewardNames), _type + PowerUpSuffix);
    }

    /// <summary>
    /// The rewards a reward string lists; an entry that is not "&lt;amount&gt;x&lt;name&gt;" with a
    /// known name is skipped.
    /// </summary>
    public static IEnumerable<Reward> TryParseRewards(string _rewards)
    {
        var list = new List<Reward>();
        foreach (var entry in _rewards.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var separator = entry.IndexOf('x');
            int amount;
            RewardNames name;
            if (separator > 0
                && int.TryParse(entry.Substring(0, separator).Trim(), out amount)
                && Enum.TryParse(entry.Substring(separator + 1).Trim(), out name))
            {
                list.Add(new Reward(name, amount));
            }
            else
            {
                Debug.LogWarning("Reward not understood: " + entry);
            }
        }
        return list;
    }

    /// <summary>The rewards as analytics fields: each name with its amount.</summary>
    public static Dictionary<string, object> GetAnalyticsInfo(params Reward[] _rewards)
    {
        var info = new Dictionary<string, object>();
        foreach (var reward in _rewards)
        {
            info[reward.name.ToString()] = reward.amount;
        }
        return info;
    }

    /// <summary>
    /// Gives the reward to the player. Extra moves are spent in the level that bought them, so
    /// there is nothing to keep for them.
    /// </summary>
    public void Award()
    {
        var savegame = ToscanaBlackboard.Instance.savegame;
        switch (name)
        {
            case RewardNames.Coins:
                savegame.coins += amount;
                break;
            case RewardNames.Stars:
                savegame.starsCount += amount;
                break;
            case RewardNames.Lives:
                LivesSystem.Instance.Lives += amount;
                break;
            case RewardNames.ExtraMoves:
                break;
            default:
                var type = (PowerupType)Enum.Parse(typeof(PowerupType), name.ToString().Replace(PowerUpSuffix, string.Empty));
                Savegame.PowerUpInfo info;
                if (!savegame.powerUps.TryGetValue(type, out info))
                {
                    info = new Savegame.PowerUpInfo();
                    savegame.powerUps.Add(type, info);
                }
                info.amount += amount;
                break;
        }
    }
}
