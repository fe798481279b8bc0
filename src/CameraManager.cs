/*
 * Switches the main camera off while a mission is loading and back on afterwards, calling
 * SetActive only when the wanted state differs from the current one.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public GameObject m_mainCameraObject;
    public GameObject m_3dCameraObject;

    private void Update()
    {
        bool tIsLoading = OriginalGame.isLoadingMissionUpdate();
        if (tIsLoading && m_mainCameraObject.activeSelf)
        {
            m_mainCameraObject.gameObject.SetActive(false);
        }
        else if(!tIsLoading && !m_mainCameraObject.activeSelf)
        {
            m_mainCameraObject.gameObject.SetActive(true);
        }
    }
}
