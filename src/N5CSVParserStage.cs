/*
 * Parses the stage table into per-stage Data, a wave index and a table of average normal mob
 * counts. Load fills only the base pages, so Compose must follow. Compose runs Read, which builds
 * dicData keyed by stage level and dicWave mapping each wave number to its levels, then fills
 * arrayStageAverage. GetData, GetWaveList and GetFinalWaveNumber read the first two.
 * AverageMobCountByStep reads the averages, so it gives zeros until Compose has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class N5CSVParserStage : LsCSVLoader
{
	public enum Wave_Type
	{
		NORMAL = 0,
		BONUS = 1,
		BOSS = 2,
		END = 3
	}

    /// <summary>
    /// Size of arrayStageAverage and the exclusive upper bound of the stages Compose averages, so
    /// stages 1 to 49,999 are covered and slot 0 stays 0.
    /// </summary>
    private const int constStageAverageMob_MAX = 50000;
    public const string constPrefabNameAddKnightNormal = "ADD_KNIGHT";




    /// <summary>
    /// Several fields come from columns of other names: level from Stage, type from stage_type,
    /// startSpawnCount from formation, addKnightSpawnPercent from add_Knights_spwan and
    /// addKnightSpecialSpawnPercent from add_Knights_Type.
    /// </summary>
    public class Data
    {
		public int level;
        public int theme;
		public int type;
		public int startSpawnCount;
		public string prefab;
		public int normal_min;
		public int normal_max;
		public int normalHp;
		public string prefabBoss;
		public int boss_level;
		public string boss_image;
		public string prefabBossMini;
		public int bossmini_level;
		public int jump_gold;
		public string add_Knights_Prefab;
		public int addKnightSpawnPercent;
		public int addKnightSpecialSpawnPercent;
		public int addKnightHp;
		public int waveNo;
		public float lineDuration;
		public int waveReward;
		public int bombCount;
		public string bombPrefab;
	}

	Dictionary<int, Data> dicData = new Dictionary<int, Data>();
    Dictionary<int, List<int>> dicWave = new Dictionary<int, List<int>>();

    float[] arrayStageAverage = new float[constStageAverageMob_MAX];

	public N5CSVParserStage()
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
                data.level = int.Parse(GetString(inKey, "Stage"));
                data.theme = int.Parse(GetString(inKey, "theme"));
                data.type = int.Parse(GetString(inKey, "stage_type"));
                data.startSpawnCount = int.Parse(GetString(inKey, "formation"));
            	data.prefab = GetString(inKey, "prefab");
				data.normal_min = int.Parse(GetString(inKey, "normal_mob_min"));
				data.normal_max = int.Parse(GetString(inKey, "normal_mob_max"));
				data.normalHp = int.Parse(GetString(inKey, "normal_hp"));
				data.prefabBoss = GetString(inKey, "prefab_boss");
				data.boss_level = int.Parse(GetString(inKey, "boss_level"));
				data.prefabBossMini = GetString(inKey, "prefab_boss_mini");
				data.bossmini_level = int.Parse(GetString(inKey, "boss_mini_level"));
				data.add_Knights_Prefab = GetString(inKey, "add_Knights_Prefab");
				data.addKnightSpawnPercent = int.Parse(GetString(inKey, "add_Knights_spwan"));
				data.addKnightSpecialSpawnPercent = int.Parse(GetString(inKey, "add_Knights_Type"));
				data.addKnightHp = int.Parse(GetString(inKey, "add_knight_hp"));
				data.jump_gold = int.Parse(GetString(inKey, "jump_gold"));
				data.waveNo = int.Parse(GetString(inKey, "wave"));
				// The table's decimals use a dot, whatever the device's locale.
				data.lineDuration = float.Parse(GetString(inKey, "Move_Duration"), CultureInfo.InvariantCulture);
				data.boss_image = GetString(inKey, "Boss_Image");
                data.waveReward = int.Parse(GetString(inKey, "reward"));
                data.bombCount = int.Parse(GetString(inKey, "bomb_mob"));
                data.bombPrefab = GetString(inKey, "bomb_prefab");

                if (dicData.ContainsKey(data.level) == false)
                {
                    dicData.Add(data.level, data);
                }
                else
                {
                    Debug.LogError("N5CSVParserStage.Load - Redundant stage : " + data.level);
                }

                // The wave list is updated even when the level was rejected above as a repeat, so
                // a repeated level with a different wave number still appears in that wave's list.
                List<int> level = null;
                if (dicWave.ContainsKey(data.waveNo) == false)
                {
                    level = new List<int>();
                    dicWave.Add(data.waveNo, level);
                }
                else
                {
                    level = dicWave[data.waveNo];
                }

                if (level.Contains(data.level))
                {
                    Debug.LogError("Wave data already contains stage - " + data.waveNo + " - " + data.level);
                }
                else
                {
                    level.Add(data.level);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("N5CSVParserStage.Read - " + inKey);
            }
        }		
	}

    public void Load()
	{
        Load("Data/stage", 0);
	}

    public void Load(string inText)
    {
        LoadFromText(inText);
    }

    /// <summary>
    /// The iterator body runs only when the enumerator is advanced, for example by a coroutine; all
    /// work happens on the first step, and the single yield then ends it.
    /// </summary>
    public IEnumerator Compose()
    {
        Read();

        // 평균 계산
        Data dataCurrent;

        float averagePrev = 0;

        int stage = 1;
        while (stage < constStageAverageMob_MAX)
        {
            dataCurrent = GetData(stage);
            if (dataCurrent != null)
            {
                // Each stage's average is the midpoint of its normal mob range, computed in float:
                // min 3 and max 6 give 4.5. A stage with no row repeats the last average found,
                // and stages before the first row get 0.
                float average = ((float)dataCurrent.normal_min + (float)dataCurrent.normal_max) / 2;
                arrayStageAverage[stage] = average;

                averagePrev = average;
            }
            else
            {
                arrayStageAverage[stage] = averagePrev;
            }

            stage++;
        }

        yield return null;
    }

	public Data GetData(int inKey)
	{
		if(dicData.ContainsKey(inKey))
		{
			return dicData[inKey];
		}
		
		return null;
	}

    // 가장 큰 wave 번호
    public int GetFinalWaveNumber()
    {
        // Starting at -1 makes an empty wave table, or one holding only wave numbers below -1,
        // return -1.
        int returnValue = -1;

        foreach (int waveNo in dicWave.Keys)
        {
            if (waveNo > returnValue)
            {
                returnValue = waveNo;
            }
        }

        return returnValue;
    }

    public List<int> GetWaveList(int waveNo)
    {
        List<int> returnValue = null;
        if (dicWave.ContainsKey(waveNo) == false)
        {
            Debug.LogError("cant not get wave list - " + waveNo);
        }
        else
        {
            // The stored list itself is returned, so changes the caller makes alter dicWave.
            returnValue = dicWave[waveNo];
        }

        return returnValue;
    }

    public float AverageMobCountByStep(int inStage, int stepStage = 10)
    {
        float returnValue = 0;

        // Integer division snaps inStage to the first stage of its block. With the default step of
        // 10, stage 23 gives start 21, and stages 21 to 30 are summed and divided by 10. A
        // stepStage of 0 throws, and the block must lie inside the array.
        int start = (((inStage - 1) / stepStage) * stepStage) + 1;
        
        int end = start + stepStage;
        for (int i = start; i < end; i++)
        {
            returnValue += arrayStageAverage[i];
        }

        returnValue = returnValue / stepStage;

        return returnValue;
    }

    public string GetString(int inID, string columnName)
    {
        return GetData(inID.ToString(), columnName);
    }
}
