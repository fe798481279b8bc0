/*
 * Drives one Pip's mask camera. Around each render it moves the world to the Pip's map view and
 * targets MapCamera's screen texture at the Pip viewport's aspect, and afterwards it restores the
 * world, the view and the target. Whenever the component is enabled, the camera is switched off,
 * and LateUpdate turns it back on only after two frames have passed.
 */
using UnityEngine;

public class PipMaskCamera : MonoBehaviour
{
    public Pip m_pip;

    Camera m_camera;

    Quaternion m_saveRotation;
    Vector3  m_savePosition;
    int      m_saveViewIndex;

    /// <summary>
    /// Frames left to wait before the camera is enabled; OnEnable resets it to 2.
    /// </summary>
    int m_delayEnable = 2;

    private void Awake() {
        this.m_camera = base.GetComponent<Camera>();
    }

    private void OnEnable() {
        // With the counter at 2, the first two LateUpdates count down to 0 and the third enables
        // the camera.
        this.m_delayEnable = 2;
        this.m_camera.enabled = false;
    }

    void OnPreCull() {
	    Transform rotTransform = World.Instance().transform;

        this.m_saveRotation = rotTransform.rotation;
        this.m_savePosition = rotTransform.position;

        int cameraIndex = m_pip.GetCameraIndex();

        // The previous view index is kept so that OnPostRender can select it again.
        this.m_saveViewIndex = MapManager.Instance().SetSpecificView(cameraIndex);

        float giro = MapManager.Instance().GetView(cameraIndex).getGiro();
        Vector3 mapPos = MapManager.Instance().GetView(cameraIndex).getOriginWorldPos();

        rotTransform.rotation = Quaternion.Euler(0f, giro, 0f);
        rotTransform.position = mapPos;
    }

    void OnPreRender() {
        m_camera.targetTexture = MapCamera.screenRenderTexture;

        // Viewport width over height; for example, 480 by 270 gives about 1.78. It is assigned
        // only when it differs.
        float targetAspect = m_pip.m_viewport.m_size.x / m_pip.m_viewport.m_size.y;

        if (targetAspect != m_camera.aspect) {
            m_camera.aspect = targetAspect;
        }
    }

    void OnPostRender() {
        // The texture binding is cleared so it lasts only for this camera's render.
        m_camera.targetTexture = null;

        Transform rotTransform = World.Instance().transform;

        rotTransform.rotation = this.m_saveRotation;
        rotTransform.position = this.m_savePosition;

        MapManager.Instance().SetSpecificView(this.m_saveViewIndex);
    }

    void LateUpdate() {
        if(m_delayEnable > 0) {
            m_delayEnable--;
        } else {
            if(!m_camera.enabled) {
                m_camera.enabled = true;
            }
        }
    }
}
