/*
 * Floats a pooled icon or label upward from a start point by a given distance with iTween. When
 * the move ends, it returns the object to the pool and calls an optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIFlyup : MonoBehaviour {
	public Image	imageFly;
	public Text		textFly;

	private System.Action	callbackComplete;

	private Vector3 localScale;

	private float				jumpAmount = 1.0f;

	//--------------------------------
	void Awake() {
		localScale = transform.localScale;
	}

	//--------------------------------
	void OnEnable() {
	}

	//--------------------------------
	public void Fly(Vector3 inFrom, float inDuration, float inJumpAmount, System.Action inCallback) {
		callbackComplete	= inCallback;
		this.transform.position	= inFrom;

		Hashtable itweenHash;
		// The amount is relative: the object rises inJumpAmount units from inFrom, easing out over
		// inDuration seconds.
		itweenHash = LsUtiliTween.AddHash_amount(null, Vector3.up * inJumpAmount);
	    itweenHash = LsUtiliTween.AddHash_time(itweenHash, inDuration);
	    itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutQuart);
	    itweenHash = LsUtiliTween.AddHash_oncomplete(itweenHash, "OnCompleteFly");
		iTween.MoveBy(this.gameObject, itweenHash);
	}

	//--------------------------------
	public void OnCompleteFly() {
		LsObjectPool.Static.Return(this.gameObject);
		if( callbackComplete != null ) {
			callbackComplete();
		}
	}
}
