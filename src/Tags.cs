/*
 * Keeps tag name strings as static fields, so calls such as FindGameObjectWithTag share one
 * spelling.
 */
using UnityEngine;
using System.Collections;

public class Tags
{
    /// <summary>
    /// Each value is spelled exactly like its field name.
    /// </summary>
    public static string Card = "Card";

    public static string Player = "Player";
    public static string Seat = "Seat";

    public static string AudioController = "AudioController";
    public static string Loading = "Loading";
    public static string UIController = "UIController";

    public static string BookCamera = "BookCamera";

    public static string CardGame = "CardGame";
    public static string Stack = "Stack";
    public static string Deck = "Deck";
    public static string GameMenu = "GameMenu";
}
