// Stand-in for UnityEngine (engine core): UnityEngine.Device, UnityEngine.Windows.File and FrameTimingManager.
using System.IO;

namespace UnityEngine
{
	// Frame timings come from the graphics driver; nothing is drawn here, so none are recorded.
	public struct FrameTiming
	{
		public double cpuFrameTime, cpuMainThreadFrameTime, cpuRenderThreadFrameTime, gpuFrameTime;
		public ulong frameStartTimestamp, firstSubmitTimestamp, cpuTimePresentCalled, cpuTimeFrameComplete;
		public float heightScale, widthScale;
		public uint syncInterval;
	}
	public static class FrameTimingManager
	{
		public static void CaptureFrameTimings() { }
		public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings) => 0;
		public static bool IsFeatureEnabled() => false;
	}
}

namespace UnityEngine.Device
{
	// The device-simulator aliases of the engine's classes: on a player they are the same.
	public static class Application
	{
		public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
		public static string streamingAssetsPath => UnityEngine.Application.streamingAssetsPath;
		public static RuntimePlatform platform => UnityEngine.Application.platform;
		public static SystemLanguage systemLanguage => UnityEngine.Application.systemLanguage;
		public static bool isMobilePlatform => UnityEngine.Application.isMobilePlatform;
	}
}

namespace UnityEngine.Windows
{
	public static class File
	{
		public static byte[] ReadAllBytes(string path) => System.IO.File.ReadAllBytes(path);
		public static void WriteAllBytes(string path, byte[] bytes) => System.IO.File.WriteAllBytes(path, bytes);
		public static bool Exists(string path) => System.IO.File.Exists(path);
		public static void Delete(string path) => System.IO.File.Delete(path);
	}
}
