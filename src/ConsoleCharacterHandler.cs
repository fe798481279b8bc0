/*
 * Tracks which slot on the console character wheel is selected, and picks a default character when
 * this HUD starts or is re-enabled in game mode. Slots run from 0 to allyCount, with index
 * allyCount used for the multi-select entry, and next/prev wrap over that range. Start copies the
 * ally count and list from HUD_CharacterSelect, initialises both wheels, then runs the OnEnable
 * logic. That logic starts SelectDefaultCharacter, which waits for the game and game mode and then
 * selects a multi-select, the active sub-interface or the mission's default character. Instance is
 * overwritten by each Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConsoleCharacterHandler : MonoBehaviour {

    /// <summary>
    /// A wheel slot index, not an ally id.
    /// </summary>
    private int currentSelectedCharacterId=0;
    public IdAliado.Val lastCharacterBeforeAlly;
    public GameObject[] characterSlots;
    public HUD_CharacterWheelHandler expandedWheel;
    public HUD_CharacterWheelBottom dockedWheel;
    public int allyCount;
    public List<IdAliado.Val> alliesForMission=new List<IdAliado.Val>();

    /// <summary>
    /// Maps a mission name to the ally selected by default; SelectDefaultCharacter indexes it
    /// directly, so the current mission name must be a key here.
    /// </summary>
    private Dictionary<string, IdAliado.Val> defaultCharacterLevels = new Dictionary<string, IdAliado.Val>
    {
        { "TU01", IdAliado.Val.ID_ARTIFICIERO},
        { "TU02", IdAliado.Val.ID_COMANDO},
        { "TU03", IdAliado.Val.ID_COMANDO},
        { "TU04", IdAliado.Val.ID_COMANDO},
        { "TU05", IdAliado.Val.ID_COMANDO},
        { "PA", IdAliado.Val.ID_COMANDO},
        { "TK", IdAliado.Val.ID_ARTIFICIERO},
        { "CZ", IdAliado.Val.ID_COMANDO},
        { "BU", IdAliado.Val.ID_COMANDO},
        { "IS", IdAliado.Val.ID_LANCHERO},
        { "KW", IdAliado.Val.ID_COMANDO },
        { "RY", IdAliado.Val.ID_RATERO},
        { "SH", IdAliado.Val.ID_COMANDO },
        { "HL", IdAliado.Val.ID_LANCHERO },
        { "PT", IdAliado.Val.ID_COMANDO },
        { "SB", IdAliado.Val.ID_LANCHERO },
        { "SB_NOCTURNA", IdAliado.Val.ID_RATERO },
        { "ECL", IdAliado.Val.ID_LANCHERO },
        { "TU01A", IdAliado.Val.ID_RATERO },
        { "TU01J", IdAliado.Val.ID_ARTIFICIERO },
        { "ITK", IdAliado.Val.ID_COMANDO }
};

    


    public static ConsoleCharacterHandler Instance { get; private set; }
    public int GetCurrentCharacterId() {
        return currentSelectedCharacterId;
    }

    public void SetCurrentCharacterId(int slotId, bool fromMultiSelect = false) {
        Debug.Log("[SetCurrentCharacterId] --> " + slotId);

        // A direct selection, not one coming from multi-select, first clears and closes any open
        // multi-select.
        if (!fromMultiSelect && ConsoleInteractionHandler.Instance.multiSelect.isActive) {
            ConsoleInteractionHandler.Instance.multiSelect.ClearAllySelection();
            ConsoleInteractionHandler.Instance.multiSelect.CloseMultiSelect();
        }

        // The render cameras are shuffled for the new slot's ally before the index is stored, and
        // the docked wheel heads are refreshed afterwards.
        HUD_CharacterSelect.Instance().ShuffleSmallRenderCameras( GetAliadoIDForSlot( slotId));
        currentSelectedCharacterId = slotId;
        dockedWheel.UpdateHeads();
    }

    public int GetNextCharacterId() {
        // Wraps over allyCount + 1 positions: with allyCount 3, next from 3 gives 0 and prev from
        // 0 gives 3.
        if (currentSelectedCharacterId + 1 > allyCount) {
            return 0;
        }
        else {
            return currentSelectedCharacterId + 1;
        }
    }

    public int GetPrevCharacterId() {
        if (currentSelectedCharacterId - 1 < 0) {
            return allyCount;
        }
        else {
            return currentSelectedCharacterId - 1;
        }
    }

    public IdAliado.Val GetAliadoIDForSlot(int slotID) {
        return characterSlots[slotID].GetComponent<HUD_CharacterSlot>().GetAliadoID();
    }
    /// <summary>
    /// Only slots 0 to allyCount - 1 are searched; an unmatched id falls back to slot 0, the same
    /// result as a match in the first slot.
    /// </summary>
    public int GetSlotIdForAliadoId(IdAliado.Val aliadoId)
    {
        for (int i = 0; i < allyCount; i++)
        {
            if ( characterSlots[i].GetComponent<HUD_CharacterSlot>().GetAliadoID() == aliadoId)
            {
                return i;
            }
        }
        return 0;
    }

    void Awake () {
        Instance = this;
    }

    private void Start() {
        allyCount = HUD_CharacterSelect.Instance().allyCount;
        alliesForMission = HUD_CharacterSelect.Instance().getCharacterList();
        expandedWheel.allyCount = allyCount;
        expandedWheel.Init();

        dockedWheel.Init();
        hasStarted = true;
        // Called by hand because the engine's first OnEnable ran before Start, while hasStarted
        // was still false, and returned early.
        OnEnable();
    }

    // The HUD made during play (a swap, GameUIManager.SetHUDInstance) is enabled inside Instantiate, before
    // its Start and the swap's deselection: its first default selection waits for Start, the wheels set.
    bool hasStarted;
    void OnEnable()
    {
        if (!hasStarted) return;
        // No default selection is made while the selected character is of type TPB_CHUSMA.
        if(MiscConsolas.Pri_GetBichoSeleccionado() != null && MiscConsolas.Pri_GetBichoSeleccionado().GetTipoBicho() == TipoBicho.TPB_CHUSMA)
        {
            return;
        }
        StartCoroutine(SelectDefaultCharacter());
    }

    public void ShowMultiSelectForAllySelection()
    {
        SetCurrentCharacterId(allyCount);
    }

    public IEnumerator SelectDefaultCharacter()
    {
        yield return new WaitUntil(() => Globals.g_pJuego != null);
        yield return new WaitUntil(() => Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO);

        if (Globals.g_pJuego.GetSupraInterfaz() != null) {
            // The exact type is compared, so only a CSubInterfazMultiple itself triggers the
            // multi-select path.
            if (MiscConsolas.Pri_GetSubInterfazSeleccionado() != null && MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() == typeof(CSubInterfazMultiple)){
                ShowMultiSelectForAllySelection();
                yield break;
            }
            if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null) {
                CSubInterfaz subInterfaz2 = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
                GameToUnity.SelectCharacter(IdAliado.GetIdAliadoPorBicho(subInterfaz2.GetBicho()), subInterfaz2.GetBicho());
                // The slot is looked up from the sub-interface id, which is compared against each
                // slot's ally id.
                SetCurrentCharacterId(GetSlotIdForAliadoId(subInterfaz2.GetId()));
                SelectCharacter();
                Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(MiscConsolas.Pri_GetBichoSeleccionado(), true);
                yield break;
            }

            LinkedList<CSubInterfaz> subInterfaces = Globals.g_pJuego.GetSupraInterfaz().GetListaSubInterfaces().m_list;
            CSubInterfaz subInterfaz = null;
            foreach(CSubInterfaz cSubInterfaz in subInterfaces) {
                // If several sub-interfaces match, the loop keeps the last one; the dictionary
                // lookup is repeated for each element.
                if(cSubInterfaz.GetId() == defaultCharacterLevels[Globals.g_pJuego.GetNomMisionActualString()]) {
                    subInterfaz = cSubInterfaz;
                }
            }
            if(subInterfaz != null) {
                // Other sub-interfaces are deselected before the default one is activated.
                Globals.g_pJuego.GetSupraInterfaz().DeseleccionaSubInterfaces();
                Globals.g_pJuego.GetSupraInterfaz().ActivaSubInterfaz(subInterfaz);
            }

            // Without a matching sub-interface there is no default character to select.
            if (subInterfaz == null) {
                yield break;
            }
            GameToUnity.SelectCharacter(IdAliado.GetIdAliadoPorBicho(subInterfaz.GetBicho()), subInterfaz.GetBicho());
            SetCurrentCharacterId(GetSlotIdForAliadoId(subInterfaz.GetId()));
            SelectCharacter();

            if (MapManager.consoleTU01Workaround) // Workaround for TU01, he doesnt rotate the camera after all finishes loading, so we turn camera to the right and then back
            {
                TAngulo angulo = new TAngulo();

                angulo.SetGrados(120);

                MiscConsolas.Pri_GetBichoSeleccionado().SetAngulo(angulo);

                StartCoroutine(DelaySetPunch());
            }
        }
    }

    /// <summary>
    /// Waits one second and then until game mode is active, sends the JVK_BOTON_ATONTAR key, and
    /// rebinds the Q weapon hotkey for the action panel's current character.
    /// </summary>
    IEnumerator DelaySetPunch()
    {
        yield return new WaitForSeconds(1);

        while (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
        {
            yield return null;
        }

        UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_ATONTAR);

        HUD_ActionPanelMulti.Instance().HotkeySetThingie(
            HUD_ActionPanelMulti.Instance().m_activeWeaponList,
            ref HUD_ActionPanelMulti.Instance().characterItemDictionary.selectedItems[HUD_ActionPanelMulti.Instance().cCharacter].weaponSelectedItem,
            ref HUD_ActionPanelMulti.Instance().m_WeaponButton,
            KeyCode.Q
            );
    }

    public void SelectCharacter() {
        // Selection is applied by invoking the slot button's onClick, so the same handlers run as
        // for a real click.
        characterSlots[currentSelectedCharacterId].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    public void StartGroupSelect() {
        ConsoleInteractionHandler.Instance.multiSelect.InitMultiSelect();
    }
}
