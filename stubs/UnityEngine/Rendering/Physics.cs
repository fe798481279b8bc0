// Stand-in for UnityEngine (physics): no physics is simulated, but ray casts are cast, as the engine does,
// against the colliders that the scene holds (active and enabled, on a layer of the mask): a mesh collider
// against its mesh's triangles (their front faces, as the engine's queries see them), any other against
// its bounds. Colliders hold their settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// Where the ray first meets the collider within maxDistance: here its bounds, as a box.
		internal virtual bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Bounds b = bounds;
			if (!b.IntersectRay(ray, out float distance) || distance > maxDistance)
				return false;
			Vector3 point = ray.origin + ray.direction * distance, local = point - b.center;
			Vector3 e = b.extents, r = new Vector3(e.x > 0 ? local.x / e.x : 0, e.y > 0 ? local.y / e.y : 0, e.z > 0 ? local.z / e.z : 0);
			Vector3 normal = Mathf.Abs(r.x) >= Mathf.Abs(r.y) && Mathf.Abs(r.x) >= Mathf.Abs(r.z) ? new Vector3(Mathf.Sign(r.x), 0, 0)
				: Mathf.Abs(r.y) >= Mathf.Abs(r.z) ? new Vector3(0, Mathf.Sign(r.y), 0) : new Vector3(0, 0, Mathf.Sign(r.z));
			hit = new RaycastHit { point = point, normal = normal, distance = distance, collider = this };
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		// The mesh's bounds in the world, as the collider's transform places them.
		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null) return base.bounds;
				Bounds lb = sharedMesh.bounds; Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds(m.MultiplyPoint(lb.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint(new Vector3((i & 1) == 0 ? lb.min.x : lb.max.x, (i & 2) == 0 ? lb.min.y : lb.max.y, (i & 4) == 0 ? lb.min.z : lb.max.z)));
				return b;
			}
		}

		// The nearest front face of the mesh that the ray crosses (no mesh: nothing to hit).
		internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			if (sharedMesh == null || !bounds.IntersectRay(ray))
				return false;
			Vector3[] v = sharedMesh.vertices;
			int[] t = sharedMesh.triangles;
			Matrix4x4 m = transform.localToWorldMatrix;
			for (int i = 0; i < v.Length; i++)
				v[i] = m.MultiplyPoint(v[i]);
			bool found = false;
			for (int i = 0; i + 2 < t.Length; i++, i++, i++)
			{
				Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
				Vector3 normal = Vector3.Cross(e1, e2);
				// A face is hit from its front: the side its winding (clockwise, seen from the front) faces.
				if (Vector3.Dot(normal, ray.direction) >= 0f)
					continue;
				Vector3 p = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-12f)
					continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(ray.direction, q) / det;
				float distance = Vector3.Dot(e2, q) / det;
				if (u < 0f || w < 0f || u + w > 1f || distance < 0f || distance > maxDistance)
					continue;
				maxDistance = distance;
				hit = new RaycastHit { point = ray.origin + ray.direction * distance, normal = normal.normalized, distance = distance, collider = this };
				found = true;
			}
			return found;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			bool found = false;
			foreach (RaycastHit hit in RaycastAll(ray, maxDistance, layerMask))
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

		// Every collider of the scene that the ray meets within maxDistance, each at its nearest point.
		static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
				if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Cast(ray, maxDistance, out RaycastHit hit))
					hits.Add(hit);
			return hits.ToArray();
		}
	}
}
