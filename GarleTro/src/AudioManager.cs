using UnityEngine;

/// <summary>
/// Plays the game's one-shot sounds by id, keeps the global mute in PlayerPrefs, and can lower the
/// ambient sources for a while (the volume drop) so that a cinematic or theme is heard over them.
/// </summary>
public class AudioManager : MonoBehaviour {

	static AudioManager singleton;

	public AudioSource soundFXSource;
	public AudioClip[] soundFXClips;		// indexed by SoundFXID
	public AudioSource[] ambientSources;	// lowered by the volume drop
	public float ambientVolume = 1.0f;

	private float volumeDropScale = 1.0f;
	private float volumeDropTimeLeft = 0.0f;

	private static Log log = Log.GetLog(typeof(AudioManager).FullName);

	public static AudioManager Instance {
		get { return singleton; }
	}

	void Awake() {
		singleton = this;
		ApplyMute(PlayerPrefs.GetInt(UserManager.AudioMuteSetting, 0) > 0);
		ApplyAmbientVolume();
	}

	void Update() {
		if(volumeDropTimeLeft > 0.0f) {
			volumeDropTimeLeft -= Time.deltaTime;
			if(volumeDropTimeLeft <= 0.0f) {
				volumeDropTimeLeft = 0.0f;
				volumeDropScale = 1.0f;
				ApplyAmbientVolume();
			}
		}
	}

	public static void PlayInGameAudio(SoundFXID id) {
		if(singleton == null || singleton.soundFXSource == null || singleton.soundFXClips == null) {
			return;
		}
		int index = (int)id;
		if(index < singleton.soundFXClips.Length && singleton.soundFXClips[index] != null) {
			singleton.soundFXSource.PlayOneShot(singleton.soundFXClips[index]);
		}
	}

	/// <summary>
	/// Mutes or unmutes all audio and stores the choice for the settings toggles.
	/// </summary>
	public static void SetGlobalMute(bool mute) {
		log.Trace("Global mute " + mute);
		PlayerPrefs.SetInt(UserManager.AudioMuteSetting, mute ? 1 : 0);
		PlayerPrefs.Save();
		ApplyMute(mute);
	}

	/// <summary>
	/// Scales the ambient sources' volume by scale for the given seconds, then restores it.
	/// </summary>
	public static void SetupVolumeDropScale(float scale, float seconds) {
		if(singleton == null) {
			return;
		}
		singleton.volumeDropScale = scale;
		singleton.volumeDropTimeLeft = seconds;
		singleton.ApplyAmbientVolume();
	}

	public void PlayAudio(AudioSource source) {
		if(source != null) {
			source.Play();
		}
	}

	private static void ApplyMute(bool mute) {
		AudioListener.volume = mute ? 0.0f : 1.0f;
	}

	private void ApplyAmbientVolume() {
		if(ambientSources == null) {
			return;
		}
		foreach(AudioSource source in ambientSources) {
			if(source != null) {
				source.volume = ambientVolume * volumeDropScale;
			}
		}
	}
}
