using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//==========================================================================
//
// 페이드인 적용 클래스.
//
//  * The class used on CanvasGroup.
//
//==========================================================================
public class LsUICanvasFadein : MonoBehaviour
{
	//-----------------------
	// Value.
	//-----------------------
	public float fadeSpeed = 0.50f;


	//-----------------------
	// Function.
	//-----------------------
	void OnEnable()
	{
		CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();

		// Can't find component. Add component.
		if (!canvasGroup)
			canvasGroup = gameObject.AddComponent<CanvasGroup>();

		// If this function called twice, Re-Start corution.
		StopAllCoroutines();
		StartCoroutine("CoroutionFadein", canvasGroup);
	}

	IEnumerator CoroutionFadein(CanvasGroup inGroup)
	{
		inGroup.alpha = 0;
		// Uses real time, so the fade runs even while timeScale is 0.
		float timeStart = Time.realtimeSinceStartup;
		while (true)
		{
			inGroup.alpha = (Time.realtimeSinceStartup - timeStart) / fadeSpeed;
			if (inGroup.alpha >= 1)
			{
				inGroup.alpha = 1;
				break;
			}
			yield return null;
		}
	}
}
