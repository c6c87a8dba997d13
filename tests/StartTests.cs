/*
 * Checks the first start, where DailyDlg shows until Escape deals a fresh layout, and that an
 * Escape mid-game saves a game that the next run resumes.
 */
using System.Linq;
using Xunit;
using static Harness;

public class StartTests
{
    [Fact]
    public void FirstStartShowsDailyAndEscapeDeals()
    {
        var output = Play(NewData(), 1, "key escape");
        var start = output.Substring(0, output.IndexOf("> key escape"));
        Assert.Contains("DailyDlg", Line(LastBoard(start), "dialogs:"));
        var board = LastBoard(output);
        Assert.Equal(24, Pile(board, 0).Length);
        // Column k is pile 5+k: k cards, k-1 face down ("##"), and the last one face up.
        for (int k = 1; k <= 7; k++)
        {
            var column = Pile(board, 5 + k);
            Assert.Equal(k, column.Length);
            Assert.Equal(k - 1, column.Count(c => c == "##"));
            Assert.NotEqual("##", column[k - 1]);
        }
        Assert.StartsWith("score 0 | moves 0 | time 00:00", Line(board, "score"));
    }

    [Fact]
    public void EscapeSavesAndTheNextStartResumes()
    {
        var data = NewData();
        var output = Play(data, 1, "key escape", "tap 0", "key escape", "tap 0");
        var board = LastBoard(output);
        Assert.Equal(23, Pile(board, 0).Length);
        Assert.NotEqual("##", Assert.Single(Pile(board, 1)));
        // The second Escape ends the run, so the final tap is never played.
        Assert.DoesNotContain("> tap", output[output.LastIndexOf("> key escape")..]);
        // The next run with seed 2 starts with the first 15 lines of the saved board, so the save
        // outweighs the seed.
        Assert.Equal(board.Take(15), LastBoard(Play(data, 2)).Take(15));
    }
}
