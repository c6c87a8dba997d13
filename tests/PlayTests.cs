using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xunit;
using static Harness;

public class PlayTests
{
    // One player fed a command at a time, so a test reads the board before it picks a move.
    sealed class Session : IDisposable
    {
        readonly Process p;
        public string[] Board;
        public string Text;
        // Frames since a tap or drag started the clock (-1: stopped); what its 2 points every 10 s
        // (not in Vegas) took off in the last command.
        int clock = -1;
        public int Drop;

        public Session(int seed, params string[] commands)
        {
            p = Start(NewData(), $"--seed {seed}");
            Do(commands.Prepend("key escape").Prepend(null).ToArray());
        }

        public string[] Do(params string[] commands)
        {
            foreach (var c in commands)
            {
                if (c != null)
                    p.StandardInput.WriteLine(c);
                Text = "";
                string l;
                while (!(Text += (l = p.StandardOutput.ReadLine()) + "\n").Contains("looks:") && l != null) { }
                Check(p, Text, l == null);
                Board = LastBoard(Text);
                if (c == null || c.Contains("startNewGame") || c.Contains("restartGame"))
                    clock = -1;
                else if (clock < 0 && (c.StartsWith("tap") || c.StartsWith("drag")))
                    clock = 0;
                int was = clock;
                clock += clock < 0 ? 0 : c.StartsWith("wait") ? (int)(double.Parse(c[5..]) * 60 + 0.5) : 60;
                Drop = Board[14].Contains("Vegas") ? 0 : 2 * (clock / 600 - was / 600);
            }
            return Board;
        }

        public void Dispose()
        {
            p.StandardInput.WriteLine("quit");
            p.WaitForExit();
        }
    }

    // A winning deal, two seconds into auto play.
    static readonly string[] Played = { "call Game startNewGame Winning", "gui AUTOPLAY", "wait 1", "gui AUTOPLAY" };

    static int V(string c) => Array.IndexOf("A 2 3 4 5 6 7 8 9 10 J Q K".Split(' '), c[..^1]) + 1;
    static int Score(string[] b) => int.Parse(Line(b, "score").Split(' ')[1].TrimStart('$'));
    static int Moves(string[] b) => int.Parse(Line(b, "score").Split(' ')[4]);

    // Whether pile t takes card c.
    static bool Fits(string[] b, int t, string c)
    {
        var top = Pile(b, t).LastOrDefault();
        if (t < 6)
            return top == null ? V(c) == 1 : top[^1] == c[^1] && V(c) == V(top) + 1;
        return top == null ? V(c) == 13 : top != "##" && "HD".Contains(top[^1]) != "HD".Contains(c[^1]) && V(top) == V(c) + 1;
    }

    // Where a tap sends the top card of pile a: a foundation, else the first column; -1: nowhere.
    static int Dest(string[] b, int a) => Enumerable.Range(2, 11).FirstOrDefault(t => t != a && Fits(b, t, Pile(b, a)[^1]), -1);

    // The waste or a column whose top card a tap moves (a column's only if that turns up a card or
    // empties it onto a card, so taps never go round in circles).
    static (int a, int to)? TapMove(string[] b)
    {
        foreach (int a in new[] { 1, 6, 7, 8, 9, 10, 11, 12 })
        {
            var p = Pile(b, a);
            int to = p.Length > 0 ? Dest(b, a) : -1;
            if (to >= 0 && (a == 1 || to < 6 || (p.Length > 1 ? p[^2] == "##" : Pile(b, to).Length > 0)))
                return (a, to);
        }
        return null;
    }

    // A run of two or more column cards that fits another column's card: (pile, index, destination).
    static (int a, int i, int to)? RunMove(string[] b)
    {
        for (int a = 6; a < 13; a++)
            for (int i = Array.LastIndexOf(Pile(b, a), "##") + 1; i < Pile(b, a).Length - 1; i++)
                for (int to = 6; to < 13; to++)
                    if (to != a && Pile(b, to).Length > 0 && Fits(b, to, Pile(b, a)[i]))
                        return (a, i, to);
        return null;
    }

    // The score a move of card i of pile a onto pile to earns.
    static int Add(string[] b, int a, int i, int to) => (to < 6 ? 10 : a == 1 ? 5 : 0) + (i > 0 && Pile(b, a)[i - 1] == "##" ? 5 : 0);

    // Taps (i < 0: top card) or drags card i of pile a onto pile to, and checks that it and the cards on
    // it landed there, the card they uncovered turned up, moves went up by one and the score by add.
    static void Move(Session s, int a, int i, int to, int? add = null)
    {
        var b = s.Board;
        var after = s.Do(i < 0 ? $"tap {a}" : $"drag {a} {i} {to}");
        i = i < 0 ? Pile(b, a).Length - 1 : i;
        add ??= Add(b, a, i, to);
        var from = Pile(b, a)[..i];
        if (from.Length > 0 && from[^1] == "##")
            from[^1] = Assert.Single(Pile(after, a)[^1..], c => c != "##");
        Assert.Equal(from, Pile(after, a));
        Assert.Equal(Pile(b, to).Concat(Pile(b, a)[i..]), Pile(after, to));
        Assert.Equal(Moves(b) + 1, Moves(after));
        // A Vegas balance is not clamped at 0.
        Assert.Equal(b[14].Contains('$') ? Score(b) + add.Value : Math.Max(0, Math.Max(0, Score(b) + add.Value) - s.Drop), Score(after));
    }

    // Runs the command and checks that the table, the score and the moves stayed as they were.
    static void Unchanged(Session s, string command)
    {
        var b = s.Board;
        var after = s.Do(command);
        Assert.Equal(Piles(b), Piles(after));
        Assert.Equal((Math.Max(Math.Min(0, Score(b)), Score(b) - s.Drop), Moves(b)), (Score(after), Moves(after)));
    }

    // Taps the stock empty, checking that each tap deals n cards (or what is left) face up onto the waste.
    static void DealOut(Session s, int n)
    {
        while (Pile(s.Board, 0).Length > 0)
        {
            var a = s.Board;
            int k = Math.Min(n, Pile(a, 0).Length);
            var after = s.Do("tap 0");
            Assert.Equal(Pile(a, 0).Length - k, Pile(after, 0).Length);
            Assert.Equal(Pile(a, 1), Pile(after, 1)[..^k]);
            Assert.DoesNotContain("##", Pile(after, 1)[^k..]);
            Assert.Equal(Moves(a) + 1, Moves(after));
        }
    }

    // Deals out the stock, makes a move that is not a deal, then turns the stock over for the penalty.
    static string[] TurnOverAfterAMove(Session s, int deal, int penalty)
    {
        DealOut(s, deal);
        var (a, to) = TapMove(s.Board).Value;
        Move(s, a, -1, to);
        var b = s.Board;
        var back = s.Do("tap 0");
        Assert.Equal(Pile(b, 1).Length, Pile(back, 0).Length);
        Assert.Equal(Math.Max(0, Score(b) - penalty - s.Drop), Score(back));
        return b;
    }

    [Fact]
    public void TapsMoveCardsByTheRules()
    {
        using var s = new Session(16);
        // Waste and column cards go to a foundation (+10), else to the first column that takes them
        // (+5 from the waste); turning up a column card adds 5.
        var kinds = new HashSet<(bool, bool)>();
        for (int n = 0; n < 30 && kinds.Count < 4; n++)
        {
            if (TapMove(s.Board) is var (a, to))
            {
                kinds.Add((a == 1, to < 6));
                Move(s, a, -1, to);
            }
            else
                s.Do("tap 0");
        }
        Assert.Equal(4, kinds.Count);
        // A face-up card that fits nowhere, a face-down card and an empty pile stay as they were.
        var b = s.Board;
        Unchanged(s, "tap " + Enumerable.Range(6, 7).First(a => Pile(b, a).Length > 0 && Dest(b, a) < 0));
        Unchanged(s, "tap 12 0");
        Unchanged(s, "tap " + Enumerable.Range(2, 11).First(a => Pile(b, a).Length == 0));
    }

    [Fact]
    public void DragsDropOnlyWhereTheRulesAllow()
    {
        using var s = new Session(2, Played);
        // A foundation card dropped on a column costs 15; dropped straight back, reversing that move,
        // it earns nothing (Game.CalScore).
        var b = s.Board;
        var (f, t) = (from a in Enumerable.Range(2, 4) from to in Enumerable.Range(6, 7)
                      where Pile(b, a).Length > 0 && Fits(b, to, Pile(b, a)[^1]) select (a, to)).First();
        Move(s, f, Pile(b, f).Length - 1, t, -15);
        Move(s, t, Pile(b, t).Length, f, 0);
        // Cards, then a run of several, go where they are dropped if the pile takes them.
        for (int n = 0; n < 20 && RunMove(s.Board) == null; n++)
        {
            if (TapMove(s.Board) is var (a, to))
                Move(s, a, Pile(s.Board, a).Length - 1, to);
            else
                s.Do("tap 0");
        }
        var (ra, ri, rto) = RunMove(s.Board).Value;
        Move(s, ra, ri, rto);
        // Dropped on a pile that does not take it, a card goes back; a face-down card is not picked up.
        b = s.Board;
        int c = Enumerable.Range(6, 7).First(a => Pile(b, a).Length > 0);
        Unchanged(s, $"drag {c} {Pile(b, c).Length - 1} " + Enumerable.Range(6, 7).First(to => !Fits(b, to, Pile(b, c)[^1])));
        Unchanged(s, "drag 12 0 6");
    }

    [Fact]
    public void StockTurnsOverWhenEmpty()
    {
        using var s = new Session(7, Played);
        DealOut(s, 1);
        // The empty stock takes the waste back face down and deals it again in the same order;
        // straight after a deal, which it reverses, that costs nothing (Game.CalScore).
        var b = s.Board;
        var back = s.Do("tap 0");
        Assert.Equal(Enumerable.Repeat("##", Pile(b, 1).Length), Pile(back, 0));
        Assert.Empty(Pile(back, 1));
        Assert.Equal((Score(b) - s.Drop, Moves(b) + 1), (Score(back), Moves(back)));
        Assert.Equal(Pile(b, 1)[..1], Pile(s.Do("tap 0"), 1));
        // After any other move it costs 100 points, which undo gives back with the waste.
        var before = TurnOverAfterAMove(s, 1, 100);
        var undone = s.Do("click Undo");
        Assert.Equal(Pile(before, 1), Pile(undone, 1));
        Assert.Equal(Score(before) - s.Drop, Score(undone));
        // Deal-3, the same deal again: three cards a tap; turning the stock over after a move costs 20 points.
        s.Do("call Game updateDeal3 true", "call Game restartGame");
        TurnOverAfterAMove(s, 3, 20);
    }

    [Fact]
    public void UndoTakesBackAMoveWithItsScoreAndFaceDownCard()
    {
        using var s = new Session(7);
        Unchanged(s, "click Undo");
        var start = s.Board;
        var (a, to) = TapMove(start).Value;
        Assert.Equal("##", Pile(start, a)[^2]);
        Move(s, a, -1, to);
        int score = Score(s.Board);
        var one = s.Do("tap 0", "click Undo");
        Assert.Equal(Enumerable.Repeat("##", 24), Pile(one, 0));
        Assert.Equal((0, score, 1), (Pile(one, 1).Length, Score(one), Moves(one)));
        var none = s.Do("click Undo");
        Assert.Equal(Piles(start), Piles(none));
        Assert.Equal((0, 0), (Score(none), Moves(none)));
    }

    [Fact]
    public void VegasStartsAt52DownWithLimitedPasses()
    {
        using var s = new Session(7, "call Game startNewGame VegasMode");
        Assert.StartsWith("score $-52 | moves 0", Line(s.Board, "score"));
        Assert.EndsWith("mode VegasMode | deals left 1", Line(s.Board, "score"));
        // A card onto a foundation earns $5, on to another foundation nothing; undo takes the $5 back.
        Assert.StartsWith("score $-47", Line(s.Do("tap 8"), "score"));
        Move(s, 2, 0, 3, 0);
        Assert.StartsWith("score $-52 | moves 0", Line(s.Do("click Undo", "click Undo"), "score"));
        // A win past 30 s earns 52 times $5 and no time bonus; the next deal waits out its animation.
        Assert.StartsWith("score $208", Line(s.Do("wait 31", "gui AUTOPLAY", "wait 60"), "score"));
        // Deal-1: one pass through the stock.
        s.Do("call Game startNewGame VegasMode");
        DealOut(s, 1);
        Unchanged(s, "tap 0");
        // Deal-3: three passes, counted down on the stock; undoing a turn-over gives its pass back.
        s.Do("call Game updateDeal3 true", "call Game startNewGame VegasMode");
        for (int left = 3; left > 0; left--)
        {
            DealOut(s, 3);
            Assert.EndsWith($"deals left {left}", Line(s.Board, "score"));
            if (left == 1)
                Unchanged(s, "tap 0");
            else
                Assert.Equal(24, Pile(s.Do("tap 0"), 0).Length);
            if (left == 3)
            {
                Assert.EndsWith("deals left 3", Line(s.Do("click Undo"), "score"));
                Assert.Equal(24, Pile(s.Board, 1).Length);
                s.Do("tap 0");
            }
        }
    }

    [Fact]
    public void RestartDealsTheSameCards()
    {
        using var s = new Session(7);
        var start = s.Board;
        s.Do("tap " + TapMove(start).Value.a);
        // Only the waste's top card moves: after 17 deals, 5H under its top 4C would take both onto 6S.
        var dealt = Enumerable.Range(0, 24).Select(n =>
        {
            if (n == 17)
                Unchanged(s, "drag 1 15 6");
            return Pile(s.Do("tap 0"), 1)[^1];
        }).ToArray();
        var again = s.Do("call Game restartGame");
        Assert.Equal(Piles(start), Piles(again));
        Assert.StartsWith("score 0 | moves 0 | time 00:00", Line(again, "score"));
        Assert.Equal(dealt, Enumerable.Range(0, 24).Select(_ => Pile(s.Do("tap 0"), 1)[^1]));
    }

    // Each foundation holds one suit from Ace to King, and nothing is left elsewhere.
    static void AssertWon(string[] b)
    {
        for (int f = 2; f < 6; f++)
        {
            Assert.Equal(Enumerable.Range(1, 13), Pile(b, f).Select(V));
            Assert.Single(Pile(b, f).Select(c => c[^1]).Distinct());
        }
        Assert.All(new[] { 0, 1, 6, 7, 8, 9, 10, 11, 12 }, a => Assert.Empty(Pile(b, a)));
    }

    [Fact]
    public void AutoCollectFinishesWhenAllCardsAreFaceUp()
    {
        using var s = new Session(1, "call Game startNewGame Winning");
        Unchanged(s, "click AutoCollect");
        var b = AllFaceUp(s);
        Assert.Contains("DailogDlg", Line(b, "dialogs"));
        var won = s.Do("click AutoCollect", "wait 5");
        AssertWon(won);
        Assert.DoesNotContain("DailogDlg", Line(won, "dialogs"));
        // Won by taps instead, the game stays won: a later tap starts neither the clock nor the score timer.
        using var t = new Session(1, "call Game startNewGame Winning");
        AllFaceUp(t);
        for (int n = 0; n < 52 && TapMove(t.Board) is var (a, _); n++)
            t.Do("tap " + a);
        AssertWon(t.Board);
        Assert.Equal(Line(t.Board, "score"), Line(t.Do("tap 0", "wait 30"), "score"));
    }

    // Auto plays until the stock and waste are empty and every card is face up, then stops it.
    static string[] AllFaceUp(Session s)
    {
        s.Do("gui AUTOPLAY");
        for (int n = 0; n < 500 && (Pile(s.Board, 0).Length + Pile(s.Board, 1).Length > 0 || Piles(s.Board).Contains("##")); n++)
            s.Do("wait 0.05");
        return s.Do("gui AUTOPLAY");
    }

    [Fact]
    public void ResumedGameKeepsPassesHistoryAndStartCards()
    {
        var data = NewData();
        var first = Play(data, 3, new[] { "key escape", "call Game updateDeal3 true", "call Game startNewGame VegasMode" }
            .Concat(Enumerable.Repeat("tap 0", 10)).Append("key escape").ToArray());
        var next = Play(data, 5, "click Undo", "call Game restartGame");
        // Undo takes back the last deal, the pass used stays; restart deals the first cards again, with all three passes.
        var undone = Before(next, "call Game restartGame");
        Assert.Equal((24, 0, 9), (Pile(undone, 0).Length, Pile(undone, 1).Length, Moves(undone)));
        Assert.EndsWith("deals left 2", Line(undone, "score"));
        Assert.Equal(Piles(Steps(first)[3]), Piles(LastBoard(next)));
        Assert.EndsWith("deals left 3", Line(LastBoard(next), "score"));
    }
}
