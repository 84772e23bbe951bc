/*
 * Runs the lobby screen. On start it calls N5Application's Load, shows the best wave from its save
 * data and sets the leaderboard and achievement buttons to the sign-in state. After a one-second
 * delay it asks for sign-in if needed. Button handlers open and close the play, settings, language
 * and promotion panels. Each panel that opens registers its close handler with N5SceneManager, so
 * Escape closes the most recently opened panel first. Event handlers are subscribed by name in
 * Awake and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using StuckPixel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class N5Lobby : LsState<N5Lobby.State>
{
	public enum State { READY, END }

    public GameObject prefabCanvasPlay;
    
    /// <summary>
    /// setting
    /// </summary>
    public GameObject canvasSetting;
    public Text textSettingMusic;

    /// <summary>
    /// best record
    /// </summary>
    public GameObject bestRecord;
    public Text  textMaxStage;

    /// <summary>
    /// promotion
    /// </summary>
    public GameObject canvasPromotion;
    public RawImage rawIamgePromotion;
    
    /// <summary>
    /// language
    /// </summary>
    public GameObject canvasLanguage;

    public Button buttonLeaderboard;
    public Button buttonAchievement;

    public Text textVersion;

    private void Awake()
    {
        // The event names match the handler methods EVENT_DOWNLOAD_CONFIG_DONE and
        // EVENT_START_GAME below, and both subscriptions are dropped in OnDestroy.
        LsEventListener.AddListener("EVENT_DOWNLOAD_CONFIG_DONE", this);
        LsEventListener.AddListener("EVENT_START_GAME", this);
    }

    // The play dialog's start: the game is played in the play scene.
    void EVENT_START_GAME()
    {
        N5SceneManager.Static.Load();
    }

    IEnumerator Start()
    {
        // The buttons start in the current sign-in state; LoginCallback can only turn them on
        // later, so a failed sign-in leaves them disabled.
        bool isLogined = LsGPGS.Static.isLogined;
        buttonLeaderboard.interactable = isLogined;
        buttonAchievement.interactable = isLogined;

        if (N5Application.Static)
        {
            N5Application.Static.Load();

            // Only a best wave above 1 is shown: maxWave 5 gives "Max Wave : 5", while 0 or 1
            // hides the whole record panel.
            if (N5Application.Static.saveData.maxWave > 1)
            {
                textMaxStage.text = "Max Wave : " + N5Application.Static.saveData.maxWave.ToString();
            }
            else
            {
                bestRecord.SetActive(false);
            }
        }

        // Sign-in waits one second after the lobby starts instead of running in the first frame.
        yield return new WaitForSeconds(1f);

        Signin();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
        }
    }

    private void OnDestroy()
    {
        if (LsAdHelper.Static)
        {
            LsAdHelper.Static.DestroyBanner();
        }

        LsEventListener.RemoveListener(this);
    }

    void EVENT_DOWNLOAD_CONFIG_DONE(N5DataConfig dataConfig, Texture textureBanner)
    {
        rawIamgePromotion.texture = textureBanner;
        // The promotion panel is shown with the downloaded banner, and its close is registered so
        // Escape hides it the same way the close button does.
        canvasPromotion.SetActive(true);

        N5SceneManager.Static.RegisterClose(ON_CLICK_PROMOTION_CLOSE);
    }

    public void LoginCallback(bool success)
    {
        if(success)
        {
            buttonLeaderboard.interactable = true;
            buttonAchievement.interactable = true;
        }
    }

    public void ON_CLICK_PLAY()
    {
        // Each click instantiates a new play canvas from the prefab.
        Instantiate(prefabCanvasPlay);
    }
    
    public void ON_CLICK_GOOGLE()
    {
    }

    public void ON_CLICK_LEADERBOARD()
    {
        if(LsGPGS.Static.isLogined)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void ON_CLICK_ACHIEVEMENT()
    {
        if (LsGPGS.Static.isLogined)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void ON_CLICK_SHARE_LINK()
    {
        // Builds an Android send intent through Unity's Java bridge: plain-text type, an empty
        // subject and a fixed message. The intent is wrapped in a chooser titled Share Game and
        // started from Unity's current activity.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), string.Empty);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "ArkaNights!\nhttps://play.google.com/store/apps/details?id=com.example.arkanights&hl=ko");
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        currentActivity.Call("startActivity", jChooser);
    }

    public void ON_CLICK_SHARE_IMAGE()
    {
        // Started as a coroutine by name so that ShareScreenshot can wait for the end of the frame
        // before sharing.
        StartCoroutine("ShareScreenshot");
    }

    public void ON_CLICK_SETTING()
    {
        canvasSetting.SetActive(true);

        //boolean값을 통해 문구 출력
        var isEnableMusic = N5SoundManager.Static.IsEnableMusic();
        textSettingMusic.text = isEnableMusic ? "Muisc On" : "Music Off";

        // Registering after showing the panel lets Escape close settings through
        // ON_CLICK_SETTING_CLOSE, which removes the same entry.
        N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
    }

    public void ON_CLICK_SETTING_LOGOUT()
    {
        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.Logout();
        }
    }

    public void ON_CLICK_SETTING_MUSIC()
    {
        //bgm setting
        var isEnableMusic = N5SoundManager.Static.IsEnableMusic();
        // Toggles music, then reads the state back so the label shows what the sound manager holds
        // after the change.
        N5SoundManager.Static.EnableMusic(!isEnableMusic);

        isEnableMusic = N5SoundManager.Static.IsEnableMusic();
        textSettingMusic.text = isEnableMusic ? "Muisc On" : "Music Off";
    }

    public void ON_CLICK_SETTING_LANGUAGE()
    {
        // This is registered after the settings close, so with both panels open, Escape closes
        // language first and settings on the next press.
        N5SceneManager.Static.RegisterClose(ON_CLICK_LANGUAGE_CLOSE);
        canvasLanguage.SetActive(true);
    }

    public void ON_CLICK_SETTING_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_CLOSE);
        canvasSetting.SetActive(false);
    }

    public void ON_CLICK_LANGUAGE_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_LANGUAGE_CLOSE);
        canvasLanguage.SetActive(false);
    }

    public void ON_CLICK_LANGUAGE_SELECT(string inParam)
    {
    }

    public void ON_CLICK_PROMOTION_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_PROMOTION_CLOSE);
        canvasPromotion.SetActive(false);
    }

    public void ON_CLICK_PROMOTION_GOTO()
    {
        Debug.Log("ON_CLICK_PROMOTION_GOTO");
    }


    /// <summary>
    /// Requests sign-in only when not signed in; LoginCallback receives the result.
    /// </summary>
    void Signin()
    {
        if (!LsGPGS.Static.isLogined)
        {
            Debug.Log("- request sign in...");
            LsGPGS.Static.Login(LoginCallback);
        }
    }

    IEnumerator ShareScreenshot()
    {
        if(SPAndroidShare.CheckPermissions())
        {
            // Waiting for the end of the frame lets the share read a fully rendered screen.
            // Without permission the coroutine only asks for it, and the user has to tap share
            // again.
            yield return new WaitForEndOfFrame();
            SPAndroidShare.ShareScreenBytes("Check this!", "Look at my score!", true, false);
        }
        else
        {
            SPAndroidShare.AskPermission();
        }

        yield return null;
    }
}
