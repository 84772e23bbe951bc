using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Effect control. An instance plays the N5FxPiece effects under it while enabled, and Stop
/// releases them. PlayOnce shows a pooled effect that N5EffectAutoDestruct returns after its
/// duration; at most N5Config.maxPlayOnceEffect run at once, the oldest being cut short.
/// </summary>
public class N5FxControl : MonoBehaviour
{
    public delegate void delegateFxEnd();

    public static List<N5EffectAutoDestruct> listAutoDestruct = new List<N5EffectAutoDestruct>();

    N5FxPiece[] arrayPiece;

    void Awake()
    {
        arrayPiece = GetComponentsInChildren<N5FxPiece>(true);
    }

    void OnEnable()
    {
        foreach (N5FxPiece aPiece in arrayPiece) {
            aPiece.Load();
            aPiece.Play();
        }
    }

    public void Stop()
    {
        foreach (N5FxPiece aPiece in arrayPiece)
            aPiece.Release();
    }

    public static void PlayOnce(string prefabName, Vector3 position, float duration)
    {
        if (listAutoDestruct.Count >= N5Config.Static.maxPlayOnceEffect) {
            listAutoDestruct[0].DestructQuickly();
            listAutoDestruct.RemoveAt(0);
        }

        GameObject objectFx = LsObjectPool.Static.Take(prefabName);
        objectFx.transform.position = position;
        objectFx.SetActive(true);

        N5EffectAutoDestruct autoDestruct = objectFx.AddComponent<N5EffectAutoDestruct>();
        autoDestruct.duration = duration;
        listAutoDestruct.Add(autoDestruct);
    }
}
