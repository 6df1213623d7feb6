using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.Utils;
using UnityEngine;

/// <summary>
/// The game's analytics front. The analytics service itself is not part of this build: each event
/// is written as one line with its fields.
/// </summary>
public class Analytics : PersistentSingleton<Analytics>
{
    /// <summary>The next level as the player counts it in the current context.</summary>
    public static string NextLevelAnalyticsName
    {
        get { return "Level_" + ToscanaBlackboard.Instance.savegame.GetNextLevel(); }
    }

    /// <summary>The level file the next level plays.</summary>
    public static string NextRealLevelAnalyticsName
    {
        get { return "Level_" + ToscanaBlackboard.Instance.NextLevelRealIndex; }
    }

    public void Log(string eventName, Dictionary<string, object> parameters)
    {
        Debug.Log("[Analytics] " + eventName + " " + Fields(parameters));
    }

    /// <summary>The fields as "{name=value, ...}"; a field that holds fields is written the same way.</summary>
    public static string Fields(IDictionary<string, object> parameters)
    {
        string fields = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + (p.Value is IDictionary<string, object> inner ? Fields(inner) : p.Value)));
        return "{" + fields + "}";
    }

    /// <summary>A purchase with the soft currency: what was bought, what it gave and what it cost.</summary>
    public void LogVCTransaction(string transactionName, Reward[] rewards, int cost)
    {
        var parameters = new Dictionary<string, object> { { "transaction", transactionName }, { "cost", cost } };
        foreach (var info in Reward.GetAnalyticsInfo(rewards))
        {
            parameters[info.Key] = info.Value;
        }
        Log("vcTransaction", parameters);
    }
}

/// <summary>
/// Logs every button press of the UI.
/// </summary>
public class AnalyticsUIEventsListener : MonoBehaviour
{
    void OnEnable()
    {
        UIButtonClick.onAnyButtonClick += OnAnyButtonClick;
        PopupButton.OnAnyPopupButtonClick += OnAnyPopupButtonClick;
    }

    void OnDisable()
    {
        UIButtonClick.onAnyButtonClick -= OnAnyButtonClick;
        PopupButton.OnAnyPopupButtonClick -= OnAnyPopupButtonClick;
    }

    private void OnAnyPopupButtonClick(PopupButton button)
    {
        OnAnyButtonClick(button.id, null);
    }

    private void OnAnyButtonClick(string id, UIButtonClick button)
    {
        Analytics.Instance.Log("uiButtonClick", new Dictionary<string, object>
        {
            { "button", id },
            { "scene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name },
        });
    }
}

/// <summary>
/// First-time user experience steps, sent to analytics.
/// </summary>
public static class FTUELogger
{
    public static void LogFTUEAnalytic(string step)
    {
        Analytics.Instance.Log("ftue", new Dictionary<string, object> { { "step", step } });
    }
}
