/*
 * Before showing, writes per-mode statistics from LocalDB into two texts, one for single-card and
 * one for three-card dealing.
 */
using System;
using UnityEngine.UI;

public class StatisticsDlg : BaseUI
{
    public Text deal1;
    public Text deal3;

    public override void show(object body = null, Action action = null)
    {
        deal1.text = statistics(false);
        deal3.text = statistics(true);
        base.show(body, action);
    }

    // Fastest win and fewest moves stay at int.MaxValue until the first win.
    private static string statistics(bool deal3)
    {
        int time = LocalDB.getFastestWinTime(deal3);
        int moves = LocalDB.getFewestMove(deal3);
        // Time is read as seconds, so 75 prints 01:15.
        return "games played " + LocalDB.getPlayCount(deal3) + "\ngames won " + LocalDB.getGameWinCount(deal3)
            + "\nfastest win " + (time == int.MaxValue ? "-" : string.Format("{0:00}:{1:00}", time / 60, time % 60))
            + "\nfewest moves " + (moves == int.MaxValue ? "-" : moves.ToString()) + "\nhigh score " + LocalDB.getHighScore(deal3);
    }
}
