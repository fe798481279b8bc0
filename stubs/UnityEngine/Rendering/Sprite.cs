// Stand-in for UnityEngine (rendering): Sprite. Holds its texture, rect and pivot; bounds are worked out from them.
namespace UnityEngine
{
	public enum SpriteMeshType { FullRect, Tight }

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		// Pivot in pixels from the rect's bottom left corner, as the engine gives it.
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = "" };
		}
	}
}
