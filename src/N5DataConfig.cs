using System.Collections;

using UnityEngine;

public class N5DataConfig : XMLParserIf
{
	public bool isTestMode = false;

	//버전확인
	public string version;
	public int versionINT;

	//팝업
	public bool isActivePopup = false;
	public string popupImageURL;
	public string eventTargetURL;
	public string eventFbTargetURL;

	//크로스
	public bool isActiveCross = false;
	public string crossImageURL;
	public string crossTargetURL;

	public string crossImageURL_IOS;
	public string crossTargetURL_IOS;
	
	public Texture2D textureCross;

	//공지
	public bool isActiveNewArrive = false;

	//심사
	public bool isReviewState = true;

	public string market_url = "http://mbh.game-portal.example/m/home.html?t=1";

	public IEnumerator Load()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			string receiveXML = null;
			bool waitResponse = true;
			RalreVio.Connect.Instance.SelectSetting((RalreVio.Resp resp) =>
			{
				receiveXML = resp.message;
				waitResponse = false;

			}, (RalreVio.Resp resp) =>
			{
				waitResponse = false;
			});

			while(waitResponse)
			{
				yield return null;
			}

			if(receiveXML != null)
			{
				Parse(receiveXML);

				isTestMode = GetAttributeINT("ROOT", "test_mode") > 0;
				//스토어 버전
				version = GetAttributeSTRING("ROOT", "store_version");

				//마켓 링크
				market_url = GetAttributeSTRING("ROOT", "market_android");

				//버전 체크 (major.minor(build), part by part: "1.0(1)" -> "1.0.1")
				string versionLocal = N5Config.Static.clientVersion.Replace("(", ".");
				versionLocal = versionLocal.Replace(")", string.Empty);

				string versionServer = version.Replace("(", ".");
				versionServer = versionServer.Replace(")", string.Empty);

				CheckVersion(versionLocal, versionServer);

				//심사 체크
				string versionReviewIOS = GetAttributeSTRING("ROOT", "version_ios_review");

				versionReviewIOS = versionReviewIOS.Replace("(", ".");
				versionReviewIOS = versionReviewIOS.Replace(")", string.Empty);

				CheckReviewState(versionLocal, versionReviewIOS);
			}
		}

		yield return null;
	}

	void CheckVersion(string versionLocal, string versionServer)
	{
		System.Version localNumber = null;
		System.Version serverNumber = null;

		try
		{
			localNumber = System.Version.Parse(versionLocal);
			serverNumber = System.Version.Parse(versionServer);

			versionINT = int.Parse(N5Config.MakeDecimalVersion(versionLocal));

			if(serverNumber > localNumber)
			{
				//업데이트 안내
				LsEventListener.Broadcast("EVENT_UPDATE_APP");
			}

			Debug.Log("N5DataConfig download success.. - " + version);
		}
		catch(System.Exception e)
		{
			Debug.LogError("N5DataConfig.CheckVersion - " + e.Message);
		}
	}

	void CheckReviewState(string versionLocal, string versionServer)
	{
		#if(UNITY_ANDROID)
		isReviewState = false;

		Debug.LogWarning("Check Review State - " + isReviewState);

		#else
		isReviewState = false;

		Debug.LogWarning("Check Review State - " + isReviewState);
		#endif
	}
}
