using System;

/// <summary>
/// The player's lives, kept in the savegame. Below the maximum a new life is delivered every
/// LifeRefillMinutes (tweak, 30 by default), counted from when the first life went missing; while an
/// infinite-lives period lasts no life is spent.
/// </summary>
public class LivesSystem
{
    private static LivesSystem instance;

    public static LivesSystem Instance
    {
        get { return instance ?? (instance = new LivesSystem()); }
    }

    public int maxLives
    {
        get { return TweaksSystem.Instance.TryGetIntValue("MaxLives", 5); }
    }

    private static Savegame Savegame
    {
        get { return ToscanaBlackboard.Instance.savegame; }
    }

    private long RefillTicks
    {
        get { return TimeSpan.FromMinutes(TweaksSystem.Instance.TryGetIntValue("LifeRefillMinutes", 30)).Ticks; }
    }

    /// <summary>Setting lives below the maximum from full starts the delivery timer; the savegame is saved.</summary>
    public int Lives
    {
        get
        {
            Deliver();
            return Savegame.lives;
        }
        set
        {
            Deliver();
            var savegame = Savegame;
            if (savegame.lives >= maxLives && value < maxLives)
            {
                savegame.nextLifeTicks = ToscanaBlackboard.NowLocal.Ticks + RefillTicks;
            }
            savegame.lives = Math.Max(0, value);
            savegame.Save();
        }
    }

    public static bool InfiniteLives
    {
        get { return ToscanaBlackboard.NowLocal.Ticks < Savegame.infiniteLivesEndTicks; }
    }

    /// <summary>Adds minutes of infinite lives, after the period running now or from now.</summary>
    public static void AddInfiniteLivesPeriod(int minutes, bool save)
    {
        var savegame = Savegame;
        var from = Math.Max(ToscanaBlackboard.NowLocal.Ticks, savegame.infiniteLivesEndTicks);
        savegame.infiniteLivesEndTicks = from + TimeSpan.FromMinutes(minutes).Ticks;
        if (save)
        {
            savegame.Save();
        }
    }

    /// <summary>Zero when lives are full.</summary>
    public TimeSpan TimeUntilNextDelivery()
    {
        if (Lives >= maxLives)
        {
            return TimeSpan.Zero;
        }
        return new TimeSpan(Savegame.nextLifeTicks - ToscanaBlackboard.NowLocal.Ticks);
    }

    public static string GetTimerString(TimeSpan timeLeft)
    {
        return timeLeft.ToString(TimeSpanExtensions.TimerFormat.MinutesSeconds);
    }

    /// <summary>
    /// Adds the lives whose delivery time has come, up to the maximum; each one sets the next
    /// delivery one period later. E.g. 2 lives, due 10 min ago, 30 min period: 3 lives, next in 20 min.
    /// </summary>
    private void Deliver()
    {
        var savegame = Savegame;
        var now = ToscanaBlackboard.NowLocal.Ticks;
        if (savegame.lives >= maxLives || now < savegame.nextLifeTicks)
        {
            return;
        }
        var delivered = 1 + (now - savegame.nextLifeTicks) / RefillTicks;
        savegame.lives = (int)Math.Min(maxLives, savegame.lives + delivered);
        savegame.nextLifeTicks += delivered * RefillTicks;
    }
}
