// The board's pieces: power-up tokens and their combos (J24), obstacles (J25), hints and the
// reshuffle (J26), tutorials (J27) and the bar's power-ups (J28), then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class BoardTests
{
    // The board that `screen` shows: each cell by column and row, with its pixel.
    static List<(int c, int r, int x, int y, string cell)> Cells(string screen)
    {
        var xs = Regex.Match(screen, "columns at x: (.*)").Groups[1].Value.Split(' ').Select(int.Parse).ToArray();
        return Regex.Matches(screen, @"row (\d+) at y (\d+): (.*)").SelectMany(m => m.Groups[3].Value.Split(' ')
            .Select((cell, c) => (c, int.Parse(m.Groups[1].Value), xs[c], int.Parse(m.Groups[2].Value), cell))).ToList();
    }

    static (int c, int r, int x, int y, string cell) Find(string screen, string kind) => Cells(screen).First(t => t.cell == kind);

    static string[] Click(int x, int y) => new[] { $"mouse {x} {y}", "click" };

    static string[] Swap((int c, int r, int x, int y, string cell) a, (int c, int r, int x, int y, string cell) b) => Click(a.x, a.y).Concat(Click(b.x, b.y)).ToArray();

    // The screen once nothing on the board has moved for a second.
    static string Still(Play play)
    {
        LevelTests.WaitStill(play);
        return play.Run("screen");
    }

    // A plain token, which a hit removes, whether or not it stands on a gold tile.
    static bool Plain(string cell) => Scenes.Tokens.Contains(cell.Split('$')[0]);

    // The plain tokens around a cell, as far as the given column and row offsets reach.
    static int PlainAround(string screen, (int c, int r, int x, int y, string cell) at, Func<int, int, bool> reach) =>
        Cells(screen).Count(t => (t.c, t.r) != (at.c, at.r) && reach(Math.Abs(t.c - at.c), Math.Abs(t.r - at.r)) && Plain(t.cell));

    // Plain tokens gone since the level began.
    static int Gone => Board.board.Statistics.Tokens;

    [Fact]
    public void Lines_of_four_and_of_five_make_power_ups_and_a_bomb_tapped_twice_goes_off()
    {
        using var play = LevelTests.InLevel(1);
        var screen = play.Run("screen");
        for (int i = 0; i < 8 && !(screen.Contains("Bomb") && screen.Contains("FireCrack")); i++)
        {
            play.Run(LevelTests.Swaps(screen).OrderBy(s => -s.score).First().move);
            LevelTests.WaitStill(play);
            screen = play.Run("screen");
        }
        Assert.Contains("FireCrack", screen);
        var bomb = Find(screen, "Bomb");
        var gone = Gone;
        var after = play.Run(Click(bomb.x, bomb.y).Concat(new[] { "wait 0.2", "click", "wait 1.5", "screen" }).ToArray());
        Assert.Equal(Cells(screen).Count(t => t.cell == "Bomb") - 1, Cells(after).Count(t => t.cell == "Bomb"));
        Assert.True(Gone - gone >= Cells(screen).Count(t => Math.Abs(t.c - bomb.c) <= 1 && Math.Abs(t.r - bomb.r) <= 1 && Scenes.Tokens.Contains(t.cell)));
    }

    // Level 14 holds one of each power-up, and two bombs and a firecracker beside a bomb below.
    // Each tapped twice goes off.
    [Fact]
    public void Each_power_up_reaches_its_cells()
    {
        using var play = LevelTests.InLevel(14);
        // Dynamite: the 5 by 5 square around it but its middle and the four cells a column and
        // two rows off.
        var screen = Still(play);
        var dynamite = Find(screen, "Dynamite");
        var reach = PlainAround(screen, dynamite, (dc, dr) => dc <= 2 && dr <= 2 && (dc, dr) != (1, 2));
        var gone = Gone;
        play.Run(Click(dynamite.x, dynamite.y).Concat(new[] { "wait 0.2", "click", "wait 1.5" }).ToArray());
        Assert.Equal(reach, Gone - gone);
        // A bomb: the 8 cells around.
        screen = Still(play);
        var bomb = Find(screen, "Bomb");
        reach = PlainAround(screen, bomb, (dc, dr) => dc <= 1 && dr <= 1);
        gone = Gone;
        play.Run(Click(bomb.x, bomb.y).Concat(new[] { "wait 0.2", "click", "wait 1.2" }).ToArray());
        Assert.Equal(reach, Gone - gone);
        // A firecracker's rockets cross its row and its column, cracking the ice on their way.
        screen = Still(play);
        var fire = Find(screen, "FireCrack");
        var crossed = Cells(screen).Where(t => (t.c == fire.c) != (t.r == fire.r)).ToList();
        gone = Gone;
        screen = play.Run(Click(fire.x, fire.y).Concat(new[] { "wait 0.2", "click", "wait 2", "screen" }).ToArray());
        Assert.True(Gone - gone >= crossed.Count(t => Plain(t.cell)));
        Assert.All(crossed.Where(t => t.cell.EndsWith("+Ice")), t => Assert.Contains(t.cell + "(icebreak", screen));
    }

    [Fact]
    public void An_all_of_a_kind_swapped_into_a_line_takes_its_partners_kind_and_two_power_ups_side_by_side_make_a_bigger_one()
    {
        using var play = LevelTests.InLevel(14);
        var row9 = Cells(play.Run("screen")).Where(t => t.r == 9).ToList();
        // An all-of-a-kind swapped with a token that lines up takes that token's kind.
        var screen = Still(play);
        var kind = Find(screen, "AllOfAKind");
        var cells = Cells(screen);
        int Run(int dc, int dr, string token, (int, int) from)
        {
            int n = 1;
            while ((kind.c + n * dc, kind.r + n * dr) != from && cells.Any(o => o.c == kind.c + n * dc && o.r == kind.r + n * dr && o.cell == token))
                n++;
            return n - 1;
        }
        var partner = cells.First(t => Math.Abs(t.c - kind.c) + Math.Abs(t.r - kind.r) == 1 && Scenes.Tokens.Contains(t.cell)
            && (Run(1, 0, t.cell, (t.c, t.r)) + Run(-1, 0, t.cell, (t.c, t.r)) >= 2 || Run(0, 1, t.cell, (t.c, t.r)) + Run(0, -1, t.cell, (t.c, t.r)) >= 2));
        var gone = Gone;
        screen = play.Run(Swap(partner, kind).Concat(new[] { "wait 5", "screen" }).ToArray());
        Assert.DoesNotContain("AllOfAKind", screen.Substring(0, screen.IndexOf("row 9")));
        Assert.True(Gone - gone >= cells.Count(t => t.cell == partner.cell));

        // Two bombs swapped make dynamite; a bomb and a firecracker, an all-of-a-kind.
        screen = play.Run(Swap(row9[2], row9[3]).Concat(new[] { "wait 2" }).Concat(Swap(row9[5], row9[6])).Concat(new[] { "wait 2", "screen" }).ToArray());
        Assert.Contains("row 9 at y 220: . . Dynamite ", screen);
        Assert.Equal("AllOfAKind", Cells(screen).Single(t => t.c == 5 && t.r == 9).cell);
    }

    // Level 13 holds snowflakes; one swapped bursts into eight shards, which the next burst
    // throws again from the same pooled effect.
    [Fact]
    public void Each_snowflake_burst_shows_its_shards()
    {
        using var play = LevelTests.InLevel(13);
        for (int burst = 0; burst < 2; burst++)
        {
            var screen = Still(play);
            var flake = Find(screen, "SnowFlake");
            play.Run(Swap(flake, Cells(screen).First(t => Math.Abs(t.c - flake.c) + Math.Abs(t.r - flake.r) == 1 && Plain(t.cell))).Append("wait 0.2").ToArray());
            var effect = UnityEngine.Object.FindObjectOfType<SnowFlakeExplode>();
            Assert.All(new[] { effect.snowUp, effect.snowDown, effect.snowLeft, effect.snowRight, effect.snowUpLeft, effect.snowUpRight, effect.snowDownLeft, effect.snowDownRight }, shard => Assert.Equal(1f, shard.color.a));
            play.Run("wait 2");
        }
    }

    // A designer's level 1, played in the designer's build, which reads it from the save folder:
    // rows of cells, "." for none, else the first letter of the token that stays there; no cell
    // refills.
    static Play DesignersLevel(params string[] rows)
    {
        var data = Directory.CreateTempSubdirectory("game").FullName;
        var level = new BoardSaveLoad();
        UnityEngine.JsonUtility.FromJsonOverwrite(Encoding.UTF8.GetString(CLZF2.Decompress(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources/Levels/001.bytes")))), level);
        level.BoardTabs = rows.SelectMany((row, r) => row.Select((letter, c) => (letter, c, r))).Where(t => t.letter != '.').Select(t => new BoardTabSave
            { Coluna = t.c, Linha = t.r, NoSpawn = true, TipoToken = TipoToken.Token, TokenFixo = true, Token = Scenes.Tokens.First(n => n[0] == t.letter) }).ToList();
        Directory.CreateDirectory(Path.Combine(data, "levels"));
        File.WriteAllBytes(Path.Combine(data, "levels", "001.bytes"), CLZF2.Compress(Encoding.UTF8.GetBytes(UnityEngine.JsonUtility.ToJson(level))));
        Environment.SetEnvironmentVariable("UNITY_DESIGNER_BUILD", "1");
        try
        {
            return LevelTests.InLevel(1, data: data);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DESIGNER_BUILD", null);
        }
    }

    [Fact]
    public void H_with_cheats_or_ten_idle_seconds_show_a_hint_at_a_valid_move()
    {
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        try
        {
            using var play = LevelTests.InLevel(1);
            Assert.DoesNotContain("hint:", play.Run("wait 2", "screen"));
            var screen = play.Run("key H", "screen");
            var hint = Regex.Match(screen, @"hint: (\w+) from column (\d+) row (\d+)");
            var from = Cells(screen).Single(t => t.c == int.Parse(hint.Groups[2].Value) && t.r == int.Parse(hint.Groups[3].Value));
            var (dc, dr) = hint.Groups[1].Value switch { "Left" => (-1, 0), "Right" => (1, 0), "Up" => (0, -1), _ => (0, 1) };
            play.Run(Swap(from, Cells(screen).Single(t => t.c == from.c + dc && t.r == from.r + dr)));
            screen = Still(play);
            Assert.Contains("moves left: 19 of 20", screen);
            Assert.DoesNotContain("hint:", screen);
            Assert.Matches("hint: \\w+ from column", play.Run("wait 9", "screen"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        }
    }

    // Red lines up by a move into the cell between the edge and the red below: four reds by the
    // one on its right, three by those above and below; a firecracker stays, and three tokens
    // that no move lines up.
    [Fact]
    public void The_hint_counts_a_line_to_the_board_edge_and_a_board_with_no_move_left_reshuffles()
    {
        using var play = DesignersLevel("", "", "", "", "", "", "", "",
            "..r.....byg",
            "rrgr",
            "..r");
        var screen = play.Run("wait 10.5", "screen");
        Assert.Contains("hint: Left from column 3 row 9", screen);
        var cells = Cells(screen);
        play.Run(Swap(cells.Single(t => (t.c, t.r) == (3, 9)), cells.Single(t => (t.c, t.r) == (2, 9))));
        screen = play.Run("wait 11", "screen");
        Assert.Contains("row 10 at y 140: . . FireCrack ", screen);
        Assert.Contains("hint: power-up at column 2 row 10", screen);
        Assert.DoesNotContain("No more moves!", screen);
        var fire = Find(screen, "FireCrack");
        var before = Regex.Match(screen, "row 8 .*").Value;
        screen = play.Run(Click(fire.x, fire.y).Concat(new[] { "wait 0.2", "click", "wait 4", "screen" }).ToArray());
        Assert.Contains("text labelNoValidMoves: No more moves!", screen);
        Assert.Contains(Enumerable.Range(0, 4).Select(i => Regex.Match(play.Run("wait 1", "screen"), "row 8 .*").Value), row => row != before);
    }

    // Level 1's first tutorials, with tutorials on as a new player has them.
    [Fact]
    public void Each_tutorial_shows_once_with_the_players_name_and_its_checkbox_off_ends_them()
    {
        using var play = LevelTests.InLevel(1, help: true);
        var screen = play.Run("wait 1", "screen");
        Assert.Contains("text labelHelpRight: Hi Alice! Swap two pieces side by side to line up three of a kind.", screen);
        Assert.Contains("hint: Left from column 4 row 2", screen);
        Assert.Equal(new[] { "tutorial1" }, Main.main.player.SaveData.Help);
        play.Run("press formHelp.CloseHelp");
        var cells = Cells(Still(play));
        play.Run(Swap(cells.Single(t => (t.c, t.r) == (4, 2)), cells.Single(t => (t.c, t.r) == (3, 2))));
        screen = play.Run("wait 3", "screen");
        Assert.Contains("moves left: 19 of 20", screen);
        Assert.Contains("text labelHelpRight: Match pieces on the gold tiles to collect the gold.", screen);
        Assert.DoesNotContain("Hi Alice!", screen);
        LevelInterface.instance.formHelp.ShowHelpRight.isOn = false;
        play.Run("press formHelp.CloseHelp");
        Assert.False(Main.main.player.SaveData.ShowHelp);
        play.Run(LevelTests.Swaps(Still(play)).OrderBy(s => -s.score).First().move);
        Assert.DoesNotContain("labelHelp", play.Run("wait 4", "screen"));
        Assert.Equal(new[] { "tutorial1", "tutorial_specialtile" }, Main.main.player.SaveData.Help);
    }

    // The bar's power-ups, clicked to buy when none are left and dragged onto the board.
    [Fact]
    public void Bar_power_ups_are_bought_with_gems_and_each_use_spends_one()
    {
        using var play = LevelTests.InLevel(1);
        var screen = play.Run("screen");
        (int x, int y) At(string powerUp) => (int.Parse(Regex.Match(screen, $"power-up {powerUp}: .* at x (\\d+)").Groups[1].Value), int.Parse(Regex.Match(screen, $"power-up {powerUp}: .* at x \\d+ y (\\d+)").Groups[1].Value));
        var (breaker, shuffle, kind) = (At("Breaker"), At("Shuffle"), At("AllOfaKind"));
        var save = Main.main.player.SaveData;
        save.Gem = 5;
        screen = play.Run(Click(breaker.x, breaker.y).Concat(new[] { "screen" }).ToArray());
        Assert.Contains("dialogs: formPowerUp", screen);
        Assert.Contains("text labelPowerUpName: Breaker", screen);
        Assert.Contains("text labelPrice3: <sprite name=gem> 25", screen);
        screen = play.Run("press formPowerUp.Buy1", "screen");
        Assert.Contains("text labelMessage: You need 5 more gems.", screen);
        Assert.Contains("dialogs: formPowerUp", screen);
        Assert.Equal((5, 0), (save.Gem, save.GetPowerUpSave(PowerUpType.Breaker).Qtde));
        save.Gem = 100;
        play.Run("press formPowerUp.Buy3");
        play.Run(Click(shuffle.x, shuffle.y).Concat(new[] { "press formPowerUp.Buy1" }).Concat(Click(kind.x, kind.y)).Concat(new[] { "press formPowerUp.Buy1" }).ToArray());
        screen = play.Run("wait 1", "screen");
        Assert.Equal(55, save.Gem);
        Assert.Contains("dialogs: \n", screen);
        Assert.Contains("power-up Breaker: 3 at", screen);
        Assert.Contains("power-up Shuffle: 1 at", screen);

        // A breaker dropped on no token, even after a click on one, comes back unspent; dropped on
        // one, it breaks it half-way through its timeline.
        var clicked = Cells(screen).First(t => t.r == 2 && Plain(t.cell));
        play.Run(Click(clicked.x, clicked.y));
        play.Run($"mouse {breaker.x} {breaker.y}", "hold Mouse0", $"mouse {breaker.x - 100} {breaker.y}", $"mouse {breaker.x - 100} {breaker.y - 50}", "release Mouse0", "wait 1");
        Assert.Equal(3, save.GetPowerUpSave(PowerUpType.Breaker).Qtde);
        var target = Cells(screen).First(t => t.r == 5 && Plain(t.cell));
        var gone = Gone;
        play.Run($"mouse {breaker.x} {breaker.y}", "hold Mouse0", $"mouse {breaker.x - 100} {breaker.y}", $"mouse {target.x} {target.y}", "release Mouse0", "wait 0.6");
        Assert.Equal(gone, Gone);
        play.Run("wait 1");
        Assert.Equal(gone + 1, Gone);
        Assert.Contains("power-up Breaker: 2 at", play.Run("wait 1", "screen"));

        // The shuffle, clicked, shuffles the board.
        screen = Still(play);
        var shuffled = play.Run(Click(shuffle.x, shuffle.y).Concat(new[] { "wait 0.5", "screen", "wait 3" }).ToArray());
        Assert.Contains("text labelShuffle: Shuffle!", shuffled);
        Assert.NotEqual(Regex.Matches(screen, "row .*").Select(m => m.Value), Regex.Matches(Still(play), "row .*").Select(m => m.Value));
        Assert.Equal(0, save.GetPowerUpSave(PowerUpType.Shuffle).Qtde);
        // Pressed and dragged, then pressed again while it runs, it shuffles once for one.
        play.Run(Click(shuffle.x, shuffle.y).Concat(new[] { "press formPowerUp.Buy3", "wait 1", $"mouse {shuffle.x} {shuffle.y}", "hold Mouse0", $"mouse {shuffle.x - 100} {shuffle.y}", "release Mouse0" })
            .Concat(Click(shuffle.x, shuffle.y)).Append("wait 5").ToArray());
        Assert.Equal(2, save.GetPowerUpSave(PowerUpType.Shuffle).Qtde);

        // All of a kind, dropped on a token, takes every token of its kind.
        screen = Still(play);
        target = Cells(screen).First(t => t.r == 5 && Scenes.Tokens.Contains(t.cell));
        gone = Gone;
        play.Run($"mouse {kind.x} {kind.y}", "hold Mouse0", $"mouse {kind.x - 100} {kind.y}", $"mouse {target.x} {target.y}", "release Mouse0", "wait 5");
        Assert.True(Gone - gone >= Cells(screen).Count(t => t.cell.Split('$')[0] == target.cell));
        Assert.Equal(0, save.GetPowerUpSave(PowerUpType.AllOfaKind).Qtde);

        // In Expert the bar is hidden.
        play.Run("press LevelInterface.Menu", "press LevelInterface.Options", "press interfaceOptions.ChangeGameMode", "press formGameMode.Expert", "press formGameMode.Ok", "press interfaceOptions.Ok", "press LevelInterface.RestartLevel", "wait 1");
        Assert.DoesNotContain("power-up", play.Run("screen"));
    }

    // Plays the best line next to the given cell, or else the least one, until the cell shows what
    // is looked for, and gives back each thing it showed.
    static List<string> Hits(Play play, int c, int r, Func<string, bool> until)
    {
        var shown = new List<string>();
        for (int i = 0; i < 20 && (shown.Count == 0 || !until(shown[^1])); i++)
        {
            var screen = Still(play);
            var cell = Cells(screen).Single(t => (t.c, t.r) == (c, r)).cell;
            if (shown.Count == 0 || shown[^1] != cell)
                shown.Add(cell);
            var plain = LevelTests.Swaps(screen).ToDictionary(s => s.cells, s => s.score);
            var next = LevelTests.Swaps(screen, (c, r)).Where(s => s.score > 0).OrderBy(s => s.score > plain[s.cells] ? -s.score : 1000 + s.score).First();
            if (!until(cell))
                play.Run(next.move);
        }
        return shown;
    }

    [Fact]
    public void A_brick_breaks_in_four_hits_and_a_gate_opens_in_five()
    {
        using (var play = LevelTests.InLevel(4))
        {
            var shown = Hits(play, 4, 4, cell => !cell.StartsWith("Brick"));
            Assert.Equal(new[] { "Brick", "Brick(brick_broken1)", "Brick(brick_broken2)", "Brick(brick_broken3)" }, shown.SkipLast(1));
            Assert.True(Plain(shown[^1]));
        }
        using (var play = LevelTests.InLevel(11))
        {
            Assert.Equal(new[] { "_#5", "_#4", "_#3", "_#2", "_#1", "_#0" }, Hits(play, 3, 5, cell => cell.EndsWith("#0")));
            Assert.DoesNotContain("_#", Regex.Match(Still(play), "row 5 .*").Value.Replace("_#0", ""));
        }
    }
}
