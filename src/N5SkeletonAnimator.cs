/*
 * Plays or hides a set of Spine animations when a game event matching eventSelected is broadcast.
 * PLAY resets and shows each animation, then a coroutine hides them after the longest clip, or
 * after playTime if that is positive. RESERVE marks a play as pending, PLAY_RESERVED then plays it
 * only if marked, and STOP resets and hides them at once.
 */
using UnityEngine;
using System.Collections;

public class N5SkeletonAnimator : MonoBehaviour
{

	public enum EVENT
	{
		GAIN_GOLD = 0,
		LEVEL_UP,
		ADD_KNIGHT,
		ENABLE_BUTTON_BUY,
		ENABLE_BUTTON_UPGRADE,
		ENABLE_BUTTON_THUNDER,
		ENABLE_BUTTON_SPEAR_TRAP,
		ENABLE_BUTTON_HEAL,
		NEW_RECORD,
		NEW_RECORD_RESULT,
		END
	}

	public   SkeletonAnimation [] arrayAnimation ;
	/// <summary>
	/// END is the default, so an animator left unset responds to no real event.
	/// </summary>
	public   EVENT eventSelected = EVENT.END;
	/// <summary>
	/// Values above zero replace the clip-length duration; the -1 default keeps clip lengths.
	/// </summary>
	public	 float playTime = -1f;

	private bool isReserved;

	private void Awake()
	{
		// Registered under names that match the handler methods below, and removed again in
		// OnDestroy.
		LsEventListener.AddListener("EVENT_FXGUI_PLAY", this);
		LsEventListener.AddListener("EVENT_FXGUI_STOP", this);
		LsEventListener.AddListener("EVENT_FXGUI_RESERVE", this);
		LsEventListener.AddListener("EVENT_FXGUI_PLAY_RESERVED", this);
	}
	
	private void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	private IEnumerator CoroutineStop(float inDuration)
	{
		yield return new WaitForSeconds(inDuration);
		foreach (SkeletonAnimation aAnimation in arrayAnimation)
		{
			aAnimation.gameObject.SetActive(false);
		}
	}

	private void EVENT_FXGUI_PLAY(EVENT inEvent)
	{
		if (false == gameObject.activeSelf)
		{
			return;
		}

		if (inEvent == eventSelected)
		{
			// Takes the longest named clip: clips of 1.2s and 0.8s give 1.2s, unless playTime is,
			// say, 3, which then gives 3s.
			float duration = 0f;
			foreach (SkeletonAnimation aAnimation in arrayAnimation)
			{
				aAnimation.Reset();
				if (false == aAnimation.gameObject.activeSelf)
				{
					aAnimation.gameObject.SetActive(true);
				}
				
				float aDuration = 0f;
				Spine.SkeletonData aSkelData = aAnimation.skeletonDataAsset.GetSkeletonData(true);
				aDuration = aSkelData.FindAnimation(aAnimation.AnimationName).duration;
				if (aDuration > duration)
				{
					duration = aDuration;
				}
			}

			if (playTime > 0f)
			{
				duration = playTime;
			}

			// Stops a pending hide started by an earlier play, so a replay is not cut short by the
			// old timer.
			StopCoroutine("CoroutineStop");

			// Unity cannot start coroutines on an object that is inactive in the hierarchy, even
			// when activeSelf is true.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine("CoroutineStop", duration);
			}

			// A direct play also uses up any reservation, so a later PLAY_RESERVED does nothing
			// until RESERVE is sent again.
			isReserved = false;
		}
	}

	private void EVENT_FXGUI_RESERVE(EVENT inEvent)
	{
		if (inEvent == eventSelected)
		{
			isReserved = true;
		}
	}

	private void EVENT_FXGUI_PLAY_RESERVED(EVENT inEvent)
	{
		if (isReserved && inEvent == eventSelected)
		{
			EVENT_FXGUI_PLAY(inEvent);
		}
	}

	private void EVENT_FXGUI_STOP(EVENT inEvent)
	{
		if (inEvent == eventSelected)
		{
			foreach (SkeletonAnimation aAnimation in arrayAnimation)
			{
				aAnimation.Reset();

				if (aAnimation.gameObject.activeSelf)
				{
					aAnimation.gameObject.SetActive(false);
				}
			}
		}
	}
}
