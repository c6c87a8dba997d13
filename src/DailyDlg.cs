using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyDlg : BaseUI
{
    public Text monthText;
    public GameObject loading;

    // Today's month, added when the program has run into a month Global.Awake did not see.
    private static DailyOfMonthData thisMonth()
    {
        string key = DateTime.Today.ToString("yyyyMM");
        if (!Global.dailydata.ContainsKey(key))
        {
            Global.dailydata[key] = new DailyOfMonthData(DateTime.Today.Year, DateTime.Today.Month);
        }
        return Global.dailydata[key];
    }

    public override void show(object body = null, Action action = null)
    {
        DailyOfMonthData data = thisMonth();
        monthText.text = data.month + "/" + data.year + ": " + data.count + " crowns, cup " + data.cup;
        base.show(body, action);
    }

    public void OnClose()
    {
        hide();
        // Opened at the day's first start instead of a deal, so closing it deals one.
        if (Game.instance.getGameMode() == Game.GameMode.None)
        {
            Game.instance.StartGame();
        }
    }

    // Today, else the latest earlier day of the month without a crown; today again when all are won.
    public void ClickNearestDay()
    {
        DateTime today = DateTime.Today;
        int[] crowns = thisMonth().crowns;
        int day = today.Day;
        for (int d = day; d > 0; --d)
        {
            if (crowns[d - 1] == 0)
            {
                day = d;
                break;
            }
        }
        LocalDB.setInDailyDay(day);
        LocalDB.setCurDailyData(today.ToString("yyyyMM"));
        hide();
        Game.instance.startNewGame(Game.GameMode.Daily, new DateTime(today.Year, today.Month, day).ToString("yyyyMMdd"));
    }

    public void OnLoading()
    {
        loading.SetActive(true);
    }

    // Called on each leaderboard reply; done once all four lists are filled.
    public void HideLoading(bool done)
    {
        if (done)
        {
            loading.SetActive(false);
            MsgFacade.sendMsg(MsgDefine.MsgID.ShowRankListDlg, null);
        }
    }

    public void LoadingClose()
    {
        loading.SetActive(false);
    }
}
