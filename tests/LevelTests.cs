// The match-three level: play and win a level by swaps (J23), run out of moves and buy more (J29),
// the results and Continue (J30), the in-level menu (J31) and the level cheats (J44), then the rules
// they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Drives the match-three level through `Play` scripts the way a player would, then checks the
/// screen text, the save and the game's static objects. `InLevel` makes a player, sets the mode and
/// options and opens a level. `Swaps` reads the text `screen` dump into a grid and scores every
/// neighbouring swap. `PlayToTheEnd` keeps making the best-scoring (or worst-scoring) swap, waiting
/// through `WaitStill` for the board to settle, until the results or an end dialog shows. The facts
/// and the game share `Main.main`, `Board.board` and `LevelInterface.instance`, so values set
/// between `Run` calls, such as coins or time limits, take effect in the running game. The last
/// fact checks `BoardObjectives` reward sums with no game running.
/// </summary>
public class LevelTests
{
    // A new player (Casual, moves limited, tutorials off in Options unless asked for) goes to the
    // city and opens a level with its button in the level list.
    internal static Play InLevel(int level = 1, string mode = "Casual", bool timed = false, int coins = 0, bool help = false, string data = null)
    {
        // `ToMainMenu` must come first, because every script step that follows presses controls on
        // the main menu and its forms.
        var play = new Play(data: data);
        play.ToMainMenu();
        // Making the player opens the game mode form, and the mode button picks the difficulty
        // before `Ok` closes the form.
        play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode." + mode);
        // The timed toggle is set on the component itself, between the mode press and the `Ok`
        // that stores the game type.
        Main.main.formGameMode.GetComponent<formGameMode>().cbTimed.isOn = timed;
        // The bool is appended as its `ToString` text, so the step reads `ShowHelp True` or
        // `ShowHelp False`.
        play.Run("press formGameMode.Ok", "press MainMenu.Options", "press interfaceOptions.ShowHelp " + help, "press interfaceOptions.Ok");
        (Main.main.player.SaveData.UnlockedLevel, Main.main.player.SaveData.Coin) = (level, coins);
        // The waits let each scene load before its buttons are pressed; the level's button is
        // found by the name `LevelButton#Level{level}`.
        play.Run("press MainMenu.Play", "wait 1", "press CityInterface.Play", "wait 0.3", $"press LevelButton#Level{level}.Play", "wait 9");
        return play;
    }

    // The swaps that `screen` shows, each with its score: a plain token moved one cell (or a bomb's
    // reach, for a power-up swapped with a token); the score
    // counts the cells of the lines it makes (0 for none), more for what the objectives still want:
    // their tokens, gold tiles, bars in the line, ice beside it, the cells under rocks, and the
    // cells next to the ones aimed at. Tokens under an obstacle line up but do not move; no swap or
    // line crosses a wall.
    internal static List<(int score, (int, int, int, int) cells, string[] move)> Swaps(string screen, params (int c, int r)[] aim)
    {
        // Each entry is the screen x of one column, so column index c is clicked at `xs[c]`; for
        // example, `columns at x: 100 150 200` gives three columns.
        var xs = Regex.Match(screen, "columns at x: (.*)").Groups[1].Value.Split(' ').Select(int.Parse).ToArray();
        // Rows are indexed by the order they appear in the dump, not by the number printed after
        // `row`. Each row keeps its screen y and its space-separated cell texts.
        var rows = Regex.Matches(screen, @"row \d+ at y (\d+): (.*)").Select(m => (y: int.Parse(m.Groups[1].Value), cells: m.Groups[2].Value.Split(' '))).ToArray();
        // Only objectives still short of their target are kept: `objective red: 3 of 10` keeps
        // `red`, while `10 of 10` drops it.
        var wanted = Regex.Matches(screen, @"objective (\w+): (\d+) of (\d+)").Where(m => int.Parse(m.Groups[2].Value) < int.Parse(m.Groups[3].Value)).Select(m => m.Groups[1].Value).ToList();
        // Any cell off the grid reads as `.`, so neighbour lookups at the edges need no bounds
        // checks of their own.
        string Cell(int c, int r) => r < 0 || r >= rows.Length || c < 0 || c >= xs.Length ? "." : rows[r].cells[c];
        // The name is the text before the first marker, so `red+Ice|R` gives `red`.
        string Name(int c, int r) => Cell(c, r).Split('+', '$', '#', '|')[0];
        bool Token(int c, int r) => Scenes.Tokens.Contains(Name(c, r));
        // A `+` marker means something lies on the token: it still counts toward a line through
        // `Token`, but it cannot be swapped.
        bool Free(int c, int r) => Token(c, r) && !Cell(c, r).Contains('+');
        // A power-up is recognised only when the whole cell text equals one of the three names.
        bool Power(int c, int r) => new[] { "Bomb", "FireCrack", "Dynamite" }.Contains(Cell(c, r));
        // A wall is seen from either side: moving right is blocked by `|R` on this cell or by `|L`
        // on the cell to its right, and the same holds for down and up.
        bool Wall(int c, int r, int dc, int dr) => Cell(c, r).Contains(dc > 0 ? "|R" : dc < 0 ? "|L" : dr > 0 ? "|D" : "|U")
            || Cell(c + dc, r + dr).Contains(dc > 0 ? "|L" : dc < 0 ? "|R" : dr > 0 ? "|U" : "|D");
        // Worked example: a wanted `red` next to an aimed cell scores 1 + 3 + 10 = 14. When
        // `ice_01` is wanted, a `+Bar` cell adds 4 and each orthogonal `+Ice` neighbour adds 2.
        // When `rolling_rock` is wanted, any `RollingRock` higher in the same column adds 2.
        int Worth(int c, int r) => 1 + (wanted.Contains(Name(c, r)) ? 3 : 0) + (Cell(c, r).Contains('$') && wanted.Contains("token_special_1") ? 3 : 0)
            + (wanted.Contains("ice_01") ? (Cell(c, r).Contains("+Bar") ? 4 : 0) + new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.Count(d => Cell(c + d.Item1, r + d.Item2).Contains("+Ice")) * 2 : 0)
            + (wanted.Contains("rolling_rock") && Enumerable.Range(0, r).Any(above => Name(c, above) == "RollingRock") ? 2 : 0)
            + (aim.Any(a => Math.Abs(a.c - c) + Math.Abs(a.r - r) == 1) ? 10 : 0);
        var swaps = new List<(int, (int, int, int, int), string[])>();
        // Only the right and lower neighbours are paired with each cell, so every unordered pair
        // is tried once.
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < xs.Length; c++)
                foreach (var (c2, r2) in new[] { (c + 1, r), (c, r + 1) })
                {
                    // A swap is skipped when a wall lies between the two cells, when either cell
                    // is neither a free token nor a power-up, or when both cells have the same
                    // name, because exchanging equal tokens changes nothing.
                    if (Wall(c, r, c2 - c, r2 - r) || !(Free(c, r) || Power(c, r)) || !(Free(c2, r2) || Power(c2, r2)) || Name(c, r) == Name(c2, r2))
                        continue;
                    // The first cell is clicked at its column's x and its row's y, then the second
                    // cell; the final wait lets the swap animate.
                    var move = new[] { $"mouse {xs[c]} {rows[r].y}", "click", $"mouse {xs[c2]} {rows[r2].y}", "click", "wait 1" };
                    if (Power(c, r) || Power(c2, r2))
                    {
                        // A power-up swapped with a token goes off where it lands: a bomb's reach.
                        var (pc, pr) = Power(c, r) ? (c2, r2) : (c, r);
                        // (pc, pr) is the token's cell, where the power-up lands, and the score
                        // sums `Worth` over the tokens in the 3×3 square around it. Nine plain
                        // unwanted tokens give 9.
                        swaps.Add((Enumerable.Range(-1, 3).Sum(dc => Enumerable.Range(-1, 3).Sum(dr => Token(pc + dc, pr + dr) ? Worth(pc + dc, pr + dr) : 0)), (c, r, c2, r2), move));
                        continue;
                    }
                    // `At` shows the board after the swap: the two cells trade names, and any cell
                    // that is not a token reads as an empty string, which never equals a token
                    // name and so ends every line.
                    string At(int cc, int rr) => (cc, rr) == (c, r) ? Name(c2, r2) : (cc, rr) == (c2, r2) ? Name(c, r) : Token(cc, rr) ? Name(cc, rr) : "";
                    int score = 0;
                    // Both moved cells are checked, each along its row and along its column.
                    foreach (var (pc, pr) in new[] { (c, r), (c2, r2) })
                        foreach (var (dc, dr) in new[] { (1, 0), (0, 1) })
                        {
                            var line = new List<(int c, int r)> { (pc, pr) };
                            // The line grows forward while the next cell has the same name and no
                            // wall stands between it and the previous cell; hence `Wall` is asked
                            // from position k − 1.
                            for (int k = 1; At(pc + k * dc, pr + k * dr) == At(pc, pr) && !Wall(pc + (k - 1) * dc, pr + (k - 1) * dr, dc, dr); k++) line.Add((pc + k * dc, pr + k * dr));
                            for (int k = 1; At(pc - k * dc, pr - k * dr) == At(pc, pr) && !Wall(pc - (k - 1) * dc, pr - (k - 1) * dr, -dc, -dr); k++) line.Add((pc - k * dc, pr - k * dr));
                            // Only runs of three or more count. For example, a plain `red` swapped
                            // in beside two reds scores 3, and a cell that completes both a row
                            // and a column has its own worth counted in each.
                            if (line.Count >= 3)
                                score += line.Sum(p => Worth(p.c, p.r));
                        }
                    swaps.Add((score, (c, r, c2, r2), move));
                }
        // The list is in grid order and is not sorted; callers filter and order it themselves.
        return swaps;
    }

    // As a player does, the next move waits until nothing on the board has moved for a second.
    internal static void WaitStill(Play play)
    {
        // The check repeats every half second, at most 20 times (10 s), and returns without
        // failing if `ParadoTickCount` never reaches 1.
        for (int wait = 0; wait < 20 && Board.board.ParadoTickCount < 1; wait++)
            play.Run("wait 0.5");
    }

    // Swaps, the best or the worst line each time, until the results or an end dialog open; a
    // swap that changes nothing is not tried again on the same board. Gives back the last screen.
    internal static string PlayToTheEnd(Play play, bool worst = false)
    {
        var screen = play.Run("screen");
        // This set holds the cells of swaps that left the limit text unchanged; it is emptied as
        // soon as that text changes.
        var failed = new HashSet<(int, int, int, int)>();
        // The loop stops after 60 rounds at most. `dialogs: formNo` matches any dialog whose name
        // starts that way, such as `formNoMovesLeft` and `formNoTimeLeft`.
        for (int i = 0; i < 60 && !screen.Contains("dialogs: formLevelCompleted") && !screen.Contains("dialogs: formNo"); i++)
        {
            // Only swaps that make a line are kept. They are sorted ascending by score for `worst`
            // and descending otherwise, and `OrderBy` is stable, so ties keep grid order.
            var lines = Swaps(screen).Where(s => s.score > 0 && !failed.Contains(s.cells)).OrderBy(s => worst ? s.score : -s.score).ToList();
            // With no line to make, the script waits 2 s and reads the screen again.
            play.Run(lines.Count > 0 ? lines[0].move : new[] { "wait 2" });
            WaitStill(play);
            var next = play.Run("screen");
            // When the moves or time text is the same before and after, the swap cost nothing, so
            // it is not tried again. If neither text is on the screen, both matches are empty and
            // count as equal.
            if (Regex.Match(next, "(moves|time) left: .*").Value == Regex.Match(screen, "(moves|time) left: .*").Value && lines.Count > 0)
                failed.Add(lines[0].cells);
            else
                failed.Clear();
            screen = next;
        }
        return screen;
    }

    /// <summary>
    /// The first capture group is parsed as an int; if the pattern finds nothing, `int.Parse` gets
    /// an empty string and throws a `FormatException`.
    /// </summary>
    static int Number(string screen, string pattern) => int.Parse(Regex.Match(screen, pattern).Groups[1].Value);

    [Fact]
    public void Level_1_is_won_by_swaps_the_results_credit_the_save_once_and_Continue_reaches_the_city()
    {
        using var play = InLevel(1);
        var start = play.Run("screen");
        Assert.Contains("moves left: 20 of 20", start);
        Assert.Contains("objective red: 0 of 10", start);
        var won = PlayToTheEnd(play);
        Assert.Contains("dialogs: formLevelCompleted", won);
        Assert.Contains("objective red: 10 of 10", won);
        Assert.Contains("objective token_special_1: 4 of 4", won);
        // Once the results are shown, the level's completion control is hidden, so it cannot be
        // pressed a second time.
        Assert.Contains("Hidden or disabled: Level.LevelCompleted", play.Run("press Level.LevelCompleted"));
        // The results count up and fly the rewards to the totals; the save gets what they show, once.
        var results = play.Run("wait 15", "screen");
        var save = Main.main.player.SaveData;
        Assert.Equal(Number(results, @"text lbTotalCoins: (\d+)"), save.Coin);
        Assert.Equal(save.Coin, save.LevelInfo(1).Coins);
        Assert.Equal(Number(results, @"text lbTotalGems: (\d+)"), save.Gem);
        Assert.True(save.LevelInfo(1).Completed);
        // The tuple is checked in order: XP to receive 1, unlocked level 2, player level 2.
        Assert.Equal((1, 2, 2), (save.XPToReceive, save.UnlockedLevel, save.Level));
        // Return acts as Continue on the results.
        Assert.Contains("scene: city", play.Run("key Return", "wait 1", "screen"));
        Assert.Contains("\"UnlockedLevel\":2", play.Save);
    }

    [Fact]
    public void A_swap_that_makes_no_line_goes_back_and_counts_no_move()
    {
        using var play = InLevel(1);
        var before = play.Run("screen");
        // The first swap with score 0 is one that makes no line.
        var swap = Swaps(before).First(s => s.score == 0);
        var after = play.Run(swap.move.Concat(new[] { "wait 1", "screen" }).ToArray());
        Assert.Contains("moves left: 20 of 20", after);
        // The rows must be identical afterwards, showing that the tokens went back to their
        // places.
        Assert.Equal(Regex.Matches(before, "row .*").Select(m => m.Value), Regex.Matches(after, "row .*").Select(m => m.Value));
        // A swap that makes a line on that same board then costs one move.
        Assert.Contains("moves left: 19 of 20", play.Run(Swaps(after).First(s => s.score > 0).move.Concat(new[] { "screen" }).ToArray()));
    }

    [Fact]
    public void A_swap_behind_the_open_menu_counts_no_move_and_after_Escape_it_counts()
    {
        using var play = InLevel(1);
        var swap = Swaps(play.Run("screen")).First(s => s.score > 0).move;
        // With the menu open, the clicks land behind it and the move count stays at 20.
        Assert.Contains("moves left: 20 of 20", play.Run(swap.Prepend("press LevelInterface.Menu").Append("screen").ToArray()));
        // Escape closes the menu, and the same swap then costs a move.
        Assert.Contains("moves left: 19 of 20", play.Run(swap.Prepend("key Escape").Append("screen").ToArray()));
    }

    [Fact]
    public void Out_of_moves_buys_ten_more_once_and_play_goes_on()
    {
        // The player starts with 6000 coins, enough for the 5000-coin price of ten more moves.
        using var play = InLevel(1, coins: 6000);
        // Playing the worst lines runs out of moves instead of winning.
        var end = PlayToTheEnd(play, worst: true);
        Assert.Contains("dialogs: formNoMovesLeft", end);
        Assert.Contains("moves left: 0 of 20", end);
        var coins = Main.main.player.SaveData.Coin;
        Assert.Contains("text label: <sprite=1>x5000", play.Run("press formOutOfMoves.Buy", "screen"));
        Assert.Equal(coins - 5000, Main.main.player.SaveData.Coin);
        var bought = play.Run("wait 2", "screen");
        // The text `dialogs: ` followed directly by a newline means no dialog is open.
        Assert.Contains("dialogs: \n", bought);
        // The ten moves bought are added to both counts: 10 left of 20 + 10 = 30.
        Assert.Contains("moves left: 10 of 30", bought);
        // A line of plain tokens: a power-up swapped with a token counts no move.
        var rows = Regex.Matches(bought, @"row \d+ at y \d+: (.*)").Select(m => m.Groups[1].Value.Split(' ')).ToArray();
        // Both cells' full texts must be token names, which leaves out power-ups and marked cells;
        // `rows` is indexed as [row][column], so Item2 and Item4 are rows.
        var line = Swaps(bought).First(s => s.score > 0 && Scenes.Tokens.Contains(rows[s.cells.Item2][s.cells.Item1]) && Scenes.Tokens.Contains(rows[s.cells.Item4][s.cells.Item3]));
        Assert.Contains("moves left: 9 of 30", play.Run(line.move.Concat(new[] { "screen" }).ToArray()));
    }

    [Fact]
    public void Out_of_time_a_buy_with_too_few_coins_changes_nothing_and_one_with_enough_adds_thirty_seconds_that_run_out_too()
    {
        // The player starts with 1000 coins, 4000 short of the 5000 price.
        using var play = InLevel(1, "Advanced", timed: true, coins: 1000);
        (Board.board.Info.TimeLimit, Board.board.Info.TimeLimitAdvanced) = (5, 3); // short clocks, Casual's the longer as in the level
        var screen = play.Run("screen");
        play.Run(Swaps(screen).First(s => s.score > 0).move);
        WaitStill(play);
        // After the 3 s Advanced clock runs down, the out-of-time dialog shows.
        var end = play.Run("wait 3", "screen");
        Assert.Contains("dialogs: formNoTimeLeft", end);
        Assert.Contains("time left: 0 of 3 s", end);
        var refused = play.Run("press formOutOfTime.Buy", "screen");
        // The shortfall shown is 5000 − 1000 = 4000.
        Assert.Contains("text labelNeedMoreCoins: You need 4000 more coins.", refused);
        Assert.Equal(1000, Main.main.player.SaveData.Coin);
        // The refused buy leaves the dialog open.
        Assert.Contains("dialogs: formNoTimeLeft", play.Run("wait 2", "screen"));
        Main.main.player.SaveData.Coin = 6000;
        var bought = play.Run("press formOutOfTime.Buy", "wait 2", "screen");
        // Buying takes 5000 of the 6000 coins set just before.
        Assert.Equal(1000, Main.main.player.SaveData.Coin);
        Assert.Contains("dialogs: \n", bought);
        // The 30 seconds bought are added to both figures: 30 left of 3 + 30 = 33.
        Assert.Contains("time left: 30 of 33 s", bought);
        // The 32 s wait uses up all the bought time, and the dialog opens again.
        var again = play.Run("wait 32", "screen");
        Assert.Contains("time left: 0 of 33 s", again);
        Assert.Contains("dialogs: formNoTimeLeft", again);
    }

    [Fact]
    public void The_limit_follows_the_game_mode()
    {
        using var play = InLevel(1);
        Assert.Contains("moves left: 20 of 20", play.Run("screen"));
        string Mode(string mode, bool timed = false)
        {
            // The mode is changed from the in-level menu, then the level is restarted so the new
            // limit takes effect.
            play.Run("press LevelInterface.Menu", "press LevelInterface.Options", "press interfaceOptions.ChangeGameMode", "press formGameMode." + mode);
            Main.main.formGameMode.GetComponent<formGameMode>().cbTimed.isOn = timed;
            return play.Run("press formGameMode.Ok", "press interfaceOptions.Ok", "press LevelInterface.RestartLevel", "wait 1", "screen");
        }
        // Level 1 allows 20 moves in Casual, 18 in Advanced and 15 in Expert; when timed, Casual
        // allows 120 s and Advanced 100 s.
        Assert.Contains("moves left: 18 of 18", Mode("Advanced"));
        Assert.Contains("moves left: 15 of 15", Mode("Expert"));
        Assert.Contains("time left: 120 of 120 s", Mode("Casual", timed: true));
        Assert.Contains("time left: 100 of 100 s", Mode("Advanced", timed: true));
    }

    [Fact]
    public void The_menu_restarts_the_level_with_its_starting_coins_and_leaves_for_the_city_the_map_and_the_main_menu()
    {
        using var play = InLevel(1, coins: 300);
        play.Run(Swaps(play.Run("screen")).OrderBy(s => -s.score).First().move);
        WaitStill(play);
        Assert.Contains("moves left: 19 of 20", play.Run("screen"));
        Assert.Contains("dialogs: formMenu\n", play.Run("press LevelInterface.Menu", "screen"));
        var help = LevelInterface.instance.formGameHelp.GetComponent<formGameHelp>();
        // The help dialog opens on top of the menu, and both are listed.
        Assert.Contains("dialogs: formMenu, formGameHelp\n", play.Run("press LevelInterface.GameHelp", "screen"));
        play.Run("press formGameHelp.Next");
        // `ActivePage` counts from 1 while `Pages` counts from 0, so page 2 is `Pages[1]`.
        Assert.Equal(2, help.ActivePage);
        Assert.True(help.Pages[1].gameObject.activeSelf && !help.Pages[0].gameObject.activeSelf);
        play.Run("press formGameHelp.Prior");
        Assert.Equal(1, help.ActivePage);
        // Escape closes only the top dialog, the help, so the menu stays open.
        Assert.Contains("dialogs: formMenu\n", play.Run("key Escape", "screen"));
        var restarted = play.Run("press LevelInterface.RestartLevel", "wait 1", "screen");
        Assert.Contains("scene: level", restarted);
        Assert.Contains("moves left: 20 of 20", restarted);
        // Restarting leaves the coins at the starting 300.
        Assert.Equal(300, Main.main.player.SaveData.Coin);
        Assert.Contains("scene: city", play.Run("press LevelInterface.Menu", "press LevelInterface.BackToCity", "wait 1", "screen"));
        play.Run("press CityInterface.Play", "press formCityLevels.Play", "wait 1");
        Assert.Contains("scene: mainmenu", play.Run("press LevelInterface.Menu", "press LevelInterface.MainMenu", "wait 1", "screen"));
        play.Run("press MainMenu.Play", "wait 1", "press CityInterface.Play", "press formCityLevels.Play", "wait 1");
        // The map button loads the village scene.
        Assert.Contains("scene: village", play.Run("press LevelInterface.Menu", "press LevelInterface.Map", "wait 1", "screen"));
    }

    [Fact]
    public void In_a_development_player_d_shows_the_editor_button_r_reloads_and_n_skips_the_level()
    {
        // The variable is set before the level opens and cleared in `finally`, so later tests run
        // without it.
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        try
        {
            using var play = InLevel(1);
            var level = UnityEngine.Object.FindObjectOfType<Level>();
            Assert.False(level.btBackToEditor.activeSelf);
            play.Run("key D");
            // Pressing D shows both the editor button and the build version.
            Assert.True(level.btBackToEditor.activeSelf && Main.main.BuildVersion.gameObject.activeSelf);
            play.Run(Swaps(play.Run("screen")).First(s => s.score > 0).move);
            WaitStill(play);
            Assert.Contains("moves left: 19 of 20", play.Run("screen"));
            // R reloads the level, which brings the moves back to 20.
            Assert.Contains("moves left: 20 of 20", play.Run("key R", "wait 1", "screen"));
            Assert.Contains("dialogs: formLevelCompleted", play.Run("key N", "wait 4", "screen"));
            // N completes the level as skipped, and the statistics record that.
            Assert.True(Board.board.Statistics.Skipped);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        }
    }

    [Fact]
    public void Each_objective_pays_its_coins_once()
    {
        var objectives = new BoardObjectives();
        objectives.Token1.Qtde = 10;
        objectives.SpecialToken.Qtde = 4;
        objectives.EarthGoldNugget.Qtde = 3;
        // Rewards are 1 coin per token, 2 per special token and 1 per gold nugget: 10 + 8 + 3 =
        // 21.
        Assert.Equal(10 + 4 * 2 + 3, objectives.TotalCoinReward);
        // Bricks pay 2 each, grass and smoke 1, also once a loaded level's Start sets the values.
        (objectives.Brick.Qtde, objectives.Grass.Qtde, objectives.Smoke.Qtde) = (2, 1, 5);
        // Adding bricks at 2 each and grass and smoke at 1 each gives 21 + 4 + 1 + 5 = 31.
        Assert.Equal(10 + 4 * 2 + 3 + 2 * 2 + 1 + 5, objectives.TotalCoinReward);
        objectives.Start();
        // After `Start` runs, the total is still 31.
        Assert.Equal(10 + 4 * 2 + 3 + 2 * 2 + 1 + 5, objectives.TotalCoinReward);
    }
}
