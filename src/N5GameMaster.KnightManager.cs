/*
 * Handles the button callbacks of N5GameMaster, most of them for a knight manager panel where
 * knights are counted, bought, drawn at random for gems and sold. Opening the manager recalculates
 * the inventory and starts CoroutineDelayKnightsPanel. That coroutine fills dicKnightHaveID and
 * dicKnightHaveIDReserve with active and reserve counts per table ID, builds one row per table
 * entry into dicListItemKnight, and keeps onArrangeKnightItem set while it runs. Buying and
 * drawing both go through AddKnightInKnightManager, which keeps those dictionaries, the inventory,
 * the rows and the totals in step. The knight panels register their close callback with
 * N5SceneManager when they open and unregister it when they close. The remaining handlers cover
 * pause, review and sharing through an Android send intent, with gem rewards for some of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

public partial class N5GameMaster : LsState<N5GameMaster.Status>
{
    // public methods
    public void ON_CLICK_AD()
    {
        // Only raises the flag; the skill button is refreshed wherever needUpdateSkillButton is
        // read.
        needUpdateSkillButton = true;
    }

    public void ON_CLICK_UPGRADE()
    {
        // Retreat is announced by broadcast, so any listener registered for EVENT_UNIT_RETREAT
        // reacts; nothing else happens here.
        LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
    }

    public void ON_CLICK_PAUSE()
    {
        pauseRoot.SetActive(true);
        // The current wave is copied into the inventory before saving, so the saved game resumes
        // at this wave.
        N5Inven.Static.waveRecent = currentWave;
        N5Application.Static.SaveGameRecent();
    }

    public void ON_CLICK_REVIEW_GOTO()
    {
        // Both review buttons unregister ON_CLICK_REVIEW_NEXTTIME, the close callback for this
        // panel, before hiding it, so a later close does not run it again.
        N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
        reviewRoot.SetActive(false);
        // doneReview is stored as 1 and saved before leaving the app to open the store page.
        N5Application.Static.saveData.doneReview = 1;
        N5Application.Static.Save();
        string android_id = "com.example.game";
        Application.OpenURL("market://details?id="+android_id);

        // The reward is added and saved straight away, then the coroutine and text tween only
        // animate the new gem count.
        N5Inven.Static.haveGem += N5Config.Static.reviewRewardGem;
        N5Application.Static.Save();
        StartCoroutine("CoroutineEffectAddGem", N5Config.Static.reviewRewardGem);
        PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);
        EVENT_REFRESH_UI();
    }

    public void ON_CLICK_REVIEW_NEXTTIME()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
        reviewRoot.SetActive(false);
    }

    public void CallbackAdsFinished(bool isComplete)
    {
        // Thunder is cast and the tip counter is raised only for a completed ad; a skipped ad does
        // nothing.
        if(isComplete)
        {
            SpellThunder();
            N5Application.Static.saveData.tipSkillDisplay1++;
            N5Application.Static.Save();
        }
    }

    public void ON_CLICK_TOUCH_EMPTY_SPACE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_TOUCH_EMPTY_SPACE);
        levelupRoot.SetActive(false);
        // Restores the speed saved when the level-up panel opened, but never below 1. For example,
        // a saved 0 gives 1, and a saved 2 stays 2.
        Time.timeScale = timeScaleOldLevelup < 1f ? 1f : timeScaleOldLevelup;
        // Stopping the level-up coroutine first keeps it from driving the panel after it is
        // hidden.
        StopCoroutine("CoroutineLevelup");
        LevelupMainUI();
    }

    private IEnumerator CoroutineShareIOS(string defaultTxt, string subject, string url, string img)
    {
        // Waits one second of real time, so the wait holds even while Time.timeScale is 0.
        float startTime = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < 1f)
            yield return null;
    }

    public void ON_CLICK_INVITE_YES()
    {
        // The share text is the localized message, a newline, then this page address; the subject
        // is a second localized string.
        string url = "https://www.facebook.com/ExampleGamePage";
        string defaultTxt = N5Data.Static.GetString(10060);
        string subject = N5Data.Static.GetString(10061);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        // Builds a plain-text ACTION_SEND intent and wraps it in a chooser, so the user picks the
        // app that sends it.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), defaultTxt + "\n" + url);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Unity's current activity starts the chooser, since an intent can only be launched from
        // an Android context.
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        currentActivity.Call("startActivity", jChooser);

        // The share panel's close callback is ON_CLICK_INVITE_NO, so it is unregistered before the
        // panel is hidden.
        N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
        shareRoot.SetActive(false);

        // The daily share reward is granted as soon as the chooser is started, whether or not
        // anything is actually sent.
        N5Inven.Static.haveGem += N5Config.Static.dailyShareRewardGem;
        N5Application.Static.Save();
        StartCoroutine("CoroutineEffectAddGem", N5Config.Static.dailyShareRewardGem);
        PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);
        EVENT_REFRESH_UI();
    }

    public void ON_CLICK_INVITE_NO()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
        shareRoot.SetActive(false);
    }

    /// <summary>
    /// Sends the same intent as ON_CLICK_INVITE_YES, but leaves the panel as it is and grants no
    /// reward.
    /// </summary>
    public void ON_CLICK_SHARE_GAME_START()
    {
        string url = "https://www.facebook.com/ExampleGamePage";
        string defaultTxt = N5Data.Static.GetString(10060);
        string subject = N5Data.Static.GetString(10061);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), defaultTxt + "\n" + url);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        currentActivity.Call("startActivity", jChooser);
    }

    public void ON_CLICK_KNIGHT_MANAGE()
    {
        // Returns when the panel is already open, so a second click neither restarts the fill nor
        // registers the close callback twice.
        if(knightObject.activeSelf)
            return;

        knightObject.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_CONFIRM);
        textKnightNew.gameObject.SetActive(false);

        // The inventory is recalculated before the lists and counts are read, so the figures below
        // match it.
        N5Inven.Static.RecalculateKnightInven();
        List<N5Inven.Unit> listKnight = N5Inven.Static.GetUnitList();
        int haveKnight = N5Inven.Static.GetHaveKnight();
        int maxKnightLevel = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        knightNumberOnManage = haveKnight;
        knightPowerOnManage = N5Inven.Static.GetAttackPower();
        textKnightPower.text = knightPowerOnManage.ToString();
        textKnightNumberTotal.text = maxKnightLevel.ToString();
        textKnightNumber.text = haveKnight.ToString();

        Color defaultColor = new Color(1f, 0.973f, 0.824f);
        // Both numbers turn red when owned knights exceed the cap for the princess level. For
        // example, 7 owned with a cap of 5 shows red.
        textKnightNumberTotal.color = haveKnight > maxKnightLevel? Color.red : defaultColor;
        textKnightNumber.color = haveKnight > maxKnightLevel ? Color.red : defaultColor;

        if(rootGuideKnightManageButton.activeSelf)
            rootGuideKnightManageButton.SetActive(false);

        // The fill is stopped before restarting, so two runs never add rows to the same
        // dictionaries.
        StopCoroutine("CoroutineDelayKnightsPanel");
        StartCoroutine("CoroutineDelayKnightsPanel", listKnight);

        var saveData = N5Application.Static.saveData;
        // The guide is shown until it has been displayed displayKnightManageGuideCount times, and
        // the count is saved each time.
        if(saveData.guideKnightManageRemoveDisplay < N5Config.Static.displayKnightManageGuideCount)
        {
            rootGuideKnightManage.SetActive(true);
            saveData.guideKnightManageRemoveDisplay++;
            N5Application.Static.Save();
        }
    }

    /// <summary>
    /// Fills the manager: the owned counts of each knight, active and reserve, then one row a
    /// knight of the table (higher display level first, the special template for "sp"), a row a
    /// frame while onArrangeKnightItem is set. Time stands still until the manager closes.
    /// </summary>
    private IEnumerator CoroutineDelayKnightsPanel(List<N5Inven.Unit> listKnight)
    {
        // Other code waits on this flag, such as CoroutineSetRecentGCKnightSlot, so it is set
        // before the first yield. StartCoroutine therefore sets it before returning.
        onArrangeKnightItem = true;
        timeScaleOldKnightManage = Time.timeScale;
        // Yielding null still steps every frame while the time scale is 0. The other coroutines
        // here wait on realtimeSinceStartup for the same reason.
        Time.timeScale = 0f;
        dicListItemKnight.Clear();
        dicKnightHaveID.Clear();
        dicKnightHaveIDReserve.Clear();
        listKnightHaveID.Clear();

        // The active knights come first and the reserve after them, so an index below
        // listKnight.Count means active. For example, active [A, A, B] and reserve [A] give active
        // A=2, B=1 and reserve A=1, B=0.
        List<N5Inven.Unit> listAll = new List<N5Inven.Unit>(listKnight);
        listAll.AddRange(N5Inven.Static.GetUnitListReserve());
        for(int i = 0; i < listAll.Count; i++)
        {
            int id = listAll[i].tableID;
            if(!dicKnightHaveID.ContainsKey(id))
            {
                // Both dictionaries always gain a key together, so later code can index the
                // reserve count whenever the active key exists.
                dicKnightHaveID.Add(id, 0);
                dicKnightHaveIDReserve.Add(id, 0);
                listKnightHaveID.Add(id);
            }
            if(i < listKnight.Count)
                dicKnightHaveID[id]++;
            else
                dicKnightHaveIDReserve[id]++;
        }
        listKnightHaveID.Sort(CompareKnightId);

        // The total counts active and reserve knights but leaves out "sp" knights. The delete
        // button only works once that total is over the cap.
        int total = GetTotalInKnightManager();
        buttonKnightManageDelete.interactable = total > N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        List<string> listKey = new List<string>(N5Data.Static.GetKeyColumnListFromKnightTable());
        listKey.Sort(CompareKnightDisplayLevel);
        int strongestPower = -1;
        knightStrongestOnManage = 0;
        foreach(string key in listKey)
        {
            int id = int.Parse(key);
            GameObject row = Instantiate(N5Data.Static.IsTypeFromKnightTable("sp", id) ? knightTemplateSpecial : knightTemplate, knightContents.transform);
            row.SetActive(true);
            N5UIListItemKnight item = row.GetComponent<N5UIListItemKnight>();
            bool satisfyLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(id);
            bool satisfyLevelGold = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(id);
            // Uses the same rule as PayInKnightManager: the gold price once the second required
            // level is reached, otherwise the gem price.
            int price = satisfyLevelGold ? N5Data.Static.GetPriceGoldFromKnightTable(id) : N5Data.Static.GetPriceGemFromKnightTable(id);
            item.Initialize(id, this, N5Data.Static.IsNewArriveKnight(id), satisfyLevel, satisfyLevelGold, price.ToString(), N5Data.Static.GetSellPriceGoldFromKnightTable(id).ToString());
            item.SetEnableBuy(satisfyLevel);
            bool have = dicKnightHaveID.ContainsKey(id);
            // Knights not owned show zero in both counts. The last argument tells the row whether
            // at most one non-special knight is owned.
            item.SetHave(have ? dicKnightHaveID[id] : 0, have ? dicKnightHaveIDReserve[id] : 0, total <= 1);
            // knightStrongestOnManage keeps the row index of the first owned knight with the
            // highest power, because the comparison is strict.
            if(have && N5Data.Static.GetPowerFromKnightTable(id) > strongestPower)
            {
                strongestPower = N5Data.Static.GetPowerFromKnightTable(id);
                knightStrongestOnManage = dicListItemKnight.Count;
            }
            dicListItemKnight.Add(id, item);
            yield return null;
        }
        onArrangeKnightItem = false;
    }

    public void ON_CLICK_SHARE_KNIHGT_MANAGE()
    {
        Vector3 pos = scrollRectKnightManage.content.anchoredPosition;
        // Rows are taken as 108 units tall, and the offset of 400 leaves room above the target
        // row. For example, index 10 gives 108*9-400=572, and index 3 gives -184, which clamps to
        // 0.
        float movePosY = 108 * (knightStrongestOnManage - 1) - 400f;
        // With float.MaxValue as the upper limit, Clamp only keeps the position from going below
        // 0.
        pos.y = Mathf.Clamp(movePosY, 0f, float.MaxValue);
        scrollRectKnightManage.content.anchoredPosition = pos;

        // CoroutineShareScreen is restarted, so repeated clicks run a single share at a time.
        StopCoroutine("CoroutineShareScreen");
        StartCoroutine("CoroutineShareScreen", true);
    }
    
    public void ON_VALUE_CHANGED_KNIGHT_MANAGE()
    {
        if(tipKnightManageRemove.activeSelf)
        {
            // The tip hides only on real scrolling, so tiny jitter in velocity leaves it showing.
            if(scrollRectKnightManage.velocity.magnitude > 0.1f)
                tipKnightManageRemove.SetActive(false);
        }
    }
    
    /// <summary>
    /// Adds the active and reserve counts of non-"sp" knights. For example, active {1:2, 9(sp):1}
    /// and reserve {1:1} give 3.
    /// </summary>
    private int GetTotalInKnightManager()
    {
        int result = 0;
        foreach(int value in dicKnightHaveID.Keys)
        {
            if(!N5Data.Static.IsTypeFromKnightTable("sp", value))
                result += dicKnightHaveID[value];
        }
        foreach(int value in dicKnightHaveIDReserve.Keys)
        {
            if(!N5Data.Static.IsTypeFromKnightTable("sp", value))
                result += dicKnightHaveIDReserve[value];
        }

        return result;
    }
    
    /// <summary>
    /// Adds the reserve counts only, again leaving out "sp" knights.
    /// </summary>
    private int GetReserveKnightInKnightManager()
    {
        int result = 0;

        foreach(int value in dicKnightHaveIDReserve.Keys)
        {
            if(!N5Data.Static.IsTypeFromKnightTable("sp", value))
                result += dicKnightHaveIDReserve[value];
        }

        return result;
    }
    
    /// <summary>
    /// Picks a knight to sell: the weakest active one if a reserve knight is stronger, otherwise
    /// the strongest reserve one. Returns -1 when there are no active or no reserve knights.
    /// </summary>
    private int GetKnightIdForSell()
    {
        int result = -1;

        List<int> listHave = new List<int>();
        List<int> listReserve = new List<int>();

        foreach(int value in dicKnightHaveID.Keys)
        {
            if(dicKnightHaveID[value] > 0)
                listHave.Add(value);
        }
        foreach(int value in dicKnightHaveIDReserve.Keys)
        {
            if(dicKnightHaveIDReserve[value] > 0)
                listReserve.Add(value);
        }

        // Active knights are sorted weakest first, so listHave[0] is the weakest active knight.
        listHave.Sort((a, b) => (N5Data.Static.GetPowerFromKnightTable(a) - N5Data.Static.GetPowerFromKnightTable(b)));
        listReserve.Sort((a, b) => (N5Data.Static.GetPowerFromKnightTable(b) - N5Data.Static.GetPowerFromKnightTable(a)));

        if(listHave.Count > 0 && listReserve.Count > 0)
        {
            int firstKnightPower = N5Data.Static.GetPowerFromKnightTable(listHave[0]);
            // The first reserve entry is the strongest one, because reserve is sorted in descending
            // order.
            int strongestReservePower = N5Data.Static.GetPowerFromKnightTable(listReserve[0]);

            // For example, active powers 10 and 20 with reserve power 15 return the active knight
            // of power 10. A reserve power of 5 returns that reserve knight instead.
            if(strongestReservePower > firstKnightPower)
                result = listHave[0];
            else
                result = listReserve[0];
        }

        return result;
    }
    
    public void ON_CLICK_KNIGHT_GC()
    {
        // Without enough gems the manager closes and the gem store opens, and needGobackStore
        // marks the return to the manager.
        if(N5Inven.Static.haveGem < N5Config.Static.knightGCCost)
        {
            ON_CLICK_KNIGHT_CONFIRM();
            ON_CLICK_STORE_GEM();
            needGobackStore = true;
        }
        else
        {
            StopCoroutine("CoroutineKnightGC");
            StartCoroutine("CoroutineKnightGC");

            var config = N5Data.Static.GetConfig();
            // The analytics event is sent only when config data is loaded; the draw runs either
            // way.
            if(config != null)
            {
                string strEventName = "gc_knight";
                Dictionary<string, object> eventData = new Dictionary<string, object>();
                eventData.Add("version", 1);
                Analytics.CustomEvent(strEventName, eventData);
            }
        }
    }
    
    private IEnumerator CoroutineKnightGC()
    {
        // ESC is blocked during the animation, and the close callback is registered only after
        // this flag is cleared again.
        N5SceneManager.Static.protectESC = true;

        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
        rootGC.SetActive(true);
        animGCStart.gameObject.SetActive(true);

        float timeStart = Time.realtimeSinceStartup;
        // Waits 1.45 seconds of real time for the start animation, so the wait holds even while
        // time is stopped.
        while(Time.realtimeSinceStartup - timeStart < 1.45f)
            yield return null;
        
        animGCEnd.gameObject.SetActive(true);

        int resultId = N5Data.Static.ThrowKnightGC();
        // The drawn knight goes through the same path as a purchase, and only then are the gems
        // deducted, without a further gem check.
        AddKnightInKnightManager(resultId);

        N5Inven.Static.haveGem -= N5Config.Static.knightGCCost;

        string iconPath = "Sprites/knight/"+N5Data.Static.GetIconFromKnightTable(resultId);
        imageGCKnight.sprite = Resources.Load<Sprite>(iconPath);
        // Remembering the ID lets ON_CLICK_KNIGHT_GC_CONFIRM reopen the manager and highlight this
        // knight.
        knightGetRecentID = resultId;

        N5SceneManager.Static.protectESC = false;
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GC_CONFIRM);

        // The power stays hidden as "?" for one second before it is revealed.
        textGCKnightPower.text = "?";
        timeStart = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - timeStart < 1f)
            yield return null;

        int targetPower = N5Data.Static.GetPowerFromKnightTable(resultId);
        textGCKnightPower.text = targetPower.ToString();

        // A power of 30 or more plays the success sound; anything lower plays the fail sound.
        if(targetPower >= 30)
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
        else
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_FAIL);

        PlayEffectTextScaleByNGUITween(Vector3.one, textGCKnightPower, 1.75f, 0f);
    }

    public void ON_CLICK_KNIGHT_GC_CONFIRM()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GC_CONFIRM);
        rootGC.SetActive(false);
        animGCStart.gameObject.SetActive(false);
        animGCEnd.gameObject.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

        // Only a recorded draw or special purchase reopens the manager. The reopen has to come
        // before the coroutine starts, because the reopen's fill sets onArrangeKnightItem that the
        // coroutine waits on.
        if(knightGetRecentID > 0)
        {
            ON_CLICK_KNIGHT_CONFIRM();
            ON_CLICK_KNIGHT_MANAGE();
            StartCoroutine("CoroutineSetRecentGCKnightSlot", knightGetRecentID);
        }
    }

    private IEnumerator CoroutineSetRecentGCKnightSlot(int knightID)
    {
        N5SceneManager.Static.protectESC = true;
        float timeStart = Time.realtimeSinceStartup;
        bool foundKnightItem = false;

        // Waits while rows are still being built, and marks the drawn knight's row once, as soon
        // as that row exists.
        while(onArrangeKnightItem)
        {
            if(!foundKnightItem)
            {
                foreach(int targetId in dicListItemKnight.Keys)
                {
                    if(targetId == knightID)
                    {
                        dicListItemKnight[targetId].SetIncreaseKnightPrev();
                        foundKnightItem = true;
                        break;
                    }
                }
            }
            yield return null;
        }

        int targetIndex = -1;
        N5UIListItemKnight listItemKnight = null;
        // The index is the position among dicListItemKnight's keys, the same scheme the panel uses
        // for knightStrongestOnManage.
        var listKey = new List<int>(dicListItemKnight.Keys);
        int i = 0;
        while(i < listKey.Count)
        {
            if(knightID == listKey[i])
            {
                targetIndex = i;
                listItemKnight = dicListItemKnight[listKey[targetIndex]];
                break;
            }
            i++;
        }

        if(targetIndex >= 0)
        {
            Vector3 anchoredPosition = scrollRectKnightManage.content.anchoredPosition;
            // Uses the same row height and offset as ON_CLICK_SHARE_KNIHGT_MANAGE, clamped so the
            // scroll never goes negative.
            float positionY = 108 * (targetIndex - 1) - 400f;
            positionY = Mathf.Clamp(positionY, 0f, float.MaxValue);

            timeStart = Time.realtimeSinceStartup;

            while(Time.realtimeSinceStartup - timeStart < 0.5f)
            {
                // Each frame covers 25% of the remaining distance for half a second of real time.
                // For example, from 0 toward 572 it moves to 143, then 250.25.
                anchoredPosition.y = Mathf.Lerp(anchoredPosition.y, positionY, 0.25f);
                scrollRectKnightManage.content.anchoredPosition = anchoredPosition;
                yield return null;
            }
            // Unity's object test skips the effects if the row has been destroyed during the
            // scroll.
            if(listItemKnight)
                listItemKnight.EffectIncreaseKnight();
            if(listItemKnight)
                AddDigitEffectNormal(listItemKnight.knightIcon.transform, 1, "+");
        }

        N5SceneManager.Static.protectESC = false;
    }

    public void ON_CLICK_KNIGHT_BUY(int knightID)
    {
        tipKnightManageRemove.SetActive(false);
        // When the knight cannot be bought, the manager closes and the store for its currency
        // opens: gold for price type 0, gems otherwise.
        if(!N5Inven.Static.CanBuy(knightID))
        {
            ON_CLICK_KNIGHT_CONFIRM();
            if(N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID) == 0)
                ON_CLICK_STORE_GOLD();
            else
                ON_CLICK_STORE_GEM();

            needGobackStore = true;
            return;
        }

        // The knight is added before paying. PayInKnightManager then charges gold or gems by the
        // same level rule used for the displayed price.
        AddKnightInKnightManager(knightID);
        PayInKnightManager(knightID);

        // "sp" knights also show the special reveal and send an analytics event with their ID.
        if(N5Data.Static.IsTypeFromKnightTable("sp", knightID))
        {
            knightGetRecentID = knightID;
            StartCoroutine("CoroutineGetSpecialKnight", knightID);

            // GA
            string strEventName = "buy_special_knight";
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("knight_id", knightID);
            Analytics.CustomEvent(strEventName, eventData);
        }
    }

    public void ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM()
    {
        rootGC.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);

        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);
        // Closing and reopening the manager rebuilds every row, so the new special knight shows up
        // in the counts.
        ON_CLICK_KNIGHT_CONFIRM();
        ON_CLICK_KNIGHT_MANAGE();
    }

    private IEnumerator CoroutineGetSpecialKnight(int knightId)
    {
        // Set default UI
        animGCStart.gameObject.SetActive(false);
        animGCEnd.gameObject.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
        rootGC.SetActive(true);
        animGetSpecial.gameObject.SetActive(true);

        string iconPath = "Sprites/knight/"+N5Data.Static.GetIconFromKnightTable(knightId);
        imageGetSpecialKnightIcon.sprite = Resources.Load<Sprite>(iconPath);
        knightGetRecentID = knightId;

        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);

        int stringId = N5Data.Static.GetNameFromKnightTable(knightId);
        textGetSpecialName.text = N5Data.Static.GetString(stringId);

        textGetSpecialAttack.text = N5Data.Static.GetPowerFromKnightTable(knightId).ToString();

        // The description text is optional, so it is filled only if it is assigned.
        if(textGetSpecialDesc)
        {
            stringId = N5Data.Static.GetSkillDescFromKnightTable2(knightId); 
            textGetSpecialDesc.text = N5Data.Static.GetString(stringId);
        }

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
        yield return null;
    }
    
    private void AddKnightInKnightManager(int knightID)
    {
        // Special knights are counted as active without any check against the cap, and the method
        // returns early. The colors and delete button at the end are therefore left unchanged for
        // them.
        bool isSpecial = N5Data.Static.IsTypeFromKnightTable("sp", knightID);
        int maxStack = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        if(isSpecial)
        {
            if(!listKnightHaveID.Contains(knightID))
                listKnightHaveID.Add(knightID);
            if(!dicKnightHaveID.ContainsKey(knightID))
                dicKnightHaveID.Add(knightID, 0);
            if(!dicKnightHaveIDReserve.ContainsKey(knightID))
                dicKnightHaveIDReserve.Add(knightID, 0);
            dicKnightHaveID[knightID]++;

            N5Inven.Static.AddUnitDirect(knightID);
            N5Application.Static.SaveGameRecent();
            N5Application.Static.Save();
            return;
        }
        else
        {
            // Non-special knights are added only when their row exists, meaning the manager has
            // built it.
            if(dicListItemKnight.ContainsKey(knightID))
            {
                int countHave = 0;

                // A known ID goes to the active inventory. A new ID goes to the inventory reserve,
                // while the manager's active count still becomes 1.
                if(dicKnightHaveID.ContainsKey(knightID))
                {
                    countHave = dicKnightHaveID[knightID];
                    N5Inven.Static.AddUnitDirect(knightID);
                }
                else
                {
                    dicKnightHaveID.Add(knightID, 0);
                    dicKnightHaveIDReserve.Add(knightID, 0);
                    N5Inven.Static.AddUnitReserveDirect(knightID);
                }

                N5Application.Static.SaveGameRecent();
                N5Application.Static.Save();

                countHave = countHave + 1;
                dicKnightHaveID[knightID] = countHave;

                // Past the cap, one unit of the weakest active knight is moved to reserve,
                // possibly the one just added. For example, a cap of 5 and a total of 6 move one
                // unit. Only the manager's counts change here.
                if(GetTotalInKnightManager() > maxStack)
                {
                    listKnightHaveID.Sort((a, b) => (N5Data.Static.GetPowerFromKnightTable(a) - N5Data.Static.GetPowerFromKnightTable(b)));
                    foreach(int eachKnight in listKnightHaveID)
                    {
                        if(dicKnightHaveID.ContainsKey(eachKnight) && dicKnightHaveID[eachKnight] > 0)
                        {
                            knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable(eachKnight);
                            // The reserve key exists here: the panel and both branches add it with
                            // the active one.
                            dicKnightHaveIDReserve[eachKnight]++;
                            dicKnightHaveID[eachKnight]--;
                            break;
                        }
                    }
                }

                // The list gets the ID after the sort, so a new knight is left out of the sweep
                // above and appended at the end.
                if(!listKnightHaveID.Contains(knightID))
                    listKnightHaveID.Add(knightID);
                dicListItemKnight[knightID].SetHave(dicKnightHaveID[knightID], dicKnightHaveIDReserve[knightID], false);
                dicListItemKnight[knightID].EffectKnightIconScale();

                // Every row is refreshed, because moving a knight to reserve can change a row
                // other than the one just bought.
                foreach(int pairKnightId in dicListItemKnight.Keys)
                {
                    if(dicKnightHaveID.ContainsKey(pairKnightId) || dicKnightHaveIDReserve.ContainsKey(pairKnightId))
                    {
                        dicListItemKnight[pairKnightId].SetHave(dicKnightHaveID[pairKnightId],
                        dicKnightHaveIDReserve[pairKnightId],
                        false);
                    }
                }

                // The shown number counts the new knight even when one was moved to reserve, while
                // the power drops by the moved knight's power.
                knightNumberOnManage++;
                knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable(knightID);

                textKnightPower.text = knightPowerOnManage.ToString();
                textKnightNumber.text = knightNumberOnManage.ToString();

                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0f);
                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightNumber, 1.35f, 0f);

                if(dicListItemKnight[knightID].textHave)
                    PlayEffectTextScaleByNGUITween(Vector3.one, dicListItemKnight[knightID].textHave, 1.35f, 0f);
            }
        }

        // The colors and delete button follow the same over-cap test as the panel fill.
        int maxNumber = GetTotalInKnightManager();
        Color defaultColor = new Color(1f, 0.973f, 0.824f);
        textKnightNumberTotal.color = maxNumber > maxStack? Color.red : defaultColor;
        textKnightNumber.color = maxNumber > maxStack ? Color.red : defaultColor;

        buttonKnightManageDelete.interactable = maxNumber > maxStack;
    }
    
    private void PayInKnightManager(int knightID)
    {
        // Nothing is charged without a row, which matches AddKnightInKnightManager doing nothing
        // for such IDs.
        if(!dicListItemKnight.ContainsKey(knightID))
            return;

        // The currency is chosen by the princess level reaching the second required level, so the
        // charge matches the price shown on the row.
        bool isGold = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightID);

        if(isGold)
        {
            N5Inven.Static.haveGold -= N5Data.Static.GetPriceGoldFromKnightTable(knightID);
            SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGoldInGame, 1.25f, 0f);
            
            SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGoldHave, 1.25f, 0f);
            // Shows the spent amount as a floating "-" number at the manager's gold text.
            AddDigitEffectNormal(textKnightManageGoldHave.transform, N5Data.Static.GetPriceGoldFromKnightTable(knightID), "-");
        }
        else
        {
            N5Inven.Static.haveGem -= N5Data.Static.GetPriceGemFromKnightTable(knightID);
            SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGemInGame);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGemInGame, 1.25f, 0f);
            
            SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGemHave, 1.25f, 0f);
            AddDigitEffectNormal(textKnightManageGemHave.transform, N5Data.Static.GetPriceGemFromKnightTable(knightID), "-");
        }
    }

    /// <summary>
    /// Sells the given knight directly; the choice of knight is left to the caller.
    /// </summary>
    public void ON_CLICK_KNIGHT_DELETE(int knightID)
    {
        SellInKnightManager(knightID);
    }

    public void ON_CLICK_KNIGHT_DELETE()
    {
        tipKnightManageRemove.SetActive(false);

        // GS
        N5Application.Static.saveData.tipKnightManageDisplay++;

        int maxStack = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        // An empty list returns before any sale. Otherwise GetKnightIdForSell may still give -1
        // when there are no active or no reserve knights.
        if(listKnightHaveID.Count < 1)
            return;
        SellInKnightManager(GetKnightIdForSell());
    }
    
    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL(int knightId)
    {
        knightSpecialDetail.SetActive(true);

        textKnightSpecialDetail.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2(knightId));
        textKnightSpecialDetailName.text = N5Data.Static.GetString(N5Data.Static.GetNameFromKnightTable(knightId));
        
        string iconPath = "Sprites/knight/"+N5Data.Static.GetIconFromKnightTable(knightId);
        imageKnightSpecialDetail.sprite = Resources.Load<Sprite>(iconPath);

        // The detail panel registers its own close callback, which
        // ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE removes again.
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);
    }

    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE()
    {
        knightSpecialDetail.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);
    }

}
