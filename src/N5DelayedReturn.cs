/*
 * Returns this object to the pool once delay seconds have passed after each enable, and restarts
 * the wait if the object is enabled again.
 */
using UnityEngine;
using System.Collections;

public class N5DelayedReturn : MonoBehaviour
{
    public float delay = 1.5f;

    void OnEnable()
    {
        StopCoroutine("CoroutineDelayedReturn");
        StartCoroutine("CoroutineDelayedReturn");
    }

    IEnumerator CoroutineDelayedReturn()
    {
        yield return new WaitForSeconds(delay);
        LsObjectPool.Static.Return(gameObject);
    }
}
