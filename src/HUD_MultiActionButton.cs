/*
 * Shows one HUD action item as a clickable button with an icon, key-binding label and, for panel
 * weapons, an ammo count. SetItem fills the button from a HudItem and ClearItem blanks it. A left
 * click sends the item's virtual key and reports the use to the action panel. A right click opens
 * or closes the item's pop-out menu and syncs the pop-out and back buttons. Update refreshes ammo
 * each frame, hides the pop buttons in states where they don't apply, shows a tooltip after a 1.5
 * second hover, and on console refreshes the key label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;
using TMPro;
using Coffee.UIExtensions;

/// <summary>
/// An HUD action button
/// </summary>
public class HUD_MultiActionButton : MonoBehaviour,
IPointerClickHandler,
IPointerEnterHandler,
IPointerExitHandler
{
    public HudItem currentSelection
    {
		get
		{
			return m_prefab;
		}
    }

    /// <summary>
    /// Passed to the action panel's toggleMenu on right click to pick which pop-out list opens.
    /// </summary>
    public HudItem.ItemCatagory m_catagory; //catagory of item
	private HudItem m_prefab;    //Contains the relevant data
    public TextMeshProUGUI m_KeyText;//The text for the keyboard binding
    public GameObject m_keyTextBox;
    public TextMeshProUGUI m_ammoText;//Running count of ammo
    public GameObject m_ammoTextBox;
	public Image m_backgroundImage;//The background image
	public Button m_backgroundButton;//The background button
    public Image m_IconImage;//The item icon
    /// <summary>
    /// Ammo display, lock effects and the background clear in ClearItem apply only when this is
    /// false.
    /// </summary>
    public bool bottomButtons; //are these the bottom buttons on the hud? false means it's an action panel button
	private bool m_highlight; //whether or not to highlight the icon
    TInfoAliado infoAliado;
    TInfoAliado prevAliado = null;

    UIEffect buttonEffect;
    UIEffect iconEffect;

    [SerializeField]
    GameObject popOutButton;

    [SerializeField]
    GameObject popBackButton;

    /// <summary>
    /// Gates OnLeftClick; DisableButton clears it when the shown weapon has no ammo.
    /// </summary>
    bool enableButton;

    [HideInInspector]
    public bool hasItemsInPanel;

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Runs before the effects are cached, so it only relies on m_IconImage and the key text
        // box.
        ClearItem();
        enableButton = true;
        if (!bottomButtons)
        {// we're a panel button, and will only light up when the user will need to make a selection
            // The UIEffect components are only looked up on panel buttons, so SetItem's lock
            // visuals do nothing on bottom buttons.
            buttonEffect = GetComponent<UIEffect>();
            iconEffect = m_IconImage.GetComponent<UIEffect>();
        }
        if (popOutButton != null)
        {
            popOutButton.SetActive(false);
        }
        if (popBackButton != null)
        {
            popBackButton.SetActive(false);
        }
    }

    //return the HudItem
    public HudItem GetHudItem()
    {
        return m_prefab;
    }

    public void TogglePopoutButton()
    {
        // Acts only while the action panel menu is closed, showing the pop-out button exactly when
        // there are items in the panel and hiding the back button.
        if (popOutButton == null || popBackButton == null)
        {
            return;
        }
        if (HUD_ActionPanelMulti.Instance() != null && !HUD_ActionPanelMulti.Instance().m_menu.gameObject.activeSelf)
        {
            if (hasItemsInPanel && popOutButton.activeInHierarchy)
            {
                return;
            }
            if (popOutButton.activeSelf != hasItemsInPanel)
            {
                popOutButton.SetActive(hasItemsInPanel);
            }
            if (popBackButton.activeSelf)
            {
                popBackButton.SetActive(false);
            }

        }
    }

    private bool hover, toolTipOn;
    /// <summary>
    /// Counts down while hovering; the tooltip appears when it reaches zero, and pointer exit
    /// resets it.
    /// </summary>
    private float currentHoverTime = 1.5f;
    private void DisableButton(int count)
    {
        // Zero or negative ammo turns the count red and blocks clicks, e.g. 0 rounds disables and
        // 3 rounds re-enables.
        if (count <= 0)
        {
            m_ammoText.color = Color.red;
            enableButton = false;
        }
        else
        {
            m_ammoText.color = Color.white;
            enableButton = true;   
        }
    }
    private void WeaponAmmo()
    {
        if (m_prefab == null)
        {
            ResetButton();
        }

        // Ammo is shown only on panel buttons with an item, and not while the multiple-selection
        // sub-interface is active.
        if (m_prefab != null && !bottomButtons && Globals.g_pJuego != null && Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple())
        {
            // If there is no active sub-interface, the ally info from an earlier frame is used.
            if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null)
            {
                infoAliado = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho().GetInfoAliado();
            }

            switch (m_prefab.m_itemInterfazID)
            {
                case IdElem.Val.ELEM_METRALLETA:
                    m_ammoTextBox.SetActive(true);
                    m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasMetralleta);
                    DisableButton((int)infoAliado.uNumBalasMetralleta);
                    break;
                case IdElem.Val.ELEM_RIFLE:
                    m_ammoTextBox.SetActive(true);
                    m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasRifle);
                    DisableButton((int)infoAliado.uNumBalasRifle);
                    break;
                case IdElem.Val.ELEM_RIFLECORTO:
                    //32000 means the ammo box is set to empty and shouldn't be displayed
                    if (infoAliado.uNumBalasRifleCorto == 32000)
                    {
                        // Leaving here skips DisableButton, so the button keeps whatever clickable
                        // state it had before.
                        m_ammoTextBox.SetActive(false);
                        break;
                    }

                    m_ammoTextBox.SetActive(true);
                    m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasRifleCorto);
                    DisableButton((int)infoAliado.uNumBalasRifleCorto);
                    break;
                case IdElem.Val.ELEM_BAZOOKA:
                    m_ammoTextBox.SetActive(true);
                    m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasBazooka);
                    DisableButton((int)infoAliado.uNumBalasBazooka);
                    break;
            }
        }
    }
    private void Update()
    {
        WeaponAmmo();

        // On the console HUD only the ammo refresh runs each frame.
        if(HUD_ConsoleHUDManager.Instance != null)
        {
            return;
        }

        if(Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO
            && HUD_GameToUnity.Instance().m_bottomRightPanel.m_popOutPanel.activeInHierarchy)
        {
            //disable popouts if new interface shows up
            OnRightClick();
        }

        //disable back button if main panel is closed.
        CSupraInterfaz c_supraInterfaz = Globals.g_pJuego != null ? Globals.g_pJuego.GetSupraInterfaz() : null;

        // The returns in this block also skip the hover tooltip and key label refresh for that
        // frame.
        if (c_supraInterfaz != null && c_supraInterfaz.GetSubInterfazActivo() != c_supraInterfaz.GetSubInterfazMultiple())
        {
            if (c_supraInterfaz.GetSubInterfazActivo() == null)
            {
                return;
            }
            // A dead or dying character, or one with token "WHISKY", gets no pop-out or back
            // button.
            if (c_supraInterfaz.GetSubInterfazActivo().GetBicho().EstaMuertoOMuriendo() ||
                c_supraInterfaz.GetSubInterfazActivo().GetBicho().GetToken() == "WHISKY")
            {
                if (popBackButton != null && popBackButton.activeSelf)
                {
                    popBackButton.SetActive(false);
                }

                if (popOutButton != null && popOutButton.activeSelf)
                {
                    popOutButton.SetActive(false);
                }
            }
            if (!hasItemsInPanel && popBackButton != null && popBackButton.activeSelf)
            {
                //if button won't open up any new panels, disable the main panel
                //this is because the client isn't disabling the menu when there are no more items to be found
                HUD_ActionPanelMulti.Instance().m_menu.gameObject.SetActive(false);
            }
            // Keeps the back button in step with the menu: once the menu is closed, the back
            // button goes too.
            if (popBackButton != null && popBackButton.activeSelf && !HUD_ActionPanelMulti.Instance().m_menu.gameObject.activeInHierarchy)
            {
                popBackButton.SetActive(false);
            }
        }

        if (hover)
        {
            // The tooltip text is looked up as "KeybindStrings/" plus the item's virtual key, and
            // shown only once per hover.
            if (currentHoverTime > 0)
            {
                currentHoverTime -= Time.deltaTime;
            }
            else
            {
                if (m_prefab != null)
                {
                    if (!toolTipOn)
                    {
                        HudComponents.Instance().ToogleTooltip(true, LocalizationManager.GetTranslation("KeybindStrings/"+m_prefab.m_virtualKey));
                        toolTipOn = true;
                    }
                }
            }
        }
        if (ConsoleInteractionHandler.Instance != null)
        {
            // Reached only when there is a console interaction handler but no console HUD manager.
            RefreshKeyBindText();
        }
    }
    private void OnDisable()
    {
        //If this is disable - turn off the tooltip
        HudComponents.Instance().ToogleTooltip(false, "");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        switch (eventData.button)
        {
            case PointerEventData.InputButton.Left:
                OnLeftClick();
                break;
            case PointerEventData.InputButton.Right:
                OnRightClick();
                break;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hover = true;
        m_highlight = true;
        if (m_prefab != null)
        {
            // Highlight state is also kept in m_highlight so a later SetItem uses the highlight
            // icon.
            m_IconImage.sprite = m_prefab.m_highlightIcon;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hover = false;
        if (toolTipOn)
        {
            HudComponents.Instance().ToogleTooltip(false, "");
        }
        toolTipOn = false;
        currentHoverTime = 1.5f;
        m_highlight = false;
        if (m_prefab != null) { 
            m_IconImage.sprite = m_prefab.m_icon;
        }
    }

    public void OnLeftClick()
    {
        if (m_prefab != null && enableButton)
        {
            UnityToGame.SendVirtualKeyPress(m_prefab.m_virtualKey);
            // Examine, stance and target items are only sent as key presses; other categories are
            // also reported to the action panel.
            if (m_prefab.m_itemCatagory != HudItem.ItemCatagory.EXAMINE && m_prefab.m_itemCatagory != HudItem.ItemCatagory.STANCE && m_prefab.m_itemCatagory != HudItem.ItemCatagory.TARGET)
            {
                // do not remove item - only items picked from the panel listing
                HUD_ActionPanelMulti.Instance().UpdateUsableItemFromPopupMenu(m_prefab);
            }
        }
    }
    public void OnRightClick()
    {
        // Only items with panel contents open a menu, and examine, stance and target items never
        // toggle one.
        if (m_prefab != null && hasItemsInPanel)
        {
            if (m_prefab.m_itemCatagory != HudItem.ItemCatagory.EXAMINE && m_prefab.m_itemCatagory != HudItem.ItemCatagory.STANCE && m_prefab.m_itemCatagory != HudItem.ItemCatagory.TARGET)
            {
                HUD_ActionPanelMulti.Instance().toggleMenu(m_catagory);
            }
            
            if (ConsoleInteractionHandler.Instance == null && HUD_ActionPanelMulti.Instance().m_menu != null)
            { // console doesn't work with these trick swapping buttons, so do not do this if we are in console
                // The back button mirrors whether the menu is now open.
                if (HUD_ActionPanelMulti.Instance().m_menu.gameObject.activeSelf == false)
                {
                    popBackButton.SetActive(false);
                }
                else
                {
                    popBackButton.SetActive(true);
                }
            }
            
        }
        // With nothing to open, a right click acts as a close: an open menu and its back button
        // are hidden.
        if (m_prefab == null || !hasItemsInPanel)
        {
            if (popBackButton != null && popBackButton.activeSelf)
            {
                if (ConsoleInteractionHandler.Instance == null)
                { // console doesn't work with these trick swapping buttons, so do not do this if we are in console
                    HUD_ActionPanelMulti.Instance().m_menu.gameObject.SetActive(false);
                    popBackButton.SetActive(false);
                }
            }
        }
    }

    /**
     * Reset button back so that no ammounts are displayed
     * */
    public void ResetButton()
    {
        // Bottom buttons never show ammo, so they are left untouched.
        if (!bottomButtons)
        {
            m_ammoTextBox.SetActive(false);
            enableButton = true;
        }
    }

    public void RefreshKeyBindText() {
        if (!m_prefab) return;
        // aKeyString caches the last label, so the text and box are only updated when the key
        // string changes; an empty string hides the box.
        if (aKeyString==m_prefab.getKeyString()) return;
        aKeyString = m_prefab.getKeyString();
        bool visible = (aKeyString != "");
        if (m_keyTextBox) m_keyTextBox.SetActive(visible);
        if (m_KeyText)
        m_KeyText.text = aKeyString;
    }

    private string aKeyString;
    
	/** set the item object
	 */
    public void SetItem(HudItem aItem, bool aIsActiveFLag, bool aIsHighlightedFlag)
    {
        m_prefab = aItem;
        ResetButton();
        // When the flag is false the item is stored but icon and label keep their previous look.
        if (aIsActiveFLag)
        {
            string keyString = aItem.getKeyString();
            bool visible = (keyString != "");
            if (!bottomButtons)
            {
                // effectFactor 1 applies the lock effect to button and icon, and 0 removes it.
                if (aItem.isLocked)
                {// lock the popupmenu button
                    if (buttonEffect != null)
                    {
                        buttonEffect.effectFactor = 1.0f;
                    }
                    if (iconEffect != null)
                    {
                        iconEffect.effectFactor = 1.0f;
                    }
                }
                else
                {//otherwise make sure to make it clickable
                    if (buttonEffect != null)
                    {
                        buttonEffect.effectFactor = 0.0f;
                    }
                    if (iconEffect != null)
                    {
                        iconEffect.effectFactor = 0.0f;
                    }
                }
            }
            
            if (m_keyTextBox != null)
            {
                m_keyTextBox.SetActive(visible);
            }
            if (m_KeyText != null)
            {
                m_KeyText.text = keyString;
            }

            if (m_highlight)
            {
                m_IconImage.sprite = aItem.m_highlightIcon;
            }
            else
            {
                // The console icon is used whenever a console HUD manager exists, unless the
                // button is highlighted.
                if(HUD_ConsoleHUDManager.Instance != null)
                {
                    m_IconImage.sprite = aItem.m_consoleIcon;
                }
                else
                    m_IconImage.sprite = aItem.m_icon;
            }
            m_IconImage.color = Color.white;
            // On non-console setups the background is made visible again after ClearItem hid it.
            if(ConsoleInteractionHandler.Instance == null) GetComponent<Image>().color = Color.white;

        }
    }

    /**
     * Clear item so that the button is blank
     */
    public void ClearItem()
    {
        m_prefab = null;

        if (m_keyTextBox != null)
        {
            m_keyTextBox.SetActive(false);
        }

        m_IconImage.sprite = null;
        m_IconImage.color = Color.clear;
        // The background is hidden only for non-console panel buttons, which matches when SetItem
        // restores it.
        if (HUD_ConsoleHUDManager.Instance == null && !bottomButtons) GetComponent<Image>().color = Color.clear;
    }


}
