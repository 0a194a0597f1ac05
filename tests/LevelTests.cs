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

    // The best swap that `screen` shows: a plain token moved one cell to line up three or more,
    // counting the cells of the lines, more for objective tokens and gold tiles.
    static string[] Swap(string screen)
    {
        var xs = Regex.Match(screen, "columns at x: (.*)").Groups[1].Value.Split(' ').Select(int.Parse).ToArray();
        var rows = Regex.Matches(screen, @"row \d+ at y (\d+): (.*)").Select(m => (y: int.Parse(m.Groups[1].Value), cells: m.Groups[2].Value.Split(' '))).ToArray();
        var wanted = Regex.Matches(screen, @"objective (\w+): (\d+) of (\d+)").Where(m => int.Parse(m.Groups[2].Value) < int.Parse(m.Groups[3].Value)).Select(m => m.Groups[1].Value).ToList();
        string Name(int c, int r) => r < 0 || r >= rows.Length || c < 0 || c >= xs.Length ? "" : rows[r].cells[c].TrimEnd('$', '#');
        bool Plain(int c, int r) => Scenes.Tokens.Contains(Name(c, r));
        int best = 0;
        string[] move = null;
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < xs.Length; c++)
                foreach (var (c2, r2) in new[] { (c + 1, r), (c, r + 1) })
                {
                    if (!Plain(c, r) || !Plain(c2, r2))
                        continue;
                    string At(int cc, int rr) => (cc, rr) == (c, r) ? Name(c2, r2) : (cc, rr) == (c2, r2) ? Name(c, r) : Plain(cc, rr) ? Name(cc, rr) : "";
                    int score = 0;
                    foreach (var (pc, pr) in new[] { (c, r), (c2, r2) })
                        foreach (var (dc, dr) in new[] { (1, 0), (0, 1) })
                        {
                            var line = new List<(int, int)> { (pc, pr) };
                            for (int k = 1; At(pc + k * dc, pr + k * dr) == At(pc, pr); k++) line.Add((pc + k * dc, pr + k * dr));
                            for (int k = 1; At(pc - k * dc, pr - k * dr) == At(pc, pr); k++) line.Add((pc - k * dc, pr - k * dr));
                            if (line.Count >= 3)
                                score += line.Sum(p => 1 + (wanted.Contains(At(p.Item1, p.Item2)) ? 3 : 0) + (rows[p.Item2].cells[p.Item1].Contains('$') && wanted.Contains("token_special_1") ? 3 : 0));
                        }
                    if (score > best)
                        (best, move) = (score, new[] { $"mouse {xs[c]} {rows[r].y}", "click", $"mouse {xs[c2]} {rows[r2].y}", "click", "wait 1.5" });
                }
        return move;
    }

    // Swaps until the results open or no swap is left; gives back the last screen.
    static string PlayToTheEnd(Play play, int maxSwaps = 60)
    {
        var screen = play.Run("screen");
        for (int i = 0; i < maxSwaps && !screen.Contains("dialogs: formLevelCompleted") && !screen.Contains("dialogs: formNo"); i++)
        {
            var move = Swap(screen);
            play.Run(move ?? new[] { "wait 2" });
            screen = play.Run("screen");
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
