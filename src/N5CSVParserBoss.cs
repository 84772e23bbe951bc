/*
 * Builds one Data record per boss stage from the boss table: hit points, gold and gem rewards,
 * summon counts and hit-point ranges, three summon prefab names, and the boss prefab and image.
 * Load reads the Data/boss resource and Load(string) reads given text; both then call Compose,
 * which parses each row into dicData keyed by stage. GetData(int) returns the record for a stage
 * or null. A row with any unparsable number is logged by its key and left out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class N5CSVParserBoss : LsCSVLoader
{

    public class Data
    {
        public int stage;
        public int hp;
        public int reward_gold;
        public int reward_gem;
        public int summon_turn;
        public int summon_min;
        public int summon_max;
        public int summon_hp_min;
        public int summon_hp_max;

        public string[] arraySummon_prefab;

        public string boss_prefab;
        public string boss_image;
    }

    Dictionary<int, Data> dicData = new Dictionary<int, Data>();

    public N5CSVParserBoss()
    {
    }

    public void Load()
    {
        Load("Data/boss", 0);
        Compose();
    }

    public void Load(string inText)
    {
        LoadFromText(inText);
        Compose();
    }

    void Compose()
    {
        foreach (string key in dicPageAll.Keys)
        {
            int inKey;
            inKey = int.Parse(key);

            try
            {
                Data data = new Data();
                data.stage = int.Parse(GetString(inKey, "stage"));
                data.hp = int.Parse(GetString(inKey, "hp"));
                data.reward_gold = int.Parse(GetString(inKey, "reward_gold"));
                data.reward_gem = int.Parse(GetString(inKey, "reward_gem"));
                data.summon_turn = int.Parse(GetString(inKey, "summon_turn"));
                data.summon_min = int.Parse(GetString(inKey, "summon_min"));
                data.summon_max = int.Parse(GetString(inKey, "summon_max"));
                data.summon_hp_min = int.Parse(GetString(inKey, "summon_hp_min"));
                data.summon_hp_max = int.Parse(GetString(inKey, "summon_hp_max"));

                // The array always has three slots, filled in order from the summon_prefab_01 to
                // summon_prefab_03 columns, with the cell text stored as read.
                data.arraySummon_prefab = new string[3];
                data.arraySummon_prefab[0] = GetString(inKey, "summon_prefab_01");
                data.arraySummon_prefab[1] = GetString(inKey, "summon_prefab_02");
                data.arraySummon_prefab[2] = GetString(inKey, "summon_prefab_03");

                data.boss_prefab = GetString(inKey, "boss_prefab");
                data.boss_image = GetString(inKey, "boss_image");

                // When two rows share a stage, only the first one Compose reaches is kept and the
                // later one is logged.
                if (dicData.ContainsKey(data.stage) == false)
                {
                    dicData.Add(data.stage, data);
                }
                else
                {
                    Debug.LogError("N5CSVParserBoss.Load - Redundant stage : " + data.stage);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("N5CSVParserBoss.Read - " + inKey);
            }
        }
    }

    public Data GetData(int inId)
    {
        if (dicData.ContainsKey(inId))
        {
            return dicData[inId];
        }

        return null;
    }

    public string GetString(int inID, string columnName)
    {
        // Resolves to the base lookup by string key and column, not to GetData(int) above.
        return GetData(inID.ToString(), columnName);
    }
}
