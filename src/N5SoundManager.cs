/*
 * Central audio player that builds one AudioSource per assigned clip on its own object. It
 * restores the music and effect switches from PlayerPrefs and plays or stops clips when events
 * arrive carrying an enum index. Static points at the live instance so other scripts can query the
 * switches. Music is muted by pausing the looping BGM sources. Effects are muted by skipping
 * playback and broadcasting a pause flag that sound controls react to.
 */
using UnityEngine;

public class N5SoundManager : MonoBehaviour {
	public static N5SoundManager	Static = null;

	public AudioClip []arrayBGM;
	public AudioClip []arrayFx;

	private AudioSource[] arrayComponentBGM;
	private AudioSource[] arrayComponentFx;

	private bool enableEffect = true;
	private bool enableMusic = true;

	public bool IsEnableMusic() {
		return enableMusic;
	}
	
	public bool IsEnableEffect() {
		return enableEffect;
	}
	
	public void EnableMusic(bool inEnable) {
		enableMusic = inEnable;
		// Every change is written straight to PlayerPrefs, so the choice survives a restart.
		PlayerPrefs.SetInt ("ENABLE_MUSIC", enableMusic ? 1 : 0);

		foreach (AudioSource audioSource in arrayComponentBGM) {
			if (enableMusic) {
				audioSource.UnPause();
			} else {
				audioSource.Pause();
			}
		}
	}
	
	public void EnableEffect(bool inEnable) {
		enableEffect = inEnable;

		PlayerPrefs.SetInt ("ENABLE_EFFECT_SOUND", enableEffect ? 1 : 0);

		LsEventListener.Broadcast("EVENT_FX_SOUND_PAUSE", !inEnable);
	}


	void Awake() {
		Static = this;
		LsEventListener.AddListener ("EVENT_PLAY_SOUND_FX", this);
		LsEventListener.AddListener ("EVENT_PLAY_SOUND_BGM", this);
		LsEventListener.AddListener ("EVENT_STOP_SOUND_BGM", this);

		// Each source array has the same length as its clip array, so a SOUND_FX or SOUND_BGM
		// value selects a clip by its order in the inspector array.
		arrayComponentBGM = new AudioSource [arrayBGM.Length];
		arrayComponentFx = new AudioSource [arrayFx.Length];

		for (int i=0; i<arrayComponentBGM.Length; ++i) {
			arrayComponentBGM[i] = gameObject.AddComponent<AudioSource>();
			arrayComponentBGM[i].clip = arrayBGM[i];
			arrayComponentBGM[i].loop = true;
			arrayComponentBGM[i].playOnAwake = false;
		}

		for (int i=0; i<arrayComponentFx.Length; ++i) {
			arrayComponentFx[i] = gameObject.AddComponent<AudioSource>();
			arrayComponentFx[i].clip = arrayFx[i];
			arrayComponentFx[i].loop = false;
			arrayComponentFx[i].playOnAwake = false;
		}

		// A missing key defaults to 1, so both switches start on for a new player. Any stored
		// value other than 1 counts as off.
		enableMusic = (PlayerPrefs.GetInt ("ENABLE_MUSIC", 1) == 1) ? true:false;
		enableEffect = (PlayerPrefs.GetInt ("ENABLE_EFFECT_SOUND", 1) == 1) ? true:false;

		// Re-applying the loaded values pauses the BGM sources and tells sound controls to disable
		// when a switch is off. It also writes the same values back to PlayerPrefs.
		EnableMusic (enableMusic);
		EnableEffect (enableEffect);
	}

	void OnDestroy() {
		LsEventListener.RemoveListener(this);
		Static = null;
	}

	void EVENT_PLAY_SOUND_FX(SOUND_FX inFx) {
		if (enableEffect == false) {
			return;
		}

		if (inFx >= 0 && (int)inFx < (int)SOUND_FX.SOUND_FX_LENGTH) {
			// Stop before Play restarts a clip that is still sounding rather than leaving it
			// mid-playback.
			arrayComponentFx[(int)inFx].Stop();
			arrayComponentFx[(int)inFx].Play();
		}
	}

	void EVENT_PLAY_SOUND_BGM(SOUND_BGM inBGM) {
		if (inBGM >= 0 && (int)inBGM < (int)SOUND_BGM.SOUND_BGM_LENGTH) {
			// When music is off, the track is started and paused at once, so a later
			// EnableMusic(true) resumes it through UnPause.
			arrayComponentBGM[(int)inBGM].Play();
			if (enableMusic == false) {
				arrayComponentBGM[(int)inBGM].Pause();
			}
		}
	}

	void EVENT_STOP_SOUND_BGM(SOUND_BGM inBGM) {
		if (inBGM >= 0 && (int)inBGM < (int)SOUND_BGM.SOUND_BGM_LENGTH) {
			arrayComponentBGM[(int)inBGM].Stop();
		}
	}


}
