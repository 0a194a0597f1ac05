// The start: plays the engine's part for the game in src/. It builds the first scene (or the one
// named), then turns each line typed on standard input into the player's input and runs the loop.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        var game = new GameHost();
        game.Start(args.Length > 0 ? args[0] : Scenes.First);
        string line;
        while ((line = Console.ReadLine()) != null && game.Run(line))
        {
        }
        game.Stop();
        return 0;
    }
}
