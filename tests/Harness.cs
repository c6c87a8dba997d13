using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// Each scenario runs the built player in its own process, since the game's statics live for a whole run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    // A run takes up to about 30 s on a loaded machine; a player still running after this hangs.
    static readonly TimeSpan Limit = TimeSpan.FromSeconds(120);

    // A fresh data folder for one scenario.
    public static string NewData() => Directory.CreateTempSubdirectory("solitaire").FullName;

    // The built player with these arguments, e.g. "--seed 1 --test-animation Circle 0"; killed at the time limit.
    public static Process Start(string data, string args)
    {
        var p = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "player.dll")}\" --data \"{data}\" {args}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        });
        Task.Delay(Limit).ContinueWith(_ => p.Kill());
        return p;
    }

    // Fails on an exception trace in the player's output and, once the player has ended, on its being killed or crashing.
    public static string Check(Process p, string output, bool ended = true)
    {
        Assert.False(output.Contains("\n   at "), "exception in the player:\n" + output);
        if (ended)
        {
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, $"the player ended with code {p.ExitCode}: killed after {Limit.TotalSeconds} s, or crashed");
        }
        return output;
    }

    // Everything the player printed for these commands.
    public static string Play(string data, int seed, params string[] commands) => Play(data, $"--seed {seed}", commands);

    // The same with other player arguments.
    public static string Play(string data, string args, params string[] commands)
    {
        var p = Start(data, args);
        p.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
        p.StandardInput.Close();
        return Check(p, p.StandardOutput.ReadToEnd());
    }

    // The last board printed, as lines.
    public static string[] LastBoard(string output)
    {
        var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        int start = Array.FindLastIndex(lines, l => l.StartsWith("[0] "));
        return lines.Skip(start).Take(19).ToArray();
    }

    // The board printed before the last time this command was given.
    public static string[] Before(string output, string command) => LastBoard(output.Substring(0, output.LastIndexOf("> " + command)));

    // The line that starts with this prefix, e.g. "[6] " or "score".
    public static string Line(string[] board, string prefix) => board.First(l => l.StartsWith(prefix));

    // The cards of anchor i, bottom to top.
    public static string[] Pile(string[] board, int i) => Line(board, $"[{i}] ").Split(": ")[1].Split(' ').Where(c => c != "-").ToArray();

    // The lines of the 13 playing piles.
    public static string Piles(string[] board) => string.Join("\n", board.Take(13));

    // The board printed after each command ([0]: the start, [k]: after the k-th command).
    public static string[][] Steps(string output) => output.Split("\n> ").Select(LastBoard).ToArray();
}
