using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's progress and options, kept in PlayerPrefs so they outlast a restart: each table's
/// stats and unlock cards, the unlocked clues, the winnable-hands and draw-size options, and
/// whether onboarding is done. Read from PlayerPrefs on first use; every change is saved at once.
/// </summary>
public static class PlayerData
{
    const string TablesKey = "PlayerData.Tables";
    const string CluesKey = "PlayerData.Clues";
    const string WinnableKey = "PlayerData.Winnable";
    const string FreeCellWinnableKey = "PlayerData.FreeCellWinnable";
    const string DrawSizeKey = "PlayerData.DrawSize";
    const string OnBoardingKey = "PlayerData.OnBoardingCompleted";

    static bool loaded = false;
    static GameEnvironment environment;
    static List<string> unlockedClues;
    static bool winnable;
    static bool freeCellWinnable;
    static int drawSize;
    static bool onBoardingCompleted;

    /// <summary>
    /// Klondike draws 1 or 3 cards; any other value is taken as 1.
    /// </summary>
    public static int DrawSize
    {
        get
        {
            EnsureLoaded();
            return drawSize;
        }
        set
        {
            EnsureLoaded();
            drawSize = value == 3 ? 3 : 1;
            Save();
        }
    }

    /// <summary>
    /// Set once the player has won a first game; until then tables show the gesture hand and the
    /// controls.
    /// </summary>
    public static bool OnBoardingCompleted
    {
        get
        {
            EnsureLoaded();
            return onBoardingCompleted;
        }
    }

    /// <summary>
    /// Reads everything from PlayerPrefs, dropping what was held in memory.
    /// </summary>
    public static void Load()
    {
        SetDefaults();

        string tables = PlayerPrefs.GetString(TablesKey, string.Empty);
        foreach (string line in tables.Split(';'))
        {
            TableStats stats = TableStats.FromSaveString(line);
            if (stats != null)
            {
                environment.SetTableStats(stats);
            }
        }

        string clues = PlayerPrefs.GetString(CluesKey, string.Empty);
        foreach (string id in clues.Split('|'))
        {
            if (id.Length > 0 && !unlockedClues.Contains(id))
            {
                unlockedClues.Add(id);
            }
        }

        winnable = PlayerPrefs.GetInt(WinnableKey, 1) == 1;
        freeCellWinnable = PlayerPrefs.GetInt(FreeCellWinnableKey, 1) == 1;
        drawSize = PlayerPrefs.GetInt(DrawSizeKey, 1) == 3 ? 3 : 1;
        onBoardingCompleted = PlayerPrefs.GetInt(OnBoardingKey, 0) == 1;
    }

    static void EnsureLoaded()
    {
        if (!loaded)
        {
            Load();
        }
    }

    static void SetDefaults()
    {
        loaded = true;
        environment = new GameEnvironment();
        unlockedClues = new List<string>();
        winnable = true;
        freeCellWinnable = true;
        drawSize = 1;
        onBoardingCompleted = false;
    }

    static void Save()
    {
        List<string> tables = new List<string>();
        foreach (TableStats stats in environment.GetAllTableStats())
        {
            tables.Add(stats.ToSaveString());
        }

        PlayerPrefs.SetString(TablesKey, string.Join(";", tables.ToArray()));
        PlayerPrefs.SetString(CluesKey, string.Join("|", unlockedClues.ToArray()));
        PlayerPrefs.SetInt(WinnableKey, winnable ? 1 : 0);
        PlayerPrefs.SetInt(FreeCellWinnableKey, freeCellWinnable ? 1 : 0);
        PlayerPrefs.SetInt(DrawSizeKey, drawSize);
        PlayerPrefs.SetInt(OnBoardingKey, onBoardingCompleted ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Forgets all progress and options, in memory and in PlayerPrefs.
    /// </summary>
    public static void ResetData()
    {
        PlayerPrefs.DeleteKey(TablesKey);
        PlayerPrefs.DeleteKey(CluesKey);
        PlayerPrefs.DeleteKey(WinnableKey);
        PlayerPrefs.DeleteKey(FreeCellWinnableKey);
        PlayerPrefs.DeleteKey(DrawSizeKey);
        PlayerPrefs.DeleteKey(OnBoardingKey);
        PlayerPrefs.Save();

        SetDefaults();
    }

    // Tables

    public static GameEnvironment GetCurrentEnvironment()
    {
        EnsureLoaded();
        return environment;
    }

    public static TableStats GetTableStats(int tableID)
    {
        return GetCurrentEnvironment().GetTableStats(tableID);
    }

    public static void StartedGame(int tableID)
    {
        GetTableStats(tableID).gamesStarted++;
        Save();
    }

    /// <summary>
    /// Also saves the rest of the table's stats, such as playedTutorial set just before, and marks
    /// onboarding done.
    /// </summary>
    public static void WonGame(int tableID)
    {
        GetTableStats(tableID).gamesWon++;
        onBoardingCompleted = true;
        Save();
    }

    // Clues

    public static bool IsClueUnlocked(string id)
    {
        EnsureLoaded();
        return !string.IsNullOrEmpty(id) && unlockedClues.Contains(id);
    }

    /// <summary>
    /// Unlocks the clue; true only when this call unlocked it, false when it already was or when
    /// the clue list is loaded and has no clue with this ID.
    /// </summary>
    public static bool UnlockedClue(string id)
    {
        EnsureLoaded();
        if (string.IsNullOrEmpty(id) || unlockedClues.Contains(id))
        {
            return false;
        }

        if (ClueManager.GetClues() != null && ClueManager.GetClue(id) == null)
        {
            return false;
        }

        unlockedClues.Add(id);
        Save();
        return true;
    }

    /// <summary>
    /// The unlocked clue IDs in the order they were found.
    /// </summary>
    public static List<string> GetUnlockedClues()
    {
        EnsureLoaded();
        return new List<string>(unlockedClues);
    }

    /// <summary>
    /// True when ClueManager has clues and every one of them is unlocked.
    /// </summary>
    public static bool AllCluesUnlocked()
    {
        List<ClueData> clues = ClueManager.GetClues();
        if (clues == null || clues.Count == 0)
        {
            return false;
        }

        foreach (ClueData clue in clues)
        {
            if (!IsClueUnlocked(clue.ID))
            {
                return false;
            }
        }

        return true;
    }

    // Unlock cards

    public static bool HasFoundUnlockCard(UnlockCard card)
    {
        return GetTableStats(card.GameID).unlockedCards.Contains(card.CardID);
    }

    public static void FoundUnlockCard(UnlockCard card)
    {
        TableStats stats = GetTableStats(card.GameID);
        if (!stats.unlockedCards.Contains(card.CardID))
        {
            stats.unlockedCards.Add(card.CardID);
            Save();
        }
    }

    // Options

    public static bool Winnable()
    {
        EnsureLoaded();
        return winnable;
    }

    public static void SetWinnable(bool value)
    {
        EnsureLoaded();
        winnable = value;
        Save();
    }

    public static bool FreeCellWinnable()
    {
        EnsureLoaded();
        return freeCellWinnable;
    }

    public static void SetFreeCellWinnable(bool value)
    {
        EnsureLoaded();
        freeCellWinnable = value;
        Save();
    }
}
