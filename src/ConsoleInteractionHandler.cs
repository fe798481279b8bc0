/*
 * Turns gamepad input into world interaction for the selected character. Each frame Update runs
 * one handler chosen from flags and the application mode: load/save, view cone, parachute, peeking
 * through a transfer, action (aim) mode, or the default context scan. The scan (GetBichosInRadius)
 * collects nearby CBicho, valla and fachada entries, sorts them by distance and picks one.
 * CheckContext, CheckFencesContext and CheckWallsContext then turn table-driven TInfoUsable
 * entries into options shown by OpenActionOverlay, and TriggerContextual sends the chosen one as a
 * TOrdenUsuario. The overlay flags, currentBichoOfInterest, nextBichoID and actionCursor are
 * shared by all these paths, and Awake publishes the first instance as Instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConsoleInteractionHandler : MonoBehaviour
{
    /// <summary>
    /// Signature for listeners of OnCharacterChange; it takes no arguments, so handlers read the
    /// new character from this component's public fields.
    /// </summary>
    public delegate void OnCharacterChanged();
    public event OnCharacterChanged OnCharacterChange;

    /// <summary>
    /// Set only by the first instance to run Awake; later instances leave it unchanged, so other
    /// components always reach that first one.
    /// </summary>
    public static ConsoleInteractionHandler Instance { get; private set; }
    /// <summary>
    /// Raises OnCharacterChange for every handler registered at the time of the call.
    /// </summary>
    public void TriggerCharacterChange()
    {
        OnCharacterChange();
    }

    [Header("UI Stuff")]
    [SerializeField] GameObject overWatchPanel;
    [SerializeField] GameObject overWatchOnIcon;
    [SerializeField] GameObject overWatchOffIcon;
    /// <summary>
    /// Container of the action menu. Its children at index 0 and 1 are fixed: GetBichosInRadius
    /// hides child 0 when nothing is chosen and shows child 1 when there is more than one
    /// candidate. Every child from index 2 on is a spawned menu item, which is why
    /// ClearActionOverlay and CloseActionOverlay start counting at 2.
    /// </summary>
    [SerializeField] RectTransform actionOverlay;
    [SerializeField] TextMeshProUGUI actionTitle;
    [SerializeField] GameObject actionMenuItemPrefab;
    public GameObject bottomItemPanel;
    [SerializeField] GameObject swimmingPrompt;
    [SerializeField] GameObject drivingPanel;
    public GameObject activatorPrompt;
    [SerializeField] Canvas aCanvas;
    TextInfo textInfo;
    [SerializeField] GameObject showAimPrompt;
    [SerializeField] GameObject showTankAimPrompt;
    [SerializeField] UnityEngine.UI.VerticalLayoutGroup interactionParentLayout;

    /// <summary>
    /// Filled in Start from drivingPanel's children in order. Update toggles slots 0 to 3 one by
    /// one; slot 2 is the one left visible for both driver and passenger.
    /// </summary>
    GameObject[] drivingPanelItems = new GameObject[4];
    /// <summary>
    /// Used to lift the overlay above its anchor point. The list overload adds actionMenuItemHeight
    /// * (count + 0.5): with three entries that is 32 * 3.5 = 112 canvas units above the projected
    /// position. The single-entry overload always adds half a height.
    /// </summary>
    private float actionMenuItemHeight = 32;
    /// <summary>
    /// Set in Start, OnEnable and when the vehicle type changes. It makes Update run the refresh
    /// block on the very next frame instead of waiting for the 15-frame tick. It is cleared only
    /// after the driving panel was already active, so a forced refresh takes two passes.
    /// </summary>
    private bool forceRefreshDrivingButtons;
    /// <summary>
    /// Set by the single-entry OpenActionOverlay and cleared by CloseActionOverlay. While it is
    /// set, an empty scan in GetBichosInRadius does not close the overlay, and a second
    /// single-entry request is refused unless its verb is V_TIRA_MUERTO_A_POS.
    /// </summary>
    private bool overrideOverlay;
    /// <summary>
    /// True from an OpenActionOverlay call until CloseActionOverlay. The list overload treats a
    /// call made while this is true as a request to close. CheckFencesContext and CheckWallsContext
    /// return at once while it is set.
    /// </summary>
    private bool overlayActive;

    /// <summary>
    /// World-space (Unity) aim point moved by the sticks and handed to consoleCursor. HandleCursor
    /// and SetActionMode reset it near the character, and ResetActionCursor snaps it back five
    /// seconds after action mode ends.
    /// </summary>
    private Vector3 actionCursor;
    /// <summary>
    /// Screen-space cursor, in pixels, used only while looking through a transfer. HandleActionMode
    /// recentres it when it is (0,0) or beyond both screen edges.
    /// </summary>
    private Vector2 windowCursor;

    [Header("Cursor Stuff")]
    [SerializeField] ConsoleCursor consoleCursor;
    /// <summary>
    /// True while the cursor is locked onto a target (context candidate, vehicle target or weapon
    /// target) rather than moved freely.
    /// </summary>
    private bool isHighlightingBicho;
    /// <summary>
    /// Candidate the cursor is currently highlighting. CheckContext returns early when asked about
    /// this same bicho, so one target does not reopen the overlay on every scan.
    /// </summary>
    private CBicho currentBichoOfInterest;
    /// <summary>
    /// Index into the sorted cBichos that the default scan case prefers; -1 means no preference.
    /// Update advances it with the right stick button, wrapping to 0 after the last candidate.
    /// </summary>
    private int nextBichoID = 0;

    private Camera mainCam;

    [Header("Multi Action Buttons")]
    [SerializeField] HUD_MultiActionButton[] actionButtons;
    [SerializeField] HUD_ControllerButtonToMultiAction[] consoleActionButtons;


    /// <summary>
    /// Backing field for currentSelection; assign through the property so the console button
    /// highlights get reset.
    /// </summary>
    private HUD_MultiActionButton _currentSelection;

    [Header("Object Access")]
    [SerializeField] GameObject inventoryIcon;

    /// <summary>
    /// NUM_TIPOS stands for "no vehicle seen yet". Update compares the stored value with the
    /// current vehicle type to notice a switch and force a driving panel refresh.
    /// </summary>
    CHabitaculo.TType m_vehicleType = CHabitaculo.TType.NUM_TIPOS;

    [Header("Character Info")]
    public IdAliado.Val currentCharacterId;
    public CBicho currentCharacterBicho;
    public ConsoleMovement.MovementState currentState;
    public List<CBicho> bichosInRange = new List<CBicho>();

    public IdElem.Val currentWeapon;
    int currentBichoId;

    public bool isUsingMineDetector = false;

    /// <summary>
    /// Scan buffers refilled at the start of every GetBichosInRadius call. Update also reads
    /// cBichos afterwards to cycle the highlighted candidate.
    /// </summary>
    private FastList<CBicho> cBichos = new();
    private FastList<TVallaInteresante> vallas = new();
    private FastList<TFachadaInteresante> fachadas = new();

    /// <summary>
    /// Comparers are kept as fields and get their playerObject set just before each Sort, so one
    /// instance serves every scan.
    /// </summary>
    BichoCompare m_bichoCompare = new BichoCompare();
    BichoCompare2 m_bichoCompare2 = new BichoCompare2();
    VallaCompare m_vallaCompare = new VallaCompare();
    FachadaCompare m_fachadaCompare = new FachadaCompare();

    /// <summary>
    /// Shared result lists for CheckContext, cleared at its start. Entries at the same index
    /// describe the same option. overrideOrdens is keyed by that index, for options that must send
    /// a prepared order.
    /// </summary>
    List<TInfoUsable> possibleActions = new List<TInfoUsable>();
    List<string> actionNames = new List<string>();
    List<TInfoBichoInteresante> infoBichos = new List<TInfoBichoInteresante>();
    Dictionary<int, TOrdenUsuario> overrideOrdens = new Dictionary<int, TOrdenUsuario>();

    /// <summary>
    /// Virtual keys of the items in the first three action buttons, refreshed by
    /// CheckSelectedObjectActions. Slot 0 decides the attack-style options; slot 2 decides the tool
    /// options and gates the tool verbs in CheckContext.
    /// </summary>
    int[] currentItems = new int[3] { 255, 255, 255 };

    public bool parachuteMode;
    public bool viewconeMode;
    public bool loadSaveMode = false;
    public bool actionMode = false;
    /// <summary>
    /// Remembers that the right trigger is held in vehicle aiming, so each pull sends just one
    /// click pair.
    /// </summary>
    bool tankShootDown;
    /// <summary>
    /// Set once the player moves the stick while the vehicle cursor is snapped to a target; it
    /// stops further snapping until Update leaves action mode.
    /// </summary>
    bool tankFreeAim = false;

    /// <summary>
    /// Weapon targets rebuilt by FindTargets. The two pointer lists receive the raw world query;
    /// m_ListaTargets holds the filtered, sorted TTarget entries that CalcNextTarget and
    /// CalcPreviousTarget walk.
    /// </summary>
    CLinkedList<TTarget> m_ListaTargets = new CLinkedList<TTarget>();
    CLinkedListPtr<CBicho> m_ListaBichosTargets = new CLinkedListPtr<CBicho>();
    CLinkedListPtr<CDummy> m_ListaDummysTargets = new CLinkedListPtr<CDummy>();
    /// <summary>
    /// Controls the no-target fallback in HandleActionMode, which alternates between a one-off scan
    /// of the enemy side and placing the cursor straight ahead at weapon range.
    /// </summary>
    bool hasRotated = true;
    /// <summary>
    /// Target the weapon cursor is locked on; null when aiming freely. CalcNextTarget and
    /// CalcPreviousTarget dereference it, so they need it set.
    /// </summary>
    TTarget currentTarget;

    public bool helpScreenMode;

    #region Console Game Functions

    [Header("Console Game Functions")]
    public ConsoleMultiSelect multiSelect;
    public ConsoleParachuteMode consoleParachuteMode;
    public ConsoleViewConeMode consoleViewConeMode;
    public ConsoleLoadSaveMode consoleLoadSaveMode;
    public ConsoleUniform consoleUniform;
    public ConsolePeekingMode consolePeekingMode;
    public HUD_ActivatorWheel activatorWheel;
    CanvasGroup activatorPromptCG;

    /// <summary>
    /// Latched when the left trigger passes the press threshold in load/save mode; the save only
    /// happens on the release that follows.
    /// </summary>
    bool saveAxis = false;
    /// <summary>
    /// Seconds left before holding A opens the activator wheel; reset to 0.5 whenever the wheel
    /// opens or A is released over the prompt.
    /// </summary>
    float activatorTime = 0.5f;

    public GameObject notebookOverlay;
    /// <summary>
    /// Order sent when the player confirms passing through while peeking; null when no such action
    /// exists.
    /// </summary>
    TOrdenUsuario goThroughOrder;
    /// <summary>
    /// Optional second order built while peeking through a ventana that has a pEscala; sent with Y.
    /// </summary>
    TOrdenUsuario peekPickup;
    public System.Object receivingHoldFrom;

    /// <summary>
    /// One bit per activator slot: the current frame's active states and the previous frame's copy.
    /// Comparing the two finds slots that just became active.
    /// </summary>
    BitArray lastActivatorValues = new BitArray(7);
    BitArray activatorValues = new BitArray(7);
    // Slot of the decoy-off activator (m_activators[6]); it shares the wheel slot of decoy-on (5).
    const int ELEM_CARGADOR = 6;

    /// <summary>
    /// currentCamPos is the last map camera position seen, and currentBPos is the world anchor of
    /// the open overlay. CloseOverlayIfCameraMoved uses both to re-project the overlay when the
    /// camera moves.
    /// </summary>
    Vector3 currentCamPos;
    Vector3 currentBPos;
    #endregion

    /// <summary>
    /// The first instance wins the Instance slot; the world cursor is hidden from the first frame.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
            Instance = this;

        Globals.g_pGestorAplicacion.ShowCursorDeMundo(false);
    }

    public bool isOverlayActive()
    {
        return overlayActive;
    }

    /// <summary>
    /// Assigning clears the highlight on every console action button; the caller must re-highlight
    /// the one it wants, as Start does for index 0.
    /// </summary>
    public HUD_MultiActionButton currentSelection
    {
        get { return _currentSelection; }
        set
        {
            _currentSelection = value;
            for (int i = 0; i < consoleActionButtons.Length; ++i)
            {
                consoleActionButtons[i].ToggleHighlight(false);
            }
        }
    }

    /// <summary>
    /// The overlay starts at scale zero, so it stays invisible until an open tween scales it up.
    /// actionButtons and drivingPanel must be assigned before this runs.
    /// </summary>
    void Start()
    {
        forceRefreshDrivingButtons = true;
        actionOverlay.transform.localScale = Vector3.zero;

        mainCam = Camera.main;
        currentSelection = actionButtons[0];
        if (consoleActionButtons.Length > 0)
            consoleActionButtons[0].ToggleHighlight(true);

        activatorPrompt.SetActive(false);
        activatorPromptCG = activatorPrompt.GetComponent<CanvasGroup>();

        Globals.g_pGestorAplicacion.ShowCursorDeMundo(false);
        textInfo = CultureInfo.CurrentCulture.TextInfo;

        for(int i = 0; i < drivingPanel.transform.childCount; ++i)
        {
            drivingPanelItems[i] = drivingPanel.transform.GetChild(i).gameObject;
        }
    }

    /// <summary>
    /// Re-enabling the component forces the driving panel to rebuild on the next refresh.
    /// </summary>
    void OnEnable()
    {
        forceRefreshDrivingButtons = true;
    }

    public bool swimmingPanelActive()
    {
        return swimmingPrompt.activeSelf;
    }

    public bool drivingPanelActive()
    {
        return drivingPanel.activeSelf;
    }

    /// <summary>
    /// Update hides the bottom panel by scaling it to zero rather than deactivating it, so scale is
    /// what shows whether it is hidden.
    /// </summary>
    public bool bottomPanelHidden()
    {
        return bottomItemPanel.transform.localScale == Vector3.zero;
    }

    /// <summary>
    /// Update activates child 0 of the swimming prompt while FST_NADANDO and deactivates it while
    /// FST_BUCEANDO, so this is true only while swimming at the surface.
    /// </summary>
    public bool canDive()
    {
        return swimmingPrompt.activeSelf && swimmingPrompt.transform.GetChild(0).gameObject.activeSelf;
    }

    public ConsoleCursor GetConsoleCursor()
    {
        return consoleCursor;
    }

    /// <summary>
    /// Context scan called from Update's refresh tick. The radius is in game units and depends on
    /// the character's state. It runs only when currentState is Idle or Moving and the character is
    /// not dead, carrying or entering a vehicle. The result is either CheckContext on a chosen
    /// bicho, or, when none is chosen, the nearest valla and then the nearest fachada.
    /// </summary>
    public void GetBichosInRadius(CBicho playerObject, float radiusInOriginalGameUnits)
    {
        if (playerObject == null)
            return;
        if ((ConsoleInteractionHandler.Instance.currentState != ConsoleMovement.MovementState.Idle
            && ConsoleInteractionHandler.Instance.currentState != ConsoleMovement.MovementState.Moving) ||
            (playerObject.EstaMuertoOMuriendo() || playerObject.GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO ||
            playerObject.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO))
            return;


        UnityToGame.GetUnityPos(playerObject);

        // Candidates come from three sources: objects within the radius, ladders (500 passed along
        // with the radius), and exceptional objects within 5 units.
        cBichos.Clear_NoWipe();
        vallas.Clear_NoWipe();
        fachadas.Clear_NoWipe();
        UnityToGame.AddOriginalGameObjectsToList(cBichos, vallas, fachadas, playerObject, radiusInOriginalGameUnits);
        UnityToGame.GetLaddersNearby(cBichos, playerObject, 500, radiusInOriginalGameUnits);
        UnityToGame.FindExceptionalObjects(cBichos, playerObject, 5f);
        // Lists are sorted nearest-first only when they hold more than two entries; with exactly
        // two they keep the order they were gathered in.
        if (cBichos.Count > 2)
        {
            m_bichoCompare.playerObject = playerObject;
            cBichos.Sort(m_bichoCompare);
        }
        if (vallas.Count > 2)
        {
            m_vallaCompare.playerObject = playerObject;
            vallas.Sort(m_vallaCompare);
        }

        if (fachadas.Count > 2)
        {
            m_fachadaCompare.playerObject = playerObject;
            fachadas.Sort(m_fachadaCompare);
        }

        //remove self!
        cBichos.RemoveAt(cBichos.IndexOf(playerObject));

        // Nothing nearby closes the overlay, unless a single-entry overlay such as the drop prompt
        // holds it open through overrideOverlay.
        if (cBichos.Count == 0 && vallas.Count == 0 && fachadas.Count == 0 && !overrideOverlay)
        {
            CloseActionOverlay();
        }

        CBicho chosenBicho = null;

        var estadoBicho = playerObject.GetEstadoFisico();
        switch (estadoBicho)
        {
            // On a cable, the candidates are replaced by the cable's existing end points (postes
            // and ventanas), sorted by distance.
            case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
                CCable cable = playerObject.GetInfoAliado().pCableDelQueCuelgo;
                cBichos.Clear();
                cBichos.TrimExcess();

                if (cable.GetPosteInicial() != null)
                    cBichos.Add(cable.GetPosteInicial());
                if (cable.GetPosteFinal() != null)
                    cBichos.Add(cable.GetPosteFinal());
                if (cable.GetVentanaInicial() != null)
                    cBichos.Add(cable.GetVentanaInicial());
                if (cable.GetVentanaFinal() != null)
                    cBichos.Add(cable.GetVentanaFinal());

                m_bichoCompare.playerObject = playerObject;
                cBichos.Sort(m_bichoCompare);

                TVector3 puntoMasCercanoAlCable = cBichos._items[0].GetPos();
                TVector3 v3Cable = puntoMasCercanoAlCable;
                v3Cable = puntoMasCercanoAlCable;
                // The nearest end point's z is swapped for the character's z, so height is
                // ignored. The point is chosen only when this flattened distance is between 10 and
                // 100: an end point 60 units away is offered, one 5 units away is not.
                v3Cable.z = playerObject.GetPos().z;

                if (GlobalMembers.DistVector(v3Cable, playerObject.GetPos()) < 100 && GlobalMembers.DistVector(v3Cable, playerObject.GetPos()) > 10)
                    chosenBicho = cBichos._items[0];

                break;

            // While swimming, the first candidate in distance order that passes
            // CursorSensibleNadandoEsSensibleABicho is chosen; the break statements leave the
            // while loop, not the switch.
            case CBicho.TEstadoFisico.FST_NADANDO:

                int index = 0;
                while (index < cBichos.Count)
                {
                    bool validCursor = Misc.CursorSensibleNadandoEsSensibleABicho(cBichos._items[index], playerObject);
                    if (validCursor)
                    {
                        if (cBichos._items[index].GetTipoBicho() == TipoBicho.TPB_PUERTA)
                        {
                            TInfoPuerta sPuerta = cBichos._items[index].GetInfoEspecial() as TInfoPuerta;
                            // A puerta with iModoAlEntrar equal to 1 gets no context menu. A
                            // single V_USA_TRANSFER_SUMERGIDO prompt opens instead, and the method
                            // returns before CheckContext.
                            if (sPuerta.iModoAlEntrar != 1)
                            {
                                chosenBicho = cBichos._items[index];
                                break;
                            }
                            else
                            {
                                TOrdenUsuario tOrden = new TOrdenUsuario();
                                tOrden.RellenaValoresPorDefecto();
                                tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO;
                                tOrden.u.pBicho = cBichos._items[index];

                                // Context labels come from the "ContextStrings/" localisation term
                                // named after the verb's enum name.
                                OpenActionOverlay(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + tOrden.m_Verbo), tOrden);
                                return;
                            }
                        }
                        else
                        {
                            chosenBicho = cBichos._items[index];
                            break;
                        }
                    }
                    index++;
                }
                break;

            // On a fachada, the candidates are replaced by the windows on that wall, ordered with
            // BichoCompare2, and the first one is chosen.
            case CBicho.TEstadoFisico.FST_ENFACHADA:
                cBichos.Clear();
                cBichos.TrimExcess();

                UnityToGame.GetWindowsOnMyWall(cBichos, playerObject);

                if (cBichos.Count > 0)
                {
                    m_bichoCompare2.playerObject = playerObject;
                    cBichos.Sort(m_bichoCompare2);

                    chosenBicho = cBichos._items[0];
                }
                break;

            // With one candidate, the "more" marker (child 1) is hidden and that candidate is
            // taken.
            default:

                if (cBichos.Count == 1)
                {
                    if (actionOverlay.GetChild(1).gameObject.activeSelf)
                        actionOverlay.GetChild(1).gameObject.SetActive(false);
                    chosenBicho = cBichos._items[0];
                }

                if (cBichos.Count > 1)
                {
                    if (!actionOverlay.GetChild(1).gameObject.activeSelf)
                        actionOverlay.GetChild(1).gameObject.SetActive(true);
                    // Walks from the farthest candidate to the nearest. An index equal to
                    // nextBichoID, or a TPB_CUCHILLO, stops the walk at once. Each active enemy
                    // (not the spy, not a vehicle, not dead, stunned, gagged or stripped)
                    // overwrites the choice, so the nearest one wins. For [door, guardA, guardB]
                    // with nextBichoID -1, guardB is taken and then replaced by guardA. The door
                    // is used only when nothing else qualified.
                    for (int i = cBichos.Count - 1; i >= 0; --i)
                    {
                        if (i == nextBichoID)
                        {
                            chosenBicho = cBichos._items[i];
                            break;
                        }
                        if (isEnemyButNotTheSpy(cBichos._items[i]) && cBichos._items[i].GetTipoBicho() != TipoBicho.TPB_VEHICULO
                            && !cBichos._items[i].EstaMuertoOMuriendo() && !cBichos._items[i].EstaIncapacitado() && !cBichos._items[i].EstaAtontado() && !cBichos._items[i].EstaAmordazado() && !cBichos._items[i].EstaDesnudo())
                        {
                            chosenBicho = cBichos._items[i];
                        }

                        if (cBichos._items[i].GetTipoBicho() == TipoBicho.TPB_CUCHILLO)
                        {
                            chosenBicho = cBichos._items[i];
                            break;
                        }
                    }
                    if (chosenBicho == null)
                        chosenBicho = cBichos._items[0];
                }
                break;
        }

        // The selected character, rather than playerObject, is passed on as the acting character.
        if (chosenBicho != null)
            CheckContext(MiscConsolas.Pri_GetBichoSeleccionado(), chosenBicho);
        else
        {
            // With no bicho chosen, child 0 is hidden and the cursor goes back to the character.
            // Fences are then tried before walls; CheckWallsContext returns early if the fence
            // check opened the overlay.
            if (actionOverlay.GetChild(0).gameObject.activeSelf)
                actionOverlay.GetChild(0).gameObject.SetActive(false);

            HandleCursor(playerObject, null, false);

            if (vallas.Count > 0)
                CheckFencesContext(vallas._items[0]);

            if (fachadas.Count > 0)
                CheckWallsContext(fachadas._items[0]);
        }
    }

    /// <summary>
    /// With toggle true, it shows the console cursor if it is off, flashes otherBicho, records it
    /// as currentBichoOfInterest and puts the cursor on it; otherBicho must then be non-null. With
    /// toggle false, it clears the interest and nextBichoID, hides the console cursor and
    /// re-centres both cursors on playerObject when one is given. ToggleCursor flips state, which
    /// is why each call first checks s_consoleInactive.
    /// </summary>
    private void HandleCursor(CBicho playerObject, CBicho otherBicho, bool toggle)
    {
        Globals.g_pGestorAplicacion.ShowCursorDeMundo(false);
        if (toggle)
        {
            if(ConsoleCursor.s_consoleInactive)
                consoleCursor.ToggleCursor();
            currentBichoOfInterest = otherBicho;
            currentBichoOfInterest.FlasheaPorClick();
            isHighlightingBicho = true;
            var otherBichoWorldPos = UnityToGame.GetUnityPos(otherBicho);
            consoleCursor.PositionCursor(otherBichoWorldPos);

        }
        else
        {
            isHighlightingBicho = false;
            if (currentBichoOfInterest != null)
            {
                currentBichoOfInterest = null;
            }
            nextBichoID = -1;
            if(!ConsoleCursor.s_consoleInactive)
                consoleCursor.ToggleCursor();
            if (playerObject != null)
            {
                consoleCursor.PositionCursor(UnityToGame.GetUnityPos(playerObject));
                actionCursor = UnityToGame.GetUnityPos(playerObject);
            }

        }
    }

    /// <summary>
    /// Offers fachada actions when the character may use one (FU_FACHADA) and is not climbing.
    /// Table entries are looked up with zero flags and checked by pnfChequea against the wall
    /// itself. The menu is anchored on the character, not on the wall, and the "more" marker is
    /// hidden. The local lists shadow the fields of the same names, so CheckContext's lists are not
    /// touched.
    /// </summary>
    void CheckWallsContext(TFachadaInteresante interestingWall)
    {
        if (overlayActive)
            return;

        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
            return;

        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
            return;

        TInfoAliado playerInfoAliado = MiscConsolas.Pri_GetBichoSeleccionado().GetInfoAliado();

        List<TInfoUsable> possibleActionsInfos = new List<TInfoUsable>();
        List<string> actionNames = new List<string>();
        List<TInfoBichoInteresante> infoBichos = new List<TInfoBichoInteresante>();

        if (playerInfoAliado.FlagsPuedeUsar.IsSet(CBicho.TFlagsUsar.FU_FACHADA))
        {
            var sPared = interestingWall.pFachada;
            if(sPared != null)
            {
                for(int i = 0; i < TablasConsolas.GetNumPosiblesUsables(); ++i)
                {
                    var sActionInfo = TablasConsolas.GetInfoUsableSiValidoPorIndice(i, 0, 0, 0);
                    if (sActionInfo == null)
                        continue;
                    if(sActionInfo.pnfChequea == null || sActionInfo.pnfChequea(MiscConsolas.Pri_GetBichoSeleccionado(), null, sPared))
                    {
                        TInfoBichoInteresante tInteres = new TInfoBichoInteresante();
                        tInteres.RellenaValoresPorDefecto();
                        tInteres.InfoUsable.CopyFrom(sActionInfo);
                        // CopyFrom is followed by explicit assignment of both access positions and
                        // sectors; TriggerContextual later builds the order's access descriptors
                        // from these four values.
                        tInteres.InfoFachada.CopyFrom(interestingWall);
                        tInteres.InfoFachada.v3PosAccesoAbajo = interestingWall.v3PosAccesoAbajo;
                        tInteres.InfoFachada.v3PosAccesoArriba = interestingWall.v3PosAccesoArriba;
                        tInteres.InfoFachada.pSectorAccesoAbajo = interestingWall.pSectorAccesoAbajo;
                        tInteres.InfoFachada.pSectorAccesoArriba = interestingWall.pSectorAccesoArriba;
                        // V_TREPA_PARED is dropped while swimming. V_TREPA_PARED_DESDE_AGUA is
                        // never offered here, and nothing is offered when the lower access sector
                        // is deep water.
                        if(MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() != CBicho.TEstadoFisico.FST_NADANDO || sActionInfo.Verbo != TOrdenUsuario.Verbo.Val.V_TREPA_PARED)
                        {
                            if(sActionInfo.Verbo != TOrdenUsuario.Verbo.Val.V_TREPA_PARED_DESDE_AGUA && !tInteres.InfoFachada.pSectorAccesoAbajo.EsTerrenoAguaProfunda())
                            {
                                actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + sActionInfo.Verbo));

                                possibleActionsInfos.Add(tInteres.InfoUsable);
                                infoBichos.Add(tInteres);
                            }
                        }

                    }
                }
                if(possibleActionsInfos.Count > 0)
                {
                    Vector2 generalInteractionPos = mainCam.WorldToScreenPoint(UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado()));

                    currentBPos = UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado());
                    float scaleFactor = aCanvas.scaleFactor;
                    // Converts screen pixels into canvas units by dividing by the canvas scale
                    // factor, e.g. x = 1920 at scale 2 becomes 960. A zero factor keeps the raw
                    // pixel values rather than dividing by zero.
                    Vector2 screenPos = new Vector2(scaleFactor != 0 ? generalInteractionPos.x / scaleFactor : generalInteractionPos.x, scaleFactor != 0 ? generalInteractionPos.y / scaleFactor : generalInteractionPos.y);

                    if (actionOverlay.GetChild(1).gameObject.activeSelf)
                        actionOverlay.GetChild(1).gameObject.SetActive(false);

                    OpenActionOverlay(actionNames, screenPos, possibleActionsInfos, null, infoBichos, null);
                }
            }
        }
    }


    /// <summary>
    /// Offers valla actions when the character has FU_VALLA. The table lookup uses the valla's own
    /// cursor, cogible and usable flags, and pnfChequea receives the valla as the bicho argument.
    /// Both pBicho and InfoValla.pValla are set to the valla so TriggerContextual can build a valla
    /// order from it.
    /// </summary>
    void CheckFencesContext(TVallaInteresante InterestingFence)
    {
        if (overlayActive)
            return;

        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
            return;

        CSubInterfaz activeSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        TInfoAliado playerInfoAliado = MiscConsolas.Pri_GetBichoSeleccionado().GetInfoAliado();

        List<TInfoUsable> possibleActionsInfos = new List<TInfoUsable>();
        List<string> actionNames = new List<string>();
        List<TInfoBichoInteresante> infoBichos = new List<TInfoBichoInteresante>();

        if (playerInfoAliado.FlagsPuedeUsar.IsSet(CBicho.TFlagsUsar.FU_VALLA))
        {
            CBicho valla = InterestingFence.pValla;
            if (valla != null)
            {
                for (int i = 0; i < TablasConsolas.GetNumPosiblesUsables(); ++i)
                {
                    var sActionInfo = TablasConsolas.GetInfoUsableSiValidoPorIndice(i, valla.GetFlagsCursor().GetVal(), valla.GetFlagsCogible().GetVal(), valla.GetFlagsUsable().GetVal());

                    if (sActionInfo == null)
                        continue;
                    if (sActionInfo.pnfChequea == null || sActionInfo.pnfChequea(MiscConsolas.Pri_GetBichoSeleccionado(), valla, null))
                    {
                        TInfoBichoInteresante tInteres = new TInfoBichoInteresante();
                        tInteres.RellenaValoresPorDefecto();
                        tInteres.InfoUsable.CopyFrom(sActionInfo);
                        tInteres.InfoValla.CopyFrom(InterestingFence);
                        tInteres.InfoValla.pValla = valla;
                        tInteres.pBicho = valla;
                        actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + sActionInfo.Verbo));
                        possibleActionsInfos.Add(tInteres.InfoUsable);
                        infoBichos.Add(tInteres);
                    }

                }
                if (possibleActionsInfos.Count > 0)
                {
                    Vector2 generalInteractionPos = mainCam.WorldToScreenPoint(UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado()));

                    currentBPos = UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado());
                    float scaleFactor = aCanvas.scaleFactor;
                    Vector2 screenPos = new Vector2(scaleFactor != 0 ? generalInteractionPos.x / scaleFactor : generalInteractionPos.x, scaleFactor != 0 ? generalInteractionPos.y / scaleFactor : generalInteractionPos.y);
                    OpenActionOverlay(actionNames, screenPos, possibleActionsInfos, valla, infoBichos, null);
                }
            }
        }
    }

    /// <summary>
    /// Collects every action the selected character can take on otherBicho and opens the overlay
    /// anchored on it. It returns true when the overlay was opened. It returns false when
    /// otherBicho is already the current interest, the application is not in MODO_JUEGO, the target
    /// is dying, or no action qualified. Item-driven options are added first, so their indices
    /// match the keys stored in overrideOrdens.
    /// </summary>
    bool CheckContext(CBicho currentCharacter, CBicho otherBicho)
    {
        if (otherBicho == currentBichoOfInterest || Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
            return false;

        if(otherBicho.EstaMuriendo())
            return false;

        CSubInterfaz activeSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        possibleActions.Clear();
        actionNames.Clear();
        infoBichos.Clear();
        overrideOrdens.Clear();

        CheckSelectedObjectActions(currentCharacter, otherBicho, ref actionNames, ref possibleActions, ref infoBichos, ref overrideOrdens);

        //check normal context action
        for (int i = 0; i < TablasConsolas.GetNumPosiblesUsables(); ++i)
        {
            var sActionInfo = TablasConsolas.GetInfoUsableSiValidoPorIndice(i, otherBicho.GetFlagsCursor().GetVal(), otherBicho.GetFlagsCogible().GetVal(), otherBicho.GetFlagsUsable().GetVal());
            if (sActionInfo != null)
            {
                if (sActionInfo.pnfChequea == null || sActionInfo.pnfChequea(currentCharacter, otherBicho, null))
                {
                    TInfoBichoInteresante tInteres = new TInfoBichoInteresante();
                    tInteres.RellenaValoresPorDefecto();
                    tInteres.InfoUsable.CopyFrom(sActionInfo);
                    tInteres.pBicho = otherBicho;
                    // Forcing a box or lock, and cutting wire, are offered only when slot 2 holds
                    // JVK_BOTON_TENAZAS; V_ABRE_CON_SOPLETE needs JVK_BOTON_SOPLETE there.
                    if (sActionInfo.Verbo == TOrdenUsuario.Verbo.Val.V_FUERZA_CAJA || sActionInfo.Verbo == TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA)
                    {
                        if (currentItems[2] != (int)TJVKey.JVK_BOTON_TENAZAS)
                            continue;
                    }
                    if (sActionInfo.Verbo == TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA)
                    {
                        if (currentItems[2] != (int)TJVKey.JVK_BOTON_TENAZAS)
                            continue;
                    }
                    if (sActionInfo.Verbo == TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE)
                    {
                        if (currentItems[2] != (int)TJVKey.JVK_BOTON_SOPLETE)
                            continue;
                    }
                    // A TInfoGancho that is hanging (free, on a valla or on a window) can be
                    // picked up with V_COGE_BICHO only when its PuntoAlto is within 40 units of
                    // the character; e.g. 55 units away drops the option.
                    TInfoGancho sGancho = otherBicho.GetInfoEspecial() as TInfoGancho;
                    if (sGancho != null)
                    {
                        if ((sGancho.bEstaColgado || sGancho.bEstaColgadoAValla || sGancho.EstaColgadoAVentana()) && GlobalMembers.DistVector(sGancho.PuntoAlto, currentCharacter.m_DescPos.Posicion) > 40 && sActionInfo.Verbo == TOrdenUsuario.Verbo.Val.V_COGE_BICHO)
                            continue;
                    }
                    actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + sActionInfo.Verbo));
                    possibleActions.Add(tInteres.InfoUsable);
                    infoBichos.Add(tInteres);
                }
            }
        }

        // A TPB_CHUSMA with at most one option, outside group selection and without the two listed
        // cursor flags, gets an extra SWITCH_CHARACTER entry. Its TInfoUsable is null and no
        // TInfoBichoInteresante is added for it; OpenActionOverlay's index guard relies on that.
        if (otherBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA && possibleActions.Count <= 1 && activeSubInterfaz.GetType() != typeof(CSubInterfazMultiple)
            && !otherBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_IRREPETIBLE) && !otherBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_CHUSMA_BUSCA_INVENTARIO))
        {
            possibleActions.Add(null);
            actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/SWITCH_CHARACTER"));
        }

        if (possibleActions.Count > 0)
        {
            HandleCursor(currentCharacter, otherBicho, true);
            Vector2 generalInteractionPos = mainCam.WorldToScreenPoint(UnityToGame.GetUnityPos(otherBicho));

            currentBPos = UnityToGame.GetUnityPos(otherBicho);
            float scaleFactor = aCanvas.scaleFactor;
            Vector2 screenPos = new Vector2(scaleFactor != 0 ? generalInteractionPos.x / scaleFactor : generalInteractionPos.x, scaleFactor != 0 ? generalInteractionPos.y / scaleFactor : generalInteractionPos.y);
            OpenActionOverlay(actionNames, screenPos, possibleActions, otherBicho, infoBichos, overrideOrdens);
            return true;
        }
        else
        {
            HandleCursor(currentCharacter, otherBicho, false);
            return false;
        }

    }

    /// <summary>
    /// Adds options that depend on the items in the first three action buttons; targets inside a
    /// habitaculo get none. Each added option appends to actionNames, possibleActions and
    /// infoBichos together. Attack and heal options also store a prepared order under
    /// actionNames.Count - 1, the index of the entry just added.
    /// </summary>
    void CheckSelectedObjectActions(CBicho currentCharacter, CBicho otherBicho, ref List<string> actionNames,
        ref List<TInfoUsable> possibleActions, ref List<TInfoBichoInteresante> infoBichos, ref Dictionary<int, TOrdenUsuario> overrideOrdens)
    {
        if (otherBicho.GetHabitaculo() != null)
            return;

        for (int i = 0; i < 3; ++i)
        {
            if (actionButtons[i].GetHudItem() != null)
            {
                currentItems[i] = (int)actionButtons[i].GetHudItem().m_virtualKey;
            }
            else
            {
                currentItems[i] = (int)TJVKey.JVK_NINGUNA;
            }
        }

        TJVKey tJVKey = (TJVKey)currentItems[0];
        switch (tJVKey)
        {
            case TJVKey.JVK_BOTON_ATONTAR:
            case TJVKey.JVK_BOTON_GOLPEAR_CON_BOTELLA:
                // V_ATONTA is offered for any living enemy except the spy; the knife (V_ACUCHILLA)
                // additionally needs the acting character to be ID_COMANDO. The syringe checks
                // only for TBA_ALEMAN, so the spy is not excluded there.
                if (isEnemyButNotTheSpy(otherBicho) && !otherBicho.EstaMuerto())
                {
                    TInfoUsable tempInfoUsable = new TInfoUsable();
                    tempInfoUsable.Verbo = TOrdenUsuario.Verbo.Val.V_ATONTA;
                    actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + tempInfoUsable.Verbo));
                    possibleActions.Add(tempInfoUsable);

                    TInfoBichoInteresante tempInfoBichoInteresante = new TInfoBichoInteresante();
                    tempInfoBichoInteresante.RellenaValoresPorDefecto();
                    tempInfoBichoInteresante.pBicho = otherBicho;
                    infoBichos.Add(tempInfoBichoInteresante);

                    TOrdenUsuario overrideOrden = new TOrdenUsuario();
                    overrideOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ATONTA;
                    overrideOrden.u.pBicho = otherBicho;


                    overrideOrdens.Add(actionNames.Count - 1, overrideOrden);
                }
                break;

            case TJVKey.JVK_BOTON_CUCHILLO:
                if (isEnemyButNotTheSpy(otherBicho) && IdAliado.GetIdAliadoPorBicho(currentCharacter) == IdAliado.Val.ID_COMANDO && !otherBicho.EstaMuerto())
                {
                    TInfoUsable tempInfoUsable = new TInfoUsable();
                    tempInfoUsable.Verbo = TOrdenUsuario.Verbo.Val.V_ACUCHILLA;
                    actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + tempInfoUsable.Verbo));
                    possibleActions.Add(tempInfoUsable);

                    TInfoBichoInteresante tempInfoBichoInteresante = new TInfoBichoInteresante();
                    tempInfoBichoInteresante.RellenaValoresPorDefecto();
                    tempInfoBichoInteresante.pBicho = otherBicho;
                    infoBichos.Add(tempInfoBichoInteresante);

                    TOrdenUsuario overrideOrden = new TOrdenUsuario();
                    overrideOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ACUCHILLA;
                    overrideOrden.u.pBicho = otherBicho;

                    overrideOrdens.Add(actionNames.Count - 1, overrideOrden);
                }
                break;

            case TJVKey.JVK_BOTON_JERINGUILLA:
                if (otherBicho.GetTipoBando() == TipoBando.TBA_ALEMAN && !otherBicho.EstaMuerto())
                {
                    TInfoUsable tempInfoUsable = new TInfoUsable();
                    tempInfoUsable.Verbo = TOrdenUsuario.Verbo.Val.V_USA_JERINGUILLA;
                    actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + tempInfoUsable.Verbo));
                    possibleActions.Add(tempInfoUsable);

                    TInfoBichoInteresante tempInfoBichoInteresante = new TInfoBichoInteresante();
                    tempInfoBichoInteresante.RellenaValoresPorDefecto();
                    tempInfoBichoInteresante.pBicho = otherBicho;
                    infoBichos.Add(tempInfoBichoInteresante);

                    TOrdenUsuario overrideOrden = new TOrdenUsuario();
                    overrideOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_JERINGUILLA;
                    overrideOrden.u.pBicho = otherBicho;

                    overrideOrdens.Add(actionNames.Count - 1, overrideOrden);
                }
                break;
        }
        switch((TJVKey)currentItems[2])
        {
            case TJVKey.JVK_BOTON_INSIGNIA:
            case TJVKey.JVK_BOTON_PINTALABIOS:
                // Distraction needs a living enemy (not the spy) that is not gagged, stunned or
                // stripped and carries FL_CUR_DISTRAIBLE. Neither this option nor V_ROBA registers
                // an override order, so they go through the normal TriggerContextual path.
                if (isEnemyButNotTheSpy(otherBicho) && !otherBicho.EstaMuerto() && !otherBicho.EstaAmordazado() && !otherBicho.EstaAtontado() &&
                    !otherBicho.EstaDesnudo() && otherBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_DISTRAIBLE))
                {
                    TInfoUsable tempInfoUsable = new TInfoUsable();
                    tempInfoUsable.Verbo = TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO;
                    actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + tempInfoUsable.Verbo));
                    possibleActions.Add(tempInfoUsable);

                    TInfoBichoInteresante tempInfoBichoInteresante = new TInfoBichoInteresante();
                    tempInfoBichoInteresante.RellenaValoresPorDefecto();
                    tempInfoBichoInteresante.pBicho = otherBicho;
                    infoBichos.Add(tempInfoBichoInteresante);
                }
                break;
            case TJVKey.JVK_BOTON_PEGARSE_BICHO:
                if (isEnemyButNotTheSpy(otherBicho))
                {
                    TInfoUsable tempInfoUsable = new TInfoUsable();
                    tempInfoUsable.Verbo = TOrdenUsuario.Verbo.Val.V_ROBA;
                    actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + tempInfoUsable.Verbo));
                    possibleActions.Add(tempInfoUsable);

                    TInfoBichoInteresante tempInfoBichoInteresante = new TInfoBichoInteresante();
                    tempInfoBichoInteresante.RellenaValoresPorDefecto();
                    tempInfoBichoInteresante.pBicho = otherBicho;
                    infoBichos.Add(tempInfoBichoInteresante);
                }
                break;
            case TJVKey.JVK_BOTON_BOTIQUIN:
                // Healing is skipped for non-allies and chusma, and for anyone at 100 percent
                // life, unless the target has FL_ESP_CURABLE_CON_EL_TIEMPO. Such targets are
                // healable only while their EstadoSalud is INERTE. So an ally at 60 percent gets
                // V_CURA_A_BICHO, while an ally at 100 percent does not.
                if (((otherBicho.GetTipoBando() != TipoBando.TBA_ALIADO || IdAliado.GetIdAliadoPorBicho(otherBicho) == IdAliado.Val.ID_CHUSMA) && !otherBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
                    || (otherBicho.GetPorcentajeVida() == 100 && !otherBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO)))
                    break;
                if(otherBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO) && otherBicho.GetInfoAliado().EstadoSalud != TEstadoSalud.INERTE)
                {
                    break;
                }
                
                TInfoUsable tempInfoUsable2 = new TInfoUsable();
                tempInfoUsable2.Verbo = TOrdenUsuario.Verbo.Val.V_CURA_A_BICHO;
                actionNames.Add(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + tempInfoUsable2.Verbo));
                possibleActions.Add(tempInfoUsable2);

                TInfoBichoInteresante tempInfoBichoInteresante2 = new TInfoBichoInteresante();
                tempInfoBichoInteresante2.RellenaValoresPorDefecto();
                tempInfoBichoInteresante2.pBicho = otherBicho;
                infoBichos.Add(tempInfoBichoInteresante2);


                TOrdenUsuario overrideOrden2 = new TOrdenUsuario();
                overrideOrden2.m_Verbo = TOrdenUsuario.Verbo.Val.V_CURA_A_BICHO;
                overrideOrden2.u.pBicho = otherBicho;
                overrideOrdens.Add(actionNames.Count - 1, overrideOrden2);
                break;

        }

    }

    /// <summary>
    /// Enters action mode. In a vehicle, tanks, machine-gun nests and static cannons also set
    /// leftControl on every call, and the camera is unlocked once. On foot, it needs a selected
    /// item that supports console action mode and is not locked, and the character must not be on a
    /// fachada. It then shows the overwatch panel, closes any overlay, clicks the selected item and
    /// records the weapon.
    /// </summary>
    public void SetActionMode()
    {
        CSubInterfaz activeSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO ||
            MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
        {
            if (MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.TANQUE ||
                MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.NIDO_AMETRALLADORAS ||
                MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.CANION_ESTATICO)
                Globals.g_pGestorEventos.leftControl = true;

            if (actionMode)
                return;
            ConsoleCursor.s_cursorShouldMoveScreen = true;
            ConsoleCamera.OverrideCameraLock(false);
            actionMode = true;
            return;
        }

        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA ||
            currentSelection.currentSelection == null ||
            (currentSelection.currentSelection != null && !currentSelection.currentSelection.hasConsoleActionMode) ||
            (currentSelection.currentSelection != null && currentSelection.currentSelection.isLocked))
            return;

        if (actionMode)
            return;

        overWatchPanel.SetActive(true);

        if (overlayActive)
            CloseActionOverlay();

        actionMode = true;

        ConsoleCamera.OverrideCameraLock(false);

        currentSelection.OnLeftClick();
        if (HUD_ActionPanelMulti.Instance().GetCurrentCategory() == HudItem.ItemCatagory.WEAPONS)
        {
            // The category's integer value indexes actionButtons, so the button order must match
            // the HudItem.ItemCatagory values.
            var item = actionButtons[(int)HUD_ActionPanelMulti.Instance().GetCurrentCategory()].currentSelection;
            if (item != null)
            {
                currentWeapon = item.m_itemInterfazID;
            }
        }
        else
            currentWeapon = IdElem.Val.ELEM_NULO;

        var player = UnityToGame.GetUnityGameObjectForPlayer(currentCharacterId);
        if (player != null)
        {
            Vector3 playerPosition = player.transform.position;
            Vector3 playerBack = -player.transform.right;
            // The aim cursor starts 5 units behind the player's local right axis, i.e. along
            // -right.
            actionCursor = playerPosition + playerBack * 5f;
        }
    }

    /// <summary>
    /// Sends the order for an overlay entry. A non-valla bicho gets a walking order on it, a valla
    /// a running order with its InfoVallaInteresante, and a fachada an order carrying both access
    /// descriptors. If none of these three is present, no order is sent, but the highlight and
    /// cursor are reset either way.
    /// </summary>
    public void TriggerContextual(TInfoUsable actionInfo, TInfoBichoInteresante infoBichoInteresante)
    {
        CSubInterfaz activeSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        TOrdenUsuario tOrden = new TOrdenUsuario();
        tOrden.RellenaValoresPorDefecto();
        tOrden.m_Verbo = actionInfo.Verbo;

        // Mounting is refused while the character already sits in a habitaculo; the overlay is
        // closed and no order is sent.
        if(MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta() != null && tOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO)
        {
            CloseActionOverlay();
            return;
        }

        // Ladder use with the pad first pushes the motor forward at angle zero, before the order
        // is sent.
        if (tOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_USA_ESCALA_CON_PAD)
            MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().AvanzaControlPad(TAngulo.c_ZeroAng, 1, false);

        if (infoBichoInteresante.pBicho != null && infoBichoInteresante.pBicho.GetTipoBicho() != TipoBicho.TPB_VALLA)
        {
            tOrden.u.pBicho = infoBichoInteresante.pBicho;
            tOrden.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
            activeSubInterfaz.MandaOrden(tOrden, false);
            // After picking up a body or an object, a single-entry V_DEJA_DE_COGER prompt, bound
            // to X, replaces the menu. CloseActionOverlay keeps that prompt open while the
            // character is idle and carrying.
            if (tOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_COGE_CADAVER || tOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO)
            {
                TOrdenUsuario dejaDeCogerOrden = new TOrdenUsuario();
                dejaDeCogerOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_COGER;
                OpenActionOverlay(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/V_DEJA_DE_COGER"), dejaDeCogerOrden);
            }
        }
        else if (infoBichoInteresante.InfoValla.pValla != null)
        {
            tOrden.u.pBicho = infoBichoInteresante.pBicho;
            tOrden.u.InfoVallaInteresante.pValla = infoBichoInteresante.pBicho;
            tOrden.u.InfoVallaInteresante = infoBichoInteresante.InfoValla;
            tOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
            activeSubInterfaz.MandaOrden(tOrden, false);
        }
        else if (infoBichoInteresante.InfoFachada.pFachada != null)
        {
            // The fachada order uses its default mode from RellenaValoresPorDefecto. Fresh
            // TDescriptorPosicion objects are filled from the access positions and sectors that
            // CheckWallsContext copied.
            tOrden.u.InfoAccesoAFachada.pFachada = infoBichoInteresante.InfoFachada.pFachada;
            tOrden.u.InfoAccesoAFachada.PosAbajo = new TDescriptorPosicion();
            tOrden.u.InfoAccesoAFachada.PosArriba = new TDescriptorPosicion();
            tOrden.u.InfoAccesoAFachada.PosAbajo.Posicion = infoBichoInteresante.InfoFachada.v3PosAccesoAbajo;
            tOrden.u.InfoAccesoAFachada.PosAbajo.pSector = infoBichoInteresante.InfoFachada.pSectorAccesoAbajo;
            tOrden.u.InfoAccesoAFachada.PosArriba.Posicion = infoBichoInteresante.InfoFachada.v3PosAccesoArriba;
            tOrden.u.InfoAccesoAFachada.PosArriba.pSector = infoBichoInteresante.InfoFachada.pSectorAccesoArriba;
            activeSubInterfaz.MandaOrden(tOrden, false);
        }

        nextBichoID = -1;

        if (currentBichoOfInterest != null)
        {
            currentBichoOfInterest = null;
        }
        isHighlightingBicho = false;
        HandleCursor(currentCharacterBicho, null, false);
    }

    bool isIdle()
    {
        // True when the selected character's CComporUsuario has no active AU; HandlePeeking uses
        // this to pick its ladder, wall and cable branches.
        CComporUsuario compor = MiscConsolas.Pri_GetBichoSeleccionado().GetCompor() as CComporUsuario;
        return !compor.CompruebaHayAUActiva();
    }

    /// <summary>
    /// Chusma always counts as idle; otherwise the character counts as idle when no AU is active or
    /// the active one is a movement.
    /// </summary>
    bool isIdleExceptMoving()
    {
        
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetTipoBicho() == TipoBicho.TPB_CHUSMA)
            return true;
        CComporUsuario compor = MiscConsolas.Pri_GetBichoSeleccionado().GetCompor() as CComporUsuario;
        if(compor.CompruebaHayAUActiva())
        {
            return compor.isMoving();
        }
        else
        {
            return true;
        }

    }

    /// <summary>
    /// Opens a one-entry prompt (drop, next target, submerged transfer) anchored on a world point:
    /// the optional x, y and z when all three are given, else the selected character. Nothing opens
    /// in a vehicle, for ID_WHISKY, or while looking through a transfer. V_TIRA_MUERTO_A_POS is the
    /// only verb that may be added on top of an open overlay; any other verb first clears the
    /// spawned items.
    /// </summary>
    public void OpenActionOverlay(string actionName, TOrdenUsuario overrideOrden, float? overrideXPos = null, float? overrideYPos = null, float? overrideZPos = null)
    {
        if(MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO ||
            MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO ||
            IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado()) == IdAliado.Val.ID_WHISKY)
            return;
        if (overrideOverlay || overlayActive)
        {
            if (overrideOrden.m_Verbo != TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS)
                return;
        }
        overrideOverlay = true;

        Vector2 generalInteractionPos = new Vector2();
        if (overrideXPos != null && overrideYPos != null && overrideZPos != null)
        {
            generalInteractionPos = mainCam.WorldToScreenPoint(new Vector3((float)overrideXPos, (float)overrideYPos, (float)overrideZPos));
            currentBPos = new Vector3((float)overrideXPos, (float)overrideYPos, (float)overrideZPos);
        }
        else
        {
            generalInteractionPos = mainCam.WorldToScreenPoint(UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado()));

            currentBPos = UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado());
        }

        float scaleFactor = aCanvas.scaleFactor;
        Vector2 screenPos = new Vector2(scaleFactor != 0 ? generalInteractionPos.x / scaleFactor : generalInteractionPos.x, scaleFactor != 0 ? generalInteractionPos.y / scaleFactor : generalInteractionPos.y);

        if (MiscConsolas.Pri_GetBichoSeleccionado().EstoyMirandoPorTransfer())
            return;

        if (overrideOrden.m_Verbo != TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS)
            ClearActionOverlay();

        interactionParentLayout.enabled = true;
        if (actionTitle.transform.parent.gameObject.activeSelf)
            actionTitle.transform.parent.gameObject.SetActive(false);

        // Destroy takes effect at the end of the frame, so items removed by ClearActionOverlay
        // above are still counted here. The method stops if the first spawned item is a
        // V_TIRA_MUERTO_A_POS prompt, or if exactly two spawned items exist.
        if (actionOverlay.transform.childCount > 2)
        {
            HUD_ActionOverlayElement firstSpawnedElement = actionOverlay.transform.GetChild(2).GetComponent<HUD_ActionOverlayElement>();
            if (firstSpawnedElement.overrideOrden != null && firstSpawnedElement.overrideOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS)
                return;
            if (actionOverlay.transform.childCount == 4)
                return;
        }

        overlayActive = true;
        actionOverlay.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2 (screenPos.x, screenPos.y + actionMenuItemHeight * 0.5f);
        GameObject instantiatedPrefab = Instantiate(actionMenuItemPrefab, actionOverlay);
        instantiatedPrefab.transform.localScale = Vector3.one;

        HUD_ActionOverlayElement uiElement = instantiatedPrefab.GetComponent<HUD_ActionOverlayElement>();
        uiElement.actionBicho = MiscConsolas.Pri_GetBichoSeleccionado();
        uiElement.actionText.text = actionName;
        // The drop prompt is bound to X so it does not clash with A, which confirms context
        // actions; every other single prompt uses A.
        uiElement.button = overrideOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_DEJA_DE_COGER ? InputManager.InputAction.ButtonX : InputManager.InputAction.ButtonA;
        uiElement.overrideOrden = overrideOrden;
        uiElement.actionButton.sprite = InputManager.Instance().GetButtonSprite(uiElement.button);
        actionOverlay.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().spacing = 8f;
        // Any running tween is cancelled before the quick pop from 0.3 to full scale, so a closing
        // tween cannot shrink the overlay after it opens.
        LeanTween.cancel(actionOverlay);
        LeanTween.scale(actionOverlay, new Vector3(0.3f, 0.3f, 0.3f), 0.01f).setOnComplete(() =>
        {
            LeanTween.scale(actionOverlay, Vector3.one, 0.01f).setEase(LeanTweenType.easeOutBack);
        });
    }

    /// <summary>
    /// Builds a menu with one item per entry in actionNames; actionInfos must be at least as long,
    /// while the other lists may be shorter. A call made while an overlay is open closes it
    /// instead. An enemy whose only option is V_EXAMINA_BICHO gets no menu, except for ID_RATERO
    /// and ID_NATACHA. The tooltip of otherBicho becomes the title when it is non-empty.
    /// </summary>
    public void OpenActionOverlay(List<string> actionNames, Vector2 screenPos, List<TInfoUsable> actionInfos, CBicho otherBicho,
        List<TInfoBichoInteresante> infoBichoInteresantes, Dictionary<int, TOrdenUsuario> overrideOrdens)
    {
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO ||
            MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO ||
            IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado()) == IdAliado.Val.ID_WHISKY)
            return;

        if (otherBicho != null && otherBicho.EstaMuriendo())
            return;
        if (isEnemyButNotTheSpy(otherBicho) && actionInfos.Count == 1 && actionInfos[0].Verbo == TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO && IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado()) != IdAliado.Val.ID_RATERO && IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado()) != IdAliado.Val.ID_NATACHA)
        {
            CloseActionOverlay();
            return;
        }

        CBicho currentBicho = MiscConsolas.Pri_GetBichoSeleccionado();
        if (currentBicho.EstoyMirandoPorTransfer() || currentBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA)
            return;
        if (overlayActive)
        {
            CloseActionOverlay();
            return;
        }
        ClearActionOverlay();

        interactionParentLayout.enabled = true;

        overlayActive = true;

        if(otherBicho != null)
        {
            if (otherBicho.GetToolTip() != null && otherBicho.GetToolTip().Length > 0 && actionNames.Count > 0)
            {
                if (!actionTitle.transform.parent.gameObject.activeSelf)
                    actionTitle.transform.parent.gameObject.SetActive(true);
                actionTitle.text = otherBicho.GetToolTip();
            }
            else if (actionTitle.transform.parent.gameObject.activeSelf)
                actionTitle.transform.parent.gameObject.SetActive(false);
        }


        for (int i = 0; i < actionNames.Count; ++i)
        {
            // In group or chusma sub-interfaces, EXAMINA and ASOMATE entries are skipped, but i
            // still advances, so infoBichoInteresantes and overrideOrdens stay aligned by index.
            if ((MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() == typeof(CSubInterfazMultiple) || MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() == typeof(CSubInterfazChusma))
                && actionInfos[i] != null && (actionInfos[i].Verbo.ToString().Contains("EXAMINA") || actionInfos[i].Verbo.ToString().Contains("ASOMATE")))
                continue;

            //instantiate overlay item
            GameObject instantiatedPrefab = Instantiate(actionMenuItemPrefab, actionOverlay);
            instantiatedPrefab.transform.localScale = Vector3.one;

            HUD_ActionOverlayElement uiElement = instantiatedPrefab.GetComponent<HUD_ActionOverlayElement>();
            uiElement.actionBicho = MiscConsolas.Pri_GetBichoSeleccionado();
            uiElement.actionText.text = actionNames[i];
            uiElement.otherBicho = otherBicho;
            uiElement.infoUsable = actionInfos[i];
            // Buttons are assigned in three passes, each able to override the last. The first
            // gives X to examine/peek and to V_COGE_BICHO on ladders, hooks and vehicles, A
            // otherwise. The second gives the right trigger to the attack verbs. The third gives Y
            // to the tool, heal, steal and distract verbs. For example, V_CURA_A_BICHO starts as
            // A, stays A and ends as Y.
            uiElement.button = actionInfos[i] != null && (actionInfos[i].Verbo.ToString().Contains("EXAMINA") || actionInfos[i].Verbo.ToString().Contains("ASOMATE")) ||
                (otherBicho != null && otherBicho.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE && actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_COGE_BICHO) ||
                (otherBicho != null && otherBicho.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA && actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_COGE_BICHO) ||
                (otherBicho != null && otherBicho.GetTipoBicho() == TipoBicho.TPB_GANCHO && actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_COGE_BICHO) ||
                (otherBicho != null && otherBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO && actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_COGE_BICHO) ?
                InputManager.InputAction.ButtonX :
                InputManager.InputAction.ButtonA;
            uiElement.button = actionInfos[i] != null && (actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_ATONTA || actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_USA_JERINGUILLA ||
                actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_ACUCHILLA) ? InputManager.InputAction.TriggerRight : uiElement.button;
            uiElement.button = actionInfos[i] != null && (actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_CURA_A_BICHO || actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_ROBA ||
                actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA || actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_FUERZA_CAJA ||
                actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE || actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA ||
                actionInfos[i].Verbo == TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO) ? InputManager.InputAction.ButtonY :
                uiElement.button;
            uiElement.actionButton.sprite = InputManager.Instance().GetButtonSprite(uiElement.button);
            // The SWITCH_CHARACTER entry has no matching TInfoBichoInteresante, so this index
            // check keeps it from reading past the list.
            if (i < infoBichoInteresantes.Count)
                uiElement.infoBichoInteresante = infoBichoInteresantes[i];

            if (overrideOrdens != null && overrideOrdens.ContainsKey(i))
                uiElement.overrideOrden = overrideOrdens[i];
        }

        actionOverlay.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().spacing = 8f;
        RectTransform mainRectTransform = actionOverlay.transform.parent.GetComponent<RectTransform>();

        // The layout is rebuilt immediately so the width is current. If the right half of the
        // panel would pass Screen.width, it is moved left by half its width: with a 400-wide panel
        // at x = 1800 on a 1920 screen, 1800 + 200 > 1920, so x becomes 1600.
        LayoutRebuilder.ForceRebuildLayoutImmediate(mainRectTransform);
        float panelWidth = mainRectTransform.rect.width / 2;
        if (screenPos.x + panelWidth > Screen.width)
        {
            screenPos.x -= panelWidth;
        }
        // The vertical offset counts every name passed in, including entries skipped above.
        mainRectTransform.anchoredPosition = new Vector2 (screenPos.x, screenPos.y + actionMenuItemHeight * (actionNames.Count + 0.5f));
        LeanTween.cancel(actionOverlay);
        LeanTween.scale(actionOverlay, new Vector3(0.3f, 0.3f, 0.3f), 0.01f).setOnComplete(() =>
        {
            LeanTween.scale(actionOverlay, Vector3.one, 0.01f).setEase(LeanTweenType.easeOutBack);
        });
    }

    /// <summary>
    /// Closes the menu and resets the highlight and overlay flags; it does nothing when no overlay
    /// is open. While the character carries something, a V_DEJA_DE_COGER item keeps the overlay
    /// open as long as the character is Idle and has no bicho of interest. Passing force closes it
    /// regardless. Spacing returns to 7 after the shrink tween, since opening sets it to 8.
    /// </summary>
    public void CloseActionOverlay(bool force = false)
    {
        if (!overlayActive)
            return;

        interactionParentLayout.enabled = false;

        if(MiscConsolas.Pri_GetBichoSeleccionado() != null && MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
        {
            for (int i = 2; i < actionOverlay.transform.childCount; ++i)
            {
                TOrdenUsuario overrideOrden = actionOverlay.transform.GetChild(i).GetComponent<HUD_ActionOverlayElement>().overrideOrden;
                if (overrideOrden != null && overrideOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_DEJA_DE_COGER
                    && currentState == ConsoleMovement.MovementState.Idle && currentBichoOfInterest == null && !force)
                    return;
            }
        }

        if (currentBichoOfInterest != null)
        {
            currentBichoOfInterest = null;
        }
        overrideOverlay = false;
        overlayActive = false;
        ClearActionOverlay();
        isHighlightingBicho = false;
        LeanTween.cancel(actionOverlay);
        LeanTween.scale(actionOverlay, Vector3.zero, 0.01f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            actionOverlay.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().spacing = 7f;
        });
    }

    void ClearActionOverlay()
    {
        // Destroys only the spawned items from index 2 on; the two fixed children stay.
        for (int i = 2; i < actionOverlay.transform.childCount; ++i)
        {
            Destroy(actionOverlay.transform.GetChild(i).gameObject);
        }
        isHighlightingBicho = false;
    }

    /// <summary>
    /// Starts at child 1, so the returned list begins with the fixed child 1 ahead of the spawned
    /// items.
    /// </summary>
    public List<HUD_ActionOverlayElement> GetCurrentActionOverlayElements()
    {
        List<HUD_ActionOverlayElement> huds = new List<HUD_ActionOverlayElement>();
        for (int i = 1; i < actionOverlay.transform.childCount; ++i)
        {
            huds.Add(actionOverlay.transform.GetChild(i).GetComponent<HUD_ActionOverlayElement>());
        }
        return huds;
    }

    /// <summary>
    /// Sends the order that stops what the character is doing; the default is V_DEJA_DE_IR at
    /// walking mode. Some states change the verb. Leaving a vehicle also sends the exit key, and
    /// the cable and fachada states release the character unless peeking. Climbing, scaling and
    /// hook climbing release the character and return without sending an order when not peeking.
    /// </summary>
    public void CancelAction(CBicho pBicho)
    {
        CSubInterfaz activeSubInterfaz = MiscConsolas.Pri_GetSubInterfazSeleccionado();
        TInfoAliado pInfoAliado = pBicho.GetInfoAliado();

        TOrdenUsuario tOrden = new TOrdenUsuario();
        tOrden.RellenaValoresPorDefecto();
        tOrden.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
        tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;

        switch (pBicho.GetEstadoFisico())
        {
            case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
                tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_CANALON;
                break;
            case CBicho.TEstadoFisico.FST_ENHABITACULO:
            case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
                UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_SALIR);
                break;
            case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
                if(!consolePeekingMode.isActive)
                    pBicho.GetMotor().SueltaCable(true);
                break;
            case CBicho.TEstadoFisico.FST_ENFACHADA:
                if (!consolePeekingMode.isActive)
                    pBicho.GetMotor().DespegateDeFachada();
                break;
            case CBicho.TEstadoFisico.FST_ESCALANDO:
            case CBicho.TEstadoFisico.FST_TREPANDO:
                if (!consolePeekingMode.isActive)
                {
                    pBicho.GetMotor().Descuelgate();
                    return;
                }
                break;
            case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                if (!consolePeekingMode.isActive)
                {
                    pBicho.GetMotor().DejaDeEscalarGancho();
                    return;
                }
                break;
            case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
                tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_VIGILAR_EN_VENTANA;
                break;
        }
        // Peeking flags replace the state verb with the matching "stop peeking" verb for cable,
        // fachada or plain ground. A distraction in progress overrides everything, since that
        // check comes last.
        if (pInfoAliado.FlagsGenerales.IsAnySet(TInfoAliado.FL_ASOMADO_A_VENTANA
            | TInfoAliado.FL_ASOMANDO
            | TInfoAliado.FL_APUNTANDO_POR_VENTANA
            | TInfoAliado.FL_ASOMADO_A_PUERTA))
        {
            if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
                tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE;
            else if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
                tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED;
            else
                tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE;
        }
        if (pInfoAliado.pBichoDistraido != null)
        {
            tOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_DISTRAER;
        }

        activeSubInterfaz.MandaOrden(tOrden, false);
    }

    /// <summary>
    /// Aims a vehicle weapon. Range comes from the SHOOT table for the vehicle type at TA_COMANDO.
    /// Candidates are living bichos whose initial side is TBA_ALEMAN and that are on screen,
    /// excluding the character's own vehicle. Unless free aim is on, the cursor snaps to the
    /// nearest one; otherwise the sticks move it. A right trigger pull sends one left click and
    /// release at the fake mouse position.
    /// </summary>
    void HandleVehicleAiming(CHabitaculo.TType vehicleType)
    {
        CBicho pBicho = MiscConsolas.Pri_GetBichoSeleccionado();

        float dist = 0.0f;
        switch (vehicleType)
        {
            case CHabitaculo.TType.TANQUE:
                dist = SHOOT.Aliado_GetAlcanceTanque(TShootAliado.TA_COMANDO);
                break;
            case CHabitaculo.TType.CANION_ESTATICO:
                dist = SHOOT.Aliado_GetAlcanceCanionEstatico(TShootAliado.TA_COMANDO);
                break;
            case CHabitaculo.TType.NIDO_AMETRALLADORAS:
                dist = SHOOT.Aliado_GetAlcanceAmetralladoraEstaticaAntiaereo(TShootAliado.TA_COMANDO);
                break;
        }

        List<CBicho> possibleTargets = new List<CBicho>();
        CLinkedListPtr<CBicho> bichosList = new CLinkedListPtr<CBicho>();
        CFlags myFlagsSi = new CFlags(uint.MaxValue);

        Globals.g_pMundo.GetBichosInteresantesCercanos(bichosList, pBicho, dist, myFlagsSi, myFlagsSi, myFlagsSi);
        Vector3 unityPlayerVector = UnityToGame.GetUnityPos(pBicho);
        for (var it = bichosList.realList.First; it != null; it = it.Next)
        {
            var bicho = it.Value;
            if (bicho == pBicho.GetBichoHabitaculoEnElQueEsta())
                continue;
            if (!IsPositionInView(bicho.GetPos()))
                continue;

            if (bicho.GetTipoBandoInicial() != TipoBando.TBA_ALEMAN)
                continue;

            if (bicho.EstaMuerto())
                continue;
            possibleTargets.Add(bicho);
        }

        if (possibleTargets.Count > 0)
        {
            // Sorted by Unity-space distance only when more than two targets remain; with two, the
            // world query order decides which is first.
            if (possibleTargets.Count > 2)
            {
                possibleTargets.Sort((x, y) => Vector3.Distance(UnityToGame.GetUnityPos(x), unityPlayerVector).CompareTo(Vector3.Distance(UnityToGame.GetUnityPos(y), unityPlayerVector)));
            }
            if (!tankFreeAim)
            {
                actionCursor = UnityToGame.GetUnityPos(possibleTargets[0]);
                consoleCursor.PositionCursor(actionCursor);
                isHighlightingBicho = true;
            }
        }
        else
        {
            isHighlightingBicho = false;
        }

        // Free movement is 15 world units per second at full deflection, e.g. about 0.25 units per
        // frame at 60 fps. Tanks steer with the right stick, other vehicles with the left.
        if (!isHighlightingBicho)
        {
            
            float speed = 15.0f;
            actionCursor.x += InputManager.GetAxis(vehicleType == CHabitaculo.TType.TANQUE ? InputManager.InputAction.RightStickX : InputManager.InputAction.LeftStickX) * Time.deltaTime * speed;

            actionCursor.y += InputManager.GetAxis(vehicleType == CHabitaculo.TType.TANQUE ? InputManager.InputAction.RightStickY : InputManager.InputAction.LeftStickY) * Time.deltaTime * speed;

            consoleCursor.PositionCursor(actionCursor);
        }
        else if(Mathf.Abs(InputManager.GetAxis(vehicleType == CHabitaculo.TType.TANQUE ? InputManager.InputAction.RightStickX : InputManager.InputAction.LeftStickX)) > 0f ||
            Mathf.Abs(InputManager.GetAxis(vehicleType == CHabitaculo.TType.TANQUE ? InputManager.InputAction.RightStickY : InputManager.InputAction.LeftStickY)) > 0f)
        {
            tankFreeAim = true;
            isHighlightingBicho = false;
        }

        // The press and release thresholds differ, so a trigger hovering near one threshold does
        // not fire repeatedly; tankShootDown allows one click pair per pull.
        if(InputManager.GetAxis(InputManager.InputAction.TriggerRight) >= InputManager.AxisDeadZoneUp)
        {
            if(!tankShootDown)
            {
                tankShootDown = true;
                Globals.g_pGestorEventos.EvLeftClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
                Globals.g_pGestorEventos.EvLeftUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            }
        }
        if(InputManager.GetAxis(InputManager.InputAction.TriggerRight) < InputManager.AxisDeadZoneDown)
        {
            if (tankShootDown)
                tankShootDown = false;
        }
    }

    /// <summary>
    /// True when the game position lies inside the currently selected world viewer.
    /// </summary>
    bool IsPositionInView(TVector3 Pos)
    {
        CVentanaVisorMundo visorLogico = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        return visorLogico.Contains(Pos);
    }

    /// <summary>
    /// A target is valid when it is not the selected character, its feet or head are on screen, the
    /// weapon's shot test passes, and it is not dead or dying. Melee and utility items skip the
    /// shot test. The throwables and any weapon not listed keep the visibility result.
    /// </summary>
    bool CheckTargetIsValid(CBicho pBicho)
    {
        if (pBicho == MiscConsolas.Pri_GetBichoSeleccionado())
            return false;
        bool vb = false;
        TVector3 vcabeza = default(TVector3);
        TestVisibilidad.CalcPosCabeza(ref vcabeza, pBicho, 0);
        vb = IsPositionInView(pBicho.GetPos()) || IsPositionInView(vcabeza);
        if (!vb)
            return false;

        switch (currentWeapon)
        {
            case IdElem.Val.ELEM_PISTOLA:
                vb = SHOOT.Aliado_TestDisparaPistolaBicho(MiscConsolas.Pri_GetBichoSeleccionado(), pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado())));
                break;
            case IdElem.Val.ELEM_METRALLETA:
                vb = SHOOT.Aliado_TestDisparaMetralletaBicho(MiscConsolas.Pri_GetBichoSeleccionado(), pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado())));
                break;
            case IdElem.Val.ELEM_RIFLECORTO:
                vb = SHOOT.Aliado_TestDisparaRifleBicho(MiscConsolas.Pri_GetBichoSeleccionado(), pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado())));
                break;
            case IdElem.Val.ELEM_RIFLE:
                vb = SHOOT.Aliado_TestDisparaRifleMirillaBicho(MiscConsolas.Pri_GetBichoSeleccionado(), pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado())));
                break;
            case IdElem.Val.ELEM_CUCHILLO:
                vb = true;
                break;
            case IdElem.Val.ELEM_CUCHILLO_LANZABLE:
                vb = SHOOT.Aliado_TestLanzaCuchilloBicho(MiscConsolas.Pri_GetBichoSeleccionado(), pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado())));
                break;
            case IdElem.Val.ELEM_DISPARAR_ARPON:
                vb = SHOOT.Aliado_TestDisparaArponBicho(MiscConsolas.Pri_GetBichoSeleccionado(), pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado())));
                break;
            case IdElem.Val.ELEM_BAZOOKA:
                vb = SHOOT.Aliado_TestDisparaBazookaBicho(MiscConsolas.Pri_GetBichoSeleccionado(), pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado())));
                break;
            case IdElem.Val.ELEM_INSIGNIA:
                vb = true;
                break;
            case IdElem.Val.ELEM_PINTALABIOS:
                vb = true;
                break;
            case IdElem.Val.ELEM_EXAMINAR:
                vb = true;
                break;
            case IdElem.Val.ELEM_GOLPEAR:
                vb = true;
                break;
            case IdElem.Val.ELEM_PEGARSE_A_BICHO:
                vb= true;
                break;
            case IdElem.Val.ELEM_LANZARTABACO:
            case IdElem.Val.ELEM_BOMBA_GAS:
            case IdElem.Val.ELEM_GRANADA:
                break;
        }

        if (vb)
            vb = pBicho.EstaMuertoOMuriendo() == false;

        return vb;
    }

    /// <summary>
    /// Rebuilds m_ListaTargets from the world query for the current weapon's cursor flags, around
    /// the character's position and facing. Invalid targets and those whose token contains "FOCO"
    /// are dropped. Each entry stores its angle relative to the facing (facing minus bearing), and
    /// the list is sorted with FnOrdenacionMayorQue.
    /// </summary>
    void FindTargets()
    {
        CBicho pBicho = MiscConsolas.Pri_GetBichoSeleccionado();
        CFlags myFlagsSi = new CFlags(TablasConsolas.GetFlagsCursorPorIdElem(currentWeapon));
        m_ListaTargets.End();

        m_ListaBichosTargets.Init();
        m_ListaDummysTargets.Init();

        Globals.g_pMundo.GetBichosInteresantesPaDisparar(m_ListaBichosTargets, m_ListaDummysTargets, pBicho.GetDescPos_INSTANCE(), pBicho.GetAngulo(), myFlagsSi);


        for (var it = m_ListaBichosTargets.realList.First; it != null; it = it.Next)
        {
            var infoTarget = new TTarget();
            var bicho = it.Value;
            if (bicho == null || !CheckTargetIsValid(bicho) || bicho.GetToken().Contains("FOCO"))
                continue;

            infoTarget.pBicho = bicho;
            {
                var incrX = bicho.GetPos().x - pBicho.GetPos().x;
                var incrY = bicho.GetPos().y - pBicho.GetPos().y;
                TAngulo angTemp = new TAngulo();
                angTemp.SetAtan2(incrY, incrX);
                infoTarget.AngRel.SetResta(pBicho.GetAngulo(), angTemp);
            }

            m_ListaTargets.Inserta(infoTarget);
        }

        m_ListaTargets.BubbleSort(CInterfazConsolas.FnOrdenacionMayorQue);
    }

    /// <summary>
    /// Returns the entry after currentTarget, matched by pBicho, wrapping from the last entry to
    /// the first. Returns null when the list is empty or currentTarget is not in it.
    /// </summary>
    TTarget CalcNextTarget()
    {
        if (m_ListaTargets.Cuenta() > 0)
        {
            for (var it = m_ListaTargets.realList.First; it != null; it = it.Next)
            {
                if(it.Value.pBicho == currentTarget.pBicho)
                {
                    it = it.Next;
                    if (it == null)
                        return m_ListaTargets.GetPrimero();
                    return it.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the entry before currentTarget, wrapping to the last entry when currentTarget is
    /// first or the previous entry has neither bicho nor dummy; null when the list is empty or no
    /// match is found.
    /// </summary>
    TTarget CalcPreviousTarget()
    {
        if (m_ListaTargets.Cuenta() > 0)
        {
            TTarget pBicho = null;
            for (var it = m_ListaTargets.realList.First; it != null; it = it.Next)
            {
                var currentTargetL = it.Value;
                if (currentTargetL.pBicho == currentTarget.pBicho)
                {
                    if (pBicho == null || (pBicho.pBicho == null && pBicho.pDummy == null))
                        return m_ListaTargets.GetUltimo();
                    else
                        return pBicho;
                }
                pBicho = currentTargetL;
            }
        }
        return null;
    }

    /// <summary>
    /// Per-frame body of action mode. In a vehicle it either aims (armed types) or pins the cursor
    /// to the character. On foot there are three branches: free-cursor items, looking through a
    /// transfer, and weapons. Weapons lock onto the targets from FindTargets or fall back to a
    /// point ahead at weapon range.
    /// </summary>
    void HandleActionMode()
    {
        CBicho pBicho = MiscConsolas.Pri_GetBichoSeleccionado();

        if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO)
            return;

        if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO || pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
        {
            if (pBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.TANQUE ||
                pBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.CANION_ESTATICO ||
                pBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.NIDO_AMETRALLADORAS)
            {
                if (ConsoleCursor.s_consoleInactive)
                    consoleCursor.ToggleCursor();
                if (!GameCursor.ToggleCursor)
                    GameCursor.ToggleCursor = true;

                var habitaculo = pBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo();
                // Vehicle aiming runs only when bit 128 of the habitaculo's flags is set and
                // someone inside can shoot; HandleAimPrompt applies the same test to show the tank
                // prompt.
                if ((habitaculo.GetnFlags() & 128u) != 0 && Misc.CompruebaElVehiculoTieneAlguienDentroQuePuedaDisparar(habitaculo))
                    HandleVehicleAiming(pBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo());
            }
            else
            {
                consoleCursor.PositionCursor(UnityToGame.GetUnityPos(pBicho));
            }
            return;
        }

        if (currentSelection.currentSelection == null)
            return;

        if (ConsoleCursor.s_consoleInactive)
            consoleCursor.ToggleCursor();

        if (!GameCursor.ToggleCursor)
            GameCursor.ToggleCursor = true;

        // While the character is EstaApostado, the game cursor is hidden.
        if (MiscConsolas.Pri_GetBichoSeleccionado().EstaApostado())
            GameCursor.ToggleCursor = false;

        

        // Throwables (unless looking through a transfer) and non-weapon action items move the
        // cursor freely at 15 units per second. With the picture-in-picture view enabled, y moves
        // only for the rifle, inverted and clamped to the PiP rectangle plus cursor size; other
        // items then move only along x.
        if ((currentSelection.currentSelection.consoleThrowable && !pBicho.EstoyMirandoPorTransfer())
            || (currentSelection.currentSelection.hasConsoleActionMode && currentSelection.currentSelection.m_itemCatagory != HudItem.ItemCatagory.WEAPONS))
        {
            Globals.g_pGestorAplicacion.ShowCursorDeMundo(true);
            float speed = 15.0f;

            actionCursor.x += InputManager.GetAxis(InputManager.InputAction.LeftStickX) * Time.deltaTime * speed;

            if (PipManager.isEnabled)
            {
                if (currentWeapon == IdElem.Val.ELEM_RIFLE)
                {
                    actionCursor.y -= InputManager.GetAxis(InputManager.InputAction.LeftStickY) * Time.deltaTime * speed;
                
                    Vector3 movedPosition = mainCam.WorldToScreenPoint(actionCursor);

                    currentBPos = actionCursor;
                    Rect sPip = new();
                    PipManager.GetScreenRect(ref sPip);

                    float rebasedX = Mathf.Clamp(movedPosition.x, sPip.x, sPip.width + GameCursor.GetCursorSize().x);
                    float rebasedY = Mathf.Clamp(movedPosition.y, sPip.y, sPip.height + GameCursor.GetCursorSize().y);

                    actionCursor = mainCam.ScreenToWorldPoint(new Vector3(rebasedX, rebasedY, movedPosition.z));
                }
            }
            else
            {
                actionCursor.y += InputManager.GetAxis(InputManager.InputAction.LeftStickY) * Time.deltaTime * speed;
            }

            consoleCursor.PositionCursor(actionCursor);
            return;
        }

        if (pBicho.EstoyMirandoPorTransfer())
        {
            // The transfer cursor moves a quarter of the screen per second at full deflection,
            // e.g. 480 px/s on a 1920 px wide screen, and is clamped to the screen.
            if ((windowCursor.x > Screen.width && windowCursor.y > Screen.height) || (windowCursor.x == 0 && windowCursor.y == 0))
            {
                windowCursor.x = Screen.width / 2;
                windowCursor.y = Screen.height / 2;
            }

            windowCursor.x = Mathf.Clamp(windowCursor.x + InputManager.GetAxis(InputManager.InputAction.LeftStickX) * Time.deltaTime * Screen.width / 4, 0, Screen.width);
            windowCursor.y = Mathf.Clamp(windowCursor.y + InputManager.GetAxis(InputManager.InputAction.LeftStickY) * Time.deltaTime * Screen.height / 4, 0, Screen.height);
            actionCursor = mainCam.ScreenToWorldPoint(windowCursor);
            consoleCursor.PositionCursor(actionCursor);
            // Clicking the left stick toggles EstaApostado. The icons are set from the state read
            // before the toggle, so they show the new state.
            if (InputManager.GetButtonDown(InputManager.InputAction.LeftStickButton))
            {
                bool isApostado = MiscConsolas.Pri_GetBichoSeleccionado().EstaApostado();
                if (isApostado)
                    CancelAction(MiscConsolas.Pri_GetBichoSeleccionado());
                else
                    UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_AP_DEPIE);
                
                overWatchOffIcon.SetActive(isApostado);
                overWatchOnIcon.SetActive(!isApostado);
            }

        }

        // Weapons not in the switch keep TW_PISTOLA. The lock range fDist comes from the shot
        // table indexed by weapon type, the character's range class and the current difficulty.
        if (currentSelection.currentSelection != null && currentSelection.currentSelection.m_itemCatagory == HudItem.ItemCatagory.WEAPONS && !currentSelection.currentSelection.consoleThrowable && !pBicho.EstoyMirandoPorTransfer())
        {
            TTipoArmaShoot tipoArmaShoot = TTipoArmaShoot.TW_PISTOLA;
            TShootAliado tAlcance = AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBicho));
            switch (currentWeapon)
            {
                case IdElem.Val.ELEM_PISTOLA:
                    tipoArmaShoot = TTipoArmaShoot.TW_PISTOLA;
                    break;
                case IdElem.Val.ELEM_METRALLETA:
                    tipoArmaShoot = TTipoArmaShoot.TW_METRALLETA;
                    break;
                case IdElem.Val.ELEM_RIFLECORTO:
                    tipoArmaShoot = TTipoArmaShoot.TW_RIFLE_CORTO;
                    break;
                case IdElem.Val.ELEM_DISPARAR_ARPON:
                    tipoArmaShoot = TTipoArmaShoot.TW_ARPON;
                    break;
                case IdElem.Val.ELEM_RIFLE:
                    tipoArmaShoot = TTipoArmaShoot.TW_RIFLE_MIRILLA;
                    break;
                case IdElem.Val.ELEM_BAZOOKA:
                    tipoArmaShoot = TTipoArmaShoot.TW_BAZOOKA;
                    break;
                case IdElem.Val.ELEM_CUCHILLO_LANZABLE:
                    tipoArmaShoot = TTipoArmaShoot.TW_LANZA_CUCHILLO;
                    break;
            }
            float fDist = ShootTableWrapper.s_aTablaAlcancesDisparo[(int)tipoArmaShoot, (int)tAlcance, (int)Dificultad.GetNivelDificultadActual()];

            if (InputManager.GetButtonDown(InputManager.InputAction.LeftStickButton))
            {
                bool isApostado = MiscConsolas.Pri_GetBichoSeleccionado().EstaApostado();
                if (isApostado)
                    CancelAction(MiscConsolas.Pri_GetBichoSeleccionado());
                else
                    UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_AP_DEPIE);

                overWatchOffIcon.SetActive(isApostado);
                overWatchOnIcon.SetActive(!isApostado);
            }

            // A deflection above 0.5 turns the character toward the stick, relative to the
            // viewer's rotation. The stick angle is atan2(y, x) in degrees, so (0, 1) gives 90
            // degrees added to the viewer giro. The current target is dropped and targets are
            // searched again.
            if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX))> 0.5f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY))> 0.5f)
            {
                CGestorVentanasVisor pGestor = Globals.g_pJuego.GetGestorVentanasVisor();
                if (pGestor != null)
                {
                    CVentanaVisorMundo pVisor = pGestor.GetVisorMundoSeleccionado();
                    TAngulo angTemp = new TAngulo();
                    angTemp.Set(pVisor.GetGiro());
                    TAngulo angJoyEnBicho = new TAngulo();
                    float fX = InputManager.GetAxis(InputManager.InputAction.LeftStickX);
                    float fY = Mathf.Atan2(InputManager.GetAxis(InputManager.InputAction.LeftStickY), fX) * Mathf.Rad2Deg;
                    angJoyEnBicho.SetGrados(fY);
                    TAngulo angPropuesto = new TAngulo();
                    angPropuesto.SetSuma(angJoyEnBicho, angTemp);
                    pBicho.SetAngulo(angPropuesto);
                    currentTarget = null;
                    hasRotated = true;
                    FindTargets();
                }
            }

            // The list is rebuilt when it is empty or the locked target is dying.
            if (m_ListaTargets.Cuenta() == 0 || (currentTarget != null && currentTarget.pBicho.EstaMuertoOMuriendo()))
                FindTargets();
            if (m_ListaTargets.Cuenta() > 0)
            {
                // The current target is kept while it is still in the list; otherwise the first
                // entry takes its place.
                if (currentTarget == null || currentTarget.pBicho == null || !m_ListaTargets.EstaInsertado(currentTarget))
                {
                    currentTarget = m_ListaTargets.GetPrimero();
                }

                // With more than one target, a NEXT_TARGET prompt is placed 1.5 units above the
                // target, and A advances to the next one in the freshly rebuilt list. With a
                // single target, the overlay is closed.
                if(m_ListaTargets.Cuenta() > 1)
                {
                    var unityPos = UnityToGame.GetUnityPos(currentTarget.pBicho);
                    OpenActionOverlay(I2.Loc.LocalizationManager.GetTranslation("Additionals/NEXT_TARGET"), new TOrdenUsuario(),unityPos.x, unityPos.y + 1.5f, unityPos.z);

                    if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
                    {
                        FindTargets();
                        TTarget target = CalcNextTarget();
                        if (target != null)
                            currentTarget = target;
                    }
                }
                else
                {
                    CloseActionOverlay();
                }

                if (currentTarget.pBicho != null)
                {
                    // The cursor sits one unit above the target's position, or on it while diving.
                    float SHOOT_CURSORH_BUCEANDO = 0;
                    if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
                        SHOOT_CURSORH_BUCEANDO = 0;
                    else
                        SHOOT_CURSORH_BUCEANDO = 1;
                    var targetPos = UnityToGame.GetUnityPos(currentTarget.pBicho);
                    consoleCursor.PositionCursor(new Vector3(targetPos.x, targetPos.y + SHOOT_CURSORH_BUCEANDO, targetPos.z));
                    actionCursor = targetPos;
                    isHighlightingBicho = true;
                    return;
                }
            }

            // Fallback when no list target was used: the first TBA_ALEMAN-side bicho within fDist
            // that passes CheckTargetIsValid becomes the target. Because the block below sets
            // hasRotated back to false, every frame without list targets after the first runs this
            // scan, and then places the cursor ahead if nothing was found.
            if (!hasRotated)
            {
                var bichos_list = Globals.g_pMundo.GetListaBichosBandoAleman();

                foreach (var bicho in bichos_list.realList)
                {
                    if (GlobalMembers.DistVector(pBicho.GetPos(), bicho.GetPos()) < fDist && CheckTargetIsValid(bicho))
                    {
                        Debug.Log(bicho.GetToolTip());
                        TTarget infoTarget = new TTarget();
                        infoTarget.pBicho = bicho;
                        {
                            float incrX = bicho.GetPos().x - pBicho.GetPos().x;
                            float incrY = bicho.GetPos().y - pBicho.GetPos().y;
                            TAngulo angTemp = new TAngulo();
                            angTemp.SetAtan2(incrY, incrX);
                            infoTarget.AngRel.SetResta(pBicho.GetAngulo(), angTemp);
                        }

                        currentTarget = infoTarget;
                        float SHOOT_CURSORH_BUCEANDO = 0;
                        if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
                            SHOOT_CURSORH_BUCEANDO = 0;
                        else
                            SHOOT_CURSORH_BUCEANDO = 1;
                        var targetPos = UnityToGame.GetUnityPos(currentTarget.pBicho);
                        consoleCursor.PositionCursor(new Vector3(targetPos.x, targetPos.y + SHOOT_CURSORH_BUCEANDO, targetPos.z));
                        actionCursor = targetPos;
                        isHighlightingBicho = true;
                        
                        return;
                    }
                }
                hasRotated = true;
            }

            if (hasRotated)
            {
                TVector3 localHeroPos = pBicho.GetPos();
                // The point ahead lies fDist along the facing angle in game coordinates: facing 0
                // with fDist 400 puts it 400 units along +x from the character, at the same z.
                TVector3 fwd = new TVector3(Mathf.Cos(pBicho.GetAngulo().GetRadianes()), Mathf.Sin(pBicho.GetAngulo().GetRadianes()), 0);
                TVector3 v = new TVector3(localHeroPos.x + fwd.x * fDist, localHeroPos.y + fwd.y * fDist, localHeroPos.z);
                consoleCursor.PositionCursor(UnityToGame.GetUnityPos(v));
                actionCursor = UnityToGame.GetUnityPos(v);
                isHighlightingBicho = false;
                currentTarget = null;

                CloseActionOverlay();

                hasRotated = false;
            }

        }
    }

    /// <summary>
    /// Parachute placement uses a cursor fixed at the screen centre. A sends a left click and B a
    /// right click at the fake mouse position, and both end the mode.
    /// </summary>
    void HandleParachuteMode()
    {

        consoleCursor.PositionCursor2D(new Vector2(Screen.width / 2, Screen.height / 2));

        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
        {
            Globals.g_pGestorEventos.EvLeftClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            Globals.g_pGestorEventos.EvLeftUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            parachuteMode = false;
            consoleParachuteMode.CloseParacuteMode();
        }

        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
        {
            Globals.g_pGestorEventos.EvRightClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            Globals.g_pGestorEventos.EvRightUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            parachuteMode = false;
            consoleParachuteMode.CloseParacuteMode();
        }
    }

    /// <summary>
    /// Moves the world cursor with the left stick at 15 units per second. Every frame a TBA_ALEMAN
    /// bicho is under the cursor, a left click is sent and triggered is set. Y notifies ELEM_OJO
    /// right then left and clears triggered. A clicks left, closes the mode and clicks right. B
    /// clicks right, closes the mode and hides the world cursor.
    /// </summary>
    void HandleViewConeMode()
    {
        if (ConsoleCursor.s_consoleInactive)
            consoleCursor.ToggleCursor();

        Globals.g_pGestorAplicacion.ShowCursorDeMundo(true);

        if (!GameCursor.ToggleCursor)
            GameCursor.ToggleCursor = true;

        actionCursor.x += InputManager.GetAxis(InputManager.InputAction.LeftStickX) * Time.deltaTime * 15f;

        actionCursor.y += InputManager.GetAxis(InputManager.InputAction.LeftStickY) * Time.deltaTime * 15f;

        consoleCursor.PositionCursor(actionCursor);

        TDescPosicionCursor tempInfo = new TDescPosicionCursor();
        CVentanaVisorMundo pVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        pVentana.CalculaDescripcionPosicionCursorVisor(tempInfo, pVentana.m_LastPosCursorX, pVentana.m_LastPosCursorY);
        if (tempInfo.pBichoBajoCursor != null)
        {
            if (tempInfo.pBichoBajoCursor.GetTipoBando() == TipoBando.TBA_ALEMAN)
            {
                consoleViewConeMode.triggered = true;
                Globals.g_pGestorEventos.EvLeftClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
                Globals.g_pGestorEventos.EvLeftUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            }
        }

        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonY))
        {
            Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoRight(0, IdElem.Val.ELEM_OJO);
            Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoLeft(0, IdElem.Val.ELEM_OJO);
            consoleViewConeMode.triggered = false;
        }

        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
        {
            Globals.g_pGestorEventos.EvLeftClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            Globals.g_pGestorEventos.EvLeftUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            viewconeMode = false;
            consoleViewConeMode.CloseViewConeMode();
            Globals.g_pGestorEventos.EvRightClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            Globals.g_pGestorEventos.EvRightUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            consoleViewConeMode.triggered = true;
        }

        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
        {
            InputManager.IgnoreButtonUntilReleased(InputManager.InputAction.ButtonB);
            Globals.g_pGestorEventos.EvRightClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            Globals.g_pGestorEventos.EvRightUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            viewconeMode = false;
            consoleViewConeMode.CloseViewConeMode();
            Globals.g_pGestorAplicacion.ShowCursorDeMundo(false);
        }

    }

    /// <summary>
    /// Five seconds after action mode ends, the aim cursor snaps back to the selected character.
    /// Update stops this coroutine with StopAllCoroutines when action mode starts again.
    /// </summary>
    IEnumerator ResetActionCursor()
    {
        yield return new WaitForSeconds(5f);
        actionCursor = UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado());
    }

    /// <summary>
    /// Keeps the activator wheel's selection pointing at an available slot and shows or hides the
    /// prompt. Holding A over the prompt opens the wheel after 0.5 seconds. The expand container is
    /// shown only when more than one choice exists.
    /// </summary>
    void HandleActivatorMenu()
    {
        if(activatorPromptCG == null)
            activatorPromptCG = activatorPrompt.GetComponent<CanvasGroup>();

        bool containsActivator = false;
        int falseCounter = 0;

        activatorValues.SetAll(false);
        for(int i = 0; i < HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators.Length; ++i)
        {
            activatorValues[i] = HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[i].gameObject.activeSelf;

            if (activatorValues[i]) containsActivator = true;
            else
                falseCounter++;

            // A slot that just became active is selected; slot 6 maps to wheel slot 5.
            if(!lastActivatorValues[i] && activatorValues[i])
            {
                if (i == ELEM_CARGADOR)
                    activatorWheel.currentItemSelectionId = ELEM_CARGADOR - 1;
                else
                    activatorWheel.currentItemSelectionId = i;
            }
        }
        // If the selected slot is inactive and at least one slot is active, the first active slot
        // is selected; wheel slot 5 is kept while slot 6 is active. E.g. with only slot 2 active
        // and slot 0 selected, the selection moves to 2.
        if (!activatorValues[activatorWheel.currentItemSelectionId] && falseCounter != activatorValues.Count)
        {
            if ((activatorWheel.currentItemSelectionId == ELEM_CARGADOR - 1 && !activatorValues[ELEM_CARGADOR])
                || (activatorWheel.currentItemSelectionId != ELEM_CARGADOR - 1))
            {
                for (int i = 0; i < activatorValues.Length; ++i)
                {
                    if (activatorValues[i])
                    {
                        if (i == ELEM_CARGADOR)
                        {
                            activatorWheel.currentItemSelectionId = ELEM_CARGADOR - 1;
                            break;
                        }
                        else
                        {
                            activatorWheel.currentItemSelectionId = i;
                            break;
                        }
                    }
                }
            }   
        }

        // A copy is stored so the next frame can detect slots that just became active.
        lastActivatorValues = new BitArray(activatorValues);

        bool hasExtraSpace = false;
        if(MiscConsolas.Pri_GetBichoSeleccionado() != null)
        {
            TInfoAliado sInfoAliado = MiscConsolas.Pri_GetBichoSeleccionado().GetInfoAliado();
            CSubInterfazMochila interfazMochila = MiscConsolas.Pri_GetSubInterfazSeleccionado() as CSubInterfazMochila;
            bool isDecoyOnPlayers = false;
            if (interfazMochila != null)
                isDecoyOnPlayers = interfazMochila.isDecoyValid();
            // With no activators and no valid decoy, the prompt is hidden even if some slot object
            // is active.
            if (sInfoAliado.uNumActivadoresDisponibles == 0 && !isDecoyOnPlayers)
            {
                containsActivator = false;
            }


            // Extra space (the expand container) means more than one choice: two or more
            // activators, or one activator plus the decoy. Only a decoy forces wheel slot 5;
            // activators without a decoy move the selection off slot 5 to 0.
            if(sInfoAliado.uNumActivadoresDisponibles > 1 || (sInfoAliado.uNumActivadoresDisponibles == 1 & isDecoyOnPlayers))
                hasExtraSpace = true;

            if(sInfoAliado.uNumActivadoresDisponibles == 0 &  isDecoyOnPlayers && activatorWheel.currentItemSelectionId != ELEM_CARGADOR - 1)
            {
                activatorWheel.currentItemSelectionId = ELEM_CARGADOR - 1;
            }
            if(sInfoAliado.uNumActivadoresDisponibles > 0 && !isDecoyOnPlayers && activatorWheel.currentItemSelectionId == ELEM_CARGADOR - 1)
            {
                activatorWheel.currentItemSelectionId = 0;
            }
        }
        

        if (containsActivator && !activatorPrompt.activeInHierarchy)
            activatorPrompt.SetActive(true);
        else if (!containsActivator && activatorPrompt.activeInHierarchy)
            activatorPrompt.SetActive(false);


        // When the open overlay has an item bound to A, the prompt is dimmed to half alpha and
        // made non-interactable, so A goes to the overlay instead.
        bool hasActivatorAvailable = false;
        if (overlayActive)
        {
            var actionOverlayElements = actionOverlay.GetComponentsInChildren<HUD_ActionOverlayElement>();
            foreach (var actionOverlayElement in actionOverlayElements)
            {
                if (actionOverlayElement.button == InputManager.InputAction.ButtonA)
                    hasActivatorAvailable = true;
            }
        }

        activatorPromptCG.alpha = hasActivatorAvailable ? 0.5f : 1f;
        activatorPrompt.GetComponent<Button>().interactable = !hasActivatorAvailable ? true : false;
        if (!isSubModeActive())
        {
            if (InputManager.GetButtonUp(InputManager.InputAction.ButtonA) && !hasActivatorAvailable && activatorPrompt.activeInHierarchy)
            {
                // An A release within 0.33 seconds after the pause menu closed is ignored; a
                // deactivation time of 0 means the menu has not closed yet and never blocks.
                if (GameUIManager.m_pauseMenuDeactivationTime == 0 || Time.time - GameUIManager.m_pauseMenuDeactivationTime > 0.33f)
                {
                    activatorPrompt.GetComponent<Button>().onClick.Invoke();
                    activatorTime = 0.5f;
                    activatorWheel.holdRadial.fillAmount = 0;
                }
                else
                    Debug.Log("[CONSOLEINTERACTIONHANDLER] Skip action (pause menu closing)");
            }
           
            if (activatorWheel.expandContainer.activeSelf && InputManager.GetButton(InputManager.InputAction.ButtonA) && containsActivator && !hasActivatorAvailable && activatorPrompt.activeInHierarchy)
            {

                // Holding A fills the radial over 0.5 seconds, e.g. 0.25 seconds held gives a fill
                // of 0.5. When the countdown runs out, the wheel opens and the timer resets.
                if (activatorTime > 0 && !activatorWheel.gameObject.activeInHierarchy)
                {
                    activatorTime -= Time.deltaTime;
                    activatorWheel.holdRadial.fillAmount = 1 - (activatorTime / 0.5f);
                }

                else
                {
                    
                    activatorWheel.gameObject.SetActive(true);
                    activatorTime = 0.5f;
                    activatorWheel.holdRadial.fillAmount = 0;
                }
            }
        }


        if (activatorWheel.expandContainer.activeSelf && !hasExtraSpace)
            activatorWheel.expandContainer.SetActive(false);
        if (!activatorWheel.expandContainer.activeSelf && hasExtraSpace)
            activatorWheel.expandContainer.SetActive(true);
        activatorWheel.UpdateActivatorImage();
    }

    /// <summary>
    /// B leaves the mode. Pressing and then releasing the left trigger quick-saves, after switching
    /// back to MODO_JUEGO. Pulling the right trigger quick-loads once the fade-up completes.
    /// </summary>
    void HandleLoadSaveMode()
    {
        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
        {
            InputManager.IgnoreButtonUntilReleased(InputManager.InputAction.ButtonB);
            consoleLoadSaveMode.CloseLoadSaveMode();
            loadSaveMode = false;
            saveAxis = false;
            return;
        }

        if (InputManager.GetAxis(InputManager.InputAction.TriggerLeft) > InputManager.AxisDeadZoneUp && !saveAxis)
        {
            saveAxis = true;
        }

        if (InputManager.GetAxis(InputManager.InputAction.TriggerLeft) <= InputManager.AxisDeadZoneDown && saveAxis)
        {
            Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
            OriginalGame.QuickSave();
            consoleLoadSaveMode.CloseLoadSaveMode();
            loadSaveMode = false;
            saveAxis = false;
        }

        if (InputManager.GetAxis(InputManager.InputAction.TriggerRight) > InputManager.AxisDeadZoneUp)
        {
            Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
            consoleLoadSaveMode.CloseLoadSaveMode();
            loadSaveMode = false;
            UnityEngine.Events.UnityAction triggerDone = () => OriginalGame.QuickLoad();
            Fade.FadeUp(triggerDone);

        }
    }

    /// <summary>
    /// Runs while the character looks through a transfer; nothing happens during the peeking
    /// cooldown. While an AU is active, ladder, wall and cable AUs open peeking with their specific
    /// verb, and any other AU makes the method return. Otherwise, when peeking is not open, it
    /// picks the go-through order. The right stick then feeds relative mouse motion, and B, A or
    /// death ends peeking.
    /// </summary>
    void HandlePeeking()
    {
        if (consolePeekingMode.coolDown)
            return;
        if (!isIdle())
        {
            CComporUsuario compor = MiscConsolas.Pri_GetBichoSeleccionado().GetCompor() as CComporUsuario;
            if (compor != null)
            {
                if (compor.GetActiveAUScript().GetType() == typeof(CAUUsarEscala))
                {
                    if (!consolePeekingMode.isActive)
                    {
                        goThroughOrder = new TOrdenUsuario();
                        goThroughOrder.RellenaValoresPorDefecto();
                        goThroughOrder.m_Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA_CON_PAD;
                        consolePeekingMode.OpenPeekingMode(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + goThroughOrder.m_Verbo));
                        return;
                    }
                }
                else if (compor.GetActiveAUScript().GetType() == typeof(CAUTreparPared))
                {
                    if (!consolePeekingMode.isActive)
                    {
                        goThroughOrder = new TOrdenUsuario();
                        goThroughOrder.RellenaValoresPorDefecto();
                        goThroughOrder.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED;
                        goThroughOrder.u.pBicho = MiscConsolas.Pri_GetBichoSeleccionado().GetTransferPorElQueMiro();
                        consolePeekingMode.OpenPeekingMode(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + goThroughOrder.m_Verbo));
                        return;
                    }
                }

                else if (compor.GetActiveAUScript().GetType() == typeof(CAUTreparCable))
                {
                    if (!consolePeekingMode.isActive)
                    {
                        goThroughOrder = new TOrdenUsuario();
                        goThroughOrder.RellenaValoresPorDefecto();
                        goThroughOrder.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE;
                        goThroughOrder.u.pBicho = MiscConsolas.Pri_GetBichoSeleccionado().GetTransferPorElQueMiro();
                        consolePeekingMode.OpenPeekingMode(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + goThroughOrder.m_Verbo));
                        return;
                    }
                }
                else
                    return;
            }
            
        }


        if (!consolePeekingMode.isActive && IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado()) != IdAliado.Val.ID_CHUSMA)
        {
            CBicho playerBicho = MiscConsolas.Pri_GetBichoSeleccionado();
            CBicho eyeTransfer = playerBicho.GetTransferPorElQueMiro();

            if (eyeTransfer.GetTipoBicho() == TipoBicho.TPB_ACCESOESCALA)
            {
                goThroughOrder = new TOrdenUsuario();
                goThroughOrder.RellenaValoresPorDefecto();
                goThroughOrder.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA;
                goThroughOrder.u.pBicho = MiscConsolas.Pri_GetBichoSeleccionado().GetTransferPorElQueMiro();
                consolePeekingMode.OpenPeekingMode(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + goThroughOrder.m_Verbo));
            }

            else
            {
                // The first eight usable table entries are checked against the transfer; the last
                // one that passes becomes the go-through order. At index 6, a ventana with a
                // pEscala also prepares the pickup order for Y.
                for (int i = 0; i < 8; ++i)
                {
                    TInfoUsable sInfoUsable = TablasConsolas.GetInfoUsableSiValidoPorIndice(i, eyeTransfer.GetFlagsCursor().GetVal(), eyeTransfer.GetFlagsCogible().GetVal(), eyeTransfer.GetFlagsUsable().GetVal());
                    if(i == 6 && eyeTransfer.GetTipoBicho() == TipoBicho.TPB_VENTANA)
                    {

                        TInfoVentana sInfoVentana = eyeTransfer.GetInfoEspecial() as TInfoVentana;
                        if(sInfoVentana.pEscala != null)
                        {
                            TInfoUsable pickupCall = TablasConsolas.GetInfoUsableSiValidoPorIndice(i, sInfoVentana.pEscala.GetFlagsCursor().GetVal(), sInfoVentana.pEscala.GetFlagsCogible().GetVal(), sInfoVentana.pEscala.GetFlagsUsable().GetVal());
                            if (pickupCall != null)
                            {
                                peekPickup = new TOrdenUsuario();
                                peekPickup.RellenaValoresPorDefecto();
                                peekPickup.m_Verbo = pickupCall.Verbo;
                                peekPickup.u.pBicho = sInfoVentana.pEscala;
                            }
                            // peekPickup may be null here when pickupCall is null, in which case
                            // no pickup text is added.
                            if (peekPickup != null)
                                consolePeekingMode.AddPickupText(I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + peekPickup.m_Verbo));
                        }
                    }

                    if (sInfoUsable != null)
                    {
                        if (sInfoUsable.pnfChequea == null || sInfoUsable.pnfChequea(playerBicho, eyeTransfer, null))
                        {
                            goThroughOrder = new TOrdenUsuario();
                            goThroughOrder.RellenaValoresPorDefecto();
                            goThroughOrder.m_Verbo = sInfoUsable.Verbo;
                            goThroughOrder.u.pBicho = eyeTransfer;
                        }
                    }
                }

                // An empty label is used when no go-through order was found.
                string L_ActionName = "";
                if(goThroughOrder !=null)
                    L_ActionName = I2.Loc.LocalizationManager.GetTranslation("ContextStrings/" + goThroughOrder.m_Verbo);

                consolePeekingMode.OpenPeekingMode(L_ActionName);
            }
        }

        if (overlayActive)
            CloseActionOverlay();


        Vector2 motionVector = new Vector2();
        // Stick deflection is scaled by 20 and truncated to integers, so 0.5 becomes 10 units of
        // relative mouse motion.
        motionVector.x = InputManager.GetAxis(InputManager.InputAction.RightStickX) * 20;
        motionVector.y = InputManager.GetAxis(InputManager.InputAction.RightStickY) * 20;

        Globals.g_pJuego.SetDatosRelativosRaton((int)motionVector.x, (int)motionVector.y);

        bool specialPeekTrigger = false;
        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA) && !InputManager.GetButton(InputManager.InputAction.RightBumper) &&
            goThroughOrder != null)
        {
            specialPeekTrigger = true;
        }

        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonY) && peekPickup != null)
        {
            MiscConsolas.Pri_GetSubInterfazSeleccionado().MandaOrden(peekPickup, false);
            consolePeekingMode.ClosePickupText();
            peekPickup.RellenaValoresPorDefecto();
        }
        // Leaving peeking cancels first and then sends the go-through order, so the pass-through
        // order follows the stop-peeking order. B is ignored until released so the same press does
        // nothing else.
        if ((InputManager.GetButtonDown(InputManager.InputAction.ButtonB) && !InputManager.GetButton(InputManager.InputAction.RightBumper)) ||
            specialPeekTrigger || MiscConsolas.Pri_GetBichoSeleccionado().EstaMuertoOMuriendo())
        {
            CancelAction(MiscConsolas.Pri_GetBichoSeleccionado());

            ConsoleCamera.ReturnCameraLockToPreviousState();
            ConsoleCamera.allowScroll = true;

            if (specialPeekTrigger)
            {
                MiscConsolas.Pri_GetSubInterfazSeleccionado().MandaOrden(goThroughOrder, false);
            }
            consolePeekingMode.ClosePeekingMode();
            goThroughOrder = null;
            peekPickup = null;
            InputManager.IgnoreButtonUntilReleased(InputManager.InputAction.ButtonB);
        }
    }

    /// <summary>
    /// Keeps the aim prompts in step with state. Both are hidden outside MODO_JUEGO and in
    /// sub-modes other than peeking. The tank prompt shows in an armed vehicle that passes the
    /// flag-and-gunner test. Outside vehicles the aim prompt follows the selected item's
    /// hasConsoleActionMode, and stays hidden when the item is locked.
    /// </summary>
    public void HandleAimPrompt()
    {
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
        {
            if (showAimPrompt.activeSelf)
                showAimPrompt.SetActive(false);
            if (showTankAimPrompt.activeSelf)
                showTankAimPrompt.SetActive(false);
            return;
        }
        if (isSubModeActive() &&
            MiscConsolas.Pri_GetBichoSeleccionado() != null && !MiscConsolas.Pri_GetBichoSeleccionado().EstoyMirandoPorTransfer())
        {
            if (showAimPrompt.activeSelf)
                showAimPrompt.SetActive(false);
            if (showTankAimPrompt.activeSelf)
                showTankAimPrompt.SetActive(false);
            return;
        }

        if (MiscConsolas.Pri_GetBichoSeleccionado() != null)
        {
            if(MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() ==
                CBicho.TEstadoFisico.FST_ENHABITACULO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
            {
                if (MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.TANQUE ||
                    MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.CANION_ESTATICO ||
                    MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.NIDO_AMETRALLADORAS)
                {
                    var habitaculo = MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo();
                    if ((habitaculo.GetnFlags() & 128u) != 0 && Misc.CompruebaElVehiculoTieneAlguienDentroQuePuedaDisparar(habitaculo))
                    {
                        if (!showTankAimPrompt.activeSelf)
                        {
                            showAimPrompt.SetActive(false);
                            showTankAimPrompt.SetActive(true);
                        }
                        return;
                    }
                    else
                    {
                        if (showAimPrompt.activeSelf)
                            showAimPrompt.SetActive(false);
                        if (showTankAimPrompt.activeSelf)
                            showTankAimPrompt.SetActive(false);
                        return;
                    }
                }
            }
            else
            {
                if (showAimPrompt.activeSelf)
                    showAimPrompt.SetActive(false);
                if (showTankAimPrompt.activeSelf)
                    showTankAimPrompt.SetActive(false);
            }
        }

        if (currentSelection.currentSelection != null)
        {
            if(showAimPrompt.activeSelf != currentSelection.currentSelection.hasConsoleActionMode)
                showAimPrompt.SetActive(currentSelection.currentSelection.hasConsoleActionMode);
            if (currentSelection.currentSelection.isLocked && showAimPrompt.activeSelf)
                showAimPrompt.SetActive(false);
            return;
        }
        if (showAimPrompt.activeSelf)
            showAimPrompt.SetActive(false);
        if (showTankAimPrompt.activeSelf)
            showTankAimPrompt.SetActive(false);
    }

    /// <summary>
    /// Order matters: prompts and the activator menu update every frame. Outside MODO_JUEGO only
    /// load/save runs and the overlay is closed. View cone, parachute and group selection each take
    /// the frame exclusively. Peeking runs before the sub-mode return. Action mode is entered and
    /// left with the left trigger. The rest handles inventory, view cone, load/save, candidate
    /// cycling, the periodic scan and B cancel.
    /// </summary>
    void Update()
    {
        HandleAimPrompt();
        HandleActivatorMenu();

        if(Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
        {
            if (loadSaveMode){
                if (consoleLoadSaveMode.gameObject.GetComponent<CanvasGroup>().alpha == 0)
                    consoleLoadSaveMode.OpenLoadSaveMode();
                if (ConsoleCharacterHandler.Instance.dockedWheel.gameObject.activeInHierarchy)
                    ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(false);
                if (overlayActive)
                    CloseActionOverlay();

                HandleLoadSaveMode();
            }
            CloseActionOverlay();
            return;
        }

        if (viewconeMode)
        {
            if (consoleViewConeMode.gameObject.GetComponent<CanvasGroup>().alpha == 0)
                consoleViewConeMode.OpenViewConeMode();
            if (ConsoleCharacterHandler.Instance.dockedWheel.gameObject.activeInHierarchy)
                ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(false);
            if (overlayActive)
                CloseActionOverlay();

            HandleViewConeMode();
            return;
        }

        if (parachuteMode)
        {
            if (consoleParachuteMode.gameObject.GetComponent<CanvasGroup>().alpha == 0)
                consoleParachuteMode.OpenParachuteMode();
            if (ConsoleCharacterHandler.Instance.dockedWheel.gameObject.activeInHierarchy)
                ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(false);
            if (overlayActive)
                CloseActionOverlay();

            HandleParachuteMode();
            return;
        }

        if (multiSelect.isActive)
        {
            CloseActionOverlay();
            return;
        }

        CBicho pBicho = MiscConsolas.Pri_GetBichoSeleccionado();
        if(pBicho == null)
        {
            bottomItemPanel.transform.localScale = Vector3.zero;
            swimmingPrompt.SetActive(false);
            drivingPanel.SetActive(false);
            return;
        }

        if (IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado()) != IdAliado.Val.ID_CHUSMA && pBicho.EstoyMirandoPorTransfer())
        {
            HandlePeeking();

        }

        if (isSubModeActive() && !MiscConsolas.Pri_GetBichoSeleccionado().EstoyMirandoPorTransfer())
            return;

        // Two trigger thresholds give hysteresis: action mode starts above AxisDeadZoneUp and ends
        // only below AxisDeadZoneDown. Both are skipped while holding a hook.
        if (InputManager.GetAxis(InputManager.InputAction.TriggerLeft) > InputManager.AxisDeadZoneUp && !actionMode)
        {
            if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO)
                Debug.Log("Skip action... cable!!!");
            else
            {
                SetActionMode();
                StopAllCoroutines();
            }
        }

        if (InputManager.GetAxis(InputManager.InputAction.TriggerLeft) < InputManager.AxisDeadZoneDown && actionMode)
        {
            if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO)
                Debug.Log("Skip action... cable!!!");
            else
            {
                // Leaving action mode while peeking cancels the peek unless the character is
                // EstaApostado. It also resets targets, free aim, camera lock and leftControl, and
                // schedules the cursor reset.
                if (pBicho.EstoyMirandoPorTransfer())
                {
                    if (!pBicho.EstaApostado())
                        CancelAction(pBicho);
                    consolePeekingMode.ClosePeekingMode();
                }
                actionMode = false;
                Globals.g_pGestorEventos.leftControl = false;
                StopAllCoroutines();
                StartCoroutine(ResetActionCursor());

                isHighlightingBicho = false;
                currentTarget = null;
                overWatchPanel.SetActive(false);
                m_ListaTargets.End();
                ConsoleCamera.ReturnCameraLockToPreviousState();
                tankFreeAim = false;
                ConsoleCursor.s_cursorShouldMoveScreen = false;
            }
        }

        if (actionMode)
        {            
            HandleActionMode();            
            return;
        }

        if(GameCursor.ToggleCursor)
            GameCursor.ToggleCursor = false;


        if (isSubModeActive())
            return;

        if (pBicho.GetCuadricula() == null || pBicho.EstaMuerto())
        {
            if (inventoryIcon.activeSelf)
                inventoryIcon.SetActive(false);
        }
        else 
        {
            if (!inventoryIcon.activeSelf)
                inventoryIcon.SetActive(true);

            if (InputManager.GetAxis(InputManager.InputAction.DPadVertical) > InputManager.AxisDeadZoneUp && InputManager.GetAxis(InputManager.InputAction.DPadHorizontal) == 0)
            {
                if (MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() != typeof(CSubInterfazMultiple))
                    HUD_Inventory.Instance().toggleLeftPanel(pBicho);
                else
                    Debug.Log("Cannot open inventory with group selection!!!");
            }
        }

        // D-pad down opens view cone mode, with the aim cursor starting at the world point under
        // the screen centre.
        if (InputManager.GetAxis(InputManager.InputAction.DPadVertical) == -1 && InputManager.GetAxis(InputManager.InputAction.DPadHorizontal) == 0 && !viewconeMode)
        {
            Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoLeft(0, IdElem.Val.ELEM_OJO);

            consoleViewConeMode.OpenViewConeMode();

            actionCursor = mainCam.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
            viewconeMode = true;
        }

        // D-pad right, with no vertical input, opens load/save and pauses the game; the next
        // frames then go through the load/save branch.
        if (InputManager.dPadButtonRight() && InputManager.GetAxis(InputManager.InputAction.DPadVertical) == 0)
        {
            consoleLoadSaveMode.TriggerLoadSaveMode();
            HUD_ConsoleHUDManager.Instance.SetActiveUICategory(null);
            Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_PAUSA);
        }

        if (overlayActive && cBichos.Count > 1)
        {
            if (InputManager.GetButtonUp(InputManager.InputAction.RightStickButton) && currentBichoOfInterest != null)
            {
                // Pressing the right stick makes the next scan prefer the candidate after the
                // current one, wrapping at the end. With three candidates and the current at index
                // 2, nextBichoID becomes 0. A current bicho missing from the list gives IndexOf
                // -1, which also yields 0.
                int pos = cBichos.IndexOf(currentBichoOfInterest);
                if (pos + 1 == cBichos.Count)
                {
                    nextBichoID = 0;
                }
                else
                    nextBichoID = pos + 1;
            }
        }

        // Scans run every 15th frame (four times a second at 60 fps) or when forced. The radius is
        // 300 on cables and fachadas, 250 while diving and 75 otherwise. Swimming and diving also
        // switch which child of the swimming prompt is shown.
        if (forceRefreshDrivingButtons || Time.frameCount % 15 == 0)
        {
            if (pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENHABITACULO)
            {
                if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE || pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
                    GetBichosInRadius(pBicho, 300f);
                else if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
                {
                    bottomItemPanel.transform.localScale = Vector3.one;
                    if (!swimmingPrompt.activeSelf)
                        swimmingPrompt.SetActive(true);
                    if (swimmingPrompt.transform.GetChild(0).gameObject.activeSelf)
                        swimmingPrompt.transform.GetChild(0).gameObject.SetActive(false);
                    if (!swimmingPrompt.transform.GetChild(1).gameObject.activeSelf)
                        swimmingPrompt.transform.GetChild(1).gameObject.SetActive(true);
                    GetBichosInRadius(pBicho, 250f);
                }
                else if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                {
                    bottomItemPanel.transform.localScale = Vector3.one;
                    if (!swimmingPrompt.activeSelf)
                        swimmingPrompt.SetActive(true);
                    if (!swimmingPrompt.transform.GetChild(0).gameObject.activeSelf)
                        swimmingPrompt.transform.GetChild(0).gameObject.SetActive(true);
                    if (swimmingPrompt.transform.GetChild(1).gameObject.activeSelf)
                        swimmingPrompt.transform.GetChild(1).gameObject.SetActive(false);
                    GetBichosInRadius(pBicho, 75f);
                }
                else
                {
                    bottomItemPanel.transform.localScale = Vector3.one;
                    swimmingPrompt.SetActive(false);
                    GetBichosInRadius(pBicho, 75f);
                }

                drivingPanel.SetActive(false);
            }
            else
            {
                // A change of vehicle type forces the driving panel to rebuild.
                if (m_vehicleType != CHabitaculo.TType.NUM_TIPOS && m_vehicleType != pBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo())
                {
                    forceRefreshDrivingButtons = true;
                    Debug.Log("[CONSOLEINTERACTIONHANDLER] --> force refresh of driving buttons... settled");
                }
                m_vehicleType = pBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo();

                // A forced refresh takes two passes. On the first, the panel is inactive, so the
                // flag stays set and the panel is rebuilt. On the next frame the panel is active,
                // so the flag is cleared, and the panel is switched off and rebuilt again.
                if (!drivingPanel.activeInHierarchy || forceRefreshDrivingButtons)
                {
                    consoleCursor.PositionCursor(UnityToGame.GetUnityPos(pBicho));
                    bottomItemPanel.transform.localScale = Vector3.zero;
                    swimmingPrompt.SetActive(false);

                    if (forceRefreshDrivingButtons)
                    {
                        if (drivingPanel.activeInHierarchy)
                        {
                            Debug.Log("[CONSOLEINTERACTIONHANDLER] --> force refresh of driving buttons... used!");
                            forceRefreshDrivingButtons = false;
                        }
                        drivingPanel.SetActive(false);
                    }

                    // The GLOBO vehicle shows the panel with all four items hidden, and only while
                    // its balloon UI is not already active.
                    if(m_vehicleType == CHabitaculo.TType.GLOBO)
                    {
                        if (!drivingPanel.GetComponent<HUD_ShowVehicleIcon>().hotAirBalloonUI.activeInHierarchy)
                        {

                            drivingPanel.SetActive(true);
                            drivingPanelItems[0].SetActive(false);
                            drivingPanelItems[1].SetActive(false);
                            drivingPanelItems[2].SetActive(false);
                            drivingPanelItems[3].SetActive(false);
                        }
                    }
                    else
                    {
                        // A driver gets items 0, 1 and 3 switched off, the panel activated and
                        // then those items switched back on; a passenger keeps only item 2.
                        drivingPanelItems[2].SetActive(true);
                        if (pBicho.IsDriver())
                        {
                            drivingPanelItems[0].SetActive(false);
                            drivingPanelItems[1].SetActive(false);
                            drivingPanelItems[3].SetActive(false);
                            drivingPanel.SetActive(true);
                            drivingPanelItems[0].SetActive(true);
                            drivingPanelItems[1].SetActive(true);
                            drivingPanelItems[3].SetActive(true);
                        }

                        if (pBicho.IsPassenger())
                        {
                            drivingPanel.SetActive(true);
                            drivingPanelItems[0].SetActive(false);
                            drivingPanelItems[1].SetActive(false);
                            drivingPanelItems[3].SetActive(false);
                        }
                    }
                }
            }
        }

        // Releasing B with no overlay open cancels the current action, except under group
        // selection or while the mine detector is in use. Otherwise the overlay follows the
        // camera.
        if (InputManager.GetButtonUp(InputManager.InputAction.ButtonB) && !overlayActive)
        {
            if (MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() != typeof(CSubInterfazMultiple) && !isUsingMineDetector)
                CancelAction(pBicho);
        }
        else
        {
            CloseOverlayIfCameraMoved();
        }

    }

    /// <summary>
    /// True whenever another console mode owns input: parachute, view cone, free camera, peeking
    /// (non-chusma), group selection, inventory, load/save or the activator wheel.
    /// </summary>
    public bool isSubModeActive()
    {
        if (parachuteMode)
            return true;
        if (viewconeMode)
            return true;
        if (ConsoleCamera.isActive)
            return true;
        if (MiscConsolas.Pri_GetBichoSeleccionado() != null && MiscConsolas.Pri_GetBichoSeleccionado().EstoyMirandoPorTransfer()
            && IdAliado.GetIdAliadoPorBicho(MiscConsolas.Pri_GetBichoSeleccionado()) != IdAliado.Val.ID_CHUSMA)
            return true;
        if (multiSelect.isActive)
            return true;
        if (HUD_Inventory.Instance().isOpen)
            return true;
        if (loadSaveMode)
            return true;
        if (activatorWheel.gameObject.activeInHierarchy)
            return true;
        return false;
    }

    /// <summary>
    /// False for null; true only for TBA_ALEMAN-side bichos that are not ID_ESPIA.
    /// </summary>
    bool isEnemyButNotTheSpy(CBicho aBicho)
    {
        return aBicho != null && aBicho.GetTipoBando() == TipoBando.TBA_ALEMAN && IdAliado.GetIdAliadoPorBicho(aBicho) != IdAliado.Val.ID_ESPIA;
    }

    /// <summary>
    /// When the map camera has moved, the overlay is re-projected from its stored world anchor,
    /// currentBPos. The height offset uses the count of the actionNames field that CheckContext
    /// fills.
    /// </summary>
    void CloseOverlayIfCameraMoved()
    {
        if (MapCamera.Instance() && MapCamera.Instance().m_preCamTransform.localPosition != currentCamPos)
        {
            currentCamPos = MapCamera.Instance().m_preCamTransform.localPosition;

            Vector2 generalInteractionPos = mainCam.WorldToScreenPoint(currentBPos);
            
            float scaleFactor = aCanvas.scaleFactor;
            Vector2 screenPos = new Vector2(scaleFactor != 0 ? generalInteractionPos.x / scaleFactor : generalInteractionPos.x, scaleFactor != 0 ? generalInteractionPos.y / scaleFactor : generalInteractionPos.y);
            actionOverlay.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2 (screenPos.x, screenPos.y + actionMenuItemHeight * (actionNames.Count + 0.5f));

        }
    }

    /// <summary>
    /// Orders candidates by their distance to playerObject, nearest first; playerObject must be set
    /// before sorting.
    /// </summary>
    class BichoCompare : IComparer<CBicho>
    {
        public CBicho playerObject { get; set; }

        public int Compare(CBicho x, CBicho y)
        {
            return GlobalMembers.DistVector(x.GetPos(), playerObject.GetPos()).CompareTo(GlobalMembers.DistVector(y.GetPos(), playerObject.GetPos()));
        }
    }

    /// <summary>
    /// Same ordering as BichoCompare but measured with Dist2Vector; used for the windows on a
    /// fachada.
    /// </summary>
    class BichoCompare2 : IComparer<CBicho>
    {
        public CBicho playerObject { get; set; }

        public int Compare(CBicho x, CBicho y)
        {
            return GlobalMembers.Dist2Vector(x.GetPos(), playerObject.GetPos()).CompareTo(GlobalMembers.Dist2Vector(y.GetPos(), playerObject.GetPos()));
        }
    }

    /// <summary>
    /// Orders valla entries by the distance from their pValla to playerObject.
    /// </summary>
    class VallaCompare : IComparer<TVallaInteresante>
    {
        public CBicho playerObject { get; set; }

        public int Compare(TVallaInteresante x, TVallaInteresante y)
        {
            return GlobalMembers.DistVector(x.pValla.GetPos(), playerObject.GetPos()).CompareTo(GlobalMembers.DistVector(y.pValla.GetPos(), playerObject.GetPos()));
        }
    }

    /// <summary>
    /// Orders fachada entries by the distance from their centroid to playerObject.
    /// </summary>
    class FachadaCompare : IComparer<TFachadaInteresante>
    {
        public CBicho playerObject { get; set; }

        public int Compare(TFachadaInteresante x, TFachadaInteresante y)
        {
            return GlobalMembers.DistVector(x.pFachada.GetCentroide(), playerObject.GetPos()).CompareTo(GlobalMembers.DistVector(y.pFachada.GetCentroide(), playerObject.GetPos()));
        }
    }
}
