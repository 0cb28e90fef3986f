/*
 * Checks what PlayerData keeps and what it refuses. Progress is made through its API and by
 * clicking in the house, then reread by reopening the main scene on Play.DataFolder.
 */
using UnityEngine;
using Xunit;

public class ProgressTests
{
    [Fact]
    public void WinsCluesCardsAndOptionsSurviveARestart()
    {
        Play.IntoMainScene();
        PlayerData.StartedGame(2);
        PlayerData.WonGame(2);
        PlayerData.SetWinnable(false);
        PlayerData.DrawSize = 3;
        Play.Run("aim UnlockCard10", "click", "wait 1", "aim Letter", "click", "wait 1");

        // Reopening on the same data folder rereads what the clicks and calls above stored.
        Play.IntoMainScene(Play.DataFolder);

        Assert.Equal(1, PlayerData.GetTableStats(2).gamesWon);
        Assert.True(PlayerData.IsClueUnlocked("Letter"));
        Assert.False(PlayerData.Winnable());
        Assert.Equal(3, PlayerData.DrawSize);
        // UnlockCard10 counts toward table 1. Once taken it leaves the scene, while UnlockCard11
        // stays.
        Assert.Equal(1, PlayerData.GetTableStats(1).UnlockedCardCount());
        Assert.Null(View.Find("UnlockCard10"));
        Assert.NotNull(View.Find("UnlockCard11"));
    }

    [Fact]
    public void OnlyAKnownLockedClueUnlocks()
    {
        Play.Begin();
        ClueManager.Initialize();

        // Unknown and empty names fail. Unlocking the same clue a second time returns false and
        // adds nothing.
        Assert.False(PlayerData.UnlockedClue("NoSuchClue"));
        Assert.False(PlayerData.IsClueUnlocked(""));
        Assert.True(PlayerData.UnlockedClue("Portrait"));
        Assert.False(PlayerData.UnlockedClue("Portrait"));
        Assert.Single(PlayerData.GetUnlockedClues());
    }

    [Fact]
    public void TheThirdUnlockCardUnlocksTheTable()
    {
        Play.IntoMainScene();

        string shown = Play.Run("aim UnlockCard30", "click", "wait 1", "aim UnlockCard31", "click", "wait 1", "show");
        // Taking two of table 3's cards shows 2/3 and leaves the table locked.
        Assert.Contains("2/3", shown);
        Assert.False(PlayerData.GetTableStats(3).IsUnlocked());

        shown = Play.Run("aim UnlockCard32", "click", "wait 1", "show");
        Assert.Contains("table unlocked", shown);
        Assert.True(PlayerData.GetTableStats(3).IsUnlocked());
    }
}
