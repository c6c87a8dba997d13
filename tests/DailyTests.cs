/*
 * Drives the daily challenge through DailyDlg. Choosing the nearest day deals that day's cards and
 * writes a deal file for it. Winning the day crowns it, stores its best result and ranks it. A
 * second Play on the same data folder checks what a later run keeps, and one test checks that
 * closing the dialog mid-game leaves the game as it was.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Harness;

public class DailyTests
{
    static readonly DateTime Today = DateTime.Today;

    /// <summary>
    /// Builds the deal file's name from the given day of the current month as yyyyMMdd, so only
    /// days that exist this month can be checked.
    /// </summary>
    static bool DealFile(string data, int day) => File.Exists(Path.Combine(data, "Daily", $"Solitaire{new DateTime(Today.Year, Today.Month, day):yyyyMMdd}True.txt"));

    [Fact]
    public void NearestDayDealsTodaysDealAgain()
    {
        var data = NewData();
        var first = LastBoard(Play(data, 1, "call DailyDlg ClickNearestDay"));
        Assert.Contains("mode Daily", Line(first, "score"));
        Assert.True(DealFile(data, Today.Day));
        // Today has started already: a deal at once. Another seed, yet the same daily cards.
        var output = Play(data, 2, "call DailyDlg ClickNearestDay");
        var start = Before(output, "call");
        Assert.DoesNotContain("DailyDlg", Line(start, "dialogs:"));
        // A full stock of 24 on the start board shows the deal came without the dialog.
        Assert.Equal(24, Pile(start, 0).Length);
        // Seed 2 would shuffle differently, so equal piles show that the daily deal does not
        // depend on the seed.
        Assert.Equal(Piles(first), Piles(LastBoard(output)));
    }

    [Fact]
    public void WinningTodayCrownsItShowsTheBestAndRanksIt()
    {
        var data = NewData();
        // Once today is crowned the nearest day is yesterday (today again on the 1st).
        int earlier = Math.Max(1, Today.Day - 1);
        var output = Play(data, 1, "call DailyDlg ClickNearestDay", "gui AUTOPLAY", "wait 60", "key escape",
            "call LocalDB getInDailyDay", $"call LocalDB setInDailyDay {Today.Day}", "call MsgFacade sendMsg LoadingRanking null");
        var won = Before(output, "key escape");
        var s = Line(won, "score").Split(" | ");
        // Strips the field labels: "score " and "moves " are six characters and "time " is five,
        // which leaves time as mm:ss.
        string score = s[0][6..], moves = s[1][6..], time = s[2][5..];
        Assert.All(Enumerable.Range(2, 4), f => Assert.Equal(13, Pile(won, f).Length));
        var dialogs = Line(won, "dialogs:");
        Assert.Contains($"{Today.Month}/{Today.Year}: 1 crowns", dialogs);
        Assert.Contains($"DailyVictoryDlg {{bestScore: {score} | bestMove: {moves} | bestTime: {time}}}", dialogs);

        // Escape on it deals the nearest day without a crown.
        var next = Before(output, "call LocalDB getInDailyDay");
        Assert.DoesNotContain("Daily", Line(next, "dialogs:"));
        Assert.StartsWith("score 0 | moves 0 | time 00:00 | mode Daily", Line(next, "score"));
        // Seven cards in pile 12, the last column, show a fresh deal.
        Assert.Equal(7, Pile(next, 12).Length);
        // Each call's result is echoed on the next line after "= ". The stored day must already be
        // the earlier one before setInDailyDay moves it back to today.
        Assert.Contains($"> call LocalDB getInDailyDay\n= {earlier}\n", output);
        Assert.True(DealFile(data, earlier));

        // Turns mm:ss into seconds, the form that fewestTimeList uses. For example, 01:35 gives 60
        // + 35 = 95.
        int seconds = int.Parse(time[..2]) * 60 + int.Parse(time[3..]);
        Assert.Contains($"RankListDlg {{highScoreList: 1. {score} | fewestTimeList: 1. {seconds} | firstGameList: 1. {score} | fewestMovesList: 1. {moves}}}",
            Line(LastBoard(output), "dialogs:"));

        // The crown is kept for the next run; the records' dialogs show the win (played: both days, the next start's deal).
        output = Play(data, 2, "call DailyDlg ClickNearestDay", "call LocalDB getInDailyDay", "call MsgFacade sendMsg ShowHighScoreDlg null",
            "call MsgFacade sendMsg ShowStatisticsDlg null", "call MsgFacade sendMsg ShowTrophyRoomDlg null");
        Assert.Contains($"= {earlier}\n", output);
        dialogs = Line(LastBoard(output), "dialogs:");
        Assert.Contains($"HighScoreDlg {{highScoreList: 1. {score} {Today:d} ", dialogs);
        // These games count only under deal1, and deal3 stays at zero.
        Assert.Contains($"{{deal1: games played 4 / games won 1 / fastest win {time} / fewest moves {moves} / high score {score} | deal3: games played 0 ", dialogs);
        Assert.Contains($"TrophyRoomDlg {{monthList: {Today.Month}/{Today.Year}: 1 crowns, cup 0}}", dialogs);
    }

    [Fact]
    public void SampleScoresAreRanked()
    {
        var data = NewData();
        // Auto_SendData posts to the boards of day 32: 2 September in a year not a leap year.
        Play(data, 1, "call LocalDB setCurDailyData 202609", "call LocalDB setInDailyDay 2");
        // A second run on the same data posts the samples and then loads the ranking. Each of the
        // four lists must then have the sample value in first place.
        var board = LastBoard(Play(data, 1, "gui Auto_SendData", "call MsgFacade sendMsg LoadingRanking null"));
        Assert.Contains("RankListDlg {highScoreList: 1. 11000 | fewestTimeList: 1. 70 | firstGameList: 1. 11000 | fewestMovesList: 1. 135}", Line(board, "dialogs:"));
    }

    [Fact]
    public void ClosingDailyDlgMidGameKeepsTheGame()
    {
        var output = Play(NewData(), 1, "key escape", "tap 0", "click Daily", "key escape");
        Assert.Contains("DailyDlg", Line(Before(output, "key escape"), "dialogs:"));
        var board = LastBoard(output);
        Assert.DoesNotContain("DailyDlg", Line(board, "dialogs:"));
        // The piles from before the dialog opened must be unchanged, and the single tap must still
        // count as a move.
        Assert.Equal(Piles(Before(output, "click Daily")), Piles(board));
        Assert.Contains("moves 1 ", Line(board, "score"));
    }
}
