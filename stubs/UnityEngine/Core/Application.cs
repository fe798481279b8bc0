// Stand-in for UnityEngine (engine core): Application, its paths (set by the start) and state.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
		WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Stadia = 34, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38
	}
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		public static event Action quitting;

		static string s_DataPath = Directory.GetCurrentDirectory();
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistent");
		public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");

		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static bool isPlaying => true;
		public static bool isFocused => true;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "";

		public static void Quit() => Quit(0);
		public static void Quit(int exitCode)
		{
			EngineLoop.s_QuitRequested = true;
		}
		// No browser: the address is only logged.
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		internal static void RaiseQuitting() => quitting?.Invoke();
	}
}
