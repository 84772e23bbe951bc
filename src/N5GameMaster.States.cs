using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using RalreVio;

public partial class N5GameMaster : LsState<N5GameMaster.Status>
{
    public void EVENT_SHARING_WITH_SHARESCREEN(N5UIDialogShareScreen.Content inContent) {
        StopCoroutine("CoroutineShareWithShareScreen");
        StartCoroutine("CoroutineShareWithShareScreen", inContent);
    }

    public void EVENT_SHARING_SUCCESS() {
        if (N5GameServerIf.Static.CanDailyShareReward()) {
            EVENT_UI_DIALOG_REWARD(true, new Reward_Type[1], new int[] { N5Config.Static.dailyShareRewardGem }, null);

            Connect.Instance.UpdateShareReward(N5GameServerIf.Static.userIdxRecent, (inResp) => {
                Debug.LogWarning("UpdateShareReward Success - " + inResp.state);
            }, (inResp) => {
                Debug.LogWarning("UpdateShareReward Fail - " + inResp.state);
            });
            N5GameServerIf.Static.userInfoReceived.ShareReward = 0;
            LsEventListener.Broadcast("EVENT_OFF_SHARE_REWARD_SWITCH");
        }

        N5ChannelInterface.Static.PostData("shared", "ok");
    }

    public void StartGame() {
        StopAllCoroutines();
        SetNextState(Status.PREFARE);
        NextState();
    }

    void UpdateTouch() {
        bool releaseDirect = false;
        
        if (N5UIPopup.IsThereAny())
            return;
                
        if (spellManager.OnSpell())
            return;

        if( m_State != Status.ON_GAME) {
             return;
        }

        if( Input.touchCount == 1) {
            Touch _touch = Input.touches[0];

            if(_touch.phase == TouchPhase.Began) {
                onPressed = true;
                onClicked = true;
                movePosition = clickPosition = _touch.position;
            }

            if(_touch.phase == TouchPhase.Moved || _touch.phase == TouchPhase.Stationary) {
                onPressed = true;
                movePosition = _touch.position;
                positionDelta = movePosition - movePositionPrev;
            }

            if(_touch.phase == TouchPhase.Ended) {
                onPressed = false;
                releaseDirect = true;
                releasePosition = _touch.position;
            }
        }

        Vector3 releaseDeltaPos = clickPosition - movePosition;

        if( playerScript.GetState() == N5UnitPlayer.State.WAIT || playerScript.GetState() == N5UnitPlayer.State.ATTACK) {
            if( releaseDirect && Mathf.Abs(releaseDeltaPos.y) > Mathf.Abs(releaseDeltaPos.x) && releaseDeltaPos.y > 160.0f && playerScript.IsHitGround( movePosition)) {
                LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
            }
        }

        if( enemyForce.CanControlAim() && playerScript.CanControlAim() && onPressed && !aimStarted && !bossAlertRoot.activeSelf) { 
            if( playerScript.IsHitGround(movePosition)) {
                bool startAim = playerScript.StartAim( movePosition);

                if( startAim) {
                    aimStarted = true;
                } else {
                    aimStarted = false;
                }
            }
        }

        if( onPressed && aimStarted) {
            if(positionDelta.sqrMagnitude < 2.0f) {
                lockAccum += Time.deltaTime;
            } else {
                lockAccum = 0.0f;
            }

            if(lockAccum > 1.0f) {
                playerScript.LockAim( true);
            } else {
                playerScript.LockAim( false);

                if( playerScript.IsHitGround(movePosition))	 {
                    playerScript.Drag( movePosition);
                } else {
                    playerScript.CancelAim();
                }
            }
        }

        if( releaseDirect) {
            if( playerScript.IsHitGround(releasePosition))
                playerScript.Attack();

            aimStarted = false;
        }
        movePositionPrev = movePosition;
    }

	private bool IsActiveAimTutorial() {
	    if (!N5Application.Static.IsDoneAimGuide() && N5GameServerIf.Static.IsActiveTutorialStep(0)) {
	        return true;
	    }
	    return false;
	}

	private IEnumerator CoroutineChangeTile() {
		int tileSetNext = N5Data.Static.GetWaveTheme(currentWave);
		if( tileSetNext != currentTileSet) {
			N5CSVParserStage.Wave_Type waveType = N5Data.Static.GetWaveType(currentWave);
			if (waveType == N5CSVParserStage.Wave_Type.BONUS) {
			    tileChangeBonus.SetActive(true);
                yield return new WaitForSeconds(0.75f);
			    foreach( GameObject graphicRoot in arrayLevelGrahpic) {
    				if( graphicRoot.activeSelf) {
    					graphicRoot.SetActive( false);
    				}
            	}

				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_TEXTURE", arrayLevelFoothold[tileSetNext]);
				arrayLevelGrahpic[tileSetNext].isStatic = false;
				arrayLevelGrahpic[tileSetNext].transform.localPosition = Vector3.zero;
				arrayLevelGrahpic[tileSetNext].SetActive(true);
				arrayLevelGrahpic[tileSetNext].isStatic = true;
                yield return new WaitForSeconds(1.0f);
			    tileChangeBonus.SetActive(false);
			} else {
				imageTileChange.gameObject.SetActive(true);																																																																						
				TweenAlpha.Begin( imageTileChange.gameObject, 1.0f, 1.0f);
                
                yield return new WaitForSeconds(2.0f);

                foreach( GameObject graphicRoot in arrayLevelGrahpic) {
					if( graphicRoot.activeSelf) {
						graphicRoot.SetActive( false);
					}
                } 
        
				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_TEXTURE", arrayLevelFoothold[tileSetNext]);
				arrayLevelGrahpic[tileSetNext].isStatic = false;
				arrayLevelGrahpic[tileSetNext].transform.localPosition = Vector3.zero;
				arrayLevelGrahpic[tileSetNext].SetActive(true);
				arrayLevelGrahpic[tileSetNext].isStatic = true;
				TweenAlpha.Begin( imageTileChange.gameObject, 1.0f, 0.0f);

                yield return new WaitForSeconds(1.0f);
                imageTileChange.gameObject.SetActive(false);
			}
			currentTileSet = tileSetNext;
		}
        yield return null;
	}

    private IEnumerator PREFARE_STATE() {

        topRoot.transform.localPosition = new Vector3(0.0f, N5Config.Static.startUIIdlePositionTop, 0.0f);
		bottomRoot.transform.localPosition = new Vector3(0.0f, N5Config.Static.startUIIdlePositionBottom, 0.0f);

        GameObject objectPlayer = LsObjectPool.Static.Take("PLAYER");
        playerScript = objectPlayer.GetComponent<N5UnitPlayer>();
        playerScript.transform.position = transformSpawnPlayer.position;
        objectPlayer.SetActive(true);

        Camera mainCamera = Camera.main;
        mainCamera.enabled = false;
#if UNITY_IOS
        if (N5GameServerIf.Static.doneGameServerAuth && (string.IsNullOrEmpty(N5GameServerIf.Static.userInfoReceived.NickName) && N5GameServerIf.Static.noticeMessage == null)) {
#else
        if (N5GameServerIf.Static.doneGameServerAuth && string.IsNullOrEmpty(N5GameServerIf.Static.userInfoReceived.NickName)) {
#endif
            N5GameServerIf.Static.canvasNickname.SetActive(true);
        }
        while (N5GameServerIf.Static.canvasNickname.activeSelf) {
            yield return null;
        }

        if( N5GameServerIf.Static.noticeMessage != null) {
            N5UIDialogNotice scriptNotice = dialogNotice.GetComponent<N5UIDialogNotice>();
            scriptNotice.textNotice.enabled = true;
            scriptNotice.textNotice.text = N5GameServerIf.Static.noticeMessage;
            if( !string.IsNullOrEmpty(scriptNotice.textNotice.text))
                dialogNotice.SetActive(true);
        }
        while (dialogNotice.activeSelf) {
            yield return null;
        }

        Destroy( dialogNotice.gameObject);

        bool needPopupAttendance = (N5GameServerIf.Static.doneGameServerAuth && N5GameServerIf.Static.userInfoReceived.DailyCount > 0);
        
        if( needPopupAttendance) {
            dialogAttendance.SetActive(true);
            dialogAttendance.GetComponent<N5UIDialogAttendance>().StartCoroutine( "CoroutineInitialize", N5GameServerIf.Static.userInfoReceived.DailyCount);
            N5GameServerIf.Static.userInfoReceived.DailyCount = 0;
        }
        while (dialogAttendance.activeSelf || dialogReward.activeSelf) {
            yield return null;
        }

        Destroy( dialogAttendance.gameObject);

        mainCamera.enabled = true;

        SetNextState(Status.GOTO_IDLE);
        NextState();

        yield return null;	
    }

    private IEnumerator IDLE_STATE() {

        N5ChannelInterface.Static.ShowFloating();

        if (!resultRoot.activeSelf) {
            startRoot.SetActive(true);
        }

        playerScript.transform.position = transformSpawnPlayer.position;
        while( m_State == Status.IDLE) {
            if (!buttonContinue.gameObject.activeSelf) {
                buttonContinue.gameObject.SetActive(true);
            }

            bool isThereAchieveReward = N5UIDialogAchieve.IsThereReward(N5CSVParserAchieve.Type.level)
                                        || N5UIDialogAchieve.IsThereReward(N5CSVParserAchieve.Type.stage);

            if (objectNotiAchieveReward.activeSelf != isThereAchieveReward) {
                objectNotiAchieveReward.SetActive(isThereAchieveReward);
            }

            yield return null;
        }

        N5ChannelInterface.Static.HideFloating();

        NextState();
    }

    private IEnumerator GOTO_IDLE_STATE() {

        N5Application.Static.Save();

        buttonPause.gameObject.SetActive(false);
        Reset();

		tipShoot.SetActive(false);

		TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0.0f, N5Config.Static.startUIIdlePositionTop, 0.0f));
		TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0.0f, N5Config.Static.startUIIdlePositionBottom, 0.0f));

		UnityEngine.UI.Graphic[] arrayGraphicGold = imageGoldBG.GetComponentsInChildren<UnityEngine.UI.Graphic>();
		foreach(UnityEngine.UI.Graphic aGraphic in arrayGraphicGold) {
			TweenAlpha tweenAlpha = TweenAlpha.Begin( aGraphic.gameObject, N5Config.Static.startUITransitionTime, 0.0f);
			tweenAlpha.from = 1.0f;
		}

		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		float targetY = N5Config.Static.startCameraIdleAngle;
		while(true) {
			orbitCamera._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed; 
			orbitCamera._distance = N5Config.Static.startCameraGameZoom - (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1.0f - ((N5Config.Static.startCameraIdleAngle - orbitCamera._y) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle)));
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1.0f - ((N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));
			
			if(orbitCamera._y < targetY) {
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraIdleZoom;
				break;
			}
			
			yield return null;
		}

        gameRoot.SetActive(false);
        textVersion.gameObject.SetActive(true);

        Resources.UnloadUnusedAssets();
        GC.Collect();
		
		Goto(Status.IDLE);
	}

	private IEnumerator GOTO_READY_STATE() {
		
		gameRoot.SetActive(true);
        textVersion.gameObject.SetActive(false);
        TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0.0f, N5Config.Static.startUIGamePositionTop, 0.0f));
		TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0.0f, N5Config.Static.startUIGamePositionBottom, 0.0f));

		UnityEngine.UI.Graphic[] arrayGraphicGold = imageGoldBG.GetComponentsInChildren<UnityEngine.UI.Graphic>();
		foreach(UnityEngine.UI.Graphic aGraphic in arrayGraphicGold) {
			TweenAlpha tweenAlpha = TweenAlpha.Begin(aGraphic.gameObject, N5Config.Static.startUITransitionTime, 1.0f);
			tweenAlpha.from = 0.0f;
		}

		startRoot.SetActive(false);
		
        Reset();
		if (!IsActiveAimTutorial()) {
            enemyForce.FirstSpawn();
		}
        listAddGold.Clear();
		
		float startTime = Time.realtimeSinceStartup;
		StartCoroutine("CoroutineChangeTile");

		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		float targetY = N5Config.Static.startCameraGameAngle;

		while(true) {
			orbitCamera._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed; 
			orbitCamera._distance =	N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1.0f - ((N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));
			if(orbitCamera._y >= targetY) {
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraGameZoom;
				break;
			}
			yield return null;
		}

		while(imageTileChange.gameObject.activeSelf) {
			yield return null;
		}

		N5Application.Static.saveData.playTime++;
		
		Goto(Status.READY);
	}

	private IEnumerator READY_STATE() {
		yield return new WaitForSeconds(0.5f);
		SetNextState(Status.ON_GAME);
		playerScript.StartGame();

        if (IsActiveAimTutorial()) {
			N5GameServerIf.Static.UpdateTutorialStep(1); 

			yield return StartCoroutine("CoroutineTipShoot");
			enemyForce.Reset();
			yield return new WaitForSeconds(0.5f);
			enemyForce.FirstSpawn();
		}

	    imageGameStart.gameObject.SetActive(true);
		System.Collections.Hashtable itweenHashScale = LsUtiliTween.AddHash_scale(null, imageGameStart.transform.localScale * 0.1f);
		itweenHashScale = LsUtiliTween.AddHash_time(itweenHashScale, 0.5f);
		itweenHashScale = LsUtiliTween.AddHash_easetype(itweenHashScale, iTween.EaseType.easeOutElastic);
		iTween.ScaleFrom(imageGameStart.gameObject, itweenHashScale);
		yield return new WaitForSeconds(1.0f);
		
		imageGameStart.GetComponent<LsUIFadein>().FadeoutDeactive();
		
		NextState();
	}

	private IEnumerator BREAK_STATE() {

		while(playerScript.GetState() != N5UnitPlayer.State.IDLE || playerScript.IsThereAddUnitInField()) {
			yield return null;
		}

		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.STAGE_CLEAR);
		StopCoroutine("CoroutineCheckSkillButton");
		StopCoroutine("CoroutineKnightManageButton");
		
#if UNITY_IOS
        if (!N5GameServerIf.Static.CanDailyShareReward()) {
            N5Inven.Static.waveRecent = currentWave;
            N5Application.Static.SaveGameRecent();
        }
#else
        N5Inven.Static.waveRecent = currentWave;
        N5Application.Static.SaveGameRecent();
#endif

		tipShoot.SetActive(false);
		
		int prevWaveNo = haveReachedFinalWave ? currentWave : currentWave - 1;

		imageClearNewRecord.gameObject.SetActive(false);
        buttonClearNext.gameObject.SetActive(true);
        buttonClearOK.gameObject.SetActive(false);

	    textClearMessage.gameObject.SetActive(true);
	    textClearFailMessage.gameObject.SetActive(false);

	    textClearStageNo.text = (prevWaveNo).ToString();
		textClearBestScore.text = (prevWaveNo) > N5Application.Static.saveData.maxWave ? (prevWaveNo).ToString() : (N5Application.Static.saveData.maxWave == 0 ? "1" : N5Application.Static.saveData.maxWave.ToString());
		
		clearRoot.SetActive(true);

        buttonClearWatchAd.interactable = true;

        if ( tipClearCount < arrayTipOnClear.Length ) {
            arrayTipOnClear[tipClearCount++].gameObject.SetActive(true);
	    } else {
            arrayTipOnClear[UnityEngine.Random.Range(0, arrayTipOnClear.Length)].gameObject.SetActive(true);
		}

		if ((prevWaveNo) > N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0) {
		    newRecord = true;
		    LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
			imageClearNewRecord.gameObject.SetActive(true);
			N5Application.Static.saveData.maxWave = prevWaveNo;

			N5Application.Static.Save();

            int waveRecord = N5Application.Static.saveData.maxWave;
		    if (LsGPGS.Static) {
		        LsGPGS.Static.ReportScore(waveRecord);
		    }
		    if (LsGPGS.Static) {
		        LsGPGS.Static.ReportAchievementStage(waveRecord);
		    }
		    UnityEngine.Analytics.Analytics.CustomEvent("wave_check", new Dictionary<string, object>() { { "wave", waveRecord } });
		}


		N5GameServerIf.Static.UpdateScore( prevWaveNo, N5Inven.Static.princessLevel, N5Inven.Static.GetAttackPower());

		GameSaveData saveData = N5Application.Static.saveData;
		saveData.clearWaveTimes += 1;

		if( saveData.doneReview == 0 && (saveData.clearWaveTimes - saveData.prevReviewPopup) >= N5Config.Static.gotoReviewWaveTime) {
			StartCoroutine("CoroutineReview");

            N5Application.Static.saveData.prevReviewPopup = N5Application.Static.saveData.clearWaveTimes;
        } else if( saveData.prevSharePopup < 1 && (saveData.clearWaveTimes - saveData.prevSharePopup) >= N5Config.Static.gotoShareWaveTime) {
			StartCoroutine("CoroutineShare");

            N5Application.Static.saveData.prevSharePopup = N5Application.Static.saveData.clearWaveTimes;
        }

		int amount = N5Data.Static.GetWaveReward(prevWaveNo);
		textClearReward.text = amount.ToString();

		StartCoroutine("CoroutineEffectAddGem", amount);
		N5Inven.Static.haveGem += amount;
		
		N5Application.Static.Save();
		N5Application.Static.saveData.SaveTimeStamp();
		
		if( N5GameServerIf.Static.doneGameServerAuth) {
			N5GameServerIf.Static.StartCoroutine( N5GameServerIf.Static.CoroutineRequestUpdate());
		}

		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		float targetY = N5Config.Static.startCameraIdleAngle;
		while(true) {
			orbitCamera._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed; 
			orbitCamera._distance = N5Config.Static.startCameraGameZoom - (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1.0f - ((N5Config.Static.startCameraIdleAngle - orbitCamera._y) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle)));
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1.0f - ((N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));

			if(orbitCamera._y < targetY) {
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraIdleZoom;
				break;
			}
			
			yield return null;
		}

		while (m_State == Status.BREAK) {
			yield return null;
		}

		StartCoroutine("CoroutineChangeTile");

		targetY = N5Config.Static.startCameraGameAngle;
		while(true) {
			orbitCamera._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed; 
			orbitCamera._distance =	N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1.0f - ((N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));
			if(orbitCamera._y >= targetY) {
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraGameZoom;
				break;
			}
			yield return null;
		}

		currentLine = 1;
		textLine.text = currentLine.ToString();

		textWaveLineCurrent.text = currentLine.ToString();
		textWaveLineEnd.text = N5Data.Static.GetWaveLength(currentWave).ToString();
		textWave.text = currentWave.ToString();

		foreach(UnityEngine.UI.Image imageTip in arrayTipOnClear) {
			imageTip.gameObject.SetActive(false);
		}

		Resources.UnloadUnusedAssets();
        GC.Collect();

        yield return new WaitForSeconds(0.5f);
		
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
		
		enemyForce.SetNextState(N5EnemyForce.State.SPAWN);
		playerScript.SetNextState(N5UnitPlayer.State.IDLE);
		SetNextState(Status.ON_GAME);
		NextState();
	}

	IEnumerator TIP_STATE() {
		Vector3 startPos = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);

		playerScript.StartAim(startPos);

		yield return null;
	}
	
	bool CheckAnyTouch() {
		if( Input.touchCount == 1) {
			return (Input.touches[0].phase == TouchPhase.Ended);
		}
		return false;
	}

	IEnumerator CoroutineTipShoot() {
		Vector3 startPos = new Vector3(Screen.width * 0.65f, Screen.height * 0.35f, 0.0f);
		Vector3 dragPos = startPos;
		playerScript.StartAim(startPos);

		tipObject.SetActive(true);
		
		RectTransform _rectTransform = tipObject.GetComponent<RectTransform>();
		_rectTransform.position = dragPos;
		
		imagetipFinger.gameObject.SetActive(true);

		imagetipTouch.gameObject.SetActive(true);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(false);
		
		TweenScale _tweenScale = TweenScale.Begin( imagetipFinger.gameObject, 1.0f, Vector3.one);
		_tweenScale.from = Vector3.one * 2.5f;
		_tweenScale.method = UITweener.Method.EaseOut;
		
		float timeAccum = 0.0f;
		while(true) {
			if( timeAccum > 2.0f)
				break;
			timeAccum += Time.deltaTime;
			yield return null;
		}

		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(true);

		float lengthAccum = 0.0f;
		while(true) {
			float deltaLength = Time.deltaTime * 250.0f;
			lengthAccum += deltaLength;
			dragPos += Vector3.up * deltaLength;

			playerScript.Drag( dragPos);
			_rectTransform.position = dragPos;

			if( lengthAccum > Screen.height * 0.25f)
				break;
		
			yield return null;
		}

		Vector3 forwardVector = (dragPos - startPos).normalized;

		float angleAccum = 0.0f;
		Vector3 directionVector;
		Vector3 targetDragPos;
		while(true) {
			angleAccum += Time.deltaTime * 50.0f;

			directionVector = Quaternion.Euler(0.0f, 0.0f, angleAccum) * forwardVector;
			targetDragPos = startPos + directionVector.normalized * lengthAccum;

			playerScript.Drag( targetDragPos);
			_rectTransform.position = targetDragPos;

			if( angleAccum > 20.0f)
				break;

			yield return null;
		}

		while(true) {
			angleAccum -= Time.deltaTime * 50.0f;

			directionVector = Quaternion.Euler(0.0f, 0.0f, angleAccum) * forwardVector;
			targetDragPos = startPos + directionVector.normalized * lengthAccum;

			playerScript.Drag( targetDragPos);
			_rectTransform.position = targetDragPos;

			if( angleAccum < -20.0f)
				break;

			yield return null;
		}

		N5UnitBlock unitBlock = null;
		for(int ix = 0; ix < 6; ++ix) {
		    unitBlock = enemyForce.GetMonster(ix, 1);
		    if (unitBlock) {
		        break;
		    }
		}

		if ( unitBlock) {
			Vector3 enemyPosWorld = unitBlock.transform.position;
			Vector3 enemyPosScreen = Camera.main.WorldToScreenPoint( enemyPosWorld);

			Vector3 playerPosWorld = playerScript.transform.position;
			Vector3 playerPosScreen = Camera.main.WorldToScreenPoint( playerPosWorld);

			Vector3 targetDirection = (enemyPosScreen - playerPosScreen).normalized;

			while(true) {
				angleAccum -= Time.deltaTime * 45.0f;

				directionVector = Vector3.RotateTowards(directionVector, targetDirection, (Mathf.PI / 180.0f) * Time.deltaTime * 35.0f, (Mathf.PI / 180.0f) * Time.deltaTime * 35.0f);
				targetDragPos = startPos + directionVector.normalized * lengthAccum;

				playerScript.Drag( targetDragPos);
				_rectTransform.position = targetDragPos;

				if( (targetDirection - directionVector).magnitude < Mathf.Epsilon)
					break;
					
				yield return null;
			}
		}

		yield return new WaitForSeconds(0.5f);

		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(true);

		playerScript.SetDontRetreat( true);
		playerScript.CancelAim();
		N5Application.Static.DoneTip();

		yield return new WaitForSeconds(0.5f);

		tipObject.SetActive(false);
		imagetipFire.gameObject.SetActive(false);
		playerScript.SetDontRetreat( false);
	}
    
	private IEnumerator ON_GAME_STATE() {
	    buttonPause.gameObject.SetActive(true);
		enemyForce.StartGame();
		gameStarted = true;

		StartCoroutine("CoroutineCheckSkillButton");
		StartCoroutine("CoroutineKnightManageButton");

		EVENT_PLAYER_STATE( N5UnitPlayer.State.IDLE);

        while( m_State == Status.ON_GAME) {
			if(!testFxMode)
				UpdateTouch();

			yield return null;
        }

		NextState();

		if( imageWarningMobApproach.gameObject.activeSelf) {
			forceBreakAlert = true;
		}

		buttonPause.gameObject.SetActive(false);
	}
}
