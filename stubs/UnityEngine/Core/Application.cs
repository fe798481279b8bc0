// Stand-in for UnityEngine (engine core): Application, its paths (set by the start) and state.
using System;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		public static event Action quitting;

		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistent");
		public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");

		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static bool isPlaying => true;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static void Quit() => Quit(0);
		/// <summary>
		/// This stub ignores exitCode and only sets a request flag, where Unity quits the player.
		/// </summary>
		public static void Quit(int exitCode)
		{
			EngineLoop.s_QuitRequested = true;
		}
		// No browser: the address is only logged.
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		internal static void RaiseQuitting() => quitting?.Invoke();
	}
}
