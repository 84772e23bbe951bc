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
			canvasGroup = gameObject.AddComponent<CanvasGroup>() as CanvasGroup;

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
			// The total elapsed time is added every frame, so alpha grows quadratically. At 60 fps
			// with fadeSpeed 0.5, alpha reaches 1 about 8 frames later.
			inGroup.alpha += (Time.realtimeSinceStartup - timeStart) / fadeSpeed;
			if (inGroup.alpha >= 1)
			{
				inGroup.alpha = 1;
				break;
			}
			yield return null;
		}
	}
}
