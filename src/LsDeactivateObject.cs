/*
 * Turns its GameObject off deactivateDelay seconds after each enable; restarting the coroutine in
 * OnEnable gives every activation the full delay.
 */
using UnityEngine;
using System.Collections;

public class LsDeactivateObject : MonoBehaviour {

	public float deactivateDelay = 1f;

	void OnEnable (){
		StopCoroutine("CoroutineDeactivate");
		StartCoroutine("CoroutineDeactivate");
	}

	IEnumerator CoroutineDeactivate (  ) {
		yield return new WaitForSeconds(deactivateDelay);
		gameObject.SetActive(false);
	}
}
