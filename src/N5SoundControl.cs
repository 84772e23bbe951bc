/*
 * Keeps this object's AudioSource enabled or disabled to match the effect-sound switch. It reads
 * the switch from the sound manager when enabled and follows the pause flag that the manager
 * broadcasts.
 */
using UnityEngine;

public class N5SoundControl : MonoBehaviour
{
	private bool isPaused = false;
	private AudioSource audioSource;

	void Awake() {
		LsEventListener.AddListener("EVENT_FX_SOUND_PAUSE", this);
	}


	void OnDestroy() {
		LsEventListener.RemoveListener(this);
	}

	void OnEnable () {
		// When no manager exists yet, this step is skipped and the source keeps whatever enabled
		// state it already had.
		if (N5SoundManager.Static) {
			bool enabledFxSound = N5SoundManager.Static.IsEnableEffect();
			AudioSource audioSource = gameObject.GetComponent<AudioSource>();
			audioSource.enabled = enabledFxSound;
		}
	}

	void EVENT_FX_SOUND_PAUSE(bool isPause) {
		audioSource = gameObject.GetComponent<AudioSource>();
		// The flag means paused, so true disables the source and false enables it.
		if (audioSource)
			audioSource.enabled =!isPause;
	}
}
