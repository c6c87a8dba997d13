/*
 * Before showing, fills the high score list from Game's rank scores and times, one line per dated
 * rank: position, score, time.
 */
using System;
using UnityEngine.UI;

public class HighScoreDlg : BaseUI
{
    public Text highScoreList;

    // A rank without a date has no game yet.
    public override void show(object body = null, Action action = null)
    {
        int[] scores = Game.instance.getRankScore();
        string[] times = Game.instance.getRankTime();
        string lines = "";
        for (int i = 0; i < scores.Length; ++i)
        {
            if (times[i] != "")
            {
                // Positions follow the index, so skipped ranks leave gaps in the numbering.
                lines += (i + 1) + ". " + scores[i] + " " + times[i] + "\n";
            }
        }
        highScoreList.text = lines.TrimEnd('\n');
        base.show(body, action);
    }
}
