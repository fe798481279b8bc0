// Stand-in for UnityEngine (engine core): PlayerPrefs, kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

	/// <summary>
	/// This stub has only SetInt, GetInt, HasKey and Save; Unity's PlayerPrefs also has float and
	/// string accessors, DeleteKey and DeleteAll.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath ?? "", FileName);

		// Each line: type letter (i, f, s), tab, key, tab, value; key and value escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values != null && s_LoadedFrom == path) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = path;
				if (File.Exists(path))
				{
					foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
					{
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), val = Uri.UnescapeDataString(p[2]);
						switch (p[0])
						{
							case "i": if (int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) s_Values[key] = i; break;
							case "f": if (float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) s_Values[key] = f; break;
							case "s": s_Values[key] = val; break;
						}
					}
				}
				return s_Values;
			}
		}

		/// <summary>
		/// Each set rewrites the file here; Unity writes changes on Save or when the application
		/// quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void Save()
		{
			if (s_Values == null || string.IsNullOrEmpty(Application.persistentDataPath)) return;
			var sb = new StringBuilder();
			foreach (var kv in s_Values)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(t).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
				File.WriteAllText(s_LoadedFrom, sb.ToString(), Encoding.UTF8);
			}
			catch (Exception e) { throw new PlayerPrefsException("Could not store preferences: " + e.Message); }
		}
	}
}
