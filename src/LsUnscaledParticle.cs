/*
 * Keeps a ParticleSystem playing while the game is paused, advancing it by real frame time
 * whenever timeScale is almost zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class LsUnscaledParticle : MonoBehaviour {

    private ParticleSystem particleSystemCache;
    private void Awake()
    {
        particleSystemCache = gameObject.GetComponent<ParticleSystem>();
    }
    void Update ()
    {
        if (particleSystemCache && Time.timeScale < 0.01f)
        {
            particleSystemCache.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
