/*
 * Redeems a typed coupon code with the game server and shows what it granted. OK sends the code
 * with the recent user index and locks both buttons until a callback answers. On success the reply
 * is parsed into gem, gold and knight rewards, which are broadcast, and a refresh of server data
 * starts. On failure an error box is chosen by the response state. Close only acts while the close
 * button is interactable, so the dialog cannot be dismissed during a redeem or the refresh that
 * follows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using RalreVio;

public class N5UIDialogCoupon : MonoBehaviour {

	public InputField		inputField;
	public Button			buttonOK;
	public Button			buttonClose;

	void Awake() {
		buttonOK.onClick.AddListener( () => {
			// An empty field sends nothing and leaves the buttons as they are.
			if( !string.IsNullOrEmpty(inputField.text) ) {
				buttonOK.interactable = false;
				buttonClose.interactable = false;

				Connect.Instance.UseCoupon( N5GameServerIf.Static.userIdxRecent, inputField.text, (Resp resp) => {

					buttonOK.interactable = true;
					buttonClose.interactable = true;

					try {
						CouponInfo couponInfo = JsonUtility.FromJson<RalreVio.CouponInfo>( resp.data );

						Debug.Log( "coupon step - " + 1);
						string[] knights = null;

						// Count
						int rewardCount = 0;

						if( int.Parse(couponInfo.Gold) > 0 ) {
							++rewardCount;
							Debug.Log( "coupon step - " + 2);
						} if( int.Parse(couponInfo.Gem) > 0 ) {
							++rewardCount;
							Debug.Log( "coupon step - " + 3);
						} if( !string.IsNullOrEmpty(couponInfo.HaveKnight) ) {
							knights = couponInfo.HaveKnight.Split( new char[]{ ','});
							rewardCount += knights.Length;
							Debug.Log( "coupon step - " + 4);
						} 

						if( rewardCount > 0 ) {
							int[] rewardValues = new int[ rewardCount ];
							Reward_Type[] rewardTypes = new Reward_Type[ rewardCount ];

							// The fill order is gem, gold, then knights. For example, Gem "0",
							// Gold "100" and HaveKnight "3,7" give GOLD 100, KNIGHT 3, KNIGHT 7.
							int idx = 0;
							if( int.Parse(couponInfo.Gem) > 0 ) {
								rewardTypes[ idx ] = Reward_Type.GEM;
								rewardValues[ idx ] = int.Parse(couponInfo.Gem);
								++idx;
								Debug.Log( "coupon step - " + 5);
							} if( int.Parse(couponInfo.Gold) > 0 ) {
								rewardTypes[ idx ] = Reward_Type.GOLD;
								rewardValues[ idx ] = int.Parse(couponInfo.Gold);
								++idx;
								Debug.Log( "coupon step - " + 6);
							} if ( !string.IsNullOrEmpty(couponInfo.HaveKnight) ) {
								for(int i=0;i<knights.Length;++i) {
									rewardTypes[ idx ] = Reward_Type.KNIGHT;
									rewardValues[ idx ] = int.Parse(knights[ i ]);
									++idx;
								}
								Debug.Log( "coupon step - " + 7);
							}

							Debug.Log("coupon step - Complete");

							LsEventListener.Broadcast("EVENT_UI_DIALOG_REWARD", false, rewardTypes, rewardValues, null);

							StartCoroutine("CoroutineDeltaSelect");

							inputField.text = string.Empty; 
						}

					} catch ( System.Exception ) { throw; }

					Debug.Log ("UseCoupon Success - " + resp.state.ToString() + ":" + resp.remark + ":" + resp.message + ":" + resp.data);

				}, (Resp resp) => {

					buttonOK.interactable = true;
					buttonClose.interactable = true;

					// States 2 and 3 map to string-table entries 20009 and 20010, state 4 maps to
					// a fixed invalid-coupon text, and any other state maps to a database error.
					string message = ( resp.state == 2 ? N5Data.Static.GetString( 20009 ) : (resp.state == 3 ? N5Data.Static.GetString( 20010 ) : (resp.state == 4 ? "Invalid Coupon!" : "DB ERROR!")) );

					N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), message, null);
					Debug.Log ("UseCoupon Fail");
				});
			}
		});

		buttonClose.onClick.AddListener (() => {
			Close();
		});
	}

	void OnEnable() {
		N5SceneManager.Static.RegisterClose (Close);
	}

	IEnumerator CoroutineDeltaSelect() {
		// 인터넷 연결없는 경우는 패스합니다.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			yield break;
		}

		// 전부 로딩될때까지 X버튼 비활성화.
		buttonClose.interactable = false;

		// The flag is cleared before the request so that an earlier success cannot end the wait at
		// once.
		N5GameServerIf.Static.onRequestSelectDeltaSuccess = false;
		N5GameServerIf.Static.RequestSelectDelta ();

		float timeStart = Time.realtimeSinceStartup;
		// Waits until the request reports success or five real-time seconds pass, whichever comes
		// first, then frees the close button.
		while (!N5GameServerIf.Static.onRequestSelectDeltaSuccess ) {
			yield return null;
			if ( Time.realtimeSinceStartup - timeStart >= 5.0f ) break;
		}

		// X버튼 인터렉션 복귀 시킴.
		buttonClose.interactable = true;
	}

	public void Close() {
		if (buttonClose.interactable) {
			gameObject.SetActive (false);

			N5SceneManager.Static.UnregisterClose (Close);
		}
	}
}
