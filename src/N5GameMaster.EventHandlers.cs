/*
 * Reacts to gameplay, inventory, store and dialog events by updating the shared inventory
 * singleton, the save data and the on-screen UI of this partial game-master class. Handlers named
 * EVENT_* change state directly or hand off to coroutines that animate values over time. Many of
 * them share fields: needUpdateSkillButton flags skill buttons for re-evaluation, stageGoldSum and
 * the stage counters are reset per stage and read at all-clear, and enableGuideKnightManage defers
 * a guide until the player is idle. Gold and experience go through a fly-to animation, and several
 * display refreshes end in EVENT_REFRESH_UI, which redraws counters from the inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class N5GameMaster : LsState<N5GameMaster.Status> 
{
	private void EVENT_SPELL_END( N5Spell.Type inType )
	{
		// Only flags the skill buttons; whatever reads needUpdateSkillButton does the actual
		// refresh.
		needUpdateSkillButton = true;
	}
	
	private void EVENT_SPAWN_KNIGHT_ARRIVE( int inTableId, bool isNew )
	{
		// tutorial event
		
		int nHaveKnight = N5Inven.Static.GetHaveKnight();
		// The cap depends on the princess level, so the knight counter turns red on the next
		// refresh only when owned knights exceed it, not when they equal it.
		int nMaxKnight =  N5Data.Static.GetMaxKnightLevelTable( N5Inven.Static.princessLevel );
		bool isKnightFull = nHaveKnight > nMaxKnight;
		
		GameSaveData saveData = N5Application.Static.saveData;
		
		// Only while the knight-sell tutorial step is active does an over-capacity arrival advance
		// the tutorial and show the tip and guide, each limited by its own saved display counter.
		if ( isKnightFull && N5GameServerIf.Static.IsActiveTutorialStep( N5GameServerIf.TutorialStepCondition.DIRECTION_KNIGHT_SELL ) )
		{
			N5GameServerIf.Static.UpdateTutorialStep( N5GameServerIf.TutorialStepCondition.IS_SOLD_KNIGHT );
			
			if ( saveData.tipKnightManageDisplay < N5Config.Static.displayKnightManageTipCount ) 
			{
				// The counter is bumped only when the tip actually becomes visible, so repeated
				// arrivals while it is already shown do not use up the display allowance.
				if ( tipKnightManage.activeSelf == false )
				{
					tipKnightManage.SetActive( true );
					
					saveData.tipKnightManageDisplay++;
					N5Application.Static.Save();
				}
			}
			
			if ( saveData.guideUseKnightManageDisplay < N5Config.Static.displayKnightManageUseGuideCount )
			{
				// The guide button is shown at once only if the player is idle or aiming (and
				// aiming is cancelled); otherwise enableGuideKnightManage defers it to the next
				// IDLE state in EVENT_PLAYER_STATE. The counter is spent in both cases.
				if ( playerScript.GetState() == N5UnitPlayer.State.IDLE || playerScript.GetState() == N5UnitPlayer.State.AIM )
				{
					rootGuideKnightManageButton.SetActive( true );
					playerScript.CancelAim();
				}
				else
				{
					enableGuideKnightManage = true;
				}
				
				saveData.guideUseKnightManageDisplay++;
				N5Application.Static.Save();
			}
		}
		else
		{
			// Leaving the over-capacity or tutorial condition hides the tip immediately.
			if( tipKnightManage.activeSelf )
				tipKnightManage.SetActive( false );
		}
	
		// update ui
		PlayEffectTextScale( originalLocalScaleAttack, textHave, 1.35f );
		PlayEffectTextScale( Vector3.one, textKnightManagePower, 1.35f );
		
		// listNewKnightId keeps each table id once, so the new marker and arrival popup appear
		// only for the first arrival of a given knight type.
		if ( isNew == true && listNewKnightId.Contains( inTableId ) == false ) 
		{
			if ( textKnightNew.gameObject.activeSelf == false  )
			{
				textKnightNew.gameObject.SetActive( true );
			}
			
			listNewKnightId.Add( inTableId );
			
			// Started by name, so overlapping calls run side by side and share the single
			// knightArriveTip object and its tween.
			StartCoroutine( "CoroutineKnightArriveTip", inTableId );
		}
		
		EVENT_REFRESH_UI();
	}
	

	/// <summary>
	/// Slides the arrival popup in, shows the knight's icon and power for 3.5 seconds, slides it
	/// back out, and hides it after one more second.
	/// </summary>
	IEnumerator CoroutineKnightArriveTip( int tableId )
	{
		knightArriveTip.SetActive( true );
		
		TweenPosition tweener = knightArriveTip.GetComponent<TweenPosition>();
		// Resetting before PlayForward restarts the slide from its start even if a previous run
		// left the tween midway or reversed.
		tweener.ResetToBeginning();
		tweener.PlayForward();
		
		string iconPath = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable( tableId );
		knightArriveIcon.sprite = Resources.Load<Sprite>( iconPath );
		knightArriveIcon.SetNativeSize();
		
		knightArrivePower.text = N5Data.Static.GetPowerFromKnightTable( tableId ).ToString();
		
		yield return new WaitForSeconds( 3.5f );
		
		tweener.PlayReverse();
		
		yield return new WaitForSeconds( 1f );

		knightArriveTip.SetActive( false );
	}
	

	
	// -------------------------------------------------------------------------------
	// handle digit and digit effect

	IEnumerator CoroutineKillBoss( N5UnitBlock inMob, float inDelay )
	{
		// After inDelay, nine coins fly about 0.1 s apart; only the last passes needGoldPlus true,
		// so one kill's gold is counted and credited while the other eight are visual only.
		yield return new WaitForSeconds( inDelay );
				
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, false );
		yield return new WaitForSeconds( 0.1f );
		FlyGold( inMob, true, true );
	}
	
	void FlyGold( N5UnitBlock inMob, bool isBig, bool needGoldPlus )
	{
		// The coin value comes from the mob's level and type plus the current stage and wave, so
		// it reflects when the coin flies, not when the mob was spawned.
		int goldForKill = N5Inven.Static.GetKillPoint( inMob.GetLevel(), 
		                                               inMob.typeMob, 
		                                               currentStage,
		                                               currentWave );

		// Pooled objects are reparented under scoreRoot with worldPositionStays false so they
		// adopt the UI hierarchy's space before being positioned.
		GameObject objectScore = LsObjectPool.Static.Take( "SCORE_N" );
		objectScore.SetActive( true );
		objectScore.transform.SetParent( scoreRoot, false );
		
		N5UIScore uiScore = objectScore.GetComponent<N5UIScore>();
		
		// The mob's world position is projected through the main camera onto the game root so the
		// coin starts where the mob appears on screen.
		Vector3 fromPoint = LsUtil.CameraRayIntersectFromWorld( Camera.main, gameRoot.transform, inMob.transform.position );
		objectScore.transform.position = fromPoint;
		
		// Only the kill overload adds to stageGoldSum, which EVENT_ALL_CLEAR later multiplies into
		// the all-clear bonus, and only for the coin that credits its gold. Gold from the position
		// overload is not counted.
		if ( needGoldPlus == true ) {
			stageGoldSum += goldForKill;
		}
		
		uiScore.FlyTo( goldForKill, fromPoint, transformGold.position, isBig, needGoldPlus, 0.85f );
	}
	
	void FlyGold( int inGold, Vector3 fromPosition, bool isBig, bool needGoldPlus )
	{
		// Unlike the kill overload, the amount is given directly and nothing is added to
		// stageGoldSum.
		int goldForKill = inGold;

		GameObject objectScore = LsObjectPool.Static.Take( "SCORE_N" );
		objectScore.SetActive( true );
		objectScore.transform.SetParent( scoreRoot, false );
		
		N5UIScore uiScore = objectScore.GetComponent<N5UIScore>();

		Vector3 fromPoint = LsUtil.CameraRayIntersectFromWorld( Camera.main, gameRoot.transform, fromPosition );
		objectScore.transform.position = fromPoint;
		
		uiScore.FlyTo( goldForKill, fromPoint, transformGold.position, isBig, needGoldPlus, 0.85f );
	}
	
	void FlytoUnitAdd( Vector3 inFrom, int unitTableID )
	{
		GameObject objectFlyto = LsObjectPool.Static.Take( "ADD_UNIT" );
		objectFlyto.SetActive( true );
		objectFlyto.transform.SetParent( scoreRoot, false );
		
		// The unit is added only when the flight finishes, through CallbackFlytoAddUnit with
		// unitTableID passed back as its parameter, so the inventory count changes after the
		// animation.
		objectFlyto.GetComponent<N5UIFlyto>().Fly( textHave.transform.position, inFrom, 1f, 2f, CallbackFlytoAddUnit, unitTableID );
	}
	
	void CallbackFlytoAddUnit( int inParam )
	{
		PlayEffectTextScale( originalLocalScaleAttack, textHave, 1.35f );
		
		// Adds a unit by level; EVENT_ADD_INVEN_WITH_EFFECT uses AddUnitDirect instead for knights
		// of the "sp" type.
		N5Inven.Static.AddUnitByLevel( inParam );
		
		EVENT_REFRESH_UI();
	}
	
	void FlytoAddExp( Vector3 inFrom, int inExp )
	{
		GameObject objectFlyto = LsObjectPool.Static.Take( "AD_DIGIT" );
		objectFlyto.SetActive( true );
		objectFlyto.transform.SetParent( scoreRoot, false );
		
		N5UIFlyto scriptFlyto = objectFlyto.GetComponent<N5UIFlyto>();
		// The experience has already been added in EVENT_ADD_EXP before this flight; the label and
		// callback only show it.
		scriptFlyto.textFly.text = "+" + inExp.ToString();
		
		Vector3 fromPoint = LsUtil.CameraRayIntersectFromWorld( Camera.main, gameRoot.transform, inFrom );
		scriptFlyto.Fly( textExpCurrent.transform.position, fromPoint, 1f, 2f, CallbackFlytoAddExp, inExp );
	}
	
	/// <summary>
	/// Redraws the experience gauge as progress between the previous and current level thresholds.
	/// With thresholds 100 and 250 and 175 experience, the fill is (175-100)/(250-100) = 0.5; at
	/// level 1 the lower bound is 0.
	/// </summary>
	void CallbackFlytoAddExp( int inParam )
	{
		int princessLevel = N5Inven.Static.princessLevel;
	
		long princessExpCurrent = N5Inven.Static.princessExp;
		long expMaxLevel = N5Data.Static.GetExpFromLevelTable( princessLevel );
		long expMaxLevelPlusOne = N5Data.Static.GetExpFromLevelTable( princessLevel + 1 );
		
		long expMaxLevelMinusOne = 0;
		
		if ( princessLevel > 1 )
		{
			expMaxLevelMinusOne = N5Data.Static.GetExpFromLevelTable( princessLevel - 1 );
		}
		
		imageGaugeExp.fillAmount = (float)( N5Inven.Static.princessExp - expMaxLevelMinusOne ) / (float)( expMaxLevel - expMaxLevelMinusOne ); 

		PlayEffectTextScale( Vector3.one, textExpCurrent, 1.35f );
		
		EVENT_REFRESH_UI();
	}
	
	void CallbackFlytoAdWatch( int inFillReady )
	{
		haveAdWatch = true;
		// The reward amount is taken from the princess level at the moment the flight lands, not
		// when it was launched.
		adWatchRewardCurrent = N5Inven.Static.GetWatchAdReward( N5Inven.Static.princessLevel );

		SetDigitWithScaling( adWatchRewardCurrent, textAdWatchReward );

		PlayEffectTextScale( originalLocalScaleAdReward, textAdWatchReward, 1.35f );
	}
	
	/// <summary>
	/// Formats large counts with one decimal: at or above 100000000 the value is divided by that
	/// and given the hundred-millions suffix, at or above 10000 it is divided by 10000 and given
	/// the ten-thousands suffix. For example 123456 becomes "12.3" plus the ten-thousands suffix,
	/// and 9999 stays "9999". Negative values fail both &gt; 0 checks and print in full, so -50000
	/// shows as "-50000".
	/// </summary>
	void SetDigitWithScaling( long inDigit, Text textTarget )
	{
		long inDigit10000 = inDigit / 10000;
		long inDigit100000000 = inDigit / 100000000;
		
		if ( inDigit100000000 > 0 )
		{
			float outDigit = (float)inDigit / 100000000;
			textTarget.text = string.Format( "{0:F1}亿", outDigit ); 
		}
		else if ( inDigit10000 > 0 )
		{
			float outDigit = (float)inDigit / 10000;
			textTarget.text = string.Format( "{0:F1}万", outDigit ); 
		}
		else
		{
			textTarget.text = inDigit.ToString();
		}
	}
	
	/// <summary>
	/// Same thresholds and rounding as the Text overload, but returns the string for callers that
	/// build their own text.
	/// </summary>
	void SetDigitWithScaling( long inDigit, out string outText )
	{
		long inDigit10000 = inDigit / 10000;
		long inDigit100000000 = inDigit / 100000000;
		
		if ( inDigit100000000 > 0 )
		{
			float fDigit = (float)inDigit / 100000000;
			outText = string.Format( "{0:F1}亿", fDigit ); 
		}
		else if ( inDigit10000 > 0 )
		{
			float fDigit = (float)inDigit / 10000;
			outText = string.Format( "{0:F1}万", fDigit ); 
		}
		else
		{
			outText = inDigit.ToString();
		}
	}
	
	public void EVENT_ADD_GOLD( int addGold, bool isBig, bool needGoldPlus )
	{
		// When needGoldPlus is false the display and effects still play but the balance and
		// listAddGold are left unchanged.
		if ( needGoldPlus == true ) {
			N5Inven.Static.haveGold += addGold;
		}

		SetDigitWithScaling( N5Inven.Static.haveGold, textGold );

		PlayEffectTextScale( originalLocalScaleGold, textGold, 2.5f );
		
		needUpdateSkillButton = true;
		
		LsEventListener.Broadcast( "EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.GAIN_GOLD );
		LsEventListener.Broadcast( "EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET );

		if( needGoldPlus == true ) {
			// Each credited amount is queued with its size flag in listAddGold.
			listAddGold.Add(  new N5UIDigitEffect.AddGoldData( isBig, addGold ) );
		}
		
	}
	
	public void EVENT_ADD_GEM( int addGem )
	{
		// Unlike gold, gems are saved to disk immediately.
		N5Inven.Static.haveGem += addGem;
		N5Application.Static.Save();
		
		SetDigitWithScaling( N5Inven.Static.haveGem, textHaveGem );

		EVENT_REFRESH_UI();
		
		// The effect coroutine is always given the configured free-gem product amount, whatever
		// addGem is.
		StartCoroutine("CoroutineEffectAddGem", N5Config.Static.storeGemNumberProductFree );
		
		needUpdateSkillButton = true;

		LsEventListener.Broadcast( "EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET );
	}
	
	void EVENT_SET_DAMAGE( int inDamage )
	{
		// Stopping by name first keeps a single HP animation running; StartCoroutine runs the new
		// one up to its first yield right away, so princessHP already holds the clamped result
		// when the zero check below runs.
		StopCoroutine( "CoroutineAddHp" );
		StartCoroutine( "CoroutineAddHp", -inDamage );
		
		// The state check keeps a second lethal hit after the game has ended from broadcasting the
		// end event again.
		if( m_State != Status.END && princessHP == 0 )
			LsEventListener.Broadcast( "EVENT_END_OF_GAME" ); 
		
		GameObject objectDigit = LsObjectPool.Static.Take( "DIGIT_EFFECT_RED" );
		objectDigit.SetActive( true );
		objectDigit.transform.SetParent( textPricessHP.transform, false );
		objectDigit.transform.localPosition = Vector3.zero;
		N5UIDigitEffect uiDigitEffect = objectDigit.GetComponent<N5UIDigitEffect>();

		// The damage is formatted as a positive number and the minus sign is prefixed afterwards,
		// so large hits still get the short suffix form.
		SetDigitWithScaling( (long)inDamage, uiDigitEffect.textDigit );

		uiDigitEffect.textDigit.text = uiDigitEffect.textDigit.text.Insert( 0, "-" );
		
		uiDigitEffect.StartEffect( false );
	}
	
	void EVENT_RECOVER_HP()
	{
		// Heals exactly the missing HP and charges GetSpellCostHeal per point; with max 100,
		// current 60 and cost 5, 40 HP are restored for 200 gold.
		int needHealAmount = N5Data.Static.GetHpFromLevelTable( N5Inven.Static.princessLevel ) - princessHP;
		
		N5Inven.Static.haveGold -= N5Inven.Static.GetSpellCostHeal() * needHealAmount;
		
		StopCoroutine( "CoroutineAddHp" );
		StartCoroutine( "CoroutineAddHp", needHealAmount );
	}

	/// <summary>
	/// Sets princessHP to the target at once and then eases only the displayed number and bar
	/// towards it. The target is clamped to 0..max, so with 50 HP, max 100 and addHp -70 the target
	/// becomes 0.
	/// </summary>
	IEnumerator CoroutineAddHp( int addHp )
	{
		int targetHp = princessHP + addHp;
		
		if ( targetHp > N5Data.Static.GetHpFromLevelTable( N5Inven.Static.princessLevel ) )
			targetHp = N5Data.Static.GetHpFromLevelTable( N5Inven.Static.princessLevel );
		
		if ( targetHp < 0 )
			targetHp = 0;
		
		float HpCurrent = (float)princessHP;
		float targetHpFloat = (float)targetHp;
		
		princessHP = targetHp;
		
		
		int needHealAmount = N5Data.Static.GetHpFromLevelTable( N5Inven.Static.princessLevel ) - princessHP;
		
		// After the HP change, the heal skill labels show the missing HP and its total cost; the
		// cast to long keeps cost times amount from overflowing int.
		SetDigitWithScaling( (long)needHealAmount, textSkillPower3 );

		SetDigitWithScaling( (long)N5Inven.Static.GetSpellCostHeal() * (long)needHealAmount, textSkill3 );

		while( true )
		{
			// Each frame closes about deltaTime*10 of the remaining gap, roughly a sixth at 60
			// fps, so the bar slows as it nears the target and stops within 0.01.
			HpCurrent = Mathf.Lerp( HpCurrent, targetHpFloat, Time.deltaTime*10 );
			
			if( Mathf.Abs( HpCurrent - targetHpFloat ) < 0.01f )
			{
				HpCurrent = targetHp;
				break;
			}
			
			textPricessHP.text = ((int)HpCurrent).ToString();
			imagePricessHP.fillAmount = HpCurrent / N5Data.Static.GetHpFromLevelTable( N5Inven.Static.princessLevel ); 
			
			yield return null;
		}
		
		// Final values are written from princessHP so the last frame shows the exact integer and
		// fill.
		textPricessHP.text = princessHP.ToString();
		imagePricessHP.fillAmount = (float)princessHP / N5Data.Static.GetHpFromLevelTable( N5Inven.Static.princessLevel ); 
	}
	
	/// <summary>
	/// Ignored outside ON_GAME. inTime is measured against inDuration: with 3 of 10 left, fillRatio
	/// is 0.7 and the marker sits at x = 196 of 280. A negative inTime switches to the red marker,
	/// bounced in from 1.35 scale, and hides the hurry-up object.
	/// </summary>
	void EVENT_UI_SET_MOBMOVE_TIMER( float inTime, float inDuration )
	{
		if( m_State == Status.ON_GAME )
		{
			Vector3 localPosition = imageTimerMark.transform.localPosition; 

			if( inTime < 0 )
			{
				imageMobMoveTimer.fillAmount = 0f;
				localPosition.x = 280;
				imageTimerMark.transform.localPosition = localPosition;
				
				imageTimerMarkRed.gameObject.SetActive( true );

				TweenScale tweenScale = TweenScale.Begin( imageTimerMarkRed.gameObject, 0.35f, Vector3.one );
				tweenScale.from = Vector3.one * 1.35f;
				tweenScale.method = UITweener.Method.EaseIn;
	
				if( objectTimerHurryUp.activeSelf == true )
					objectTimerHurryUp.SetActive( false );
			}
			else
			{
				float fillRatio = 1.0f - inTime / inDuration;
				
				imageMobMoveTimer.fillAmount = fillRatio;
				localPosition.x = fillRatio * 280;
				imageTimerMark.transform.localPosition = localPosition;
				
				if( imageTimerMarkRed.gameObject.activeSelf == true )
				{
					imageTimerMarkRed.gameObject.SetActive( false );
				}
				
				// Under two seconds the hurry-up object is shown; its tweeners are restarted only
				// when it turns on, so repeated calls each frame do not restart the animation.
				if( inTime < 2 )
				{
					if( objectTimerHurryUp.activeSelf == false )
					{
						objectTimerHurryUp.SetActive( true );
				
						UITweener[] lsTweener = objectTimerHurryUp.GetComponents<UITweener>();
						
						foreach( UITweener uiTweener in lsTweener )
						{
							uiTweener.ResetToBeginning();
							uiTweener.PlayForward();
						}
					}
				}
				else
				{
					if( objectTimerHurryUp.activeSelf == true )
						objectTimerHurryUp.SetActive( false );
				}
			}
		}
	}
	
	/// <summary>
	/// Redraws the gem and gold counters on every screen, the knight count against the level cap,
	/// level and experience text, attack power, thunder cost and account fields from the current
	/// inventory and server data.
	/// </summary>
	void EVENT_REFRESH_UI()
	{
		int nHaveKnight = N5Inven.Static.GetHaveKnight();
		int nMaxKnight = N5Data.Static.GetMaxKnightLevelTable( N5Inven.Static.princessLevel );
		
		SetDigitWithScaling( N5Inven.Static.haveGem, textHaveGem ); 
		SetDigitWithScaling( N5Inven.Static.haveGold, textHaveGold ); 
		
		SetDigitWithScaling( N5Inven.Static.haveGem, textHaveGemInGame ); 
		SetDigitWithScaling( N5Inven.Static.haveGold, textHaveGoldInGame ); 
		
		textHave.text = nHaveKnight.ToString();
		textHaveMax.text = nMaxKnight.ToString();
		
		// This cream color is the same as the #FFF8D2 used in the attack-power rich text below
		// (0xF8/255 ≈ 0.973, 0xD2/255 ≈ 0.824).
		Color originalColor = new Color( 1f, 0.973f, 0.824f );
		
		textHave.color = nHaveKnight > nMaxKnight ? Color.red : originalColor;
		textHaveSlash.color = nHaveKnight > nMaxKnight ? Color.red : originalColor;
		textHaveMax.color = nHaveKnight > nMaxKnight ? Color.red : originalColor;
		
		SetDigitWithScaling( N5Inven.Static.haveGold, textGold ); 
		

		long expMaxLevel = N5Data.Static.GetExpFromLevelTable( N5Inven.Static.princessLevel );
		
		
		// A negative princess level is shown as "MAX".
		textPrincessLevel.text = N5Inven.Static.princessLevel < 0 ? "MAX" : N5Inven.Static.princessLevel.ToString();
		textPrincessLevelStart.text = textPrincessLevel.text;
		textExpCurrent.text = N5Inven.Static.princessExp.ToString();
		textExpTarget.text = expMaxLevel.ToString();
		
		textKnightManagePower.text = "<color=#ffffff>攻击力 </color>" + "<color=#FFF8D2>" + N5Inven.Static.GetAttackPower().ToString() + "</color>";
		SetDigitWithScaling( (long)N5Inven.Static.GetSpellCostThunder(), textSkill1 );
		
		string nickName = N5GameServerIf.Static.userInfoReceived.NickName;
		
		textNickname.text = string.IsNullOrEmpty( nickName ) ? string.Empty : nickName;
		textAccount.text = string.IsNullOrEmpty( N5GameServerIf.Static.userIdxRecent ) ? string.Empty : string.Empty + N5GameServerIf.Static.userIdxRecent;
	}
	
	
	void EVENT_END_OF_GAME()
	{
		SetNextState( Status.END );
	}
	
	/// <summary>
	/// Enabling restarts the alert coroutine after clearing forceBreakAlert and hides the shooting
	/// tip. Disabling does not hide the warning here; it sets forceBreakAlert only while the
	/// warning image is visible. Both paths start the spear guide check.
	/// </summary>
	void EVENT_MONSTER_APPROACH_WARNING( bool inEnable )
	{
		if ( inEnable == true ) 
		{
			forceBreakAlert = false;
			StopCoroutine( "CoroutineAlert" );
			StartCoroutine( "CoroutineAlert", 1.75f );
			tipShoot.SetActive( false );
		}
		else
		{
			if( imageWarningMobApproach.gameObject.activeSelf == true )
				forceBreakAlert = true;
		}
		
		StartCoroutine( "CoroutineSpearGuideDisplay" );
	}
	
	IEnumerator CoroutineSpearGuideDisplay()
	{
		// Real time is used so the 0.2 second wait is unaffected by Time.timeScale.
		float timeStart = Time.realtimeSinceStartup;
		
		while( Time.realtimeSinceStartup - timeStart < 0.2f )
			yield return null; 
		
		GameSaveData saveData = N5Application.Static.saveData;
		
		if ( m_State == Status.ON_GAME && currentWave == 2 && currentLine == 3 && saveData.guideUseSpearDisplay < N5Config.Static.displaySpearUseGuideCount && N5GameServerIf.Static.IsActiveTutorialStep( N5GameServerIf.TutorialStepCondition.DIRECTION_SKILL_SPEAR ) )
		{
			rootGuideSkillSpear.SetActive( true );
		
			saveData.guideUseSpearDisplay++;
			N5Inven.Static.haveGem += N5Config.Static.spellCostGemSpearTrap;
			N5Application.Static.Save();
			
			EVENT_REFRESH_UI();
			
			playerScript.CancelAim();	
			
			N5GameServerIf.Static.UpdateTutorialStep( N5GameServerIf.TutorialStepCondition.IS_USED_SKILL_SPEAR );
		}
	}
	
	void EVENT_UI_MSG_BOSS_ALERT( string imagePath )
	{
		StartCoroutine( "CoroutineBossAlert", imagePath);
	}
	
	void EVENT_NEXT_WAVE( int inWave, bool alreadyFinal )
	{
		// Resets the once-per-wave meteor and spear allowances and moves the state machine into
		// BREAK.
		currentWave = inWave;
		
		canSkillMeteoPerWave = true;
		canSkillSpearPerWave = true;
		
		haveReachedFinalWave = alreadyFinal;
		
		SetNextState( Status.BREAK );
	}
	
	void EVENT_NEXT_STAGE( int inStage )
	{
		// Per-stage totals are reset here, so stageGoldSum covers only kills since the last stage
		// change when EVENT_ALL_CLEAR reads it.
		stageGoldSum = 0;
		stageMobKillCount = 0;
		stageOccurBossKill = false;
		
		currentStage = inStage;
		currentLine = currentStage - N5Data.Static.GetStartStageFromWave( currentWave ) + 1;
		
		int waveLength =  N5Data.Static.GetWaveLength( currentWave );
		currentLine = currentLine > waveLength ? waveLength : currentLine;
		
		textLine.text = currentLine.ToString();
		
		textWaveLineCurrent.text = currentLine.ToString();
		textWaveLineEnd.text = waveLength.ToString();
		
		 needUpdateSkillButton = true;
	}
	
	void EVENT_START_GAME()
	{
		objectSmokeRoot.SetActive( false );
		
		SetNextState( Status.GOTO_READY );
	}
	
	void EVENT_GOTO_IDLE()
	{
		objectSmokeRoot.SetActive( false );
		
		SetNextState( Status.GOTO_IDLE );
	}
	
	void EVENT_ALL_CLEAR()
	{
		// The bonus is stageGoldSum scaled by the configured factor and rounded, e.g. 400 × 0.5 =
		// 200, then credited and queued through EVENT_ADD_GOLD like a normal gain.
		int addGold = Mathf.RoundToInt( stageGoldSum * N5Config.Static.allClearRewardForGoldSum );
		
		EVENT_ADD_GOLD( addGold, true, true ); 
	}
	
	void EVENT_UI_MSG_GOOD( Vector3 inPosition )
	{
		// Skipped while another message is on screen, so overlapping praise popups are dropped
		// instead of queued.
		if( onMessage == true)
			return ;
			
   		imageMsgGood.transform.position = LsUtil.CameraRayIntersectFromWorld( Camera.main, gameRoot.transform, inPosition );
		StartCoroutine(CoroutineMsg( imageMsgGood, 0.75f) );
	}
	
	void EVENT_UI_MSG_NICE( Vector3 inPosition )
	{
		if( onMessage == true)
			return ;
		
		imageMsgNice.transform.position = LsUtil.CameraRayIntersectFromWorld( Camera.main, gameRoot.transform, inPosition );
		StartCoroutine( CoroutineMsg( imageMsgNice, 0.5f ) );
	}
		
	/// <summary>
	/// Ignored outside ON_GAME. IDLE may show the shooting tip and runs the knight-manage guide
	/// deferred by EVENT_SPAWN_KNIGHT_ARRIVE; AIM dismisses the tip and the warning; ATTACK counts
	/// shots.
	/// </summary>
	void EVENT_PLAYER_STATE( N5UnitPlayer.State inState )
	{
		if( m_State != Status.ON_GAME )
			return;
		
		if( inState == N5UnitPlayer.State.IDLE )
		{
			// The tip appears only in wave 1 after the game has started, with monsters present, no
			// message, no spell running, no approach warning, and while the shot count is below
			// the configured limit.
			bool isTipShow = gameStarted && enemyForce.IsThereAnyMonster() && onMessage == false && currentWave == 1 && playerShotCount < N5Config.Static.displayTouchDragTipStage && tipShoot.activeSelf == false && spellManager.OnSpell() == false && imageWarningMobApproach.gameObject.activeSelf == false;
			
			if ( isTipShow == true )
			{
				tipShoot.SetActive( true );
			}
			
			if ( enableGuideKnightManage == true )
			{
				rootGuideKnightManageButton.SetActive( true );
				enableGuideKnightManage = false;
			}
		}
		
		
		if( inState == N5UnitPlayer.State.AIM )
		{
			if( imageWarningMobApproach.gameObject.activeSelf == true )
				forceBreakAlert = true;
			
			if( tipShoot.activeSelf == true )
				tipShoot.SetActive( false );
		}
		
		if( inState == N5UnitPlayer.State.ATTACK )
		{
			playerShotCount++;
		}
	}
	
	void EVENT_ADD_EXP( int inAddExp, Vector3 inFromPosition )
	{

		int princessLevel = N5Inven.Static.princessLevel;
		
		long princessExpCurrent = N5Inven.Static.princessExp;
		long expMaxLevel = N5Data.Static.GetExpFromLevelTable( princessLevel );
		long expMaxLevelPlusOne = N5Data.Static.GetExpFromLevelTable( princessLevel + 1 );
		
		long expMaxLevelMinusOne = 0;
		
		if ( princessLevel > 1 )
		{
			expMaxLevelMinusOne = N5Data.Static.GetExpFromLevelTable( princessLevel - 1 );
		}
		
		Debug.LogWarning( "expCurrent - " + princessExpCurrent );
		Debug.LogWarning( "inAddExp - " + inAddExp );
		Debug.LogWarning( "expMaxForLevel - " + expMaxLevel );
		
		// Thresholds are cumulative totals, so on level-up experience keeps growing rather than
		// resetting. A call raises at most one level. Example: threshold 250 for level 3 and 450
		// for level 4, 230 + 40 = 270 gives level 4 with the gauge at (270-250)/(450-250) = 0.1.
		// On the capped path the added experience is dropped and exp is held at the threshold.
		if( princessExpCurrent + inAddExp >= expMaxLevel )
		{
			if( expMaxLevelPlusOne < 0 ) // max. over max is imageossible
			{
				N5Inven.Static.princessExp = expMaxLevel;
				imageGaugeExp.fillAmount = 1f;
				
				EVENT_REFRESH_UI();
			}
			else
			{
				N5Inven.Static.princessLevel++;
				N5Inven.Static.princessExp += inAddExp;
				// Levelling up refills HP to the new level's maximum.
				princessHP = N5Data.Static.GetHpFromLevelTable( N5Inven.Static.princessLevel );
				
				UnityEngine.Analytics.Analytics.CustomEvent( "user_level_up", new Dictionary<string, object> {
					{ "levelup", N5Inven.Static.princessLevel }
				});	
				
				N5GameServerIf.Static.UpdateScore( N5Application.Static.saveData.maxWave, N5Inven.Static.princessLevel, N5Inven.Static.GetAttackPower() );
				
				
				// Achievements are reported only when the Google Play Games singleton exists.
				if ( LsGPGS.Static )
				{
					LsGPGS.Static.ReportAchievementLevel( N5Inven.Static.princessLevel );
				}
				
				imageGaugeExp.fillAmount = (float)(N5Inven.Static.princessExp - expMaxLevel ) / (float) (expMaxLevelPlusOne - expMaxLevel); 
				
				StartCoroutine( "CoroutineLevelup" );
			}
		}
		else
		{
			// Only the non-levelling path plays the fly-to effect; its callback redraws the gauge.
			N5Inven.Static.princessExp += inAddExp;

			FlytoAddExp( inFromPosition, inAddExp );
		}
	}
	
	void EVENT_APPLY_FOOTHOLD_TEXTURE( Texture textureFoothold )
	{
		foreach( MeshRenderer tileFoothold in N5LightControl.Static.arrayTiles )
		{
			// Reading Renderer.material gives each tile its own material instance, so the texture
			// change affects these tiles without changing the shared material asset.
			tileFoothold.material.SetTexture( "_MainTex", textureFoothold );
		}
	}
	
	void EVENT_DISPLAY_RECALL_TIP( bool inEnable )
	{
		// Calls SetActive only when the visibility actually changes.
		if( inEnable )
		{
			if( !tipRecall.activeSelf )
			{
				tipRecall.SetActive( true );
			}
		}
		else
		{
			if( tipRecall.activeSelf )
			{
				tipRecall.SetActive( false );
			}
		}
	}
	
	// -------------------------------------------------------------------------------
	// handle store
	
	void EVENT_STORE_INITIALIZED()
	{
		// The gem shop button becomes usable only once the store reports it has initialized.
		buttonShopGem.interactable = true;
	}
	
	void EVENT_STORE_BUY_GEM( int slotIndex )
	{
		int giveGemCount = LsIApManager.Static.GetGiveGemFromGemStore( slotIndex );
		
		EVENT_STORE_BUY_GEM_AMOUNT ( giveGemCount );
	}
	
	void EVENT_STORE_BUY_GEM_AMOUNT( int amount )
	{
		Debug.Log( "EVENT_STORE_BUY_GEM_AMOUNT - " + amount.ToString() );
		
		StartCoroutine( "CoroutineEffectAddGem", amount );
		
		// Gems are credited and saved before the timestamp is saved.
		N5Inven.Static.haveGem += amount;
		N5Application.Static.Save();
		
		N5Application.Static.saveData.SaveTimeStamp();

		// The first two skill buttons are disabled until needUpdateSkillButton causes them to be
		// re-evaluated against the new balance.
		buttonSkill1.interactable = false;
		buttonSkill2.interactable = false;
		needUpdateSkillButton = true;
		
		// Both success and failure remove the store's front layer after two real-time seconds and
		// stop CoroutineDeactiveStoreGemFrontLayer so it does not also act on the layer.
		StartCoroutine( "CoroutineDelayedStoreGemActivate" );
		StopCoroutine( "CoroutineDeactiveStoreGemFrontLayer" );
	}

	void EVENT_STORE_BUY_GEM_FAIL()
	{
		StartCoroutine( "CoroutineDelayedStoreGemActivate" );
		StopCoroutine( "CoroutineDeactiveStoreGemFrontLayer" );
	}
	
	void EVENT_BUY_PRODUCT_RESULT( bool isSuccess )
	{
		// The wait mask is cleared on both outcomes.
		LsEventListener.Broadcast( "EVENT_ENABLE_WAIT_MASK", false, "" );
			
		if( isSuccess == true )
		{
			// Verification runs as a coroutine on the server interface object, so its lifetime
			// follows that component rather than this one.
			N5GameServerIf.Static.StartCoroutine( N5GameServerIf.Static.CoroutineVerifyPayResult() );
		}
	}
	
	IEnumerator CoroutineDelayedStoreGemActivate()
	{
		float timeStart = Time.realtimeSinceStartup;
		
		while( Time.realtimeSinceStartup - timeStart < 2f )
			yield return null;
	
		objectStoreGemFrontLayer.SetActive( false );
	}
	
	void EVENT_STORE_BUY_GOLD( int slotIndex )
	{
		// The gold slot swaps gems for gold and saves; the gold amount is looked up again for the
		// effect.
		N5Inven.Static.haveGold += LsIApManager.Static.GetGiveGoldFromGoldStore( slotIndex );
		
		N5Inven.Static.haveGem -= LsIApManager.Static.GetUseGemFromGoldStore( slotIndex );
		
		N5Application.Static.Save();
		
		int effectGold = LsIApManager.Static.GetGiveGoldFromGoldStore( slotIndex );
		
		StartCoroutine( "CoroutineEffectAddGold", effectGold );
		
		buttonSkill3.interactable = false;
		needUpdateSkillButton = true;
	}
	
	void EVENT_STORE_BUY_GOLD_AMOUNT( long amount )
	{
		N5Inven.Static.haveGold += amount;
		N5Application.Static.Save();
		
		// The effect takes an int, so the long amount is narrowed for display only; the balance
		// uses the full value.
		StartCoroutine( "CoroutineEffectAddGold", (int)amount );
		
		buttonSkill3.interactable = false;
		needUpdateSkillButton = true;
	}
	
	
	// -------------------------------------------------------------------------------
	
	void EVENT_UI_EXIT()
	{
		// Each call toggles the exit popup.
		EnableExitPopup( !IsEnableExitPopup() );
	}
	
	// -------------------------------------------------------------------------------
	

	void EVENT_BACKUP_SAVE( bool isSuccess )
	{
		backupMessageRoot.SetActive( true );
		// Save and load share one result panel and close handler; success texts differ, while
		// failure of either uses the same string entry.
		N5SceneManager.Static.RegisterClose( ON_CLICK_SETTING_BACKUP_CLOSE );
		
		if( isSuccess )
		{
			textBackupMessage.text = N5Data.Static.GetString( 10106 );
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString( 10108 );
		}
	}
	
	void EVENT_BACKUP_LOAD( bool isSuccess )
	{
		backupMessageRoot.SetActive( true );
		N5SceneManager.Static.RegisterClose( ON_CLICK_SETTING_BACKUP_CLOSE );
		
		if( isSuccess )
		{
			textBackupMessage.text = N5Data.Static.GetString( 10107 );
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString( 10108 );
		}
	}
	
	// -------------------------------------------------------------------------------
	
	void EVENT_UI_MESSAGE_BOX_OK( string title, string message )
	{
		// If the message box object is not assigned, the call does nothing.
		if( objectMesssageOK )
		{
			objectMesssageOK.SetActive( true );
			
			textMessageOKText.text = message;
			textMessageOKTitle.text = title;
			
			N5SceneManager.Static.RegisterClose( ON_CLICK_MESSAGE_BOX_OK_CLOSE );
		}
	}
	
	void EVENT_UI_DIALOG_REWARD( bool rewardImmediate, Reward_Type[] arrayType, int[] arrayValue, N5UIDialogShareScreen.Content inShareContent )
	{
		StartCoroutine( CoroutineReward( rewardImmediate, arrayType, arrayValue, inShareContent ) );
	}
	
	/// <summary>
	/// Shows each reward in turn and waits until the dialog is deactivated before showing the next,
	/// so arrayValue must be at least as long as arrayType. Only when rewardImmediate is true are
	/// the rewards then credited, through one EVENT_ADD_INVEN_WITH_EFFECT broadcast per entry,
	/// skipping NONE entries.
	/// </summary>
	IEnumerator CoroutineReward( bool rewardImmediate, Reward_Type[] arrayType, int[] arrayValue, N5UIDialogShareScreen.Content inShareContent )
	{
		for( int aIndex = 0; aIndex < arrayType.Length ; ++aIndex )
		{
			dialogReward.SetActive( true );
			N5UIDialogReward scriptReward = dialogReward.GetComponent< N5UIDialogReward >();
			
			if( scriptReward )
			{
				scriptReward.Reward( arrayType[ aIndex ], arrayValue[ aIndex ] );
				scriptReward.SetShareContent(  inShareContent );
			}
			
			
			while( dialogReward.activeSelf )
				yield return null;
		}
		
		if( !rewardImmediate ) yield break;
		
		for( int aIndex = 0; aIndex < arrayType.Length ; ++aIndex )
		{
			if( arrayType[ aIndex ] != Reward_Type.NONE )
				LsEventListener.Broadcast( "EVENT_ADD_INVEN_WITH_EFFECT", arrayType[ aIndex ], arrayValue[ aIndex ] );
		}
		
		yield return null;
	}
	
	void EVENT_UI_DIALOG_RANK( N5UIDialogRank.Type type )
	{
		StartCoroutine( "CoroutineLeaderboard", type );
	}
	
	/// <summary>
	/// Gems and gold start their effect and are added to the balance; knights of the "sp" type are
	/// added directly and all others by level. Saving runs for every type, including ones not
	/// handled above.
	/// </summary>
	void EVENT_ADD_INVEN_WITH_EFFECT( Reward_Type inType, int inValue )
	{
		if( inType == Reward_Type.GEM )
		{
			StartCoroutine( "CoroutineEffectAddGem", inValue );
				
			N5Inven.Static.haveGem += inValue;
		}
		
		if( inType == Reward_Type.GOLD )
		{
			StartCoroutine( "CoroutineEffectAddGold", inValue );
			
			N5Inven.Static.haveGold += inValue;
		}
		
		if( inType == Reward_Type.KNIGHT )
		{
			bool isSPType = N5Data.Static.IsTypeFromKnightTable( "sp", inValue );
			
			if ( isSPType == true ) {
				N5Inven.Static.AddUnitDirect( inValue );
			}
			else {
				N5Inven.Static.AddUnitByLevel( inValue );
			}
		}
		
		N5Application.Static.SaveGameRecent();
		N5Application.Static.Save();
		
		N5Application.Static.saveData.SaveTimeStamp();
	}
}
