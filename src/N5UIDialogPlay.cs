/*
 * A start-game dialog that offers a normal start or an ad-watching start from a later stage. When
 * the computed start stage falls within the first interval, it starts at once and skips the
 * dialog. Otherwise it polls ad availability every second to enable the ad button. Play broadcasts
 * EVENT_START_GAME and destroys the dialog. The static oncePlayed flag, shared across instances,
 * makes every later normal start show an Admob ad first.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class N5UIDialogPlay : MonoBehaviour {

	// Texts
	public Text			textPlay;
	public Text			textPlayWithAd;
	// Buttons
	public Button		buttonPlayWithAd;
	public Button		buttonPlayImmediately;

	public static bool	oncePlayed = false;

	IEnumerator Start() {
		// 광고 처리
		if( CalculateStartStage() <= N5Config.Static.stageIntervalPlayWithAd ) {
			ON_CLICK_START_IMMEDIATELY();

			gameObject.SetActive(false);
		} else {
			N5SceneManager.Static.RegisterClose( ON_CLICK_CLOSE );

			// 광고 체크
			StartCoroutine( "CoroutineCheckAd" );

			buttonPlayImmediately.interactable = true;
			
			yield return null;
		}	
	}

	IEnumerator CoroutineCheckAd() {
		// 비디오광고 체크 시작
		buttonPlayWithAd.interactable = false;
		textPlayWithAd.text = N5Data.Static.GetString(10033);		// 비디오광고 체크

		// 초기화 기다림.
		yield return new WaitForSeconds(0.5f);

		bool		buttonInteractable = false;

		while (true) {
			
			if( CalculateStartStage() > N5Config.Static.stageIntervalPlayWithAd ) {

				// 광고가 있는지 체크
				buttonPlayWithAd.interactable = LsAdHelper.Static.IsThereAds();

				// 버튼 체크 상태가  처음 바뀔때 마다 연출 해줌.
				if( !buttonInteractable && buttonPlayWithAd.interactable ) {
					// Pops the button only when it turns from disabled to enabled, using
					// buttonInteractable as the state from the previous pass.
					buttonPlayWithAd.transform.localScale = Vector3.one * 1.25f;
					TweenScale tweenScale = TweenScale.Begin( buttonPlayWithAd.gameObject, 0.25f, Vector3.one);
					tweenScale.method = UITweener.Method.BounceIn;

					textPlayWithAd.text = string.Format( N5Data.Static.GetString(10011) + ":{0:#}", CalculateStartStage() );
				}

				// 광고 없을 경우면 광고 없습니다.
				if( !buttonPlayWithAd.interactable ) {
					textPlayWithAd.text = N5Data.Static.GetString(10034);		// 비디오광고 없음
				}
			}
			
			buttonInteractable = buttonPlayWithAd.interactable;
			yield return new WaitForSeconds(1.0f);
		}		
	}

	// 광고가 끝난후 처리 호출.
	public void CallbackAdmobClosed(bool isClosed) {
		
		// After the ad closes, the game starts from the configured start wave whatever isClosed
		// says.
		N5SceneManager.Static.startWave = N5Config.Static.startWave;

		Play();
	}

	public void ON_CLICK_START_IMMEDIATELY() {
		if( oncePlayed ) {
			LsAdHelper.Static.ShowAdmob ( CallbackAdmobClosed );

		} else {
			N5SceneManager.Static.startWave = N5Config.Static.startWave;
			Play();
		}
	}

	public void ON_CLICK_START_WITH_AD() {
		LsAdHelper.Static.PlayAds( CallbackAdsFinished );
	}

	public void ON_CLICK_CLOSE() {
		N5SceneManager.Static.UnregisterClose (ON_CLICK_CLOSE);
		
		Destroy (gameObject);
	}

	public void CallbackAdsFinished(bool isComplete) {
		if( isComplete ) {
			// Only a completed ad grants the jump to the computed stage; otherwise the dialog
			// stays open.
			N5SceneManager.Static.startWave = CalculateStartStage();
			Play();
		}
	}

	private void Play() {
		// EventListener - StartGame이 시작되면 연출 끝날때까지 기다림.
		LsEventListener.Broadcast("EVENT_START_GAME");

        N5SceneManager.Static.UnregisterClose (ON_CLICK_CLOSE);

		oncePlayed = true;

		Destroy (gameObject);
	}

	public static int CalculateStartStage() {
		// Rounds maxWave down to a multiple of the interval, adds one, and caps the result at
		// stageMaxJump. For example, maxWave 27 with an interval of 10 gives 27/10 = 2, then 20 +
		// 1 = 21.
		int attemptWave =  N5Application.Static.saveData.maxWave / N5Config.Static.stageIntervalPlayWithAd * N5Config.Static.stageIntervalPlayWithAd + 1;

		return (attemptWave > N5Config.Static.stageMaxJump ? N5Config.Static.stageMaxJump : attemptWave);
	}
}
