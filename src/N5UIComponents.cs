/*
 * Drives the game's UI widgets: knight shop rows, ranking rows, popups, flying score coins,
 * localization helpers, looping tutorial hints and a click sound. Knight rows are filled by
 * Initialize and then SetHave, which stores the counts that the later increase effects replay.
 * Every popup subclass adds itself to one shared static list when enabled and removes itself when
 * disabled, so IsThereAny and ClearAll can check or close whatever is open. A score label tweens
 * to a target and, when the tween completes, broadcasts an add-gold event and returns itself to
 * the object pool.
 */
using RalreVio;
using UnityEngine;
/// <summary>
/// One shop row for a single knight id; its buttons report that id back to the game master, and its
/// count texts can be rolled back and replayed for an increase effect.
/// </summary>
public class N5UIListItemKnight : MonoBehaviour
{
	public UnityEngine.UI.Image knightIcon;
	public UnityEngine.UI.Image knightIconTemp;
	public UnityEngine.UI.Button buttonBuy;
	public UnityEngine.UI.Button buttonDelete;
	public UnityEngine.UI.Button buttonAbility;
	public UnityEngine.UI.Text textPower;
	public UnityEngine.UI.Text textHave;
	public UnityEngine.UI.Text textHaveReserve;
	public UnityEngine.UI.Text textNew;
	public UnityEngine.UI.Text textXPrefix;
	public UnityEngine.UI.Text textPriceBuy;
	public UnityEngine.UI.Image imageNewArrived;
	public UnityEngine.UI.Image imagePriceIconGem;
	public UnityEngine.UI.Image imagePriceIconGold;
	public UnityEngine.UI.Image imagePriceIconLock;
	public UnityEngine.UI.Image imageBack;
	public UnityEngine.UI.Text textAbility;
	public UnityEngine.UI.Text textName;
	public UnityEngine.UI.Text textSubFunction;
	/// <summary>
	/// Counts last passed to SetHave; the increase effect reads them to show the values before and
	/// after a change.
	/// </summary>
	int haveUnit;
	int haveUnitReserve;
    public N5UIListItemKnight()
    {
    }

	/// <summary>
	/// Listeners are added, not replaced, so each call to Initialize adds another callback to the
	/// same buttons; optional fields are null-checked because some row prefabs lack them.
	/// </summary>
	public void Initialize(int inId, N5GameMaster inGM, bool isNew, bool satisfyLevel, bool satisfyLevelGold, string inPriceText, string inPriceSell)
	{
		Sprite iconSprite = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(inId));
		knightIcon.sprite = iconSprite;
		knightIconTemp.sprite = iconSprite;
		textPower.text = N5Data.Static.GetPowerFromKnightTable(inId).ToString();
		// The lambda captures inId, so each row's button reports its own knight.
		buttonBuy.onClick.AddListener(() => inGM.ON_CLICK_KNIGHT_BUY(inId));
		if (buttonDelete != null)
		{
			buttonDelete.onClick.AddListener(() => inGM.ON_CLICK_KNIGHT_DELETE(inId));
		}
		if (buttonAbility != null)
		{
			buttonAbility.onClick.AddListener(() => inGM.ON_CLICK_KNIGHT_SPECIAL_DETAIL(inId));
		}
		// All three price icons are hidden first; the branch below then shows exactly one of them.
		imagePriceIconGold.gameObject.SetActive(false);
		imagePriceIconGem.gameObject.SetActive(false);
		imagePriceIconLock.gameObject.SetActive(false);
		if (inId == N5Config.Static.defaultKnightId)
		{
			buttonBuy.gameObject.SetActive(false);
		}
		// A met level shows gold or gem depending on satisfyLevelGold; an unmet level shows the
		// lock and fades the back and icon to 25% alpha.
		if (satisfyLevel)
		{
			if (satisfyLevelGold)
			{
				imagePriceIconGold.gameObject.SetActive(true);
			}
			else
			{
				imagePriceIconGem.gameObject.SetActive(true);
			}
			imageBack.color = new Color(1f, 1f, 1f, 1f);
			knightIcon.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			imagePriceIconLock.gameObject.SetActive(true);
			imageBack.color = new Color(1f, 1f, 1f, 0.25f);
			knightIcon.color = new Color(1f, 1f, 1f, 0.25f);
		}
		textPriceBuy.text = inPriceText;
		// The duplicate icon stays hidden until EffectKnightIconScale plays it.
		knightIconTemp.gameObject.SetActive(false);
		if (textNew != null)
		{
			textNew.gameObject.SetActive(isNew);
		}
		if (textName != null)
		{
			int nameId = N5Data.Static.GetNameFromKnightTable(inId);
			textName.text = N5Data.Static.GetString(nameId);
		}
		if (textAbility != null)
		{
			int skillDescId = N5Data.Static.GetSkillDescFromKnightTable(inId);
			textAbility.text = N5Data.Static.GetString(skillDescId);
		}
		if (textSubFunction != null)
		{
			int subDescId = N5Data.Static.GetSkillDescFromKnightTable3(inId);
			textSubFunction.text = N5Data.Static.GetString(subDescId);
		}
	}

	public void SetNewArrived()
	{
		if (imageNewArrived != null)
		{
			imageNewArrived.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// If both counts are below 1, the count texts and delete button are hidden: (0,0) hides them,
	/// while (0,2) shows "0" and a red "(2)". forceDeactive keeps delete hidden even when units are
	/// owned.
	/// </summary>
	public void SetHave(int inHave, int inHaveReserve, bool forceDeactive = false)
	{
		if (textHave != null)
		{
			textHave.text = inHave.ToString();
		}
		if (textHaveReserve != null)
		{
			textHaveReserve.text = "(" + inHaveReserve.ToString() + ")";
		}
		if (textHaveReserve != null)
		{
			// Red marks a nonzero reserve; otherwise a pale yellow is used.
			textHaveReserve.color = inHaveReserve > 0 ? Color.red : new Color(1f, 1f, 0.847f, 1f);
		}
		if (inHave < 1 && inHaveReserve < 1)
		{
			if (textXPrefix != null)
			{
				textXPrefix.gameObject.SetActive(false);
			}
			if (textHave != null)
			{
				textHave.gameObject.SetActive(false);
			}
			if (textHaveReserve != null)
			{
				textHaveReserve.gameObject.SetActive(false);
			}
			if (buttonDelete != null)
			{
				buttonDelete.gameObject.SetActive(false);
			}
		}
		else
		{
			if (textXPrefix != null)
			{
				textXPrefix.gameObject.SetActive(true);
			}
			if (textHave != null)
			{
				textHave.gameObject.SetActive(true);
			}
			if (textHaveReserve != null)
			{
				textHaveReserve.gameObject.SetActive(true);
			}
			if (buttonDelete != null)
			{
				buttonDelete.gameObject.SetActive(!forceDeactive);
			}
		}
		// Stored after display so SetIncreaseKnightPrev and the delayed coroutine can use the new
		// totals.
		haveUnit = inHave;
		haveUnitReserve = inHaveReserve;
	}

	public void SetEnableBuy(bool inEnable)
	{
		buttonBuy.interactable = inEnable;
	}

	public void SetDeactiveBuy()
	{
		buttonBuy.gameObject.SetActive(false);
	}

	/// <summary>
	/// Needs a TweenScale on the duplicate icon; it replays from its start and the icon is hidden
	/// again 0.5 s later by CoroutineStop.
	/// </summary>
	public void EffectKnightIconScale()
	{
		knightIconTemp.gameObject.SetActive(true);
		TweenScale tween = knightIconTemp.gameObject.GetComponent<TweenScale>();
		tween.ResetToBeginning();
		tween.PlayForward();
		StartCoroutine("CoroutineStop", 0.5f);
	}

	/// <summary>
	/// Shows the count from before the latest increase without changing the stored fields: reserve
	/// 2 shows "(1)"; reserve 0 with have 3 shows "2". CoroutineDelayIncreaseKnight later rewrites
	/// the true values.
	/// </summary>
	public void SetIncreaseKnightPrev()
	{
		if (haveUnitReserve > 0)
		{
			if (textHaveReserve != null)
			{
				textHaveReserve.text = "(" + (haveUnitReserve - 1).ToString() + ")";
			}
		}
		else if (textHave != null)
		{
			textHave.text = (haveUnit - 1).ToString();
		}
	}

	public void EffectIncreaseKnight()
	{
		// The whole row pops from 1.1 scale back to 1 over 0.5 s while the real counts return
		// after 0.1 s.
		TweenScale tween = TweenScale.Begin(gameObject, 0.5f, Vector3.one);
		tween.from = Vector3.one * 1.1f;
		StartCoroutine("CoroutineDelayIncreaseKnight", 0.1f);
	}

	System.Collections.IEnumerator CoroutineDelayIncreaseKnight(float inDelay)
	{
		// Real time is used so the wait still ends while Time.timeScale is 0, as it is under the
		// pause popup.
		float timeStart = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - timeStart < inDelay)
		{
			yield return null;
		}
		if (textHaveReserve != null)
		{
			textHaveReserve.text = "(" + haveUnitReserve.ToString() + ")";
		}
		if (textHave != null)
		{
			textHave.text = haveUnit.ToString();
		}
	}

	System.Collections.IEnumerator CoroutineStop(float inDelay)
	{
		float timeStart = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - timeStart < inDelay)
		{
			yield return null;
		}
		knightIconTemp.gameObject.SetActive(false);
	}

	public void ON_CLICK_KNIGHT_SPECIAL_DETAIL()
	{
	}
}
/// <summary>
/// One leaderboard row; Initialize fills it from a RankingInfo and SetDefault shows dashes for an
/// empty slot.
/// </summary>
public class N5UIListItemRank : MonoBehaviour
{
	public UnityEngine.UI.Text textPlayerRank;
	public UnityEngine.UI.Image imagePlayerRank;
	public UnityEngine.UI.Text textPlayerName;
	public UnityEngine.UI.Text textPlayerRankValue;
	public UnityEngine.UI.Text textPlayerRankDate;
    public N5UIListItemRank()
    {
    }

	public void Initialize(int inRank, RankingInfo inInfo, N5UIDialogRank.Type inType, Sprite spriteRank1, Sprite spriteRank2, Sprite spriteRank3)
	{
		// Ranks 1 to 3 get a medal sprite and hide the number text; any other rank hides the image
		// and keeps the number.
		imagePlayerRank.sprite = inRank == 1 ? spriteRank1 : inRank == 2 ? spriteRank2 : inRank == 3 ? spriteRank3 : null;
		if (imagePlayerRank.sprite == null)
		{
			imagePlayerRank.enabled = false;
		}
		else
		{
			textPlayerRank.enabled = false;
		}
		textPlayerRank.text = inInfo.Rank;
		textPlayerName.text = inInfo.NickName;
		// STAGE and LEVEL pick their own fields; any other type shows Att.
		textPlayerRankValue.text = inType == N5UIDialogRank.Type.STAGE ? inInfo.Stage.ToString() : inType == N5UIDialogRank.Type.LEVEL ? inInfo.Level.ToString() : inInfo.Att.ToString();
		// The part before the first space is split on '-', and "A-B-C" is shown as "A" over "B-C";
		// with fewer than three parts the date text is left unchanged.
		string[] parts = inInfo.UpdateDate.Split(new char[] { ' ' });
		if (parts.Length > 0)
		{
			parts = parts[0].Split(new char[] { '-' });
			if (parts.Length > 2)
			{
				textPlayerRankDate.text = parts[0];
				textPlayerRankDate.text += "\n";
				textPlayerRankDate.text += parts[1];
				textPlayerRankDate.text += "-";
				textPlayerRankDate.text += parts[2];
			}
		}
	}

	/// <summary>
	/// The date text is not reset here and keeps whatever it held.
	/// </summary>
	public void SetDefault()
	{
		imagePlayerRank.enabled = false;
		textPlayerRank.text = "-";
		textPlayerName.text = "-";
		textPlayerRankValue.text = "-";
	}
}
/// <summary>
/// Base for popups; a single static registry records which popups are currently enabled.
/// </summary>
public class N5UIPopup : MonoBehaviour
{
	public static void Register(N5UIPopup inPopup)
	{
		if (!listActive.Contains(inPopup))
		{
			listActive.Add(inPopup);
		}
	}
	public static void Unregister(N5UIPopup inPopup)
	{
		if (listActive.Contains(inPopup))
		{
			listActive.Remove(inPopup);
		}
	}
	public static bool IsThereAny()
	{
		return listActive.Count > 0;
	}
	public static void ClearAll()
	{
		// The loop iterates over a copy. Deactive triggers OnDisable, which removes the popup from
		// listActive, and changing the live list during foreach would throw.
		foreach (N5UIPopup popup in new System.Collections.Generic.List<N5UIPopup> (listActive))
		{
			popup.Deactive();
		}
		listActive.Clear();
	}
	protected void Deactive()
	{
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Subclasses hide these with new and must call base, or their popups never enter or leave the
	/// registry.
	/// </summary>
	protected void OnEnable()
	{
		Register(this);
	}
	protected void OnDisable()
	{
		Unregister(this);
	}
	/// <summary>
	/// Static, so one list is shared by every popup type.
	/// </summary>
	private static System.Collections.Generic.List<N5UIPopup> listActive = new System.Collections.Generic.List<N5UIPopup> ();
    public N5UIPopup()
    {
    }
}
public class N5UIPopupPause : N5UIPopup
{
	public UnityEngine.UI.Toggle toggleBGM_On;
	public UnityEngine.UI.Toggle toggleBGM_Off;
	public UnityEngine.UI.Toggle toggleFxSound_On;
	public UnityEngine.UI.Toggle toggleFxSound_Off;
	/// <summary>
	/// Time scale from before the popup opened, restored on close.
	/// </summary>
	private float timeScaleOld = 1f;
    public N5UIPopupPause()
    {
    }

    new void OnEnable()
    {
		base.OnEnable();
		timeScaleOld = Time.timeScale;
		// Freezes scaled time while paused; the real-time waits above still run.
		Time.timeScale = 0f;
		bool musicEnabled = N5SoundManager.Static.IsEnableMusic();
		toggleBGM_On.isOn = musicEnabled;
		toggleBGM_Off.isOn = !musicEnabled;
		bool effectEnabled = N5SoundManager.Static.IsEnableEffect();
		toggleFxSound_On.isOn = effectEnabled;
		toggleFxSound_Off.isOn = !effectEnabled;
		// The close handler is registered with a new delegate; the matching unregister builds
		// another delegate over the same method and target, which compares equal under delegate
		// equality.
		N5SceneManager.Static.RegisterClose(new System.Action(ON_CLICK_CLOSE));
		LsAdHelper.Static.ShowBanner();
    }

    new void OnDisable()
    {
		N5SceneManager.Static.UnregisterClose(new System.Action(ON_CLICK_CLOSE));
		base.OnDisable();
		// Saved values below 1 come back as 1, so 0.5 returns as 1 and 2 stays 2.
		Time.timeScale = timeScaleOld < 1f ? 1f : timeScaleOld;
		LsAdHelper.Static.HideBanner();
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
	public void ON_CLICK_CLOSE()
	{
		gameObject.SetActive(false);
	}
	public void ON_CLICK_CONTINUE()
	{
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Goes straight to the completion path with isComplete true.
	/// </summary>
	public void ON_CLICK_EXIT()
	{
		CallbackAdsFinished(true);
	}

	/// <summary>
	/// Waits one frame, broadcasts the idle event, then closes, and closing restores time scale via
	/// OnDisable.
	/// </summary>
	System.Collections.IEnumerator CoroutineAdsFinished()
	{
		yield return null;
		LsEventListener.Broadcast("EVENT_GOTO_IDLE", new object[0]);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A false result does nothing, leaving the popup open.
	/// </summary>
	public void CallbackAdsFinished(bool isComplete)
	{
		if (isComplete)
		{
			StartCoroutine("CoroutineAdsFinished");
		}
	}
}
public class N5UIPopupResult : N5UIPopup
{
	public UnityEngine.UI.Text textScore;
	public UnityEngine.UI.Text textBestscore;
	public UnityEngine.UI.Image imageNewRecord;
    public N5UIPopupResult()
    {
    }

	/// <summary>
	/// The best text shows the new score on a record and the previous best otherwise.
	/// </summary>
	public void SetResult(bool isNew, long inScore, long inBestPrev)
	{
		imageNewRecord.gameObject.SetActive(isNew);
		textBestscore.text = isNew ? inScore.ToString() : inBestPrev.ToString();
		textScore.text = inScore.ToString();
	}

	new void OnEnable()
	{
		base.OnEnable();
	}

	new void OnDisable()
	{
		base.OnDisable();
	}
}
public class N5UIPopupTouch : N5UIPopup
{
    public N5UIPopupTouch()
    {
    }
}
/// <summary>
/// Pooled floating score label that flies to a target and then credits the gold.
/// </summary>
public class N5UIScore : MonoBehaviour
{
	public UnityEngine.UI.Text textScore;
	public UnityEngine.UI.Text textCombo;
	public UnityEngine.UI.Image imageGold;
	bool isBigPoint;
	bool needGoldPlus;
	int addScore;
    public N5UIScore()
    {
    }

    /// <summary>
    /// A reused pooled object may keep tweens and faded alpha from its last flight, so both are
    /// cleared here.
    /// </summary>
    void OnEnable()
    {
		LsUtiliTween.RemoveTweenRecursive(gameObject);
		Color color = textScore.color;
		color.a = 1f;
		textScore.color = color;
    }

	/// <summary>
	/// The values are kept for OnCompleteFly; the label moves with ease-in-expo while the gold icon
	/// bobs for the same duration.
	/// </summary>
	public void FlyTo(int inScore, Vector3 inStartPos, Vector3 inEndPos, bool isBig, bool inNeedGoldPlus, float inDuration = 0.85f)
	{
		isBigPoint = isBig;
		needGoldPlus = inNeedGoldPlus;
		addScore = inScore;
		textScore.text = addScore.ToString();
		System.Collections.Hashtable hash = LsUtiliTween.AddHash_position(null, inEndPos);
		hash = LsUtiliTween.AddHash_time(hash, inDuration);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeInExpo);
		hash = LsUtiliTween.AddHash_oncomplete(hash, "OnCompleteFly");
		iTween.MoveTo(gameObject, hash);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[] { SOUND_FX.COIN_REWARD });
		StartCoroutine("CoroutineGoldJump", inDuration);
	}

	System.Collections.IEnumerator CoroutineGoldJump(float inDuration)
	{
		// Saved so the icon returns to its exact spot after the ping-pong motion.
		Vector3 localPosition = imageGold.transform.localPosition;
		// Each leg takes half the duration, e.g. 0.425 s up and 0.425 s down with the default 0.85
		// s, one full bob per flight.
		System.Collections.Hashtable itweenHash = LsUtiliTween.AddHash_amount(null, Vector3.up * 2.5f);
		itweenHash = LsUtiliTween.AddHash_time(itweenHash, inDuration * 0.5f);
		itweenHash = LsUtiliTween.AddHash_looptype(itweenHash, iTween.LoopType.pingPong);
		itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutExpo);
		iTween.MoveBy(imageGold.gameObject, itweenHash);
		yield return new WaitForSeconds(inDuration);
		LsUtiliTween.RemoveTweenRecursive(imageGold.gameObject);
		imageGold.transform.localPosition = localPosition;
	}

	/// <summary>
	/// Named as the iTween oncomplete callback; the event is sent before the object goes back to
	/// the pool and can be reused.
	/// </summary>
	void OnCompleteFly()
	{
		LsEventListener.Broadcast("EVENT_ADD_GOLD", new object[] { addScore, isBigPoint, needGoldPlus });
		LsObjectPool.Static.Return(gameObject);
	}
}
public class N5UIScoreManager : MonoBehaviour
{
    public N5UIScoreManager()
    {
    }
}
public class N5UISetFont : MonoBehaviour
{
    public N5UISetFont()
    {
    }

	void Start()
	{
		UnityEngine.UI.Text text = gameObject.GetComponent<UnityEngine.UI.Text>();
		if (text != null)
		{
			// Korean uses arrayFont[1] and any other language arrayFont[0], so the array needs at
			// least two entries.
			text.font = N5Data.Static.languageSelected == SystemLanguage.Korean ? N5Config.Static.arrayFont[1] : N5Config.Static.arrayFont[0];
		}
	}
}
public class N5UISpriteLocalize : MonoBehaviour
{
	[System.Serializable]
	public class SpriteData
	{
		public SystemLanguage language;
		public Sprite spriteApply;
		public SpriteData()
		{
		}
	}
	public System.Collections.Generic.List<N5UISpriteLocalize.SpriteData> listSprite;
    public N5UISpriteLocalize()
    {
    }

    void OnEnable()
    {
		// Every entry is checked, so if several match the selected language the last one wins.
		foreach (N5UISpriteLocalize.SpriteData data in listSprite)
		{
			if (data.language == N5Data.Static.languageSelected)
			{
				UnityEngine.UI.Image image = gameObject.GetComponent<UnityEngine.UI.Image>();
				if (image != null)
				{
					image.sprite = data.spriteApply;
				}
			}
		}
	}
}
public class N5UITextFromTable : MonoBehaviour
{
	public int tableId;
    public N5UITextFromTable()
    {
    }

	void Start()
	{
		UnityEngine.UI.Text text = GetComponent<UnityEngine.UI.Text>();
		// A tableId of zero or below, or no N5Data yet, leaves the text as authored.
		if (text != null && tableId > 0 && N5Data.Static != null)
		{
			string value = N5Data.Static.GetString(tableId);
			if (!string.IsNullOrEmpty(value))
			{
				// The two-character "/n" in table strings becomes a real line break.
				text.text = value.Replace("/n", "\n");
			}
		}
	}
}
/// <summary>
/// Looping finger hint: press, tap text, then a slide down with drag text.
/// </summary>
public class N5UITipRecall : MonoBehaviour
{
	public UnityEngine.UI.Image imageTipfinger;
	public UnityEngine.UI.Image imageTouchText;
	public UnityEngine.UI.Image imageDragText;
	public GameObject objectFxClick;
	public ParticleSystem particleClick;
	Vector3 startPosition;
	Vector3 endPosition;
	Vector3 fxStartPosition;
    public N5UITipRecall()
    {
    }

	void Awake()
	{
		startPosition = transform.localPosition;
		endPosition = startPosition;
		// The slide ends 250 units below the start.
		endPosition.y -= 250f;
		// World position is saved so Update can pin the click effect there while the parent moves.
		fxStartPosition = objectFxClick.transform.position;
	}

	void OnEnable()
	{
		TweenScale tweenScale = imageTipfinger.gameObject.GetComponent<TweenScale>();
		if (tweenScale != null)
		{
			tweenScale.enabled = false;
		}
		TweenPosition tweenPosition = gameObject.GetComponent<TweenPosition>();
		if (tweenPosition != null)
		{
			tweenPosition.enabled = false;
		}
		// Stopping first means re-enabling starts one loop, not a second one alongside it.
		StopCoroutine("CoroutineControlTip");
		StartCoroutine("CoroutineControlTip");
	}

	void Update()
	{
		objectFxClick.transform.position = fxStartPosition;
	}

	/// <summary>
	/// One cycle lasts 2.95 s: a 0.7 s press, tap text for 0.5 s, the 1 s slide starts, drag text
	/// appears 0.25 s later and stays 1.5 s, then it resets to the start.
	/// </summary>
	System.Collections.IEnumerator CoroutineControlTip()
	{
		while (true)
		{
			imageTouchText.gameObject.SetActive(false);
			imageDragText.gameObject.SetActive(false);
			transform.localPosition = startPosition;
			TweenScale tweenScale = TweenScale.Begin(imageTipfinger.gameObject, 0.75f, Vector3.one);
			tweenScale.from = Vector3.one * 1.35f;
			tweenScale.method = UITweener.Method.EaseOut;
			yield return new WaitForSeconds(0.7f);
			objectFxClick.SetActive(true);
			particleClick.Clear(true);
			particleClick.Play(true);
			imageTouchText.gameObject.SetActive(true);
			tweenScale = TweenScale.Begin(imageTouchText.gameObject, 0.2f, Vector3.one);
			tweenScale.from = Vector3.one * 0.25f;
			tweenScale.method = UITweener.Method.BounceIn;
			yield return new WaitForSeconds(0.5f);
			TweenPosition tweenPos = TweenPosition.Begin(gameObject, 1f, endPosition);
			tweenPos.from = startPosition;
			imageTouchText.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.25f);
			imageDragText.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			objectFxClick.SetActive(false);
		}
	}
}
/// <summary>
/// Same hint loop as N5UITipRecall, but the slide goes up and the finger press tween lasts 0.65 s.
/// </summary>
public class N5UITipShoot : MonoBehaviour
{
	public UnityEngine.UI.Image imageTipfinger;
	public UnityEngine.UI.Image imageTouchText;
	public UnityEngine.UI.Image imageDragText;
	public GameObject objectFxClick;
	public ParticleSystem particleClick;
	Vector3 startPosition;
	Vector3 endPosition;
	Vector3 fxStartPosition;
    public N5UITipShoot()
    {
    }

	void Awake()
	{
		startPosition = transform.localPosition;
		endPosition = startPosition;
		// The slide ends 250 units above the start.
		endPosition.y += 250f;
		fxStartPosition = objectFxClick.transform.position;
	}

	void OnEnable()
	{
		TweenScale tweenScale = imageTipfinger.gameObject.GetComponent<TweenScale>();
		if (tweenScale != null)
		{
			tweenScale.enabled = false;
		}
		TweenPosition tweenPosition = gameObject.GetComponent<TweenPosition>();
		if (tweenPosition != null)
		{
			tweenPosition.enabled = false;
		}
		StopCoroutine("CoroutineControlTip");
		StartCoroutine("CoroutineControlTip");
	}

	void Update()
	{
		// Holds the click effect at its saved world position each frame while the parent tweens.
		objectFxClick.transform.position = fxStartPosition;
	}

	System.Collections.IEnumerator CoroutineControlTip()
	{
		while (true)
		{
			imageTouchText.gameObject.SetActive(false);
			imageDragText.gameObject.SetActive(false);
			transform.localPosition = startPosition;
			TweenScale tweenScale = TweenScale.Begin(imageTipfinger.gameObject, 0.65f, Vector3.one);
			tweenScale.from = Vector3.one * 1.35f;
			tweenScale.method = UITweener.Method.EaseOut;
			yield return new WaitForSeconds(0.7f);
			objectFxClick.SetActive(true);
			particleClick.Clear(true);
			particleClick.Play(true);
			imageTouchText.gameObject.SetActive(true);
			tweenScale = TweenScale.Begin(imageTouchText.gameObject, 0.2f, Vector3.one);
			tweenScale.from = Vector3.one * 0.25f;
			tweenScale.method = UITweener.Method.BounceIn;
			yield return new WaitForSeconds(0.5f);
			TweenPosition tweenPos = TweenPosition.Begin(gameObject, 1f, endPosition);
			tweenPos.from = startPosition;
			imageTouchText.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.25f);
			imageDragText.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			objectFxClick.SetActive(false);
		}
	}
}
/// <summary>
/// Plays one clip through LsUtil with inspector-set volume from 0 to 1 and pitch from 0 to 2.
/// </summary>
public class N5UiSound : MonoBehaviour
{
	public AudioClip audioClip;
	[Range(0f, 1f)]
	public float volume = 1f;
	[Range(0f, 2f)]
	public float pitch = 1f;
    public N5UiSound()
    {
    }

	public void PlaySound()
	{
		LsUtil.PlaySound(audioClip, volume, pitch);
	}
}
