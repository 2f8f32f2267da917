using System.Collections.Generic;

/// <summary>
/// A table of CSV rows, each row an array of fields.
/// </summary>
public class CSV
{
    public List<string[]> entries = new List<string[]>();

    public void AddEntry(string[] entry)
    {
        entries.Add(entry);
    }
}
