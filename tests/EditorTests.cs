// The level editor in the designer's build: open it and make a new level (J33, J34), paint it
// (J35), set its tokens, objectives and limits (J36, J37), save, load and step through levels
// (J38, J39) and test-play one (J40); then the save slots of a new level, the objective caps and
// the settings the editor keeps between runs.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the designer's level editor through scripted `Play.Run` commands and checks the text dump
/// that a "screen" command returns, the static `Board.board` and the level files in the data
/// folder. Each test opens the editor through `InEditor`, builds its clicks from `Tool`, `Mouse`
/// and `Objectives`, and reads board cells back with `Row` and `Rows`, where each cell is a
/// space-separated word. One test opens two Plays in turn on the same data folder to check what the
/// editor keeps between runs. `Dispose` resets the static `BoardEditor.Running` after each test.
/// </summary>
public class EditorTests : IDisposable
{
    // Each run of the game is a process of its own, which starts with the editor not yet run.
    public void Dispose() => BoardEditor.Running = false;

    // A new designer (tutorials off), or the one of the data folder given, opens the editor from
    // the main menu of the designer's build.
    internal static Play InEditor(string data = null)
    {
        // The variable is set only while the Play is constructed and is cleared right after, so
        // code that runs later in the process sees it unset.
        Environment.SetEnvironmentVariable("UNITY_DESIGNER_BUILD", "1");
        var play = new Play(data: data);
        Environment.SetEnvironmentVariable("UNITY_DESIGNER_BUILD", null);
        play.ToMainMenu();
        // Only a fresh data folder creates a player, picks the game mode and turns help off in the
        // options; a folder that is passed in skips these steps and goes straight to the editor.
        if (data == null)
            play.Run("type Ann", "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode.Ok", "press MainMenu.Options", "press interfaceOptions.ShowHelp False", "press interfaceOptions.Ok");
        play.Run("press MainMenu.LevelEditor", "wait 1");
        return play;
    }

    // Points the mouse at a cell of the board that `screen` shows.
    static string Mouse(string screen, int column, int row) =>
        $"mouse {Regex.Match(screen, "columns at x: (.*)").Groups[1].Value.Split(' ')[column]} {Regex.Match(screen, $@"row {row} at y (\d+)").Groups[1].Value}";

    /// <summary>
    /// Returns the cells after "row N at y Y: ", e.g. "_ _ Brick" for "row 3 at y 210: _ _ Brick".
    /// If no row matches, it returns an empty string, because a failed `Regex.Match` has an empty
    /// group value.
    /// </summary>
    static string Row(string screen, int row) => Regex.Match(screen, $@"row {row} at y \d+: (.*)").Groups[1].Value;

    /// <summary>
    /// Every row in the order it appears on the screen, one string of cells per row.
    /// </summary>
    static string[] Rows(string screen) => Regex.Matches(screen, @"row \d+ at y \d+: (.*)").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// The sprite ids of the current board's five token objectives in slot order, compared against
    /// `AvailableTokens`.
    /// </summary>
    static string[] TokenObjectives()
    {
        var o = Board.board.Objectives;
        return new[] { o.Token1, o.Token2, o.Token3, o.Token4, o.Token5 }.Select(t => t.spriteId).ToArray();
    }

    static string Tool(string operation) => $"press BoardEditorButtonOperation#{operation}.OnPointerClick";

    /// <summary>
    /// Opens the objectives panel; the tests press it before any `EditorBoardObjective` button.
    /// </summary>
    const string Objectives = "press Button#btObjectives.OnPointerClick";

    [Fact]
    public void The_editor_opens_with_its_level_folders_and_New_makes_a_13x11_board_or_9x9_without_Premium()
    {
        using var play = InEditor();
        // Opening the editor leaves both level folders in the data folder.
        Assert.True(Directory.Exists(Path.Combine(play.Data, "levels")) && Directory.Exists(Path.Combine(play.Data, "levelsftp")));
        var screen = play.Run("press BoardEditor.EditorNew", "screen");
        Assert.Contains("scene: editor", screen);
        Assert.Contains("text labelLevelName: New", screen);
        // A Premium board has 11 rows of 13 cells, and every empty tab shows as "_".
        Assert.Equal(Enumerable.Repeat(string.Join(" ", Enumerable.Repeat("_", 13)), 11), Rows(screen));
        Assert.Contains("text labelAvailableTokens: Available Tokens (5)", screen);
        Assert.Equal(5, Board.board.Info.AvailableTokens.Distinct().Count());
        // The token objectives start out as the available tokens, in the same order.
        Assert.Equal(Board.board.Info.AvailableTokens, TokenObjectives());
        // New hides itself until a level is saved or the load dialog opens.
        Assert.Contains("Hidden or disabled: BoardEditor.EditorNew", play.Run("press BoardEditor.EditorNew"));
        // With Premium off, opening the load dialog and escaping it brings New back, and the next
        // board is 9 by 9.
        screen = play.Run("press BoardEditor.SetPremium False", "press BoardEditor.Load", "key Escape", "press BoardEditor.EditorNew", "screen");
        Assert.Equal(Enumerable.Repeat(string.Join(" ", Enumerable.Repeat("_", 9)), 9), Rows(screen));
    }

    [Fact]
    public void The_left_button_paints_the_hovered_tab_with_the_tool_the_right_one_clears_it_and_F_and_2_act_on_it()
    {
        using var play = InEditor();
        var screen = play.Run("press BoardEditor.EditorNew", "screen");
        // Holding the left button while moving from column 2 to 3 paints both cells; the right key
        // with CreateTab clears (0,0); F and Alpha2 are pressed while the token and the warp cell
        // are hovered.
        var painted = play.Run(Tool("Brick"), Mouse(screen, 2, 3), "hold Mouse0", Mouse(screen, 3, 3), "release Mouse0",
            Tool("CreateTab"), Mouse(screen, 0, 0), "key Mouse1",
            Tool("SpecialToken"), Mouse(screen, 4, 4), "click", Mouse(screen, 5, 4), "click",
            Tool("Token"), Mouse(screen, 6, 4), "click", "key F",
            Tool("WarpIN"), Mouse(screen, 7, 4), "click", "key Alpha2",
            Tool("SnowFlake"), Mouse(screen, 8, 4), "click", Mouse(screen, 9, 4), "click", "screen");
        // A cleared cell shows as ".", unlike the "_" of an empty tab.
        Assert.StartsWith(". _ _", Row(painted, 0));
        Assert.StartsWith("_ _ Brick Brick _", Row(painted, 3));
        var row = Row(painted, 4).Split(' ');
        // A special token shows as "_$" on its tab.
        Assert.Equal(new[] { "_$", "_$" }, row[4..6]);
        Assert.Contains(row[6], Board.board.Info.AvailableTokens);
        Assert.True(Board.board.Tabs[6, 4].Token.TokenFixo);
        Assert.Equal(2, Board.board.Tabs[7, 4].WarpIn);
        // 13 × 11 = 143 tabs, minus the one cleared at (0,0), gives 142.
        Assert.Contains("text labelSize: 142 Tiles", painted);
        Assert.Contains("text labelLevelSpecialToken: 2", painted);
        Assert.Contains("text labelLevelSnowFlake: 2", painted);
        // The right key with the special-token tool removes only the hovered special at (5,4); the
        // one at (4,4) stays.
        var cleared = play.Run(Tool("SpecialToken"), Mouse(screen, 5, 4), "key Mouse1", "screen");
        Assert.Equal(new[] { "_$", "_" }, Row(cleared, 4).Split(' ')[4..6]);
    }

    [Fact]
    public void The_token_toggles_set_the_tokens_and_token_objectives_and_the_buttons_step_objectives_and_limits()
    {
        using var play = InEditor();
        play.Run("press BoardEditor.EditorNew");
        var off = Board.board.Info.AvailableTokens[0];
        // `Single` requires exactly one token of `Scenes.Tokens` that the new board does not use.
        var on = Scenes.Tokens.Except(Board.board.Info.AvailableTokens).Single();
        var screen = play.Run($"press Toggle#{off}.OnPointerClick", $"press Toggle#{on}.OnPointerClick", "press BoardEditor.SetAvailableTokens", "screen");
        // Because the result is compared element by element, the applied tokens must follow the
        // order of `Scenes.Tokens`.
        var tokens = Scenes.Tokens.Where(t => t != off).ToArray();
        Assert.Equal(tokens, Board.board.Info.AvailableTokens);
        Assert.Equal(tokens, TokenObjectives());
        Assert.Contains($"text labelLevelToken1: {tokens[0]}: 0", screen);
        // Shift steps by 10, Alt by 100; Minus stops at 0, and so do the limits and the gold.
        screen = play.Run(Objectives, "hold LeftShift", "press EditorBoardObjective#Token1.Plus", "press BoardEditor.MoreMovimentsLimit", "release LeftShift",
            "press EditorBoardObjective#Token1.Plus", "press EditorBoardObjective#Token2.Plus", "press EditorBoardObjective#Token2.Minus", "press EditorBoardObjective#Token2.Minus",
            "press BoardEditor.MoreLevelGold", "hold LeftAlt", "press BoardEditor.LessTime", "release LeftAlt", "screen");
        Assert.Equal((11, 0), (Board.board.Objectives.Token1.Qtde, Board.board.Objectives.Token2.Qtde));
        Assert.Contains("text labelToken1: x 11", screen);
        Assert.Contains("text labelMovimentsLimitValue: 110", screen);
        Assert.Contains("text labelTimeLimitValue: 20", screen);
        Assert.Equal(251, Board.board.Info.LevelGold);
        // Alt lowers the time from 20 to 0, not -80, and lowers the gold 251, 151, 51, then 0.
        Assert.Contains("text labelTimeLimitValue: 0", play.Run("hold LeftAlt", "press BoardEditor.LessTime", "press BoardEditor.LessLevelGold", "press BoardEditor.LessLevelGold",
            "press BoardEditor.LessLevelGold", "release LeftAlt", "screen"));
        Assert.Equal(0, Board.board.Info.LevelGold);
    }

    [Fact]
    public void A_level_is_saved_in_a_slot_loaded_back_with_its_tabs_and_objectives_and_stepped_with_the_arrows()
    {
        using var play = InEditor();
        var screen = play.Run("press BoardEditor.EditorNew", "screen");
        // Paints a brick at (2,3), clears (0,0), places a special at (4,4) and raises Token1 to 1,
        // so level 7 differs from a fresh board.
        play.Run(Tool("Brick"), Mouse(screen, 2, 3), "click", Tool("CreateTab"), Mouse(screen, 0, 0), "key Mouse1",
            Tool("SpecialToken"), Mouse(screen, 4, 4), "click", Objectives, "press EditorBoardObjective#Token1.Plus");
        var level7 = Rows(play.Run("screen"));
        var tokens = TokenObjectives();
        var saved = play.Run("press BoardEditor.SaveAs", "press ButtonSaveLoad#7.SaveOk", "screen");
        Assert.Contains("text labelLevelSaved: Level 7 Saved!", saved);
        Assert.Contains("text labelLevelName: 7", saved);
        // The file is the level scene's format: the board's JSON, LZF-compressed.
        var json = Encoding.UTF8.GetString(CLZF2.Decompress(File.ReadAllBytes(Path.Combine(play.Data, "levels", "007.bytes"))));
        Assert.Contains("\"Level\":7", json);
        Assert.Contains("\"TipoToken\":", json);
        // The second level reuses the first board's `screen` for mouse positions, since a new
        // Premium board has the same layout.
        play.Run("press BoardEditor.EditorNew", Tool("Brick"), Mouse(screen, 0, 0), "click", "press BoardEditor.SaveAs", "press ButtonSaveLoad#8.SaveOk");
        var level8 = Rows(play.Run("screen"));

        var list = play.Run("press BoardEditor.Load", "screen");
        Assert.Contains("dialogs: formLoad", list);
        // The load list shows both saved files; they are sorted here, so their order in the dialog
        // does not matter.
        Assert.Equal(new[] { "007", "008" }, Regex.Matches(list, @"text label: (\d+)").Select(m => m.Groups[1].Value).OrderBy(n => n));
        var loaded = play.Run("press ButtonSaveLoad#007.LoadLevel", "wait 0.5", "screen");
        Assert.Contains("text labelLevelLoaded: Level 7 Loaded!", loaded);
        Assert.Equal(level7, Rows(loaded));
        Assert.Equal(tokens, TokenObjectives());
        Assert.Equal(1, Board.board.Objectives.Token1.Qtde);

        // Each arrow saves the level, then steps; past the last file it stays on the level.
        var next = play.Run("key RightArrow", "wait 0.5", "screen");
        Assert.Contains("text labelLevelName: 8", next);
        Assert.Equal(level8, Rows(next));
        // A second right arrow on the last file keeps level 8 and creates no 009 file.
        Assert.Contains("text labelLevelName: 8", play.Run("key RightArrow", "wait 0.5", "screen"));
        Assert.False(File.Exists(Path.Combine(play.Data, "levels", "009.bytes")));
        var prior = play.Run("key LeftArrow", "wait 0.5", "screen");
        Assert.Contains("text labelLevelName: 7", prior);
        Assert.Equal(level7, Rows(prior));
    }

    [Fact]
    public void Play_test_plays_the_saved_level_and_a_win_goes_back_to_the_editor()
    {
        using var play = InEditor();
        // Shift sets Token1 to 10, and the level is saved to slot 7 before Play.
        play.Run("press BoardEditor.EditorNew", Objectives, "hold LeftShift", "press EditorBoardObjective#Token1.Plus", "release LeftShift", "press BoardEditor.SaveAs", "press ButtonSaveLoad#7.SaveOk");
        var token = Board.board.Objectives.Token1.spriteId;
        var level = play.Run("press BoardEditor.Play", "wait 9", "screen");
        Assert.Contains("scene: level", level);
        Assert.Contains("text labelLevel: 7", level);
        // The level scene starts with the objective at 0 of the 10 set in the editor.
        Assert.Contains($"objective {token}: 0 of 10", level);
        Assert.True(UnityEngine.Object.FindObjectOfType<Level>().btBackToEditor.activeSelf);
        // `PlayToTheEnd` must end on the level-completed dialog.
        Assert.Contains("dialogs: formLevelCompleted", LevelTests.PlayToTheEnd(play));
        // After the wait, Return leaves the completed level and the editor reopens on level 7.
        var back = play.Run("wait 15", "key Return", "wait 1", "screen");
        Assert.Contains("scene: editor", back);
        Assert.Contains("text labelLevelName: 7", back);
    }

    [Fact]
    public void A_new_level_saves_through_the_slots_by_file_state_and_without_Premium_in_levelsftp_and_the_editor_reopens_on_it()
    {
        string data;
        // The first Play is disposed when its block ends, before the second one opens the same
        // data folder.
        using (var play = InEditor())
        {
            data = play.Data;
            play.Run("press BoardEditor.EditorNew", "press BoardEditor.SaveAs", "press ButtonSaveLoad#3.SaveOk");
            // Play on a new level only asks for its slot.
            var screen = play.Run("press BoardEditor.EditorNew", "press BoardEditor.Play", "wait 1", "screen");
            Assert.Contains("scene: editor", screen);
            Assert.Contains("dialogs: formSave", screen);
            // The save dialog title marks Premium, which is on for a new designer.
            Assert.Contains("text labelTitle: Save Level (PREMIUM)", screen);
            // Maps each slot's name to its sprite: 150 slots, slot 3 blue because a file is saved
            // there, and the other 149 black.
            var slots = UnityEngine.Object.FindObjectsOfType<ButtonSaveLoad>().ToDictionary(s => s.name, s => s.GetComponent<Image>().sprite.name);
            Assert.Equal(150, slots.Count);
            Assert.Equal("base_blue", slots["3"]);
            Assert.Equal(149, slots.Values.Count(s => s == "base_black"));
            // After level 003 is loaded, its own slot shows yellow in the save dialog.
            play.Run("key Escape", "press BoardEditor.Load", "press ButtonSaveLoad#003.LoadLevel", "press BoardEditor.SaveAs");
            Assert.Equal("base_yellow", UnityEngine.Object.FindObjectsOfType<ButtonSaveLoad>().Single(s => s.name == "3").GetComponent<Image>().sprite.name);

            // With Premium off, slot 4 saves to levelsftp, and nothing is written to levels.
            play.Run("key Escape", "press BoardEditor.SetPremium False", "press BoardEditor.EditorNew", "press BoardEditor.SaveAs", "press ButtonSaveLoad#4.SaveOk");
            Assert.True(File.Exists(Path.Combine(data, "levelsftp", "004.bytes")));
            Assert.False(File.Exists(Path.Combine(data, "levels", "004.bytes")));
        }
        using (var play = InEditor(data))
        {
            var screen = play.Run("screen");
            // The reopened editor starts on the last saved level, with its 9 rows and Premium off.
            Assert.Contains("text labelLevelName: 4", screen);
            Assert.Equal(9, Rows(screen).Length);
            Assert.False(UnityEngine.Object.FindObjectOfType<BoardEditor>().TogglePremium.isOn);
        }
    }

    [Fact]
    public void Objectives_are_capped_or_set_by_what_the_board_holds()
    {
        using var play = InEditor();
        var screen = play.Run("press BoardEditor.EditorNew", "screen");
        // Dragging puts special tokens on (0,0) and (1,0), and one smoke goes on (2,0).
        play.Run(Tool("SpecialToken"), Mouse(screen, 0, 0), "hold Mouse0", Mouse(screen, 1, 0), "release Mouse0", Tool("Smoke"), Mouse(screen, 2, 0), "click");
        // Each objective is changed once, with no modifier, with Shift or with Alt, against what
        // the board holds.
        var capped = play.Run(Objectives, "press EditorBoardObjective#SpecialToken.Minus", "hold LeftShift", "press EditorBoardObjective#Smoke.Plus",
            "press EditorBoardObjective#Box.Plus", "release LeftShift", "hold LeftAlt", "press EditorBoardObjective#Token1.Plus", "release LeftAlt", "screen");
        // After a Minus, the special-token objective still reads 2, the number painted on the
        // board.
        Assert.Contains("text labelSpecialToken: x 2", capped);
        // Shift+Plus on Smoke stops at the one smoke painted, Box stays at 0 with none painted,
        // and Token1 takes the full Alt step of 100.
        Assert.Contains("text labelSmoke: x 1", capped);
        Assert.Contains("text labelBox: x 0", capped);
        Assert.Contains("text labelToken1: x 100", capped);
        // Two Minus presses take Smoke from 1 to 0, where it stops.
        Assert.Contains("text labelSmoke: x 0", play.Run("press EditorBoardObjective#Smoke.Minus", "press EditorBoardObjective#Smoke.Minus", "screen"));
    }
}
