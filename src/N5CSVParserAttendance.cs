/*
 * Turns rows of the attendance table into one Data record per day, each holding two reward types
 * and their amounts. Either Load overload fills the base pages and then runs Read, which parses
 * every row into dicData keyed by day. GetData(int) looks a day up and gives null when it is
 * absent. Rows that fail to parse are logged and skipped, and a repeated day keeps the first row
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class N5CSVParserAttendance : LsCSVLoader
{
	public class Data
    {
        public int day;
        public Reward_Type reward_type1;
        public int reward_value1;
        public Reward_Type reward_type2;
        public int reward_value2;
    }

    Dictionary<int, Data> dicData = new Dictionary<int, Data>();

    public N5CSVParserAttendance()
    {
    }

    void Read()
	{
		
		foreach (string key in dicPageAll.Keys)
		{ 
			int inKey;
            inKey = int.Parse(key);

            try
            {
                Data data = new Data();
                data.day = int.Parse(GetString(inKey, "day"));
                data.reward_type1 = (Reward_Type)Enum.Parse(typeof(Reward_Type), GetString(inKey, "reward_type1"));
                data.reward_type2 = (Reward_Type)Enum.Parse(typeof(Reward_Type), GetString(inKey, "reward_type2"));
                data.reward_value1 = int.Parse(GetString(inKey, "reward_value1"));
                data.reward_value2 = int.Parse(GetString(inKey, "reward_value2"));

                if (dicData.ContainsKey(data.day) == false)
                {
                    dicData.Add(data.day, data);
                }
                else
                {
                    Debug.LogError("N5CSVParserAttendance.Load - Redundant stage : " + data.day);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("N5CSVParserAttendance.Read - " + inKey);
            }
        }		
	}

    public void Load()
	{
		Load("Data/attendance", 0);
        Read();
	}

    public void Load(string inText)
    {
        LoadFromText(inText);
        Read();
    }

    public string GetString(int inID, string columnName)
    {
        // Though this class has a GetData(int), a string key and a column here resolve to the base
        // lookup by row key and column.
        return GetData(inID.ToString(), columnName);
    }

    public Data GetData(int inDay)
    {
        return dicData.ContainsKey(inDay) ? dicData[inDay] : null;
    }

}
