// Stand-in for UnityEngine (engine core): QualitySettings, settable state.
using System;

namespace UnityEngine
{
	public static class QualitySettings
	{
		public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
		public static int pixelLightCount { get; set; } = 4;
	}
}
