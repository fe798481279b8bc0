using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the medal only while its scenario is the selected world, and animates it only in game
/// mode.
/// </summary>
public class ShowHideMedal : MonoBehaviour
{
    // Referencia al objeto que representa la medalla, es un hijo de este objeto.
    GameObject visuals;

    // Referencia a los datos del escenario que representará la medalla.
    LevelData.BreadCrumb m_crumb;

    // Referencia al controlador de animación de la medalla.
    [SerializeField]
    Animator medalAnimator;

    /// <summary>
    /// Requires at least one child; child 0 is the medal that gets shown or hidden.
    /// </summary>
    void Start()
    {
        // Referencia a la medalla (hijo)
        visuals = gameObject.transform.GetChild(0).gameObject;
    }

    // Para establecer los datos del escenario asociado a esta medalla.
    public void SetBreadcrumb(LevelData.BreadCrumb aCrumb)
    {
        m_crumb = aCrumb;
    }

    // Estado de visibilidad de la medalla. En relación con si es el mundo actual o no.
    void Update()
    {
        // Si tenemos acceso a algún mundo del visor, mostramos la medalla si es del mundo activo.
        if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado() != null)
        {
            // Without a breadcrumb the medal is compared against scenario 0.
            int iCrumId = (m_crumb != null) ? m_crumb.m_scenarioID : 0;
            bool visibleActual = (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == iCrumId);
            // SetActive only on a change of state.
            if ( visuals.activeSelf != visibleActual )
                visuals.SetActive( visibleActual );
        }

        // Activamos o desactivamos la animación de la medalla de acuerdo al estado del juego.
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
            medalAnimator.enabled = false;
        else
            if( ! medalAnimator.enabled )
                medalAnimator.enabled = true;
    }
}
