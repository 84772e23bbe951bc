/*
 * Moves a pooled icon and/or label from one point to another with iTween, optionally bouncing the
 * image and text up and down on the way. iTween calls OnCompleteFly by name when the move ends.
 * OnCompleteFly returns the object to the pool and then calls the stored callback with the stored
 * parameter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIFlyto : MonoBehaviour {
	public Image			imageFly;
	public Text				textFly;

	private System.Action<int>	callbackComplete;
	private int					callbackParam;

	private float				jumpAmount = 1.0f;

	//--------------------------------
	public void Fly(Vector3 inTo, Vector3 inFrom, float inDuration, float inJumpAmount, System.Action<int> inCallback, int inParam = -1) {
		callbackComplete	= inCallback;
		this.transform.position	= inFrom;
		callbackParam		= inParam;

		Hashtable itweenHash;
		itweenHash = LsUtiliTween.AddHash_position(null, inTo);
	    itweenHash = LsUtiliTween.AddHash_time(itweenHash, inDuration);
	    itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeInExpo);
	    itweenHash = LsUtiliTween.AddHash_oncomplete(itweenHash, "OnCompleteFly");
		iTween.MoveTo(this.gameObject, itweenHash);

		// Must be set before the coroutines start, because each coroutine reads it immediately
		// when it builds its tween.
		jumpAmount = inJumpAmount;
		if( imageFly ) {
			// A jump coroutine runs only for each of imageFly and textFly that is assigned.
			StartCoroutine("CoroutineJumpImage", inDuration);
		}
		if( textFly ) {
			StartCoroutine("CoroutineJumpText", inDuration);
		}
	}

	//--------------------------------
	IEnumerator CoroutineJumpImage(float inDuration) {
		// do jump
		Vector3 localPosition = imageFly.transform.localPosition;
		Hashtable itweenHash;
		// Ping-pong with half the flight time per leg gives one rise and one fall per flight. For
		// example, duration 1 and jump 2 lifts the image 2 units in 0.5 s and drops it back in 0.5
		// s.
		itweenHash = LsUtiliTween.AddHash_amount(null, Vector3.up * jumpAmount);
	    itweenHash = LsUtiliTween.AddHash_time(itweenHash, inDuration * 0.5f);
	    itweenHash = LsUtiliTween.AddHash_looptype(itweenHash, iTween.LoopType.pingPong);
	    itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutExpo);
		iTween.MoveBy(imageFly.gameObject, itweenHash);

		yield return new WaitForSeconds(inDuration);
		// After the flight, the looping tween is removed and the saved local position is restored,
		// so the next Fly starts from the original offset.
		LsUtiliTween.RemoveTweenRecursive(imageFly.gameObject);
		imageFly.transform.localPosition = localPosition;
	}

	//--------------------------------
	IEnumerator CoroutineJumpText(float inDuration) {
		// do jump
		Vector3 localPosition = textFly.transform.localPosition;
		Hashtable itweenHash;
		itweenHash = LsUtiliTween.AddHash_amount(null, Vector3.up * jumpAmount);
	    itweenHash = LsUtiliTween.AddHash_time(itweenHash, inDuration * 0.5f);
	    itweenHash = LsUtiliTween.AddHash_looptype(itweenHash, iTween.LoopType.pingPong);
	    itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutExpo);
		iTween.MoveBy(textFly.gameObject, itweenHash);

		yield return new WaitForSeconds(inDuration);
		LsUtiliTween.RemoveTweenRecursive(textFly.gameObject);
		textFly.transform.localPosition = localPosition;
	}

	//--------------------------------
	public void OnCompleteFly() {
		// The object is returned to the pool before the callback runs.
		LsObjectPool.Static.Return(this.gameObject);
		if( callbackComplete != null ) {
			callbackComplete(callbackParam);
		}
	}
}
