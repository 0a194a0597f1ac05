// The boot (J1), the global keys (J2) and the developer cheats (J44).
using System;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the game through a Play session and checks what the screen dump shows after scripted
/// commands such as "wait", "click", "key" and "press". The checks cover the publisher and splash
/// scenes leading to the main menu, and a save written in one session being loaded by the next one
/// on the same data folder. They also cover which of two save files wins, Escape and Enter acting
/// on the top dialog, and the Ctrl+Alt keys. The last test toggles the UNITY_DEVELOPMENT_BUILD
/// environment variable so the same key presses can be checked with cheats off and on.
/// </summary>
public class BootTests
{
    /// <summary>
    /// Typed into the empty name field of the create-player dialog; a test must follow it with
    /// NewPlayerOk or Return for the name to take effect.
    /// </summary>
    const string NewAlice = "type Alice";

    [Fact]
    public void Boot_goes_through_the_splashes_to_the_main_menu_and_asks_for_a_player()
    {
        using var play = new Play();
        Assert.Contains("scene: publisher", play.Run("screen"));
        Assert.Contains("scene: splash", play.Run("wait 5", "screen"));
        var menu = play.Run("click", "wait 1", "screen");
        Assert.Contains("scene: mainmenu", menu);
        Assert.DoesNotContain("formCreatePlayer", menu);
        // The create-player dialog opens only after a further delay on the main menu, so it is
        // absent right after the click and present 2.5 seconds later.
        Assert.Contains("dialogs: formCreatePlayer", play.Run("wait 2.5", "screen"));
    }

    [Fact]
    public void Next_start_loads_the_save_that_SaveNow_wrote()
    {
        // Declared outside the using block so that the second Play, started after the first is
        // disposed, reads the same data folder.
        string data;
        using (var play = new Play())
        {
            play.ToMainMenu();
            // Music volume 0.25 and windowed mode are set here so the second session can check
            // that both come back from the save.
            play.Run(NewAlice, "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode.Ok", "press MainMenu.Options",
                "press interfaceOptions.SetMusicVolume 0.25", "press interfaceOptions.FullScreen False", "press interfaceOptions.Ok", "wait 1");
            data = play.Data;
            Assert.Contains("\"Name\":\"Alice\"", play.Save);
        }
        using (var again = new Play(data: data))
        {
            // Five seconds, a click and five seconds pass the publisher and splash scenes, as in
            // the boot test.
            var screen = again.Run("wait 5", "click", "wait 5", "screen");
            Assert.Contains("text edWelcome: Alice", screen);
            Assert.Contains("dialogs: \n", screen);
            Assert.Equal(0.25f, MasterAudio.PlaylistMasterVolume);
            Assert.False(Screen.fullScreen);
        }
    }

    [Theory]
    [InlineData(false, "Bob")]
    [InlineData(true, "Alice")]
    public void A_plain_save_sav_is_read_only_when_gamesave_sav_is_absent(bool withGameSave, string welcomed)
    {
        var data = Directory.CreateTempSubdirectory("game").FullName;
        // The plain save.sav names Bob, while gamesave.sav is CLZF2-compressed JSON naming Alice.
        // With both present Alice is welcomed, so save.sav counts only when gamesave.sav is
        // missing.
        File.WriteAllText(Path.Combine(data, "save.sav"), "{\"ActivePlayerIndex\":0,\"playerList\":[{\"Name\":\"Bob\"}]}");
        if (withGameSave)
            File.WriteAllBytes(Path.Combine(data, "gamesave.sav"), CLZF2.Compress(System.Text.Encoding.UTF8.GetBytes("{\"playerList\":[{\"Name\":\"Alice\"}]}")));
        using var play = new Play(data: data);
        Assert.Contains("text edWelcome: " + welcomed, play.Run("wait 5", "click", "wait 5", "screen"));
    }

    [Fact]
    public void Escape_and_Enter_press_the_top_dialogs_buttons_or_raise_ReturnEscapeEvent()
    {
        using var play = new Play();
        play.ToMainMenu();
        // The flag is static and may be left true by an earlier test, so it is cleared before
        // Escape is checked.
        ReturnEscapeEvent.EscapePressed = false;
        // Return with no name typed opens formError above formCreatePlayer; the second Return
        // closes only the error.
        Assert.Contains("dialogs: formCreatePlayer, formError", play.Run("key Return", "screen"));
        Assert.Contains("dialogs: formCreatePlayer\n", play.Run("key Return", "screen"));
        // With no player yet, Cancel is not interactable, so Escape only raises the flag.
        Assert.Contains("dialogs: formCreatePlayer\n", play.Run("key Escape", "screen"));
        Assert.True(ReturnEscapeEvent.EscapePressed);
        // With a name typed, Return confirms the player and opens the game-mode dialog; one more
        // Return confirms that and leaves no dialog open.
        play.Run(NewAlice, "key Return");
        Assert.Contains("dialogs: formGameMode(Clone)\n", play.Run("screen"));
        Assert.Contains("dialogs: \n", play.Run("key Return", "screen"));
    }

    [Fact]
    public void Ctrl_Alt_V_toggles_the_build_label_and_Ctrl_Alt_S_opens_the_save_folder()
    {
        using var play = new Play();
        play.ToMainMenu();
        Assert.DoesNotContain("text BuildVersion", play.Run("screen"));
        // Ctrl and Alt stay held for the key presses after them: V shows the save-folder label and
        // S opens that folder through OpenURL.
        var shown = play.Run("hold LeftControl", "hold LeftAlt", "key V", "screen", "key S");
        Assert.Contains("text BuildVersion: Save Folder : " + play.Data, shown);
        Assert.Contains("OpenURL: " + play.Data, shown);
        Assert.DoesNotContain("text BuildVersion", play.Run("key B", "screen"));
    }

    [Fact]
    public void Cheats_work_only_in_a_development_player()
    {
        using (var play = new Play())
        {
            play.ToMainMenu();
            // Outside a development player, G adds no coins.
            play.Run(NewAlice, "press interfaceCreatePlayer.NewPlayerOk", "key G");
            Assert.Equal(0, Main.main.player.SaveData.Coin);
        }
        // Set before the Play is created and cleared in the finally block, so later tests start in
        // a normal player again.
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        try
        {
            using var play = new Play();
            play.ToMainMenu();
            play.Run(NewAlice, "press interfaceCreatePlayer.NewPlayerOk", "key G");
            Assert.Equal(1000, Main.main.player.SaveData.Coin);
            Assert.Equal(1000, Main.main.player.SaveData.Gem);
            // F5 sets the time scale to 5. F4 then steps it down, 5 to 1, and a second F4 steps it
            // from 1 to 0.1.
            play.Run("key F5");
            Assert.Equal(5f, Time.timeScale);
            play.Run("key F4");
            Assert.Equal(1f, Time.timeScale);
            play.Run("key F4");
            Assert.Equal(0.1f, Time.timeScale);
            var menu = MainMenu.instance;
            // Ctrl+F12 reloads the main menu, which the new MainMenu.instance shows.
            play.Run("hold LeftControl", "key F12", "wait 1");
            Assert.NotSame(menu, MainMenu.instance);
            Assert.Contains("scene: mainmenu", play.Run("screen"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        }
    }
}
