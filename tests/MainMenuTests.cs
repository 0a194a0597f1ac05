// The main menu's jobs: players (J3, J4), game mode (J5), options (J6), language (J7), extras
// (J8), credits (J9), quit (J10), the demo and paywall routes (J11) and the rate prompt (J43).
using System.Diagnostics;
using System.IO;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the main menu through `Play` scripts and checks the screen text, the save file and
/// shared singletons such as `Main.main`, `MainMenu.instance`, `RateControl.instance` and
/// `MasterAudio`. `WithAlice` makes one player and accepts the default game mode, leaving the menu
/// with no dialog open. `StartWithPrefs` writes `playerprefs.json` before the game starts, so the
/// rate prompt's counters begin from the given values. Several facts reuse one temporary data
/// folder across separate `Play` instances or a child process, so that what one start saves is read
/// by the next.
/// </summary>
public class MainMenuTests
{
    static Play WithAlice()
    {
        var play = new Play();
        play.ToMainMenu();
        play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode.Ok");
        return play;
    }

    [Fact]
    public void A_new_player_becomes_active_and_is_saved_then_the_game_mode_dialog_opens()
    {
        using var play = new Play();
        play.ToMainMenu();
        // Making a player opens the game mode form right away.
        var screen = play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk", "screen");
        Assert.Contains("dialogs: formGameMode(Clone)\n", screen);
        Assert.Contains("text edWelcome: Alice", screen);
        // The first player made takes index 0 and becomes the active player.
        Assert.Equal(0, Main.main.SaveData.ActivePlayerIndex);
        Assert.Contains("\"Name\":\"Alice\"", play.Save);
    }

    [Fact]
    public void Empty_and_used_names_are_refused_and_Cancel_needs_a_player()
    {
        using var play = new Play();
        play.ToMainMenu();
        // Cancel is disabled while there is no player to go back to.
        Assert.False(MainMenu.instance.formCreatePlayer.GetComponent<interfaceCreatePlayer>().btCancel.interactable);
        // Pressing Ok with an empty name shows an error and adds no player.
        var empty = play.Run("press interfaceCreatePlayer.NewPlayerOk", "screen");
        Assert.Contains("text message: Please enter a player name.", empty);
        Assert.Empty(Main.main.SaveData.playerList);
        play.Run("press formError.CloseError", "type Alice", "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode.Ok",
            "press MainMenu.ChangePlayer", "press MainMenu_Players.NewPlayer");
        // Once a player exists, Cancel on the create form is enabled.
        Assert.True(MainMenu.instance.formCreatePlayer.GetComponent<interfaceCreatePlayer>().btCancel.interactable);
        var used = play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk", "screen");
        // A name already in use is refused, with the name shown in gold, and the list still holds
        // one player.
        Assert.Contains("<color=#FFD700>Alice</color>", used);
        Assert.Single(Main.main.SaveData.playerList);
    }

    [Fact]
    public void Picking_a_player_makes_it_active_and_deleting_removes_the_selected_one()
    {
        using var play = WithAlice();
        play.Run("press MainMenu.ChangePlayer", "press MainMenu_Players.NewPlayer", "type Bob", "press interfaceCreatePlayer.NewPlayerOk",
            "press formGameMode.Ok", "press MainMenu.ChangePlayer");
        Assert.Contains("text edWelcome: Alice", play.Run("press MainMenu_Players.SelectPlayer 0", "screen"));
        Assert.Equal(0, MainMenu_Players.instance.SelectedIndex);
        // Deleting removes the selected first player, and the remaining player becomes active.
        var after = play.Run("press MainMenu_Players.DeletePlayer", "press formDeletePlayer.DeletePlayerOk", "screen");
        Assert.Contains("text edWelcome: Bob", after);
        Assert.Contains("text Name: Bob", after);
        Assert.DoesNotContain("text Name: Alice", after);
        // Cancel on the delete dialog returns to the players list and removes no one.
        Assert.Contains("dialogs: formPlayers\n", play.Run("press MainMenu_Players.DeletePlayer", "press formDeletePlayer.DeletePlayerCancel", "screen"));
        Assert.Single(Main.main.SaveData.playerList);
    }

    [Fact]
    public void Difficulty_applies_at_once_and_Ok_stores_the_game_type()
    {
        using var play = new Play();
        play.ToMainMenu();
        play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk");
        // A difficulty press takes effect before Ok: Expert sets a bonus multiplier of 0.4 and
        // Advanced one of 0.2.
        var expert = play.Run("press formGameMode.Expert", "screen");
        Assert.Equal(GameMode.Expert, Main.main.player.SaveData.GameMode);
        Assert.Equal(0.4f, Main.main.player.SaveData.BonusMultiplier);
        Assert.Contains("text labelGameMode: Expert mode", expert);
        play.Run("press formGameMode.Advanced");
        Assert.Equal(0.2f, Main.main.player.SaveData.BonusMultiplier);
        Main.main.formGameMode.GetComponent<formGameMode>().cbTimed.isOn = true;
        Assert.Contains("dialogs: \n", play.Run("press formGameMode.Ok", "wait 0.5", "screen"));
        Assert.Equal(GameType.Timed, Main.main.player.SaveData.GameType);
        // The save stores the game type as its integer value.
        Assert.Contains("\"GameType\":" + (int)GameType.Timed, play.Save);
    }

    [Fact]
    public void Options_apply_at_once_Ok_saves_and_Cancel_restores()
    {
        using var play = WithAlice();
        // Each setting takes effect as soon as it is changed, before Ok.
        play.Run("press MainMenu.Options", "press interfaceOptions.SetSfxVolume 0.2", "press interfaceOptions.FullScreen False",
            "press interfaceOptions.ShowHint False", "press interfaceOptions.SetMouseWheel False");
        Assert.Equal(0.2f, MasterAudio.MasterVolumeLevel);
        Assert.False(Screen.fullScreen);
        Assert.False(Main.main.player.SaveData.ShowHint);
        Assert.False(Main.main.player.MouseWheel);
        Assert.Contains("dialogs: \n", play.Run("press interfaceOptions.Ok", "wait 0.5", "screen"));
        Assert.Contains("\"SfxVolume\":0.2", play.Save);

        play.Run("press MainMenu.Options", "press interfaceOptions.SetMusicVolume 0.1", "press interfaceOptions.FullScreen True", "press interfaceOptions.Cancel");
        // Cancel puts back the stored values: music volume returns to 0.7, and full screen returns
        // to the off state saved by the earlier Ok.
        Assert.Equal(0.7f, Main.main.SaveData.MusicVolume);
        Assert.Equal(0.7f, MasterAudio.PlaylistMasterVolume);
        Assert.False(Main.main.SaveData.FullScreen);
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void Options_open_before_any_player_is_made()
    {
        using var play = new Play();
        // The wait and click get past the start screen to the menu, where the create-player form
        // is open; Options opens over it.
        var shown = play.Run("wait 5", "click", "wait 2", "press MainMenu.Options", "wait 1", "screen");
        Assert.Contains("dialogs: formOptions(Clone), formCreatePlayer", shown);
        Assert.DoesNotContain("Exception", shown);
    }

    [Fact]
    public void A_language_toggle_switches_the_language_and_the_flag()
    {
        using var play = WithAlice();
        play.Run("press MainMenu.Options", "press interfaceOptions.Language", "press interfaceOptions.German True");
        Assert.Equal("German", LocalizationManager.CurrentLanguage);
        Assert.Equal("German", Main.main.SaveData.GameLanguage);
        // The flag button's sprite follows the chosen language.
        Assert.Equal(GameUtils.AsFlagSprite("German"), Main.main.formOptions.GetComponent<interfaceOptions>().btFlag.sprite.name);
        // Turning a language toggle off does not change the language.
        play.Run("press interfaceOptions.English False");
        Assert.Equal("German", LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void Extras_open_links_hide_the_store_buttons_on_the_desktop_and_play_the_credits()
    {
        using var play = WithAlice();
        // With a desktop store publisher, the store buttons are hidden.
        Main.main.Config.Publisher = Publisher.MacAppStore;
        var links = play.Run("press MainMenu.Extras", "press formExtras.Privacy", "press formExtras.Rate");
        Assert.Contains("OpenURL: http://www.studio.example/privacy-policy/", links);
        // The hidden Rate button is refused, so no store link opens.
        Assert.Contains("Hidden or disabled: formExtras.Rate", links);
        Assert.DoesNotContain("macappstore://", links);

        Assert.Contains("dialogs: \n", play.Run("key Escape", "screen"));
        // Escape closes Extras and leaves no modal dialog.
        Assert.Empty(Dialogs.Modals);
        // A press naming an unknown control is reported as having no handler.
        Assert.Contains("No handler formExtras.Nothing", play.Run("press formExtras.Nothing", "press Nowhere.Credits"));

        // Escape does not leave the credits; the scene is still the credits after 18 s and returns
        // to the menu, with no dialog, 4 s later.
        Assert.Contains("scene: credits", play.Run("press MainMenu.Extras", "press formExtras.Credits", "wait 1", "key Escape", "screen"));
        Assert.Contains("scene: credits", play.Run("wait 18", "screen"));
        var back = play.Run("wait 4", "screen");
        Assert.Contains("scene: mainmenu", back);
        Assert.Contains("dialogs: \n", back);
        LoadingScreen.NeedBackTo = "demo";
        // With `NeedBackTo` set to `demo`, a click ends the credits and goes to the demo scene,
        // clearing `NeedBackTo` on the way.
        Assert.Contains("scene: demo", play.Run("press MainMenu.Extras", "press formExtras.Credits", "wait 3", "click", "wait 1", "screen"));
        Assert.Equal("", LoadingScreen.NeedBackTo);
        Assert.Contains("scene: demo", play.Run("wait 20", "screen"));
    }

    [Fact]
    public void Extras_show_store_buttons_for_a_mobile_publisher()
    {
        using var play = WithAlice();
        Main.main.Config.Publisher = Publisher.GoogleAndroidFree;
        play.Run("press MainMenu.Extras");
        var extras = Main.main.formExtras.GetComponent<formExtras>();
        // A mobile publisher shows the More Games, Rate and social buttons.
        Assert.True(extras.btMoreGames.gameObject.activeSelf && extras.btRate.gameObject.activeSelf && extras.btFaceBook.gameObject.activeSelf);
    }

    [Fact]
    public void Quit_ends_the_process_and_its_Cancel_closes_the_dialog()
    {
        using (var play = WithAlice())
            Assert.Contains("dialogs: \n", play.Run("press MainMenu.Quit", "press formQuitGame.CloseQuitGame", "screen"));

        var data = Directory.CreateTempSubdirectory("game").FullName;
        // The game assembly is run as its own process under `dotnet`, with a fresh data folder and
        // its script fed through standard input.
        var start = new ProcessStartInfo("dotnet", typeof(GameHost).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
        using var game = Process.Start(start);
        game.StandardInput.Write("wait 5\nclick\nwait 5\npress MainMenu.Quit\npress formQuitGame.QuitGame\nscreen\n");
        // Reading all the output before `WaitForExit` keeps a full output pipe from blocking the
        // child.
        var output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        Assert.Contains("Starting Form Extras", output);
        // The process ends at `QuitGame`, so the final `screen` step never prints a scene, and the
        // exit code is not zero.
        Assert.DoesNotContain("scene:", output);
        Assert.NotEqual(0, game.ExitCode);
    }

    [Fact]
    public void A_locked_game_routes_to_the_paywall_and_the_demo_screen()
    {
        var data = Directory.CreateTempSubdirectory("game").FullName;
        // The save marks the game as locked and holds one player at level 17.
        File.WriteAllText(Path.Combine(data, "save.sav"),
            "{\"UnlockedGame\":false,\"playerList\":[{\"Name\":\"Bob\",\"SaveData\":{\"Level\":17}}]}");
        using var play = new Play(data: data);
        play.ToMainMenu();
        Assert.True(MainMenu.instance.btUnlockNow.gameObject.activeSelf);
        Assert.False(MainMenu.instance.btQuit.gameObject.activeSelf);
        Assert.Contains("scene: paywall", play.Run("press MainMenu.UnlockNow", "wait 1", "screen"));

        // The second `Play` starts straight at the main menu on the same data folder.
        using var again = new Play("mainmenu", data);
        var demo = again.Run("press MainMenu.BuyNow", "wait 1", "screen", "press BuyNow.Buy");
        // At level 17 in a locked game, the demo screen says the demo has ended, and Buy opens the
        // store link.
        Assert.Contains("text labelTitle: The demo has ended.", demo);
        Assert.Contains("OpenURL: https://store.example/buy", demo);
        Assert.Contains("scene: mainmenu", again.Run("press BuyNow.MainMenu", "wait 1", "screen"));
        Assert.Contains("scene: paywall", again.Run("press Main.BuyNow", "wait 1", "screen"));
    }

    [Fact]
    public void An_unlocked_game_shows_Quit_and_a_demo_below_level_17_says_demo_version()
    {
        using var play = WithAlice();
        Assert.True(MainMenu.instance.btQuit.gameObject.activeSelf);
        Assert.False(MainMenu.instance.btUnlockNow.gameObject.activeSelf);
        // In an unlocked game, a new player below level 17 sees the plain demo title.
        Assert.Contains("text labelTitle: Demo version", play.Run("press MainMenu.BuyNow", "wait 1", "screen"));
    }

    [Fact]
    public void In_the_shipped_build_the_hidden_Level_Editor_button_is_not_pressed()
    {
        using var play = WithAlice();
        var screen = play.Run("press MainMenu.LevelEditor", "wait 1", "screen");
        // Pressing the hidden button is refused, and the scene stays the main menu.
        Assert.Contains("Hidden or disabled: MainMenu.LevelEditor", screen);
        Assert.Contains("scene: mainmenu", screen);
    }

    static Play StartWithPrefs(string data, string prefs)
    {
        // The prefs file is written before `Play` starts, so it is loaded at startup.
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs);
        var play = new Play(data: data);
        play.ToMainMenu();
        return play;
    }

    [Fact]
    public void The_third_start_raises_the_rate_prompt_and_RateNow_opens_the_store_and_stops_it()
    {
        var data = Directory.CreateTempSubdirectory("game").FullName;
        for (int start = 1; start <= 2; start++)
        {
            // Each early start is disposed at the end of its loop pass, before the next start on
            // the same folder.
            using var early = new Play(data: data);
            Assert.DoesNotContain("formRate", early.Run("wait 5", "click", "wait 5", "screen"));
        }
        using var third = new Play(data: data);
        var screen = third.Run("wait 5", "click", "wait 5", "screen");
        Assert.Contains("dialogs: formRate", screen);
        Assert.Contains("text labelRateText: If you enjoy", screen);
        // A mobile publisher makes Rate Now open the market link.
        Main.main.Config.Publisher = Publisher.GoogleAndroidFree;
        Assert.Contains("OpenURL: market://details?id=", third.Run("press formRate.RateNow"));
        // Rate Now writes `DontAsk` as 1 into the prefs file, which stops later prompts.
        Assert.Contains("\"DontAsk\": 1", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
    }

    [Theory]
    [InlineData("{\"StartCount\":7,\"ShowCount\":1}", true)]
    [InlineData("{\"StartCount\":6,\"ShowCount\":1}", false)]
    [InlineData("{\"StartCount\":9,\"ShowCount\":1,\"DontAsk\":1}", false)]
    public void Later_prompts_come_every_eighth_start_unless_declined(string prefs, bool asks)
    {
        using var play = StartWithPrefs(Directory.CreateTempSubdirectory("game").FullName, prefs);
        // With a stored start count of 7 the prompt shows, with 6 it does not, and with 9 it does
        // not because `DontAsk` is set.
        Assert.Equal(asks, play.Run("screen").Contains("formRate"));
    }

    [Fact]
    public void The_tenth_event_asks_and_RemindLater_keeps_asking_while_NoThanks_stops()
    {
        var data = Directory.CreateTempSubdirectory("game").FullName;
        using var play = StartWithPrefs(data, "{\"EventCount\":9,\"ShowCount\":1}");
        // Raising the event count from 9 to 10 and saving it makes the prompt appear within 1.5 s.
        RateControl.instance.EventCount++;
        RateControl.instance.Save();
        Assert.Contains("formRate", play.Run("wait 1.5", "screen"));
        play.Run("press formRate.RemindLater");
        // Remind Later leaves `DontAsk` off, so the prompt can come back.
        Assert.False(RateControl.instance.DontAsk);
        // The count is set back to 10 to raise the prompt again, this time answered with No
        // Thanks.
        RateControl.instance.EventCount = 10;
        RateControl.instance.Save();
        play.Run("wait 1.5", "press formRate.NoThanks");
        Assert.Contains("\"DontAsk\": 1", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
        RateControl.instance.EventCount = 10;
        RateControl.instance.Save();
        // After No Thanks, the same count of 10 brings no prompt.
        Assert.DoesNotContain("formRate", play.Run("wait 1.5", "screen"));
    }
}
