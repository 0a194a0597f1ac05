// The match-three level: play and win a level by swaps (J23), run out of moves and buy more (J29),
// the results and Continue (J30) and the in-level menu (J31), then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LevelTests
{
    // A new player (Casual, moves limited, tutorials off in Options) opens a level, as the city's
    // level button does.
    static Play InLevel(int level = 1, string mode = "Casual", bool timed = false)
    {
        var play = new Play();
        play.ToMainMenu();
        play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode." + mode);
        Main.main.formGameMode.GetComponent<formGameMode>().cbTimed.isOn = timed;
        play.Run("press formGameMode.Ok", "press MainMenu.Options", "press interfaceOptions.ShowHelp False", "press interfaceOptions.Ok");
        Main.main.player.SaveData.Level = level;
        play.Run("press LoadingScreen.LoadLevel level", "wait 9");
        return play;
    }

    // The best swap that `screen` shows: a plain token moved one cell to line up three or more
    // (tokens under an obstacle line up but do not move), counting the cells of the lines, more for
    // what the objectives still want: their tokens, gold tiles, bars in the line, ice beside it, the
    // cells under rocks.
    public static string[] Swap(string screen, HashSet<(int, int, int, int)> failed, out (int, int, int, int) picked)
    {
        picked = default;
        var xs = Regex.Match(screen, "columns at x: (.*)").Groups[1].Value.Split(' ').Select(int.Parse).ToArray();
        var rows = Regex.Matches(screen, @"row \d+ at y (\d+): (.*)").Select(m => (y: int.Parse(m.Groups[1].Value), cells: m.Groups[2].Value.Split(' '))).ToArray();
        var wanted = Regex.Matches(screen, @"objective (\w+): (\d+) of (\d+)").Where(m => int.Parse(m.Groups[2].Value) < int.Parse(m.Groups[3].Value)).Select(m => m.Groups[1].Value).ToList();
        string Cell(int c, int r) => r < 0 || r >= rows.Length || c < 0 || c >= xs.Length ? "." : rows[r].cells[c];
        string Name(int c, int r) => Cell(c, r).Split('+', '$', '#', '|')[0];
        // A wall between two neighbouring cells, on either side.
        bool Wall(int c, int r, int dc, int dr) => Cell(c, r).Contains(dc > 0 ? "|R" : dc < 0 ? "|L" : dr > 0 ? "|D" : "|U")
            || Cell(c + dc, r + dr).Contains(dc > 0 ? "|L" : dc < 0 ? "|R" : dr > 0 ? "|U" : "|D");
        bool Token(int c, int r) => Scenes.Tokens.Contains(Name(c, r));
        bool Free(int c, int r) => Token(c, r) && !Cell(c, r).Contains('+');
        int Worth(int c, int r) => 1 + (wanted.Contains(Name(c, r)) ? 3 : 0) + (Cell(c, r).Contains('$') && wanted.Contains("token_special_1") ? 3 : 0)
            + (wanted.Contains("ice_01") ? (Cell(c, r).Contains("+Bar") ? 4 : 0) + new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.Count(d => Cell(c + d.Item1, r + d.Item2).Contains("+Ice")) * 2 : 0)
            + (wanted.Contains("rolling_rock") && Enumerable.Range(0, r).Any(above => Name(c, above) == "RollingRock") ? 2 : 0);
        int best = 0;
        string[] move = null;
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < xs.Length; c++)
                foreach (var (c2, r2) in new[] { (c + 1, r), (c, r + 1) })
                {
                    if (!Free(c, r) || !Free(c2, r2) || Wall(c, r, c2 - c, r2 - r) || failed.Contains((c, r, c2, r2)))
                        continue;
                    string At(int cc, int rr) => (cc, rr) == (c, r) ? Name(c2, r2) : (cc, rr) == (c2, r2) ? Name(c, r) : Token(cc, rr) ? Name(cc, rr) : "";
                    int score = 0;
                    foreach (var (pc, pr) in new[] { (c, r), (c2, r2) })
                        foreach (var (dc, dr) in new[] { (1, 0), (0, 1) })
                        {
                            var line = new List<(int c, int r)> { (pc, pr) };
                            for (int k = 1; At(pc + k * dc, pr + k * dr) == At(pc, pr) && !Wall(pc + (k - 1) * dc, pr + (k - 1) * dr, dc, dr); k++) line.Add((pc + k * dc, pr + k * dr));
                            for (int k = 1; At(pc - k * dc, pr - k * dr) == At(pc, pr) && !Wall(pc - (k - 1) * dc, pr - (k - 1) * dr, -dc, -dr); k++) line.Add((pc - k * dc, pr - k * dr));
                            if (line.Count >= 3)
                                score += line.Sum(p => Worth(p.c, p.r));
                        }
                    if (score > best)
                        (best, picked, move) = (score, (c, r, c2, r2), new[] { $"mouse {xs[c]} {rows[r].y}", "click", $"mouse {xs[c2]} {rows[r2].y}", "click", "wait 1" });
                }
        return move;
    }

    // Swaps until the results or an end dialog open; a swap that changes nothing is not tried again
    // on the same board. Gives back the last screen.
    static string PlayToTheEnd(Play play, int maxSwaps = 60)
    {
        var screen = play.Run("screen");
        var failed = new HashSet<(int, int, int, int)>();
        for (int i = 0; i < maxSwaps && !screen.Contains("dialogs: formLevelCompleted") && !screen.Contains("dialogs: formNo"); i++)
        {
            var move = Swap(screen, failed, out var picked);
            play.Run(move ?? new[] { "wait 2" });
            // As a player does, the next move waits until nothing on the board has moved for a second.
            for (int wait = 0; wait < 20 && Board.board.ParadoTickCount < 1; wait++)
                play.Run("wait 0.5");
            var next = play.Run("screen");
            if (Regex.Match(next, "(moves|time) left: .*").Value == Regex.Match(screen, "(moves|time) left: .*").Value)
                failed.Add(picked);
            else
                failed.Clear();
            screen = next;
        }
        return screen;
    }

    [Fact]
    public void Level_1_is_won_by_swaps()
    {
        using var play = InLevel(1);
        var screen = PlayToTheEnd(play);
        Assert.Contains("dialogs: formLevelCompleted", screen);
    }
}
