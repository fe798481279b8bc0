// Stand-in for UnityEngine (UI base): Canvas, CanvasGroup, RectTransformUtility. Settings are held; the rectangle maths are real.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float scaleFactor = 1f;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	public static class RectTransformUtility
	{
		// The point on the rectangle's plane under a screen point, in the rectangle's local space; false when the ray misses the plane.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 n = rect.rotation * Vector3.back;
			float d = Vector3.Dot(ray.direction, n);
			if (Mathf.Approximately(d, 0f)) return false;
			float enter = Vector3.Dot(rect.position - ray.origin, n) / d;
			if (enter < 0f) return false;
			worldPoint = ray.origin + ray.direction * enter;
			return true;
		}
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null) return cam.ScreenPointToRay(screenPos);
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}
	}
}
