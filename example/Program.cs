// The start: plays Unity's part for the game. It registers the two scenes and the prefabs, which
// Scenes builds in code, loads the Loading scene (or the scene named on the command line), steps
// frames at 30 a second and reads commands from standard input (see the README for the list).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        UnityHost.DataPath = System.Environment.GetEnvironmentVariable("SOLITAIRE_DATA")
            ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "solitaire-vr");
        Scenes.Register();
        UnityHost.LoadScene(args.Length > 0 ? args[0] : Scenes.Loading);
        UnityHost.Step();

        var commands = new Commands(Console.Out);
        string line;
        while (!UnityHost.Quitting && (line = Console.ReadLine()) != null)
        {
            commands.Run(line);
        }
        return 0;
    }
}
