/*
 * Holds the persistent settings flags and, on Awake, subscribes the mute flags so the audio
 * manager's sound effect and music volumes follow them: -100 when muted, 0 otherwise.
 */
using System;
using GardeVik.Data;
using GardeVik;
using Galsafen;


[Singleton("Galsafen Settings Manager", SingletonFlags.AvailableInEditMode)]
public class SquelchSettingsManager : GardeVik.Singleton<SquelchSettingsManager>
{
	public BoolDataSource MuteSoundEffects;
	public BoolDataSource MuteMusic;
	
	public BoolDataSource GameCompleted;
	
	
	void Awake()
	{
		MuteSoundEffects.Subscribe( () => GardeVik.Singleton<GalsafenAudioManager>.Instance.SoundEffectVolume = MuteSoundEffects.Value ? -100 : 0, true );
		MuteMusic.Subscribe( () => GardeVik.Singleton<GalsafenAudioManager>.Instance.MusicVolume = MuteMusic.Value ? -100 : 0, true );
	}
}
