using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;        // for RegEx
using System.IO;

#if UNITY_5_6_OR_NEWER
using UnityEngine.Analytics;
#endif

public class N5Data : MonoBehaviour
{
    private N5DataConfig		dataConfig;
    private N5CSVParserStage	dataStageTable;
    private N5CSVParserStage.Data	dataStageTableRecent;
    private N5CSVParserLevel	dataLevelTable;
    private N5CSVParserLanguage dataLanguage;
    private N5CSVParserKnight	dataKnightTable;
    private N5CSVParserBoss		dataBossTable;
    private N5CSVParserAchieve	dataAchieveTable;
    private N5CSVParserAttendance		dataAttendanceTable;

    public static N5Data			Static = null;

    public string configURL = "http://203.0.113.10/gamedata/hero/data/mbh_config.xml";
    public SystemLanguage languageSelected = SystemLanguage.English;

    void Awake()
    {
        Static = this;

        dataConfig = new N5DataConfig();
        dataStageTable = new N5CSVParserStage();
        dataStageTable.Load();
        StartCoroutine(dataStageTable.Compose());

        dataLevelTable = new N5CSVParserLevel();
        dataLevelTable.Load();

        dataLanguage = new N5CSVParserLanguage();
        dataLanguage.Load();

        dataKnightTable = new N5CSVParserKnight();
        dataKnightTable.Load();

        dataBossTable = new N5CSVParserBoss();
        dataBossTable.Load();

        dataAchieveTable = new N5CSVParserAchieve();
        dataAchieveTable.Load();

        dataAttendanceTable = new N5CSVParserAttendance();
        dataAttendanceTable.Load();


    }

    void Start()
    {
    }

    IEnumerator CoroutineLoadTable()
    {
        int magic = PlayerPrefs.GetInt("N5Data_Magic", 0);
        string postfixMagic = "?" + magic.ToString();
        PlayerPrefs.SetInt("N5Data_Magic", ++magic);

        float timeStart = Time.realtimeSinceStartup;

        WWW www = new WWW("http://203.0.113.10/gamedata/hero/data/boss.csv" + postfixMagic);
        while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 3.0f)
            yield return null;

        if (!www.isDone)
            yield break;

        if (string.IsNullOrEmpty(www.error))
        {
            dataBossTable.Load(www.text);
            Debug.LogWarning("Loaded from download...");

            string fullPath = Application.persistentDataPath + "/boss.csv";
            File.WriteAllBytes(fullPath, www.bytes);
            Debug.LogWarning(fullPath);
        }
        else
        {
            dataBossTable.Load();
        }


        timeStart = Time.realtimeSinceStartup;
        
        www = new WWW("http://203.0.113.10/gamedata/hero/data/knight.csv" + postfixMagic);
        while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 3.0f)
            yield return null;

        if (!www.isDone)
            yield break;

        if (string.IsNullOrEmpty(www.error))
        {
            dataKnightTable.Load(www.text);
            Debug.LogWarning("Loaded from download...");

            string fullPath = Application.persistentDataPath + "/knight.csv";
            File.WriteAllBytes(fullPath, www.bytes);
        }
        else
        {
            dataKnightTable.Load();
        }

        timeStart = Time.realtimeSinceStartup;

        www = new WWW("http://203.0.113.10/gamedata/hero/data/level.csv" + postfixMagic);
        while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 3.0f)
            yield return null;

        if (!www.isDone)
            yield break;

        if (string.IsNullOrEmpty(www.error))
        {
            dataLevelTable.Load(www.text);
            Debug.LogWarning("Loaded from download...");

            string fullPath = Application.persistentDataPath + "/level.csv";
            File.WriteAllBytes(fullPath, www.bytes);
        }
        else
        {
            dataLevelTable.Load();
        }

        timeStart = Time.realtimeSinceStartup;

        www = new WWW("http://203.0.113.10/gamedata/hero/data/stage.csv" + postfixMagic);
        while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 3.0f)
            yield return null;

        if (!www.isDone)
            yield break;


        if (string.IsNullOrEmpty(www.error))
        {
            dataStageTable.Load(www.text);
            Debug.LogWarning("Loaded from download...");

            string fullPath = Application.persistentDataPath + "/stage.csv";
            File.WriteAllBytes(fullPath, www.bytes);
        }
        else
        {
            dataStageTable.Load();
        }

        N5Application.Static.LoadGameRecent();
    }

    void OnDestroy()
    {
        Static = null;
    }

    public void PopupEvent(RawImage targetImage, GameObject objectPopup)
    {
        if (dataConfig.isActivePopup)
        {
            string url = dataConfig.popupImageURL + Static.languageSelected.ToString();
            StartCoroutine(CoroutinePopupImage(targetImage, url, objectPopup));
        }
    }

    public void PopupNewArrive(GameObject objectPopup)
    {
        bool isActiveNewArrive = dataConfig.isActiveNewArrive;

        string strLastPopup = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS", null);
        if (!string.IsNullOrEmpty(strLastPopup))
        {
            var tLastPopup = System.DateTime.Parse(strLastPopup);
            System.TimeSpan deltaTime = System.DateTime.Now - tLastPopup;

            isActiveNewArrive &= (deltaTime.TotalSeconds > (24 * 60 * 60));

            Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS - " + deltaTime.TotalSeconds + "(86400) - " + tLastPopup);
        }

        if (isActiveNewArrive)
        {
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE);
            objectPopup.SetActive(true);
        }
        
    }

    IEnumerator CoroutinePopupImage(RawImage targetImage, string imageURL, GameObject objectPopup)
    {
        string imagePath = dataConfig.popupImageURL + Static.languageSelected.ToString() + ".jpg";

        float timeStart = Time.realtimeSinceStartup;

        WWW www = new WWW(imagePath);
        while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 5.0f)
            yield return null;

        if (!www.isDone)
            yield break;

        if (string.IsNullOrEmpty(www.error))
        {
            targetImage.texture = www.texture;
            objectPopup.SetActive(true);

            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
        }


    }

    public void GotoEventPage()
    {
        
        if (CheckPackageAppIsPresent("com.facebook.katana") )
        {
            Application.OpenURL(dataConfig.eventFbTargetURL);
        }
        else
        {
            Application.OpenURL(dataConfig.eventTargetURL);
        }
        

    }


    public bool IsValidCrossPopup()
    {
        return dataConfig.isActiveCross && dataConfig.textureCross != null && Application.internetReachability != NetworkReachability.NotReachable; 
    }


    public void PopupCross(RawImage targetImage, GameObject objectPopup)
    {
        targetImage.texture = dataConfig.textureCross;

        objectPopup.SetActive(true);
    }

    public void GotoCrossPage()
    {
        Application.OpenURL(dataConfig.crossTargetURL);
    }

    bool CheckPackageAppIsPresent(string package)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int size = appList.Call<int>("size");
        for (int i = 0; i < size; i++)
        {
            AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
            string pName = appInfo.Get<string>("packageName");
            if (pName.CompareTo(package) == 0)
            {
                return true;
            }
        }
        return false;
    }

    public N5CSVParserStage.Data GetStageDataFrom(int stageNo)
    {
        N5CSVParserStage.Data stageData = null;

        stageData = dataStageTable.GetData(stageNo);

        if (stageData == null)
        {
            stageData = dataStageTableRecent;
        }
        else
        {
            dataStageTableRecent = stageData;
        }

        return stageData;
    }

    public bool IsTestMode()
    {
        return dataConfig.isTestMode;
    }



    public IEnumerator LoadGameData()
    {
        yield return StartCoroutine(dataConfig.Load());
    }

    public int GetFinalWaveNumber()
    {
        return dataStageTable.GetFinalWaveNumber();
    }

    public int GetStartSpawnCount(int waveNo)
    {
        int 		spawnCount = 1;
        int			stageNo = GetStartStageFromWave(waveNo);	// get first stage of wave

        N5CSVParserStage.Data stageData = null;

        stageData = dataStageTable.GetData(stageNo);

        if (stageData != null)
            spawnCount = stageData.startSpawnCount;

        return spawnCount;
    }

    public int GetWaveReward(int waveNo)
    {
        int 		reward = 1;
        int			stageNo = GetStartStageFromWave(waveNo);	// get first stage of wave

        N5CSVParserStage.Data stageData = null;

        stageData = dataStageTable.GetData(stageNo);

        if (stageData != null)
            reward = stageData.waveReward;

        return reward;
    }

    public int GetWaveTheme(int waveNo)
    {
        int 		theme = 0;
        int			stageNo = GetStartStageFromWave(waveNo);	// get first stage of wave

        N5CSVParserStage.Data stageData = null;

        stageData = dataStageTable.GetData(stageNo);

        if (stageData != null)
            theme = stageData.theme;

        return theme;
    }

    public N5CSVParserStage.Wave_Type GetWaveType(int waveNo)
    {
        int 		type = 0;
        int			stageNo = GetStartStageFromWave(waveNo);	// get first stage of wave

        N5CSVParserStage.Data stageData = null;

        stageData = dataStageTable.GetData(stageNo);

        if (stageData != null)
            type = stageData.type;

        return (N5CSVParserStage.Wave_Type)type;
    }

    public int GetBombCountByWave(int waveNo)
    {
        int 		bombCount = 0;
        int			stageNo = GetStartStageFromWave(waveNo);	// get first stage of wave

        N5CSVParserStage.Data stageData = null;

        stageData = dataStageTable.GetData(stageNo);

        if (stageData != null)
            bombCount = stageData.bombCount;

        return bombCount;
    }

    public string GetBombPrefabName(int waveNo)
    {
        string 		prefabName = null;
        int			stageNo = GetStartStageFromWave(waveNo);	// get first stage of wave

        N5CSVParserStage.Data stageData = null;

        stageData = dataStageTable.GetData(stageNo);

        if (stageData != null)
            prefabName = stageData.bombPrefab;

        return prefabName;
    }

    public int GetStartStageFromWave(int waveNo)
    {
        List<int> 	stageList = dataStageTable.GetWaveList(waveNo);

        if (stageList.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }

        return stageList[0];
    }

    public int GetWaveLength(int waveNo)
    {
        List<int> 	stageList = dataStageTable.GetWaveList(waveNo);

        if (stageList.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }

        return stageList[stageList.Count - 1] - stageList[0] + 1;
    }

    public bool IsThereStageInWave(int waveNo, int stageNo)
    {
        List<int> 	stageList = dataStageTable.GetWaveList(waveNo);

        if (stageList.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo + " - " + stageNo);
        }

        return stageList.Contains(stageNo);
    }

    //{	// dataConfig wrapper
    public N5DataConfig GetConfig()
    {
        return dataConfig;
    }
    //}

    //{ // DataLevel Table Wrapper
    public Int64 GetExpFromLevelTable(int inLevel)
    {
        string strExp = dataLevelTable.GetString(inLevel, "exp");
        return strExp != null ? Int64.Parse(strExp) : -1;
    }

    public int GetHpFromLevelTable(int inLevel)
    {
        string strHP = dataLevelTable.GetString(inLevel, "HP");
        return strHP != null ? int.Parse(strHP) : -1; 
    }

    public int GetPowerFromLevelTable_Skill1(int inLevel)
    {
        string strPower = dataLevelTable.GetString(inLevel, "skill_1_Power");
        return strPower != null ? int.Parse(strPower) : -1;
    }

    public int GetCostFromLevelTable_Skill1(int inLevel)
    {
        string strCost = dataLevelTable.GetString(inLevel, "skill_1_Cost");
        return strCost != null ? int.Parse(strCost) : -1;
    }

    public int GetPowerFromLevelTable_Skill2(int inLevel)
    {
        string strPower = dataLevelTable.GetString(inLevel, "skill_2_Power");
        return strPower != null ? int.Parse(strPower) : -1;

    }

    public int GetCostFromLevelTable_Skill2(int inLevel)
    {
        string strCost = dataLevelTable.GetString(inLevel, "skill_2_Cost");
        return strCost != null ? int.Parse(strCost) : -1;
    }

    public int GetPowerFromLevelTable_Skill3(int inLevel)
    {
        string strPower = dataLevelTable.GetString(inLevel, "skill_3_Power");
        return strPower != null ? int.Parse(strPower) : -1;
    }

    public int GetCostFromLevelTable_Skill3(int inLevel)
    {
        string strCost = dataLevelTable.GetString(inLevel, "skill_3_Cost");
        return strCost != null ? int.Parse(strCost) : -1;
    }

    public int GetAdRewardLevelTable(int inLevel)
    {
        string strReward = dataLevelTable.GetString(inLevel, "ad_reward");
        return strReward != null ? int.Parse(strReward) : -1;
    }

    public int GetMaxKnightLevelTable(int inLevel)
    {
        string strMaxKnightLevel = dataLevelTable.GetString(inLevel, "Knight_Max");
        return strMaxKnightLevel != null ? int.Parse(strMaxKnightLevel) : -1;
    }
    //}

    //{ //Text Table Wrapper
    public string GetString(int inID)
    {
        string strLine = dataLanguage.GetString(inID, languageSelected.ToString());

        strLine = strLine.Replace("[nl]", "\n");

        return strLine;
    }
    public string GetString(int inID, params object[] args)
    {
        string strLine = GetString(inID);

        strLine = string.Format(strLine, args);
        
        return strLine;
    }
    //}

    //{ //Knight Table Wrapper
    public List<string> GetKeyColumnListFromKnightTable()
    {
        return dataKnightTable.GetKeyColumnList();
    }

    public string GetPrefabFromKnightTable(int inID)
    {
        return dataKnightTable.GetString(inID, "Prefabs");
    }
    public int GetPowerFromKnightTable(int inID)
    {
        return int.Parse(dataKnightTable.GetString(inID, "Power"));
    }
    public string GetIconFromKnightTable(int inID)
    {
        return dataKnightTable.GetString(inID, "icon");
    }
    public int GetColorIDFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Color"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }
    public int GetPriceTypeGoldFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Type"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }
    public int GetPriceGoldFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Gold"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }
    public int GetReqLevelFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "req_level"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetReqLevelFromKnightTable2(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "req_level2"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;

    }

    public List<string> GetKnightListFromType(string inType)
    {
        List<string> idList = GetKeyColumnListFromKnightTable();
        List<string> typeIDList = new List<string>();

        // find same type
        foreach (string each in idList)
        {
            string strType = dataKnightTable.GetString(each, "Type");

            if (inType == strType)
                typeIDList.Add(each);
        }

        return typeIDList;

    }

    public bool IsTypeFromKnightTable(string inType, int inID)
    {
        string result = dataKnightTable.GetString(inID, "Type");
        return inType == result;
    }

    public int GetSkillTypeFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_type"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }
    public int GetSkillValueFromKnightTable_1(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_value1"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }
    public int GetSkillValueFromKnightTable_2(int inID)
    {
        int result = -1;

        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_value2"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }

        return result;
    }


    public int GetNameFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "name"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }
    
    public int GetSkillDescFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_text"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetSkillDescFromKnightTable2(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_text2"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetSkillDescFromKnightTable3(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_text3"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetDisplayLevelKnight(int inID)
    {
        int result = 0;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "display"));
        }
        catch (System.Exception)
        {
        }

        return result;
    }

    public bool IsNewArriveKnight(int inID)
    {
        bool result = false;
        try
        {

            result = int.Parse(dataKnightTable.GetString(inID, "new")) == 1;
        }
        
        catch (System.Exception)
        {
        }

        return result;
    }

    public int GetSellPriceGoldFromKnightTable(int inID)
    {
        return Mathf.Clamp( Mathf.RoundToInt(Static.GetPriceGoldFromKnightTable(inID) * 0.1f), 1, Int32.MaxValue);
    }
    public int GetSellPriceGemFromKnightTable(int inID)
    {
        return Mathf.Clamp(Mathf.RoundToInt(Static.GetPriceGemFromKnightTable(inID) * 0.1f), 1, Int32.MaxValue);
    }
    
    public int GetPriceGemFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Gem"));
        }
        catch (System.Exception)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public Dictionary<int, float> GetKnightGC()
    {
        return dataKnightTable.GetKnightGC();
    }

    public int ThrowKnightGC()
    {
        int resultID = 10001;

        int magicNumber = UnityEngine.Random.Range(0, Int32.MaxValue) % 10000;

        Dictionary<int, float> dictTable = dataKnightTable.GetKnightGC();

        int step = 0;
        foreach (int tID in dictTable.Keys)
        {
            step += (int)( dictTable[tID] * 100 );

            if (magicNumber < step)
            {
                resultID = tID;
                break;
            }
        }

        return resultID;
    }

    public Int64 CalculateGold(int toStage)
    {
        int result = 0;

        for (; result < 1 && toStage >= 1; --toStage)
        {
            var data = dataStageTable.GetData(toStage);
            result = data.jump_gold; 
        }
        

        return result;
    }

    public float	GetAverageMobCountByStep(int inStage, int stepStage = 10)
    {
        return dataStageTable.AverageMobCountByStep(inStage, stepStage);
    }

    public N5CSVParserBoss.Data GetBossData(int inStage)
    {
        return dataBossTable.GetData(inStage);
    }

    public bool IsThereBossStage(int inStage)
    {
        N5CSVParserBoss.Data data = GetBossData(inStage);

        return data != null;
    }

    public Dictionary<int, N5CSVParserAchieve.Data> GetAchieveTable()
    {
        return dataAchieveTable.GetDictionary();
    }

    public N5CSVParserAttendance.Data GetAttendanceData(int inDay)
    {
        return dataAttendanceTable.GetData(inDay);
    }

}
