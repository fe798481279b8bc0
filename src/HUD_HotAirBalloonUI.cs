/*
 * Switches the balloon control buttons for the vehicle the selected creature is in. Take-off and
 * exit are shown while the balloon state is E_GA_INACTIVO, and move and land are shown otherwise.
 * OnEnable reads the vehicle and casts its special info to TInfoGloboAerostatico, and Update
 * toggles the buttons only when the grounded state changes. While airborne, the land button
 * follows EsPosibleBajar for the current position and sector. The panel deactivates itself once
 * the creature is no longer in a vehicle.
 */
using UnityEngine;

public class HUD_HotAirBalloonUI : MonoBehaviour
{
    [SerializeField] private GameObject moveButton;
    [SerializeField] private GameObject takeOffButton;
    [SerializeField] private GameObject landButton;
    [SerializeField] private GameObject exitButton;

    CBicho pHab;
    TInfoGloboAerostatico infoGlobo;
    CComporGloboAerostatico pComporGlobo;

    bool grounded;


    void OnEnable()
	{
        // This is read on every enable, so reopening the panel picks up the current vehicle.
        pHab = MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta();
        infoGlobo = (TInfoGloboAerostatico)pHab.GetInfoEspecial();
        grounded = infoGlobo.EstadoInterno == TEstadoInternoGloboAerostatico.E_GA_INACTIVO;
        ToggleUIState();
    }

    void ToggleUIState()
    {
        moveButton.SetActive(!grounded);
        landButton.SetActive(!grounded);
        takeOffButton.SetActive(grounded);
        exitButton.SetActive(grounded);
    }

	private void Update()
	{
        if (infoGlobo != null) 
        {
            bool lWasGrounded = grounded;
            grounded = infoGlobo.EstadoInterno == TEstadoInternoGloboAerostatico.E_GA_INACTIVO;

            if (lWasGrounded != grounded) 
            {
                ToggleUIState();
            }

            if (!grounded) 
            {
                // The behaviour object is fetched the first time it is needed and kept in
                // pComporGlobo.
                if (pComporGlobo == null)
                    pComporGlobo = (CComporGloboAerostatico)pHab.GetCompor();
                if (pComporGlobo != null)
                {
                    bool willShowLand = pComporGlobo.EsPosibleBajar(pHab.GetPos(), pHab.GetSector());

                    if (landButton.activeSelf != willShowLand) 
                    {
                        landButton.SetActive(willShowLand);
                    }
                }
            }
        }

        if (MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta() == null) 
        {
            // Deactivating stops Update until the panel is enabled again, and OnEnable then reads
            // the new vehicle.
            gameObject.SetActive(false);
        }
	}
}
