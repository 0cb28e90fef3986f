/*
 * Drives the journal through scripted input and checks what it shows and sets. Play.IntoMainScene
 * starts each test in the house. Play.Run plays steps such as key presses, aiming, clicks and
 * waits, and returns the text printed by "show". The asserts check that text against PlayerData
 * and the audio mixer. Open presses M and waits before running its own steps, so each journal test
 * starts with the book already open.
 */
using UnityEngine;
using Xunit;

public class JournalTests
{
    static string Open(params string[] lines)
    {
        Play.Run("key M", "wait 3");
        return Play.Run(lines);
    }

    [Fact]
    public void TheJournalOpensTurnsItsPagesAndCloses()
    {
        Play.IntoMainScene();

        Assert.Contains("Introduction | Journal | Clues | Options", Open("show"));
        // Each tab or page is turned by clicking its object, and the text is read back two seconds
        // later.
        Assert.Contains("Music [x]", Play.Run("aim Journal/Options", "click", "wait 2", "show"));
        Assert.Contains("Restart Game", Play.Run("aim Journal/RightPage", "click", "wait 2", "show"));
        Assert.Contains("Music [x]", Play.Run("aim Journal/LeftPage", "click", "wait 2", "show"));
        // Pressing M again closes the book; after four seconds the book is no longer listed.
        Assert.DoesNotContain("Book Journal", Play.Run("key M", "wait 4", "show"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void SelectingAClueUnlocksItAndOpensTheJournalAtItsPages()
    {
        Play.IntoMainScene();

        // The glow is checked after aiming at the HUD and then back at the letter.
        Assert.Contains("Clue Letter glows", Play.Run("aim Letter", "aim HUD", "aim Letter", "show"));
        string shown = Play.Run("click", "wait 6", "show");

        Assert.True(PlayerData.IsClueUnlocked("Letter"));
        Assert.Contains("A letter, folded", shown);
    }

    [Fact]
    public void TheClueIndexOpensUnlockedCluesOnly()
    {
        Play.IntoMainScene();
        ClueManager.Initialize();
        PlayerData.UnlockedClue("Portrait");

        string index = Open("aim Journal/Clues", "click", "wait 2", "show");
        Assert.Contains("The Letter (locked) | The Locket (locked) | The Portrait |", index);
        // Clicking a locked entry leaves the index in place and shows none of that clue's text.
        string locked = Play.Run("aim Journal/The Letter", "click", "wait 2", "show");
        Assert.Contains("The Letter (locked) | The Locket (locked)", locked);
        Assert.DoesNotContain("A letter, folded", locked);
        Assert.Contains("portrait", Play.Run("aim Journal/The Portrait", "click", "wait 2", "show").ToLowerInvariant());
    }

    [Fact]
    public void ClosingFromAPageEntryLetsThePlayerMoveAgain()
    {
        Play.IntoMainScene();
        Open("aim Journal/Options", "click", "wait 2", "aim Journal/RightPage", "click", "wait 2",
            "aim Journal/Close Journal", "click", "wait 4");

        Assert.Contains("standing at House/Hall", Play.Run("aim Hall", "click", "wait 3", "show"));
    }

    [Fact]
    public void OptionsChangeWhatTheySetAndAreKept()
    {
        Play.IntoMainScene();
        Open("aim Journal/Options", "click", "wait 2");
        float volume;

        Play.Run("aim Journal/Music", "click", "aim Journal/Winnable Klondike Deals", "click",
            "aim Journal/Winnable FreeCell Deals", "click", "aim Journal/Three Card Draw", "click");
        // The first click on Three Card Draw leaves DrawSize at 1; the next click on the same spot
        // confirms three-card draw.
        Assert.Equal(1, PlayerData.DrawSize);
        string confirmed = Play.Run("click", "show");

        Assert.Contains("Three Card Draw [x]", confirmed);
        Assert.True(Journal.Mixer.GetFloat("MusicVolume", out volume) && volume == -80f);
        // Load rereads the saved data, so the checks below show the options were stored.
        PlayerData.Load();
        Assert.False(PlayerData.Winnable());
        Assert.False(PlayerData.FreeCellWinnable());
        Assert.Equal(3, PlayerData.DrawSize);
    }

    [Fact]
    public void ResetProgressAsksFirstThenForgets()
    {
        Play.IntoMainScene();
        PlayerData.WonGame(1);
        Open("aim Journal/Options", "click", "wait 2", "aim Journal/RightPage", "click", "wait 2");

        // The first click only asks. The win stays counted until the second click, and after that
        // a reload finds none.
        Assert.Contains("Are you sure?", Play.Run("aim Journal/Reset Progress", "click", "show"));
        Assert.Equal(1, PlayerData.GetTableStats(1).gamesWon);

        Play.Run("click", "wait 4");
        PlayerData.Load();
        Assert.Equal(0, PlayerData.GetTableStats(1).gamesWon);
    }
}
