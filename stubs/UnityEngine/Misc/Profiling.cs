// Stand-in for UnityEngine.Profiling and Unity.Profiling: memory figures come from the .NET runtime; src/ names
// Unity.Profiling only (a using), to which ProfilerMarker gives a body.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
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
	}
}
