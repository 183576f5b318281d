/*
 * Plays the game's audio from one object that is kept across scenes. The first instance to wake
 * becomes Instance, and later copies destroy themselves. Music, a looped sound and one-shot sounds
 * each get their own AudioSource, so stopping the loop never cuts the music.
 * DataManager.m_isSoundActive is checked only when a sound starts.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	private static AudioManager instance;
	public static AudioManager Instance {
		get {
			return instance;
		}
	}

	// one clip for each AudioClips.Clip, in the enum's order
	[SerializeField]
	private AudioClip[] clips;

	private AudioSource musicSource;
	private AudioSource loopSource;
	private AudioSource onceSource;

	private void Awake () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		musicSource = gameObject.AddComponent<AudioSource>();
		loopSource = gameObject.AddComponent<AudioSource>();
		onceSource = gameObject.AddComponent<AudioSource>();
	}

	public void StartBGMusic () {
		// Music that is already playing is not restarted, so repeat calls leave the running track
		// alone.
		if (DataManager.m_isSoundActive && !musicSource.isPlaying) {
			PlayLooped(musicSource, AudioClips.Clip.InGame, 0f);
		}
	}

	public void PlayLoopGame (AudioClips.Clip clip, float delay) {
		if (DataManager.m_isSoundActive) {
			PlayLooped(loopSource, clip, delay);
		}
	}

	public void StopLoopGame (AudioClips.Clip clip) {
		// Stops the loop only if it is playing this clip; asking to stop any other clip does
		// nothing.
		if (loopSource.isPlaying && loopSource.clip == clips[(int) clip]) {
			loopSource.Stop();
		}
	}

	public void PlayAudioOnce (AudioClips.Clip clip, float volume, float pitch) {
		if (DataManager.m_isSoundActive) {
			onceSource.pitch = pitch;
			onceSource.PlayOneShot(clips[(int) clip], volume);
		}
	}

	// at full volume, after the delay in seconds
	private void PlayLooped (AudioSource source, AudioClips.Clip clip, float delay) {
		source.clip = clips[(int) clip];
		source.loop = true;
		source.PlayDelayed(delay);
	}
}
