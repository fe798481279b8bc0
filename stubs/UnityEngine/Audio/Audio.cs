// Stand-in for UnityEngine (audio): AudioClip, AudioSource, AudioListener, AudioSettings. Sources hold their state; nothing is played.

namespace UnityEngine
{

	public sealed class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, panStereo;
		public bool loop, playOnAwake = true;
		bool m_playing, m_paused;
		public bool isPlaying => m_playing && !m_paused;
		public float time;

		public void Play() { m_playing = clip != null; m_paused = false; time = 0f; }
		public void Stop() { m_playing = false; m_paused = false; time = 0f; }
		public void Pause() { if (m_playing) m_paused = true; }
		public void UnPause() { m_paused = false; }
		// A one-shot leaves the source's own clip and state alone.
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public sealed class AudioSettings
	{
	}
}
