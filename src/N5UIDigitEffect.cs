/*
 * Animates a pooled floating number. StartEffect fades, moves and scales the Text, and a coroutine
 * returns the object to LsObjectPool once the alpha tween's duration has passed. onCoroutine marks
 * that this return is still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIDigitEffect : MonoBehaviour {
	[HideInInspector]
	public Text				textDigit;

	private TweenAlpha		tweenAlpha;
	private TweenPosition	tweenPosition;
	private Vector3			localScale;
	/// <summary>
	/// Set while CoroutineTween runs. If the object is disabled mid-run, Unity stops the coroutine,
	/// and the next OnEnable returns the object to the pool instead.
	/// </summary>
	private bool			onCoroutine = false;

	//-----------------------------------------
	public class AddGoldData {
		public bool isBig;
		public int goldAmount;

		//--------------------------------
		public AddGoldData(bool inIsBig, int inAmount) {
			isBig = inIsBig;
			goldAmount = inAmount;
		}
	}

	//-----------------------------------------------
	void Awake() {
		textDigit		= gameObject.GetComponent<Text>();
		tweenAlpha		= gameObject.GetComponent<TweenAlpha>();
		tweenPosition	= gameObject.GetComponent<TweenPosition>();
		localScale		= transform.localScale;
	}

	//-----------------------------------------------
	void OnEnable() {
		if( onCoroutine == true ) {
			LsObjectPool.Static.Return(this.gameObject);
		}
		onCoroutine = false;
	}

	//--------------------------------
	void OnDestroy() {
	}

	//-----------------------------------------------
	// isBig => Pop-up
	public void StartEffect(bool isBig) {
		// Starting the coroutine by name lets StopCoroutine by name cancel a previous run, so a
		// restarted effect is returned to the pool only after its own full duration.
		this.StopCoroutine("CoroutineTween");
		this.StartCoroutine("CoroutineTween", tweenAlpha.duration);
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();

		tweenPosition.ResetToBeginning();
		tweenPosition.PlayForward();

		// do pop-up
		Vector3 scale = isBig ? (localScale * 1.75f) : localScale;
		TweenScale tweenScale = TweenScale.Begin(this.gameObject, tweenAlpha.duration * 0.25f, scale);
		tweenScale.from = localScale * 0.25f;
		tweenScale.method = UITweener.Method.EaseIn;

		if( isBig ) {
			transform.localScale  = localScale * 1.75f;
		} else {
			transform.localScale  = localScale;
		}
	}

	//--------------------------------
	IEnumerator CoroutineTween(float delay) {
		onCoroutine = true;
		// Real time is used so the wait ignores Time.timeScale.
		float timeStart = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup - timeStart < delay ) {
			yield return null;
		}
		LsObjectPool.Static.Return(this.gameObject);
		onCoroutine = false;
	}
}
