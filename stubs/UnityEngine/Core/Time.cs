// Stand-in for UnityEngine (engine core): Time, advanced by a fixed step each frame of the loop.
namespace UnityEngine
{
	public static class Time
	{
		public const float FrameStep = 1f / 60f;
		static float s_TimeScale = 1f;

		public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }
		public static int frameCount { get; private set; }
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float captureDeltaTime { get; set; }
		public static float realtimeSinceStartup => unscaledTime;

		internal static void Advance()
		{
			frameCount++;
			// Each frame adds a fixed 1/60 s here (or captureDeltaTime when it is above zero), not
			// the real elapsed time that Unity measures, so realtimeSinceStartup advances in the
			// same fixed steps.
			unscaledDeltaTime = captureDeltaTime > 0f ? captureDeltaTime : FrameStep;
			deltaTime = unscaledDeltaTime * s_TimeScale;
			unscaledTime += unscaledDeltaTime;
			time += deltaTime;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
		}
	}
}
