/*
 * Whenever enabled, restarts a loop that tweens a 45-degree turn about the up axis every
 * rotateDelay seconds.
 */
using System.Collections;
using UnityEngine;

public class N5RedirectControl : MonoBehaviour
{
    public float rotateDelay = 2.5f;    //间隔
    void OnEnable()
    {
        StopCoroutine("CoroutineRotate");
        StartCoroutine("CoroutineRotate");
    }

    IEnumerator CoroutineRotate()
    {
        // Chosen once per start: an even random value turns +45 degrees each step, an odd one -45.
        float rotateDirection =
            Random.Range(0, int.MaxValue) % 2 == 0 ? 1.0f : -1.0f;
        while (true) {
            yield return new WaitForSeconds(rotateDelay);
            iTween.RotateAdd(gameObject, Vector3.up * 45.0f * rotateDirection, 0.2f);
        }
    }
}
