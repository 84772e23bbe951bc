/*
 * Runs the startup screen as one coroutine. It fades in the logo, loads game data, and in test
 * mode checks tester status, quitting for non-testers. It then shows the play and login buttons
 * and waits for a choice. Update and deactivation canvases, opened by event handlers, block
 * progress while they are shown. A declined update produces one follow-up prompt, login mode runs
 * channel auth, and the scene load comes last. Android permission callbacks are wired in Awake and
 * record their outcome in flags.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class N5Loading : MonoBehaviour
{
	public RawImage rawLogoBG;

	public GameObject canvasUpdate;

	public GameObject canvasDeactive;

	public GameObject canvasNotice;

	public Button buttonPlay;

	public Button buttonLogin;

	public Text textUpdateOK;

	public Text textUpdateCancel;

	public Text textUpdateTitle;

	public Text textUpdateDesc;

	/// <summary>
	/// True from the moment the mode buttons appear until one is clicked; Start waits on it.
	/// </summary>
	private bool isWaitModeSelection;

	/// <summary>
	/// Set when the first update prompt is declined; Start then shows a second prompt once.
	/// </summary>
	private bool updateDenied;

	private bool permissionGranted;

	private bool permissionDenied;

	/// <summary>
	/// Defaults to login; each button sets it before it releases the wait.
	/// </summary>
	private bool isLoginMode = true;

	private AndroidPermission permissionCheck;

	private void CheckStoragePermission()
	{
		permissionCheck.CheckPermission("android.permission.SYSTEM_ALERT_WINDOW", 0);
	}

	public void OnCheckNonExplain(CheckEventArgs args)
	{
		Debug.LogWarning("OnCheckNonExplain" + args.permission);
		permissionCheck.RequestPermission(args.permission, 0);
	}

	public void OnCheckExplain(CheckEventArgs args)
	{
		Debug.LogWarning("CheckDenied Permission - ");
		Debug.LogWarning("OnCheckExplain - " + args.permission);
		permissionCheck.ShowDialog(args.permission, 0, N5Data.Static.GetString(10113), N5Data.Static.GetString(10112));
		Debug.LogWarning("OnCheckExplain - " + args.permission);
	}

	public void OnCheckAlready(CheckEventArgs args)
	{
		Debug.LogWarning("OnCheckAlready - " + args.permission);
		permissionGranted = true;
	}

	public void OnCheckFailed(ErrorEventArgs args)
	{
		Debug.LogWarning("OnCheckFailed - " + args.permission);
		permissionDenied = true;
	}

	public void OnRequestResult(ResultEventArgs args)
	{
		Debug.LogWarning("OnRequestResult - " + args.requestCode);
		Debug.LogWarning("Denied -----------");
		foreach (string item in args.denined)
		{
			Debug.LogWarning(item);
		}
		Debug.LogWarning("Granted -----------");
		foreach (string item2 in args.granted)
		{
			// Only a grant of WRITE_EXTERNAL_STORAGE sets permissionGranted; if it is still false
			// after the list, the request is recorded as denied.
			if (item2 == "android.permission.WRITE_EXTERNAL_STORAGE")
			{
				permissionGranted = true;
			}
			Debug.LogWarning(item2);
		}
		if (!permissionGranted)
		{
			permissionDenied = true;
		}
	}

	private void Awake()
	{
		// Registers for two events; the private EVENT_* methods below carry the same names.
		LsEventListener.AddListener("EVENT_UPDATE_APP", this);
		LsEventListener.AddListener("EVENT_DEACTIVE_APP", this);
		permissionCheck = new AndroidPermission();
		permissionCheck.Init();
		permissionCheck.OnCheckExplainAction = OnCheckExplain;
		permissionCheck.OnCheckNonExplainAction = OnCheckNonExplain;
		permissionCheck.OnCheckAlreadyAction = OnCheckAlready;
		permissionCheck.OnCheckFailedAction = OnCheckFailed;
		permissionCheck.OnResultAction = OnRequestResult;
		// Both buttons clear isWaitModeSelection, which releases the wait in Start; they differ
		// only in the value they give isLoginMode.
		buttonPlay.onClick.AddListener(delegate
		{
			isLoginMode = false;
			isWaitModeSelection = false;
		});
		buttonLogin.onClick.AddListener(delegate
		{
			isLoginMode = true;
			isWaitModeSelection = false;
		});
	}

	private void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0.1f);
		// Tracking initialization is skipped when there is no network.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			TrackingIO.Instance.init("YOUR_TRACKINGIO_APP_KEY", N5ChannelInterface.Static.GetChannelName());
		}
		// Fades the logo from 0 to 1 over 0.25 s, then waits 1.5 s before game data loads.
		TweenAlpha tweenAlpha = TweenAlpha.Begin(rawLogoBG.gameObject, 1f, 0f);
		tweenAlpha.from = 0f;
		tweenAlpha.to = 1f;
		tweenAlpha.duration = 0.25f;
		tweenAlpha.style = UITweener.Style.Once;
		rawLogoBG.gameObject.SetActive(value: true);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(N5Data.Static.LoadGameData());
		// In test mode the tester result arrives by callback. Both the success and failure paths
		// clear onCheckTester, so the poll below ends. A non-tester gets an error box whose OK
		// quits, and the coroutine stops here.
		if (N5Data.Static.IsTestMode())
		{
			bool isTester = false;
			bool onCheckTester = true;
			RalreVio.Connect.Instance.IsTester(delegate(RalreVio.Resp resp)
			{
				isTester = resp.state == 0;
				onCheckTester = false;
			}, delegate
			{
				isTester = false;
				onCheckTester = false;
			});
			while (onCheckTester)
			{
				yield return null;
			}
			if (!isTester)
			{
				N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20017), delegate
				{
					Debug.LogWarning("Applicaion Quit..");
					Application.Quit();
				});
				yield break;
			}
		}
		// The waits run in order: mode choice, then any update prompt raised by EVENT_UPDATE_APP,
		// then a second prompt if the first was declined, then auth in login mode, then the
		// deactivation canvas, and only then the scene load.
		yield return StartCoroutine(CoroutinePlayMode());
		while (isWaitModeSelection)
		{
			yield return null;
		}
		while (canvasUpdate.activeSelf)
		{
			yield return null;
		}
		if (updateDenied)
		{
			yield return new WaitForSeconds(0.1f);
			canvasUpdate.SetActive(value: true);
			textUpdateTitle.text = N5Data.Static.GetString(20024);
			textUpdateDesc.text = N5Data.Static.GetString(20026);
			textUpdateOK.text = N5Data.Static.GetString(10052);
			textUpdateCancel.text = N5Data.Static.GetString(20025);
		}
		while (canvasUpdate.activeSelf)
		{
			yield return null;
		}
		if (isLoginMode)
		{
			yield return StartCoroutine(N5ChannelInterface.Static.CoroutineAuth());
		}
		// The only handler here for the deactivation canvas quits the app, so while that canvas is
		// shown the scene load is not reached.
		while (canvasDeactive.activeSelf)
		{
			yield return null;
		}
		N5SceneManager.Static.Load();
		yield return null;
	}

	private IEnumerator CoroutinePlayMode()
	{
		// The launch counter in PlayerPrefs is read before it is incremented, so from the fourth
		// launch (stored value 3 or more) the login button pulses.
		int activation = PlayerPrefs.GetInt("_ACTIVATION", 0);
		buttonPlay.gameObject.SetActive(value: true);
		Vector3 localScale = buttonPlay.transform.localScale;
		// Each button bounces in from 1.25× to its normal scale over 0.5 s; the login button
		// follows 0.2 s later.
		TweenScale tweenScale = TweenScale.Begin(buttonPlay.gameObject, 0.5f, localScale);
		tweenScale.method = UITweener.Method.BounceIn;
		tweenScale.from = localScale * 1.25f;
		yield return new WaitForSeconds(0.2f);
		buttonLogin.gameObject.SetActive(value: true);
		localScale = buttonLogin.transform.localScale;
		tweenScale = TweenScale.Begin(buttonLogin.gameObject, 0.5f, localScale);
		tweenScale.method = UITweener.Method.BounceIn;
		tweenScale.from = localScale * 1.25f;
		isWaitModeSelection = true;
		PlayerPrefs.SetInt("_ACTIVATION", activation + 1);
		yield return new WaitForSeconds(0.6f);
		if (activation >= 3)
		{
			// Ping-pongs the login button between 1.0× and 1.05× of its scale.
			tweenScale = TweenScale.Begin(buttonLogin.gameObject, 0.5f, localScale * 1.05f);
			tweenScale.method = UITweener.Method.Linear;
			tweenScale.style = UITweener.Style.PingPong;
			tweenScale.from = localScale;
		}
	}

	private void EVENT_UPDATE_APP()
	{
		canvasUpdate.SetActive(value: true);
		textUpdateOK.text = N5Data.Static.GetString(10054);
		textUpdateCancel.text = N5Data.Static.GetString(20023);
	}

	private void EVENT_DEACTIVE_APP()
	{
		canvasDeactive.SetActive(value: true);
	}

	public void ON_CLICK_UPDATE_YES()
	{
		// Opens the store link from config; hiding the canvas releases the wait in Start.
		Application.OpenURL(N5Data.Static.GetConfig().market_url);
		canvasUpdate.SetActive(value: false);
	}

	public void ON_CLICK_UPDATE_NO()
	{
		// Hiding the canvas releases Start's wait, and updateDenied makes Start show the follow-up
		// prompt.
		canvasUpdate.SetActive(value: false);
		updateDenied = true;
	}

	public void ON_CLICK_DEACTIVE_APP()
	{
		Application.Quit();
	}
}
