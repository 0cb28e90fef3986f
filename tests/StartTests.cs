/*
 * Follows the game from launch. The intro book appears after seven seconds, four clicks turn its
 * pages, and a long wait lets the main scene load with the player standing at StartArea. Starting
 * in the main scene instead still runs the intro and ends with the screen faded in.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TurningTheIntroPagesReachesTheHouseWithThePlayerAtTheStart()
    {
        Play.Begin();
        string shown = Play.Run("wait 7", "show");
        // Carriage returns are stripped so the check holds whatever line endings the shown text
        // uses.
        Assert.Contains("Book IntroBook\n  right: Welcome.", shown.Replace("\r", ""));
        Assert.Equal(Scenes.Loading, UnityHost.LoadedScene);

        shown = Play.Run("click", "wait 2", "click", "wait 2", "click", "wait 2", "click", "wait 14", "show");

        Assert.Equal(Scenes.Main, UnityHost.LoadedScene);
        Assert.Contains("Player: standing at StartArea", shown);
        Assert.True(Play.Player.IsStanding());
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void OpenedFirstTheHouseRunsItsOwnIntroAndFadesInWithThePlayerAtTheStart()
    {
        Play.Begin(scene: Scenes.Main);
        Assert.Contains("Book IntroBook", Play.Run("wait 7", "show"));

        string shown = Play.Run("click", "wait 2", "click", "wait 2", "click", "wait 2", "click", "wait 14", "show");

        Assert.Contains("Screen: clear", shown);
        Assert.Contains("Player: standing at StartArea", shown);
        Assert.Empty(UnityHost.Errors);
    }
}
