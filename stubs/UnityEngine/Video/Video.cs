// Stand-in for UnityEngine.Video: VideoPlayer and VideoClip. State only: nothing is decoded or shown, so a video ends once its clip's length has gone by.
// In place of the picture, the log tells when a video starts and when it ends or is stopped.
namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip, Url }
	public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
	public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

	public sealed class VideoClip : Object
	{
		public double length;
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);
		public event EventHandler started, loopPointReached, prepareCompleted;
		public event ErrorEventHandler errorReceived;

		public VideoSource source;
		public VideoClip clip;
		public string url = "";
		public Camera targetCamera;
		public VideoRenderMode renderMode;
		public VideoAspectRatio aspectRatio = VideoAspectRatio.FitVertically;
		public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.AudioSource;
		public bool playOnAwake = true, isLooping;
		public float playbackSpeed = 1f;

		readonly AudioSource[] m_audio = new AudioSource[8];
		bool m_prepared, m_playing, m_paused;
		public bool isPrepared => m_prepared;
		public bool isPlaying => m_playing && !m_paused;
		public double time;
		public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0;

		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => m_audio[trackIndex] = source;

		// Ready at once when there is something to play.
		public void Prepare()
		{
			m_prepared = source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url);
			if (m_prepared) prepareCompleted?.Invoke(this);
			else errorReceived?.Invoke(this, "VideoPlayer cannot play: no " + (source == VideoSource.VideoClip ? "clip" : "url") + " set");
		}
		public void Play()
		{
			if (!m_prepared) Prepare();
			if (!m_prepared) return;
			m_playing = true; m_paused = false;
			if (s_ticker == null) { var go = new GameObject("VideoPlayer ticker") { hideFlags = HideFlags.HideAndDontSave }; Object.DontDestroyOnLoad(go); s_ticker = go.AddComponent<Ticker>(); }
			if (!s_playing.Contains(this)) s_playing.Add(this);
			Show("plays, " + length + " s");
			started?.Invoke(this);
		}
		public void Stop()
		{
			if (m_playing) Show("stopped at " + time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s");
			m_playing = false; m_paused = false; m_prepared = false; time = 0;
		}
		void Show(string what) => Debug.Log("[VIDEOPLAYER] " + (source == VideoSource.VideoClip ? clip?.name : url) + " " + what);

		// A hidden behaviour that the frame loop updates, to move playing videos on.
		sealed class Ticker : MonoBehaviour { void Update() => Tick(); }
		static Ticker s_ticker;
		static readonly System.Collections.Generic.List<VideoPlayer> s_playing = new System.Collections.Generic.List<VideoPlayer>();
		// Once a frame while videos play: time goes by, and at the clip's end loopPointReached is raised.
		static void Tick()
		{
			foreach (var v in s_playing.ToArray())
			{
				if (v == null || !v.m_playing) { s_playing.Remove(v); continue; }
				if (v.m_paused || !v.isActiveAndEnabled) continue;
				v.time += Time.deltaTime * v.playbackSpeed;
				if (v.time >= v.length)
				{
					if (v.isLooping) v.time = 0; else { v.Show("ends"); v.m_playing = false; v.time = 0; s_playing.Remove(v); }
					v.loopPointReached?.Invoke(v);
				}
			}
		}
	}
}
