// Stand-in for the Cartoon FX "auto destruct" helper: once the ParticleSystem on its object has run
// its duration (a looping one never ends), the object is destroyed, or only deactivated when
// OnlyDeactivate is set.
using System.Collections;
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable() { StartCoroutine(CheckIfAlive()); }

    IEnumerator CheckIfAlive()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        if (!ps || ps.loop) yield break;
        yield return new WaitForSeconds(ps.duration);
        if (OnlyDeactivate) gameObject.SetActive(false);
        else Destroy(gameObject);
    }
}
