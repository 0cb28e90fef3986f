using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One card table's record: games started and won, whether its tutorial was played, and the
/// unlock cards found for it. PlayerData keeps it and saves it as one line of text.
/// </summary>
public class TableStats
{
    // Unlock cards a table needs before it counts as unlocked.
    public const int CardsToUnlock = 3;

    public int tableID;
    public int gamesStarted;
    public int gamesWon;
    public bool playedTutorial;

    // CardIDs of the unlock cards found for this table.
    public List<int> unlockedCards = new List<int>();

    public TableStats(int tableID)
    {
        this.tableID = tableID;
    }

    public bool IsUnlocked()
    {
        return UnlockedCardCount() >= CardsToUnlock;
    }

    public int UnlockedCardCount()
    {
        return unlockedCards.Count;
    }

    /// <summary>
    /// The stats as "id,started,won,tutorial,cards" with the card IDs joined by '|', for example
    /// "2,5,1,0,1|3".
    /// </summary>
    public string ToSaveString()
    {
        List<string> cards = new List<string>();
        foreach (int card in unlockedCards)
        {
            cards.Add(card.ToString(CultureInfo.InvariantCulture));
        }

        return string.Join(",", new string[]
        {
            tableID.ToString(CultureInfo.InvariantCulture),
            gamesStarted.ToString(CultureInfo.InvariantCulture),
            gamesWon.ToString(CultureInfo.InvariantCulture),
            playedTutorial ? "1" : "0",
            string.Join("|", cards.ToArray())
        });
    }

    /// <summary>
    /// Reads a line written by ToSaveString; returns null when the line is not one.
    /// </summary>
    public static TableStats FromSaveString(string line)
    {
        string[] parts = line.Split(',');
        int id;
        if (parts.Length < 5 || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
        {
            return null;
        }

        TableStats stats = new TableStats(id);
        int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out stats.gamesStarted);
        int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out stats.gamesWon);
        stats.playedTutorial = parts[3] == "1";

        foreach (string card in parts[4].Split('|'))
        {
            int cardID;
            if (int.TryParse(card, NumberStyles.Integer, CultureInfo.InvariantCulture, out cardID) && !stats.unlockedCards.Contains(cardID))
            {
                stats.unlockedCards.Add(cardID);
            }
        }

        return stats;
    }
}
