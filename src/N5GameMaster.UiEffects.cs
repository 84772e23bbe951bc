/*
 * Drives the game's UI presentation: the game-over sequence, bounce and scale tweens on text, the
 * first setup of the in-game HUD, gem and gold gain popups, the level-up panel, and the boss,
 * message and warning banners. It also holds the checks that decide whether the skill, heal and
 * knight-manage buttons are usable. The banner coroutines set the shared onMessage flag while they
 * run and clear it when they finish. CoroutineAlert runs until forceBreakAlert is raised or its
 * time limit passes, and END_STATE stops it from outside. Several waits measure
 * Time.realtimeSinceStartup, so they keep running while CoroutineLevelup holds Time.timeScale at
 * zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class N5GameMaster : LsState<N5GameMaster.Status>
{
    /// <summary>
    /// Stage, wave and line are not kept in plain fields: each read and write goes through the
    /// Get/Set of its secure holder.
    /// </summary>
    private int currentStage { get { return secureCurrentStage.Get(); } set { secureCurrentStage.Set(value); } }
    private int currentWave { get { return secureCurrentWave.Get(); } set { secureCurrentWave.Set(value); } }
    private int currentLine { get { return secureCurrentLine.Get(); } set { secureCurrentLine.Set(value); } }

	#region method function
    IEnumerator END_STATE()
	{
		// The wave reached is stored before SaveGameRecent, so that save includes it.
		N5Inven.Static.waveRecent = currentWave;

		N5Application.Static.SaveGameRecent();

		// The stopped alert's own ending: its warning off, messages free again.
		StopCoroutine("CoroutineAlert");
		imageWarningMobApproach.gameObject.SetActive(false);
		onMessage = false;
        // The skill and knight-manage button coroutines are stopped so they cannot update the
        // buttons while the ending plays.
        StopCoroutine("CoroutineCheckSkillButton");
        StopCoroutine("CoroutineKnightManageButton");

        // The orbit camera is switched off while the shake runs and is turned back on only after
        // the shake tween is removed.
        orbitCamera.enabled = false;
        
        objectSmokeRoot.SetActive(true);

        tipShoot.SetActive(false);

        imageGameOver.gameObject.SetActive(true);

        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

        // ScaleFrom begins the game-over image at one tenth of its current scale and brings it
        // back over 0.5 s with an elastic overshoot.
        Hashtable itweenHashScale = LsUtiliTween.AddHash_scale(null, imageGameOver.transform.localScale * 0.1f);
        itweenHashScale = LsUtiliTween.AddHash_time(itweenHashScale, 0.5f);
        itweenHashScale = LsUtiliTween.AddHash_easetype(itweenHashScale, iTween.EaseType.easeOutElastic);
        iTween.ScaleFrom(imageGameOver.gameObject, itweenHashScale);

        // Each smoke emitter is cleared and then fired again, so every ending shows a fresh burst.
        var arrayEmitter = objectSmokeRoot.GetComponentsInChildren<ParticleEmitter>();
        foreach(var aEmitter in arrayEmitter)
        {
            aEmitter.ClearParticles();
            aEmitter.Emit();
        }

        LsEventListener.Broadcast("EVENT_UI_PRINCESS_ENDING");

        // The 100 s shake is far longer than the 3.5 s wait, so it never ends on its own;
        // RemoveTweenRecursive below stops it.
        iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 100.0f);
        yield return new WaitForSeconds(3.5f);
        LsEventListener.Broadcast("EVENT_UI_ENDING_EVENT_ENDED");
        LsUtiliTween.RemoveTweenRecursive(Camera.main.gameObject);

        orbitCamera.enabled = true;

        // ProcessGameResult runs only after the ending animation and the ended broadcast.
        ProcessGameResult();

        imageGameOver.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_UI_PRINCESS_ANIMATION", "idle");
        
        // The next state must be set before NextState is called, because NextState moves to
        // whatever was set.
        SetNextState(Status.GOTO_IDLE);

        NextState();
    }

    /// <summary>
    /// The text is first set to originScale. ScaleFrom then starts it stretched on the y axis only
    /// and bounces it back. With originScale.y = 1 and the default 1.35, the height goes from 1.35
    /// back to 1 over 0.35 s.
    /// </summary>
    void PlayEffectTextScale(Vector3 originScale, UnityEngine.UI.Text inText, float targetScale = 1.35f)
    {
        inText.transform.localScale = originScale;

        Hashtable itweenHashScale = LsUtiliTween.AddHash_y(null, originScale.y * targetScale);
        itweenHashScale = LsUtiliTween.AddHash_time(itweenHashScale, 0.35f);
        itweenHashScale = LsUtiliTween.AddHash_easetype(itweenHashScale, iTween.EaseType.easeOutBounce);
        iTween.ScaleFrom(inText.gameObject, itweenHashScale);
    }

    /// <summary>
    /// TweenScale.Begin sets the end scale to originScale, and then from is overwritten with an
    /// absolute uniform scale that ignores originScale. With targetScale 1.5 and originScale one,
    /// the text shrinks from 1.5 to 1 with a bounce, starting after inDelay.
    /// </summary>
    void PlayEffectTextScaleByNGUITween(Vector3 originScale, UnityEngine.UI.Text inText, float targetScale = 1.35f, float inDelay = 0.0f)
    {
		TweenScale tween = TweenScale.Begin(inText.gameObject, 0.35f, originScale);
		tween.delay = inDelay;
        tween.from = new Vector3(targetScale, targetScale, targetScale);
        tween.method = UITweener.Method.BounceOut;
    }

	#region state action	
	/// <summary>
	/// Puts the HUD into its starting state for a new run. The buttons are disabled and the ad
	/// state is reset. The skill and HP labels are filled from the current princess level, and the
	/// wave and stage counters are set from the chosen start wave.
	/// </summary>
	void InitUIControl()
	{
		buttonSkill1.interactable = false;
		buttonSkill2.interactable = false;
		buttonSkill3.interactable = false;
		buttonKnightManage.interactable = false;

		haveAdWatch = false;
		watchAdCount = 0;

        SetDigitWithScaling((long)N5Inven.Static.GetSpellCostThunder(), textSkill1);
		int spellPower = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
        SetDigitWithScaling((long)spellPower, textSkillPower1);
        spellPower = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
        SetDigitWithScaling((long)spellPower, textSkillPower2);
        SetDigitWithScaling(0L, textSkillPower3);
        SetDigitWithScaling(0L, textSkill3);

        textKnightNew.gameObject.SetActive(false);

		// The maximum HP label copies the current HP text, because the princess starts at full
		// health.
		textPricessHP.text = princessHP.ToString();
		imagePricessHP.fillAmount = 1.0f;
		textPricessHPMax.text = textPricessHP.text;

		currentWave = N5SceneManager.Static.startWave;
		// The stage is derived from the start wave, not reset to a fixed value, so a run that
		// starts later begins on the matching stage.
		currentStage = N5Data.Static.GetStartStageFromWave(N5SceneManager.Static.startWave);
		textWave.text = N5SceneManager.Static.startWave.ToString();
		textLine.text = "1";

		textWaveLineCurrent.text = "1";
		textWaveLineEnd.text = N5Data.Static.GetWaveLength(currentWave).ToString();

        textBest.text = N5Application.Static.saveData.maxWave.ToString();

        textAdWatchReward.text = "?";

        textClearAdRewardGem.text = N5Config.Static.storeGemNumberProductFree.ToString();

        TweenEnableButton(buttonSkill1.gameObject, false, 1.025f);
        TweenEnableButton(buttonSkill2.gameObject, false, 1.025f);
        TweenEnableButton(buttonSkill3.gameObject, false, 1.025f);
        TweenEnableButton(buttonKnightManage.gameObject, false, 1.025f);

		// Gold is shown and pulsed only when the run starts after wave 1, which means carried-over
		// gold is present.
		if(N5SceneManager.Static.startWave > 1)
		{
            SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
            PlayEffectTextScale(originalLocalScaleGold, textGold);
		}

		imageMobMoveTimer.fillAmount = 0.0f;

        // The coupon button is shown only when the device has a network connection and the config
        // is not in review state.
        buttonCoupon.gameObject.SetActive((Application.internetReachability != NetworkReachability.NotReachable) && !N5Data.Static.GetConfig().isReviewState);
    }
	#endregion
	#endregion
	#region methoded function
	/// <summary>
	/// The arrow starts at half height and grows linearly to full size in 0.25 s. It is activated
	/// after the tween is set up, so the first visible frame is already squashed.
	/// </summary>
	void TweenScaleLevelupArrow(GameObject inTarget)
	{
		TweenScale scale = TweenScale.Begin(inTarget, 0.25f, Vector3.one);
		scale.from = new Vector3(1.0f, 0.5f, 1.0f);
		scale.method = UITweener.Method.Linear;

		inTarget.SetActive(true);
	}
	
	void EnableExitPopup(bool inEnable)
	{
		// Both exit roots are hidden first, so at most one variant is visible. Passing false
		// simply closes whichever one was open.
		exitRoot.SetActive(false);
		exitRootWithCross.SetActive(false);
	
		if(inEnable == true)
		{
			bool validPopup = N5Data.Static.IsValidCrossPopup();
			if(validPopup == true)
			{
				// When a cross popup is valid, PopupCross gets the raw image and the cross root,
				// and the plain exit root stays hidden.
				N5Data.Static.PopupCross(rawImageCrossPopup, exitRootWithCross);
			}
			else
			{
				exitRoot.SetActive(true);
			}
		}
	}
	
	bool IsEnableExitPopup()
	{
		return exitRoot.activeSelf || exitRootWithCross.activeSelf;
	}
	
	/// <summary>
	/// Takes a pooled yellow digit effect and parents it to inParent; passing false keeps its local
	/// layout. It shows addAmount with insert put in front, for example "+" and 30 gives "+30". The
	/// object is returned so the overload below can move it.
	/// </summary>
	GameObject AddDigitEffectNormal(Transform inParent, int addAmount, string insert = "+")
	{
		GameObject effectObject = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW_NORMAL");
		effectObject.SetActive(true);
		effectObject.transform.SetParent(inParent, false);
		
		N5UIDigitEffect effectScript = effectObject.GetComponent<N5UIDigitEffect>();
        SetDigitWithScaling((long)addAmount, effectScript.textDigit);
        effectScript.textDigit.text = effectScript.textDigit.text.Insert(0, insert);
        effectScript.StartEffect(false);
	
		return effectObject;
	}
	
	/// <summary>
	/// Shifts both ends of the effect's TweenPosition by offset, so the popup moves along the same
	/// path from a different place. If there is no TweenPosition, the effect plays unshifted.
	/// </summary>
	void AddDigitEffectNormal(Transform inParent, int addAmount, Vector3 offset, string insert = "+")
	{
		GameObject effectRoot = AddDigitEffectNormal(inParent, addAmount, insert);

		TweenPosition tweenPosition = effectRoot.GetComponent<TweenPosition>();
		if(tweenPosition)
		{
			tweenPosition.from += offset;
			tweenPosition.to += offset;
		}
	}
	
	/// <summary>
	/// The 0.25 s delay is timed with realtimeSinceStartup, so it also passes while the game is
	/// paused.
	/// </summary>
	IEnumerator CoroutineEffectAddGem(int inAmount)
	{
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < 0.25f)
		{
			yield return null;
		}
		
		// Play button Scale anim.
		if(startRoot.activeSelf == true)
		{
            // All visible gem labels are pulsed first and the +amount popups are added afterwards.
            // Only roots that are active get effects.
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGem, 1.5f);
		}
	
		if(gameRoot.activeSelf == true)
		{
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.5f);
		}
	
		if(storeGemRoot.activeSelf == true)
		{
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGem, 1.5f);
		}
	
		if(storeGoldRoot.activeSelf == true)
		{
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGem, 1.5f);
		}
	
		if(storeGemRoot.activeSelf == true)
		{
			AddDigitEffectNormal(textStoreGemHaveGem.transform, inAmount);
		}
		
		if(storeGoldRoot.activeSelf == true)
		{
			AddDigitEffectNormal(textStoreGoldHaveGem.transform, inAmount);
		}
		
		if(startRoot.activeSelf == true)
		{
			AddDigitEffectNormal(textHaveGem.transform, inAmount);
		}
	
		if(gameRoot.activeSelf == true)
		{
			AddDigitEffectNormal(textHaveGemInGame.transform, inAmount);
		}
		
        // The store gem labels are set directly here. The remaining labels are left to
        // EVENT_REFRESH_UI.
        SetDigitWithScaling((long)N5Inven.Static.haveGem, textStoreGemHaveGem);
		SetDigitWithScaling((long)N5Inven.Static.haveGem, textStoreGoldHaveGem);
		EVENT_REFRESH_UI();
	}
    
	/// <summary>
	/// Works like CoroutineEffectAddGem but for gold. There is no gold pulse for the in-game root
	/// here, and the store labels pulse at the default 1.35 instead of 1.5.
	/// </summary>
	IEnumerator CoroutineEffectAddGold(int inAmount)
	{
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < 0.25f)
		{
			yield return null;
		}

		if(startRoot.activeSelf == true)
		{
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGold, 1.5f);
		}

		if(storeGemRoot.activeSelf == true)
		{
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGold);
		}

		if(storeGoldRoot.activeSelf == true)
		{
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGold);
		}

		if(storeGemRoot.activeSelf == true)
		{
			AddDigitEffectNormal(textStoreGemHaveGold.transform, inAmount);
		}
		
		if(storeGoldRoot.activeSelf == true)
		{
			AddDigitEffectNormal(textStoreGoldHaveGold.transform, inAmount);
		}

		if(startRoot.activeSelf == true)
		{
			AddDigitEffectNormal(textHaveGold.transform, inAmount);
		}

        // Gem counts are refreshed together with gold, so both store screens show current totals
        // after the purchase effect.
        SetDigitWithScaling((long)N5Inven.Static.haveGem, textStoreGemHaveGem);
        SetDigitWithScaling((long)N5Inven.Static.haveGem, textStoreGoldHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
        EVENT_REFRESH_UI();
	}
	#endregion
	#region private coroutine
	#region bottom buttons
	/// <summary>
	/// Locks the ad button and skill 3, then writes the free gem reward into both labels. The
	/// endless one-second loop does nothing else and keeps the coroutine alive until it is stopped
	/// from outside.
	/// </summary>
	IEnumerator CoroutineAdWatchButton()
	{
		buttonWatchAd.interactable = false;
        buttonSkill3.interactable = false;
        
        textWatchAdReward.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
        textWatchAdRewardInGame.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();

		while(true)
		{
			yield return new WaitForSeconds(1.0f);
		}
	}
    #endregion

	#region ui etc
	/// <summary>
	/// Shows queued gold gains one at a time, at most one per 0.5 s of scaled time, oldest first.
	/// timeAccum keeps growing while the queue is empty, so after an idle stretch the next entry
	/// appears at once, and later entries follow about 0.5 s apart.
	/// </summary>
	IEnumerator CoroutineAddGoldEffect()
    {
        float timeAccum = 0.0f;

        while(true)
        {
            if(timeAccum > 0.5f && listAddGold.Count > 0)
            {
                timeAccum = 0.0f;

                N5UIDigitEffect.AddGoldData aData = listAddGold[0];
                listAddGold.Remove(aData);

                GameObject aObject = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW");
                aObject.SetActive(true);
                aObject.transform.SetParent(textGold.transform, false);

                N5UIDigitEffect uiAddGold = aObject.GetComponent<N5UIDigitEffect>();
                SetDigitWithScaling((long)aData.goldAmount, uiAddGold.textDigit);
                uiAddGold.textDigit.text = uiAddGold.textDigit.text.Insert(0, "+");
                // isBig is passed to StartEffect, so each queued entry chooses its own popup
                // style.
                uiAddGold.StartEffect(aData.isBig);
            }

            timeAccum += Time.deltaTime;

            yield return null;
        }
    }

    IEnumerator CoroutineLevelup()
    {
        // The time scale in force before the pause is kept in timeScaleOldLevelup.
        timeScaleOldLevelup = Time.timeScale;

        // The panel shows level minus one changing to level, so a level below 2 is raised to 2 to
        // keep the previous level at 1 or more.
        if(N5Inven.Static.princessLevel < 2)
        {
            N5Inven.Static.princessLevel = 2;
        }

        // This assumes princessLevel already holds the new level. For example, at level 5 the
        // panel first reads 4 and then changes to 5.
        int levelCurrent = N5Inven.Static.princessLevel - 1;
    	int levelNext = N5Inven.Static.princessLevel;

        textLevelupNext.text = levelCurrent.ToString();

		int powerSkill1 = N5Data.Static.GetPowerFromLevelTable_Skill1(levelCurrent);
		int powerSkill2 = N5Data.Static.GetPowerFromLevelTable_Skill2(levelCurrent);
		int powerSkill1Next = N5Data.Static.GetPowerFromLevelTable_Skill1(levelNext);
		int powerSkill2Next = N5Data.Static.GetPowerFromLevelTable_Skill2(levelNext);

        textLevelupValueSkill1.text = powerSkill1.ToString();
        textLevelupValueSkill2.text = powerSkill2.ToString();
        textLevelupValueSkill1Next.text = powerSkill1Next.ToString();
        textLevelupValueSkill2Next.text = powerSkill2Next.ToString();

        textLevelupValueSkill1Next.gameObject.SetActive(true);
        textLevelupValueSkill2Next.gameObject.SetActive(true);

        imageLevelupValueSkill1Arrow.gameObject.SetActive(false);
        imageLevelupValueSkill2Arrow.gameObject.SetActive(false);

        textLevelupDesc1.gameObject.SetActive(false);
        textLevelupDesc2.gameObject.SetActive(false);
        textLevelupDesc3.gameObject.SetActive(false);
        textLevelupDesc4.gameObject.SetActive(false);

		textLevelupHave.text = N5Inven.Static.GetHaveKnightActive().ToString();
		textLevelupHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(levelCurrent).ToString();
		textLevelupHealth.text = N5Data.Static.GetHpFromLevelTable(levelCurrent).ToString();

        levelupRoot.SetActive(true);

        N5SceneManager.Static.RegisterClose(this.ON_CLICK_TOUCH_EMPTY_SPACE);

        // The level-up effect gets 0.25 s of normal time to start. After that the game is frozen.
        LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.LEVEL_UP);
        yield return new WaitForSeconds(0.25f);
        Time.timeScale = 0.0f;

        // From here on every wait uses realtimeSinceStartup, because with timeScale at zero
        // WaitForSeconds and deltaTime would not advance.
        float timeStart = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - timeStart < 0.5f)
        {
            yield return null;
        }
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupNext);
        textLevelupNext.text = levelNext.ToString();

        timeStart = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - timeStart < 0.5f)
        {
            yield return null;
        }

		// A skill's line and arrow appear only if its power rises at the next level. When it does
		// not, that step and its 0.5 s wait are skipped.
		if(powerSkill1Next > powerSkill1)
		{
			textLevelupDesc1.gameObject.SetActive(true);
			PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc1);
			timeStart = Time.realtimeSinceStartup;
            TweenScaleLevelupArrow(imageLevelupValueSkill1Arrow.gameObject);

			while(Time.realtimeSinceStartup - timeStart < 0.5f)
			{
				yield return null;
			}
		}
	
		if(powerSkill2Next > powerSkill2)
		{
			textLevelupDesc2.gameObject.SetActive(true);
			PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc2);
			timeStart = Time.realtimeSinceStartup;
			TweenScaleLevelupArrow(imageLevelupValueSkill2Arrow.gameObject);

			while(Time.realtimeSinceStartup - timeStart < 0.5f)
			{
				yield return null;
			}
		}

        timeStart = Time.realtimeSinceStartup;

        textLevelupDesc3.gameObject.SetActive(true);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc3);
		// The knight cap and HP labels switch to the next level's values at the moment they pulse,
		// so the change is seen as it happens.
		textLevelupHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(levelNext).ToString();
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHaveMax, 1.50f);

        while(Time.realtimeSinceStartup - timeStart < 0.5f)
        {
            yield return null;
        }

        timeStart = Time.realtimeSinceStartup;
        textLevelupDesc4.gameObject.SetActive(true);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc4);
		textLevelupHealth.text = N5Data.Static.GetHpFromLevelTable(levelNext).ToString();
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHealth, 1.50f);

        while(Time.realtimeSinceStartup - timeStart < 0.5f)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Applies a level-up to the main HUD. It plays the particles and the player effect, then fills
    /// the level, HP, knight cap and skill labels from the new princess level with a 3.5x vertical
    /// pulse.
    /// </summary>
    void LevelupMainUI()
    {
        // level up
        Vector3 originalPosition = princessRoot.transform.position;

        particleLevelup.gameObject.SetActive(true);
        particleLevelup.Clear();
        particleLevelup.Play(true);

        playerScript.LevelupEffect();

        textPrincessLevel.text = N5Inven.Static.princessLevel.ToString();
        textPrincessLevelStart.text = textPrincessLevel.text;
		textHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel).ToString();
        PlayEffectTextScale(Vector3.one, textHaveMax, 3.5f);
	
		textPricessHP.text = princessHP.ToString();
	
		textPricessHPMax.text = princessHP.ToString();
		imagePricessHP.fillAmount = 1.0f;
		PlayEffectTextScale(Vector3.one, textPricessHPMax, 3.5f);
		PlayEffectTextScale(Vector3.one, textPricessHP, 3.5f);
		
		SetDigitWithScaling((long)N5Inven.Static.GetSpellCostThunder(), textSkill1);
		int spellPower = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
        SetDigitWithScaling((long)spellPower, textSkillPower1);
        PlayEffectTextScale(Vector3.one, textSkill1, 3.5f);
        PlayEffectTextScale(Vector3.one, textSkillPower1, 3.5f);
		spellPower = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
        SetDigitWithScaling((long)spellPower, textSkillPower2);
        PlayEffectTextScale(Vector3.one, textSkillPower2, 3.5f);

        LsUtiliTween.RemoveTweenRecursive(princessRoot);
        princessRoot.transform.position = originalPosition;

		List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList();
		List<N5Inven.Unit> reserveUnit = N5Inven.Static.GetUnitListReserve();
		
		int maxUnitSize = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
		// Fills the roster up to the new knight cap from the end of the reserve list. For example,
		// with a cap of 5, 3 active and 4 in reserve, the gap is 2 and the last two reserve units
		// are added. If the reserve runs out first, the remaining passes do nothing.
		int gapAmount = maxUnitSize - listUnit.Count;
		if(gapAmount > 0)
		{
			for(int i=0; i<gapAmount; i++)
			{
				if(reserveUnit.Count > 0)
				{
					N5Inven.Unit copyUnit = reserveUnit[reserveUnit.Count - 1];
					N5Inven.Static.AddUnitDirect(copyUnit.tableID);
					reserveUnit.Remove(copyUnit);
				}
			}
		}

		EVENT_REFRESH_UI();
    }

    /// <summary>
    /// Shows the boss banner with a sprite loaded from Resources by imagePath. During ON_GAME it
    /// holds the zoom at 195 for 2 s and then raises it by 200 per second until it passes the
    /// earlier zoom, which is then set exactly. For example, from 195 back to 300 takes about 0.53
    /// s. In other states the banner just stays for 3 s.
    /// </summary>
    IEnumerator CoroutineBossAlert(string imagePath)
    {
        onMessage = true;
        bossAlertRoot.SetActive(true);

        imageBossAlert.sprite = Resources.Load<Sprite>(imagePath);
        imageBossAlert.SetNativeSize();

        if(GetState() == Status.ON_GAME)
        {            
            float zoomOriginal = 0.0f;           
            // This local variable hides the orbitCamera field for the rest of the method.
            OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();   
                
            if(orbitCamera)
            {
                zoomOriginal = orbitCamera.GetZoom();
                orbitCamera.SetZoom(195.0f);
            }
            
            yield return new WaitForSeconds(2.0f);
            
            while(true)
            {
                float zoomCurrent = orbitCamera.GetZoom();
                orbitCamera.SetZoom(zoomCurrent + Time.deltaTime * 200.0f);
                
                if(orbitCamera.GetZoom() > zoomOriginal)
                {
                    orbitCamera.SetZoom(zoomOriginal);
                    break;
                }
                
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(3.0f);
        }

        var saveData = N5Application.Static.saveData;
        // The guide is shown only while its display count is below the configured limit and
        // tutorial step 3 is active. Each time it is shown, the player gets gems equal to the
        // meteor spell's gem cost, so the gem check in CanSpellMetho passes. The data is then
        // saved and the tutorial moves to step 4.
        if(saveData.guideUseMethoDisplay < N5Config.Static.displayMethoUseGuideCount
		&& N5GameServerIf.Static.IsActiveTutorialStep(3))
        {
            rootGuideSkillMetho.SetActive(true);
       
            saveData.guideUseMethoDisplay++;
            N5Inven.Static.haveGem += N5Config.Static.spellCostGemMetho;

            N5Application.Static.Save();
            EVENT_REFRESH_UI();
			
			N5GameServerIf.Static.UpdateTutorialStep(4);
        }

        bossAlertRoot.SetActive(false);
        onMessage = false;
    }

    IEnumerator CoroutineMsg(UnityEngine.UI.Image imageMsg, float inDuration)
    {
        onMessage = true;

        // Waits one frame before showing the image, then sets every child graphic's alpha back to 1,
        // as the fade-out at the end left it at 0.
        yield return null;

        imageMsg.gameObject.SetActive(true);

        var arrayGraphic = imageMsg.gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>();
        foreach(var aGraphic in arrayGraphic)
        {
            aGraphic.color = new Color(aGraphic.color.r, aGraphic.color.g, aGraphic.color.b, 1.0f);
        }

        // The message starts at one tenth of the alert scale and grows with an elastic motion over
        // 0.5 s.
        Hashtable itweenHashScale = LsUtiliTween.AddHash_scale(null, originalLocalScaleAlert * 0.1f);
        itweenHashScale = LsUtiliTween.AddHash_time(itweenHashScale, 0.5f);
        itweenHashScale = LsUtiliTween.AddHash_easetype(itweenHashScale, iTween.EaseType.easeOutElastic);
        iTween.ScaleFrom(imageMsg.gameObject, itweenHashScale);

        yield return new WaitForSeconds(inDuration);

        // After inDuration the message fades to alpha 0 in 0.1 s. The wait that follows matches
        // the fade time, so the object is hidden only once it is fully transparent.
        Hashtable itweenHashAlpha = LsUtiliTween.AddHash_alpha(null, 0.0f);
        itweenHashAlpha = LsUtiliTween.AddHash_time(itweenHashAlpha, 0.1f);
        itweenHashAlpha = LsUtiliTween.AddHash_looptype(itweenHashAlpha, iTween.LoopType.none);
        iTween.FadeTo(imageMsg.gameObject, itweenHashAlpha);

        yield return new WaitForSeconds(0.1f);

        LsUtiliTween.RemoveTweenRecursive(imageMsg.gameObject);
        imageMsg.gameObject.SetActive(false);
        onMessage = false;
    }

    /// <summary>
    /// Plays the warning's UITweeners from the start, then stays until forceBreakAlert is set or
    /// 100 s of scaled time pass.
    /// </summary>
    IEnumerator CoroutineAlert(float inDuration)
    {
        onMessage = true;

        imageWarningMobApproach.gameObject.SetActive(true);

        var arrayTween = imageWarningMobApproach.gameObject.GetComponents<UITweener>();
        foreach(var uiTweener in arrayTween)
        {
            uiTweener.ResetToBeginning();
            uiTweener.PlayForward();
        }

        float timeAccum = 0.0f;

        while(true)
        {
            if(timeAccum > 100.0f || forceBreakAlert)
            {
                break;
            }

            timeAccum += Time.deltaTime;

            yield return null;
        }

        // The break flag is cleared on the way out. Otherwise the next alert would end on its
        // first frame.
        forceBreakAlert = false;
        imageWarningMobApproach.gameObject.SetActive(false);
        onMessage = false;
    }
	#endregion

    #endregion
	#region use button interactable
    /// <summary>
    /// Decides whether the meteor button is shown as enabled. The gem cost is not part of this
    /// check. An active meteor guide enables the button no matter what the other conditions are.
    /// </summary>
    private bool CanSpellMethoEnableButton()
    {
        return (enemyForce.IsThereAnyMonster()
		&& N5Application.Static.CanUseMetho()
		&& canSkillMeteoPerWave
		&& spellManager.CanSpell(N5Spell.Type.METHO))
		|| rootGuideSkillMetho.activeSelf;
    }

    private bool CanSpellSpearTrapEnableButton()
    {
        Vector3 position = objectSpearMark.transform.position;
        // Converts the player's x position into a four-unit column measured from the enemy grid's
        // left edge. For example, a player at 10 with leftTop at -2 gives floor(12 / 4) = 3. Only
        // monsters in that column count for the trap.
        int x = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / 4f);
		
        return (enemyForce.IsThereAnyMonsterOnSpearTrap(x)
		&& canSkillSpearPerWave
		&& N5Application.Static.CanUseSpear()
		&& playerScript.GetState() == N5UnitPlayer.State.IDLE
		&& spellManager.CanSpell(N5Spell.Type.SPEAR_TRAP))
		|| rootGuideSkillSpear.activeSelf;
    }

	/// <summary>
	/// Casting also needs enough gems on top of the enable check, so the button can look enabled
	/// while the cast is still refused.
	/// </summary>
	private bool CanSpellMetho()
	{
		return CanSpellMethoEnableButton()
		&& N5Inven.Static.haveGem >= N5Config.Static.spellCostGemMetho;
	}
	
	private bool CanSpellSpearTrap()
	{
		return CanSpellSpearTrapEnableButton()
		&& N5Inven.Static.haveGem >= N5Config.Static.spellCostGemSpearTrap;
	}

    /// <summary>
    /// Knight management is allowed only when the player is idle, the feature may be used, the tip
    /// is hidden, the state is ON_GAME, and no spell is being cast.
    /// </summary>
    private bool CanManageKnight()
    {
        bool canIdle = playerScript.GetState() == N5UnitPlayer.State.IDLE;
        return canIdle
		&& N5Application.Static.CanUseManageKnight()
		&& !tipObject.activeSelf
		&& m_State == Status.ON_GAME
		&& !spellManager.OnSpell();        
    }

    private bool CanSpellHeal()
    {
       // Healing costs gold for each missing HP point. For example, with a maximum of 100, current
       // HP of 70 and a heal cost of 2, the heal needs 60 gold. At full health missingHealth is
       // zero or less, so healing is refused.
       int missingHealth = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
       return missingHealth > 0
		&& N5Inven.Static.haveGold >= N5Inven.Static.GetSpellCostHeal() * missingHealth
		&& princessHP < N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel)
		&& spellManager.CanSpell(N5Spell.Type.HEAL);
    }
	#endregion
}
