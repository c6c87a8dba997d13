/*
 * Wraps PlayerPrefs behind typed getters and setters. Bools are stored as 0 or 1, counters are
 * added to in place, records are split by deal mode, and the saved game is split by rule type.
 * Every getter gives a default when its key is absent, and every setter only changes the stored
 * value; nothing reaches disk until save. The update methods overwrite unconditionally, so
 * comparing a result with a record is left to callers.
 */
using System;
using UnityEngine;

/// <summary>
/// Settings, the saved game and the records, kept in PlayerPrefs so they outlive the program.
/// </summary>
public static class LocalDB
{
    // Records kept per deal mode use keys ending in 1 or 3.
    static string dealKey(string key, bool deal3)
    {
        // For example, dealKey("PlayCount", true) gives PlayCount3 and false gives PlayCount1.
        return key + (deal3 ? 3 : 1);
    }

    static bool getBool(string key, bool def)
    {
        // Any nonzero stored int reads as true.
        return PlayerPrefs.GetInt(key, def ? 1 : 0) != 0;
    }

    static void setBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    static void addInt(string key, int add)
    {
        // An absent counter starts at 0, so the first updatePlayCount(1, false) stores 1.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + add);
    }

    public static int getCardBackId()
    {
        // Appearance and language ids default to 0.
        return PlayerPrefs.GetInt("CardBackId", 0);
    }

    public static void updateCardBackId(int id)
    {
        PlayerPrefs.SetInt("CardBackId", id);
    }

    public static int getCardFaceId()
    {
        return PlayerPrefs.GetInt("CardFaceId", 0);
    }

    public static void updateCardFaceId(int id)
    {
        PlayerPrefs.SetInt("CardFaceId", id);
    }

    public static int getThemeId()
    {
        return PlayerPrefs.GetInt("ThemeId", 0);
    }

    public static void updateThemeId(int id)
    {
        PlayerPrefs.SetInt("ThemeId", id);
    }

    public static int getLanguageId()
    {
        return PlayerPrefs.GetInt("LanguageId", 0);
    }

    public static void updateLanguageId(int id)
    {
        PlayerPrefs.SetInt("LanguageId", id);
    }

    public static bool getAutoPrompt()
    {
        // Automatic prompting is on until turned off.
        return getBool("AutoPrompt", true);
    }

    public static void updateAutoPrompt(bool on)
    {
        setBool("AutoPrompt", on);
    }

    public static bool solitaireDeal3
    {
        get { return getBool("SolitaireDeal3", false); }
    }

    public static void updateSolitaireDeal3(bool deal3)
    {
        setBool("SolitaireDeal3", deal3);
    }

    // Read when the next game is dealt; a running game keeps its own Vegas state.
    public static bool solitaireRuleVegas
    {
        get { return getBool("SolitaireRuleVegas", false); }
    }

    public static void updateSolitaireRuleVegas(bool vegas)
    {
        setBool("SolitaireRuleVegas", vegas);
    }

    public static bool allwinning
    {
        get { return getBool("AllWinning", false); }
    }

    public static void updateAllwinning(bool on)
    {
        setBool("AllWinning", on);
    }

    public static Rules.RuleType lastGameType
    {
        // Stored as the enum's int; an absent key gives the RuleType whose value is 0.
        get { return (Rules.RuleType)PlayerPrefs.GetInt("LastGameType", 0); }
    }

    public static void updateLastGameType(Rules.RuleType type)
    {
        PlayerPrefs.SetInt("LastGameType", (int)type);
    }

    public static void updateGameMode(int mode)
    {
        PlayerPrefs.SetInt("GameMode", mode);
    }

    public static void updatePlayCount(int add, bool deal3)
    {
        addInt(dealKey("PlayCount", deal3), add);
    }

    public static int getPlayCount(bool deal3)
    {
        return PlayerPrefs.GetInt(dealKey("PlayCount", deal3), 0);
    }

    public static void updateGameWinCount(int add, bool deal3)
    {
        addInt(dealKey("WinCount", deal3), add);
    }

    public static int getGameWinCount(bool deal3)
    {
        return PlayerPrefs.GetInt(dealKey("WinCount", deal3), 0);
    }

    // Fastest time and fewest moves start at int.MaxValue so the first win replaces them.
    public static int getFastestWinTime(bool deal3)
    {
        return PlayerPrefs.GetInt(dealKey("FastestWinTime", deal3), int.MaxValue);
    }

    public static void updateFastestWinTime(int seconds, bool deal3)
    {
        // Overwrites whatever is stored; StatisticsDlg shows this value as minutes and seconds.
        PlayerPrefs.SetInt(dealKey("FastestWinTime", deal3), seconds);
    }

    public static int getFewestMove(bool deal3)
    {
        return PlayerPrefs.GetInt(dealKey("FewestMove", deal3), int.MaxValue);
    }

    public static void updateFewestMove(int moves, bool deal3)
    {
        PlayerPrefs.SetInt(dealKey("FewestMove", deal3), moves);
    }

    public static int getHighScore(bool deal3)
    {
        return PlayerPrefs.GetInt(dealKey("HighScore", deal3), 0);
    }

    public static void updateHighScore(int score, bool deal3)
    {
        PlayerPrefs.SetInt(dealKey("HighScore", deal3), score);
    }

    public static int getRankScore(int idx)
    {
        // One key per rank position, such as RankScore0 for idx 0; an empty slot reads 0.
        return PlayerPrefs.GetInt("RankScore" + idx, 0);
    }

    public static void updateRankScore(int score, int idx)
    {
        PlayerPrefs.SetInt("RankScore" + idx, score);
    }

    public static string getRankTime(int idx)
    {
        // An empty time marks an unused rank, and HighScoreDlg skips those.
        return PlayerPrefs.GetString("RankTime" + idx, "");
    }

    public static void updateRankTime(string time, int idx)
    {
        PlayerPrefs.SetString("RankTime" + idx, time);
    }

    // An empty anchor string means there is no saved game to resume.
    public static string getAnchorData(Rules.RuleType type)
    {
        // The key ends with the RuleType's name as the enum prints it, so each rule type keeps its
        // own saved game.
        return PlayerPrefs.GetString("AnchorData" + type, "");
    }

    public static void updateAnchorData(string data, Rules.RuleType type)
    {
        PlayerPrefs.SetString("AnchorData" + type, data);
    }

    public static void deleteAnchorData(Rules.RuleType type)
    {
        // Removes the key, so getAnchorData gives the empty string again.
        PlayerPrefs.DeleteKey("AnchorData" + type);
    }

    public static string getRuleExtraData(Rules.RuleType type)
    {
        // Extra rule data, empty when none is stored.
        return PlayerPrefs.GetString("RuleExtraData" + type, "");
    }

    public static void updateRuleExtraData(string data, Rules.RuleType type)
    {
        PlayerPrefs.SetString("RuleExtraData" + type, data);
    }

    public static int getRuleGameMode()
    {
        return PlayerPrefs.GetInt("RuleGameMode", 0);
    }

    public static void updateRuleGameMode(int mode)
    {
        PlayerPrefs.SetInt("RuleGameMode", mode);
    }

    // Vegas state of the saved game, apart from the setting for the next deal.
    public static bool getLastRuleVegas()
    {
        return getBool("LastRuleVegas", false);
    }

    public static void updateLastRuleVegas(bool vegas)
    {
        setBool("LastRuleVegas", vegas);
    }

    public static string getMoveHistoryData(Rules.RuleType type)
    {
        // An absent history reads as an empty JSON array.
        return PlayerPrefs.GetString("MoveHistory" + type, "[]");
    }

    public static void updateMoveHistoryData(string data, Rules.RuleType type)
    {
        PlayerPrefs.SetString("MoveHistory" + type, data);
    }

    public static int getMoveCount(Rules.RuleType type)
    {
        // A rule type with no saved game reads zero moves, score and time.
        return PlayerPrefs.GetInt("MoveCount" + type, 0);
    }

    public static void updateMoveCount(int count, Rules.RuleType type)
    {
        PlayerPrefs.SetInt("MoveCount" + type, count);
    }

    public static int getGameScore(Rules.RuleType type)
    {
        return PlayerPrefs.GetInt("GameScore" + type, 0);
    }

    public static void updateGameScore(int score, Rules.RuleType type)
    {
        PlayerPrefs.SetInt("GameScore" + type, score);
    }

    // Milliseconds.
    public static int getGameTime(Rules.RuleType type)
    {
        return PlayerPrefs.GetInt("GameTime" + type, 0);
    }

    public static void updateGameTime(int ms, Rules.RuleType type)
    {
        PlayerPrefs.SetInt("GameTime" + type, ms);
    }

    // The daily month ("yyyyMM", a Global.dailydata key) and day being played.
    public static string getCurDailyData()
    {
        // Until set, gives the current month, so Global creates that month's entry on first run.
        return PlayerPrefs.GetString("CurDailyData", DateTime.Today.ToString("yyyyMM"));
    }

    public static void setCurDailyData(string month)
    {
        PlayerPrefs.SetString("CurDailyData", month);
    }

    public static int getInDailyDay()
    {
        // Until set, gives today's day of the month.
        return PlayerPrefs.GetInt("InDailyDay", DateTime.Today.Day);
    }

    public static void setInDailyDay(int day)
    {
        PlayerPrefs.SetInt("InDailyDay", day);
    }

    public static void updateDailyTotalCount(int add)
    {
        addInt("DailyTotalCount", add);
    }

    public static void setHasShare()
    {
        setBool("HasShare", true);
    }

    public static void save()
    {
        // The only place in this class that flushes to disk.
        PlayerPrefs.Save();
    }
}
