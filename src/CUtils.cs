// Small shared helpers: time-gated actions, opening URLs and the remove-ads purchase check.
using System;
using System.Globalization;
using UnityEngine;

public static class CUtils
{

    const string ActionTimeKeyPrefix = "action_time_";
    const string RemoveAdsKey = "remove_ads";

    /// <summary>
    /// True when at least seconds have passed since SetActionTime(action). An action never
    /// stamped (or with an unreadable stamp) answers availableFirstTime.
    /// </summary>
    public static bool IsActionAvailable(string action, int seconds, bool availableFirstTime = true)
    {
        string key = ActionTimeKeyPrefix + action;
        if (!PlayerPrefs.HasKey(key))
        {
            return availableFirstTime;
        }

        long stamp;
        if (!long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out stamp))
        {
            return availableFirstTime;
        }

        return NowSeconds() - stamp >= seconds;
    }

    /// <summary>
    /// Stamps the action with the current time (unix seconds, UTC).
    /// </summary>
    public static void SetActionTime(string action)
    {
        PlayerPrefs.SetString(ActionTimeKeyPrefix + action, NowSeconds().ToString(CultureInfo.InvariantCulture));
    }

    public static void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// True only when a remove-ads purchase has been stored.
    /// </summary>
    public static bool IsAdsRemoved()
    {
        return PlayerPrefs.GetInt(RemoveAdsKey, 0) == 1;
    }

    static long NowSeconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
