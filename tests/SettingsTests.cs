/*
 * Runs the game twice on one data folder to check what a later start keeps: a saved game with its
 * score, clock and undo, the win records, the looks and the settings. Other tests follow the score
 * line through the deal-3 and Vegas switches, the score timer and the idle hint. One test moves a
 * language table away to check that loading still works without it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Harness;

// Save and resume, records, looks, deal and Vegas settings, the score and hint timers.
public class SettingsTests
{
    // A field of the score line: 0 score, 1 moves, 2 time, 3 mode, 4 deals left.
    static string F(string[] b, int i) => Line(b, "score").Split(" | ")[i];
    /// <summary>
    /// The time field reads "time mm:ss", so [5..7] is the minutes and [8..] the seconds. For
    /// example, time 02:07 gives 127.
    /// </summary>
    static int Secs(string[] b) => int.Parse(F(b, 2)[5..7]) * 60 + int.Parse(F(b, 2)[8..]);

    [Fact]
    public void EscapeSavesAndNextStartResumesScoreMovesTimerAndUndo()
    {
        var data = NewData();
        // 5S onto 6H; 6H 5S onto 7S turns up Column4's card (+5); a stock card.
        var saved = LastBoard(Play(data, 1, "key escape", "drag 6 0 9", "drag 9 3 7", "tap 0", "wait 3", "key escape"));
        Assert.Equal("score 5 | moves 3", string.Join(" | ", F(saved, 0), F(saved, 1)));
        var b = Steps(Play(data, 1, "click Undo", "click Undo", "tap 0", "wait 2"));
        Assert.Equal(Line(saved, "score"), Line(b[0], "score"));
        // After two undos only 5S onto 6H remains. Pile 9 holds 6H 5S again over its face-down
        // cards, 7S is back on pile 7, the stock is full and the +5 is gone.
        Assert.Equal(new[] { "##", "##", "##", "6H", "5S" }, Pile(b[2], 9));
        Assert.Equal(new[] { "##", "7S" }, Pile(b[2], 7));
        Assert.Equal(24, Pile(b[2], 0).Length);
        Assert.Equal("score 0 | moves 1", string.Join(" | ", F(b[2], 0), F(b[2], 1)));
        // The clock waits for a tap, then counts on from the saved time.
        Assert.Equal(Secs(saved), Secs(b[2]));
        // The 2 s wait after the tap must add 2 to 4 seconds to the saved time.
        Assert.InRange(Secs(b[4]), Secs(saved) + 2, Secs(saved) + 4);
    }

    [Fact]
    public void WinRecordsHoldAtNextStartAndTheWinLeavesNoSave()
    {
        var data = NewData();
        Play(data, 5, "key escape", "tap 0", "key escape");
        var won = LastBoard(Play(data, 5, "tap 0", "wait 2", "gui AUTOPLAY", "wait 45"));
        Assert.Equal(52, Enumerable.Range(2, 4).Sum(f => Pile(won, f).Length));
        var output = Play(data, 5, "call LocalDB getHighScore false", "call LocalDB getFewestMove false",
            "call LocalDB getRankScore 0", "call LocalDB getFastestWinTime false", "call LocalDB getRankTime 0");
        // Each call's answer is echoed on a line starting "= ", in the order the calls were made.
        var got = output.Split('\n').Where(l => l.StartsWith("= ")).Select(l => l[2..].Trim()).ToArray();
        var score = F(won, 0)[6..];
        // High score and rank-0 score must equal the won score, fewest moves the won moves, and
        // fastest win the won seconds.
        Assert.Equal(new[] { score, F(won, 1)[6..], score, Secs(won).ToString() }, got[..4]);
        Assert.NotEqual("", got[4]);
        Assert.True(Secs(won) > 0);
        // Not the game saved before the win (1 move): a new deal.
        var start = Steps(output)[0];
        Assert.Equal("moves 0", F(start, 1));
        Assert.Equal(24, Pile(start, 0).Length);
    }

    [Fact]
    public void CardBackFaceThemeAndLanguageChangeTheBoard()
    {
        var b = Steps(Play(NewData(), 1, "key escape", "call Game changeCardBack 1", "call Game changeCardFace 1",
            "call Game changeTheme 1", "call Game changeLanguage 1", "tap 0"));
        // b[1] shows the default looks. Each change then alters only its own part, and the face
        // change also switches the suit art.
        Assert.Equal("looks: theme=theme0 back=back0 face=face0 suit=spade0", Line(b[1], "looks"));
        Assert.Equal("looks: theme=theme0 back=back1 face=face0 suit=spade0", Line(b[2], "looks"));
        Assert.Equal("looks: theme=theme0 back=back1 face=face1 suit=spade1", Line(b[3], "looks"));
        Assert.Equal("looks: theme=theme1 back=back1 face=face1 suit=spade1", Line(b[4], "looks"));
        // A card turned up later has the new face too.
        Assert.Equal("looks: theme=theme1 back=back1 face=face1 suit=diamond1", Line(b[6], "looks"));
        // Takes the bottom line after the eight-character "bottom: " and keeps the words before "
        // | ".
        string[] Labels(string[] x) => Line(x, "bottom")[8..].Split(" | ")[0].Split(' ');
        Assert.Equal(7, Labels(b[5]).Length);
        // The new language shares no label with the old one.
        Assert.Empty(Labels(b[4]).Intersect(Labels(b[5])));
        // Without one language's table the others still load, and choosing it keeps the labels.
        var table = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "Hindi.xml");
        // The finally block moves the table back even when an assertion fails, so later tests
        // still find it.
        File.Move(table, table + ".off");
        try
        {
            var h = Steps(Play(NewData(), 1, "call Game changeLanguage 3", "call Game changeLanguage 4"));
            // The first change keeps the default labels, and the second still switches them.
            Assert.Equal(Labels(b[1]), Labels(h[1]));
            Assert.Empty(Labels(h[1]).Intersect(Labels(h[2])));
        }
        finally
        {
            File.Move(table + ".off", table);
        }
    }

    [Fact]
    public void CardBackAndTheSettingSwitchesHoldAtTheNextStart()
    {
        var data = NewData();
        // These changes are made in one run and read back by the next one.
        Play(data, 1, "key escape", "call Game changeCardBack 2", "call SettingDlg OnAllWinning true", "call SettingDlg OnAutoPrompt false");
        var b = Steps(Play(data, 1, "wait 20"));
        Assert.StartsWith("looks: theme=theme0 back=back2 ", Line(b[0], "looks"));
        Assert.Equal("mode Winning", F(b[0], 3));
        // With the automatic hint off, 20 s idle leaves no hint.
        Assert.Equal("hint: -", Line(b[1], "hint"));
    }

    [Fact]
    public void Deal3TakesEffectAtTheNextStockTapAndVegasAtTheNextDeal()
    {
        var data = NewData();
        var b = Steps(Play(data, 1, "key escape", "tap 0", "call Game updateDeal3 true", "tap 0",
            "call Game updateRuleVegas true", "call Game StartGame"));
        // The first tap deals one card; Deal3 applies only from the next tap, which adds 3.
        Assert.Single(Pile(b[2], 1));
        Assert.Equal(4, Pile(b[4], 1).Length);
        // Switching Vegas on leaves the running game in Random mode. StartGame then charges $-52
        // and allows 3 deals.
        Assert.Equal("score 0 | mode Random", string.Join(" | ", F(b[5], 0), F(b[5], 3)));
        Assert.Equal("score $-52 | moves 0 | time 00:00 | mode VegasMode | deals left 3", Line(b[6], "score"));
        var next = Steps(Play(data, 1, "tap 0"));
        Assert.Equal("mode VegasMode", F(next[0], 3));
        // The next run resumes in Vegas with deal 3 still on.
        Assert.Equal(3, Pile(next[1], 1).Length);
    }

    [Fact]
    public void ReduceScoreTimerTakesTwoEveryTenSecondsButNotInVegas()
    {
        var data = NewData();
        // The first tap starts the timer; 6D onto 7S scores 5 a second later.
        var b = Steps(Play(data, 1, "key escape", "tap 0", "tap 1", "wait 5", "wait 10", "wait 10", "call Game updateRuleVegas true"));
        // Each 10 s takes 2 from the score: 5, then 3, then 1.
        Assert.Equal(new[] { "score 5", "score 3", "score 1" }, new[] { b[4], b[5], b[6] }.Select(x => F(x, 0)));
        // In Vegas, 25 s leave the score at $-52.
        Assert.Equal("score $-52", F(LastBoard(Play(data, 1, "tap 0", "wait 25")), 0));
    }

    [Fact]
    public void NewVegasGameIsNotChargedByTheLastGamesTimer()
    {
        var b = LastBoard(Play(NewData(), 1, "key escape", "tap 0", "call Game startNewGame VegasMode", "wait 12"));
        Assert.Equal("score $-52", F(b, 0));
    }

    [Fact]
    public void AutomaticHintShowsAfterTwentySecondsIdle()
    {
        var b = Steps(Play(NewData(), 1, "key escape", "wait 18", "wait 2", "tap 0", "wait 17", "wait 3"));
        // The hint appears after 20 s idle, the tap clears it, and it needs another 20 s to come
        // back.
        Assert.Equal(new[] { false, true, false, false, true }, b[2..7].Select(x => Line(x, "hint") != "hint: -"));
    }
}
