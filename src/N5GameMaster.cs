/*
 * Runs the main game scene as one component that the rest of the program can reach through Static.
 * Awake registers this component for several dozen named game events and records the starting
 * scale of a few texts. It also fetches the enemy force and spell manager from the same GameObject
 * and fills the version and account labels. Start runs afterwards: it plays the first music track,
 * sets the camera angle, shows logo art for the selected language, opens the event popup and
 * starts the game unless testFxMode is set. Reset reloads the most recent save and clears the
 * per-game flags and counters before rebuilding the UI, and ProcessGameResult shows the
 * end-of-game panel and saves. The kill handlers feed per-stage counters held in the fields below.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using RalreVio;

using PelvovelGuard;



public partial class N5GameMaster : LsState<N5GameMaster.Status>

{

    /// <summary>
    /// Single shared pointer to this component. Awake assigns it as its last step and OnDestroy
    /// sets it back to null, so it is null until this component's Awake has finished and again once
    /// the component is destroyed.
    /// </summary>
    public static N5GameMaster Static = null;



    /// <summary>
    /// When true, Start skips StartGame. The scene still gets its music, camera angle, logos and
    /// event popup, but no game is begun.
    /// </summary>
    public bool testFxMode = false;

    public Transform transformSpawnPlayer;

    public Transform transformGold;

    public GameObject objectSmokeRoot;

    public GameObject objectSpearMark;

    public int currentTileSet = 0;

    /// <summary>
    /// Awake iterates this array with no null check, so it must be assigned in the Inspector, even
    /// if empty. Each element is moved to its parent's origin there.
    /// </summary>
    public GameObject[] arrayLevelGrahpic;

    public Texture[] arrayLevelFoothold;

    int knightGetRecentID = -1;



    /// <summary>
    /// Hidden from the Inspector and never assigned in this code. Reset calls playerScript.Reset
    /// directly, so something must set this field before Reset runs.
    /// </summary>
    [HideInInspector] public N5UnitPlayer playerScript;

    /// <summary>
    /// Filled in Awake by GetComponent on this same GameObject, which returns null if no
    /// N5EnemyForce is attached. Reset calls enemyForce.Reset, so the component has to be present.
    /// </summary>
    [HideInInspector] public N5EnemyForce enemyForce;



    bool gameStarted = false;

    bool newRecord = false;

    /// <summary>
    /// Set to 0 by Reset at the start of each game.
    /// </summary>
    int stageGoldSum = 0;

    /// <summary>
    /// Both EVENT_KILL_ENEMY and EVENT_KILL_ENEMY_BOSS add one, so a boss kill is counted here as
    /// well as flagged in stageOccurBossKill.
    /// </summary>
    int stageMobKillCount = 0;

    /// <summary>
    /// Set to true by EVENT_KILL_ENEMY_BOSS, and nothing here clears it.
    /// </summary>
    bool stageOccurBossKill = false;



    /// <summary>
    /// Fetched in Awake from this GameObject with GetComponent.
    /// </summary>
    N5SpellManager spellManager;



    /// <summary>
    /// Looked up in Start on Camera.main, so it is still null during Awake. Start also writes the
    /// configured idle angle into its _y.
    /// </summary>
    OrbitCamera orbitCamera;

    int tipProgress = 0;

    /// <summary>
    /// Set to 0 by Reset together with the other per-game counters.
    /// </summary>
    int adWatchRewardCurrent = 0;

    /// <summary>
    /// Reset fills this from GetHpFromLevelTable for the princess level held in N5Inven, after the
    /// inventory has been reset.
    /// </summary>
    int princessHP = 0;

    int playerShotCount = 0;

    int tipClearCount = 0;

    /// <summary>
    /// This flag and canSkillSpearPerWave start true, and Reset sets both back to true for every
    /// new game.
    /// </summary>
    bool canSkillMeteoPerWave = true;

    bool canSkillSpearPerWave = true;

    /// <summary>
    /// Reset sets this back to false.
    /// </summary>
    bool haveReachedFinalWave = false;

    bool forceBreakAlert = false;



    bool enableGuideKnightManage = false;



    /// <summary>
    /// Holds gold-effect entries of N5UIDigitEffect.AddGoldData.
    /// </summary>
    List<N5UIDigitEffect.AddGoldData> listAddGold = new List<N5UIDigitEffect.AddGoldData>();

    /// <summary>
    /// Reset empties this list before it calls InitUIControl.
    /// </summary>
    List<int> listNewKnightId = new List<int>();



    bool onPressed = false;

    bool onClicked = false;

    bool aimStarted = false;

    float lockAccum = 0;

    Vector3 clickPosition;

    Vector3 movePosition;

    Vector3 movePositionPrev;

    Vector3 releasePosition;

    Vector3 positionDelta;



    #region Cache UI



    public UnityEngine.UI.Text textAccount;

    public UnityEngine.UI.Text textNickname;

    public UnityEngine.UI.Text textVersion;



    public UnityEngine.UI.Text textGold;



    public UnityEngine.UI.Text textHave;

    public UnityEngine.UI.Text textHaveSlash;

    public UnityEngine.UI.Text textHaveMax;



    public UnityEngine.UI.Image imageGameLogo;

    public UnityEngine.UI.Image imageGameLogoKorean;

    public UnityEngine.UI.Image imageGameLogoTileChange;

    public UnityEngine.UI.Image imageGameLogoKoreanTileChange;



    public UnityEngine.UI.Image imageTileChange;

    public GameObject tileChangeBonus;



    public UnityEngine.UI.Image imageGoldBG;



    public UnityEngine.UI.Text textBest;

    public UnityEngine.UI.Text textPrincessLevel;

    public UnityEngine.UI.Text textPrincessLevelStart;

    public UnityEngine.UI.Text textExpCurrent;

    public UnityEngine.UI.Text textExpTarget;

    public UnityEngine.UI.Text textWave;

    public UnityEngine.UI.Text textLine;

    public UnityEngine.UI.Text textWaveLineCurrent;

    public UnityEngine.UI.Text textWaveLineEnd;



    public UnityEngine.UI.Image imageGaugeExp;



    public UnityEngine.UI.Image imageReady;

    public UnityEngine.UI.Image imageGameStart;



    public UnityEngine.UI.Image imageGameOver;



    public UnityEngine.UI.Image imageMsgGood;

    public UnityEngine.UI.Image imageMsgNice;



    public UnityEngine.UI.Image imageWarningMobApproach;



    public UnityEngine.UI.Button buttonPause;



    public UnityEngine.UI.Image imageAdWatchRewardBG;

    public UnityEngine.UI.Text textAdWatchReward;



    public UnityEngine.UI.Button buttonSkill1;

    public UnityEngine.UI.Text textSkill1;

    public UnityEngine.UI.Text textSkillPower1;



    public UnityEngine.UI.Button buttonSkill2;

    public UnityEngine.UI.Text textSkill2;

    public UnityEngine.UI.Text textSkillPower2;



    public UnityEngine.UI.Button buttonSkill3;

    public UnityEngine.UI.Text textSkill3;

    public UnityEngine.UI.Text textSkillPower3;



    public UnityEngine.GameObject tipSkill1;

    public UnityEngine.GameObject tipSkill2;

    public UnityEngine.GameObject tipSkill3;

    public UnityEngine.GameObject tipKnightManage;

    public UnityEngine.UI.Text textKnightManagePower;

    public UnityEngine.UI.Text textKnightNew;

    public UnityEngine.GameObject tipKnightManageRemove;



    public UnityEngine.UI.ScrollRect scrollRectKnightManage;

    public UnityEngine.UI.Image imageKnightManage0;

    public UnityEngine.UI.Image imageKnightManage1;

    public UnityEngine.UI.Image imageKnightManage2;



    //

    // popup

    //====================================================



    public GameObject eventPopupRoot;

    public UnityEngine.UI.RawImage rawImagePopup;

    public UnityEngine.UI.RawImage rawImageCrossPopup;

    public UnityEngine.UI.Image[] arrayTipOnClear;



    //

    // level up effect

    //====================================================

    public ParticleSystem particleLevelup;



    //

    // roots of UI

    //====================================================

    public UnityEngine.GameObject startRoot;

    public UnityEngine.GameObject gameRoot;

    public UnityEngine.GameObject pauseRoot;

    public UnityEngine.GameObject reviewRoot;

    public UnityEngine.GameObject shareRoot;

    public UnityEngine.GameObject storeGemRoot;

    public UnityEngine.GameObject storeGoldRoot;

    public UnityEngine.GameObject exitRoot;

    public UnityEngine.GameObject exitRootWithCross;

    public UnityEngine.GameObject topRoot;

    public UnityEngine.GameObject bottomRoot;

    public UnityEngine.GameObject prefabCanvasPlay;

    public UnityEngine.GameObject princessRoot;

    public UnityEngine.GameObject canvasRestart;



    public UnityEngine.GameObject reviewIcon;

    public UnityEngine.GameObject reviewOK;

    public UnityEngine.UI.Text textReviewMessage;



    public Transform scoreRoot;



    public UnityEngine.RectTransform canvasRoot;

    public UnityEngine.GameObject dialogRank;

    public UnityEngine.GameObject dialogAchieve;

    public UnityEngine.GameObject dialogAttendance;

    public UnityEngine.GameObject dialogReward;

    public UnityEngine.GameObject dialogNotice;

    public UnityEngine.GameObject dialogCoupon;

    public UnityEngine.GameObject dialogShare;

    public UnityEngine.GameObject dialogShareScreen;

    public UnityEngine.GameObject canvasSetting;

    public UnityEngine.GameObject canvasLanguage;



    public UnityEngine.UI.Button buttonLogout;

    public UnityEngine.UI.Button buttonContinue;

    public UnityEngine.UI.Button buttonDatabakcup;

    public UnityEngine.UI.Button buttonDataRestore;

    public UnityEngine.UI.Button buttonSettingClose;



    public UnityEngine.GameObject backupMessageRoot;

    public UnityEngine.GameObject backupWarnRoot;

    public UnityEngine.UI.Text textBackupMessage;



    public UnityEngine.UI.Toggle toggleBGM_On;

    public UnityEngine.UI.Toggle toggleBGM_Off;

    public UnityEngine.UI.Toggle toggleFxSound_On;

    public UnityEngine.UI.Toggle toggleFxSound_Off;



    public UnityEngine.UI.Toggle toggleQuality_High;

    public UnityEngine.UI.Toggle toggleQuality_Low;



    public UnityEngine.UI.Text textSettingNickname;

    public UnityEngine.UI.Text textSettingMellevikID;

    public UnityEngine.UI.Text textSettingLevel;



    public UnityEngine.UI.Dropdown dropDownLanguage;



    public UnityEngine.GameObject tipShoot;

    public UnityEngine.GameObject tipRecall;



    public UnityEngine.UI.Text textPricessHP;

    public UnityEngine.UI.Text textPricessHPMax;

    public UnityEngine.UI.Image imagePricessHP;



    public UnityEngine.UI.Image imageMobMoveTimer;

    public UnityEngine.UI.Image imageTimerMark;

    public UnityEngine.UI.Image imageTimerMarkRed;

    public UnityEngine.GameObject objectTimerHurryUp;





    public UnityEngine.GameObject clearRoot;

    public UnityEngine.UI.Image imageClearTitleEng;

    public UnityEngine.UI.Image imageClearTitleKor;

    public UnityEngine.UI.Text textClearStageNo;

    public UnityEngine.UI.Text textClearBestScore;

    public UnityEngine.UI.Image imageClearNewRecord;

    public UnityEngine.UI.Button buttonClearNext;

    public UnityEngine.UI.Button buttonClearOK;

    public UnityEngine.UI.Text textClearMessage;

    public UnityEngine.UI.Text textClearFailMessage;

    public UnityEngine.UI.Text textClearAdRewardGem;

    public UnityEngine.UI.Button buttonClearWatchAd;

    public UnityEngine.UI.Text textClearReward;



    public UnityEngine.GameObject resultRoot;

    public UnityEngine.UI.Text textResultStageNo;

    public UnityEngine.UI.Text textResultStageNoBest;

    public UnityEngine.UI.Image imageResultNewRecord;



    public UnityEngine.GameObject bossAlertRoot;

    public UnityEngine.UI.Image imageBossAlert;



    public UnityEngine.GameObject levelupRoot;

    public UnityEngine.UI.Text textLevelupNext;



    public UnityEngine.UI.Text textLevelupValueSkill1;

    public UnityEngine.UI.Text textLevelupValueSkill1Next;

    public UnityEngine.UI.Image imageLevelupValueSkill1Arrow;



    public UnityEngine.UI.Text textLevelupValueSkill2;

    public UnityEngine.UI.Text textLevelupValueSkill2Next;

    public UnityEngine.UI.Image imageLevelupValueSkill2Arrow;



    public UnityEngine.UI.Text textLevelupHave;

    public UnityEngine.UI.Text textLevelupHaveMax;



    public UnityEngine.UI.Text textLevelupHealth;



    public UnityEngine.UI.Text textLevelupDesc1;

    public UnityEngine.UI.Text textLevelupDesc2;

    public UnityEngine.UI.Text textLevelupDesc3;

    public UnityEngine.UI.Text textLevelupDesc4;



    public UnityEngine.GameObject tipObject;

    public UnityEngine.UI.Image imagetipFinger;

    public UnityEngine.UI.Image imagetipTouch;

    public UnityEngine.UI.Image imagetipDrag;

    public UnityEngine.UI.Image imagetipFire;



    public UnityEngine.GameObject knightObject;

    public UnityEngine.UI.Button buttonKnightManage;



    public UnityEngine.UI.Button buttonKnightManageDelete;



    public UnityEngine.UI.Text textKnightPower;

    public UnityEngine.UI.Text textKnightNumber;

    public UnityEngine.UI.Text textKnightNumberTotal;



    public UnityEngine.GameObject knightContents;

    public UnityEngine.GameObject knightTemplate;

    public UnityEngine.GameObject knightTemplateSpecial;

    public UnityEngine.GameObject knightArriveTip;

    public UnityEngine.UI.Image knightArriveIcon;

    public UnityEngine.UI.Text knightArrivePower;

    public UnityEngine.GameObject knightSharePermission;

    public UnityEngine.GameObject knightSpecialDetail;

    public UnityEngine.UI.Text textKnightSpecialDetailName;

    public UnityEngine.UI.Text textKnightSpecialDetail;

    public UnityEngine.UI.Image imageKnightSpecialDetail;



    public UnityEngine.UI.Text textHaveGem;

    public UnityEngine.UI.Text textHaveGold;



    public UnityEngine.UI.Text textHaveGemInGame;

    public UnityEngine.UI.Text textHaveGoldInGame;



    public UnityEngine.UI.Text textKnightManageGoldHave;

    public UnityEngine.UI.Text textKnightManageGemHave;



    public UnityEngine.UI.Button buttonShopGem;

    public UnityEngine.UI.Button buttonWatchAd;

    public UnityEngine.UI.Text textWatchAdReward;

    public UnityEngine.UI.Text textWatchAdRewardInGame;





    public UnityEngine.UI.Button buttonStoreGemWatchAd;

    public UnityEngine.UI.Image imageStoreGemWatchAd;

    public UnityEngine.UI.Text textStoreGemHaveGem;

    public UnityEngine.UI.Text textStoreGemHaveGold;

    public UnityEngine.UI.Text textStoreGemNumberFree;

    public UnityEngine.UI.Text textStoreGemNumber0;

    public UnityEngine.UI.Text textStoreGemNumber1;

    public UnityEngine.UI.Text textStoreGemNumber2;

    public UnityEngine.UI.Text textStoreGemNumber3;

    public UnityEngine.UI.Text textStoreGemNumber4;



    public UnityEngine.UI.Text textStoreGemBonusNumber0;

    public UnityEngine.UI.Text textStoreGemBonusNumber1;

    public UnityEngine.UI.Text textStoreGemBonusNumber2;

    public UnityEngine.UI.Text textStoreGemBonusNumber3;

    public UnityEngine.UI.Text textStoreGemBonusNumber4;



    public UnityEngine.UI.Text textStoreGemPrice0;

    public UnityEngine.UI.Text textStoreGemPrice1;

    public UnityEngine.UI.Text textStoreGemPrice2;

    public UnityEngine.UI.Text textStoreGemPrice3;

    public UnityEngine.UI.Text textStoreGemPrice4;

    public UnityEngine.UI.Text textStoreGemAdRemainTime;

    public UnityEngine.GameObject objectStoreGemFrontLayer;



    public UnityEngine.UI.Button buttonStoreGoldWatchAd;

    public UnityEngine.UI.Image imageStoreGoldWatchAd;

    public UnityEngine.UI.Text textStoreGoldHaveGem;

    public UnityEngine.UI.Text textStoreGoldHaveGold;

    public UnityEngine.UI.Text textStoreGoldNumberFree;

    public UnityEngine.UI.Text textStoreGoldChangeGold0;

    public UnityEngine.UI.Text textStoreGoldChangeGold1;

    public UnityEngine.UI.Text textStoreGoldChangeGold2;

    public UnityEngine.UI.Text textStoreGoldChangeGold3;

    public UnityEngine.UI.Text textStoreGoldUseGem0;

    public UnityEngine.UI.Text textStoreGoldUseGem1;

    public UnityEngine.UI.Text textStoreGoldUseGem2;

    public UnityEngine.UI.Text textStoreGoldUseGem3;

    public UnityEngine.UI.Button buttonStoreGoldChangeGold0;

    public UnityEngine.UI.Button buttonStoreGoldChangeGold1;

    public UnityEngine.UI.Button buttonStoreGoldChangeGold2;

    public UnityEngine.UI.Button buttonStoreGoldChangeGold3;

    public UnityEngine.UI.Image imageStoreGoldChangeGold0;

    public UnityEngine.UI.Image imageStoreGoldChangeGold1;

    public UnityEngine.UI.Image imageStoreGoldChangeGold2;

    public UnityEngine.UI.Image imageStoreGoldChangeGold3;

    public UnityEngine.UI.Text textStoreGoldAdRemainTime;





    public UnityEngine.GameObject rootGuideKnightManage;

    public UnityEngine.GameObject rootGuideSkillMetho;

    public UnityEngine.GameObject rootGuideSkillSpear;

    public UnityEngine.GameObject rootGuideKnightManageButton;



    public UnityEngine.GameObject rootGC;

    public UnityEngine.Animator animGCStart;

    public UnityEngine.Animator animGCEnd;

    public UnityEngine.UI.Image imageGCKnight;

    public UnityEngine.UI.Text textGCKnightPower;

    public UnityEngine.UI.Text textGCKnightCost;



    public UnityEngine.Animator animGetSpecial;

    

    public UnityEngine.UI.Image imageGetSpecialKnightIcon;

    public UnityEngine.UI.Text textGetSpecialName;

    public UnityEngine.UI.Text textGetSpecialAttack;

    public UnityEngine.UI.Text textGetSpecialDesc;



    public UnityEngine.UI.Image imageBackupIOS;

    public UnityEngine.UI.Image imageBackupAndroid;

    public UnityEngine.UI.Image imageRestoreIOS;

    public UnityEngine.UI.Image imageRestoreAndroid;



    public UnityEngine.UI.Button buttonLeaderBoardIOS;

    public UnityEngine.UI.Button buttonLeaderBoardAndroid;

    public UnityEngine.UI.Button buttonAchievementIOS;

    public UnityEngine.UI.Button buttonAchievementAndroid;



    public UnityEngine.GameObject objectMesssageOK;

    public UnityEngine.UI.Text textMessageOKText;

    public UnityEngine.UI.Text textMessageOKTitle;



    public UnityEngine.UI.Button buttonCoupon;



    public UnityEngine.GameObject objectNotiAchieveReward;



    #endregion



    int knightPowerOnManage = 0;

    int knightNumberOnManage = 0;

    int knightStrongestOnManage = 0;



    //

    // property

    //====================================================

    CSecureVar<int> secureCurrentStage = new CSecureVar<int>();

    CSecureVar<int> secureCurrentWave = new CSecureVar<int>();

    CSecureVar<int> secureCurrentLine = new CSecureVar<int>();



    /// <summary>
    /// Awake stores textGold's starting scale here, before any effect has changed it.
    /// </summary>
    Vector3 originalLocalScaleGold;

    Vector3 originalLocalScaleAttack;

    Vector3 originalLocalScaleWave;

    /// <summary>
    /// Taken from imageMsgGood's starting scale, not from an alert image.
    /// </summary>
    Vector3 originalLocalScaleAlert;

    /// <summary>
    /// Taken from textAdWatchReward's starting scale in Awake.
    /// </summary>
    Vector3 originalLocalScaleAdReward;



    bool onMessage = false;

    bool onFireballMark = false;

    bool needUpdateSkillButton = false;

    bool haveAdWatch = false;

    bool needGobackStore = false;

    bool onArrangeKnightItem = false;



    List<GameObject> listFireballMarkTemp = new List<GameObject>();



    int watchAdCount = 0;



    /// <summary>
    /// Starts at 1, Unity's normal time scale. The three fields below start the same way.
    /// </summary>
    float timeScaleOldLevelup = 1;

    float timeScaleOldKnightManage = 1;

    float timeScaleOldAdPopup = 1;

    float timeScaleOldShop = 1;



    List<int> listKnightHaveID = new List<int>();

    Dictionary<int, int> dicKnightHaveID = new Dictionary<int, int>();

    Dictionary<int, int> dicKnightHaveIDReserve = new Dictionary<int, int>();

    Dictionary<int, N5UIListItemKnight> dicListItemKnight = new Dictionary<int, N5UIListItemKnight>();



    //

    // Unity function

    //====================================================

    void Awake()

    {

        //

        // add listener

        //====================================================

        LsEventListener.AddListener("EVENT_KILL_ENEMY", this);

        // Each registration passes the event name and this component. EVENT_KILL_ENEMY,
        // EVENT_KILL_ENEMY_BOSS, EVENT_SPAWN_KNIGHT_IN_FIELD and EVENT_SPELL_START below are named
        // after the events they answer.
        LsEventListener.AddListener("EVENT_KILL_ENEMY_BOSS", this);

        LsEventListener.AddListener("EVENT_REFRESH_UI", this);

        LsEventListener.AddListener("EVENT_END_OF_GAME", this);

        LsEventListener.AddListener("EVENT_ADD_GOLD", this);

        LsEventListener.AddListener("EVENT_ADD_GEM", this);

        LsEventListener.AddListener("EVENT_MONSTER_APPROACH_WARNING", this);

        LsEventListener.AddListener("EVENT_NEXT_STAGE", this);

        LsEventListener.AddListener("EVENT_NEXT_WAVE", this);

        LsEventListener.AddListener("EVENT_START_GAME", this);

        LsEventListener.AddListener("EVENT_GOTO_IDLE", this);

        LsEventListener.AddListener("EVENT_ALL_CLEAR", this);

        LsEventListener.AddListener("EVENT_UI_MSG_NICE", this);

        LsEventListener.AddListener("EVENT_UI_MSG_GOOD", this);

        LsEventListener.AddListener("EVENT_PLAYER_STATE", this);

        LsEventListener.AddListener("EVENT_SET_DAMAGE", this);

        LsEventListener.AddListener("EVENT_RECOVER_HP", this);

        LsEventListener.AddListener("EVENT_UI_SET_MOBMOVE_TIMER", this);

        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD", this);

        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_ARRIVE", this);

        LsEventListener.AddListener("EVENT_SPELL_START", this);

        LsEventListener.AddListener("EVENT_SPELL_END", this);

        LsEventListener.AddListener("EVENT_ADD_EXP", this);

        LsEventListener.AddListener("EVENT_UI_MSG_BOSS_ALERT", this);

        LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_TEXTURE", this);

        LsEventListener.AddListener("EVENT_DISPLAY_RECALL_TIP", this);

        LsEventListener.AddListener("EVENT_STORE_INITIALIZED", this);

        LsEventListener.AddListener("EVENT_STORE_BUY_GEM", this);

        LsEventListener.AddListener("EVENT_STORE_BUY_GOLD", this);

        LsEventListener.AddListener("EVENT_STORE_BUY_GEM_AMOUNT", this);

        LsEventListener.AddListener("EVENT_STORE_BUY_GOLD_AMOUNT", this);

        LsEventListener.AddListener("EVENT_UI_EXIT", this);

        LsEventListener.AddListener("EVENT_BACKUP_SAVE", this);

        LsEventListener.AddListener("EVENT_BACKUP_LOAD", this);

        LsEventListener.AddListener("EVENT_STORE_BUY_GEM_FAIL", this);

        LsEventListener.AddListener("EVENT_BUY_PRODUCT_RESULT", this);

        LsEventListener.AddListener("EVENT_UI_MESSAGE_BOX_OK", this);

        LsEventListener.AddListener("EVENT_UI_DIALOG_REWARD", this);

        LsEventListener.AddListener("EVENT_UI_DIALOG_RANK", this);

        LsEventListener.AddListener("EVENT_ADD_INVEN_WITH_EFFECT", this);

        LsEventListener.AddListener("EVENT_SHARING_WITH_SHARESCREEN", this);

        // This is the last registration. It happens before the scales are recorded and before
        // Static is assigned at the end of Awake.
        LsEventListener.AddListener("EVENT_SHARING_SUCCESS", this);





        // The starting scales of these texts are kept so pop or pulse effects can bring them back
        // to their exact size.
        originalLocalScaleAlert = imageMsgGood.transform.localScale;

        originalLocalScaleGold = textGold.transform.localScale;

        originalLocalScaleAttack = textHave.transform.localScale;

        originalLocalScaleWave = textWave.transform.localScale;

        originalLocalScaleAdReward = textAdWatchReward.transform.localScale;





        // Both components are read from the GameObject that holds this script. A missing component
        // shows up later as a null field, not as an error here.
        enemyForce = this.gameObject.GetComponent<N5EnemyForce>();

        spellManager = this.gameObject.GetComponent<N5SpellManager>();





        //

        // version & account

        //====================================================

        textVersion.text = "v" + N5Config.Static.clientVersion;



        // An empty or null user index shows "-". Any other value is shown as it is, so "1234"
        // becomes "1234". Concatenating with string.Empty only turns the value into the label
        // text.
        textAccount.text = string.IsNullOrEmpty(N5GameServerIf.Static.userIdxRecent) ? "-" : string.Empty + N5GameServerIf.Static.userIdxRecent;





        //

        // reset position graph

        //

        foreach(var temp in arrayLevelGrahpic)

        {

            // Setting localPosition to zero puts each graphic exactly on its parent's origin,
            // whatever offset it was saved with in the scene.
            temp.transform.localPosition = Vector3.zero;

        }



        // Assigned only after the listeners, cached scales, components and labels are set, so code
        // that reaches this component through Static finds those already in place.
        Static = this;

    }





    /// <summary>
    /// Declared as a coroutine, so Unity runs Start as one after Awake. All the work happens in the
    /// first frame, and the coroutine ends after the single yield at the bottom.
    /// </summary>
    System.Collections.IEnumerator Start()

    {

        // The BGM_1 track started here is the same one OnDestroy stops.
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);



        // Camera.main is the camera tagged MainCamera. It must exist and carry an OrbitCamera, or
        // the next line fails on a null reference.
        orbitCamera = Camera.main.GetComponent<OrbitCamera>();

        orbitCamera._y = N5Config.Static.startCameraIdleAngle;





        // All four logo images and both clear titles are hidden first. That way only the set
        // chosen by language below is visible, whatever was active in the scene.
        imageGameLogo.gameObject.SetActive(false);

        imageGameLogoKorean.gameObject.SetActive(false);

        imageGameLogoTileChange.gameObject.SetActive(false);

        imageGameLogoKoreanTileChange.gameObject.SetActive(false);



        imageClearTitleEng.gameObject.SetActive(false);

        imageClearTitleKor.gameObject.SetActive(false);



        // Korean shows the Korean logo, clear title and tile-change logo. Every other language
        // shows the English versions of the same three images.
        if (N5Data.Static.languageSelected == SystemLanguage.Korean)

        {

            imageGameLogoKorean.gameObject.SetActive(true);

            imageClearTitleKor.gameObject.SetActive(true);

            imageGameLogoKoreanTileChange.gameObject.SetActive(true);

        }

        else

        {

            imageGameLogo.gameObject.SetActive(true);

            imageClearTitleEng.gameObject.SetActive(true);

            imageGameLogoTileChange.gameObject.SetActive(true);

        }





        // Passes the popup image and its root object to N5Data, which decides what to show in
        // them.
        N5Data.Static.PopupEvent(rawImagePopup, eventPopupRoot);



        // This is the only place in this code that calls StartGame, so a scene with testFxMode set
        // never starts a game from here.
        if (testFxMode == false)

        {

            // gameStart

            //====================================================

            StartGame();

        }



        // UnloadUnusedAssets starts an asynchronous unload of assets nothing references any
        // longer. GC.Collect then forces a full managed garbage collection after the game has been
        // started.
        Resources.UnloadUnusedAssets();

        System.GC.Collect();



        // These three broadcasts stop the thunder, spear trap and heal button effects, so the
        // skill buttons begin without those effects playing.
        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);

        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);

        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);



        // Waits one frame. Nothing follows, so the coroutine then finishes.
        yield return null;

    }



    /// <summary>
    /// Empty, so this component does no per-frame work of its own in Update.
    /// </summary>
    void Update()

    {

    }



    /// <summary>
    /// Stops the same BGM_1 track that Start began, then clears the shared pointer.
    /// </summary>
    void OnDestroy()

    {

        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);



        Static = null;

    }





    /// <summary>
    /// Unity calls this with true when the app is sent to the background and with false when it
    /// returns. Only the true case is handled.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)

    {

        // All four checks must hold. The app is pausing, the pause button is showing, the pause
        // panel is not already open and time is running. For example, with Time.timeScale at 0 the
        // panel is not opened.
        if (pauseStatus && buttonPause.gameObject.activeSelf && pauseRoot.activeSelf == false && Time.timeScale > 0)

        {

            pauseRoot.SetActive(true);

        }

    }





    /// <summary>
    /// Waits one second and then asks LsGPGS to log in, reporting back through LoginCallback.
    /// </summary>
    System.Collections.IEnumerator Signin()

    {

        // WaitForSeconds counts scaled time, so while Time.timeScale is 0 this wait does not
        // advance and the login request is held back.
        yield return new WaitForSeconds(1.0f);
        LsGPGS.Static.Login(LoginCallback);
    }



    /// <summary>
    /// The success flag is not read. Both outcomes only write the same log line.
    /// </summary>
    public void LoginCallback(bool success)

    {

        Debug.Log("- request sign in...");

    }





    /// <summary>
    /// Prepares a fresh game. The recent save is loaded first, then flags and counters are cleared,
    /// the inventory, player and enemy force are reset, the princess HP is taken from the level
    /// table, and finally the UI is rebuilt and refreshed.
    /// </summary>
    void Reset()

    {

        // Loading comes before every other step, so all the resets below act on top of the most
        // recently saved game.
        N5Application.Static.LoadGameRecent();



        gameStarted             = false;

        newRecord               = false;



        canSkillMeteoPerWave    = true;

        canSkillSpearPerWave    = true;

        haveReachedFinalWave    = false;

        



        stageGoldSum            = 0;

        tipProgress             = 0;

        playerShotCount         = 0;



        adWatchRewardCurrent    = 0;





        // The inventory is reset before princessHP is read from it. The level used for the HP
        // lookup is therefore the one left after this reset.
        N5Inven.Static.Reset();

        // Both the player and the enemy force must already be cached here, or these calls fail on
        // null.
        playerScript.Reset();

        enemyForce.Reset();



        CallbackFlytoAddExp(0);

        // The HP comes from the level table, keyed by N5Inven.Static.princessLevel.
        princessHP              = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);



        // Cleared before InitUIControl and EVENT_REFRESH_UI rebuild the interface.
        listNewKnightId.Clear();

        InitUIControl();



        EVENT_REFRESH_UI();

    }



    /// <summary>
    /// Shows the result panel with the wave reached and the best wave, marks a new record when
    /// newRecord is set, and then saves through N5Application.
    /// </summary>
    void ProcessGameResult()

    {

        // A UnityEngine.Object converts to false when it is null or destroyed, so the whole result
        // step is skipped if the application object is missing.
        if (N5Application.Static)

        {

            var saveData    = N5Application.Static.saveData;

            int stageIndex  = currentWave - 1;



            resultRoot.SetActive(true);

            imageResultNewRecord.gameObject.SetActive(false);

            // The current wave is printed as it is. For example, wave 5 shows "5".
            textResultStageNo.text      = currentWave.ToString();

            // A saved best below 1 is shown as "1", so a maxWave of 0 displays "1" and a maxWave
            // of 7 displays "7".
            textResultStageNoBest.text  = saveData.maxWave < 1 ? "1" : saveData.maxWave.ToString();



            if (newRecord)

            {

                // The record effect is broadcast only when newRecord is true.
                LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);

            }



            // The record image was hidden just above, so it stays visible only when newRecord is
            // true.
            imageResultNewRecord.gameObject.SetActive(newRecord);

            // The save runs at the end of every result, whether or not a record was set.
            N5Application.Static.Save();

        }

    }



    /// <summary>
    /// After half a second it opens the review panel with its icon showing and its OK part hidden.
    /// It also fills the message from the string table and registers the "next time" handler as the
    /// panel's close action.
    /// </summary>
    System.Collections.IEnumerator CoroutineReview()

    {

        // WaitForSeconds uses scaled time, so the panel appears half a second of game time later.
        yield return new WaitForSeconds(0.5f);



        reviewRoot.SetActive(true);



        // If the icon was active, switching it off and on again inside one call makes Unity run
        // its disable and enable callbacks again.
        reviewIcon.SetActive(false);

        reviewOK.SetActive(false);

        reviewIcon.SetActive(true);



        textReviewMessage.text      = N5Data.Static.GetString(UiStringTable.TITLE_REVIEW);



        // The handler registered here decides what closing this panel means.
        N5SceneManager.Static.RegisterClose(ON_CLICK_REVIEW_NEXTTIME);

    }



    /// <summary>
    /// After half a second it opens the share panel and registers ON_CLICK_INVITE_NO as its close
    /// action, the same pattern CoroutineReview uses.
    /// </summary>
    System.Collections.IEnumerator CoroutineShare()

    {

        yield return new WaitForSeconds(0.5f);



        shareRoot.SetActive(true);



        N5SceneManager.Static.RegisterClose(ON_CLICK_INVITE_NO);

    }



    /// <summary>
    /// Answers EVENT_KILL_ENEMY for an ordinary enemy. It sends the gold effect for that mob and
    /// counts the kill.
    /// </summary>
    void EVENT_KILL_ENEMY(N5UnitBlock inMob)

    {

        // Called with false and true as its two flags. The mob itself is passed on for the effect.
        FlyGold(inMob, false, true);



        ++stageMobKillCount;

    }



    /// <summary>
    /// The delay goes only to CoroutineKillBoss. The kill count and the boss flag below change in
    /// this same call, whatever inDelay is.
    /// </summary>
    void EVENT_KILL_ENEMY_BOSS(N5UnitBlock inMob, float inDelay)

    {

        // Starting the coroutine returns at once, so the next two lines run before any delayed
        // work inside it.
        StartCoroutine(CoroutineKillBoss(inMob, inDelay));



        ++stageMobKillCount;



        stageOccurBossKill = true;

    }



    /// <summary>
    /// The body is empty, so the position and table ID passed with this event are ignored.
    /// </summary>
    public void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)

    {

    }



    /// <summary>
    /// The spell type is not read. Any spell start hides the shoot tip.
    /// </summary>
    void EVENT_SPELL_START(N5Spell.Type inType)

    {

        // The tip is switched off only while it is active, so a tip that is already hidden is left
        // alone.
        if (tipShoot.activeSelf)

        {

            tipShoot.SetActive(false);

        }

    }

}
