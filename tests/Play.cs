// Runs the game through host/ in process, as the start does, with a data folder of its own, and
// gives back what it printed.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public readonly string Data;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly GameHost host = new GameHost();

    public Play(string scene = Scenes.First, string data = null)
    {
        Data = data ?? Directory.CreateTempSubdirectory("game").FullName;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Data);
        Console.SetOut(output);
        host.Start(scene);
    }

    /// <summary>Types the lines and returns what the game printed meanwhile.</summary>
    public string Run(params string[] lines)
    {
        var start = output.GetStringBuilder().Length;
        foreach (var line in lines)
            host.Run(line);
        return output.ToString().Substring(start);
    }

    /// <summary>From the first scene to the main menu, through both splash scenes.</summary>
    public string ToMainMenu() => Run("wait 5", "click", "wait 5");

    public string Save => File.Exists(Path.Combine(Data, "gamesave.sav"))
        ? System.Text.Encoding.UTF8.GetString(CLZF2.Decompress(File.ReadAllBytes(Path.Combine(Data, "gamesave.sav"))))
        : "";

    public void Dispose()
    {
        host.Stop();
        Console.SetOut(console);
    }
}
