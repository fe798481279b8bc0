// Stand-in for UnityEngine (engine core): UnityEngine.Device and UnityEngine.Windows.File.
using System.IO;

namespace UnityEngine.Device
{
	// The device-simulator aliases of the engine's classes: on a player they are the same.
	public static class Application
	{
		public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
		public static string streamingAssetsPath => UnityEngine.Application.streamingAssetsPath;
		public static RuntimePlatform platform => UnityEngine.Application.platform;
		public static SystemLanguage systemLanguage => UnityEngine.Application.systemLanguage;
		public static int targetFrameRate { get => UnityEngine.Application.targetFrameRate; set => UnityEngine.Application.targetFrameRate = value; }
		public static bool runInBackground { get => UnityEngine.Application.runInBackground; set => UnityEngine.Application.runInBackground = value; }
		public static bool isPlaying => UnityEngine.Application.isPlaying;
		public static void Quit() => UnityEngine.Application.Quit();
		public static void OpenURL(string url) => UnityEngine.Application.OpenURL(url);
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
