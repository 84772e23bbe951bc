/*
 * Connects the game client to its game server. It authenticates the player and reconciles the
 * server's user record with the locally saved game, then pushes local progress back up. It also
 * drives nickname entry, rankings, tutorial steps and gem purchases. AuthUser or AuthUser_QUICK
 * lead to OnAuthSuccess, which starts CoroutineOnAuthDataReceive; only that coroutine sets
 * doneGameServerAuth true, and several requests return early until it has. Server records reach
 * the local save keys through OverwriteUserInfo and the live inventory through ApplyUserDataDelta,
 * while RequestUpdateToServer reads the same keys back to build the upload. Coroutines poll public
 * flags that the asynchronous Connect callbacks set, and a shared wait mask is raised and lowered
 * around long requests through EVENT_ENABLE_WAIT_MASK broadcasts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RalreVio;
using UnityEngine.UI;

//=========================================================================================================
public class N5GameServerIf : MonoBehaviour
{
	// Tutorial steps (userInfo.TutorialStep): 0 aim guide, 3 meteor guide, 4 meteor used.
	public static class TutorialStepCondition
	{
		public const int DIRECTION_SKILL_SPEAR	= 1;
		public const int IS_USED_SKILL_SPEAR	= 2;
		public const int DIRECTION_KNIGHT_SELL	= 4;
		public const int IS_SOLD_KNIGHT			= 5;
	}

	/// <summary>
	/// Starts true and is cleared by either RequestUpdate callback; CoroutineBuyStoreGem waits
	/// while it stays true, for at most five seconds.
	/// </summary>
	public bool onRequestUpdate					= true;
	/// <summary>
	/// Set true only during auth data handling in CoroutineOnAuthDataReceive and reset by
	/// OnAuthFailed; ranking, tutorial and upload calls return early while it is false.
	/// </summary>
	public bool doneGameServerAuth				= false;
	/// <summary>
	/// Raised when an auth request is sent and lowered when auth data is applied, when auth fails,
	/// or when an update reply returns.
	/// </summary>
	public bool waitGameServerAuth				= false;
	public bool productInfoComplete				= false;
	public bool onProductInfoRequest			= false;
	public bool onRequestUpdateSuccess			= false;
	public bool onRequestSelectSuccess			= false;
	public bool onRequestSelectDeltaSuccess		= false;
	/// <summary>
	/// Latches true once a select-delta reply carries a positive DeltaGem; only
	/// CoroutineVerifyPayResultIOS resets it, and that coroutine stops polling when it sees it
	/// true.
	/// </summary>
	public bool checkedUpdateDeltaGem			= false;
	public N5UIDialogDataSelection scriptDataSelection = null;
	public GameObject canvasNickname			= null;
	public InputField inputNickname				= null;
	/// <summary>
	/// Latest server user record, replaced by each auth and select reply and used for the user
	/// index in update and select requests.
	/// </summary>
	public UserInfo userInfoReceived			= null;
	/// <summary>
	/// Product chosen for the purchase in progress; a failed purchase request clears it.
	/// </summary>
	public ProductInfo recentPayProductInfo		= null;
	/// <summary>
	/// User index of the last authenticated player, kept in PlayerPrefs under _USER_IDX_RECENT so a
	/// later run can tell a returning user from a switched one.
	/// </summary>
	public string userIdxRecent					= string.Empty;
	public string orderIdRecent					= string.Empty;
	public string noticeMessage					= string.Empty;
	private ProductInfo[] arrayProductInfo		= null;
	/// <summary>
	/// Words loaded in Awake; CheckBanned rejects any nickname that contains one of them.
	/// </summary>
	private List<string> listBannedWords		= null;
	private string inputNickRecent				= null;
	/// <summary>
	/// Set by both RequestSelectDelta callbacks, so CoroutineVerifyPayResultIOS can wait for each
	/// reply whether it succeeded or failed.
	/// </summary>
	private bool onRequestSelectDeltaFinished	= false;

	/// <summary>
	/// Single live instance, assigned in Awake and cleared in OnDestroy; other code reaches this
	/// component through it.
	/// </summary>
	public static N5GameServerIf Static = null;

	/// <summary>
	/// Holds UnKnown until Start finishes parsing the IP lookup reply.
	/// </summary>
	public string ipAddress = "UnKnown";
	//---------------------------------------------------------------------------------------------------------
	public static void LogResp(Resp resp)
	{
		// Writes each response field as its own log line.
		Debug.Log("state - " + resp.state);
		Debug.Log("message - " + resp.message);
		Debug.Log("remark - " + resp.remark);
		Debug.Log("data - " + resp.data);
	}
	//---------------------------------------------------------------------------------------------------------
	void Awake()
	{
		Static = this;

		// Empty on first launch, which CoroutineOnAuthDataReceive treats as no earlier user on
		// this device.
		userIdxRecent = PlayerPrefs.GetString("_USER_IDX_RECENT", string.Empty);

		Debug.LogWarning("AWAKE() - userIdxRecent - " + userIdxRecent);

		TextAsset data = Resources.Load("Data/banned") as TextAsset;
		var s1 = data.text;
		byte[] bytes1 = Encoding.UTF8.GetBytes(s1);
		var s2 = Convert.ToBase64String(bytes1);

		byte[] bytes2 = Convert.FromBase64String(s2);
		string s3 = Encoding.UTF8.GetString(bytes2);
		// Splitting on commas keeps empty pieces, for example after a trailing comma, and
		// CheckBanned skips those.
		string[] arrayBanned = s3.Split(',');
		listBannedWords = new List<string>(arrayBanned);
	}
	//---------------------------------------------------------------------------------------------------------
    IEnumerator Start()
    {
		// Null until the notice request succeeds; a failed or skipped request leaves it null.
		noticeMessage = null;

		// The notice is requested only when a network is reachable; the IP lookup below runs
		// either way.
		if( Application.internetReachability != NetworkReachability.NotReachable )
		{
			// GET NOTICE
			Connect.Instance.SelectNotice((inResp) =>
			{
				string t = inResp.message;
				var tBytes1 = System.Text.Encoding.UTF8.GetBytes(t);
				var base64Str = System.Convert.ToBase64String(tBytes1);
			
				var tBytes2 = System.Convert.FromBase64String(base64Str);
				var result = System.Text.Encoding.UTF8.GetString(tBytes2);
				noticeMessage = result;
			},
			(inResp) =>
			{
			});
		}
		
		// GET IP ADDRESS
		var wwwForIp = new WWW(Environment.GetEnvironmentVariable("N5_CHECKIP_URL") ?? "http://checkip.dyndns.org");
	    if (wwwForIp == null)
	    {
	        yield break;
	    }
		
	    // The lookup URL comes from the N5_CHECKIP_URL environment variable when set, otherwise
	    // from a public default; the coroutine resumes when the download completes.
	    yield return wwwForIp;
	    ipAddress = wwwForIp.text;
	    // Keeps the text after the first colon; with no colon IndexOf returns -1, so the whole
	    // reply is kept.
	    ipAddress = ipAddress.Substring(ipAddress.IndexOf(":") + 1);
	    // Without a '<' the remainder is kept as the address and the log below is skipped.
	    if (ipAddress.IndexOf("<") < 0)
	    {
	        yield break;
	    }
	    // Cuts the address at the first tag that follows it.
	    ipAddress = ipAddress.Substring(0, ipAddress.IndexOf("<"));
		
	    Debug.LogWarning("IP - " + ipAddress);
    }
	//---------------------------------------------------------------------------------------------------------
	void OnDestroy()
	{
		Static = null;
	}
	//---------------------------------------------------------------------------------------------------------
	public void ON_CLICK_NICKNAME_CONFIRM()
	{
		// Caches the raw text; the confirm dialog shows this value, while the update call later
		// reads inputNickname.text again.
		inputNickRecent = inputNickname.text;

		// An empty field is ignored without any message.
		if( string.IsNullOrEmpty( inputNickRecent ) == true ) 
		{
			return;
		}

		Debug.LogWarning( "Input Nickname - " + inputNickname.text );

		// Checks run in this order and stop at the first failure, each clearing the field: more
		// than eight characters, then any character that is not a letter or digit, then a banned
		// word.
		if( inputNickRecent.Length > 8 )
		{
			N5SceneManager.Static.MessageBox( 
				N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20003), null );
			Debug.LogWarning( "Text Length - " + inputNickname.text.Length );
			inputNickname.text = string.Empty;
			return;
		}

		if( CheckSpaceAndSpecial( inputNickRecent ) == false )
		{
			N5SceneManager.Static.MessageBox( 
				N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20006), null );
			Debug.LogWarning( "CheckSpaceAndSpecial - " + inputNickname.text );
			inputNickname.text = string.Empty;
			return;
		}

		if( CheckBanned( inputNickRecent ) == false )
		{
			N5SceneManager.Static.MessageBox( 
				N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20004), null );
			Debug.LogWarning( "CheckBanned - " + inputNickname.text );
			inputNickname.text = string.Empty;
			return;
		}

		// Always true here because empty input returned earlier; the OK/cancel dialog formats
		// string 20007 with the nickname and passes the answer to CallbackNicknameConfirm.
		if( inputNickRecent.Length > 0 )
		{
			N5SceneManager.Static.MessageBox( 
				N5UIDialogMessage.Type.OKCANCEL, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20007, inputNickRecent), CallbackNicknameConfirm );
		}
	}
	//---------------------------------------------------------------------------------------------------------
	void CallbackNicknameConfirm( N5UIDialogMessage.Result inResult )
	{
		// Any result other than OK clears the field and sends nothing.
		if( inResult != N5UIDialogMessage.Result.OK )
		{
			inputNickname.text = string.Empty;
			return;
		}

		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { true, string.Empty } );

		Connect.Instance.UpdateNick( userInfoReceived.UserIdx, inputNickname.text, (response)=>
		{
			// On success the local save is uploaded first, then the nickname canvas closes and the
			// local record takes the new name.
			RequestUpdateToServer();
			canvasNickname.SetActive(false);
			userInfoReceived.NickName = inputNickname.text;
			LsEventListener.Broadcast( "EVENT_REFRESH_UI" );

			// Empties the banned list without reloading it, so CheckBanned matches nothing for the
			// rest of this run.
			listBannedWords.Clear();

			Debug.LogWarning( "CallbackUpdateNickSuccess - " + response );

			LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );

			// Reports role creation to the channel layer with the stored user index and the new
			// name.
			N5ChannelInterface.Static.RoleCreateData( userInfoReceived.UserIdx, userInfoReceived.NickName, "1" );

			// Sends a first ranking entry; UpdateScore reads these values as wave, level and
			// attack.
			Static.UpdateScore(1, 1, 1);
		}, (response) =>
		{
			inputNickname.text = string.Empty;
			Debug.LogWarning( "CallbackUpdateNickFail - " + response );
			N5SceneManager.Static.MessageBox( 
				N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20016), null );

			LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
		});
	}
	//---------------------------------------------------------------------------------------------------------
	bool CheckSpaceAndSpecial( string inputNick )
	{
		for( int i = 0; i < inputNick.Length; ++i )
		{
			// IsLetterOrDigit accepts letters of any script, while spaces, punctuation and symbols
			// fail; for example, Knight7 passes and Knight_7 fails on the underscore.
			if( Char.IsLetterOrDigit( inputNick[i] ) == false || Char.IsWhiteSpace( inputNick[i] ) == true )
				return false;
		}

		return true;
	}
	//---------------------------------------------------------------------------------------------------------
	bool CheckBanned( string inputNick )
	{
		for( int i = 0; i < listBannedWords.Count; ++i )
		{
			// Case-sensitive substring search: a banned abc rejects xabcx but not ABC.
			if( listBannedWords[i].Length > 0 && inputNick.IndexOf( listBannedWords[i] ) > -1 )
			{
				Debug.LogError( "Banned Nick - " + listBannedWords[i] );
				return false;
			}
		}

		return true;
	}
	//---------------------------------------------------------------------------------------------------------
	public void AuthUser(
		string appvers, string device, string deviceuuid, 
		string fun, string mixcode, string os, string osvers, long time, string token )
	{
		// Ignored once authenticated; waitGameServerAuth stays raised until
		// CoroutineOnAuthDataReceive or OnAuthFailed lowers it.
		if( doneGameServerAuth == false )
		{
			Debug.LogWarning( "Request Auth Mellevik" );
			LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { true, string.Empty } );
			waitGameServerAuth = true;
			Connect.Instance.AuthUser( appvers, device, deviceuuid, fun, mixcode, os, osvers, time, token,
			                          OnAuthSuccess, OnAuthFailed );
		}
	}
	//---------------------------------------------------------------------------------------------------------
	public void AuthUser_QUICK( quicksdk.UserInfo userInfo, string inProductCode, string inChannelType )
	{
		// Same guard and flags as AuthUser, but it authenticates with the token and uid from the
		// channel login; both paths end in OnAuthSuccess or OnAuthFailed.
		if( doneGameServerAuth == false )
		{
			Debug.LogWarning( "Request Auth Quick" );
			LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { true, string.Empty } );
			waitGameServerAuth = true;
			
			Connect.Instance.QuickAuth( userInfo.token, userInfo.uid, inProductCode, inChannelType, OnAuthSuccess, OnAuthFailed );
		}
	}
	//---------------------------------------------------------------------------------------------------------
	public void OnAuthSuccess( UserInfo inInfo )
	{
		// Clamps the incoming object before copying: a Level or RecentWave of 0 or below becomes
		// 1.
		inInfo.Level = ( inInfo.Level < 1 ? 1 : inInfo.Level );
		inInfo.RecentWave = ( inInfo.RecentWave < 1 ? 1 : inInfo.RecentWave );

		userInfoReceived = new UserInfo( inInfo );

		if( userInfoReceived.DailyCount > 0 )
		{
			// Folds the daily counter into the range 1 to 31: 31 stays 31, 32 becomes 1 and 45
			// becomes 14; zero and negative values are left unchanged.
			userInfoReceived.DailyCount = ( userInfoReceived.DailyCount - 1 ) % 31 + 1;
		}

		Debug.LogWarning( "CallbackSuccess - "				+ userInfoReceived.UserIdx );
		Debug.LogWarning( userInfoReceived.ToString() );

		// Reconciliation runs as a coroutine started by name, with the copied record as its
		// argument.
		StartCoroutine( "CoroutineOnAuthDataReceive", userInfoReceived );
	}
	//---------------------------------------------------------------------------------------------------------
	public void OnAuthFailed( Resp inResp )
	{
		Debug.LogWarning( "CallbackFail - " + inResp.state );
		// Clearing both flags lets a later AuthUser call try again, and the channel session is
		// logged out.
		doneGameServerAuth = false;
		waitGameServerAuth = false;

		N5ChannelInterface.Static.Logout();

		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
	}
	//---------------------------------------------------------------------------------------------------------
	public void RequestProductInfo()
	{
		// Raised while a request is in flight; a cached result returns at once and lowers it
		// again.
		onProductInfoRequest = true;

		if( productInfoComplete )
		{
			onProductInfoRequest = false;
			return;
		}

		Connect.Instance.GetProductInfo
		((inArrayInfo) =>
		{
			Debug.LogWarning( "CallbackProductInfoSuccess" );
			
			// Copies the received elements into a new array that GetProductInfo returns; that
			// array stays null until the first success.
			arrayProductInfo = new ProductInfo[inArrayInfo.Length];
			for( int i = 0; i < arrayProductInfo.Length; ++i )
			{
				arrayProductInfo[i] = inArrayInfo[i];

				Debug.LogWarning( "ProductIdx - "	+ arrayProductInfo[i].ProductIdx );
				Debug.LogWarning( "ProductDesc - "	+ arrayProductInfo[i].ProductDesc );
				Debug.LogWarning( "Explan - "		+ arrayProductInfo[i].Explan );
				Debug.LogWarning( "Amount - "		+ arrayProductInfo[i].Amount );
				Debug.LogWarning( "TotalFee - "		+ arrayProductInfo[i].TotalFee );
			}

			onProductInfoRequest = false;
			productInfoComplete = true;
		},
		(inResp) =>
		{
			// A failure leaves productInfoComplete false, so the next call sends the request
			// again.
			onProductInfoRequest = false;
			Debug.LogWarning( "CallbackProductInfoFail" );
		});
	}
	//---------------------------------------------------------------------------------------------------------
	public bool CanDailyShareReward()
	{
		return ( userInfoReceived.ShareReward > 0 );
	}
	//---------------------------------------------------------------------------------------------------------
	public ProductInfo[] GetProductInfo()
	{
		return arrayProductInfo;
	}
	//---------------------------------------------------------------------------------------------------------
	public bool IsActiveTutorialStep( int inStep )
	{
		// Before auth every step counts as active. After auth a step is active from the stored
		// TutorialStep upward: with TutorialStep 2, step 1 gives false and steps 2 and 3 give
		// true.
		if( doneGameServerAuth == false )
			return true;
		
		return ( inStep >= userInfoReceived.TutorialStep );
	}
	//---------------------------------------------------------------------------------------------------------
	public void UpdateTutorialStep( int inStep )
	{
		if( doneGameServerAuth == false )
			return;
		
		// Results are ignored and userInfoReceived.TutorialStep is not changed here, so
		// IsActiveTutorialStep sees the new step only after a later auth or select replaces the
		// record.
		Connect.Instance.UpdateTutorialStep( userIdxRecent, inStep.ToString(),
		(resp) =>
		{

		},
		(resp) =>
		{

		});
	}
	//---------------------------------------------------------------------------------------------------------
	public void RequestUpdate( 
		int inLevel, long inExp, long inGold, int inGem, int recentWave, List<int> listHaveKnight, List<int> listHaveKnightReserve, long dateTime )
	{
		// All values are sent as strings; RegistDate carries the DateTime ticks that
		// RequestUpdateToServer passes in.
		Dictionary<string, string> dic = new Dictionary<string, string>();

		dic.Add( "Level", inLevel.ToString() );
		dic.Add( "Exp", inExp.ToString() );
		dic.Add( "Gold", inGold.ToString() );
		dic.Add( "Gem", inGem.ToString() );
		dic.Add( "RecentWave", recentWave.ToString() );
		dic.Add( "RegistDate", dateTime.ToString() );
		dic.Add( "Uuid", userInfoReceived.Uuid );

		Debug.Log("Uuid - " + userInfoReceived.Uuid);

		string unitStr = string.Empty;
		// Knight ids are joined with commas, so [3, 7, 9] becomes 3,7,9; a null or empty list
		// leaves the HaveKnight key out.
		if( listHaveKnight != null && listHaveKnight.Count > 0 )
		{
			for( int i = 0; i < listHaveKnight.Count; ++i )
			{
				unitStr += listHaveKnight[i].ToString();

				if( i < listHaveKnight.Count-1)
				{
					unitStr += ',';
				}
			}

			dic.Add( "HaveKnight", unitStr );
		}

		unitStr = string.Empty;
		// Reserve knights are joined the same way under HaveKnightReserve.
		if( listHaveKnightReserve != null && listHaveKnightReserve.Count > 0 )
		{
			for( int i = 0; i < listHaveKnightReserve.Count; ++i )
			{
				unitStr += listHaveKnightReserve[i].ToString();

				if( i < listHaveKnightReserve.Count - 1 )
				{
					unitStr += ',';
				}
			}

			dic.Add( "HaveKnightReserve", unitStr );
		}

		Debug.LogWarning( "RequestUpdate - " + dic.ToString() );
		if( userInfoReceived != null )
		{
			Connect.Instance.UpdateUser( userInfoReceived.UserIdx, dic,
			(inResp) =>
			{
				// Either callback clears onRequestUpdate so waiting coroutines stop, but only
				// success sets onRequestUpdateSuccess, which gates gem purchases.
				onRequestUpdate = false;
				onRequestUpdateSuccess = true;
				waitGameServerAuth = false;
				Debug.LogWarning( "CallbackSuccessUpdate - " + inResp.state );

				LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
			},
			(inResp) =>
			{
				onRequestUpdate = false;
				onRequestUpdateSuccess = false;
				waitGameServerAuth = false;

				LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );

				Debug.LogWarning( "CallbackFailUpdate - " + inResp.state );
				// State 100 shows message 20021 and quits the application once the dialog is
				// closed.
				if( inResp.state == 100 )
				{
					N5SceneManager.Static.MessageBox( N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE),  N5Data.Static.GetString(20021), 
					(inResult)=>
					{
						Application.Quit();
					});
				}
			});
		}

		// Marks the update as pending and not yet successful; the callbacks above overwrite both
		// flags when the reply arrives.
		onRequestUpdate = true;
		onRequestUpdateSuccess = false;
	}
	//---------------------------------------------------------------------------------------------------------
	public void RequestSelect()
	{
		if( userInfoReceived != null )
		{
			Connect.Instance.SelectUser( userInfoReceived.UserIdx,
			(inInfo) =>
			{
				// A select replaces the record and folds DailyCount into 1 to 31 as OnAuthSuccess
				// does. It then rewrites the local save from the record and applies the record's
				// deltas.
				userInfoReceived = new UserInfo( inInfo );
				if( userInfoReceived.DailyCount > 0 )
				{
					userInfoReceived.DailyCount = ( userInfoReceived.DailyCount - 1 ) % 31 + 1;
				}
				
				OverwriteUserInfo( userInfoReceived );
				ApplyUserDataDelta( userInfoReceived );
				LsEventListener.Broadcast( "EVENT_REFRESH_UI" );
				
				Debug.LogWarning( "CallbackSuccessSelect - " + userInfoReceived.UserIdx );
				Debug.LogWarning( userInfoReceived.ToString() );

				onRequestSelectSuccess = true;
			},
			(inResp) =>
			{
				Debug.LogWarning( "CallbackFailSelect - " + inResp.state );
			});

			// Reset after the request is issued; the success callback sets it when the reply
			// arrives.
			onRequestSelectSuccess = false;
		}
	}
	//---------------------------------------------------------------------------------------------------------
	public void RequestSelectDelta()
	{
		if( userInfoReceived != null )
		{
			Connect.Instance.SelectUser( userInfoReceived.UserIdx,
			(inInfo) =>
			{
				// Unlike RequestSelect, only the deltas are applied here; the local save keys are
				// not overwritten from the record.
				userInfoReceived = new UserInfo( inInfo );
				// Latch: once a positive DeltaGem is seen it stays true until
				// CoroutineVerifyPayResultIOS resets it.
				if( checkedUpdateDeltaGem == false )
				{
					checkedUpdateDeltaGem = ( userInfoReceived.DeltaGem > 0 );
				}
				ApplyUserDataDelta( userInfoReceived );
				LsEventListener.Broadcast( "EVENT_REFRESH_UI" );

				onRequestSelectDeltaSuccess = true;
				onRequestSelectDeltaFinished = true;
				
				Debug.LogWarning( "RequestUpdateDelta - " + userInfoReceived.UserIdx );
				Debug.LogWarning( userInfoReceived.ToString() );
			},
			(inResp) =>
			{
				onRequestSelectDeltaFinished = true;
				Debug.LogWarning( "RequestUpdateDelta - " + inResp.state );
			});

			// Cleared after the request goes out; CoroutineVerifyPayResult polls this flag.
			onRequestSelectDeltaSuccess = false;
		}
	}
	//---------------------------------------------------------------------------------------------------------
	public IEnumerator CoroutineRequestUpdate()
	{
		// auth server is not ready
		if( doneGameServerAuth == false )
		{
			// Runs the channel auth flow and waits for it to finish before the flag is checked
			// again.
			yield return StartCoroutine(N5ChannelInterface.Static.CoroutineAuth());
		}

		if( doneGameServerAuth == true )
		{
			// Uploads only when auth succeeded; otherwise the coroutine ends without a request.
			RequestUpdateToServer();
		}

		yield return null;
	}
	//---------------------------------------------------------------------------------------------------------
	public void UpdateScore( int waveRecord, int levelRecord, int attack )
	{
		// Ranking updates need auth, a reachable network and a known user index; if any is missing
		// the method returns without a message.
		if( doneGameServerAuth == false )
			return;

		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;

		if( string.IsNullOrEmpty( userIdxRecent ) == true)
			return;

		// The server call takes level before wave, the reverse order of this method's first two
		// parameters.
		Connect.Instance.UpdateRanking( userIdxRecent, levelRecord.ToString(), waveRecord.ToString(), attack.ToString(),
			(inResp) =>
		{
			Debug.LogWarning( "CallbackScoreSuccess - " + inResp.ToString() );
		},
			(inResp) =>
		{
			Debug.LogWarning( "CallbackScoreFail - " + inResp.ToString() );
		});
	}
	//---------------------------------------------------------------------------------------------------------
	public void SelectScoreLevel()
	{
		if( doneGameServerAuth == false )
			return;

		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;

		// Results are only logged, one line per ranking entry.
		Connect.Instance.SelectRankingLevel( userIdxRecent,
		(inResp) =>
		{
			Debug.LogWarning( "CallbackSelectLevelSuccess - " + inResp.ToString() );

			foreach( RankingInfo info in inResp )
			{
				Debug.Log( "USER-" + info.UserIdx + " RANK-" + info.Rank + " LEVEL-" + info.Level + " STAGE-" + info.Stage );
			}
		},
		(inResp) =>
		{
			Debug.LogWarning( "CallbackSelectLevelFail - " + inResp.ToString() );
		});
	}
	//---------------------------------------------------------------------------------------------------------
	public void SelectScoreStage()
	{
		if( doneGameServerAuth == false )
			return;

		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;

		Connect.Instance.SelectRankingStage( userIdxRecent,
		(inResp) =>
		{
			Debug.LogWarning( "CallbackSelectStageSuccess - " + inResp.ToString() );

			foreach( RankingInfo info in inResp )
			{
				Debug.Log( "USER-" + info.UserIdx + " RANK-" + info.Rank + " LEVEL-" + info.Level + " STAGE-" + info.Stage );
			}
		},
		(inResp) =>
		{
			Debug.LogWarning( "CallbackSelectStageFail - " + inResp.ToString() );
		});
	}
	//---------------------------------------------------------------------------------------------------------
	public IEnumerator CoroutineBuyStoreGem( int inSlot )
	{
		// The wait mask raised here is lowered by the purchase callbacks, or by the else branch
		// when the upload did not succeed.
		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { true, string.Empty } );
		
		StartCoroutine( CoroutineRequestUpdate() );
		Debug.LogWarning( "1 : request update" );
		
		// Waits at most five seconds of real time for the upload reply; after a timeout
		// onRequestUpdateSuccess is still false and no purchase is made.
		var timeStart = Time.realtimeSinceStartup;
		while( onRequestUpdate == true && Time.realtimeSinceStartup - timeStart < 5.0f )
		{
			yield return null;
		}

		if( onRequestUpdateSuccess )
		{
			ProductInfo[] arrayProductInfo	= Static.GetProductInfo();
			// inSlot indexes the cached product array from RequestProductInfo, so that request
			// must have succeeded first.
			Static.recentPayProductInfo		= arrayProductInfo[inSlot];
			
			Debug.LogWarning( "2 : purchase item" );
			Connect.Instance.PurchaseItem( userIdxRecent,  Static.recentPayProductInfo.ProductDesc, 
				(response) =>
				{
					if( Static.recentPayProductInfo != null )
					{
						// The server returns the new order id in response.data, and that id is
						// passed to the payment start below.
						orderIdRecent	= response.data;
						
						Debug.LogWarning( "3 : purchase item success - " + orderIdRecent );
						
						// Amount is truncated to an int for the coin count while TotalFee is
						// passed as the price; both reach the channel payment as strings.
						int coin		= (int)Static.recentPayProductInfo.Amount;
						float cashVal	= Static.recentPayProductInfo.TotalFee;

						TrackingIO.Instance.setryzfStart( orderIdRecent, N5ChannelInterface.Static.GetPayMethod(), "CNY", cashVal );
						N5ChannelInterface.Static.LocalPay( orderIdRecent, Static.recentPayProductInfo.ProductIdx, 
						                                   Static.recentPayProductInfo.ProductDesc,
						                                   coin.ToString(), cashVal.ToString());
					}

					LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
				},
				(response) =>
				{
					Debug.LogWarning( "CallbackPurchaseItemFail - " + response.message + " " + response.remark );
					// A failed purchase request forgets the chosen product.
					Static.recentPayProductInfo = null;

					LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
				});
		}
		else
		{
			LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
		}

		yield return null;
	}
	//---------------------------------------------------------------------------------------------------------
	public IEnumerator CoroutineVerifyPayResult()
	{
		Debug.LogWarning( "6 : verify pay result" );

		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { true, string.Empty } );

		// Allows up to three attempts, each after 2.5 seconds of unscaled time, so about 7.5
		// seconds at most pass before the last request.
		int tryCount = 0;
		
		onRequestSelectDeltaSuccess = false;
		// Stops once a select-delta reply has succeeded; the mask is lowered after the loop
		// whether or not the last request has answered.
		while( onRequestSelectDeltaSuccess == false && tryCount < 3 )
		{
			var timeAccum = 0.0f;
			while( timeAccum < 2.5f )
			{
				timeAccum += Time.unscaledDeltaTime;
				yield return null;
			}
			
			Debug.LogWarning( "7 : verify pay result - " + ( ++tryCount ) );
			
			RequestSelectDelta();
		}

		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
	}
	//---------------------------------------------------------------------------------------------------------
	public IEnumerator CoroutineVerifyPayResultIOS()
	{
		Debug.LogWarning( "6 : verify pay result" );

		yield return null;

		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { true, string.Empty } );
		
		// Waits three seconds before the first poll.
		yield return StartCoroutine(N5Application.Static.CoroutineWaitTime(3.0f));

		int tryCount			= 0;
		checkedUpdateDeltaGem	= false;
		// Polls up to 15 times and waits for each reply, success or failure, before deciding. It
		// stops early once a select has brought a positive DeltaGem and otherwise waits two
		// seconds between attempts.
		while(tryCount < 15)
		{
			onRequestSelectDeltaFinished = false;

			RequestSelectDelta();
			while( onRequestSelectDeltaFinished == false )
			{
				yield return null;
			}

			yield return null;
			
			if(checkedUpdateDeltaGem == true)
				break;

			tryCount++;

			Debug.LogWarning( "7 : verify pay result - " + ( tryCount ) );
			yield return StartCoroutine(N5Application.Static.CoroutineWaitTime(2.0f));
		}

		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
	}
	//---------------------------------------------------------------------------------------------------------
	void RequestUpdateToServer()
	{
		// No upload without a network or completed auth; both checks return before the wait mask
		// is raised.
		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;

		if( Static.doneGameServerAuth == false )
			return;
		
		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { true, "WAITING SERVER..." } );

		#region DATA_COLLECT
		// These defaults apply when a save key holds the EMPTY sentinel: level 1, exp 0 and wave
		// 1, while gem and gold fall back to the N5Inven defaults.
		int princessLevel		= 1;
		long princessExp		= 0;

		int haveGem				= 0;
		long haveGold			= 0;

		int waveRecent			= 1;

		List<int> haveKnight	= new List<int>();
		List<int> haveReserve	= new List<int>();

		string tString;
		tString = GameSaveData.GetString("_PRINCESS_LEVEL", "EMPTY");
		if(tString != "EMPTY")
		{
			// Parsing throws on a stored value that is not numeric.
			princessLevel = int.Parse(tString);
		}

		tString = GameSaveData.GetString("_PRINCESS_EXP", "EMPTY");
		if(tString != "EMPTY")
		{
			princessExp = long.Parse(tString);
		}

		tString = GameSaveData.GetString("_HAVE_GEM", "EMPTY");
		if(tString != "EMPTY")
		{
			haveGem = int.Parse(tString);
		}
		else
		{
			haveGem = N5Inven.Static.gemDefault;
		}

		tString = GameSaveData.GetString("_GOLD_RECENT", "EMPTY");
		if(tString != "EMPTY")
		{
			haveGold = long.Parse(tString);
		}
		else
		{
			haveGold = N5Inven.Static.goldDefault;
		}

		tString = GameSaveData.GetString("_WAVE_RECENT", "EMPTY");
		if(tString != "EMPTY")
		{
			waveRecent = int.Parse(tString);
		}

		tString = GameSaveData.GetString("_HAVE_UNIT", "EMPTY");
		if(tString != "EMPTY")
		{
			// Unit lists are stored as ids, each followed by @#. Only pieces longer than one
			// character are parsed, which drops the empty piece after the final separator:
			// 101@#205@# yields [101, 205].
			string[] tArray = System.Text.RegularExpressions.Regex.Split(tString, "@#");
			haveKnight.Clear();
			foreach(string tParse in tArray)
			{
				if(tParse.Length > 1)
				{
					haveKnight.Add(int.Parse(tParse));
				}
			}
		}

		tString = GameSaveData.GetString("_HAVE_UNIT_RESERVE", "EMPTY");
		if(tString != "EMPTY")
		{
			string[] tArray = System.Text.RegularExpressions.Regex.Split(tString, "@#");
			haveReserve.Clear();
			foreach(string tParse in tArray)
			{
				if(tParse.Length > 1)
				{
					haveReserve.Add(int.Parse(tParse));
				}
			}
		}
		#endregion

		// SERVER TIME TEST & SAVE
		N5Application.Static.saveData.SaveTimeStamp();

		// The timestamp is saved and then read back, so the upload carries the stored time as
		// DateTime ticks.
		DateTime tTime = N5Application.Static.saveData.LoadTimeStamp();

		// SERVER UPDATE!!
		RequestUpdate( princessLevel, princessExp, haveGold, haveGem, waveRecent, haveKnight, haveReserve, tTime.Ticks );
	}
	//---------------------------------------------------------------------------------------------------------
	// local util private
	//---------------------------------------------------------------------------------------------------------
	IEnumerator CoroutineOnAuthDataReceive( UserInfo userInfo )
	{
		// RegistDate must parse as a long; a value of -1 is handled as a new server record.
		long recentServerTimeLong = long.Parse( userInfo.RegistDate );
		// The earlier index is kept so a switched account can be told from the same one; the new
		// index is stored before the branches run.
		string userIdxRecentOld	= userIdxRecent;
		
		userIdxRecent		= userInfo.UserIdx;
		doneGameServerAuth	= true;

		// 1.  new one
		if( recentServerTimeLong == -1 )
		{
			N5Application.Static.saveData.SaveTimeStamp();
			
			Debug.Log("userIdxRecentOld - " + userIdxRecentOld);
			// With a user index stored from an earlier run, the local save is overwritten from the
			// server record; on a device with none, the current local game is saved and reloaded
			// as it is.
			if( string.IsNullOrEmpty(userIdxRecentOld) == false )
			{
				OverwriteUserInfo( userInfo );
			}
			else
			{
				N5Application.Static.SaveGameRecent();
				N5Application.Static.Save();
				
				N5Application.Static.Load();
				N5Application.Static.LoadGameRecent();
			}

			ApplyUserDataDelta( userInfo );
			// The resulting local state is then uploaded to fill the server record.
			RequestUpdateToServer();
		}
		//  2. change other user
		else if( string.IsNullOrEmpty( userIdxRecentOld ) == false && userIdxRecentOld != userInfo.UserIdx )
		{
			// Reached when the stored index differs from the new one: the server record wins, the
			// time is stamped again and the merged state is uploaded.
			OverwriteUserInfo( userInfo );
			N5Application.Static.saveData.SaveTimeStamp();
			
			ApplyUserDataDelta( userInfo );
			RequestUpdateToServer();
		}
		//  3. normal
		else
		{
			// Same user as before: the server record overwrites the local save and the deltas are
			// applied, with no upload.
			OverwriteUserInfo( userInfo );
			ApplyUserDataDelta( userInfo );

		}

		waitGameServerAuth = false;
		doneGameServerAuth = true;

		// Persisted so the next Awake can compare against it.
		PlayerPrefs.SetString("_USER_IDX_RECENT", userIdxRecent);

		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", new object[] { false, string.Empty } );
		LsEventListener.Broadcast( "EVENT_REFRESH_UI" );

		yield return null;
	}
	//---------------------------------------------------------------------------------------------------------
	void OverwriteUserInfo( UserInfo userInfo )
	{
		// Unit ids are written each followed by @#, the format RequestUpdateToServer splits on. An
		// empty list stores the default knight id with no separator, and an empty reserve stores
		// an empty string.
		GameSaveData.SetString("_WAVE_RECENT", userInfo.RecentWave.ToString());
		
		string tString = string.Empty;
		if( userInfo.HaveKnight != null && userInfo.HaveKnight.Length > 0 )
		{
			foreach(var iter in userInfo.HaveKnight)
			{
				tString += iter.ToString();
				tString += "@#";
			}

			GameSaveData.SetString("_HAVE_UNIT", tString);
		}
		else
		{
			GameSaveData.SetString("_HAVE_UNIT", N5Config.Static.defaultKnightId.ToString());
		}

		tString = string.Empty;
		if( userInfo.HaveKnightReserve != null && userInfo.HaveKnightReserve.Length > 0 )
		{
			foreach(var iter in userInfo.HaveKnightReserve)
			{
				tString += iter.ToString();
				tString += "@#";
			}
			
			GameSaveData.SetString("_HAVE_UNIT_RESERVE", tString);
		}
		else
		{
			GameSaveData.SetString("_HAVE_UNIT_RESERVE", string.Empty);
		}

		GameSaveData.SetString("_PRINCESS_LEVEL", userInfo.Level.ToString());
		GameSaveData.SetString("_PRINCESS_EXP", userInfo.Exp.ToString());
		GameSaveData.SetString("_GOLD_RECENT", userInfo.Gold.ToString());
		GameSaveData.SetString("_HAVE_GEM", userInfo.Gem.ToString());
		
		// Flushes PlayerPrefs, then reloads the application state so the in-memory game picks up
		// the new keys.
		PlayerPrefs.Save();
		
		N5Application.Static.Load();
		N5Application.Static.LoadGameRecent();
	}
	//---------------------------------------------------------------------------------------------------------
	void ApplyUserDataDelta( UserInfo userInfo )
	{
		Debug.Log("ApplyUserDataDelta - " + userInfo.ToString());
		// Deltas are broadcast first so a listening UI can add them with an effect; they are added
		// to the inventory directly only when no listener is registered.
		if( userInfo.DeltaGem > 0 )
		{
			LsEventListener.Broadcast("EVENT_ADD_INVEN_WITH_EFFECT", new object[]{Reward_Type.GEM, userInfo.DeltaGem});
			bool isExist = LsEventListener.IsThereMethod("EVENT_ADD_INVEN_WITH_EFFECT");
			if(isExist == false)
			{
				N5Inven.Static.haveGem += userInfo.DeltaGem;
			}
		}

		if( userInfo.DeltaGold > 0 )
		{
			// The broadcast passes the gold delta truncated to int, while the direct path adds the
			// full long value.
			LsEventListener.Broadcast("EVENT_ADD_INVEN_WITH_EFFECT", new object[]{Reward_Type.GOLD, (int)userInfo.DeltaGold});
			bool isExist = LsEventListener.IsThereMethod("EVENT_ADD_INVEN_WITH_EFFECT");
			if(isExist == false)
			{
				N5Inven.Static.haveGold += userInfo.DeltaGold;
			}
		}

		if( userInfo.DeltaHaveKnight != null && userInfo.DeltaHaveKnight.Length > 0 )
		{
			foreach( int id in userInfo.DeltaHaveKnight )
			{
				// Delta knights go into the reserve.
				N5Inven.Static.AddUnitReserveDirect(id);
			}
		}

		bool refreshSafe = false;
		// Set values overwrite rather than add, and they are zeroed on the record so applying the
		// same record again does not repeat them.
		if( userInfo.SetExp > 0 )
		{
			N5Inven.Static.princessExp = userInfo.SetExp;
			userInfo.SetExp = 0;

			refreshSafe = true;
		}

		if( userInfo.SetLevel > 0 )
		{
			N5Inven.Static.princessLevel = userInfo.SetLevel;
			userInfo.SetLevel = 0;

			refreshSafe = true;
		}

		if( userInfo.SetRecentWave > 0 )
		{
			N5Inven.Static.waveRecent = userInfo.SetRecentWave;
			userInfo.SetRecentWave = 0;

			refreshSafe = true;
		}

		// Saves and reloads the recent game on every call, even with no delta; the UI refresh
		// below follows only an overwrite.
		N5Application.Static.Save();
		N5Application.Static.SaveGameRecent();
		N5Application.Static.LoadGameRecent();

		if( refreshSafe == true )
			LsEventListener.Broadcast( "EVENT_REFRESH_UI" );
	}
	//---------------------------------------------------------------------------------------------------------
}
