/*
 * Plays looping songs through the music mixer group, crossfading from the old source to a new one
 * over FadeTime. Start resumes after the last song saved in PlayerPrefs, and Update moves on
 * FadeTime seconds before the clip ends when there is more than one song. Only one crossfade runs
 * at a time: NextSong and PlaySong return while musicTransition is set.
 */
using GardeVik;
using UnityEngine;
using UnityEngine.Audio;

public class GalsafenAudioManager : Singleton<GalsafenAudioManager>
{
	private const int PlaysPerSong = 1;

	public AudioClipAsset[] Songs;

	public AudioMixerGroup MusicMixerGroup;
	public AudioMixerGroup SoundEffectMixerGroup;

	private AudioSource MusicAudio;

	public AudioSource IntroAudio;
	public AudioSource NewStageAudio;
	public AudioSource StageCompleteAudio;

	private int currentSong = 0;

	[Range(1f, 10f)]
	public float FadeTime = 5.0f;
	private TransitionInstance musicTransition = null;

	public void NextSong(bool allowFade = true)
	{
		if (musicTransition != null) return;

		PlaySong(currentSong + 1, allowFade);
	}

	public void PlaySong(int songIndex, bool allowFade = true)
	{
		if (musicTransition != null) return;

		// Negative indices clamp to 0 and the index wraps: with 3 songs a saved index of 2 plays
		// song 0, as does an unset save of -1.
		songIndex = Mathf.Max(0, songIndex) % Songs.Length;
		float fadeTime = allowFade ? FadeTime : 0.0f;

		PlayerPrefs.SetInt("LastSongIndex", songIndex);
		currentSong = songIndex;
		AudioClipAsset song = Songs[songIndex];
		Debug.Log($"Playing Song #{songIndex + 1}: {song.name}");
		
		// Each song gets its own child object; the previous one is destroyed when the crossfade
		// ends.
		GameObject background = new GameObject("Music");
		background.transform.SetParent(this.transform);
		AudioSource newMusicAudio = background.AddComponent<AudioSource>();
		newMusicAudio.outputAudioMixerGroup = MusicMixerGroup;
		newMusicAudio.clip = song.AudioClip;
		newMusicAudio.volume = 0.0f;
		newMusicAudio.loop = true;
		newMusicAudio.Play();

		float startVolume = this.MusicAudio != null ? this.MusicAudio.volume : 1.0f;
		musicTransition = this.BeginTransition(delegate(TransitionInstance t)
		{
			if (this.MusicAudio != null)
				this.MusicAudio.volume = startVolume - t.Progress * startVolume;
			
			if (newMusicAudio != null)
				newMusicAudio.volume = t.Progress * song.Volume;

			if (t.IsComplete)
			{
				if (this.MusicAudio != null)
					Destroy(this.MusicAudio.gameObject);

				// Only after the fade does the new source become MusicAudio, which Update checks
				// for the clip's end.
				this.MusicAudio = newMusicAudio;

				this.musicTransition = null;
			}
		}, fadeTime);
		
	}

	void Start()
	{
		PlaySong(PlayerPrefs.GetInt("LastSongIndex", -1) + 1);
	}

	void Update()
	{
		if (MusicAudio != null && MusicAudio.isPlaying && MusicAudio.time > (MusicAudio.clip.length * PlaysPerSong - FadeTime))
		{
			if (Songs != null && Songs.Length > 1) // Don't transition songs over and over if we're only running one song
				NextSong();
		}
	}

	/// <summary>
	/// Reads and writes an exposed parameter on the music group's mixer; the game manager sets it
	/// every frame.
	/// </summary>
	public float MusicLowpassCutoff
	{
		get
		{
			float freq = 5000;
			MusicMixerGroup.audioMixer.GetFloat("MusicLowpassCutoff", out freq);
			return freq;
		}
		set
		{
			MusicMixerGroup.audioMixer.SetFloat("MusicLowpassCutoff", value);
		}
	}

	public float MusicVolume
	{
		get
		{
			float vol = 0.0f;
			MusicMixerGroup.audioMixer.GetFloat("MusicVolume", out vol);
			return vol;
		}
		set
		{
			MusicMixerGroup.audioMixer.SetFloat("MusicVolume", value);
		}
	}

	public float SoundEffectVolume
	{
		get
		{
			float vol = 0.0f;
			SoundEffectMixerGroup.audioMixer.GetFloat("SoundEffectVolume", out vol);
			return vol;
		}
		set
		{
			SoundEffectMixerGroup.audioMixer.SetFloat("SoundEffectVolume", value);
		}
	}
}
