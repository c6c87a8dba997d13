/*
 * Runs each win animation, first as a preview and then after an auto-played win. It checks that
 * pile 13 takes all 52 cards and later gives them all back, with each foundation built as one full
 * suit and AllCleared shown.
 */
using System;
using System.Linq;
using Xunit;
using static Harness;

public class AnimationTests
{
    static readonly string[] Values = "A 2 3 4 5 6 7 8 9 10 J Q K".Split(' ');
    /// <summary>
    /// Sixty one-second waits cover the span that AssertPlaysToTheEnd allows for the cards to come
    /// back.
    /// </summary>
    static readonly string[] Seconds = Enumerable.Repeat("wait 1", 60).ToArray();

    // The animation anchor takes the 52 cards, and within 60 s gives them up again, with each
    // foundation holding one suit A to K and AllCleared open.
    static void AssertPlaysToTheEnd(string output)
    {
        var boards = Steps(output);
        int start = Array.FindIndex(boards, b => Pile(b, 13).Length == 52);
        Assert.True(start >= 0, "no animation took the cards");
        int end = Array.FindIndex(boards, start, b => Pile(b, 13).Length == 0);
        // The empty anchor must come at least one board after the take and within 59 more, so an
        // animation that never lets go fails here.
        Assert.InRange(end, start + 1, start + 59);
        Assert.Contains("AllCleared", Line(boards[end], "dialogs:"));
        var piles = Enumerable.Range(2, 4).Select(f => Pile(boards[end], f)).ToArray();
        foreach (var pile in piles)
        {
            // pile[0][^1] is the suit letter of the bottom card, so a foundation must read A, 2 …
            // K in that one suit, e.g. AD, 2D … KD.
            Assert.Equal(Values.Select(v => v + pile[0][^1]), pile);
        }
        // Four distinct suit letters rule out one suit being built on two foundations.
        Assert.Equal(4, piles.Select(p => p[0][^1]).Distinct().Count());
    }

    [Theory]
    [InlineData("Circle 0")]
    [InlineData("Circle 1")]
    [InlineData("FourCircle 0")]
    [InlineData("FourCircle 1")]
    [InlineData("ArchimedeanSpiralAnimator 0")]
    public void PreviewPlaysToTheEnd(string animation)
    {
        var output = Play(NewData(), "--seed 1 --test-animation " + animation, Seconds);
        // The game itself stays off: nothing dealt.
        Assert.All(Enumerable.Range(0, 2).Concat(Enumerable.Range(6, 7)), i => Assert.Empty(Pile(Steps(output)[0], i)));
        AssertPlaysToTheEnd(output);
    }

    [Fact]
    public void WonGamePlaysAnAnimationToTheEnd()
    {
        AssertPlaysToTheEnd(Play(NewData(), 1, new[] { "key escape", "call Game startNewGame Winning", "gui AUTOPLAY" }.Concat(Seconds).ToArray()));
    }
}
