// Stand-in for UnityEngine.Playables: a Playable holds its time and play state; nothing is evaluated.
namespace UnityEngine.Playables
{
	public enum PlayState { Paused, Playing }

	public struct Playable
	{
		sealed class Data { public double time, duration = double.MaxValue, speed = 1; public PlayState state = PlayState.Playing; }
		Data m_data;
		Data D => m_data ??= new Data();
		public static Playable Create() => new Playable { m_data = new Data() };
		public static Playable Null => new Playable();
		public bool IsValid() => m_data != null;
		public void SetTime(double value) => D.time = value;
		public double GetTime() => D.time;
		public void SetSpeed(double value) => D.speed = value;
		public double GetSpeed() => D.speed;
		public void Play() => D.state = PlayState.Playing;
		public void Pause() => D.state = PlayState.Paused;
	}
}
