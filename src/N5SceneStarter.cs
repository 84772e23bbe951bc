/*
 * Creates the global object from prefabGlobal only when N5Application.Static is not yet set. It
 * can also wipe all PlayerPrefs, showing a warning when one is set. It then destroys itself, so
 * its work happens only in this Awake.
 */
using StuckPixel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class N5SceneStarter : MonoBehaviour 
{
    public bool clearPlayerPref;

    public GameObject prefabGlobal;
    public GameObject prefabGlobal_IOS;
    public Text      textClearPrefabWarning;

	void Awake()
	{
        if (N5Application.Static == null)
		{
			GameObject objectGlobal = Instantiate(prefabGlobal);
			objectGlobal.name = "01.Global";
		}

        if( clearPlayerPref )
        {
            if (textClearPrefabWarning)
            {
                textClearPrefabWarning.gameObject.SetActive(true);
            }

            PlayerPrefs.DeleteAll();
            Debug.LogError("clearPlayerPref is on.. will delete player pref Data..");
        }
            
		Destroy(gameObject);
	}
}
