/*
 * Runs the in-game skill buttons, a knight-power warning icon, fireball tile markers, the
 * leaderboard, achievement and share dialogs, and the settings screen for N5GameMaster.
 * CoroutineCheckSkillButton polls the skill and knight conditions in an endless loop. It only acts
 * when a button's interactable state flips, and then it broadcasts GUI effects, pulses the button
 * and shows tips whose counts are saved. The Spell methods cast through spellManager and set
 * needUpdateSkillButton. Sharing runs in order: MakeScreenshotPath picks a file, CoroutineCapture
 * writes the PNG, the share picker opens, and ExecuteShare sends the image to the chosen platform.
 * Settings maps SystemLanguage to dropdown indexes 0 to 10, and ON_CLICK_SETTING_LANGUAGE maps
 * them back, saves the choice under "LANGUAGE" and reloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.Status>
{
    /// <summary>
    /// Endless loop that checks one button per frame in a fixed rotation: thunder, spear trap,
    /// heal, knight manage, then state sampling. A full pass spans five yields. Broadcasts, tweens
    /// and tips fire only on transitions, because each block is skipped while the button's
    /// interactable already matches the condition.
    /// </summary>
    private IEnumerator CoroutineCheckSkillButton()
    {
        N5EnemyForce.State preStateEnemy = N5EnemyForce.State.END;
        N5UnitPlayer.State preStatePlayer = N5UnitPlayer.State.END;

        // The tip counters are incremented on this save object and persisted right away, so the
        // per-tip limits hold across sessions.
        GameSaveData saveData = N5Application.Static.saveData;
        while (true)
        {
            // Cleared at the start of every pass; SpellThunder, SpellSpearTrap, SpellHeal and
            // ON_CLICK_Skill1 set it again after a cast.
            needUpdateSkillButton = false;

            // The button state comes from CanSpellMethoEnableButton, but the tip below uses
            // CanSpellMetho, so an enabled button shows no tip unless that check holds too.
            var conditionSpellThunder = CanSpellMethoEnableButton();
            if (buttonSkill1.interactable != conditionSpellThunder)
            {
                buttonSkill1.interactable = conditionSpellThunder;
                if (conditionSpellThunder)
                {
                    LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
                }
                else
                {
                    LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
                }
                // Enabling starts the pulse tween and disabling stops it and resets the scale; see
                // TweenEnableButton.
                TweenEnableButton(buttonSkill1.gameObject, conditionSpellThunder);

                if (CanSpellMetho())
                {
                    // The tip shows at most displaySkillTipCount1 times. For example, with a limit
                    // of 2 and a saved count of 1, the next enabling transition shows it and
                    // stores 2, and later transitions show nothing.
                    if (saveData.tipSkillDisplay1 < N5Config.Static.displaySkillTipCount1 && !tipSkill1.activeSelf)
                    {
                        tipSkill1.SetActive(true);
                        saveData.tipSkillDisplay1++;
                        N5Application.Static.Save();
                    }
                }
                else
                {
                    if (tipSkill1.activeSelf)
                    {
                        tipSkill1.SetActive(false);
                    }
                }
            }

            yield return null;

            // Spear trap follows the same pattern as thunder, plus a ground mark that shows the
            // column the trap will cover.
            var conditionSpellSpearTrap = CanSpellSpearTrapEnableButton();
            if (buttonSkill2.interactable != conditionSpellSpearTrap)
            {
                buttonSkill2.interactable = conditionSpellSpearTrap;
                if (conditionSpellSpearTrap)
                {
                    LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
                }
                else
                {
                    LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
                }
                TweenEnableButton(buttonSkill2.gameObject, conditionSpellSpearTrap);


                // The arena is split into 4-unit columns measured from enemyForce.leftTop, and the
                // mark sits at the column centre. For example, with leftTop x = -3 and player x =
                // 13: (13 - -3) / 4 = 4, so the mark goes to -3 + 16 + 2 = 15 and tileX 4 is
                // broadcast.
                if (conditionSpellSpearTrap && !objectSpearMark.activeSelf)
                {
                    objectSpearMark.SetActive(true);
                    var positionMark = objectSpearMark.transform.position;
                    var tileX = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / 4f);
                    positionMark.x = enemyForce.leftTop.position.x + (tileX * 4f) + 2f;
                    objectSpearMark.transform.position = positionMark;
                    LsEventListener.Broadcast("EVENT_RECENT_SPEAR_POSITION_X", tileX);
                }

                if (CanSpellSpearTrap())
                {
                    if (saveData.tipSkillDisplay2 < N5Config.Static.displaySkillTipCount2 && !tipSkill2.activeSelf)
                    {
                        tipSkill2.SetActive(true);
                        saveData.tipSkillDisplay2++;
                        N5Application.Static.Save();
                    }
                }
                else
                {
                    if (tipSkill2.activeSelf)
                    {
                        tipSkill2.SetActive(false);
                    }
                    // The mark is hidden together with the tip whenever CanSpellSpearTrap fails on
                    // a transition, even if the button itself just became enabled.
                    if (objectSpearMark.activeSelf)
                    {
                        objectSpearMark.SetActive(false);
                    }
                }

            }

            yield return null;

            var conditionSpellHeal = CanSpellHeal();
            if (buttonSkill3.interactable != conditionSpellHeal)
            {
                buttonSkill3.interactable = conditionSpellHeal;
                if (conditionSpellHeal)
                {
                    LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
                }
                else
                {
                    LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
                }
                TweenEnableButton(buttonSkill3.gameObject, conditionSpellHeal);

                // Heal uses the same condition for the button and the tip, so the tip can appear
                // on any enabling transition within its saved limit.
                if (conditionSpellHeal)
                {
                    if (saveData.tipSkillDisplay3 < N5Config.Static.displaySkillTipCount3 && !tipSkill3.activeSelf)
                    {
                        tipSkill3.SetActive(true);
                        saveData.tipSkillDisplay3++;
                        N5Application.Static.Save();
                    }
                }
                else
                {
                    if (tipSkill3.activeSelf)
                    {
                        tipSkill3.SetActive(false);
                    }
                }

            }

            yield return null;

            var conditionKnightManage = CanManageKnight();
            if (buttonKnightManage.interactable != conditionKnightManage)
            {
                buttonKnightManage.interactable = conditionKnightManage;
                TweenEnableButton(buttonKnightManage.gameObject, conditionKnightManage);

                // The knight tip appears when active knights exceed the table maximum for the
                // current princess level. This loop only turns it on and never hides it.
                if (conditionKnightManage)
                {
                    var haveKnight = N5Inven.Static.GetHaveKnightActive();
                    var haveKnightMax = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
                    if (haveKnight > haveKnightMax && !tipKnightManage.activeSelf)
                    {
                        tipKnightManage.SetActive(true);
                    }
                }
            }

            yield return null;

            preStateEnemy = enemyForce.GetState();
            preStatePlayer = playerScript.GetState();

            yield return null;
        }
    }

    /// <summary>
    /// Once per second, picks one of three warning images and its red tint from how far the stage
    /// number exceeds the knights' attack power. Waves 1 to 5 skip the check entirely.
    /// </summary>
    private IEnumerator CoroutineKnightManageButton()
    {
        while (true)
        {
            if (currentWave <= 5)
            {
                yield return new WaitForSeconds(1.0f);
                continue;
            }

            var normalMobPower = currentStage;
            var knightPower = N5Inven.Static.GetAttackPower();
            // The result is the excess of stage over power in percent, floored at zero. For
            // example, stage 150 with power 100 gives 150 - 100 = 50, and stage 80 with power 100
            // gives -20, which is clamped to 0.
            var percentPower = (int)((float)normalMobPower / (float)knightPower * 100f) - 100;
            if (percentPower < 0) { percentPower = 0; }

            // The tint strength scales percentPower over the span from Image0 to Image2 and is
            // clamped to 0..1. For example, with thresholds 0 and 100 and percentPower 50, the
            // ratio is 0.5 and the colour is (1, 0.5, 0.5, 1), so greater excess gives a redder
            // image.
            var percentRatio = (float)percentPower / (float)(N5Config.Static.percentKnightManageImage2 - N5Config.Static.percentKnightManageImage0);
            percentRatio = Mathf.Clamp01(percentRatio);
            var targetColor = Color.white;
            targetColor.g = 1.0f - percentRatio;
            targetColor.b = 1.0f - percentRatio;

            GameObject activeObject = null, deactiveObject0 = null, deactiveObject1 = null;
            // Thresholds are checked in ascending order: below Image0 picks image 0, below Image1
            // picks image 1, otherwise image 2. Exactly one image is chosen and the other two are
            // marked for hiding.
            if (percentPower < N5Config.Static.percentKnightManageImage0)
            {
                activeObject = imageKnightManage0.gameObject;
                deactiveObject0 = imageKnightManage1.gameObject;
                deactiveObject1 = imageKnightManage2.gameObject;
            }
            else if (percentPower < N5Config.Static.percentKnightManageImage1)
            {
                activeObject = imageKnightManage1.gameObject;
                deactiveObject0 = imageKnightManage0.gameObject;
                deactiveObject1 = imageKnightManage2.gameObject;
            }
            else
            {
                activeObject = imageKnightManage2.gameObject;
                deactiveObject0 = imageKnightManage0.gameObject;
                deactiveObject1 = imageKnightManage1.gameObject;
            }

            // The tween's target colour is written only when the chosen image is newly activated,
            // so the tint changes only when the selection moves to another image.
            if (activeObject && !activeObject.activeSelf)
            {
                activeObject.SetActive(true);
                var tweenColor = activeObject.GetComponent<TweenColor>();
                if (tweenColor)
                {
                    tweenColor.to = targetColor;
                }
            }
            if (deactiveObject0 && deactiveObject0.activeSelf)
            {
                deactiveObject0.SetActive(false);
            }
            if (deactiveObject1 && deactiveObject1.activeSelf)
            {
                deactiveObject1.SetActive(false);
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Turns the scale pulse on or off for a button that has a TweenScale; a button without one is
    /// left untouched. Enabling ping-pongs between the tween's start and targetScale (1.025 by
    /// default) every 0.2 s. Disabling also snaps the scale back to one, so the button does not
    /// freeze mid-pulse.
    /// </summary>
    private void TweenEnableButton(GameObject inTarget, bool inEnable, float targetScale = 1.025f)
    {
        var tween = inTarget.GetComponent<TweenScale>();
        if (tween)
        {
            tween.to = Vector3.one * targetScale;
            tween.enabled = inEnable;
            tween.style = UITweener.Style.PingPong;
            tween.duration = 0.2f;
            if (!inEnable)
            {
                inTarget.transform.localScale = Vector3.one;
            }
            // Restarting from the beginning makes each enabling transition begin a fresh pulse.
            tween.ResetToBeginning();
        }
    }

    /// <summary>
    /// Lays 11 pooled marker tiles down the player's column, one every 0.025 s. The markers stay
    /// until other code clears onFireballMark, and then they go back to the pool.
    /// </summary>
    IEnumerator CoroutineFireballMark()
    {
        onFireballMark = true;

        var tileX = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / 4f);
        var tilePositionOffset = new Vector3(0f, 0.1f, 0f);

        // listFireballMarkTemp is shared state and is emptied here. The tiles from a previous run
        // are still listed until this point, after their return to the pool.
        listFireballMarkTemp.Clear();

        var tileZ = 10;
        while (tileZ >= 0)
        {
            var tileObject = LsObjectPool.Static.Take("tile_over");
            // tileZ counts from 10 down to 0, so z runs from -38 (tileZ 10) to 2 (tileZ 0), each
            // at the centre of a 4-unit tile. The x value uses the same column centre as the spear
            // mark.
            var positionFromTile = new Vector3((tileX * 4f) + 2f, 0f, (-tileZ * 4f) + 2f);
            tileObject.transform.position = enemyForce.leftTop.position + positionFromTile + tilePositionOffset;
            tileObject.SetActive(true);
            listFireballMarkTemp.Add(tileObject);

            yield return new WaitForSeconds(0.025f);
            --tileZ;
        }

        // The tiles remain on screen while this polls each frame for the flag to drop.
        while (onFireballMark)
        {
            yield return null;
        }

        foreach (var aThrowMark in listFireballMarkTemp)
        {
            LsObjectPool.Static.Return(aThrowMark);
        }
    }

    /// <summary>
    /// Casts only when CanSpellMetho holds; the gem cost is deducted by ON_CLICK_Skill1, not here.
    /// Clearing canSkillMeteoPerWave marks the thunder cast as used for the wave.
    /// </summary>
    void SpellThunder()
    {
        if (CanSpellMetho())
        {
            if (spellManager)
            {
                spellManager.Spell_Thunder();
            }
            EVENT_REFRESH_UI();

            needUpdateSkillButton = true;
            canSkillMeteoPerWave = false;
        }
    }

    /// <summary>
    /// Unlike SpellThunder, this deducts spellCostGemSpearTrap itself. It also clears
    /// canSkillSpearPerWave.
    /// </summary>
    void SpellSpearTrap()
    {
        if (CanSpellSpearTrap())
        {
            if (spellManager)
            {
                spellManager.Spell_SpearTrap();
            }
            N5Inven.Static.haveGem -= N5Config.Static.spellCostGemSpearTrap;
            EVENT_REFRESH_UI();
            canSkillSpearPerWave = false;

            needUpdateSkillButton = true;
        }
    }

    /// <summary>
    /// Heal changes no gem count and no per-wave flag here; only CanSpellHeal gates it.
    /// </summary>
    void SpellHeal()
    {
        if (CanSpellHeal())
        {
            if (spellManager)
            {
                spellManager.Spell_Heal();
            }
            EVENT_REFRESH_UI();

            needUpdateSkillButton = true;
        }
    }

    public void ON_CLICK_START()
    {
        Instantiate(prefabCanvasPlay);
        startRoot.SetActive(false);
    }

    /// <summary>
    /// Exit from pause reuses the completed-ad path, which returns to the start screen.
    /// </summary>
    public void ON_CLICK_EXIT()
    {
        pauseRoot.SetActive(false);
        CallbackAdsFinishedGameOver(true);
    }

    /// <summary>
    /// Waits one frame, then swaps the result and smoke roots for the start root and restarts
    /// BGM_1.
    /// </summary>
    IEnumerator CoroutineAdsFinished()
    {
        yield return null;

        LsEventListener.Broadcast("EVENT_GOTO_IDLE");
        resultRoot.SetActive(false);
        objectSmokeRoot.SetActive(false);
        startRoot.SetActive(true);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
    }

    /// <summary>
    /// An ad that was not completed leaves the screen as it is.
    /// </summary>
    public void CallbackAdsFinishedGameOver(bool isComplete)
    {
        if (isComplete)
        {
            StartCoroutine("CoroutineAdsFinished");
        }
    }

    /// <summary>
    /// Opens the rank dialog only when online, when it is not already open and when server auth is
    /// done. Nulling the three cached arrays makes CoroutineLeaderboard fetch fresh data for
    /// whichever type it is given.
    /// </summary>
    public void ON_CLICK_LEADERBOARD()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
            return;
        }

        if (dialogRank.activeSelf)
        {
            return;
        }

        if (!N5GameServerIf.Static.doneGameServerAuth)
        {
            return;
        }

        var rank = dialogRank.GetComponent<N5UIDialogRank>();
        rank.arrayLevel = null;
        rank.arrayStage = null;
        rank.arrayPower = null;

        LsEventListener.Broadcast("EVENT_UI_DIALOG_RANK", N5UIDialogRank.Type.STAGE);
    }

    /// <summary>
    /// Chooses the server query and cached array by type; any type other than STAGE or LEVEL uses
    /// the attack ranking. With no cache, it queries the server behind a wait mask. Otherwise it
    /// clones the cache, then opens and initializes the dialog with the result.
    /// </summary>
    IEnumerator CoroutineLeaderboard(N5UIDialogRank.Type type)
    {
        var selectedSuccess = false;
        var waitServerData = true;
        RalreVio.RankingInfo[] arrayInfo = null;

        var scriptRank = dialogRank.GetComponent<N5UIDialogRank>();

        System.Action<string, System.Action<RalreVio.RankingInfo[]>, System.Action<RalreVio.Resp>> delegateSelection = null;
        bool needServerConnect = false;
        RalreVio.RankingInfo[] arrayRanking = null;
        if (type == N5UIDialogRank.Type.STAGE)
        {
            delegateSelection = RalreVio.Connect.Instance.SelectRankingStage;
            arrayRanking = scriptRank.arrayStage;
            needServerConnect = (arrayRanking == null);
        }
        else if (type == N5UIDialogRank.Type.LEVEL)
        {
            delegateSelection = RalreVio.Connect.Instance.SelectRankingLevel;
            arrayRanking = scriptRank.arrayLevel;
            needServerConnect = (arrayRanking == null);
        }
        else
        {
            delegateSelection = RalreVio.Connect.Instance.SelectRankingAttack;
            arrayRanking = scriptRank.arrayPower;
            needServerConnect = (arrayRanking == null);
        }

        // The dialog's buttons are disabled while data is loading.
        if (scriptRank)
        {
            scriptRank.EnableButton(false);
        }
        else
        {
            yield break;
        }

        if (needServerConnect)
        {
            LsEventListener.Broadcast("EVENT_ENABLE_WAIT_MASK", true, string.Empty);
            try
            {
                delegateSelection(N5GameServerIf.Static.userIdxRecent,
                    delegate (RalreVio.RankingInfo[] inArray)
                    {
                        // The result is cloned. An empty array leaves selectedSuccess false, so
                        // the dialog is not opened; the error callback only ends the wait.
                        arrayInfo = (RalreVio.RankingInfo[])inArray.Clone();
                        if (arrayInfo.Length > 0)
                        {
                            selectedSuccess = true;
                        }
                        waitServerData = false;
                    },
                    delegate (RalreVio.Resp resp)
                    {
                        waitServerData = false;
                    });
            }
            catch (System.Exception)
            {
                // A synchronous exception hides the mask and ends without opening the dialog.
                LsEventListener.Broadcast("EVENT_ENABLE_WAIT_MASK", false, string.Empty);
                yield break;
            }

            waitServerData = true;
            // Polls each frame until one of the two callbacks clears the flag.
            while (waitServerData)
            {
                yield return null;
            }

            LsEventListener.Broadcast("EVENT_ENABLE_WAIT_MASK", false, string.Empty);
        }
        else
        {
            // A cached array is cloned so the dialog gets its own copy.
            arrayInfo = (RalreVio.RankingInfo[])arrayRanking.Clone();
            selectedSuccess = true;
        }


        if (selectedSuccess)
        {
            scriptRank = dialogRank.GetComponent<N5UIDialogRank>();
            if (scriptRank)
            {
                dialogRank.SetActive(true);
                // Close is removed before it is added, so reopening the dialog does not leave the
                // same handler registered twice.
                N5SceneManager.Static.UnregisterClose(scriptRank.Close);
                N5SceneManager.Static.RegisterClose(scriptRank.Close);
                // Waits until the dialog's own initialization coroutine has finished with the
                // fetched data.
                yield return scriptRank.StartCoroutine(scriptRank.CoroutineInitialize(arrayInfo, type));
            }
        }

        yield return null;
    }

    /// <summary>
    /// Shows the achievement dialog when online and restarts its CoroutineInitialize by name, so
    /// each open reinitializes from the start.
    /// </summary>
    public void ON_CLICK_ACHIEVEMENT()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
            return;
        }

        dialogAchieve.SetActive(true);
        var scriptAchieve = dialogAchieve.GetComponent<N5UIDialogAchieve>();
        var isThereRewardStage = N5UIDialogAchieve.IsThereReward(N5CSVParserAchieve.Type.stage);
        var isThereRewardLevel = N5UIDialogAchieve.IsThereReward(N5CSVParserAchieve.Type.level);
        if (!isThereRewardStage && isThereRewardLevel)
        {
        }

        scriptAchieve.StopCoroutine("CoroutineInitialize");
        scriptAchieve.StartCoroutine("CoroutineInitialize");
        N5SceneManager.Static.RegisterClose(scriptAchieve.Close);
    }

    public void ON_CLICK_SHARE()
    {
        // Stopping by name before starting lets only one share run at a time; true adds the
        // share-screen overlay to the capture.
        StopCoroutine("CoroutineShareScreen");
        StartCoroutine("CoroutineShareScreen", true);
    }

    public void ON_CLICK_SHARE_SPECIAL_KNIGHT()
    {
        // false captures the current screen without the share-screen overlay.
        StopCoroutine("CoroutineShareScreen");
        StartCoroutine("CoroutineShareScreen", false);
    }

    /// <summary>
    /// Waits until the end of the frame, when the rendered image can be read, then copies the whole
    /// screen into an RGB24 texture. It encodes the texture as PNG, destroys the texture and writes
    /// the bytes to savePath.
    /// </summary>
    private IEnumerator CoroutineCapture(string savePath)
    {
        yield return new WaitForEndOfFrame();

        var captureTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        captureTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, true);
        captureTexture.Apply();

        var bytes = captureTexture.EncodeToPNG();
        Destroy(captureTexture);
        File.WriteAllBytes(savePath, bytes);
        Debug.Log("CoroutineCapture - " + savePath);
    }

    /// <summary>
    /// Asks Android's Environment for the external storage directory and builds a file path there.
    /// A path string shorter than 5 characters makes it return null, and callers then stop.
    /// </summary>
    private string MakeScreenshotPath()
    {

        var saveFolderPath = string.Empty;

        using (var unityPlayer = new AndroidJavaClass("android.os.Environment"))
        {
            using (var unityActivity = unityPlayer.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {
                saveFolderPath = unityActivity.Call<string>("toString");
            }
        }

        if (saveFolderPath.Length < 5)
        {
            return null;
        }

        // The name is "screenshot", a random non-negative int and ".png", for example
        // screenshot12345.png.
        var saveFilePath = "screenshot" + Random.Range(0, int.MaxValue).ToString() + ".png";
        return Path.Combine(saveFolderPath, saveFilePath);
    }

    /// <summary>
    /// Acts on the platform the user picked in the share dialog. NONE returns false, so the caller
    /// skips its wait. Four choices send the image to their platform, any other selection shows the
    /// SHARE_DONE message, and both of those return true.
    /// </summary>
    private bool ExecuteShare(string imagePath)
    {
        var scriptShare = dialogShare.GetComponent<N5UIDialogShare>();
        if (scriptShare.selected == N5UIDialogShare.Selected.NONE)
        {
            return false;
        }

        if (scriptShare.selected == N5UIDialogShare.Selected.WECHAT)
        {
            N5ShareInterface.Static.ShareImage(imagePath, PlatformType.WeChat);
        }
        else if (scriptShare.selected == N5UIDialogShare.Selected.WECHAT_MOMENT)
        {
            N5ShareInterface.Static.ShareImage(imagePath, PlatformType.WeChatMoments);
        }
        else if (scriptShare.selected == N5UIDialogShare.Selected.WEIBO)
        {
            N5ShareInterface.Static.ShareImage(imagePath, PlatformType.SinaWeibo);
        }
        else if (scriptShare.selected == N5UIDialogShare.Selected.QQ)
        {
            N5ShareInterface.Static.ShareImage(imagePath, PlatformType.QQ);
        }
        else
        {
            LsEventListener.Broadcast("EVENT_UI_MESSAGE_BOX_OK", N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.SHARE_DONE));
        }

        return true;
    }

    /// <summary>
    /// Runs the share flow in order: network check, file path, optional overlay, capture,
    /// half-second pause, share picker, then ExecuteShare once the picker closes.
    /// </summary>
    private IEnumerator CoroutineShareScreen(bool needShareScreen)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
            yield break;
        }

        var imagePath = MakeScreenshotPath();
        if (imagePath == null)
        {
            yield break;
        }

        yield return null;

        if (needShareScreen)
        {
            Debug.LogWarning(1);
            dialogShareScreen.SetActive(true);
            dialogShareScreen.GetComponent<N5UIDialogShareScreen>().Initialize(null, false);
        }

        yield return null;
        // Started by name and yielded on, so the PNG is fully written before the flow moves on.
        yield return StartCoroutine("CoroutineCapture", imagePath);

        var timeStart = Time.realtimeSinceStartup;
        // Uses realtimeSinceStartup, which ignores Time.timeScale, so the pause lasts half a
        // second even when the game is paused.
        while (Time.realtimeSinceStartup - timeStart < 0.5f) { yield return null; }

        if (needShareScreen)
        {
            dialogShareScreen.SetActive(false);
        }
        dialogShare.SetActive(true);

        // The picker closing is the signal that a choice was made; only then is the selection
        // read.
        while (dialogShare.activeSelf) { yield return null; }
        var success = ExecuteShare(imagePath);
        if (success)
        {
            yield return new WaitForSeconds(1.0f);
        }

        yield return null;
    }

    /// <summary>
    /// Same flow as CoroutineShareScreen, but the overlay is always shown with the given content.
    /// It is activated in the same frame that CoroutineCapture reads at end of frame.
    /// </summary>
    private IEnumerator CoroutineShareWithShareScreen(N5UIDialogShareScreen.Content inContent)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
            yield break;
        }

        var imagePath = MakeScreenshotPath();
        if (imagePath == null)
        {
            yield break;
        }

        yield return null;

        dialogShareScreen.SetActive(true);
        dialogShareScreen.GetComponent<N5UIDialogShareScreen>().Initialize(inContent, false);

        yield return StartCoroutine("CoroutineCapture", imagePath);

        var timeStart = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timeStart < 0.5f) { yield return null; }

        dialogShareScreen.SetActive(false);
        yield return null;
        // The overlay is hidden and a frame passes before the share picker opens.
        dialogShare.SetActive(true);

        while (dialogShare.activeSelf) { yield return null; }
        var success = ExecuteShare(imagePath);
        if (success)
        {
            yield return new WaitForSeconds(1.0f);
        }

        yield return null;
    }

    public void ON_CLICK_COUPON()
    {
        dialogCoupon.SetActive(true);
    }

    /// <summary>
    /// Fills the settings screen from current state. Each On/Off toggle pair is set as opposites,
    /// and the close handler is registered so the shared close action can dismiss the screen.
    /// </summary>
    public void ON_CLICK_SETTING()
    {
        canvasSetting.SetActive(true);

        var nickname = N5GameServerIf.Static.userInfoReceived.NickName;
        textSettingNickname.text = (string.IsNullOrEmpty(nickname) ? string.Empty : nickname);
        // Shows an empty text when the id is null or empty.
        textSettingMellevikID.text = (string.IsNullOrEmpty(N5GameServerIf.Static.userIdxRecent) ? string.Empty : "" + N5GameServerIf.Static.userIdxRecent);
        textSettingLevel.text = N5Inven.Static.princessLevel.ToString();

        var soundBGM = N5SoundManager.Static.IsEnableMusic();
        toggleBGM_On.isOn = soundBGM;
        toggleBGM_Off.isOn = !soundBGM;

        var soundEffect = N5SoundManager.Static.IsEnableEffect();
        toggleFxSound_On.isOn = soundEffect;
        toggleFxSound_Off.isOn = !soundEffect;

        var qualityRTShadow = N5LightControl.Static.IsEnableRTShadow();
        toggleQuality_High.isOn = qualityRTShadow;
        toggleQuality_Low.isOn = !qualityRTShadow;


        // These indexes must match the dropdown's option order and the reverse mapping in
        // ON_CLICK_SETTING_LANGUAGE; any other language shows English at index 1.
        if (N5Data.Static.languageSelected == SystemLanguage.Korean)
        {
            dropDownLanguage.value = 0;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.English)
        {
            dropDownLanguage.value = 1;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Chinese)
        {
            dropDownLanguage.value = 2;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
        {
            dropDownLanguage.value = 3;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Spanish)
        {
            dropDownLanguage.value = 4;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.French)
        {
            dropDownLanguage.value = 5;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Italian)
        {
            dropDownLanguage.value = 6;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.German)
        {
            dropDownLanguage.value = 7;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Portuguese)
        {
            dropDownLanguage.value = 8;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Turkish)
        {
            dropDownLanguage.value = 9;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Arabic)
        {
            dropDownLanguage.value = 10;
        }
        else
        {
            dropDownLanguage.value = 1;
        }

        N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
    }

    public void ON_CLICK_SETTING_LOGOUT()
    {
        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.Logout();
        }
        // The logout button is disabled even when no login was active.
        buttonLogout.interactable = false;
    }

    public void ON_CHECK_BGM_ON()
    {
        N5SoundManager.Static.EnableMusic(true);
    }

    public void ON_CHECK_BGM_OFF()
    {
        N5SoundManager.Static.EnableMusic(false);
    }

    public void ON_CHECK_FXSOUND_ON()
    {
        N5SoundManager.Static.EnableEffect(true);
    }

    public void ON_CHECK_FXSOUND_OFF()
    {
        N5SoundManager.Static.EnableEffect(false);
    }

    public void ON_CHECK_QUALITY_HIGH()
    {
        N5LightControl.Static.EnableRTShadow(true);
    }

    public void ON_CHECK_QUALITY_LOW()
    {
        N5LightControl.Static.EnableRTShadow(false);
    }

    /// <summary>
    /// Maps the dropdown index back to a language, with any index outside 0 to 10 treated as
    /// English. Picking the current language returns early, so nothing is saved or reloaded.
    /// </summary>
    public void ON_CLICK_SETTING_LANGUAGE()
    {
        if (dropDownLanguage.value == 0)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Korean)
            {
                N5Data.Static.languageSelected = SystemLanguage.Korean;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 1)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.English)
            {
                N5Data.Static.languageSelected = SystemLanguage.English;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 2)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Chinese)
            {
                N5Data.Static.languageSelected = SystemLanguage.Chinese;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 3)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Japanese)
            {
                N5Data.Static.languageSelected = SystemLanguage.Japanese;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 4)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Spanish)
            {
                N5Data.Static.languageSelected = SystemLanguage.Spanish;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 5)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.French)
            {
                N5Data.Static.languageSelected = SystemLanguage.French;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 6)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Italian)
            {
                N5Data.Static.languageSelected = SystemLanguage.Italian;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 7)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.German)
            {
                N5Data.Static.languageSelected = SystemLanguage.German;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 8)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Portuguese)
            {
                N5Data.Static.languageSelected = SystemLanguage.Portuguese;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 9)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Turkish)
            {
                N5Data.Static.languageSelected = SystemLanguage.Turkish;
            }
            else
            {
                return;
            }
        }
        else if (dropDownLanguage.value == 10)
        {
            if (N5Data.Static.languageSelected != SystemLanguage.Arabic)
            {
                N5Data.Static.languageSelected = SystemLanguage.Arabic;
            }
            else
            {
                return;
            }
        }
        else
        {
            if (N5Data.Static.languageSelected != SystemLanguage.English)
            {
                N5Data.Static.languageSelected = SystemLanguage.English;
            }
            else
            {
                return;
            }
        }

        // The dropdown is locked to block further changes, the enum's int value is stored under
        // "LANGUAGE", and the scene is reloaded. For example, index 3 while English is selected
        // stores (int)SystemLanguage.Japanese.
        dropDownLanguage.interactable = false;
        PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
        N5SceneManager.Static.Load();
    }

    /// <summary>
    /// Removes its own close registration, added in ON_CLICK_SETTING, before hiding the canvas.
    /// </summary>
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

    /// <summary>
    /// Only "ENGLISH" and "KOREAN" are handled; any other value does nothing. A match saves and
    /// reloads even when that language is already selected.
    /// </summary>
    public void ON_CLICK_LANGUAGE_SELECT(string inParam)
    {
        if (inParam == "ENGLISH")
        {
            N5Data.Static.languageSelected = SystemLanguage.English;
            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
            N5SceneManager.Static.Load();
        }

        if (inParam == "KOREAN")
        {
            N5Data.Static.languageSelected = SystemLanguage.Korean;
            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
            N5SceneManager.Static.Load();
        }
    }

    /// <summary>
    /// Hides the clear screen and moves the state machine back to ON_GAME.
    /// </summary>
    public void ON_CLICK_NEXT_WAVE()
    {
        clearRoot.SetActive(false);
        SetNextState(Status.ON_GAME);
    }


    public void ON_CLICK_CLEAR_GEM_FREE()
    {
    }

    /// <summary>
    /// Casts thunder when CanSpellMetho holds, then charges its gem cost and pops the gem counter
    /// to 1.35 scale over 0.25 s. When casting is blocked and gems are short, it opens the gem
    /// store instead. The guide is hidden on every click.
    /// </summary>
    public void ON_CLICK_Skill1()
    {
        if (CanSpellMetho())
        {
            SpellThunder();
            // Deducted only when SpellThunder casts: CanSpellMetho is its own check.
            N5Inven.Static.haveGem -= N5Config.Static.spellCostGemMetho;
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);
            EVENT_REFRESH_UI();
            needUpdateSkillButton = true;
        }
        else if (N5Inven.Static.haveGem < N5Config.Static.spellCostGemMetho)
        {
            ON_CLICK_STORE_GEM();
        }

        if (rootGuideSkillMetho.activeSelf)
        {
            rootGuideSkillMetho.SetActive(false);
        }
    }

    /// <summary>
    /// Only gems are checked here: with enough gems, SpellSpearTrap still applies CanSpellSpearTrap
    /// and may do nothing, and with too few, the store opens.
    /// </summary>
    public void ON_CLICK_Skill2()
    {
        if (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemSpearTrap)
        {
            SpellSpearTrap();
        }
        else
        {
            ON_CLICK_STORE_GEM();
        }
        if (rootGuideSkillSpear.activeSelf)
        {
            rootGuideSkillSpear.SetActive(false);
        }
    }

    /// <summary>
    /// Heal has no gem check and no store redirect; SpellHeal alone decides.
    /// </summary>
    public void ON_CLICK_Skill3()
    {
        SpellHeal();
    }
}
