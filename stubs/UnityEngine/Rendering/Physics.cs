// Stand-in for UnityEngine (physics): no physics world exists, so ray casts find nothing. Colliders hold their settings.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { hitInfo = default; return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { hitInfo = default; return false; }
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => false;
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => new RaycastHit[0];
	}
}
