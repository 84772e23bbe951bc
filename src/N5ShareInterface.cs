/*
 * Wraps the ShareSDK component on the same GameObject so the rest of the game can share an image
 * through the singleton in Static. Start looks up the SDK and routes its authorization, share,
 * user info, friend list and follow results to this class's handlers, which mostly log the
 * outcome. ShareImage builds image content, adds text and a link only for Sina Weibo, sends it,
 * and reports the share to the channel layer right away. Only a successful share result is passed
 * on to the game, as the EVENT_SHARING_SUCCESS broadcast.
 */
using UnityEngine;
using System;
using System.Collections;
using cn.sharesdk.unity3d;

public class N5ShareInterface : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the most recently awoken instance, so other classes can call ShareImage
	/// without a reference.
	/// </summary>
	public static N5ShareInterface Static = null;

	/// <summary>
	/// Assigned only in Start, so ShareImage depends on Start having run on this object first.
	/// </summary>
	ShareSDK ssdk;

	/// <summary>
	/// Sends the image at imagePath to the given platform; any platform other than Sina Weibo gets
	/// the image alone.
	/// </summary>
	public void ShareImage(string imagePath, PlatformType inType)
	{
		ShareContent outContent = new ShareContent();
		outContent.SetImagePath(imagePath);
		outContent.SetShareType(ContentType.Image);

		if (PlatformType.SinaWeibo == inType)
		{
			// Random.Range with integer bounds excludes the upper bound, so the text is string
			// 20027 or 20028, each picked about half the time.
			outContent.SetText(
				N5Data.Static.GetString(20027 + UnityEngine.Random.Range(0, 2)));
			
			outContent.SetUrl("http://mbh.share.example/m/home.html?t=1");
		}

		ssdk.ShareContent(inType, outContent);

		// Reported as soon as the request is handed to the SDK, before OnShareResultHandler learns
		// whether the share succeeded, failed or was cancelled.
		N5ChannelInterface.Static.PostData("share", "ok");
		
	}
	
	// Use this for initialization
	void Awake()
	{
		Static = this;
	}

	void Start()
	{
		ssdk = gameObject.GetComponent<ShareSDK>();
		ssdk.authHandler = OnAuthResultHandler;
		ssdk.shareHandler = OnShareResultHandler;
		ssdk.showUserHandler = OnGetUserInfoResultHandler;
		ssdk.getFriendsHandler = OnGetFriendsResultHandler;
		ssdk.followFriendHandler = OnFollowFriendResultHandler;
	}

	/// <summary>
	/// 授权回调
	/// </summary>
	/// <param name="reqID">请求ID</param>
	/// <param name="state">回复状态</param>
	/// <param name="type">平台类型</param>
	/// <param name="result">成功回复时返回的数据或错误回复时返回的错误信息对象，错误信息对象的结构为 Hashtable{"error_code":int,"error_msg":string}</param>
	void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		if (state == ResponseState.Success)
		{
			Debug.Log("authorize success !Platform :" + type);
		}
		else if (state == ResponseState.Fail)
		{
			// On failure the result table is read for its "stack" and "msg" entries.
			print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == ResponseState.Cancel)
		{
			print("cancel !");
		}
	}
	
	/// <summary>
	/// 个人信息更新回调
	/// </summary>
	/// <param name="reqID">请求ID</param>
	/// <param name="state">回复状态</param>
	/// <param name="type">平台类型</param>
	/// <param name="result">成功回复时返回的数据或错误回复时返回的错误信息对象，错误信息对象的结构为 Hashtable{"error_code":int,"error_msg":string}</param>
	void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		if (state == ResponseState.Success)
		{
			print("get user info result :");
			print(MiniJSON.jsonEncode(result));
			// Always logs the QQ authorization info, whatever platform the user info came from.
			print("AuthInfo:" + MiniJSON.jsonEncode(ssdk.GetAuthInfo(PlatformType.QQ)));
			print("Get userInfo success !Platform :" + type);
		}
		else if (state == ResponseState.Fail)
		{
			print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == ResponseState.Cancel)
		{
			print("cancel !");
		}
	}

	/// <summary>
	/// 统一的分享结果回调
	/// </summary>
	/// <param name="reqID">请求ID</param>
	/// <param name="state">回复状态</param>
	/// <param name="type">平台类型</param>
	/// <param name="result">成功回复时返回的数据或错误回复时返回的错误信息对象，错误信息对象的结构为 Hashtable{"error_code":int,"error_msg":string}</param>
	void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		// Logged for every state, before the state is checked.
		Debug.Log("OnShareResultHandler - " + state.ToString());
		
		if (state == ResponseState.Success)
		{
			// The only handler that notifies the rest of the game; every other branch here just
			// logs.
			LsEventListener.Broadcast("EVENT_SHARING_SUCCESS");

			print("share successfully - share result :");
			print(MiniJSON.jsonEncode(result));
		}
		else if (state == ResponseState.Fail)
		{
			print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == ResponseState.Cancel)
		{
			print("cancel !");
		}
	}

	/// <summary>
	/// 好友列表获取回调
	/// </summary>
	/// <param name="reqID">请求ID</param>
	/// <param name="state">回复状态</param>
	/// <param name="type">平台类型</param>
	/// <param name="result">成功回复时返回的数据或错误回复时返回的错误信息对象，错误信息对象的结构为 Hashtable{"error_code":int,"error_msg":string}</param>
	void OnGetFriendsResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		if (state == ResponseState.Success)
		{
			print("get friend list result :");
			print (MiniJSON.jsonEncode(result));
		}
		else if (state == ResponseState.Fail)
		{
			print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == ResponseState.Cancel)
		{
			print("cancel !");
		}
	}

	/// <summary>
	/// 关注好友回调
	/// </summary>
	/// <param name="reqID">请求ID</param>
	/// <param name="state">回复状态</param>
	/// <param name="type">平台类型</param>
	/// <param name="result">成功回复时返回的数据或错误回复时返回的错误信息对象，错误信息对象的结构为 Hashtable{"error_code":int,"error_msg":string}</param>
	void OnFollowFriendResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		if (state == ResponseState.Success)
		{
			print("Follow friend successfully !");
		}
		else if (state == ResponseState.Fail)
		{
			print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == ResponseState.Cancel)
		{
			print("cancel !");
		}
	}
}
