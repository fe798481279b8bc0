// Stand-in for UnityEngine (engine core): QualitySettings and SystemInfo, settable state.
using System;

namespace UnityEngine
{
	public enum ShadowQuality { Disable, HardOnly, All }
	public enum ShadowResolution { Low, Medium, High, VeryHigh }
	public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }
	public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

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

	public static class SystemInfo
	{
	}
}
