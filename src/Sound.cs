/*
 * Plays the game's audio through five AudioSources on this object, picked by component order in
 * Start: one-shot effects, level music, an alert source, an eyes source and boss music. Effect
 * methods check the effects flag and music methods check the music flag; UpdateSettings copies
 * both from Settings and must run again after a toggle. Update decays the alert volume. After
 * PlayBossMusic starts a boss clip, Update also crossfades from level music to boss music, taking
 * about a second from full volume.
 */
using UnityEngine;

public class Sound : MonoBehaviour {
	// Sfx
	AudioSource sfx;
	AudioSource musicSource;
	AudioSource bossSource;
	AudioSource alertSource;
	AudioSource eyesSource;
	public AudioClip[] sfxCollect;
	public AudioClip sfxGameOver;
	public AudioClip sfxStart;
	public AudioClip sfxFire;
	public AudioClip sfxCheat;
	public AudioClip sfxFireEnemy;
	public AudioClip sfxRegenerate;
	public AudioClip sfxCollide;
	public AudioClip sfxSwitchLeft;
	public AudioClip sfxSwitchRight;
	public AudioClip sfxHurtEnemy;
	public AudioClip sfxHurtPlayer;
	public AudioClip sfxSelect;
	public AudioClip sfxSmallSelect;
	public AudioClip sfxPause;
	public AudioClip sfxEnemyExplode;
	public AudioClip sfxLevelUp;
	
	public AudioClip bossMusic;
	public AudioClip endBossMusic;
	public AudioClip creditMusic;
	public AudioClip endBossKill;
	
	int fadeMusic;
	// Music
	public AudioClip[] music;
	
	bool musicOn = true;
	bool sfxOn = true;
	
	// Use this for initialization
	void Start () {
		// Needs at least five AudioSource components in this order, or the indexing throws. The
		// alert starts silent until PlayAlert raises it.
		AudioSource[] audioSources = GetComponents<AudioSource>();
		sfx = audioSources[0];
		musicSource = audioSources[1];
		alertSource = audioSources[2];
		eyesSource = audioSources[3];
		bossSource = audioSources[4];
		alertSource.volume = 0;
		UpdateSettings();
	}
	
	public void PlayStart() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxStart);
		}
	}
	
	public void PlayRegenerate() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxRegenerate);
		}
	}
	
	public void PlayTake() {
		if (sfxOn) {
			// With integer arguments the upper bound is excluded, so each collect clip can be
			// chosen.
			int i = Random.Range(0, sfxCollect.Length);
			sfx.PlayOneShot(sfxCollect[i]);
		}
	}
	
	/// <summary>
	/// Makes up to 20 random picks for a clip other than the current one and stops at the first
	/// hit. With a single track, or after 20 misses, the clip stays the same. It only assigns the
	/// clip; PlayMusic starts it.
	/// </summary>
	public void SetTrack() {
		// Pick a random track that is not currently played
		int i;
		bool b = false;
		for (int n = 0; n < 20 && !b; n++) {
			i = Random.Range(0, music.Length);
			if (music[i] != musicSource.clip) {
				b = true;
				musicSource.clip = music[i];
				Debug.Log("New track: " + i);
			}
		}
	}
	
	public void PlayMusic() {
		Debug.Log("Play music.");
		if (musicOn) {
			musicSource.Play();
		}
		// Volume returns to 1 even with music off, which undoes a finished boss crossfade that
		// left it at 0.
		musicSource.volume = 1;
		if (sfxOn) {
			// The alert source starts here but stays inaudible until PlayAlert raises its volume.
			alertSource.Play();
		}
	}
	
	public void PauseMusic() {
		musicSource.Pause();
		bossSource.Pause();
	}
	
	public void PlayHit() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxCollide);
		}
	}
	
	public void PlayFireEnemy() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxFireEnemy);
		}
	}
	
	public void SwitchLeft() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxSwitchLeft);
		}
		// The pan is set even with effects off, and it stays on this source for later one-shots
		// until the opposite switch changes it.
		sfx.pan = -0.5f;
	}
	
	public void SwitchRight() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxSwitchRight);
		}
		sfx.pan = 0.5f;
	}
	
	public void PlayFire() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxFire);
		}
	}
	
	public void PlayGameOver() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxGameOver);
		}
	}
	
	public void PlayAlert() {
		if (sfxOn) {
			// Only sets the volume of the already started alert source; Update then fades it back
			// down.
			alertSource.volume = 0.2f;
		}
	}
	
	public void StopAlert() {
		if (sfxOn) {
			alertSource.volume = 0;
		}
	}
	
	public void PlayHurtEnemy() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxHurtEnemy);
		}
	}
	
	public void PlaySelect() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxSelect);
		}
	}
	
	public void PlaySmallSelect() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxSmallSelect);
		}
	}
	
	public void PlayHurtPlayer() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxHurtPlayer);
		}
	}
	
	public void PlayCheatCode() {
		// Plays even when effects are switched off.
		sfx.PlayOneShot(sfxCheat);
	}
	
	public void PlayEnemyExplode() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxEnemyExplode);
			// The level-up clip plays together with the explosion.
			sfx.PlayOneShot(sfxLevelUp);
		}
	}
	
	public void PlayEndBossKill() {
		if (sfxOn) {
			sfx.PlayOneShot(endBossKill);
		}
	}
	
	public void Pause() {
		if (sfxOn) {
			sfx.PlayOneShot(sfxPause);
		}
		musicSource.Pause();
		bossSource.Pause();
		alertSource.Pause();
	}
	
	public void Unpause() {
		// The alert loop is an effect, started with effects on, as in PlayMusic.
		if (sfxOn) {
			sfx.PlayOneShot(sfxPause);
			alertSource.Play();
		}
		if (musicOn) {
			musicSource.Play();
			bossSource.Play();
		}
	}
	
	public void PlayEyes() {
		if (musicOn) {
			eyesSource.Play();
		}
	}
	
	public void PlayBossMusic(bool b, bool finalBoss) {
		if (musicOn) {
			// Starts the chosen boss clip at volume 0 and sets fadeMusic to -1 so Update fades it
			// in.
			if (b) {
				bossSource.clip = (finalBoss) ? endBossMusic : bossMusic;
				bossSource.Play();
				bossSource.volume = 0;
				fadeMusic = -1;
			} else {
				// Ends any fade and switches volumes at once: boss to 0, level music to 1.
				fadeMusic = 0;
				bossSource.volume = 0;
				musicSource.volume = 1;
			}
		}
	}
	
	public void UpdateSettings() {
		musicOn = Settings.GetMusicOn() == 1;
		sfxOn = Settings.GetSFXOn() == 1;
		Debug.Log("Music on: " + musicOn + "  SFX on: " + sfxOn);
	}
	
	public void PlayCreditMusic() {
		Debug.Log("Play credit music.");
		musicSource.clip = creditMusic;
		if (musicOn) {
			musicSource.Play();
		}
		musicSource.volume = 1;
	}
	
	public void StopEyes() {
		eyesSource.Stop();
	}

	void Update() {
		if (alertSource.volume != 0) {
			// Multiplicative decay, e.g. 0.2 becomes about 0.198 after one frame at 60 fps.
			alertSource.volume *= (1 - Time.deltaTime * 0.5f);
			if (alertSource.volume <= 0) {
				alertSource.volume = 0;
			}
		}
		
		// Level music drops by deltaTime and boss music takes the rest, so the pair always sums to
		// 1; below 0.01 both snap to their end values and the fade ends.
		if (fadeMusic == -1) {
			musicSource.volume -= Time.deltaTime;
			bossSource.volume = 1 - musicSource.volume;
			if (musicSource.volume < 0.01f) {
				musicSource.volume = 0;
				bossSource.volume = 1;
				fadeMusic = 0;
			}
		}
	}
	
}
