// Stand-in for UnityEngine (rendering): Gradient, GL, GUI, Event, Gizmos, Graphics. Draw calls draw nothing; state set is held.
using System.Linq;

namespace UnityEngine
{
	public enum GradientMode { Blend, Fixed }
	public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
	public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public GradientMode mode;

		static float Sample<K>(K[] keys, float t, System.Func<K, float> time, System.Func<K, float> val, bool fixedMode)
		{
			var k = keys.OrderBy(time).ToArray();
			if (k.Length == 0) return 1f;
			if (t <= time(k[0])) return val(k[0]);
			for (int i = 1; i < k.Length; i++)
				if (t <= time(k[i])) return fixedMode ? val(k[i]) : Mathf.Lerp(val(k[i - 1]), val(k[i]), (t - time(k[i - 1])) / Mathf.Max(time(k[i]) - time(k[i - 1]), 1e-6f));
			return val(k[k.Length - 1]);
		}
		public Color Evaluate(float time)
		{
			bool f = mode == GradientMode.Fixed;
			return new Color(Sample(colorKeys, time, k => k.time, k => k.color.r, f), Sample(colorKeys, time, k => k.time, k => k.color.g, f),
				Sample(colorKeys, time, k => k.time, k => k.color.b, f), Sample(alphaKeys, time, k => k.time, k => k.alpha, f));
		}
	}

	public static class GL
	{
		// Converts the engine's (OpenGL style) projection to a Direct3D style one, as on Windows: depth reversed into 1..0, y flipped into a texture.
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture)
		{
			Matrix4x4 m = proj;
			if (renderIntoTexture) { m.m10 = -m.m10; m.m11 = -m.m11; m.m12 = -m.m12; m.m13 = -m.m13; }
			// Reversed depth: z' = (w - z) / 2.
			m.m20 = 0.5f * (m.m30 - m.m20); m.m21 = 0.5f * (m.m31 - m.m21);
			m.m22 = 0.5f * (m.m32 - m.m22); m.m23 = 0.5f * (m.m33 - m.m23);
			return m;
		}
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

	// An input event for OnGUI; the start (or a test) may set Event.current as a device would.
	public sealed class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Layout;
		public KeyCode keyCode;
		public Vector2 mousePosition;
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) { }
	}
}
