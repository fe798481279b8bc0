// Stand-in for UnityEngine (rendering): ParticleSystem and the modules src/ uses. It keeps play state and settings; nothing is simulated.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
	public enum ParticleSystemCollisionType { Planes, World }
	public enum ParticleSystemCollisionMode { Collision3D, Collision2D }


	public class ParticleSystem : Component
	{
		public struct MinMaxGradient
		{
			public Color color, colorMin, colorMax;
			public MinMaxGradient(Color color) { this.color = color; colorMin = colorMax = color; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		internal sealed class State
		{
			public MinMaxGradient startColor = new MinMaxGradient(Color.white);
			public bool collisionEnabled;
			public ParticleSystemCollisionType collisionType;
			public ParticleSystemCollisionMode collisionMode;
			public Transform[] planes = new Transform[6];
			public State Clone() { var s = (State)MemberwiseClone(); s.planes = (Transform[])planes.Clone(); return s; }
		}
		internal State m_state = new State();
		protected internal override Object InstantiateCopy() { var p = (ParticleSystem)base.InstantiateCopy(); p.m_state = m_state.Clone(); return p; }

		public struct MainModule
		{
			readonly State s;
			internal MainModule(State s) { this.s = s; }
			public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
		}
		public struct CollisionModule
		{
			readonly State s;
			internal CollisionModule(State s) { this.s = s; }
			public bool enabled { get => s.collisionEnabled; set => s.collisionEnabled = value; }
			public ParticleSystemCollisionType type { get => s.collisionType; set => s.collisionType = value; }
			public ParticleSystemCollisionMode mode { get => s.collisionMode; set => s.collisionMode = value; }
			public void SetPlane(int index, Transform transform) => s.planes[index] = transform;
		}

		public MainModule main => new MainModule(m_state);
		public CollisionModule collision => new CollisionModule(m_state);

		bool m_playing, m_paused, m_emitting;
		public bool isPlaying => m_playing;
		/// <summary>
		/// Never advanced while playing, as no simulation runs; in Unity it grows with the playback
		/// time.
		/// </summary>
		public float time;
		// No particle is ever made.
		public int particleCount => 0;

		ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		public void Play(bool withChildren = true) { foreach (var p in Family(withChildren)) { p.m_playing = true; p.m_paused = false; p.m_emitting = true; } }
		public void Pause(bool withChildren = true) { foreach (var p in Family(withChildren)) { if (p.m_playing) p.m_paused = true; p.m_playing = false; } }
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{ foreach (var p in Family(withChildren)) { p.m_playing = false; p.m_paused = false; p.m_emitting = false; if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.time = 0f; } }
	}
}
