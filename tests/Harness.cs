using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Each scenario runs the built player in its own process, since the game's statics live for a whole run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    // A fresh data folder for one scenario.
    public static string NewData() => Directory.CreateTempSubdirectory("solitaire").FullName;

    // Everything the player printed for these commands.
    public static string Play(string data, int seed, params string[] commands) => Play(data, $"--seed {seed}", commands);

    // The same with other player arguments, e.g. "--seed 1 --test-animation Circle 0".
    public static string Play(string data, string args, params string[] commands)
    {
        var p = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "player.dll")}\" --data \"{data}\" {args}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        });
        p.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
        p.StandardInput.Close();
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    // The last board printed, as lines.
    public static string[] LastBoard(string output)
    {
        var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        int start = Array.FindLastIndex(lines, l => l.StartsWith("[0] "));
        return lines.Skip(start).Take(19).ToArray();
    }

    // The line that starts with this prefix, e.g. "[6] " or "score".
    public static string Line(string[] board, string prefix) => board.First(l => l.StartsWith(prefix));

    // The cards of anchor i, bottom to top.
    public static string[] Pile(string[] board, int i) => Line(board, $"[{i}] ").Split(": ")[1].Split(' ').Where(c => c != "-").ToArray();

    // The board printed after each command ([0]: the start, [k]: after the k-th command).
    public static string[][] Steps(string output) => output.Split("\n> ").Select(LastBoard).ToArray();
}
