/*
 * Starts a set of UITweeners after a delay, either each time the object is enabled or once at
 * Start, depending on trigger; END matches neither case, so nothing plays.
 */
using System.Collections;
using UnityEngine;

public class LsTweenTrigger : MonoBehaviour
{
	public enum Trigger
	{
		ON_ENABLE = 0,
		ON_START = 1,
		END,
	}

	public UITweener.Method method = UITweener.Method.EaseIn;
	public UITweener.Style style;

	public Trigger trigger;

	public UITweener[] arrayTweener;

	public float delay;

	private IEnumerator Play()
	{
		if( arrayTweener == null )
			yield break;

		// WaitForSeconds counts scaled time.
		yield return new WaitForSeconds( delay );

		foreach( var uiTweener in arrayTweener ) {

			// Each tweener takes this component's style and method, restarts from its beginning
			// and plays forward.
			uiTweener.enabled = true;
			uiTweener.style = style;
			uiTweener.method = method;

			// Tween를 사용하기 위한 초기화.
			uiTweener.ResetToBeginning();

			// Tween 시작.
			uiTweener.PlayForward();
		}		
	}

	private void Start()
	{
		if( trigger == Trigger.ON_START ) {

			// Stopping first restarts the delay instead of running two Play coroutines at once.
			StopCoroutine( "Play" );
			StartCoroutine( "Play" );
		}
	}

	private void OnEnable()
	{
		if( trigger == Trigger.ON_ENABLE ) {

			StopCoroutine( "Play" );
			StartCoroutine( "Play" );
		}
	}
}
