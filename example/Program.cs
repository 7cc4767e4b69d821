using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part: builds the levels, loads the splash and runs the commands typed on standard
/// input, one a line.
/// </summary>
public static class Program
{
    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Levels.Setup(Environment.GetEnvironmentVariable("GAME_PREFS") ?? "prefs.txt");
        Host host = new Host(Console.Out);
        Engine.Load(0);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            host.Run(line);
        }
    }
}
