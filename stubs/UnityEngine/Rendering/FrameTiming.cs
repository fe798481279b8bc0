// Stand-in for UnityEngine (rendering): FrameTimingManager. No GPU: the timings are the frame loop's own frame times.
namespace UnityEngine
{
	public struct FrameTiming
	{
		public double cpuFrameTime, gpuFrameTime, cpuMainThreadFrameTime;
	}

	// No GPU: captured timings are the frame loop's own frame times, on the CPU side only.
	public static class FrameTimingManager
	{
		static readonly System.Collections.Generic.List<FrameTiming> s_timings = new System.Collections.Generic.List<FrameTiming>();
		public static void CaptureFrameTimings()
		{
			s_timings.Insert(0, new FrameTiming { cpuFrameTime = Time.unscaledDeltaTime * 1000.0, cpuMainThreadFrameTime = Time.unscaledDeltaTime * 1000.0 });
			if (s_timings.Count > 64) s_timings.RemoveAt(s_timings.Count - 1);
		}
		public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings)
		{
			int n = (int)System.Math.Min(System.Math.Min(numFrames, (uint)s_timings.Count), (uint)(timings?.Length ?? 0));
			for (int i = 0; i < n; i++) timings[i] = s_timings[i];
			return (uint)n;
		}
	}
}
