// Stand-in for UnityEngine.Playables: a Playable holds its time; nothing is evaluated.
namespace UnityEngine.Playables
{
	public struct Playable
	{
		sealed class Data { public double time; }
		Data m_data;
		Data D => m_data ??= new Data();
		public void SetTime(double value) => D.time = value;
	}
}
