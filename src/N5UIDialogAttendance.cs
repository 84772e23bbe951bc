/*
 * Plays the daily attendance animation and hands out that day's reward. A caller starts
 * CoroutineInitialize with the day number. It ticks the past days' toggles, moves the princess
 * image onto today's toggle, and only then enables the buttons. Confirm can be reached from either
 * button or from the scene's registered close action. It reads the reward row for dayAttendance,
 * broadcasts it to the reward dialog and hides this one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIDialogAttendance : MonoBehaviour {

	public GameObject				dialogReward;
	public Image 					imagePrincess;
	public Button					buttonConfirm;
	public Button					buttonClose;
	public Text						textDay;

	public Toggle[]					arrayToggle;
	public Image[]					arraySpecial;

	// Current Day
	private int dayAttendance = 1;

	/// <summary>
	/// Days 6, 11, 21 and 28 are the special-reward days, the same four that GetSpecialImage maps
	/// into arraySpecial.
	/// </summary>
	private bool IsSpecialDay(int inDay) {
		return ( inDay == 6 || inDay == 11 || inDay == 21 || inDay == 28 );
	}

	// 특별한 출첵보상
	private Image GetSpecialImage(int inDay) {
		if (inDay == 6) {
			return arraySpecial [0];
		} else if (inDay == 11) {
			return arraySpecial [1];
		} else if (inDay == 21) {
			return arraySpecial [2];
		} else if (inDay == 28) {
			return arraySpecial [3];
		}

		// Any other day has no special image, so callers null-check the result before hiding it.
		return null;
	}

	void Awake() {
		buttonConfirm.onClick.AddListener( () => {
			Confirm();
		});

		buttonClose.onClick.AddListener (() => {
			Confirm();
		});
		textDay.text = "1";
	}

	void OnDestroy() {
		LsEventListener.RemoveListener (this);
	}
	
	void OnEnable() {
		// This is registered on each enable and removed in Confirm, so the scene's close action
		// also claims the reward instead of dismissing the dialog without it.
		N5SceneManager.Static.RegisterClose (Confirm);
	}


	void Confirm() {


		N5CSVParserAttendance.Data attendanceData = N5Data.Static.GetAttendanceData(dayAttendance);

		// Each attendance row holds two rewards, and the type and value arrays are paired by
		// index.
		int[] 		reward_value 	= new int[2] { attendanceData.reward_value1, attendanceData.reward_value2 };
		Reward_Type[] 	reward_type 	= new Reward_Type[2] { attendanceData.reward_type1, attendanceData.reward_type2 };

		LsEventListener.Broadcast("EVENT_UI_DIALOG_REWARD", true, reward_type, reward_value, null);

		N5SceneManager.Static.UnregisterClose (Confirm);

		gameObject.SetActive (false);
	}

	public IEnumerator CoroutineInitialize(int inDay) {
		dayAttendance = inDay;

		buttonConfirm.interactable = false;
		buttonClose.interactable = false;
		buttonConfirm.interactable = false;
		
		textDay.enabled = false;
		imagePrincess.enabled = false;

		textDay.enabled = true;
		imagePrincess.enabled = false;

		// Intiialize
		Image imageSpecial = null;

		// Spreads the past-day ticks over about two seconds; for example, 28 toggles give roughly
		// 0.07 s per tick.
		float interval = 2.0f / arrayToggle.Length;

		for (int a = 0; a < arrayToggle.Length;++a) {
			int dayCurrent = a + 1;
			// Only days before today are ticked here. For day 5, toggles 0 to 3 turn on and
			// today's toggle waits for the princess.
			if ( dayCurrent < dayAttendance) {

				arrayToggle[a].isOn = true;

				imageSpecial = GetSpecialImage(dayCurrent);
				if ( imageSpecial ) {
					imageSpecial.enabled = false;
				}

				textDay.text = dayCurrent.ToString();
				yield return new WaitForSeconds(interval);
			}
		}

		// The princess starts on yesterday's toggle (index day minus 2) and moves to today's
		// (index day minus 1). On day 1 there is no yesterday, so she keeps her current position.
		if ( dayAttendance > 1 ) {
			imagePrincess.transform.position = arrayToggle[dayAttendance - 2].transform.position;
		}

		imagePrincess.enabled = true;

		yield return new WaitForSeconds (1.0f);

		iTween.MoveTo (imagePrincess.gameObject, arrayToggle [dayAttendance - 1].transform.position, 1.5f);

		yield return new WaitForSeconds(1.5f);

		textDay.text = dayAttendance.ToString();
		arrayToggle [dayAttendance - 1].isOn = true;

		imageSpecial = GetSpecialImage(dayAttendance);
		if ( imageSpecial ) {
			imageSpecial.enabled = false;
		}

		// 처음 체크되는거 연출
		imagePrincess.transform.position = arrayToggle [dayAttendance - 1].transform.position;
		TweenScale tweenScale = TweenScale.Begin (imagePrincess.gameObject, 0.5f, Vector3.one);
		tweenScale.from = Vector3.one * 1.5f;
		tweenScale.method = UITweener.Method.BounceIn;

		yield return new WaitForSeconds (0.5f);

		tweenScale = TweenScale.Begin (imagePrincess.gameObject, 0.5f, Vector3.one * 1.1f);
		tweenScale.style = UITweener.Style.PingPong;
		tweenScale.method = UITweener.Method.Linear;

		tweenScale = TweenScale.Begin (textDay.gameObject, 0.5f, Vector3.one * 1.25f);
		tweenScale.style = UITweener.Style.PingPong;
		tweenScale.method = UITweener.Method.Linear;



		// The buttons open only after the animation, so the reward cannot be claimed mid-sequence.
		buttonClose.interactable = true;
		buttonConfirm.interactable = true;
	}
}
