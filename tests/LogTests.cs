// The play logs in the designer's build, with the stand-in server started in process: a won level
// is logged on the server and in log.csv (J32); the editor's log panel shows a level's plays, their
// averages and the recommended limits, and applies them (J41); then the server down.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class LogTests : IDisposable
{
    public void Dispose() => BoardEditor.Running = false;

    // A play record as the server keeps it (one JSON record a line of logs.txt).
    static string Record(string user, int level, string mode, bool limited, int time, int moves, int coins = 0, int gems = 0, string version = "1.0") =>
        $"{{\"game\":1,\"gameversion\":\"{version}\",\"username\":\"{user}\",\"level\":{level},\"time\":{time},\"movements\":{moves},\"movementsleft\":{100 - moves},"
        + $"\"coins\":{coins},\"gems\":{gems},\"moveslimited\":\"{limited}\",\"timed\":\"{!limited}\",\"remainingtime\":{120 - time},\"gamemode\":\"{mode}\",\"skipped\":\"False\"}}";

    // Level 7's plays on the server: two in Casual, one in Expert; and one of level 8.
    static WebTests.Server Logged()
    {
        var server = new WebTests.Server();
        File.WriteAllLines(Path.Combine(server.Folder, "logs.txt"), new[]
        {
            Record("Bob", 7, "Casual", true, 50, 10, 300, 1),
            Record("Cid", 7, "Casual", false, 94, 16, 500, 3, "1.1"),
            Record("Dee", 7, "Expert", true, 200, 30),
            Record("Eve", 8, "Casual", true, 10, 5),
        });
        return server;
    }

    // A new level saved as level 7 in the editor; with a goal of ten tokens, so that it can be won.
    static Play Level7()
    {
        var play = EditorTests.InEditor();
        play.Run("press BoardEditor.EditorNew", "press Button#btObjectives.OnPointerClick", "hold LeftShift", "press EditorBoardObjective#Token1.Plus", "release LeftShift",
            "press BoardEditor.SaveAs", "press ButtonSaveLoad#7.SaveOk");
        return play;
    }

    static string Level(Play play) => Encoding.UTF8.GetString(CLZF2.Decompress(File.ReadAllBytes(Path.Combine(play.Data, "levels", "007.bytes"))));

    static (int, int, int, int, int, int) Limits()
    {
        var i = Board.board.Info;
        return (i.MovementsLimit, i.TimeLimit, i.MovementsLimitAdvanced, i.TimeLimitAdvanced, i.MovementsLimitExpert, i.TimeLimitExpert);
    }

    [Fact]
    public void A_won_level_is_logged_on_the_server_and_in_log_csv()
    {
        using var server = new WebTests.Server();
        using var play = Level7();
        play.Run("press BoardEditor.Play", "wait 9");
        var won = LevelTests.PlayToTheEnd(play);
        Assert.Contains("dialogs: formLevelCompleted", won);
        var left = int.Parse(Regex.Match(won, @"moves left: (\d+) of 100").Groups[1].Value);
        var record = Regex.Match(File.ReadAllLines(Path.Combine(server.Folder, "logs.txt")).Single(),
            $"^{{\"game\":1,\"gameversion\":\"1.0\",\"username\":\"Ann\",\"level\":7,\"time\":(\\d+),\"movements\":{100 - left},\"movementsleft\":{left},"
            + "\"coins\":(\\d+),\"gems\":(\\d+),\"moveslimited\":\"True\",\"timed\":\"False\",\"remainingtime\":(-?\\d+),\"gamemode\":\"Casual\",\"skipped\":\"False\"}$");
        Assert.True(record.Success);
        var (time, coins, gems, remaining) = (record.Groups[1], record.Groups[2], record.Groups[3], record.Groups[4]);
        // log.csv: its header and the same play, in the header's columns.
        Assert.Equal(new[] { "Version,Username,Level,Time,Movements,Movements Left,Coin,Gems,Moves Limited,Timed,Remaining Time,Game Mode",
            $"1.0,Ann,7,{time},{100 - left},{left},{coins},{gems},True,False,{remaining},Casual" }, File.ReadAllLines(Path.Combine(play.Data, "log.csv")).Where(l => l != ""));
        Assert.Contains("scene: editor", play.Run("wait 15", "key Return", "wait 1", "screen"));
    }

    [Fact]
    public void The_log_panel_shows_the_levels_plays_their_average_and_the_recommended_limits_and_applies_them()
    {
        using var server = Logged();
        using var play = Level7();
        var shown = play.Run("press BoardEditor.ShowLogs", "wait 1", "screen");
        Assert.Contains("dialogs: frameLog", shown);
        Assert.DoesNotContain("Loading Logs", shown);
        // The Casual plays of level 7, the latest version first, each with its stars against the
        // Casual limits (100 moves, 120 s): 16 moves of 100, or 94 s of 120 in a timed play.
        var rows = Regex.Match(shown, @"text labelLogs: (.*?)\n\n", RegexOptions.Singleline).Groups[1].Value.Split('\n');
        Assert.Equal(2, rows.Length);
        Assert.Matches(@"^<mspace=2.5em><color=yellow>2</color> .*1\.1 .*Cid .*Casual", rows[0]);
        Assert.Matches(@"^<color=green>3</color> .*1\.0 .*Bob .*Casual", rows[1]);
        Assert.Contains("text labelMinMoves: 10\ntext labelMaxMoves: 16\ntext labelAvgMoves: 13\n", shown);
        Assert.Contains("text labelMinTime: 50sec. 0:50\ntext labelMaxTime: 94sec. 1:34\ntext labelAvgTime: 72sec. 1:12\n", shown);
        Assert.Contains("text labelAvgRewards: 400<sprite=1> 2<sprite=0>", shown);
        Assert.Contains("text labelPorcent: Avg +20%", shown);
        Assert.Contains("text labelCurrent: 100 Moves<br>120 secs<br>2:00", shown);
        Assert.Contains("text labelRecommended: 16 (<color=#ffaaaa>+84</color>)<br>86 (<color=#ffaaaa>+34</color>)", shown);

        // Average +21%: 13 * 1.21 and 72 * 1.21 rounded, written into the Casual limits and saved.
        var applied = play.Run("press frameLog.Plus", "press frameLog.Plus", "press frameLog.Minus", "press frameLog.UpdateRecommended", "screen");
        Assert.Contains("text labelPorcent: Avg +21%", applied);
        Assert.Contains("text labelCurrent: 16 Moves<br>87 secs", applied);
        Assert.Contains("text labelRecommended: 16 (<color=#ffaaaa>+0</color>)<br>87 (<color=#ffaaaa>+0</color>)", applied);
        Assert.Equal((16, 87, 100, 120, 100, 120), Limits());
        Assert.Contains("\"MovementsLimit\":16,", Level(play));
        Assert.Contains("text labelCurrent: 18 Moves<br>96 secs", play.Run("press frameLog.Plus10", "screen"));
        Assert.Contains("text labelCurrent: 16 Moves<br>86 secs", play.Run("press frameLog.Minus10", "screen"));
        Assert.Contains("\"TimeLimit\":86,", Level(play));
    }

    [Fact]
    public void The_checked_difficulties_choose_the_plays_and_the_limits_written_and_C_and_U_copy_and_raise_them()
    {
        using var server = Logged();
        using var play = Level7();
        var shown = play.Run("press BoardEditor.ShowLogs", "wait 1", "press Toggle#cbExpert.OnPointerClick", "press Dialog#frameLog.Close", "press BoardEditor.ShowLogs", "wait 1", "screen");
        Assert.Contains("Dee", shown);
        Assert.DoesNotContain("Eve", shown);
        // Average of 10, 16 and 30 moves and 50, 94 and 200 s, +20%: into Casual and Expert alone.
        Assert.Contains("text labelRecommended: 22 ", shown);
        play.Run("press frameLog.UpdateRecommended");
        Assert.Equal((22, 138, 100, 120, 22, 138), Limits());
        // C copies Casual into Advanced and Expert; U applies the recommendation and raises it by
        // tenths until the time reaches 180 s, saving each step.
        play.Run("hold C", "release C");
        Assert.Equal((22, 138, 22, 138, 22, 138), Limits());
        play.Run("hold U", "release U");
        Assert.Equal((29, 184, 22, 138, 29, 184), Limits());
        Assert.Contains("\"TimeLimitExpert\":184", Level(play));
    }

    [Fact]
    public void With_the_server_down_the_panel_shows_the_error_and_a_won_level_goes_on_to_log_csv()
    {
        using var server = new WebTests.Server(serve: false);
        using var play = Level7();
        Assert.Contains("text labelLogs: Error loading Log : Cannot connect to destination host", play.Run("press BoardEditor.ShowLogs", "wait 1", "screen"));
        play.Run("press Dialog#frameLog.Close", "press BoardEditor.Play", "wait 9");
        Assert.Contains("dialogs: formLevelCompleted", LevelTests.PlayToTheEnd(play));
        Assert.Contains("scene: editor", play.Run("wait 15", "key Return", "wait 1", "screen"));
        Assert.Matches("^1.0,Ann,7,.*,Casual$", File.ReadAllLines(Path.Combine(play.Data, "log.csv"))[1]);
    }
}
