/*
 * Each time the object is enabled, iTween shakes its rotation by an amount of 2.5 on every axis
 * over 20 seconds.
 */
using UnityEngine;
using System.Collections;

public class LsITweenShake : MonoBehaviour
{
	//-----------------------
	// Function.
	//-----------------------
	void OnEnable()
	{
		Hashtable hash = LsUtiliTween.AddHash_amount(null, new Vector3(2.5f, 2.5f, 2.5f));
		hash = LsUtiliTween.AddHash_time(hash, 20f);
		iTween.ShakeRotation(this.gameObject, hash);
	}
}
