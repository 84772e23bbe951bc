/*
 * Loads the level table, from the Data/level resource or from given text, and reads cells by
 * numeric id and column.
 */
using UnityEngine;


public class N5CSVParserLevel : LsCSVLoader
{
	public N5CSVParserLevel()
	{
	}

    public void Load()
    {
        Load("Data/level", 0);
    }

    public void Load(string inText)
    {
        LoadFromText(inText);
    }

    public string GetString(int inID, string columnName)
    {
        return GetData(inID.ToString(), columnName);
    }
}
