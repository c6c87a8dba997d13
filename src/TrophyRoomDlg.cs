/*
 * Lists every month of daily progress, one line each as month/year, crowns and cup, then shows the
 * dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrophyRoomDlg : BaseUI
{
    public Text monthList;

    // Months in order of their "yyyyMM" keys.
    public override void show(object body = null, Action action = null)
    {
        string lines = "";
        // Sorts a copy, leaving Global.dailydata itself unchanged.
        foreach (DailyOfMonthData data in new SortedDictionary<string, DailyOfMonthData>(Global.dailydata).Values)
        {
            lines += data.month + "/" + data.year + ": " + data.count + " crowns, cup " + data.cup + "\n";
        }
        monthList.text = lines.TrimEnd('\n');
        base.show(body, action);
    }
}
