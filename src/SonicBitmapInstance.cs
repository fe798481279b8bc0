/*
 * Keeps a particle and distortion effect in step with a game visual. It pauses the ParticleSystem
 * while CJuego.s_mainLoopUpdateCurrent differs from OriginalGame.s_mainLoopUpdateIndex, and it
 * enables DistortionEffect only when the selected world viewer shows its scenario. It also copies
 * the visual's position each frame.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SonicBitmapInstance : MonoBehaviour
{
    private CVisualGrafico m_visualDinamico;
    private Vector3 m_lastUnityPos = Vector3.zero;
    private int activeScenario;
    private bool m_isPaused;

    public void SetVisualGrafico(CVisualGrafico anObj)
    {
        m_visualDinamico = anObj;
        transform.localScale = new Vector3(1.0f, 1.0f ,1.0f);
    }

    public void Init(float aRadius, int aScenario)
    {
        // Example: radius 100 with worldScale 0.01 gives 100 × 0.01 × 0.26 = 0.26 on every axis.
        float ratio = 260.0f/1000.0f;
        float size = aRadius * OriginalGame.Instance().m_worldScale * ratio;
        transform.localScale = new Vector3(size, size, size);
        activeScenario = aScenario;
    }

    void Update()
    {
        if (m_visualDinamico != null)
        {
            // m_isPaused makes Pause and Play run once per change rather than every frame.
            if (CJuego.s_mainLoopUpdateCurrent != OriginalGame.s_mainLoopUpdateIndex)
            {
                if (!m_isPaused)
                {
                    m_isPaused = true;
                    GetComponent<ParticleSystem>().Pause();
                }
                return;
            }
            else if (m_isPaused)
            {
                m_isPaused = false;
                GetComponent<ParticleSystem>().Play();
            }


            bool b = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != activeScenario;
            if (b)
            {
                GetComponent<DistortionEffect>().enabled = false;
            }
            else if(! GetComponent<DistortionEffect>().enabled)
            {
                GetComponent<DistortionEffect>().enabled = true;
            }



            CVisualDinamico distortionVD = m_visualDinamico.GetVisualDinamico();
            if (distortionVD != null)
            {
                TVector3 pos = distortionVD.GetPos();
                // Game coordinates have z up, so y and z are swapped to match Unity's y-up axes
                // before scaling.
                Vector3 newUnityPos = new Vector3(pos.x, pos.z, pos.y);
                if (newUnityPos != m_lastUnityPos)
                {
                    newUnityPos *= OriginalGame.Instance().m_worldScale;
                    transform.localPosition = newUnityPos; 
                }
            }
        }
    }
}
