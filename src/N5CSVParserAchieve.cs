/*
 * Turns rows of the achievement table into Data records keyed by id. Either Load overload first
 * fills the base loader's pages, from the Data/achievement resource or from given text. Read then
 * walks every row key, parses each column and stores the result in dicData, which GetDictionary
 * hands out. A row that fails any parse is logged by its key and skipped. A row whose id is
 * already stored is logged and dropped, so the first one read wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class N5CSVParserAchieve : LsCSVLoader
{
    public enum Type
    {
        stage, level
    }

    public class Data
    {
        public int id;
        public Type type;
        public int progress;
        public string title;
        public string desc;
        public int value;
        public Reward_Type reward_type1;
        public int reward_value1;
        public Reward_Type reward_type2;
        public int reward_value2;
    }

    Dictionary<int, Data> dicData = new Dictionary<int, Data>();

    public N5CSVParserAchieve()
    {
    }

    void Read()
	{
		
		foreach (string key in dicPageAll.Keys)
		{ 
			int inKey;
            // The key is parsed outside the try, so a non-numeric row key stops the whole read
            // with an exception instead of being logged.
            inKey = int.Parse(key);

            try
            {
                Data data = new Data();
                data.id = int.Parse(GetString(inKey, "id"));
                // Enum.Parse takes the cell text as a member name, such as stage or level, or as a
                // number; any other text throws and the row is skipped.
                data.type = (Type)Enum.Parse(typeof(Type), GetString(inKey, "type"));
                data.progress = int.Parse(GetString(inKey, "progress"));
                data.title = GetString(inKey, "title");
                data.desc = GetString(inKey, "desc");
                data.value = int.Parse(GetString(inKey, "value"));
                data.reward_type1 = (Reward_Type)Enum.Parse(typeof(Reward_Type), GetString(inKey, "reward_type1"));
                data.reward_type2 = (Reward_Type)Enum.Parse(typeof(Reward_Type), GetString(inKey, "reward_type2"));
                data.reward_value1 = int.Parse(GetString(inKey, "reward_value1"));
                data.reward_value2 = int.Parse(GetString(inKey, "reward_value2"));

                if (dicData.ContainsKey(data.id) == false)
                {
                    dicData.Add(data.id, data);
                }
                else
                {
                    Debug.LogError("N5CSVParserAchieve.Load - Redundant stage : " + data.id);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("N5CSVParserAchieve.Read - " + inKey);
            }
        }		
	}

    public void Load()
	{
		Load("Data/achievement", 0);
        Read();
	}

    public void Load(string inText)
    {
        LoadFromText(inText);
        Read();
    }

    public string GetString(int inID, string columnName)
    {
        return GetData(inID.ToString(), columnName);
    }

    public Dictionary<int, Data> GetDictionary()
    {
        return dicData;
    }

}
