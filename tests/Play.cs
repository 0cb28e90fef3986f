using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the example does, from a fresh data folder, and plays typed commands.
/// </summary>
public static class Play
{
    public static string DataFolder { get; private set; }

    public static void Begin(string dataFolder = null, string scene = Scenes.Loading)
    {
        UnityHost.Reset();
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "solitaire-test-" + Guid.NewGuid().ToString("N"));
        UnityHost.DataPath = DataFolder;
        PlayerData.Load();
        // As at a new start, before any Loading scene has run.
        OculusModeController.StartInMainScene = true;
        Scenes.Register();
        UnityHost.LoadScene(scene);
        UnityHost.Step();
    }

    /// <summary>
    /// Through the logo and the intro book into the house, standing at the start.
    /// </summary>
    public static void IntoMainScene(string dataFolder = null)
    {
        Begin(dataFolder);
        Run("wait 7", "click", "wait 2", "click", "wait 2", "click", "wait 2", "click", "wait 14");
        Assert.Equal(Scenes.Main, UnityHost.LoadedScene);
    }

    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        var commands = new Commands(output);
        foreach (string line in lines)
        {
            commands.Run(line);
        }
        return output.ToString();
    }

    public static PlayerController Player
    {
        get { return GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>(); }
    }
}
