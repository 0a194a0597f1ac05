// The jobs that reach the web server, with the stand-in server started in process on a free local
// port: cross-promotion (J42).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class WebTests
{
    // The stand-in server on a free port of this machine, serving a folder of its own; UNITY_WEB_HOST
    // points the game at it. With serve false, nothing listens on that port.
    internal sealed class Server : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("web").FullName;
        readonly WebServer server;

        public Server(bool serve = true)
        {
            // Binding to port 0 lets the system pick a free loopback port, and stopping the probe
            // releases it so WebServer can bind the same address.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            if (serve)
                server = new WebServer(address, Folder);
            // The variable is set even when serve is false, so the game still aims at this address
            // and finds nothing listening.
            Environment.SetEnvironmentVariable("UNITY_WEB_HOST", address);
        }

        // The shipped games list and its images, as the cross-promotion server would hold them.
        public string Games(Func<string, string> edit)
        {
            var shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "crosspromotion");
            var folder = Path.Combine(Folder, "crosspromotion", "iconsbanners");
            Directory.CreateDirectory(folder);
            // File.Copy without overwrite throws if an image is already there, so Games is called
            // at most once per Server.
            foreach (var image in Directory.GetFiles(Path.Combine(shipped, "iconsbanners")))
                File.Copy(image, Path.Combine(folder, Path.GetFileName(image)));
            // The edited text is returned so a test can compare it with the copy the game
            // downloads.
            var games = edit(File.ReadAllText(Path.Combine(shipped, "games.txt")));
            File.WriteAllText(Path.Combine(Folder, "crosspromotion", "games.txt"), games);
            return games;
        }

        public void Dispose()
        {
            // The server is null when serve was false.
            server?.Dispose();
            // Clearing the variable keeps later tests, which run one at a time, from aiming at a
            // closed port.
            Environment.SetEnvironmentVariable("UNITY_WEB_HOST", null);
        }
    }

    static string Icons(Play play) => Path.Combine(play.Data, "crosspromotion", "iconsbanners");

    [Fact]
    public void Cross_promotion_downloads_the_games_and_shows_them_the_next_time_and_fetches_a_missing_image_again()
    {
        using var server = new Server();
        var games = server.Games(text => text.Replace("Moonfarm", "Starport"));
        var icon = Path.Combine(server.Folder, "crosspromotion", "iconsbanners", "tidepool_icon.png");
        // With the Tidepool icon moved aside, the first download misses it, so only three images
        // land in the data folder.
        File.Move(icon, icon + ".away");
        string data;
        using (var first = new Play("crosspromotion"))
        {
            Assert.Contains("CrossPromotion - Update Completed", first.Run("wait 2"));
            Assert.Equal(1, PlayerPrefs.GetInt("CrossUpdated"));
            Assert.Equal(games, File.ReadAllText(Path.Combine(first.Data, "crosspromotion", "games.txt")));
            Assert.Equal(new[] { "moonfarm_banner.png", "moonfarm_icon.png", "tidepool_banner.png" },
                Directory.GetFiles(Icons(first)).Select(Path.GetFileName).OrderBy(n => n));
            // The folder is kept so the second run starts from what the first one downloaded.
            data = first.Data;
        }
        // Putting the icon back lets the second run fetch the image the first run missed.
        File.Move(icon + ".away", icon);
        using var play = new Play("crosspromotion", data);
        var screen = play.Run("wait 2", "screen");
        Assert.True(File.Exists(Path.Combine(Icons(play), "tidepool_icon.png")));
        // Starport shows that the downloaded list is read. Replace is case-sensitive, so the
        // lowercase moonfarm link and image names stay, which is why PlayItFree later opens the
        // moonfarm address.
        Assert.Contains("text LabelTitle: Starport", screen);
        Assert.Contains("text LabelTitle: Tidepool", screen);
        Assert.Contains("text OffPorcentage: 30% off", screen);
        var cross = crosspromotion_games.instance;
        Assert.Equal(2, cross.Avatars.Count);
        Assert.NotNull(cross.Banner.sprite);
        Assert.Same(cross.CurrentAvatar.BannerSprite, cross.Banner.sprite);

        // Tidepool shows the more-info button instead of play-free, and its PlayItFree opens a buy
        // link.
        play.Run("press crosspromotion_avatar#Tidepool.OpenGameLink");
        Assert.Equal("Tidepool", cross.CurrentAvatar.Game.Name);
        Assert.True(cross.btMoreInfo.gameObject.activeSelf);
        Assert.False(cross.btPlayFree.gameObject.activeSelf);
        Assert.Contains("OpenURL: https://tidepool.example.org/buy", play.Run("press crosspromotion_games.PlayItFree"));
        play.Run("press crosspromotion_games.Right");
        Assert.Equal("Starport", cross.CurrentAvatar.Game.Name);
        Assert.True(cross.btPlayFree.gameObject.activeSelf);
        Assert.Same(cross.CurrentAvatar.BannerSprite, cross.Banner.sprite);
        Assert.Contains("OpenURL: https://moonfarm.example.com/play", play.Run("press crosspromotion_games.PlayItFree"));
        // Two steps over two avatars come back to the same game.
        play.Run("press crosspromotion_games.Left", "press crosspromotion_games.Left");
        Assert.Equal("Starport", cross.CurrentAvatar.Game.Name);

        var links = play.Run("press crosspromotion.SendEmail", "press crosspromotion.Facebook", "press crosspromotion.Twitter");
        // Each expected text ends in a newline, so nothing may follow the address on that line.
        Assert.Contains("OpenURL: mailto:contact@studio.example?subject=Game&body=\n", links);
        Assert.Contains("OpenURL: https://www.facebook.com/examplestudiogames/\n", links);
        Assert.Contains("OpenURL: https://twitter.com/examplestudiogames\n", links);
        Assert.Contains("scene: mainmenu", play.Run("press crosspromotion.Close", "wait 1", "screen"));
    }

    [Fact]
    public void With_the_server_down_or_no_list_on_it_the_shipped_games_show()
    {
        // First, nothing listens on the port. Then the server runs, but Games is never called, so
        // it has no list to serve. Both cases must fall back to the shipped games.
        foreach (var serve in new[] { false, true })
        {
            using var server = new Server(serve);
            using var play = new Play("crosspromotion");
            var shown = play.Run("wait 2", "screen");
            Assert.Contains("CrossPromotion - Update Failed", shown);
            // The GET line shows only when a server answered, which tells the two failures apart.
            Assert.Equal(serve, shown.Contains("GET /crosspromotion/games.txt"));
            Assert.Contains("text LabelTitle: Moonfarm", shown);
            Assert.Contains("text LabelTitle: Tidepool", shown);
            Assert.Equal(0, PlayerPrefs.GetInt("CrossUpdated"));
            Assert.False(File.Exists(Path.Combine(play.Data, "crosspromotion", "games.txt")));
        }
    }

    [Fact]
    public void An_image_name_that_leads_outside_the_icons_folder_is_skipped()
    {
        using var server = new Server();
        // From crosspromotion/iconsbanners, ../../escape leads to the root of the folder, both on
        // the server and in the game's data folder.
        server.Games(text => text.Replace("\"moonfarm_icon\"", "\"../../escape\""));
        // An escape.png at the server's root means the request would succeed if the game made it.
        File.Copy(Path.Combine(server.Folder, "crosspromotion", "iconsbanners", "moonfarm_banner.png"), Path.Combine(server.Folder, "escape.png"));
        using var play = new Play("crosspromotion");
        var log = play.Run("wait 2");
        Assert.Contains("CrossPromotion - Update Completed", log);
        // The name is missing from the log, so the game never even asked for it.
        Assert.DoesNotContain("escape.png", log);
        Assert.False(File.Exists(Path.Combine(play.Data, "escape.png")));
        // moonfarm_icon is missing because its entry was the one renamed.
        Assert.Equal(new[] { "moonfarm_banner.png", "tidepool_banner.png", "tidepool_icon.png" },
            Directory.GetFiles(Icons(play)).Select(Path.GetFileName).OrderBy(n => n));
    }
}
