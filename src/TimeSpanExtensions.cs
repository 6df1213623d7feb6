using System;

/// <summary>
/// Timer texts for a remaining time; a time already past reads as zero.
/// </summary>
public static class TimeSpanExtensions
{
    public enum TimerFormat
    {
        /// <summary>"01:02:03"</summary>
        HoursMinutesSeconds,
        /// <summary>"02:03", or with the hours when there are any</summary>
        MinutesSeconds,
    }

    public static string ToString(this TimeSpan timeSpan, TimerFormat format)
    {
        if (timeSpan < TimeSpan.Zero)
        {
            timeSpan = TimeSpan.Zero;
        }
        int hours = (int)timeSpan.TotalHours;
        if (format == TimerFormat.MinutesSeconds && hours == 0)
        {
            return string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", hours, timeSpan.Minutes, timeSpan.Seconds);
    }
}
