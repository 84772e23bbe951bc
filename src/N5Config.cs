/*
 * Holds the game's tuning values on one scene component reachable through Static, plus fixed app,
 * area and version settings. Public fields are defaults that the Inspector can override, and other
 * components read them at runtime. For example, the wall's z-speed threshold scales with
 * speedIncreaseRatio, and channel login sends clientVersion through MakeDecimalVersion. Static is
 * set only between Awake and OnDestroy.
 */
using UnityEngine;
using System;

public class N5Config : MonoBehaviour 
{
	public static N5Config Static = null;
	
	public const string constAppId = "com.evvalia.mbh.mellevik";
	/// <summary>
	/// Area id and name are passed as the area arguments of the channel SDK payment, role and
	/// analytics calls.
	/// </summary>
	public const string constAreaId = "1";
	public const string constAreaName = "MBH_01";
	
	/// <summary>
	/// Any component that reads Static in its own Awake depends on this Awake having run first.
	/// </summary>
	void Awake(){	Static = this;	}
	void OnDestroy(){	Static = null;	}
	
	public int startWave = 1;
	
	public int tileSetTotalCount = 5;
	public int tileSetChangeWave = 20;
	public int princessHP = 10;
	public int damageMobNormal = 1;
	public int damageMobMiniboss = 2;
	public int damageMobBoss = 3;
	public int baseKillPoint = 10;
	public int unitBasePriceBuy = 8;
	public int unitPriceUpgrade = 2600;
	public int defaultKnightId = 10001;
	public int displayTouchDragTipStage = 10;
	public int displayRecallTipStage = 5;
	public int displaySkillTipCount1 = 1;
	public int displaySkillTipCount2 = 5;
	public int displaySkillTipCount3 = 5;
	public int displayKnightManageTipCount = 5;
	public int displayKnightManageGuideCount = 1;
	public int displayMethoUseGuideCount = 1;
	public int displaySpearUseGuideCount = 1;
	public int displayKnightManageUseGuideCount = 1;
	public float unitRadius = 1;

	public int spellCostGemMetho = 5;
	public int spellCostGemSpearTrap = 5;
	public int spellCostGoldHeal = 1000;
	public int knightGCCost = 30;
	public int dailyShareRewardGem = 6;
	public int stageIntervalPlayWithAd = 20;
	public int stageMaxJump = 101;
	public int gotoReviewWaveTime = 5;
	public int reviewRewardGem = 5;
	public int gotoShareWaveTime = 5;
	public int adDisplayInterval = 120;
	public float maxGuideAngle = 82.5f;
	
	public int maxPlayOnceEffect = 3;
	public float speedIncreaseTime = 6;
	/// <summary>
	/// Multiplies N5CollideWall's 3.25 z-speed threshold while speed-up is on.
	/// </summary>
	public float speedIncreaseRatio = 3;
	public float recallTipDisplayTime = 15;
	public float fireDelayDefault = 0.15f;
	public float fireDelayMin = 0.01f;
	
	public int criticalDamagePercentMin = 150;
	public int criticalDamagePercentMax = 250;
	
	public float monsterMoveDuration = 5;

	public float allClearRewardForGoldSum = 1f;
	
	public float startCameraAngleSpeed = 35;
	public float startCameraIdleZoom = 200;
	public float startCameraGameZoom = 305;
	public float startCameraIdleAngle = 30;
	public float startCameraGameAngle = 80;
	
	public float startUITransitionTime = 1.5f;
	public float startUIIdlePositionTop = 100;
	public float startUIIdlePositionBottom = -420;
	public float startUIGamePositionTop = 0;
	public float startUIGamePositionBottom = 0;
	
	public UnityEngine.Font[] arrayFont;
	
	public int storeGemNumberProductFree = 2;
	
	public int storeGemNumberProduct0 = 60;
	public int storeGemNumberProduct1 = 180;
	public int storeGemNumberProduct2 = 300;
	public int storeGemNumberProduct3 = 800;
	public int storeGemNumberProduct4 = 1280;
	
	public int storeGoldUseGemForGold0 = 5;
	public int storeGoldUseGemForGold1 = 20;
	public int storeGoldUseGemForGold2 = 50;
	public int storeGoldUseGemForGold3 = 100;
	
	public int storeGoldGiveGoldForGold0 = 1000;
	public int storeGoldGiveGoldForGold1 = 10000;
	public int storeGoldGiveGoldForGold2 = 100000;
	public int storeGoldGiveGoldForGold3 = 300000;
	
	public int percentKnightManageImage0 = 10;
	public int percentKnightManageImage1 = 20;
	public int percentKnightManageImage2 = 30;
	
	public float bombDamageRatio = 0.5f;
	public float bombHpRatio = 1.5f;
	
	/// <summary>
	/// Login passes this through MakeDecimalVersion, which drops every dot and parenthesis before
	/// sending it.
	/// </summary>
	public string clientVersion = "1.0(1)";
	
	/// <summary>
	/// Removes "(", then ")", then ".", leaving the remaining characters joined. Example: "1.0(1)"
	/// becomes "1.01)", then "1.01", then "101". Nothing is parsed or validated, so any other
	/// characters pass through unchanged, and an empty string stays empty.
	/// </summary>
	public static string MakeDecimalVersion(string inVersion)
	{
		string decimalVersion = inVersion;
		
		decimalVersion = decimalVersion.Replace("(" , string.Empty);
		decimalVersion = decimalVersion.Replace(")" , string.Empty);
		decimalVersion = decimalVersion.Replace("." , string.Empty);
		
		return decimalVersion;
	}
}
