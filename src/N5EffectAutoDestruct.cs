/*
 * Waits until duration seconds pass or DestructQuickly is called, then returns the object to the
 * pool if its static reference tests true, drops this component from the shared auto-destruct list
 * and destroys only this component.
 */
using UnityEngine;
using System.Collections;

public class N5EffectAutoDestruct : MonoBehaviour
{
    public float duration = 0f;
    bool destructQuickly = false;

    // Use this for initialization
    void Start()
    {
        StartCoroutine("CoroutineDestruct");
    }

    public void DestructQuickly()
    {
        destructQuickly = true;
    }

    IEnumerator CoroutineDestruct()
    {
        float timeAccum = 0f;
        // Both conditions are checked once per frame, so a DestructQuickly call ends the wait on
        // the next frame.
        while (false == destructQuickly &&
                timeAccum <= duration)
        {
            timeAccum += Time.deltaTime;
            yield return null;
        }

        if (true == (bool)LsObjectPool.Static)
        {
            LsObjectPool.Static.Return(gameObject);
        }

        if (true == N5FxControl.listAutoDestruct.Contains(this))
        {
            N5FxControl.listAutoDestruct.Remove(this);
        }
        destructQuickly = false;
        Destroy(this);
    }
}
