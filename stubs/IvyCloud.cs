// Stand-in for the IvyCloud leaderboard server: scores kept per board in memory for the run.
using System;
using System.Collections.Generic;
using System.Linq;

public class IvyCloud
{
    public static readonly IvyCloud Instance = new IvyCloud();

    private Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();

    public void SubmitScore(string board, long score, string extra, Action<bool> callback)
    {
        if (!boards.ContainsKey(board))
        {
            boards[board] = new List<long>();
        }
        boards[board].Add(score);
        callback?.Invoke(true);
    }

    // Answers at once with [{"rank":1,"score":N},...], ordered as asked, ranks counted from start.
    public void RequestCloudLeaderBoardsData(string board, int start, int count, bool ascending, Action<string> callback)
    {
        List<long> scores;
        boards.TryGetValue(board, out scores);
        scores = scores ?? new List<long>();
        IEnumerable<long> page = (ascending ? scores.OrderBy(s => s) : scores.OrderByDescending(s => s)).Skip(start).Take(count);
        callback("[" + string.Join(",", page.Select((s, i) => "{\"rank\":" + (start + i + 1) + ",\"score\":" + s + "}")) + "]");
    }
}
