// Stand-in for Unity's audio: nothing is heard. A source plays its clip as the frame loop's time
// goes on (time, isPlaying, loop); a mixer keeps its named values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public float time;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; time = 0; }
		public void Stop() { isPlaying = false; time = 0; }

		internal void Advance(float dt)
		{
			if (!isPlaying || !isActiveAndEnabled) return;
			time += dt;
			if (time < clip.length) return;
			if (loop) time -= clip.length;
			else Stop();
		}
	}

	public static partial class Host
	{
		static partial void AdvanceAudio()
		{
			foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>())
				s.Advance(Time.deltaTime);
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_values = new Dictionary<string, float>();
		/// <summary>Sets an exposed value; false for a name it does not expose.</summary>
		public bool SetFloat(string name, float value) { m_values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_values.TryGetValue(name, out value); }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}
