using System;
using UnityEngine;

public static class DailyPush
{
    /// <summary>
    /// True on the first call of each calendar day; the day is remembered in PlayerPrefs.
    /// </summary>
    public static bool isANewDay()
    {
        string today = DateTime.Today.ToString("yyyyMMdd");
        if (PlayerPrefs.GetString("LastDay", "") == today)
        {
            return false;
        }
        PlayerPrefs.SetString("LastDay", today);
        return true;
    }
}
