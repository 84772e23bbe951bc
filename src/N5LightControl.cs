/*
 * Decides whether real-time shadows are on and applies that to a main light and to tile renderers.
 * The setting comes from a saved preference, or on first run from the CPU core count. Awake picks
 * it and sets the light, then Start applies it to the tiles. EnableRTShadow changes all three,
 * saves the choice and broadcasts it. A static field holds the live instance.
 */
using UnityEngine;

public class N5LightControl : MonoBehaviour {
    public static	N5LightControl	Static			= null;
    public	Light		lightMain;
    public	MeshRenderer[]	arrayTiles;

    private bool enableRTShadow = true;
    
	void Start () {
        foreach (var rd in arrayTiles) {
            rd.receiveShadows = enableRTShadow;
        }
    }

    void Awake() {
        if (PlayerPrefs.HasKey("ENABLE_RT_SHADOW") == true) {
            // Saved previously
            enableRTShadow = (PlayerPrefs.GetInt("ENABLE_RT_SHADOW", 1) == 1) ? true : false;
        } else {
            // First time, check device
            if (SystemInfo.processorCount < 4 && SystemInfo.processorCount != 0) {
                // Fewer than four cores, e.g. 2, disables shadows; a reported count of 0 falls
                // through to enabled.
                enableRTShadow = false;
            } else {
                enableRTShadow = true;
            }
        }

        Debug.LogWarning("Processor Count - " + SystemInfo.processorCount);

        if (enableRTShadow == true) {
            lightMain.shadows = LightShadows.Hard;
        } else {
            lightMain.shadows = LightShadows.None;
        }

        Static = this;
    }

    void OnDestroy() {
        Static = null;
    }

    /// <summary>
    /// Enables the RT shadow.
    /// </summary>
    /// <param name="inEnable">enable = true</param>
    public void EnableRTShadow(bool inEnable) {
        // Calls with the current value do nothing: no save, broadcast or renderer update.
        if (inEnable != enableRTShadow) {
            PlayerPrefs.SetInt("ENABLE_RT_SHADOW", (inEnable == true) ? 1 : 0 );
            enableRTShadow = inEnable;

            if (inEnable == true) {
                lightMain.shadows = LightShadows.Hard;
            } else {
                lightMain.shadows = LightShadows.None;

            }

            LsEventListener.Broadcast( "EVENT_ENABLE_RT_SHADOW", inEnable );

            foreach (var rd in arrayTiles) {
                rd.receiveShadows = enableRTShadow;
            }
        }
    }

    public bool IsEnableRTShadow() {
        return enableRTShadow;
    }
}
