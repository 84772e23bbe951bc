using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using RalreVio;

public class N5ChannelInterface : MonoBehaviour 
{
	public static N5ChannelInterface Static = null;
	
	[HideInInspector]
	public bool doneChannelAuth = false;
	
	[HideInInspector]
	public bool onWaitResponse = false;
	
	bool onAuthChannel = false;
	
	public Dictionary<string , object> dicUserInfo = new Dictionary<string , object>();
	
	[DllImport("__Internal", EntryPoint = "Pay")]
	private static extern void Pay(string inAmount, string inArea, string inAreaName, string inProductIdx, string inProductDesc, float inTotalFee, string inOrderID, string inPID, string inLevel);
	
	//-----------------------------------------------------
	// QUICK_SDK
	//-----------------------------------------------------
	quicksdk.UserInfo recentQuickInfo = default(quicksdk.UserInfo);
	
	[HideInInspector]
	public string productCode_QUICK = string.Empty;
	 
	[HideInInspector]
	public int channelType_QUICK = -1;
	
	//-----------------------------------------------------
	// AWAKE
	//-----------------------------------------------------
	void Awake()
	{
		Static = this;
		doneChannelAuth = false;
		onWaitResponse = false;
	}
	
	//-----------------------------------------------------
	// ON_DESTROY
	//-----------------------------------------------------
	void OnDestroy()
	{
		Static = null;
	}
	
	//-----------------------------------------------------
	// GET_CHANNEL_NAME
	//-----------------------------------------------------
	public string GetChannelName()
	{
		string channelName = "Unknown";
		#if (UNITY_ANDROID) && !(UNION_SDK)
			channelName = "Mellevik_Android";
		#endif

		return channelName;
	}

    //-----------------------------------------------------
    // GET_PAY_METHOD
    //-----------------------------------------------------
    public string GetPayMethod()
    {
        string payMethod = "Unknown";
#if (UNITY_ANDROID) && !(UNION_SDK)
        payMethod = "Mellevik_Android";
#endif

        return payMethod;
    }

    //-----------------------------------------------------
    // UNION_SDK
    //-----------------------------------------------------

    // permission ---
    public void RequestOverlayPermission()
    {
        CallSDKApi("RequestPermissionOverlayWindow");
    }

    // 显示浮标, 只有在游戏界面才调用， 游戏界面显示， 开始游戏界面不显示
    public void ShowFloating()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("runOnUiThread", new AndroidJavaRunnable(RunOnUiThread_ShowFloating));
            }
        }
    }

    public void HideFloating()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("runOnUiThread", new AndroidJavaRunnable(RunOnUiThread_HideFloating));
            }
        }
    }

    public bool IsEnableOverlayPermission()
    {
        return CallSDKApiReturnType<bool>("IsEnableOverlayPermission");
    }

    void RunOnUiThread_ShowFloating()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ShowFloating");
            }
        }
    }

    void RunOnUiThread_HideFloating()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("HideFloating");
            }
        }
    }

    void RunOnUiThread_Initialize()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("Initialize");
            }
        }
    }

	//-----------------------------------------------------
	// COROUTINE_AUTH - Auth to Channel Sdk
	//-----------------------------------------------------
	public IEnumerator CoroutineAuth()
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield break;
        }

		onAuthChannel = true;
		
		Initialize();
		
		yield return StartCoroutine(N5Application.Static.CoroutineWaitTime(0.1f));
		
		Login();
		
		Debug.LogWarning("Auth step - " + 1);
		
		while(onWaitResponse)
		{
			yield return null;	
		}
		
		Debug.LogWarning("Auth step - " + 2);
		
		onAuthChannel = false;
		
		if(!doneChannelAuth)
		{
			yield break;	
		}
		
		yield return StartCoroutine(N5Application.Static.CoroutineWaitTime(0.5f));
		
		yield return StartCoroutine("CoroutineAuthCP");
	}
	
	//-----------------------------------------------------
	// COROUTINE_AUTH - Auth to Cp
	//-----------------------------------------------------
	public IEnumerator CoroutineAuthCP()
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield break;
        }

		yield return StartCoroutine(N5Application.Static.CoroutineWaitTime(0.5f));
		
		LoginCP();		
		
		Debug.LogWarning("CoroutineAuthCP step - " + 1);
		
		while(N5GameServerIf.Static.waitGameServerAuth)
		{
			yield return null;	
		}
		
		Debug.LogWarning("CoroutineAuthCP step - " + 2);
		
		if(N5GameServerIf.Static.doneGameServerAuth && string.IsNullOrEmpty(N5GameServerIf.Static.userInfoReceived.NickName))
		{
			N5GameServerIf.Static.canvasNickname.SetActive(true);
		}
		
		Debug.LogWarning("CoroutineAuthCP step - " + 3);
		
		while(N5GameServerIf.Static.canvasNickname.activeSelf)
		{
			yield return null;	
		}
		
		Debug.LogWarning("CoroutineAuthCP step - " + 4);
		
		if(N5GameServerIf.Static.doneGameServerAuth)
		{
			RoleLoginData(N5GameServerIf.Static.userInfoReceived.UserIdx , N5GameServerIf.Static.userInfoReceived.NickName , N5GameServerIf.Static.userInfoReceived.Level.ToString());
			Debug.LogWarning("CoroutineAuthCP step - " + 4 + " - RoleLoginData");
		}
		
		Debug.LogWarning("CoroutineAuthCP step - " + 5);
		
		yield return null;		
	}
	
	//-----------------------------------------------------
	// LOGIN_CP - 게임서버 유저 인증
	//-----------------------------------------------------
	void LoginCP()
	{
		string timestamp = CallSDKApiReturnType<string>("GetTimeStamp");
		
		bool isQuick = dicUserInfo.ContainsKey("mode") && (dicUserInfo["mode"] as string) == "3" ? true : false;
		
		N5GameServerIf.Static.AuthUser(
			N5Config.MakeDecimalVersion(N5Config.Static.clientVersion),
			dicUserInfo["deviceInfo"] as string,
			dicUserInfo["deviceuuid"] as string,
			"GetInfo", 
			"" ,	
			dicUserInfo["systemInfo"] as string ,
			dicUserInfo["osVersion"] as string ,  
			long.Parse(timestamp) , 
			dicUserInfo["token"] as string
			);

		bool isFirstInstall = PlayerPrefs.GetInt("_INSTALLED_ALREADY" , -1) == -1 ? true : false; // -1 = Not Exist
		PlayerPrefs.SetInt("_INSTALLED_ALREADY" , 1);
		
		if(isFirstInstall)
		{
			ActivationData();
		}
	}
	
	//-----------------------------------------------------
	// INITIALIZE
	//-----------------------------------------------------
	void Initialize()
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			return;	
		}

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("runOnUiThread", new AndroidJavaRunnable(RunOnUiThread_Initialize));
			}
		}
	}

	//-----------------------------------------------------
	// LOGIN
	//-----------------------------------------------------
	void Login()
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			return;	
		}

		onWaitResponse = true;
		
		CallSDKApi("Login");
	}
	
	//-----------------------------------------------------
	// LOGOUT
	//-----------------------------------------------------
	public void Logout()
	{
		Debug.LogWarning ("Logout");
		
		doneChannelAuth	= false;
		onWaitResponse = false;
		
		CallSDKApi("Logout");
	}
	
	//-----------------------------------------------------
	// SHARE_WC
	//-----------------------------------------------------
	public void ShareWC(string imageURL)
	{
		Debug.LogWarning("ShareWC() - "+imageURL);
		CallSDKApi("ShareWC" , imageURL);
	}
	
	//-----------------------------------------------------
	// LOCAL_PAY
	//-----------------------------------------------------
	public void LocalPay(string orderId , string productIdx , string productdesc , string amount , string totalFee)
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
		Debug.LogWarning( "4 : local pay - total fee - " + totalFee );
		
		CallSDKApi("LocalPay" , 
			dicUserInfo["account"] as string , // account
			orderId ,  // orderID
			N5Config.constAreaId ,  // areaid
			"AREA1" ,  // areaname
			productdesc ,  // productidx - 레전더리완드 , 레전더리방패
			amount ,  // amount
			totalFee ,  // totalFee - Rial
			"reserved1" ,  // reserved1
			"reserved1"  // reserved2
			);
	}
	
	//-----------------------------------------------------
	// LOCAL_PAY
	//-----------------------------------------------------
	public void LocalPay_QUICK(string orderId , string productDesc , string productExplain , int amount , double totalFee , string createTime)
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
		Debug.LogWarning( "4 : local pay quick" );
		
		N5QuickListener.Static.onPay( productDesc ,
				productDesc ,
				productExplain ,
				amount ,
				totalFee ,
				orderId ,
				N5Config.constAreaId ,
				N5Config.constAreaName ,
				createTime );
	}
	
	//-----------------------------------------------------
	// ACTIVATION_DATA
	//-----------------------------------------------------
	void ActivationData()
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			return;	
		}
		
		CallSDKApi("ActivationData");
	}
	
	//-----------------------------------------------------
	// POST_DATA
	//-----------------------------------------------------
	public void PostData(string dKey , string dValue)
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			return;	
		}
		
		CallSDKApi("PostData" , N5Config.constAreaId , dKey , dValue);
	}
	
	//-----------------------------------------------------
	// NEWCOMER_DATA
	//-----------------------------------------------------
	public void NewcomerData()
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			return;	
		}
		
		CallSDKApi("NewcomerData" , N5Config.constAreaId);
	}
	
	//-----------------------------------------------------
	// ROLE_CREATE_DATA
	//-----------------------------------------------------
	public void RoleCreateData(string account , string nickName , string playerLevel)
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
		CallSDKApi("RoleCreateData" , 
			account , 
			nickName , 
			N5Config.constAreaId  ,
			playerLevel
			);
		
		TrackingIO.Instance.register(account);
	}
	
	//-----------------------------------------------------
	// ROLE_LOGIN_DATA
	//-----------------------------------------------------
	public void RoleLoginData(string account , string nickName , string playerLevel)
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
		CallSDKApi("RoleLoginData" , 
			account , 
			nickName , 
			N5Config.constAreaId  ,
			playerLevel
			);
		
		TrackingIO.Instance.login(account);
	}
	
	//-----------------------------------------------------
	// POST_PAY_DATA
	//-----------------------------------------------------
	public void PostPayData(string account , string nickName , string playerLevel , string amount , string preAmount , string lastAmount , string fee , string orderId)
	{
		if(doneChannelAuth == false)
		{
			return;	
		}
		
		CallSDKApi("PostPayData" , 
			account , 
			nickName , 
			N5Config.constAreaId  ,
			playerLevel  ,
			amount , // 페이해서 가지려는량
			preAmount , // 페이 이전 보유 전날관
			lastAmount , // 페이 이후 보유량 - 페이 이전 보유량 + 해서 가지려는 량
			fee , // 결제비용 - 실제 돈 - (TotalFee)
			orderId //orderId
			);
		
		TrackingIO.Instance.setryzf(
			N5GameServerIf.Static.orderIdRecent ,
			Static.GetPayMethod() ,
			"CNY" ,
			N5GameServerIf.Static.recentPayProductInfo.TotalFee
			);
	}
	
	#region QUICK CALLBACK
	public void OnLoginSuccess_QUICK(quicksdk.UserInfo inInfo)
	{
		doneChannelAuth = true;
		onWaitResponse = false;
        
		recentQuickInfo = inInfo;
		
		Debug.LogWarning("OnLoginSuccess_QUICK - uid: "
			 + inInfo.uid
			 + " ,username: "
			 + inInfo.userName
			 + ", msg: "
			 + inInfo.errMsg
			 );
		
		// Channel Type
		channelType_QUICK = quicksdk.QuickSDKImp.getInstance().channelType();
		Debug.LogWarning("channelType - " + channelType_QUICK + " Name - " + quicksdk.QuickSDKImp.getInstance().channelName());
		
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				productCode_QUICK = jo.Call<string>("getProductCode");
				
				Debug.LogWarning("productCode_QUICK - " + productCode_QUICK);
			}
		}
		
		if(onAuthChannel == false)
		{
			StartCoroutine(CoroutineAuthCP());	
		}
	}
	
	public void OnSwitchAccountSuccess_QUICK(quicksdk.UserInfo inInfo)
	{
		doneChannelAuth = true;
		onWaitResponse = false;
        
		recentQuickInfo = inInfo;
		
		Debug.LogWarning("OnSwitchAccountSuccess_QUICK - uid: "
			 + inInfo.uid
			 + " ,username: "
			 + inInfo.userName
			 + ", msg: "
			 + inInfo.errMsg
			 );
		
		// Channel Type
		channelType_QUICK = quicksdk.QuickSDKImp.getInstance().channelType();
		Debug.LogWarning("channelType - " + channelType_QUICK + " Name - " + quicksdk.QuickSDKImp.getInstance().channelName());
	}
	
	public void OnLoginFailed_QUICK(quicksdk.ErrorMsg inError)
	{
		Debug.LogWarning("OnLoginFailed_QUICK - msg: "
			+ inError.errMsg);
		
		doneChannelAuth = false;
		onWaitResponse = false;
		
		N5GameServerIf.Static.doneGameServerAuth = false;
	}
	 
	public void OnLogoutSuccess_QUICK()
	{
		Debug.LogWarning("OnLogoutSuccess_QUICK");

		doneChannelAuth = false;
		onWaitResponse = false;
		
		N5GameServerIf.Static.doneGameServerAuth = false;
	}
	
	public void OnPaySuccess_QUICK(quicksdk.PayResult payResult)
	{
		UserInfo userInfo = N5GameServerIf.Static.userInfoReceived;
		
		int sendGem = (int)(N5GameServerIf.Static.recentPayProductInfo.Amount) + (int)(N5GameServerIf.Static.recentPayProductInfo.AmountExtra);
		
		PostPayData(
			userInfo.UserIdx , 
			userInfo.NickName ,
			userInfo.Level.ToString() , 
			sendGem.ToString() , 
			N5Inven.Static.haveGem.ToString()  ,
			(N5Inven.Static.haveGem + sendGem).ToString() ,
			N5GameServerIf.Static.recentPayProductInfo.TotalFee.ToString() ,
			N5GameServerIf.Static.orderIdRecent
		);
		
		Debug.LogWarning( "4 : OnPaySuccess_QUICK success" );
		
		LsEventListener.Broadcast("EVENT_BUY_PRODUCT_RESULT" , true);
		
		Debug.LogWarning("OnPaySuccess_QUICK - orderId: "
			+ payResult.orderId 
			+ ", cpOrderId: "
			+ payResult.cpOrderId
			+ " ,extraParam: "
			+ payResult.extraParam);
	}
	
	public void OnPayCancel_QUICK(quicksdk.PayResult payResult)
	{
		Debug.LogWarning("OnPayCancel_QUICK - orderId: "
			+ payResult.orderId 
			+ ", cpOrderId: "
			+ payResult.cpOrderId
			+ " ,extraParam: "
			+ payResult.extraParam);
		
		LsEventListener.Broadcast("EVENT_BUY_PRODUCT_RESULT" , false);
	}
	
	public void OnPayFailed_QUICK(quicksdk.PayResult payResult)
	{
		Debug.LogWarning("OnPayFailed_QUICK - orderId: "
			+ payResult.orderId 
			+ ", cpOrderId: "
			+ payResult.cpOrderId
			+ " ,extraParam: "
			+ payResult.extraParam);
		
		LsEventListener.Broadcast("EVENT_BUY_PRODUCT_RESULT" , false);
	}
	
	public void OnExitSuccess_QUICK()
	{
		Debug.LogWarning("OnExitSuccess_QUICK");
	}
	#endregion
	
	#region ANDROID CALLBACK
	public void MessageAndroid_OnLoginSuccess(string inParam)
	{
		Debug.LogWarning("MessageAndroid_OnLoginSuccess - " + Time.realtimeSinceStartup);

		string devInfo = GetSDKValue("deviceInfo");
		string sysInfo = GetSDKValue("systemInfo");
		string osInfo = GetSDKValue("osVersion");
		
		dicUserInfo.Clear();
		dicUserInfo = MiniJson.Deserialize(inParam) as Dictionary<string , object>;

		dicUserInfo.Add("deviceInfo" , devInfo);
		dicUserInfo.Add("systemInfo" , sysInfo);
		dicUserInfo.Add("osVersion"  , osInfo);
		
		doneChannelAuth = true;
		onWaitResponse = false;
		
		if(onAuthChannel == false)
		{
			StartCoroutine(CoroutineAuthCP());	
		}
	}
	
	public void MessageAndroid_OnLoginFail(string inParam)
	{
		Debug.LogWarning("MessageAndroid_OnLoginFail - " + inParam);

		doneChannelAuth = false;
		onWaitResponse = false;
		
		N5GameServerIf.Static.doneGameServerAuth = false;
	}
	
	public void MessageAndroid_OnLoginCancel(string inParam)
	{
		Debug.LogWarning("MessageAndroid_OnLoginCancel");

		doneChannelAuth = false;
		onWaitResponse = false;
		
		N5GameServerIf.Static.doneGameServerAuth = false;
	}

	public void MessageAndroid_OnLogOut(string inParam)
	{
		Debug.LogWarning("MessageAndroid_OnLogOut - " + Time.realtimeSinceStartup);

		doneChannelAuth = false;
		onWaitResponse = false;
		
		N5GameServerIf.Static.doneGameServerAuth = false;
	}
	
	#region PAY
	public void MessageAndroid_OnPaySuccess(string inParam)
	{
        UserInfo userInfo = N5GameServerIf.Static.userInfoReceived;
        int sendGem = (int)(N5GameServerIf.Static.recentPayProductInfo.Amount) + (int)(N5GameServerIf.Static.recentPayProductInfo.AmountExtra);
        
        PostPayData(
			userInfo.UserIdx , 
			userInfo.NickName ,
			userInfo.Level.ToString() , 
			sendGem.ToString() , 
			N5Inven.Static.haveGem.ToString()  ,
			(N5Inven.Static.haveGem + sendGem).ToString() ,
			N5GameServerIf.Static.recentPayProductInfo.TotalFee.ToString() ,
			N5GameServerIf.Static.orderIdRecent
		);
		
		Debug.LogWarning( "4 : local pay success" );
		
		LsEventListener.Broadcast("EVENT_BUY_PRODUCT_RESULT" , true);
	}
	 
	public void MessageAndroid_OnPayFinish(string inParam)
	{
		Debug.LogWarning( "5 : local pay finished" );
		
		Debug.LogWarning("MessageAndroid_OnPayFinish - " + inParam);
	}
	 
	public void MessageAndroid_OnPayFail(string inParam)
	{
		Debug.LogWarning("MessageAndroid_OnPayFail - " + inParam);
		
		LsEventListener.Broadcast("EVENT_BUY_PRODUCT_RESULT" , false);
	}
	
	public void MessageAndroid_OnPayCancel(string inParam)
	{
		Debug.LogWarning("MessageAndroid_OnPayCancel - " + inParam);
		
		LsEventListener.Broadcast("EVENT_BUY_PRODUCT_RESULT" , false);
	}
	#endregion
	#endregion
	
	#region UTIL
	public void CallSDKApi( string name , params object[] args)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call(name , args);
			}
		}
	}
	
	public T CallSDKApiReturnType<T>( string name , params object[] args)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				return jo.Call<T>(name , args);
			}
		}
	}
	
	public string GetSDKValue( string name)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				return jo.Get<string>(name);
			}
		}
	}
	
	public void setModelNativeIOS(string inParam)
	{
		dicUserInfo.Clear();
		
		dicUserInfo.Add("deviceInfo" , inParam); // devInfo
	}

	public void setUuidNativeIOS(string inParam)
	{
		dicUserInfo.Add("deviceuuid" , inParam);
	}

	public void setSystemNativeIOS(string inParam)
	{
		dicUserInfo.Add("systemInfo" , inParam); // sysInfo
	}

	public void setSysVersionNativeIOS(string inParam)
	{
		dicUserInfo.Add("osVersion"  , inParam); // osInfo
	}

	public void setTimeNativeIOS(string inParam)
	{
		dicUserInfo.Add("time"  , inParam); // time
	}
	
	public void setExpireNativeIOS(string inParam)
	{
		dicUserInfo.Add("expire"  , inParam);
	}
	
	public void setTokenNativeIOS(string inParam)
	{
		dicUserInfo.Add("token"  , inParam); // token
		
		Debug.LogWarning("deviceInfo" + dicUserInfo["deviceInfo"] + "deviceuuid" + dicUserInfo["deviceuuid"] + "systemInfo" + dicUserInfo["systemInfo"] + "osVersion"  + dicUserInfo["osVersion"] );
		
		doneChannelAuth = true;
		onWaitResponse = false;
		
		if(onAuthChannel == false)
		{
			StartCoroutine(CoroutineAuthCP());	
		}
	}

	public void logoutNativeIOS(string inParam)
	{
		Debug.LogWarning("logoutNativeIOS");

		doneChannelAuth = false;
		onWaitResponse = false;
		
		N5GameServerIf.Static.doneGameServerAuth = false;
	}
	
	public void resultPay(string inParam)
	{
		Debug.LogWarning("resultPay - " + inParam);
		if (inParam == "success")
		{
		}
		if (inParam == "fail")
		{
			N5GameServerIf.Static.checkedUpdateDeltaGem = true;
		}
		if (inParam == "cancel")
		{
			N5GameServerIf.Static.checkedUpdateDeltaGem = true;
		}
	}
	#endregion
}
