/*
 * Shows four leaderboards as text, each set from a JSON array of rank and score entries;
 * DailyVictoryDlg also uses parse.
 */
using System;
using UnityEngine.UI;

public class RankListDlg : BaseUI
{
    // One leaderboard entry as IvyCloud answers it.
    public class Entry
    {
        public int rank;
        public long score;
    }

    public Text highScoreList;
    public Text fewestTimeList;
    public Text firstGameList;
    public Text fewestMovesList;

    public static Entry[] parse(string json)
    {
        return LitJson.JsonMapper.ToObject<Entry[]>(json);
    }

    private static string lines(string json)
    {
        return string.Join("\n", Array.ConvertAll(parse(json), e => e.rank + ". " + e.score));
    }

    public void SetHighScoreRankInfo(string json)
    {
        highScoreList.text = lines(json);
    }

    public void SetFewestTimeRankInfo(string json)
    {
        fewestTimeList.text = lines(json);
    }

    public void SetFirstGameRankInfo(string json)
    {
        firstGameList.text = lines(json);
    }

    public void SetFewestMovesRankInfo(string json)
    {
        fewestMovesList.text = lines(json);
    }
}
