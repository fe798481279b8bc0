// Stand-in for UnityEngine (engine core): QualitySettings, settable state.
using System;

namespace UnityEngine
{
	public enum ShadowQuality { Disable, HardOnly, All }

	public static class QualitySettings
	{
		public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int s_Level = 3;
		public static int GetQualityLevel() => s_Level;
		public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static int pixelLightCount { get; set; } = 4;
		public static int antiAliasing { get; set; }
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
	}
}
