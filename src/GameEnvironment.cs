using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The house the player is in and its card tables, each known by the TableID its CardGame has.
/// Holds the stats of every table that has any.
/// </summary>
public class GameEnvironment
{
    Dictionary<int, TableStats> tables = new Dictionary<int, TableStats>();

    /// <summary>
    /// The table's stats; a table not seen before starts with empty ones.
    /// </summary>
    public TableStats GetTableStats(int tableID)
    {
        TableStats stats;
        if (!tables.TryGetValue(tableID, out stats))
        {
            stats = new TableStats(tableID);
            tables[tableID] = stats;
        }

        return stats;
    }

    /// <summary>
    /// The table is named for the game its CardGame plays, e.g. "FreeCell"; a table not in the
    /// scene is "Table" and its number.
    /// </summary>
    public string GetTableName(int tableID)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag(Tags.CardGame))
        {
            CardGame game = go.GetComponent<CardGame>();
            if (game != null && game.TableID == tableID)
            {
                return game.gameType.ToString();
            }
        }

        return "Table " + (tableID + 1);
    }

    public List<TableStats> GetAllTableStats()
    {
        return new List<TableStats>(tables.Values);
    }

    public void SetTableStats(TableStats stats)
    {
        tables[stats.tableID] = stats;
    }
}
