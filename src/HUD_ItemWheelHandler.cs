using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

/// <summary>
/// Class that controls the radial menu
/// </summary>
public class HUD_ItemWheelHandler : MonoBehaviour
{
    /// <summary>
    /// Text element that displays the title of the currently selected item option
    /// </summary>
    [SerializeField] private TextMeshProUGUI itemTitle;
    /// <summary>
    /// Text element that displays the information of the currently selected item option
    /// </summary>
    [SerializeField] private TextMeshProUGUI itemText;
    /// <summary>
    /// <see cref="HUD_ActionPanelMulti"/> to get current category from InventoryItemData
    /// </summary>
    [SerializeField] private HUD_MultiActionButton[] categoryButtons;
    /// <summary>
    /// Current <see cref="HUD_MultiActionButton"/> based on selection
    /// </summary>
    HUD_MultiActionButton currentButton;
    /// <summary>
    /// Duration of the scale animation when opening the radial menu
    /// </summary>
    [SerializeField] private float menuTransitionTime = 0.1f;
    /// <summary>
    /// When an item is highlighted, its given a scaler by this amount
    /// </summary>
    [SerializeField] private float selectedItemScale = 1.5f;
    /// <summary>
    /// Scalar for empty inventory slots
    /// </summary>
    float emptyItemScale = 0.75f;
    /// <summary>
    /// Screen object that tells you healing items can heal you
    /// </summary>
    [SerializeField] GameObject healInfo;
    /// <summary>
    /// The dot which will be changed based on the kind of scenario you are in
    /// </summary>
    public SpriteRenderer circleSprite;
    /// <summary>
    /// Holding the interior radius
    /// </summary>
    public Sprite interiorCircle;
    /// <summary>
    /// Holding the exterior radius
    /// </summary>
    public Sprite exteriorCircle;
    /// <summary>
    /// Popout menu holding the wheel buttons
    /// </summary>
    HUD_ActionPopoutMenu popOutMenu;
    RectTransform rectTransform;
    /// <summary>
    /// Center menu piece
    /// </summary>
    Transform buttonTransform;
    /// <summary>
    /// Object selector. Corresponds to array stored in <see cref="HUD_ActionPopoutMenu"/> component
    /// </summary>
    int currentItemSelectionId;
    /// <summary>
    /// How many degrees each item option takes up
    /// </summary>
    float angleOffset = 45f;
    /// <summary>
    /// The image that should say Esc in the top right hand corner of the wheel menus
    /// </summary>
    [SerializeField] HUD_ShowConsoleButtonImage closeButtonImage;
    /// <summary>
    /// Tells us if we are currently in the radmenu
    /// </summary>
    public static bool isEnabled = false;
    /// <summary>
    /// True while the opening transition is running
    /// </summary>
    private bool isTransitioning;
    /// <summary>
    /// Improves the performance allowing the item wheel to access itself when necessary
    /// </summary>
    public static HUD_ItemWheelHandler instance;
    /// <summary>
    /// The previously active button in the array.
    /// </summary>
    int previousActiveIndex = -1;
    /// <summary>
    /// When set, the next activation of this component is skipped
    /// </summary>
    private bool ignoreNextActivation;
    private void Awake()
    {
        // The flag is cleared here so a wheel that was destroyed while an ignore was pending does
        // not skip its next real opening.
        ignoreNextActivation = false;
        isEnabled = false;
        // The wheel starts collapsed so the first OnEnable scale tween grows it from nothing to
        // full size.
        transform.localScale = Vector3.zero;
        rectTransform = GetComponent<RectTransform>();
        popOutMenu = GetComponent<HUD_ActionPopoutMenu>();
        instance = this;
        // Gives the description text access to the sprite glyphs that KeyBindInfo.ParseHotKey
        // writes into the info string.
        itemText.spriteAsset = FontResources.getFontSpriteAsset("1.3");
    }
    private void OnEnable()
    {
        // A single activation is swallowed and the component turns itself off, so this flag only
        // ever skips one OnEnable.
        if (ignoreNextActivation)
        {
            UnityEngine.Debug.Log("ITEMWHEELHANDLER --> ignore activation");
            ignoreNextActivation = false;
            // Disabling here runs OnDisable, which clears every button and hands movement back to
            // the game.
            this.enabled = false;
            return;
        }

        isEnabled = true;
        isTransitioning = true;

        //Turn off dock radial menus
        ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(false);
        ConsoleCharacterHandler.Instance.expandedWheel.gameObject.SetActive(false);

        //Open item wheel based on category the user is on
        int cat = (int)HUD_ActionPanelMulti.Instance().GetCurrentCategory();
        // The category value indexes categoryButtons directly, so the array order must match the
        // category enum.
        currentButton = categoryButtons[cat];

        //Cancel all LTCHandlers (the event handler at the bottom of the page is not affected)
        for (int i = 0; i < popOutMenu.m_buttons.Length; i++)
        {
            // Tweens left over from an earlier opening or closing are cancelled so they cannot
            // override the scales set below.
            LeanTween.cancel(popOutMenu.m_buttons[i].gameObject);
        }
        LeanTween.cancel(gameObject);
        LeanTween.cancel(rectTransform.gameObject);

        //Has to start at zero so it knows where to animate from
        rectTransform.anchoredPosition = Vector2.zero;

        //Short movement towards bottom center of HUD on y
        rectTransform.transform.localPosition = new Vector2(0, -64f);
        // The wheel slides up the 64 units to its anchor over 0.1 seconds, while the scale tween
        // runs for menuTransitionTime.
        LeanTween.moveLocal(rectTransform.gameObject, Vector2.zero, 0.1f);

        //Animates scale of radial menu as it opens
        LeanTween.scale(gameObject, Vector3.one, menuTransitionTime).setEase(LeanTweenType.easeOutCirc).setOnComplete(() =>
        {
            //Set input state for inventory wheel
            Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_INVENTARIO);

            //Tells us which wheel options are occupied or empty
            for (int i = 0; i < popOutMenu.m_buttons.Length; i++)
            {
                HUD_ActionPopupElement button = popOutMenu.m_buttons[i];

                //Find the item from popout button object that matches the clicked item
                if (button.m_prefab != null && button.m_prefab == currentButton.currentSelection)
                {
                    // The wheel opens on the slot holding the item the category button had
                    // selected. When no slot matches, the earlier index is kept.
                    currentItemSelectionId = i;
                    // Recording the opening slot as previously active lets PointerOn skip a second
                    // selection of it and shrink it when another slot is chosen.
                    previousActiveIndex = i;

                    //Generate string for localization parser to re-write KeyBind calls and put the output into the HUD
                    string str = "ItemDescriptions/" + popOutMenu.m_buttons[i].m_prefab.name;
                    int controllerId = 0;
                    
                    string titleStr = str + "Title";
                    string titleString = LocalizationManager.GetTranslation(titleStr);
                    if (titleString == "" || titleString == null)
                    {
                        // This one item has a title key under a different name, so the lookup is
                        // tried once more with that key.
                        if (titleStr == "ItemDescriptions/WineBottlePoisonedTitle")
                        {
                            titleStr = "ItemDescriptions/WineBottlePoisonedTitleInfo";
                            titleString = LocalizationManager.GetTranslation(titleStr);
                        }
                        if (titleString == "" || titleString == null)
                            UnityEngine.Debug.Log("[HUD ITEM WHEEL] I2L Title Text not found. key: " + titleStr);
                    }

                    str = str + "Info";
                    string infoString = LocalizationManager.GetTranslation(str);
                    if (infoString == "" || infoString == null)
                        UnityEngine.Debug.Log("[HUD ITEM WHEEL] I2L Info Text not found. key: " + str);

                    //Updates the text next to the wheel with the lines above
                    UpdateText(titleString, KeyBindInfo.ParseHotKey(infoString, false, controllerId));

                    //Have to manually do this since the event handler isn't
                    //triggered since the mouse is never moved
                    LeanTween.scale(button.gameObject, Vector3.one * selectedItemScale, 0.05f).setEase(LeanTweenType.easeOutCirc);
                    // The second child holds the coloured icon, and only the selected slot shows
                    // it.
                    button.transform.GetChild(1).gameObject.SetActive(true);
                }
                else if (button.m_prefab != null)
                {
                    LeanTween.scale(button.gameObject, Vector3.one, 0.05f).setEase(LeanTweenType.easeOutCirc);
                    button.transform.GetChild(1).gameObject.SetActive(false);
                }
                else if (button.m_prefab == null)
                {
                    // Empty slots are drawn at 0.75 scale so they read as smaller than occupied
                    // ones.
                    LeanTween.scale(button.gameObject, Vector3.one * emptyItemScale, 0.05f).setEase(LeanTweenType.easeOutCirc);
                    button.transform.GetChild(1).gameObject.SetActive(false);
                }

                //at the end of the index list, perform the main menu transition
                if (i == popOutMenu.m_buttons.Length - 1)
                {
                    //Prevent user from moving into another selection until this
                    //transition is over (which ever element index is occupied first)
                    LeanTween.value(0f, 1f, 0.05f).setOnComplete(() => { isTransitioning = false; return; });
                }
            }
        });

       // Category 2 and any category above 3 keep the TriggerRight prompt because the switch has
       // no case for them.
       InputManager.InputAction action = InputManager.InputAction.TriggerRight;
        switch (cat)
        {
            case 0:
                action = InputManager.InputAction.TriggerRight;
                break;
            case 1:
                action = InputManager.InputAction.ButtonX;
                break;
            case 3:
                action = InputManager.InputAction.ButtonY;
                break;
        }
        closeButtonImage.inputToShow = action;
        closeButtonImage.OnInputChanged();
    }
    /// <summary>
    /// Reads the left stick outside the dead zone and turns its angle into
    /// the index of the button to select in the button array
    /// </summary>
    private void isFocused()
    {
        //Prevent movement during open transition
        if (isTransitioning)
            return;

        //Dead zone
        if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) < 0.3f &&
            Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) < 0.3f)
        {
            return;
        }

        float angle = Mathf.Atan2(InputManager.GetAxis(InputManager.InputAction.LeftStickY), InputManager.GetAxis(InputManager.InputAction.LeftStickX)) * Mathf.Rad2Deg;
        // The angle is turned so 0 points up and runs clockwise, then shifted by half a slot so
        // each slot is centred on its direction. For example, the stick straight up gives atan2 =
        // 90, so -90+90+22.5 = 22.5, which is slot 0. The stick to the right gives 0+90+22.5 =
        // 112.5, which is slot 2.
        float joystickAngle = normaliseAngle(-angle + 90 + angleOffset / 2);
        if (angleOffset != 0f)
        {
            // With 45 degrees per slot the index runs from 0 to 7, so m_buttons needs at least 8
            // entries.
            int index = (int)(joystickAngle / angleOffset);
            if (popOutMenu.m_buttons[index] != null)
            {
                PointerOn(index);
            }
        }
    }
    /// <summary>
    /// Update the description text
    /// </summary>
    /// <param name="title"></param>
    /// <param name="info"></param>
    private void UpdateText(string title, string info)
    {
        itemTitle.text = title;
        itemText.text = info;
    }
    /// <summary>
    /// Triggered when mouse or controller movement traces over the wheel
    /// </summary>
    /// <param name="index"></param>
    public void PointerOn(int index)
    {
        //Special case for neutral double check
        if (isTransitioning)
            return;

        //Return if the choice is already selected
        if (previousActiveIndex == index)
            return;

        // The description only changes when the target slot holds an item, so hovering an empty
        // slot keeps the previous text.
        if (popOutMenu.m_buttons[index].m_prefab != null)
        {
            string str = "ItemDescriptions/" + popOutMenu.m_buttons[index].m_prefab.name;
            int controllerId = 0;
            string titleStr = str + "Title";
            string titleString = LocalizationManager.GetTranslation(titleStr);
            if (titleString == "" || titleString == null)
            {
                if (titleStr == "ItemDescriptions/WineBottlePoisonedTitle")
                {
                    titleStr = "ItemDescriptions/WineBottlePoisonedTitleInfo";
                    titleString = LocalizationManager.GetTranslation(titleStr);
                }
                if (titleString == "" || titleString == null)
                    UnityEngine.Debug.Log("[HUD ITEM WHEEL] I2L Title Text not found. key: " + titleStr);
            }

            str = str + "Info";
            string infoString = LocalizationManager.GetTranslation(str);
            if (infoString == "" || infoString == null)
                UnityEngine.Debug.Log("[HUD ITEM WHEEL] I2L Info Text not found. key: " + str);

            UpdateText(titleString, KeyBindInfo.ParseHotKey(infoString, false, controllerId));
        }

        //Cancel all LTCHandlers
        LeanTween.cancel(popOutMenu.m_buttons[index].gameObject);
        // previousActiveIndex is -1 until something has been selected, so it is checked before
        // being used as an index.
        if (previousActiveIndex >= 0)
            LeanTween.cancel(popOutMenu.m_buttons[previousActiveIndex].gameObject);

        if (popOutMenu.m_buttons[index].m_prefab != null)
        {
            currentItemSelectionId = index;

            //Scale item option outward and have opposite direction on previous index scale back in
            //Activate icon colors
            popOutMenu.m_buttons[index].transform.GetChild(1).gameObject.SetActive(true);
            LeanTween.scale(popOutMenu.m_buttons[index].gameObject, Vector3.one * selectedItemScale, 0.25f).setEase(LeanTweenType.easeOutCirc);

            if(previousActiveIndex >= 0)
            {
                LeanTween.scale(popOutMenu.m_buttons[previousActiveIndex].gameObject, Vector3.one, 0.1f).setEase(LeanTweenType.easeInCirc);
                popOutMenu.m_buttons[previousActiveIndex].transform.GetChild(1).gameObject.SetActive(false);
            }

            previousActiveIndex = index;
        }
        else
        {
            //Line overlap condition
            if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.3f &&
                Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.3f)
            {
                // When the stick points at an empty slot on a diagonal, selection falls back to a
                // neighbouring slot. The sign of the raw angle decides which side is tried.
                float angle = Mathf.Atan2(InputManager.GetAxis(InputManager.InputAction.LeftStickY), InputManager.GetAxis(InputManager.InputAction.LeftStickX)) * Mathf.Rad2Deg * -1 + 90f;
                // Index - 1 > 0 means slot 0 is never reached through this path.
                if (angle > 0 && index - 1 > 0)
                    PointerOn(index - 1);
                if (angle < 0 && index + 1 <= 8)
                {
                    //Special case for looping from last index to zero
                    if (index + 1 == 8)
                    {
                        PointerOn(0);
                        return;
                    }
                    PointerOn(index + 1);
                }
            }
        }
    }
    /// <summary>
    /// Make sure this bool is disabled
    /// </summary>
    private void OnDestroy()
    {
        isEnabled = false;
        // The static instance is only cleared when it still points at this wheel, so a newer wheel
        // keeps its reference.
        if(instance == this)
        {
            instance = null;
        }
    }
    /// <summary>
    /// Make sure this dock wheel isn't also open when item wheel is closed
    /// as well as reset all main menu positions on close
    /// </summary>
    private void OnDisable()
    {
        isEnabled = false;
        // The dock wheels stay hidden while peeking mode is active.
        if (ConsoleInteractionHandler.Instance.consolePeekingMode.isActive == false)
        {
            ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);
            ConsoleCharacterHandler.Instance.expandedWheel.gameObject.SetActive(true);
        }

        //Cancel event from triggering after closing wheel
        ConsoleInteractionHandler.Instance.receivingHoldFrom = null;

        LeanTween.cancel(gameObject);
        LeanTween.cancel(rectTransform.gameObject);

        //Trigger active button OnLeftClick() so justSelected doesn't show up for partially used items in the inventory
        //when you switch a HUD panel (the same button you enter this wheel with). There is other code associated with
        //the updating of this sort of stuff
        popOutMenu.m_buttons[currentItemSelectionId].OnLeftClick();
        for (int i = 0; i < popOutMenu.m_buttons.Length; i++)
        {
            HUD_ActionPopupElement button = popOutMenu.m_buttons[i];
            button.ClearItem();
            // Scale is set to zero so the next opening animates every slot up from nothing.
            button.gameObject.transform.localScale = Vector3.zero;
        }

        //Give player movement back
        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
    }
    /// <summary>
    /// Closes the wheel when the trigger is released, updates the circle sprite,
    /// handles the stick selection and the use of healing items
    /// </summary>
    private void Update()
    {
        if (HUD_ActionPanelMulti.Instance().GetCurrentCategory() == HudItem.ItemCatagory.WEAPONS)
        {
            // In the inventory category the wheel only stays open while the right trigger is held,
            // and letting go closes it.
            if (InputManager.GetAxis(InputManager.InputAction.TriggerRight) == 0.0f)
            {
                UnityEngine.Debug.Log("[ITEMWHEELHANDLER] Close...");
                gameObject.SetActive(false);
                return;
            }
        }

        // isEnabled is set again every frame because a second wheel's OnDisable or OnDestroy may
        // have cleared the shared static.
        isEnabled = true;

        // Update Circle
        if (Time.frameCount % 15 == 0)
        {
            CVentanaVisorMundo mundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
            circleSprite.sprite = mundo.GetDescEscenario().Is2D() ? exteriorCircle : interiorCircle;
        }

        if (gameObject.activeSelf)
        {
            //Make sure this action is only called when the wheel is open, or it will call
            //every frame when the mouse is clicked/moved
            isFocused();

            // An empty selected slot skips the heal logic and the heal prompt, which keeps
            // whatever state it already had.
            if(popOutMenu.m_buttons[currentItemSelectionId].m_prefab == null)
                return;

            IdElem.Val itemType = popOutMenu.m_buttons[currentItemSelectionId].m_prefab.m_itemInterfazID;

            // Handling heal screen text logic
            if (itemType == IdElem.Val.ELEM_BOTIQUIN || itemType == IdElem.Val.ELEM_LATA_COMIDA)
            {
                CBicho bicho = MiscConsolas.Pri_GetBichoSeleccionado();
                // The heal prompt and healing are only available while the selected character is
                // below starting health.
                if (bicho.GetVidaActual() < bicho.GetVidaInicial())
                {
                    if (!healInfo.activeSelf)
                        healInfo.SetActive(true);

                    // Healing Items
                    if (InputManager.GetAxis(InputManager.InputAction.TriggerRight) > InputManager.AxisDeadZoneUp)
                    {
                        CBicho candidate = bicho.GetContenedor().GetBichoDeTipo((itemType == IdElem.Val.ELEM_BOTIQUIN ? TipoBicho.TipoBicho_OBJ_BOTIQUIN : TipoBicho.TipoBicho_OBJ_LATA_COMIDA), null);
                        CBicho inventoryOwner = bicho;

                        if (HUD_Inventory.Instance().ObjetoEsUsableDesdeInventario(candidate, inventoryOwner))
                        {
                            TOrdenUsuario orden = new TOrdenUsuario();
                            orden.RellenaValoresPorDefecto();
                            HUD_Inventory.Instance().RellenaOrdenUsuarioDesdeInventarioPorObjeto(orden, candidate);
                            if (orden.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO)
                            {
                                CSubInterfaz id = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(inventoryOwner);
                                if (id != null)
                                {
                                    id.MandaOrden(orden, false);

                                    //Do locally since items with 0 still show up when entering the wheel since the
                                    //game doesn't update the object until scene switch or drop/pickup
                                    if (candidate.GetNumberInInventory() == 0)
                                    {
                                        popOutMenu.m_buttons[currentItemSelectionId].ClearItem();
                                        LeanTween.scale(popOutMenu.m_buttons[currentItemSelectionId].gameObject, Vector3.one * emptyItemScale, 0.05f).setEase(LeanTweenType.easeOutCirc);
                                        popOutMenu.m_buttons[currentItemSelectionId].transform.GetChild(1).gameObject.SetActive(false);
                                        healInfo.SetActive(false);

                                        for (int i = 0; i < popOutMenu.m_buttons.Length; i++)
                                        {
                                            if (popOutMenu.m_buttons[i].m_prefab != null)
                                            {
                                                currentItemSelectionId = i;
                                                break;
                                            }
                                        }
                                    }

                                    //Pulse the icon to show the item was used
                                    LeanTween.scale(popOutMenu.m_buttons[currentItemSelectionId].m_IconImage.gameObject, Vector3.one * 1.25f, 0.1f).setOnComplete(() =>
                                    { LeanTween.scale(popOutMenu.m_buttons[currentItemSelectionId].m_IconImage.gameObject, Vector3.one, 0.1f); });
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (healInfo.activeSelf)
                        healInfo.SetActive(false);
                }
            }
            else
            {
                if (healInfo.activeSelf)
                    healInfo.SetActive(false);
            }
        }
    }
    private float normaliseAngle(float angle)
    {
        // The C# % operator keeps the sign of the dividend, so a negative remainder gets 360
        // added. For example, -30 % 360 = -30, which becomes 330.
        angle %= 360;
        if (angle < 0) angle += 360;
        return angle;
    }
    /// <summary>
    /// Used internally to close menu child object when toggling between inventory
    /// wheel and the object wheel. This is the only way I could get around child objects
    /// cancelling events while the parent was responsible for them.
    /// </summary>
    public void SetIgnoreNextActivation()
    {
        ignoreNextActivation = true;
    }
}
