using System;
using System.Globalization;
using System.IO;

// The start: `dotnet run --project host -- <seconds> <save folder>` boots the game, runs frames for
// that much game time and prints each scene loaded and each dialog opened.
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        string save = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "game-save-" + Guid.NewGuid().ToString("N"));
        GameHost.Print = Console.WriteLine;
        GameHost.Boot(save);
        GameHost.Run(seconds);
        foreach (Exception e in UnityEngine.EngineLoop.Errors) Console.Error.WriteLine("error: " + e);
        return 0;
    }
}
