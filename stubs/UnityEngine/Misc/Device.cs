// Stand-in for UnityEngine.Device: Application forwards to UnityEngine.Application.
namespace UnityEngine.Device
{
	public static class Application
	{
		public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
		public static string streamingAssetsPath => UnityEngine.Application.streamingAssetsPath;
		public static int targetFrameRate { get => UnityEngine.Application.targetFrameRate; set => UnityEngine.Application.targetFrameRate = value; }
		public static bool runInBackground { get => UnityEngine.Application.runInBackground; set => UnityEngine.Application.runInBackground = value; }
		public static bool isPlaying => UnityEngine.Application.isPlaying;
		public static SystemLanguage systemLanguage => UnityEngine.Application.systemLanguage;
		public static void Quit() => UnityEngine.Application.Quit();
		public static void OpenURL(string url) => UnityEngine.Application.OpenURL(url);
	}
}
