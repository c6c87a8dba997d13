/*
 * Daily win dialog. It shows best score, moves and time, each from the first entry of a
 * leaderboard JSON array, and closes by sending HideDailyWinDlg.
 */
using UnityEngine.UI;

public class DailyVictoryDlg : BaseUI
{
    public Text bestScore;
    public Text bestMove;
    public Text bestTime;

    public void OnClose()
    {
        MsgFacade.sendMsg(MsgDefine.MsgID.HideDailyWinDlg, null);
    }

    // Each board is asked for its first entry only: the best one.
    public void SetBestScoreInfo(string json)
    {
        bestScore.text = RankListDlg.parse(json)[0].score.ToString();
    }

    public void SetBestMoveInfo(string json)
    {
        bestMove.text = RankListDlg.parse(json)[0].score.ToString();
    }

    public void SetBestTimeInfo(string json)
    {
        long s = RankListDlg.parse(json)[0].score;
        // The score is read as seconds: 125 shows 02:05.
        bestTime.text = string.Format("{0:00}:{1:00}", s / 60, s % 60);
    }
}
