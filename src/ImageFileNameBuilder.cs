/*
 * Builds image file names by replacing placeholder tokens in a format string with the current card
 * and project values, removing characters in the invalid set, and adding a counter when a name was
 * already produced. Callers set the properties before each Build, and Clear forgets earlier names
 * so the counters restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ImageFileNameBuilder
{
    // Default format of the file name.
    //
    // %n - card number (1,2,...)
    // %i - card name
    // %s - card side
    public const string DEFAULT = "%n - %i (%s)";

    private const string NOT_VALID_NAME_CHARSET = "/\\?%\"*:|<>.\n\r";

    private const int MAX_CARDNAME_SIZE = 80;

    private List<string> namesUsed;

    private Dictionary<string, Func<string>> translations;

    public string CardName { get; set; }
    public string CardNumber { get; set; }
    public string CardSide { get; set; }
    public string ProjectName { get; set; }

    public ImageFileNameBuilder()
    {
        namesUsed = new List<string>();
        InitTranslations();
    }

    public string Build(string format)
    {
        string name = format.Trim();

        foreach (var item in translations)
        {
            // Every token's function runs on each call, even when the format lacks that token, so
            // the properties are read at build time.
            name = name.Replace(item.Key, item.Value());
        }

        name = Sanitize(name);

        name = CheckFilesSameName(name);

        return name;
    }

    public void Clear()
    {
        namesUsed.Clear();
    }

    private void InitTranslations()
    {
        // The card name is trimmed and cut to 80 characters, then trimmed again; a 100-character
        // name keeps its first 80, minus any space exposed by the cut.
        translations = new Dictionary<string, Func<string>>
            {
                { "%p", () => ProjectName },
                { "%n", () => CardNumber },
                { "%s", () => CardSide },
                { "%i", () => CardName.Trim().Substring(0, Mathf.Min(CardName.Trim().Length, MAX_CARDNAME_SIZE)).Trim() }
            };
    }

    private string Sanitize(string fileName)
    {
        string result = fileName;
        foreach (var item in NOT_VALID_NAME_CHARSET)
        {
            result = result.Replace(item.ToString(), "");
        }
        return result;
    }

    private string CheckFilesSameName(string fileName)
    {
        string result = fileName;

        if (namesUsed.Contains(result))
        {
            int count = 0;

            // A repeat takes the first free suffix: with "Card" and "Card(1)" already used,
            // another "Card" becomes "Card(2)".
            do
            {
                count++;
                result = string.Format("{0}({1})", fileName, count);
            }
            while (namesUsed.Contains(result));
        }

        namesUsed.Add(result);

        return result;
    }
}
