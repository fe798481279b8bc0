// Stand-in for UnityEngine.Profiling and Unity.Profiling: samples are counted; memory figures come from the .NET runtime.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static bool enabled;
		[ThreadStatic] static int s_depth;
		public static void BeginSample(string name) => s_depth++;
		public static void BeginSample(string name, Object targetObject) => s_depth++;
		public static void EndSample() { if (s_depth > 0) s_depth--; }
		public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
		public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().HeapSizeBytes + GC.GetGCMemoryInfo().FragmentedBytes;
		public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
		public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
		public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
	}
}

namespace Unity.Profiling
{
	public readonly struct ProfilerMarker
	{
		public readonly string name;
		public ProfilerMarker(string name) { this.name = name; }
		public void Begin() => UnityEngine.Profiling.Profiler.BeginSample(name);
		public void End() => UnityEngine.Profiling.Profiler.EndSample();
		public AutoScope Auto() { Begin(); return new AutoScope(); }
		public readonly struct AutoScope : IDisposable { public void Dispose() => UnityEngine.Profiling.Profiler.EndSample(); }
	}
}
