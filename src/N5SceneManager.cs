/*
 * Holds scene-wide UI state: a full-screen fade image, a waiting mask, a message box and a stack
 * of close handlers for the Escape key. Awake publishes Static, reads the start wave and client
 * version, and subscribes to EVENT_ENABLE_WAIT_MASK. Start sizes the fade image and fades in. Load
 * fades out, clears the close stack and loads S2_Play. Panels push their close action with
 * RegisterClose and pop it with UnregisterClose, and Update calls the newest one on Escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StuckPixel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class N5SceneManager : LsState<N5SceneManager.Scene>
{
    public enum Scene
    {
        S0_LOBBY,
        S1_LOAD,
        S2_PLAY,
        END
    }

    public static N5SceneManager Static;

    // Properties

    public Image imageFade;

    public int startWave = 1;

    public Scene sceneCurrent;
    public bool protectESC;

    public bool isRestart = true;
    
    public float timeFade = 0.5f;

    /// <summary>
    /// Ui Objects
    /// </summary>
    public GameObject objectFade;
    public GameObject objectWaitingMask;
    public GameObject objectMessage;
    public Text textWaintingMessage;


	// Fields

    bool onFading;

    Color colorFade;

    /// <summary>
    /// Used as a stack: the last action added is the one Escape runs. Each close handler in the
    /// lobby unregisters itself, which pops it.
    /// </summary>
    List<Action> listCloseFunction = new List<Action>();


    public N5SceneManager()
    {
    }

    // MonoBehaviour

    void Awake()
    {
        Static = this;
        
        startWave = N5Config.Static.startWave;

         // Reads the Resources text asset named version as the client version string; the asset
         // must exist because its text is read without a null check.
         TextAsset textAsset = Resources.Load<TextAsset>("version");
         N5Config.Static.clientVersion = textAsset.text;
         Debug.LogWarning("Client Version - " + N5Config.Static.clientVersion);

         LsEventListener.AddListener("EVENT_ENABLE_WAIT_MASK", this);
    }

    IEnumerator Start()
    {
        // FadeIn

        RectTransform rectTransform = imageFade.gameObject.GetComponent<RectTransform>();
        // Sizing the fade image to the screen in pixels makes it cover the whole view. The
        // original color is kept so the fades change only alpha.
        rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);

        colorFade = imageFade.color;

        yield return null;

        Fadein();
    }

    void OnDestroy()
    {
        Static = null;
        LsEventListener.RemoveListener(this);
    }

    void Update()
    {
        if (protectESC)
            return;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape is ignored when there is no game master or while the waiting mask, nickname
            // canvas or message box is showing. It is also ignored in game states other than
            // ON_GAME, IDLE and READY.
            if (N5GameMaster.Static == null)
                return;

            if (objectWaitingMask.activeSelf)
                return;

            if (N5GameServerIf.Static.canvasNickname.activeSelf)
                return;

            if (objectMessage.activeSelf)
                return;


            if (N5GameMaster.Static.GetState() == N5GameMaster.Status.ON_GAME)
            {

                // Pause
                if (listCloseFunction.Count > 0)
                {
                    // The newest registered close runs first. With none registered, Escape in game
                    // opens the pause menu, while in IDLE or READY it broadcasts EVENT_UI_EXIT.
                    listCloseFunction[listCloseFunction.Count - 1]();
                }
                else
                {
                    if (N5GameMaster.Static)
                    {
                        N5GameMaster.Static.pauseRoot.SetActive(true);
                    }
                }
            }
            
            else if (N5GameMaster.Static.GetState() == N5GameMaster.Status.IDLE || N5GameMaster.Static.GetState() == N5GameMaster.Status.READY)
            {
                if (listCloseFunction.Count > 0)
                {
                    listCloseFunction[listCloseFunction.Count - 1]();
                }
                else
                {
                    LsEventListener.Broadcast("EVENT_UI_EXIT");
                }
            }
                        
        }

    }

    // Event Listener
    
    public void EVENT_ENABLE_WAIT_MASK(bool inEnable, string inMessage = "")
    {
        objectWaitingMask.SetActive(inEnable);
        Debug.LogWarning("EVENT_ENABLE_WAIT_MASK - " + inEnable);
    }
    
    public void MessageBox(N5UIDialogMessage.Type inType, bool inEnable, string inTitle, string inMessage, Action<N5UIDialogMessage.Result> inDelegate = null)
    {
        // The dialog object is toggled before the early returns. Passing false hides it, and a
        // missing N5UIDialogMessage leaves it shown but not initialized.
        objectMessage.SetActive(inEnable);

        if (inEnable == false)
            return;

        N5UIDialogMessage script = objectMessage.GetComponent<N5UIDialogMessage>();
        if (script == null)
            return;

        script.Initialize(inType, inTitle, inMessage, inDelegate);
    }

    public void MessageBox(N5UIDialogMessage.Type inType, bool inEnable, string inTitle, string inMessage, string inOK, string inCancel, Action<N5UIDialogMessage.Result> inDelegate = null)
    {
        objectMessage.SetActive(inEnable);

        if (inEnable == false)
            return;

        N5UIDialogMessage script = objectMessage.GetComponent<N5UIDialogMessage>();
        if (script == null)
            return;

        script.Initialize(inType, inTitle, inMessage, inOK, inCancel, inDelegate);
    }


    // Methods

    public void Load()
    {
        StartCoroutine(CoroutineLoadScene());
    }

    public void RegisterClose(Action inAction)
    {
        // Delegates compare by method and target, so registering the same handler twice keeps one
        // entry at its first position.
        if (listCloseFunction.Contains(inAction) == false)
        {
            listCloseFunction.Add(inAction);
        }
    }

    public void UnregisterClose(Action inAction)
    {
        if (listCloseFunction.Contains(inAction))
        {
            listCloseFunction.Remove(inAction);
        }
    }

    public void UnregisterCloseAll()
    {
        listCloseFunction.Clear();
    }

    public void Fadein()
    {
        StartCoroutine(CoroutineFadein());
    }

    public void Fadeout()
    {
        StartCoroutine(CoroutineFadeout());
    }

    IEnumerator CoroutineLoadScene()
    {
        objectFade.SetActive(true);

        // The fade-out finishes before loading starts. The close stack is cleared because its
        // handlers act on panels of the scene being replaced.
        yield return StartCoroutine("CoroutineFadeout");

        UnregisterCloseAll();
        yield return SceneManager.LoadSceneAsync("S2_Play");

        objectFade.SetActive(false);
    }

    IEnumerator CoroutineFadein()
    {
        onFading = true;
        imageFade.enabled = true;

        Color colorCurrent = colorFade;

        colorCurrent.a = 1;
        imageFade.color = colorCurrent;

        // The fade steps by real elapsed time. With timeFade 0.5, a 0.02 s frame lowers alpha by
        // 0.04, so the fade takes about 0.5 s at any frame rate, even with timeScale 0.
        float prevTime = Time.realtimeSinceStartup;

        while (true)
        {
            float deltaTime = Time.realtimeSinceStartup - prevTime;
            colorCurrent.a -= deltaTime / timeFade;

            imageFade.color = colorCurrent;

            // Alpha below 0.01 counts as done, and the image is then disabled rather than left as
            // a nearly transparent overlay.
            if (colorCurrent.a < 0.01f)
                break;

            prevTime = Time.realtimeSinceStartup;
            yield return null;
        }

        imageFade.enabled = false;
        onFading = false;
    }

    IEnumerator CoroutineFadeout()
    {
        onFading = true;
        imageFade.enabled = true;

        Color colorCurrent = colorFade;

        colorCurrent.a = 0;
        imageFade.color = colorCurrent;


        float prevTime = Time.realtimeSinceStartup;

        while (true)
        {
            float deltaTime = Time.realtimeSinceStartup - prevTime;
            colorCurrent.a += deltaTime / timeFade;

            imageFade.color = colorCurrent;

            // Alpha above 0.99 counts as fully covered; the short extra wait below follows.
            if (colorCurrent.a > 0.99f)
                break;

            prevTime = Time.realtimeSinceStartup;
            yield return null;
        }

        // Real time, as the fade above, so this wait also completes at timeScale 0.
        float timeEnd = Time.realtimeSinceStartup + 0.1f;
        while (Time.realtimeSinceStartup < timeEnd)
            yield return null;

        colorCurrent.a = 1;
        onFading = false;
    }
}
