using UnityEngine;

public class MaskCamera : MonoBehaviour
{
    // this is a bug fix for Dual monitor issues with Screen sizes making the Aspect Ratio reported too high
    public static float s_overrideAspect = 0f;

    private Camera m_camera;

    // Start is called before the first frame update
    void Start()
    {
        m_camera = GetComponent<Camera>();
    }

    void OnPreRender()
    {
        // This is checked every frame before rendering, so the aspect follows resolution changes.
        // For example, 1920x1080 gives about 1.778.
        float aspect = s_overrideAspect != 0f ? s_overrideAspect : ((float)Screen.width / (float)Screen.height);
        if (m_camera != null && aspect != m_camera.aspect)
        {
            m_camera.aspect = aspect;
        }
    }
}
