/*
 * Reads the knight table and keeps one float per row, the gc_value column, in dicKnightGC keyed by
 * the row's numeric key. Both Load overloads fill the base pages, then walk GetKeyColumnList to
 * build that dictionary, which GetKnightGC hands out.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class N5CSVParserKnight : LsCSVLoader
{
    Dictionary<int, float> dicKnightGC = new Dictionary<int, float>();

    public N5CSVParserKnight()
	{
	}

    public void Load()
    {
        Load("Data/knight", 0);

        foreach (string key in GetKeyColumnList())
        {
            int inKey = int.Parse(key);
            // The table's decimals use a dot, whatever the device's locale.
            float gc = float.Parse(GetString(inKey, "gc_value"), CultureInfo.InvariantCulture);

            // Add throws on a key already present, so keys must be unique and a second Load on the
            // same instance throws; a bad number also throws, since nothing here catches it.
            dicKnightGC.Add(inKey, gc);
        }
    }

    public void Load(string inText)
    {
        LoadFromText(inText);

        foreach (string key in GetKeyColumnList())
        {
            int inKey = int.Parse(key);
            float gc = float.Parse(GetString(inKey, "gc_value"), CultureInfo.InvariantCulture);

            dicKnightGC.Add(inKey, gc);
        }
    }

    public string GetString(int stringID, string columnName)
    {
        return GetData(stringID.ToString(), columnName);
    }

	public string GetString(string stringID, string columnName)
	{
        return GetData(stringID, columnName);
	}

    public Dictionary<int, float> GetKnightGC()
    {
        return dicKnightGC;
    }
}
