// Stand-in for UnityEngine (audio): AudioClip, AudioSource, AudioListener, AudioSettings. Clips hold their samples and sources their state; nothing is played.
using System;

namespace UnityEngine
{

	public sealed class AudioClip : Object
	{
		float[] m_data = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		protected internal override Object InstantiateCopy() { var c = (AudioClip)base.InstantiateCopy(); c.m_data = (float[])m_data.Clone(); return c; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_data = new float[lengthSamples * channels] };
		public bool GetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * channels, n = Math.Max(0, Math.Min(data.Length, m_data.Length - start));
			Array.Copy(m_data, start, data, 0, n);
			return true;
		}
		public bool SetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * channels, n = Math.Max(0, Math.Min(data.Length, m_data.Length - start));
			Array.Copy(data, 0, m_data, start, n);
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, panStereo, maxDistance = 500f;
		public bool loop, mute, playOnAwake = true;
		public int priority = 128;
		bool m_playing, m_paused;
		public bool isPlaying => m_playing && !m_paused;
		public float time;

		public void Play() { m_playing = clip != null; m_paused = false; time = 0f; }
		public void Play(ulong delay) => Play();
		public void Stop() { m_playing = false; m_paused = false; time = 0f; }
		public void Pause() { if (m_playing) m_paused = true; }
		public void UnPause() { m_paused = false; }
		// A one-shot leaves the source's own clip and state alone.
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public sealed class AudioSettings
	{
	}
}
