// Stand-in for Facepunch.Steamworks (namespaces Steamworks, Steamworks.Data): a sign-in service that is not rebuilt.
// The client starts as a plain local stand-in: it owns nothing, sells nothing, and keeps achievements in memory:
// the app's achievement ids (ACHIEVEMENTS.TXT in the data folder, one a line), locked until the game triggers one.
using System.Collections.Generic;
using System.IO;
using Steamworks.Data;

namespace Steamworks
{
	public static class SteamClient
	{
		internal static bool s_running;

		public static void Init(uint appid, bool asyncCallbacks = true)
		{
			s_running = true;
			string ids = Path.Combine(UnityEngine.Application.streamingAssetsPath, "ACHIEVEMENTS.TXT");
			if (File.Exists(ids))
				foreach (string id in File.ReadAllLines(ids))
					if (id != "")
						SteamUserStats.s_achievements.TryAdd(id, false);
		}

		public static void RunCallbacks()
		{
			// No service sends anything, so there is never a callback to run.
		}

		public static void Shutdown()
		{
			s_running = false;
		}
	}

	public static class SteamUserStats
	{
		// Achievement states by identifier: the app's achievements, which Init reads.
		internal static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();

		public static IEnumerable<Achievement> Achievements
		{
			get
			{
				foreach (string id in new List<string>(s_achievements.Keys))
					yield return new Achievement(id);
			}
		}

		public static bool StoreStats()
		{
			// Kept in memory only: there is no service to store them with.
			return SteamClient.s_running;
		}
	}

	public static class SteamFriends
	{
		public static void OpenOverlay(string type)
		{
			// There is no overlay to open.
		}
	}

	public static class SteamApps
	{
		// The service's default for a game the user has set no language for.
		public static string GameLanguage => "english";
	}
}

namespace Steamworks.Data
{
	public struct Achievement
	{
		internal string Value;

		public Achievement(string name) { Value = name; }

		public string Identifier => Value;

		public bool State
		{
			get { return Value != null && SteamUserStats.s_achievements.TryGetValue(Value, out bool done) && done; }
		}

		public bool Trigger(bool apply = true)
		{
			if (Value == null || !SteamUserStats.s_achievements.ContainsKey(Value))
				return false;
			SteamUserStats.s_achievements[Value] = true;
			return true;
		}
	}

	public struct Color
	{
		public byte r, g, b, a;
	}

	public struct Image
	{
		public uint Width;
		public uint Height;
		public byte[] Data;

		public Color GetPixel(int x, int y)
		{
			int i = (y * (int)Width + x) * 4;
			return new Color { r = Data[i], g = Data[i + 1], b = Data[i + 2], a = Data[i + 3] };
		}
	}
}
