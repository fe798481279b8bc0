/*
 * Spins this object on its local Y axis from the left stick and zooms an orthographic camera with
 * keypad plus and minus.
 */
using UnityEngine;

public class InteriorRotate : MonoBehaviour
{

    public Camera m_camera;
    private float m_orthoSize = 1.0f;
    private float m_minOrthoSize = 1.0f;
    private float m_maxOrthoSize = 3.0f;

    void Update()
    {
        // Full stick deflection turns 80 degrees per second.
        float move = InputManager.GetAxis(InputManager.InputAction.LeftStickX) * Time.deltaTime * 80.0f;
        transform.Rotate(new Vector3(0, move, 0), Space.Self);

        // Rotation still applies while the issue report is open; only zoom is blocked.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen) {
            return;
        }

        // Size changes 2 per second within 1 to 3, so a full zoom takes one second; m_orthoSize
        // starts at 1, not the camera's size.
        if (Input.GetKey(KeyCode.KeypadPlus)) {
            m_orthoSize -= (Time.deltaTime * 2.0f);
            m_orthoSize = Mathf.Clamp(m_orthoSize, m_minOrthoSize, m_maxOrthoSize);
            m_camera.orthographicSize = m_orthoSize;
        } else if (Input.GetKey(KeyCode.KeypadMinus)) {
            m_orthoSize += (Time.deltaTime * 2.0f);
            m_orthoSize = Mathf.Clamp(m_orthoSize, m_minOrthoSize, m_maxOrthoSize);
            m_camera.orthographicSize = m_orthoSize;
        }
    }

}
