// Stand-in for UnityEngine (rendering): Camera. Holds its settings and does real projection maths; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	[System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);
		public static CameraCallback onPreCull, onPreRender, onPostRender;

		static readonly List<Camera> s_all = new List<Camera>();
		public Camera() { s_all.Add(this); }
		protected internal override Object InstantiateCopy() { var c = base.InstantiateCopy(); s_all.Add((Camera)c); return c; }

		static IEnumerable<Camera> Live() { s_all.RemoveAll(c => c == null); return s_all.Where(c => c.isActiveAndEnabled); }
		public static Camera main => Live().FirstOrDefault(c => c.gameObject.CompareTag("MainCamera"));
		public static Camera[] allCameras => Live().ToArray();
		public static int allCamerasCount => Live().Count();

		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);

		Matrix4x4? m_proj, m_worldToCamera;
		public float aspect { get => m_aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_aspect = value; }
		float? m_aspect;
		public Rect pixelRect
		{
			get { float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height; return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h); }
			set { float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;

		public Matrix4x4 projectionMatrix
		{
			get => m_proj ?? (orthographic
				? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
				: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
			set => m_proj = value;
		}
		public Matrix4x4 worldToCameraMatrix
		{
			get => m_worldToCamera ?? (Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix);
			set => m_worldToCamera = value;
		}
		public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint(p);
			Vector3 n = projectionMatrix.MultiplyPoint(c);
			return new Vector3((n.x + 1f) * 0.5f, (n.y + 1f) * 0.5f, -c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			// Point at distance v.z in front of the camera on the ray through viewport (x, y).
			Vector3 ndc = new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, 0.95f);
			Vector3 c = projectionMatrix.inverse.MultiplyPoint(ndc);
			if (!orthographic) c *= v.z / -c.z; else c.z = -v.z;
			return cameraToWorldMatrix.MultiplyPoint(c);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), b = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			return new Ray(a, b - a);
		}
		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

		// Nothing is drawn: the render callbacks still run, as the engine would call them.
		public void Render() { onPreCull?.Invoke(this); onPreRender?.Invoke(this); onPostRender?.Invoke(this); }
	}
}
