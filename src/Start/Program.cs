using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene named on the command line ("game" by default, or "showroom") and
/// hands it to the stand-in's console player, which reads the player's commands. The settings
/// of the device come from the environment (see README).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        LaunchSettings settings = new LaunchSettings
        {
            prefsFile = Environment.GetEnvironmentVariable("PREFS_FILE") ?? "player.prefs",
            editor = Environment.GetEnvironmentVariable("EDITOR_MODE") == "1",
            online = Environment.GetEnvironmentVariable("OFFLINE") != "1",
            notification = Environment.GetEnvironmentVariable("TAPPED_NOTIFICATION")
        };
        bool showroom = args.Length > 0 && args[0] == "showroom";

        ConsolePlayer.Launch(settings, typeof(Program).Assembly, () => SceneBuilder.Build(showroom)).Run(Console.In);
    }
}
