using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class BookInfo
{
    public string ID;
    public List<string> pages = new List<string>();
}

/// <summary>
/// Loads pages from a CSV resource on first GetBook; each line is "bookId,page text", and pages
/// keep file order.
/// </summary>
public class TextManager
{
    public const string instructionalBookCsv = "BookData/BookPages";

    private static bool hasLoaded = false;

    // the dictionary:
    // The string is the id of the book
    // key's value is the collection of text data for that book
    // to load them, use the Get method defined below
    private static Dictionary<string, BookInfo> books = null;

    private static void Load()
    {
        books = new Dictionary<string, BookInfo>();

        ReadCSV(instructionalBookCsv);
        
        hasLoaded = true;
    }

    private static void ReadCSV(string file)
    {
        // use TextAsset for the string back. it keeps all the filestream stuff easy
        TextAsset textAsset = Resources.Load(file, typeof(TextAsset)) as TextAsset;

        // we need to seperate the lines deliniated by the new line marker in the string.
        string[] lines = textAsset.text.Split("\n"[0]);

        // for each line
        foreach (string line in lines)
        {
            // seperate it by the comma
            string[] split = SplitCsvLine(line);

            // we're looking for lines that had at least a key and pair
            if (split.Length < 2)
            {
                continue;
            }


            string key = split[0];
            if (!books.ContainsKey(key))
            {
                BookInfo info = new BookInfo();
                info.ID = key;
                books.Add(key, info);
            }


            string textPage = split[1];
            // in unity, \n is not recognized in Text items. neither is the < and > markers for contents. so we need to fix it before we give it back.
            // this fix is manual only - if we need superscripts or emphasis we should figure out how to make unity recognize these markers for the fonts.
            textPage = textPage.Replace("\\n", "\n");

            books[key].pages.Add(textPage);
        }
    }

    private static String[] SplitCsvLine(String line)
    {
        // Limit 2 splits only at the first comma; for example "b1,a,b" gives key "b1" and page
        // "a,b".
        return line.Split(new char[] { ',' }, 2, StringSplitOptions.None);
    }

    public static BookInfo GetBook(string ID)
    {
        if (!hasLoaded)
        {
            Load();
        }

        if (books.ContainsKey(ID))
        {
            return books[ID];
        }

        // Unknown IDs return null, so callers must check.
        return null;
    }
}
