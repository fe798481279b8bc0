using UnityEngine;

public class Cheats : MonoBehaviour
{
    public static void breakpoint()
    {
    }

    public GameObject debugFpsObject;

    private bool m_fpsAndCheatsEnabled = false;
    private float m_triggerHoldTime = 0.0f;
    private float m_holdTriggersForTime = 1.0f;



    // Start is called before the first frame update
    void Start()
    {
        // This applies only to development builds. It sets both _Bestia flags, shows the FPS
        // object and caps the frame rate at 30.
        if (CommonPersistent.isDevelopment)
        {
            Debug.Log("*********************** CHEAT ENABLED ***********************");

            //Enable FPS Meter
            m_fpsAndCheatsEnabled = true;
            Globals.g_pGestorAplicacion.SetIsInvulnerable_Bestia(true);
            Globals.g_pGestorAplicacion.SetIsInvisiblePorAlemanes_Bestia(true);

            debugFpsObject.SetActive(true);
            Application.targetFrameRate = 30;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
