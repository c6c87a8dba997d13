/*
 * Checks the dialogs that messages and buttons open and which one Escape closes. It also covers
 * the hint and its fallback to NoValidMoveDlg, the bottom bar toggle, and the end of a won game.
 * Dialogs reads a board's dialog names with the most recently opened first, which lets the tests
 * check which dialog is on top.
 */
using System;
using System.Linq;
using Xunit;
using static Harness;

// Dialogs by message, button and Escape; the hint; the bottom bar; the end of a won game.
public class DialogTests
{
    /// <summary>
    /// Drops the nine-character "dialogs: " label, splits the entries on "; " and keeps the first
    /// word of each, which is the name without its {…} details.
    /// </summary>
    static string[] Dialogs(string[] b) => Line(b, "dialogs: ")[9..].Split("; ").Select(d => d.Split(' ')[0]).ToArray();
    static readonly string[] Seconds = Enumerable.Repeat("wait 1", 50).ToArray();

    [Fact]
    public void ButtonsAndMessagesOpenDialogsAndEscapeClosesTheLastOpened()
    {
        // Every MsgID whose name starts with Show is sent in turn, and each one is followed by an
        // Escape.
        var ids = Enum.GetNames<MsgDefine.MsgID>().Where(id => id.StartsWith("Show")).ToArray();
        var b = Steps(Play(NewData(), 1, new[] { "key escape", "click Setting", "click Game", "key escape" }
            .Concat(ids.SelectMany(id => new[] { "call MsgFacade sendMsg " + id + " null", "key escape" })).ToArray()));
        Assert.Contains("SettingDlg", Dialogs(b[2]));
        Assert.Equal(new[] { "GameOptionDlg", "SettingDlg" }, Dialogs(b[3]).Take(2));
        Assert.Equal("SettingDlg", Dialogs(b[4])[0]);
        // Boards 0 to 4 are the start and the first four commands, so message i opens on board
        // 2i+5 and its Escape closes it on board 2i+6.
        for (int i = 0; i < ids.Length; i++)
        {
            // Two IDs name their dialog differently; the others drop the "Show" prefix, so
            // ShowHighScoreDlg gives HighScoreDlg.
            var name = ids[i] switch { "ShowNoValidDlg" => "NoValidMoveDlg", "ShowDailyWinDlg" => "DailyVictoryDlg", var id => id[4..] };
            Assert.Contains(name, Dialogs(b[2 * i + 5]));
            Assert.DoesNotContain(name, Dialogs(b[2 * i + 6]));
        }
    }

    [Fact]
    public void HintShowsTheFirstMoveByPriorityAndItCanBePlayed()
    {
        // Waste AD to a foundation comes before Column1's 5S onto 6H.
        var b = Steps(Play(NewData(), 1, "key escape", "tap 0", "tap 0", "click Hint", "drag 1 1 2"));
        // Two stock taps leave 6D and AD on the waste, with AD on top.
        Assert.Equal(new[] { "6D", "AD" }, Pile(b[3], 1));
        Assert.Equal("hint: AD -> [2] Foundation1", Line(b[4], "hint"));
        // "drag 1 1 2" moves the card at index 1 of the waste onto pile 2, and the hint line then
        // clears.
        Assert.Equal(new[] { "AD" }, Pile(b[5], 2));
        Assert.Equal("hint: -", Line(b[5], "hint"));
    }

    [Fact]
    public void HintOpensNoValidMoveDlgOnceTheStockHasBeenGoneThrough()
    {
        // Auto play leaves seed 1 stuck with the stock used up and 5 cards on the waste.
        var b = Steps(Play(NewData(), 1, new[] { "key escape", "gui AUTOPLAY", "wait 30", "click Hint" }
            .Concat(Enumerable.Repeat("tap 0", 6)).Append("click Hint").ToArray()));
        Assert.Empty(Pile(b[3], 0));
        Assert.Equal("hint: 10D -> [0] Stock", Line(b[4], "hint"));
        Assert.DoesNotContain("NoValidMoveDlg", Dialogs(b[4]));
        // After six more stock taps the waste holds its 5 cards again. Only now does Hint open
        // NoValidMoveDlg instead of naming the stock.
        Assert.Equal(5, Pile(b[10], 1).Length);
        Assert.Contains("NoValidMoveDlg", Dialogs(b[11]));
    }

    [Fact]
    public void ShowBottomHidesAndShowsTheBottomBar()
    {
        var b = Steps(Play(NewData(), 1, "key escape", "click ShowBottom", "click ShowBottom"));
        Assert.Equal("bottom: Hint Undo Auto Game Settings Daily Menu | Random", Line(b[1], "bottom"));
        // The first ShowBottom leaves only Menu and Random, and the second restores the line of
        // b[1].
        Assert.Equal("bottom: Menu | Random", Line(b[2], "bottom"));
        Assert.Equal(Line(b[1], "bottom"), Line(b[3], "bottom"));
    }

    // Seed 5 is won by auto play; AllCleared, then the dialog, then Escape deals again.
    static void AssertWinEnds(string output, string dialog)
    {
        var b = Steps(output);
        int cleared = Array.FindIndex(b, x => Dialogs(x).Contains("AllCleared"));
        Assert.True(cleared > 0, "no AllCleared");
        // All 52 cards sit on foundations 2 to 5 once AllCleared is shown.
        Assert.Equal(52, Enumerable.Range(2, 4).Sum(f => Pile(b[cleared], f).Length));
        int shown = Array.FindIndex(b, x => Dialogs(x).Contains(dialog));
        var last = b[^2]; // after the Escape ([^1] follows quit)
        // The record dialog must appear after AllCleared and before the board of the closing
        // Escape.
        Assert.InRange(shown, cleared + 1, b.Length - 3);
        Assert.DoesNotContain("AllCleared", Dialogs(b[shown]));
        Assert.DoesNotContain(dialog, Dialogs(last));
        // A full stock and zero moves after the Escape show a fresh deal.
        Assert.Equal(24, Pile(last, 0).Length);
        Assert.Contains("moves 0 |", Line(last, "score"));
    }

    [Fact]
    public void WinEndsWithAllClearedThenNewRecordDlgWhoseEscapeDeals()
    {
        var win = new[] { "key escape", "gui AUTOPLAY" }.Concat(Seconds);
        AssertWinEnds(Play(NewData(), 5, win.Append("key escape").ToArray()), "NewRecordDlg");
        // Closed by its own button it deals too; Escape then no longer deals but saves the next game.
        var data = NewData();
        // A second fresh data folder, so this run starts without the first run's records.
        Play(data, 5, win.Concat(new[] { "call NewRecordDlg onClose", "tap 0", "key escape", "key escape" }).ToArray());
        // The next run resumes at one move, which means the tap made after the button's deal was
        // saved.
        Assert.Contains("moves 1 |", Line(Steps(Play(data, 5))[0], "score"));
    }

    [Fact]
    public void WinBelowTheStoredTopSevenGetsWinDlg()
    {
        var data = NewData();
        // Fills rank slots 0 to 6 with 9999, so seed 5's win ranks below all seven.
        Play(data, 5, Enumerable.Range(0, 7).Select(i => $"call LocalDB updateRankScore 9999 {i}").ToArray());
        AssertWinEnds(Play(data, 5, Seconds.Prepend("gui AUTOPLAY").Append("key escape").ToArray()), "WinDlg");
    }
}
