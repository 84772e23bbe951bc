/*
 * Fades the object's UI in with iTween each time it is enabled, and can fade it out and then
 * deactivate it. FadeoutDeactive names OnComplete as the iTween callback, which switches the
 * object off once alpha reaches zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

//==========================================================================
//
// 페이드인 스크립트.
//
//==========================================================================
public class LsUIFadein : MonoBehaviour
{
	//-----------------------
	// Value.
	//-----------------------
    public float fadeTime = 0.25f;

	//-----------------------
	// Function.
	//-----------------------
    public void FadeoutDeactive()
    {
        Hashtable hash = LsUtiliTween.AddHash_alpha(null, 0f);
        hash = LsUtiliTween.AddHash_time(hash, fadeTime);
        hash = LsUtiliTween.AddHash_oncomplete(hash, "OnComplete");
        iTween.FadeTo(gameObject, hash);
    }

    void OnEnable()
	{
        // Alpha is forced back to 1 first because FadeFrom animates from 0 up to the current
        // value; after a fade-out the graphics would otherwise stay at 0 and the fade-in would
        // show nothing.
        Graphic [] arrayGraphic = gameObject.GetComponentsInChildren<Graphic>();
        foreach(Graphic obj in arrayGraphic)
        {
            obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1.0f);
        }

        Hashtable hash = LsUtiliTween.AddHash_alpha(null, 0f);
        hash = LsUtiliTween.AddHash_time(hash, fadeTime);
        iTween.FadeFrom(gameObject, hash);
	}

    void OnComplete()
    {
        gameObject.SetActive(false);
    }
}
