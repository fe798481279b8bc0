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
		public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(s_Level + 1);
		public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(s_Level - 1);
		public static int pixelLightCount { get; set; } = 4;
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
		public static float shadowDistance { get; set; } = 150f;
		public static int shadowCascades { get; set; } = 4;
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
		public static int masterTextureLimit { get; set; }
		public static float lodBias { get; set; } = 1f;
		public static int maximumLODLevel { get; set; }
		public static bool softParticles { get; set; } = true;
		public static bool realtimeReflectionProbes { get; set; } = true;
		public static bool billboardsFaceCameraPosition { get; set; } = true;
		public static int maxQueuedFrames { get; set; } = 2;
		public static int asyncUploadTimeSlice { get; set; } = 2;
		public static int asyncUploadBufferSize { get; set; } = 16;
	}

	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";
		public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName;
		public static string deviceName { get; set; } = Environment.MachineName;
		public static string deviceModel { get; set; } = "PC";
		public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
		public static string processorType => "CPU";
		public static int processorCount => Environment.ProcessorCount;
		public static int processorFrequency => 0;
		public static int systemMemorySize { get; set; } = 8192;
		public static string graphicsDeviceName { get; set; } = "Null Device";
		public static string graphicsDeviceVendor { get; set; } = "";
		public static string graphicsDeviceVersion { get; set; } = "";
		public static int graphicsDeviceID => 0;
		public static int graphicsDeviceVendorID => 0;
		public static int graphicsMemorySize { get; set; } = 1024;
		public static int graphicsShaderLevel { get; set; } = 50;
		public static bool graphicsMultiThreaded => false;
		public static int maxTextureSize { get; set; } = 16384;
		public static bool supportsImageEffects => true;
		public static bool supportsRenderTextures => true;
		public static bool supportsComputeShaders => false;
		public static bool supportsInstancing => true;
		public static bool supportsShadows => true;
		public static bool supportsAccelerometer => false;
		public static bool supportsGyroscope => false;
		public static bool supportsVibration => false;
		public static bool supportsAudio => true;
		public static int supportedRenderTargetCount => 8;
		public static float batteryLevel => -1f;
		public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
	}
}
