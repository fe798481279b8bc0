/*
 * Renders a Pip's interior with the world's yaw and local position zeroed. Before culling, it
 * saves the world's local angles and position, limits the camera to the Pip layer plus interior
 * particles, and calls the optional interior pre-render callback. After rendering, it restores the
 * saved transform and calls the matching post-render callback.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PipInternalCamera : MonoBehaviour
{
    public Pip m_pip;

    Camera m_camera;

    Vector3  m_saveRotation;
    Vector3 m_savePosition;

    private void Awake() {
        this.m_camera = base.GetComponent<Camera>();
    }

    void OnPreCull() {
        MapCamera.Instance().UnderwaterParticles(m_pip.GetScenario(), false);

		Transform rotTransform = World.Instance().transform;

        this.m_saveRotation = rotTransform.localEulerAngles;
        Vector3 worldRotation = this.m_saveRotation;
        // Only yaw is cleared; the world's pitch and roll are kept for this render.
        worldRotation.y = 0f;
        rotTransform.localEulerAngles = worldRotation;

        this.m_savePosition = rotTransform.localPosition;
        rotTransform.localPosition = Vector3.zero;

        if (this.m_pip.m_interiorCallbacks != null) {
            this.m_pip.m_interiorCallbacks.PipInteriorPreRender();
        }
          
        // The mask has exactly two bits. For example, layers 9 and 12 give 0x1200.
        m_camera.cullingMask = (1 << m_pip.m_layer) | (1 << World.layerMaskInteriorParticles);

        // Zero clears any view bit left by an external camera, so no map view is flagged during an
        // interior render.
        VisualDinamicHelper.s_pipCameraViewFlag = 0u;

        LaserInstance.OnRender(true);
    }

    void OnPostRender() {
        Transform rotTransform = World.Instance().transform;

        rotTransform.localEulerAngles = this.m_saveRotation;
        rotTransform.localPosition = this.m_savePosition;

        // Callbacks are optional, and each side is skipped on its own when none is set.
        if (this.m_pip.m_interiorCallbacks != null) {
            this.m_pip.m_interiorCallbacks.PipInteriorPostRender();
        }
    }
}
