using System;
using UnityEngine;

/// <summary>
/// The player's local counters, kept by N5Application.Save/Load under their field names, and the
/// string store over PlayerPrefs that the recent game and the server sync use.
/// </summary>
public class GameSaveData
{
	public int maxWave;
	public int playTime;
	public int clearWaveTimes;
	public int doneReview;
	public int prevReviewPopup;
	public int prevSharePopup;
	public int doneTip;
	public int tipSkillDisplay1;
	public int tipSkillDisplay2;
	public int tipSkillDisplay3;
	public int tipKnightManageDisplay;
	public int guideUseKnightManageDisplay;
	public int guideUseSpearDisplay;
	public int guideUseMethoDisplay;
	public int guideKnightManageRemoveDisplay;

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public void SaveTimeStamp()
	{
		SetString("_TIME_STAMP", DateTime.Now.Ticks.ToString());
	}

	public DateTime LoadTimeStamp()
	{
		return new DateTime(long.Parse(GetString("_TIME_STAMP", "0")));
	}

	public void SaveADDisplayTime()
	{
		SetString("_AD_DISPLAY_TIME", DateTime.Now.Ticks.ToString());
	}

	public DateTime LoadAdDisplayTime()
	{
		return new DateTime(long.Parse(GetString("_AD_DISPLAY_TIME", "0")));
	}
}
