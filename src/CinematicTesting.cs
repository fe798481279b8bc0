/*
 * Pressing L starts the briefing named by cinematicFileName with ".BRI" appended, asking for game
 * mode afterwards.
 */
using UnityEngine;

public class CinematicTesting : MonoBehaviour
{
    public string cinematicFileName;

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.L))
        {
            {
                Globals.g_pGestorAplicacion.EjecutaPeticionBriefing( cinematicFileName + ".BRI", CGestorAplicacion.TModo.MODO_JUEGO, false);
            }
        }
    }
}
