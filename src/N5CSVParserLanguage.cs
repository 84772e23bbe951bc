/*
 * Loads the string table, from the Data/string resource or from given text, and reads cells by
 * numeric id and column.
 */
using UnityEngine;


public class N5CSVParserLanguage : LsCSVLoader
{
	public N5CSVParserLanguage()
	{
	}

    public void Load()
    {
        Load("Data/string", 0);
    }

    public void Load(string inText)
    {
        LoadFromText(inText);
    }

    public string GetString(int stringID, string columnName)
    {
        return GetData(stringID.ToString(), columnName);
    }
}
