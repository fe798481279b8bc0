// Stand-in for UnityEngine (engine core): Screen, Resolution, Cursor: the display's state, settable.
using System;

namespace UnityEngine
{
	public enum CursorLockMode { None, Locked, Confined }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed list of three modes, where Unity reports the modes the monitor supports.
		/// </summary>
		static Resolution[] s_Resolutions =
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = -2;
		public static Resolution[] resolutions { get => (Resolution[])s_Resolutions.Clone(); set => s_Resolutions = value ?? new Resolution[0]; }
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}
}
