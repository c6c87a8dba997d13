/*
 * Sets up shared state on Awake: the singleton, the scene's EventSystem, and the daily progress
 * per month loaded from PlayerPrefs as JSON. Afterwards the current daily month always has an
 * entry. SaveDailyOfMonthData writes the whole dictionary back under the same key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;

public class Global : MonoBehaviour
{
    public enum GameSound
    {
        flingcard1,
        error,
        button,
        undo,
        shuffle1,
        newdeal,
        harp_flourish_1
    }

    public enum GameMusic
    {
        create_role
    }

    // Daily leaderboard names: these prefixes followed by the running day number.
    public const string RANK_DATA_HIGHSCORE_NAME = "daily_highscore_";
    public const string RANK_DATA_FEWESTMOVES_NAME = "daily_fewestmoves_";
    public const string RANK_DATA_SHORTTIME_NAME = "daily_shorttime_";
    public const string RANK_DATA_FIRSTGAME_NAME = "daily_firstgame_";

    public static Global instance;
    public static EventSystem system;
    // Daily progress by month, keyed "yyyyMM".
    public static Dictionary<string, DailyOfMonthData> dailydata;

    public Sprite[] nums;

    void Awake()
    {
        instance = this;
        system = FindObjectOfType<EventSystem>();
        // A missing key parses as {}, giving an empty dictionary.
        dailydata = JsonMapper.ToObject<Dictionary<string, DailyOfMonthData>>(PlayerPrefs.GetString("DailyData", "{}"));
        // Game reads the current daily month (today's unless another was chosen) directly.
        string month = LocalDB.getCurDailyData();
        if (!dailydata.ContainsKey(month))
        {
            // The year comes from the first four characters of the key, the month from the rest.
            dailydata[month] = new DailyOfMonthData(int.Parse(month.Substring(0, 4)), int.Parse(month.Substring(4)));
        }
    }

    public static bool intToBool(int value)
    {
        return value != 0;
    }

    public static void SaveDailyOfMonthData()
    {
        // Only sets the preference; it reaches disk on the next PlayerPrefs.Save.
        PlayerPrefs.SetString("DailyData", JsonMapper.ToJson(dailydata));
    }
}
