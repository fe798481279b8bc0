/*
 * Forwards calls from the game to the HUD's bottom-right and top-right panels through one shared
 * instance. Most methods pass their arguments straight on. The additionals methods send each call
 * to whichever of the two panels is assigned, bottom first. Turning on the parachute radio panel
 * is deferred: a request sets a static flag and resets a timer, and Update turns the panel on once
 * more than two seconds have built up.
 */
using UnityEngine;
using Newtonsoft.Json;
using Tayx.Graphy;
using System;

public class HUD_GameToUnity : MonoBehaviour
{
	public HUD_BottomRightPanel m_bottomRightPanel;
	public HUD_TopRightPanel m_topRightPanel;

	public GameObject cameraButton;


	/// <summary>
	/// Static, so the request and its timer outlive the instance that made them.
	/// EnableParachuteRadioPanel sets them and Update consumes them.
	/// </summary>
	private static bool bRequestEnableParachutePanel;
	private static float parachuteTimer;

	private static HUD_GameToUnity s_instance = null;

	private void Awake()
	{
		// Unity's bool conversion treats a destroyed instance as absent, so a new one can take its
		// place. A second live one removes only this component, not its GameObject.
		if (!s_instance)
		{
			s_instance = this;			
		}
		else
		{
			Destroy(this);			
		}
	}

	void Update()
	{
		if (bRequestEnableParachutePanel)
		{
			parachuteTimer += Time.deltaTime;
			// Time.deltaTime adds up from the request, so it fires on the first frame past two
			// seconds, roughly 120 frames at 60 fps.
			if (parachuteTimer > 2f)
			{
				EnableParachuteRadioPanelCore();
				bRequestEnableParachutePanel = false;
			}
		}
	}

	public static bool HasInstance()
	{
		if (s_instance != null)
		{
			return true;
		}
		return false;
	}

    public static HUD_GameToUnity Instance()
	{
		return s_instance;
	}

	public void onCameraButtonPressed()
	{
		Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
	}

    /// <summary>
    /// Only opens: when the notebook screen is already active in the hierarchy, nothing happens.
    /// After opening, it switches to the objective page.
    /// </summary>
    public void ToggleNoteBook() {
        if (!GameUIManager.FetchNotebookScreen().gameObject.activeInHierarchy) {
            GameToUnity.OpenNotebook(false);
            NotebookManager.Instance.SwitchCategory(NotebookManager.Instance.objectivePage);
        }
    }

    public void OnSelectCharacter()
    {
        // Each link in the chain is checked before binoculars are cleared, but the bottom panel's
        // items are cleared either way.
        if (Globals.g_pJuego.GetGestorVentanasVisor() != null && Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica() != null)
        {
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().ClearBinoculars();
        }

        m_bottomRightPanel.ClearAllItems();
    }
        
	public void SetItem( IdElem.Val _IdElem, bool isActiveFlag, bool isHighlighted, bool isLocked, int _iSec, int _iNum, bool _bNumRojo)
	{
		m_bottomRightPanel.SetItem(_IdElem, isActiveFlag, isHighlighted, isLocked);
	}

	public void SetTriBarras(IdElem.Val _IdElem, bool _bDisponible, bool _bGrupoPrincipalInterfazActivo, bool _bDisponibleOxigeno, bool _bDisponibleEsfuerzo, bool _bDisponibleResistencia, int _iPorcentajeOxigeno, int _iPorcentajeEsfuerzo, int _iPorcentajeResistencia, int _iPesoOxigeno, int _iPesoEsfuerzo, int _iPesoResistencia)
	{
		m_bottomRightPanel.SetEnergyBars(_IdElem, _bDisponible, _bGrupoPrincipalInterfazActivo, _bDisponibleOxigeno, _bDisponibleEsfuerzo, _bDisponibleResistencia, _iPorcentajeOxigeno, _iPorcentajeEsfuerzo, _iPorcentajeResistencia, _iPesoOxigeno, _iPesoEsfuerzo, _iPesoResistencia);
	}

	public void SetupObjectiveTooltip(string objective)
	{
		m_topRightPanel.ObjectivePathTooltip(objective);
	}

	public void SetEyeUnPressed ()
	{
		m_topRightPanel.SetEyeUnPressed ();
	}

	public void SetEyePressed ()
	{
		m_topRightPanel.SetEyePressed ();
	}

	public void OnStartUpdateItemsAndControls()
	{
		m_bottomRightPanel.OnStartUpdateItemsAndControls();
	}

	public void OnEndUpdateItemsAndControls()
	{
		m_bottomRightPanel.OnEndUpdateItemsAndControls();
	}

	private void EnableParachuteRadioPanelCore ()
	{
		// Skipped when ID_COMANDO is among the valid heads. Otherwise the bottom additionals panel
		// is enabled and the parachute radio element is enabled on both panels.
		if (!HUD_CharacterSelect.Instance ().m_validHeads.Contains (IdAliado.Val.ID_COMANDO)) {
			Debug.Log ("[GAME] Enable parachute Additional HUD!!!");
			m_bottomRightPanel.EnableAdditionalsPanel (true);
			enableAdditional (IdElem.Val.ELEM_RADIO_PARACAIDAS, true);
		} else {
			Debug.Log ("[GAME] Skip parachute HUD activation --> Green berret founds");
		}
	}

	public void EnableParachuteRadioPanel ()
	{
		// Only schedules the panel. A second call before it fires resets the timer to zero and
		// pushes the activation back another two seconds. With no bottom panel, no request is
		// made.
		if( null != m_bottomRightPanel )
		{
			bRequestEnableParachutePanel = true;
			parachuteTimer = 0f;
		}
	}

	public void enableAdditionalsPanel (bool aState)
	{
		if (null != m_bottomRightPanel) {
			m_bottomRightPanel.EnableAdditionalsPanel (aState);
		}	

		if (null != m_topRightPanel) {
			m_topRightPanel.EnableAdditionalsPanel (aState);
		}		
	}

	public void addAdditional (IdElem.Val aUiElementId)
	{
		if (null != m_bottomRightPanel) {
			m_bottomRightPanel.addAdditional (aUiElementId);
		}	

		if (null != m_topRightPanel) {
			m_topRightPanel.addAdditional (aUiElementId);
		}			
	}

	public void enableAdditional (IdElem.Val aUiElementId, bool aSetting)
	{
		if (null != m_bottomRightPanel) {
			m_bottomRightPanel.enableAdditional (aUiElementId, aSetting);
		}	

		if (null != m_topRightPanel) {
			m_topRightPanel.enableAdditional (aUiElementId, aSetting);
		}			
	}

	public void lockAdditional (IdElem.Val aUiElementId, bool aSetting)
	{
		if (null != m_bottomRightPanel) {
			m_bottomRightPanel.lockAdditional (aUiElementId, aSetting);
		}	

		if (null != m_topRightPanel) {
			m_topRightPanel.lockAdditional (aUiElementId, aSetting);
		}				
	}

	public bool inParachuteMode() 
	{
        // With no console interaction handler, parachute mode reads as off.
        if ( ConsoleInteractionHandler.Instance == null)
        {
            return false;
        }
        else
        {
            return ConsoleInteractionHandler.Instance.parachuteMode;
        }
    }
}
