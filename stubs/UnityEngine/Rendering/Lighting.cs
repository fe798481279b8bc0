// Stand-in for UnityEngine (rendering): Light, LensFlare, ReflectionProbe, RenderSettings. They hold their settings; nothing is lit.
namespace UnityEngine
{

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f, range = 10f, spotAngle = 30f;
		public int cullingMask = -1;
		public Texture cookie;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public class ReflectionProbe : Behaviour
	{
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
