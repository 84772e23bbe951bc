using UnityEngine;
using UnityEngine.Advertisements;

using System;

/// <summary>
/// Component-wide access goes through Static, which is set in Awake and cleared in OnDestroy of that
/// instance. If several instances exist, the last one to wake wins.
/// </summary>
public class LsAdHelper : MonoBehaviour {
	public static LsAdHelper Static = null;

	void Awake() {
		Static = this;
	}

	void OnDestroy() {
		if (Static == this) Static = null;
	}

	// Use this for initialization
	void Start () {
    }

   	public bool IsThereAds()
   	{
   		return Advertisement.IsReady();
    }

    public void PlayAds(Action<bool> inCallback) {
		Advertisement.Show(new ShowOptions { resultCallback = r => inCallback(r == ShowResult.Finished) });
    }

    public void PlayAdsAdMob(Action<bool> inCallback) {
    }

    private void Play_Vungle() {
    }

    private void Play_UnityAds() {
    }

	private void EventAdmobClosed(object sender, System.EventArgs args)
	{
	}

	public void LoadBanner() {
	}

	public void ShowBanner() {
	}

	public void HideBanner() {
	}

	public void DestroyBanner() {
	}

	public void RequestAdmob() {
	}

	public void ShowAdmob(Action<bool> inCallback) {
		PlayAds(inCallback);
	}
}
