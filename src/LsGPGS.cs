/*
 * Wraps Unity's Social API for login, profile data, one leaderboard, progress-based achievements
 * and saved games. Awake publishes the instance in Static and resets isLogined through Initialize.
 * The isLogined flag is set by LoginCallBack, and every report call checks it first. A successful
 * login loads the achievements into listAchievement, and IsValidAchievement consults that list so
 * that progress is sent only for achievements that are listed and not completed. Saved-game calls
 * are handed on to SavedGames.SavedGameStore.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

using UnityEngine.SocialPlatforms;

public class LsGPGS : MonoBehaviour {

	private const string constGamecenterLeaderboardId = "grp._best_score";
	private const string constGoogleLeaderBoardId = "CggInsP2ykIQAhAB";
	public static LsGPGS Static;

	/// <summary>
	/// Makes Initialize act only once per instance, so later calls leave isLogined unchanged.
	/// </summary>
	bool initialized = false;

	public bool isLogined {
		get;
		set;
	}

  public void Initialize() {
    if (initialized) {
    	return;
    }

    initialized = true;

    isLogined = false;
  }

  private Action<bool> loginCallback; 

  /// <summary>
  /// Only the latest callback is kept. If the user is already authenticated, LoginCallBack(true)
  /// runs at once instead of calling Authenticate.
  /// </summary>
  public void Login( Action<bool> inCallback ) {
	loginCallback = inCallback;
  	if (!UnityEngine.Social.localUser.authenticated) {
	  	UnityEngine.Social.localUser.Authenticate(LoginCallBack);
	}
	else LoginCallBack(true);
  }

  /// <summary>
  /// The caller's callback runs before LoadAchievements is requested, so at that point
  /// IsValidAchievement may still see an empty list and skip every report.
  /// </summary>
  public void LoginCallBack(bool success) {
  	isLogined = success;
  	if( loginCallback !=null )
		loginCallback(isLogined);

	if( success ){
  		UnityEngine.Social.LoadAchievements(AchievementCallback);
  		}
  }

  /// <summary>
  /// Only the local flag is reset, and Social.localUser stays authenticated. A later Login
  /// therefore goes straight to LoginCallBack(true).
  /// </summary>
  public void Logout() {
  	if (UnityEngine.Social.localUser.authenticated) {
	}

  	isLogined = false;
  }

	List<UnityEngine.SocialPlatforms.IAchievement> listAchievement = new List<UnityEngine.SocialPlatforms.IAchievement>();

	/// <summary>
	/// Replaces the cached list with the loaded achievements, dropping entries that List.Contains
	/// already finds.
	/// </summary>
	public void AchievementCallback(UnityEngine.SocialPlatforms.IAchievement[] arrayAchievement) {
		listAchievement.Clear();

		foreach( UnityEngine.SocialPlatforms.IAchievement achievement in arrayAchievement ) {
			if( !listAchievement.Contains(achievement) ) {
				listAchievement.Add(achievement);
			}
		}
	}

  /// <summary>
  /// Returns null until the user is authenticated, and GetProfileName below does the same.
  /// </summary>
  public Texture2D GetProfileImage() {
  	if (UnityEngine.Social.localUser.authenticated) {
  		return UnityEngine.Social.localUser.image;
  	}

  	return null;
  }

  public string GetProfileName() {
  	if (UnityEngine.Social.localUser.authenticated) {
  		return UnityEngine.Social.localUser.userName;
  	}

  	return null;
  }


  /// <summary>
  /// Reports the score.
  /// </summary>
  /// <param name="inScore">In score.</param>
  public void ReportScore(int inScore)
  {
    if (!isLogined) {
    	return;
    	}

    	UnityEngine.Social.ReportScore(inScore, constGoogleLeaderBoardId, (bool success)=>{
						if (success) {
							Debug.Log("ReportScore Success.. - " + inScore);
						} else {
							Debug.Log("ReportScore Fail..");
						}
					}
    	);
  }





	/// <summary>
	/// True only when the id is in the cached list and not yet completed. Unknown ids and an
	/// unloaded list both give false.
	/// </summary>
	private bool IsValidAchievement ( string achievementId ) {

		bool isValidAchievementId = false;

		// Search valid achievement by ID
		foreach (UnityEngine.SocialPlatforms.IAchievement item in listAchievement) {
			if( item.id == achievementId
				&& !item.completed ) {
				return true;
			}
		}

		return isValidAchievementId;
	}

	public void ReportAchievementStage(int inStage)
  	{
		if (!isLogined) {
	    	return;
	    	}

		// Each block reports progress toward one stage count: 10, 50, 100, 200 and 300.
		if (IsValidAchievement("CggInsP2ykIQAhAC")) {
	    	// Progress is inStage over the target as a percent, capped at 100. For example, stage
	    	// 7 gives 7 / 10 * 100 = 70, and stage 25 gives 250, which is capped to 100.
	    	double percent = (double)inStage / 10 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAC", percent, success => {
			});
		}

		if (IsValidAchievement("CggInsP2ykIQAhAD")) {
	    	double percent = (double)inStage / 50 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAD", percent, success => {
			});
		}

			if (IsValidAchievement("CggInsP2ykIQAhAE")) {
	    	double percent = (double)inStage / 100 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAE", percent, success => {
			});
		}

			if (IsValidAchievement("CggInsP2ykIQAhAF")) {
	    	double percent = (double)inStage / 200 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAF", percent, success => {
			});
		}

			if (IsValidAchievement("CggInsP2ykIQAhAG")) {
	    	double percent = (double)inStage / 300 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAG", percent, success => {
			});
		}
  }

  	public void ReportAchievementLevel( int inLevel ) {

		if (!isLogined) {
	    	return;
	    	}

		// Level targets are 10, 30, 50 and 99. For example, level 33 gives 110, capped to 100, for
		// the first two, 66 for 50 and about 33.3 for 99.
		if (IsValidAchievement("CggInsP2ykIQAhAJ")) {
	    	double percent = (double)inLevel / 10 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAJ", percent, success => {
			});
		}

		if (IsValidAchievement("CggInsP2ykIQAhAK")) {
	    	double percent = (double)inLevel / 30 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAK", percent, success => {
			});
		}

		if (IsValidAchievement("CggInsP2ykIQAhAL")) {
	    	double percent = (double)inLevel / 50 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAL", percent, success => {
			});
		}

			if (IsValidAchievement("CggInsP2ykIQAhAM")) {
	    	double percent = (double)inLevel / 99 * 100.0d;
	    	if(percent > 100.0d ) percent = 100.0d;
	    	UnityEngine.Social.ReportProgress ( "CggInsP2ykIQAhAM", percent, success => {
			});
		}
  	}

	


  public void OpenGame( string filename, Action<byte[]> callback ) {

	delegateCallbackOnOpen = callback;
	// The opened data is kept in arrayLoadData before it reaches the stored callback.
	SavedGames.SavedGameStore.Open( filename, data => { arrayLoadData = data; delegateCallbackOnOpen( arrayLoadData ); } );
  }


  
  	public void SavedGame(string filename, byte[] arrayData, Action<bool> callback) {

	arraySaveData = arrayData;
	delegateCallbackOnSave = callback;
	// The data and callback are kept in fields, then passed on to Commit unchanged.
	SavedGames.SavedGameStore.Commit( filename, arraySaveData, delegateCallbackOnSave );
  	}
  
 private byte[] arrayLoadData;
 private byte[] arraySaveData;
 private Action<bool> delegateCallbackOnSave;
 private Action<byte[]> delegateCallbackOnOpen;


	/// <summary>
	/// Initialize runs here so isLogined starts false before any other component calls Login.
	/// </summary>
	void Awake() {
		Static = this;
		Initialize();
	}

	void OnDestroy() {
		Static = null;
	}

}
