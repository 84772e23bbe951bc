using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Global application object on "01.Global", kept across scene loads. It keeps saveData and the
/// inventory (N5Inven) in GameSaveData, and backs them up to and restores them from the cloud.
/// </summary>
public class N5Application : MonoBehaviour
{
	public static N5Application Static = null;

	private const string constCloudFileName = "save";

	private static readonly string[] arrayRecentKey = { "_PRINCESS_LEVEL", "_PRINCESS_EXP", "_GOLD_RECENT", "_HAVE_GEM", "_WAVE_RECENT", "_HAVE_UNIT", "_HAVE_UNIT_RESERVE" };

	public GameSaveData saveData = new GameSaveData();

	void Awake()
	{
		Static = this;
		DontDestroyOnLoad(transform.root.gameObject);
	}

	void Start()
	{
		N5Data.Static.languageSelected = (SystemLanguage)PlayerPrefs.GetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
		Load();
		LoadGameRecent();
	}

	void OnDestroy()
	{
		Static = null;
	}

	/// <summary>
	/// Waits in real time, so it also ends while Time.timeScale is 0.
	/// </summary>
	public IEnumerator CoroutineWaitTime(float seconds)
	{
		float timeEnd = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < timeEnd)
			yield return null;
	}

	/// <summary>
	/// Keeps every saveData counter and the inventory.
	/// </summary>
	public void Save()
	{
		foreach (FieldInfo field in typeof(GameSaveData).GetFields())
			GameSaveData.SetString(field.Name, field.GetValue(saveData).ToString());
		SaveGameRecent();
	}

	public void Load()
	{
		foreach (FieldInfo field in typeof(GameSaveData).GetFields())
			field.SetValue(saveData, int.Parse(GameSaveData.GetString(field.Name, "0")));
	}

	public void SaveGameRecent()
	{
		N5Inven inven = N5Inven.Static;
		GameSaveData.SetString("_PRINCESS_LEVEL", inven.princessLevel.ToString());
		GameSaveData.SetString("_PRINCESS_EXP", inven.princessExp.ToString());
		GameSaveData.SetString("_GOLD_RECENT", inven.haveGold.ToString());
		GameSaveData.SetString("_HAVE_GEM", inven.haveGem.ToString());
		GameSaveData.SetString("_WAVE_RECENT", inven.waveRecent.ToString());
		GameSaveData.SetString("_HAVE_UNIT", JoinUnits(inven.GetUnitList()));
		GameSaveData.SetString("_HAVE_UNIT_RESERVE", JoinUnits(inven.GetUnitListReserve()));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Missing keys give N5Inven's defaults; with no active knight the default knight is added.
	/// </summary>
	public void LoadGameRecent()
	{
		N5Inven inven = N5Inven.Static;
		inven.princessLevel = int.Parse(GameSaveData.GetString("_PRINCESS_LEVEL", "1"));
		inven.princessExp = long.Parse(GameSaveData.GetString("_PRINCESS_EXP", "0"));
		inven.haveGold = long.Parse(GameSaveData.GetString("_GOLD_RECENT", inven.goldDefault.ToString()));
		inven.haveGem = int.Parse(GameSaveData.GetString("_HAVE_GEM", inven.gemDefault.ToString()));
		inven.waveRecent = int.Parse(GameSaveData.GetString("_WAVE_RECENT", "1"));
		LoadUnits("_HAVE_UNIT", inven.GetUnitList(), inven.AddUnitDirect);
		LoadUnits("_HAVE_UNIT_RESERVE", inven.GetUnitListReserve(), inven.AddUnitReserveDirect);
		if (inven.GetUnitList().Count == 0)
			inven.AddUnitDefault();
	}

	static string JoinUnits(List<N5Inven.Unit> listUnit)
	{
		StringBuilder builder = new StringBuilder();
		foreach (N5Inven.Unit unit in listUnit)
			builder.Append(unit.tableID).Append("@#");
		return builder.ToString();
	}

	static void LoadUnits(string key, List<N5Inven.Unit> listUnit, Action<int> add)
	{
		listUnit.Clear();
		foreach (string token in Regex.Split(GameSaveData.GetString(key, string.Empty), "@#"))
		{
			if (token.Length > 1)
				add(int.Parse(token));
		}
	}

	public bool IsDoneAimGuide()
	{
		return saveData.doneTip > 0;
	}

	public void DoneTip()
	{
		saveData.doneTip = 1;
		Save();
	}

	public bool CanUseMetho()
	{
		return true;
	}

	public bool CanUseSpear()
	{
		return true;
	}

	public bool CanUseManageKnight()
	{
		return true;
	}

	/// <summary>
	/// Saves, then sends the saved keys as "key=value" lines; answers EVENT_BACKUP_SAVE(bool).
	/// </summary>
	public void BackupToCloud()
	{
		Save();
		StringBuilder builder = new StringBuilder();
		foreach (string key in SaveKeys())
			builder.Append(key).Append('=').Append(GameSaveData.GetString(key, string.Empty)).Append('\n');
		LsGPGS.Static.SavedGame(constCloudFileName, Encoding.UTF8.GetBytes(builder.ToString()), isSuccess => LsEventListener.Broadcast("EVENT_BACKUP_SAVE", isSuccess));
	}

	/// <summary>
	/// Writes the backed-up keys back, loads and shows them and, signed in to the game server,
	/// sends them as a wave clear does; answers EVENT_BACKUP_LOAD(bool).
	/// </summary>
	public void RestoreFromCloud()
	{
		LsGPGS.Static.OpenGame(constCloudFileName, arrayData =>
		{
			if (arrayData != null)
			{
				foreach (string line in Encoding.UTF8.GetString(arrayData).Split('\n'))
				{
					int index = line.IndexOf('=');
					if (index > 0)
						GameSaveData.SetString(line.Substring(0, index), line.Substring(index + 1));
				}
				PlayerPrefs.Save();
				Load();
				LoadGameRecent();
				LsEventListener.Broadcast("EVENT_REFRESH_UI");
				if (N5GameServerIf.Static.doneGameServerAuth)
					N5GameServerIf.Static.StartCoroutine(N5GameServerIf.Static.CoroutineRequestUpdate());
			}
			LsEventListener.Broadcast("EVENT_BACKUP_LOAD", arrayData != null);
		});
	}

	static List<string> SaveKeys()
	{
		List<string> listKey = new List<string>(arrayRecentKey);
		foreach (FieldInfo field in typeof(GameSaveData).GetFields())
			listKey.Add(field.Name);
		return listKey;
	}
}
