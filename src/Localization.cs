using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's words, read once from the TextAsset Resources/Localization. Each line is
/// "KEY,text": the key runs to the first comma, and "\n" in the text stands for a line break.
/// </summary>
public static class Localization
{
    const string ResourceName = "Localization";

    static Dictionary<string, string> strings;

    /// <summary>
    /// The text for key; an unknown key comes back as itself, so a missing string shows where it
    /// is used instead of leaving an empty label.
    /// </summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        if (strings == null)
        {
            Load();
        }

        string text;
        if (strings.TryGetValue(key, out text))
        {
            return text;
        }

        return key;
    }

    static void Load()
    {
        strings = new Dictionary<string, string>();

        TextAsset asset = Resources.Load(ResourceName, typeof(TextAsset)) as TextAsset;
        foreach (string rawLine in asset.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            int comma = line.IndexOf(',');
            if (comma <= 0)
            {
                continue;
            }

            string key = line.Substring(0, comma).Trim();
            strings[key] = line.Substring(comma + 1).Replace("\\n", "\n");
        }
    }
}
