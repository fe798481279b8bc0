/*
 * Each frame, places this camera lightDist35 units along the directional light's forward axis from
 * the map position and aims it back at that point. It then publishes the camera's view matrix and
 * GPU projection matrix as global shader matrices. The light is static, set by setDirectionalLight
 * and cleared when any instance is destroyed; with no light set, the matrices are not updated.
 */
using UnityEngine;

public class ShadowMaskingCamera : MonoBehaviour
{
	[SerializeField]
	public float lightDist35 = -35f;

	private static Transform s_directionLight;

	private Camera thisCamera;

	public static void setDirectionalLight(Transform aTransform)
	{
		s_directionLight = aTransform;
	}

	public void Start()
	{
		thisCamera = GetComponent<Camera>();
	}

	private void OnDestroy()
	{
		s_directionLight = null;
	}

	private void Update()
	{
		if (!(s_directionLight == null))
		{
			// With the default −35, the camera sits 35 units back along the light's forward
			// direction; TransformVector also applies the light's scale.
			Vector3 b = lightDist35 * s_directionLight.TransformVector(Vector3.forward);
			Vector3 mapPos = MapCamera.Instance().m_mapPos;
			base.transform.position = mapPos + b;
			base.transform.LookAt(mapPos);
			Shader.SetGlobalMatrix("_MtxShadowMaskView", thisCamera.worldToCameraMatrix);
			// renderIntoTexture adjusts the projection to the platform's render-texture
			// conventions.
			Matrix4x4 gPUProjectionMatrix = GL.GetGPUProjectionMatrix(thisCamera.projectionMatrix, renderIntoTexture: true);
			Shader.SetGlobalMatrix("_MatrixShadowMaskProj", gPUProjectionMatrix);
		}
	}
}
