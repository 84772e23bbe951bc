/*
 * Shows its game object only while the received user info has a positive ShareReward, rechecking
 * whenever enabled or when the event fires.
 */
using UnityEngine;

public class N5UIShareRewardSwitch : MonoBehaviour
{
	private void Awake()
	{
		LsEventListener.AddListener("EVENT_OFF_SHARE_REWARD_SWITCH", this);
	}

	private void OnDestroy()
	{
		LsEventListener.RemoveListener (this);
	}

	void OnEnable()
	{
		// A ShareReward of zero or less deactivates the object right after it is enabled.
		EVENT_OFF_SHARE_REWARD_SWITCH ();

	}
	public void EVENT_OFF_SHARE_REWARD_SWITCH()
	{
		gameObject.SetActive (N5GameServerIf.Static.userInfoReceived.ShareReward > 0);
	}
}
