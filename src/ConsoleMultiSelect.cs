/*
 * Lets a controller player drag a selection box over the game view to pick allied characters.
 * OnEnable and InitMultiSelect copy the world's allied characters into alliesForMission, and
 * Update calls InitMultiSelect when B is pressed while activeControls are showing. While isActive,
 * Update moves a canvas cursor with the left stick, opens the box on A down and closes it on A up.
 * It sends right-click down and up events at the fake mouse position and counts how many allies
 * fell inside. CloseMultiSelect runs 0.1 s later and applies that result. While inactive, Update
 * hides and restores activeControls around other overlays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ConsoleMultiSelect : MonoBehaviour
{

    /// <summary>
    /// Set by InitMultiSelect and cleared by CloseMultiSelect; it picks which branch of Update
    /// runs.
    /// </summary>
    [HideInInspector]
    public bool isActive;

    //UI
    [SerializeField] private Canvas mainCanvas;
    [SerializeField] private Image selectCursor;
    [SerializeField] private Image boxSelect;
    /// <summary>
    /// Canvas units per second the cursor travels at full stick deflection.
    /// </summary>
    [SerializeField] private float boxSelectSpeed;
    /// <summary>
    /// cursorOffsetX and cursorOffsetY shift only the drawn box; the hit test on release uses the
    /// unshifted selectionRect.
    /// </summary>
    [SerializeField] private int cursorOffsetX;
    [SerializeField] private int cursorOffsetY = 32;

    /// <summary>
    /// activeControls show while the multiple sub-interface is selected and no overlay covers them;
    /// modeControls show only during box selection.
    /// </summary>
    [SerializeField] private GameObject activeControls;
    [SerializeField] private GameObject modeControls;

    //select 
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    private ConsoleCursor consoleCursor;
    private CanvasGroup cg;

    /// <summary>
    /// True between A press and A release; it stops a second press from re-anchoring the box
    /// mid-drag.
    /// </summary>
    private bool selectDown;
    private Vector2 startPosition;
    private Rect selectionRect;
    private int currentAlly;
    private Vector3 controllerCursor;
    private RectTransform cursorRect;
    private Camera mainCam;

    /// <summary>
    /// Copy taken on enable and in InitMultiSelect; allies added to the world later are not tested
    /// until the next copy.
    /// </summary>
    private List<CBicho> alliesForMission = new List<CBicho>();
    private CGestorGruposAliados aliados = new CGestorGruposAliados();
    /// <summary>
    /// allyID is the last ally found inside the box and is read only when exactly one was found.
    /// commandoID is the character ID captured on enable and passed on at close.
    /// </summary>
    private IdAliado.Val allyID;
    private IdAliado.Val commandoID;

    //states
    private SelectState currentState;
    /// <summary>
    /// Null is the reset value; None, Single and Multi record zero, one or several allies in the
    /// released box.
    /// </summary>
    private enum SelectState { Null, None, Multi, Single }

    //console mode states
    private bool wasActiveNotebook;
    /// <summary>
    /// Each flag records that its overlay hid activeControls, so only the end of that same overlay
    /// shows them again. If the controls were already hidden when the overlay opened, the flag
    /// stays false and nothing is restored.
    /// </summary>
    private bool wasActiveConeMode;
    private bool wasActivePauseMode;
    private bool wasActiveItemWheel;
    private bool wasActiveCameraMode;

    //helpers
    private RectTransform mainCanvasTransform;

    /// <summary>
    /// Unity runs this after the first OnEnable, so mainCam and mainCanvasTransform exist only once
    /// Start has run; InitMultiSelect and Update rely on both.
    /// </summary>
    private void Start()
    {
        wasActiveNotebook = false;
        wasActiveConeMode = false;
        wasActivePauseMode = false;
        wasActiveItemWheel = false;
        wasActiveCameraMode = false;

        mainCam = Camera.main;

        mainCanvasTransform = mainCanvas.GetComponent<RectTransform>();
        aliados.Init();
    }

    private void OnEnable()
    {

        cg = GetComponent<CanvasGroup>();
        cursorRect = selectCursor.GetComponent<RectTransform>();

        // Without a world, the ally list is left as it was and consoleCursor stays null until
        // Update fetches it.
        if (Globals.g_pMundo != null)
        {
            consoleCursor = ConsoleInteractionHandler.Instance.GetConsoleCursor();

            alliesForMission.Clear();

            // This local aliados is the world's allied list; inside this block it hides the group
            // field of the same name.
            CLinkedListPtr<CBicho> aliados = Globals.g_pMundo.GetListaBichosBandoAliado().m_ListaReal;

            // The iterator walk is Set, cast, advance until IsAtEnd, then End; InitMultiSelect
            // repeats the same walk.
            m_CBicho_Iter.Set(aliados);

            while (!m_CBicho_Iter.IsAtEnd)
            {
                CBicho bicho = (CBicho)m_CBicho_Iter;

                alliesForMission.Add(bicho);

                m_CBicho_Iter++;
            }
            //end for each bicho
            m_CBicho_Iter.End();

            currentState = SelectState.Null;

            if(HUD_CharacterSelect.Instance() != null)
            {
                HUD_CharacterSelect.Instance().ShuffleSmallRenderCameras(IdAliado.Val.ID_NULO);
                HUD_CharacterSelect.Instance().RefreshSmallRenderCameras();
            }

            // Kept so CloseMultiSelect can pass it on as lastCharacterBeforeAlly.
            commandoID = ConsoleInteractionHandler.Instance.currentCharacterId;


        }
    }

    public void InitMultiSelect()
    {
        // Refreshes the copy so allies present now are candidates; unlike OnEnable, this assumes
        // g_pMundo is set.
        alliesForMission.Clear();
        CLinkedListPtr<CBicho> aliados = Globals.g_pMundo.GetListaBichosBandoAliado().m_ListaReal;
        m_CBicho_Iter.Set(aliados);
        while (!m_CBicho_Iter.IsAtEnd)
        {
            CBicho bicho = (CBicho)m_CBicho_Iter;
            alliesForMission.Add(bicho);
            m_CBicho_Iter++;
        }
        //end for each bicho
        m_CBicho_Iter.End();
        // Paired with ReturnCameraLockToPreviousState and the reset of s_cursorShouldMoveScreen in
        // CloseMultiSelect.
        ConsoleCamera.OverrideCameraLock(false);
        ConsoleCursor.s_cursorShouldMoveScreen = true;
        currentState = SelectState.Null;

        // Empties group 0 and its history before a new selection starts.
        ClearAllySelection();

        isActive = true;
        selectCursor.gameObject.SetActive(true);
        selectCursor.transform.localPosition = mainCam.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));

        HUD_ConsoleHUDManager.Instance.SetActiveUICategory(this.gameObject, false);

        HUD_CharacterSelect.Instance().ShuffleSmallRenderCameras(IdAliado.Val.ID_NULO);

        activeControls.SetActive(false);
        modeControls.SetActive(true);
    }


    public void CloseMultiSelect()
    {
        Debug.Log("Close multi select");

        // An empty box ends here. Only the box is hidden and the state reset to Null, while
        // isActive, the cursor, the controls and the camera override stay as they are. Update
        // therefore stays in selection mode and the player can drag again.
        if(currentState == SelectState.None)
        {
            Debug.LogWarning("CloseMultiSelect --> skip... select state = NONE");
            boxSelect.gameObject.SetActive(false);
            currentState = SelectState.Null;
            return;
        }

        // activeControls return only when the selected sub-interface is CSubInterfazMultiple;
        // modeControls are hidden either way.
        activeControls.SetActive(MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() == typeof(CSubInterfazMultiple));
        modeControls.SetActive(false);

        // With one ally selected, that ally becomes the current character through its slot ID,
        // unless it is ID_CHUSMA; a Multi result leaves the current character unchanged.
        if (currentState == SelectState.Single && allyID != IdAliado.Val.ID_CHUSMA)
        {
            ConsoleCharacterHandler.Instance.SetCurrentCharacterId(ConsoleCharacterHandler.Instance.GetSlotIdForAliadoId(allyID), true);
        }


        ConsoleCharacterHandler.Instance.lastCharacterBeforeAlly = commandoID;

        ConsoleCamera.ReturnCameraLockToPreviousState();

        ConsoleCursor.s_cursorShouldMoveScreen = false;
        selectCursor.gameObject.SetActive(false);
        boxSelect.gameObject.SetActive(false);
        isActive = false;
        HUD_ConsoleHUDManager.Instance.ResetAllUI();
    }


    /// <summary>
    /// Adds to group 0 with 0 as the second argument; null is ignored and a non-ally is refused
    /// with an error log.
    /// </summary>
    public void AddAllyToGroup(CBicho bichoToAdd)
    {
        if (bichoToAdd != null)
        {
            if (bichoToAdd.GetTipoBando() == TipoBando.TBA_ALIADO)
            {
                aliados.AddMember(bichoToAdd, 0);
            } else
            {
                Debug.LogError("Trying to add non ally to allies selection.  Don't do that");
            }
        }
    }

    public void ClearAllySelection()
    {
        aliados.BorraHistorial();
        aliados.VaciaGrupo(0);
    }

    private void Update()
    {
        if (isActive)
        {
            // B during selection is only logged; it neither starts nor cancels anything.
            if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
            {
                Debug.LogWarning("Button B pressed --> Cannot call InitMultiSelect --> group active");
            }


            if(consoleCursor == null)
            {
                consoleCursor = ConsoleInteractionHandler.Instance.GetConsoleCursor();
            }

            // Keeps modeControls showing and activeControls hidden for the whole selection, even
            // if something else toggles them.
            if(activeControls.activeSelf)
            {
                activeControls.SetActive(false);
            }

            if(!modeControls.activeSelf)
            {
                modeControls.SetActive(true);
            }

            // Stick input is scaled by frame time and speed, then clamped to 0..canvas size on
            // each axis. Example: speed 600, stick 1 and deltaTime 0.02 move the cursor 12 units;
            // at x equal to sizeDelta.x, further right input keeps x there.
            controllerCursor.x = Mathf.Clamp(cursorRect.anchoredPosition.x + InputManager.GetAxis(InputManager.InputAction.LeftStickX) * Time.deltaTime * boxSelectSpeed, 0, mainCanvasTransform.sizeDelta.x);
            controllerCursor.y = Mathf.Clamp(cursorRect.anchoredPosition.y + InputManager.GetAxis(InputManager.InputAction.LeftStickY) * Time.deltaTime * boxSelectSpeed, 0, mainCanvasTransform.sizeDelta.y);

            cursorRect.anchoredPosition = new Vector2(controllerCursor.x, controllerCursor.y);

            // Canvas units times scaleFactor give screen pixels; (400, 300) at scale 2 puts the
            // console cursor at (800, 600).
            consoleCursor.PositionCursor2D(cursorRect.anchoredPosition * mainCanvas.scaleFactor);

            if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
            {
                // The first A press anchors the box at the cursor and starts a fresh rect. The
                // console cursor is synced before the right-click so the event uses the current
                // position.
                if (!selectDown)
                {
                    selectDown = true;
                    startPosition = cursorRect.anchoredPosition;

                    selectionRect = new Rect();

                    boxSelect.gameObject.SetActive(true);
                    consoleCursor.PositionCursor2D(cursorRect.anchoredPosition * mainCanvas.scaleFactor);
                    Globals.g_pGestorEventos.EvRightClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
                }
            }


            if (selectDown)
            {
                // Orders the corners so min never exceeds max in any drag direction. Example:
                // start (300, 200) and cursor (100, 250) give x 100..300 and y 200..250.
                if (cursorRect.anchoredPosition.x < startPosition.x)
                {
                    selectionRect.xMin = cursorRect.anchoredPosition.x;
                    selectionRect.xMax = startPosition.x;
                }
                else
                {
                    selectionRect.xMin = startPosition.x;
                    selectionRect.xMax = cursorRect.anchoredPosition.x;
                }

                if (cursorRect.anchoredPosition.y < startPosition.y)
                {
                    selectionRect.yMin = cursorRect.anchoredPosition.y;
                    selectionRect.yMax = startPosition.y;
                }
                else
                {
                    selectionRect.yMin = startPosition.y;
                    selectionRect.yMax = cursorRect.anchoredPosition.y;
                }

                // Both corners get the same offsets, so the drawn box keeps the rect's size and is
                // only moved.
                boxSelect.rectTransform.offsetMin = new Vector2(selectionRect.min.x + cursorOffsetX, selectionRect.min.y + cursorOffsetY);
                boxSelect.rectTransform.offsetMax = new Vector2(selectionRect.max.x + cursorOffsetX, selectionRect.max.y + cursorOffsetY);
            }

            if (InputManager.GetButtonUp(InputManager.InputAction.ButtonA))
            {
                // Release ends the drag only if a press started it; the unclick is sent at the
                // synced cursor position.
                if(selectDown)
                {
                    selectDown = false;
                    consoleCursor.PositionCursor2D(cursorRect.anchoredPosition * mainCanvas.scaleFactor);
                    Globals.g_pGestorEventos.EvRightUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);

                    int i = 0;

                    // i counts allies inside the box. Each match overwrites allyID, so with
                    // several matches it holds the last one in list order.
                    foreach (CBicho ally in alliesForMission)
                    {
                        //need to adjust for canvas scale factor so that group member selection works correctly
                        //RectTransformUtility.RectangleContainsScreenPoint not returning correct results unfortunately
                        if (selectionRect.Contains(mainCam.WorldToScreenPoint(UnityToGame.GetUnityPos(ally)) / mainCanvas.scaleFactor))
                        {
                            allyID = IdAliado.GetIdAliadoPorBicho(ally);
                            i++;
                        }
                    }
                    // 0 gives None, 1 gives Single, 2 or more give Multi.
                    if (i == 0)
                    {
                        Debug.Log("[CONSOLEMULTISELECT] --> empty selection");
                        currentState = SelectState.None;
                    }
                    if (i > 1)
                    {
                        Debug.Log("[CONSOLEMULTISELECT] --> selected " + i);
                        currentState = SelectState.Multi;

                        
                       
                    }
                    if (i == 1)
                    {
                        Debug.Log("[CONSOLEMULTISELECT] --> single selection");
                        currentState = SelectState.Single;
                    }

                    // Invoked by method name, so the string must match CloseMultiSelect; the box
                    // stays on screen until it runs.
                    Invoke("CloseMultiSelect", 0.1f);

                }
           
            }


        }
        else
        {
            // While inactive, nothing happens until g_pJuego exists.
            if(Globals.g_pJuego != null)
            {
                if (activeControls.activeSelf && MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() != typeof(CSubInterfazMultiple))
                {
                    activeControls.SetActive(false);
                }

                // Each check below hides visible activeControls when its overlay starts and shows
                // them when it ends, using its wasActive flag. Example: pausing with controls
                // visible sets wasActivePauseMode and hides them; unpausing clears the flag and
                // shows them.
                bool isItemWheelActive = Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_INVENTARIO;

                if (isItemWheelActive && activeControls.activeSelf)
                {
                    wasActiveItemWheel = true;
                    activeControls.SetActive(false);
                } else if(!isItemWheelActive && wasActiveItemWheel)
                {
                    wasActiveItemWheel = false;
                    activeControls.SetActive(true);
                }

                if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_PAUSA && activeControls.activeSelf)
                {
                    wasActivePauseMode = true;
                    activeControls.SetActive(false);
                } else if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_PAUSA && wasActivePauseMode)
                {
                    wasActivePauseMode = false;
                    activeControls.SetActive(true);
                }

                if (ConsoleInteractionHandler.Instance.viewconeMode && activeControls.activeSelf)
                {
                    wasActiveConeMode = true;
                    activeControls.SetActive(false);
                } else if(!ConsoleInteractionHandler.Instance.viewconeMode && wasActiveConeMode)
                {
                    wasActiveConeMode = false;
                    activeControls.SetActive(true);
                }

                if (GameUIManager.IsNotebookActive() && activeControls.activeSelf)
                {
                    wasActiveNotebook = true;
                    activeControls.SetActive(false);
                } else if(!GameUIManager.IsNotebookActive() && wasActiveNotebook)
                {
                    wasActiveNotebook = false;
                    activeControls.SetActive(true);
                }

                if(ConsoleCamera.Instance.controls.activeInHierarchy && activeControls.activeSelf)
                {
                    wasActiveCameraMode = true;
                    activeControls.SetActive(false);
                }
                else if(!ConsoleCamera.Instance.controls.activeInHierarchy && wasActiveCameraMode)

                {
                    wasActiveCameraMode = false;
                    activeControls.SetActive(true);
                }


                // B starts selection only while activeControls are visible, so not outside the
                // multiple sub-interface or while an overlay has hidden them.
                if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
                {
                    if (activeControls.activeSelf)
                    {
                        Debug.Log("Button B pressed --> InitMultiSelect");
                        InitMultiSelect();
                    } else
                    {
                        Debug.LogWarning("Button B pressed --> Cannot call InitMultiSelect");
                    }
                   
                    
                }
            }
           
        }
    }
}
