// Starts the game at scene 0 and plays Unity's part: reads the player's commands, one a line, from standard input.
// `-runserver` (network_manager_other's own argument check) starts the dedicated server.
using System;

public static class Program
{
    public static void Main()
    {
        scenes.start();
        host game = new host();
        Console.WriteLine("Pomeranian Pack Simulator: type commands (click, type, set, press, hold, release, move, look, rclick, goto, wait, show, join, load, quit)");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(game.run(line));
            if (line.Trim() == "quit") break;
        }
    }
}
