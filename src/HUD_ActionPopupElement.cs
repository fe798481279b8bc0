/*
 * A HUD popup slot shows one HudItem (icon, key label, ammo count) and sends its virtual key when
 * the slot is left-clicked. SetData fills the slot, and ClearItem empties it. Off console, Update
 * re-reads the active unit's ammo every frame and, through DisableButton, sets enableButton, which
 * OnLeftClick checks before it acts. The pointer enter and exit handlers keep the hover flags and
 * highlight sprite that Update's tooltip timer and SetData read. UIEffect grey-out only runs when
 * Awake found no console HUD manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Coffee.UIExtensions;
using I2.Loc;

public class HUD_ActionPopupElement : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

    /// <summary>
    /// Item currently shown in the slot. Null means the slot is empty, and every method that uses
    /// it checks for that first.
    /// </summary>
    public HudItem m_prefab;

    public Image m_backgroundImage;
    public Button m_backgroundButton;
    public Image m_IconImage;
    bool m_highlight;

    public TextMeshProUGUI m_KeyText;
    public GameObject m_keyTextBox;
    TInfoAliado infoAliado;
    TInfoAliado prevAliado;

    UIEffect buttonEffect;
    UIEffect iconEffect;

    public TextMeshProUGUI m_ammoText;
    public GameObject m_ammoTextBox;

    /// <summary>
    /// Seconds left before the tooltip appears. Update counts it down and OnPointerExit resets it
    /// to 1.5.
    /// </summary>
    private float currentHoverTime = 1.5f;

    /// <summary>
    /// When false, OnLeftClick ignores clicks. Only DisableButton and ResetButton change it.
    /// </summary>
    bool enableButton;

    private void Awake()
    {
        enableButton = true;
        if (HUD_ConsoleHUDManager.Instance == null)
        {
            // The effects are fetched only when there is no console HUD manager. On console they
            // stay null, so ResetButton and the grey-out in SetData do nothing.
            buttonEffect = GetComponent<UIEffect>();
            iconEffect = m_IconImage.GetComponent<UIEffect>();
        }
    }

    void DisableButton(int count)
    {
        // A count of 0 or less turns the ammo text red and blocks clicks. For example, 0 rifle
        // rounds makes the button unusable, and a refill to 3 enables it again on the next
        // refresh.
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

    /// <summary>
    /// Reads the active unit's ammo for the weapon this button holds; items without ammo reset
    /// the box and the button.
    /// </summary>
    void WeaponAmmo()
    {
        if (m_prefab == null)
        {
            ResetButton();
            return;
        }
        infoAliado = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho().GetInfoAliado();

        // Each weapon case shows its own ammo counter and gates the button on it. Any other item
        // hides the box through ResetButton.
        switch (m_prefab.m_itemInterfazID)
        {
            case IdElem.Val.ELEM_METRALLETA:
                m_ammoTextBox.SetActive(true);
                m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasMetralleta);
                DisableButton((int)infoAliado.uNumBalasMetralleta);
                break;
            case IdElem.Val.ELEM_RIFLECORTO:
                // At exactly 32000 the box is hidden and DisableButton is skipped, so enableButton
                // keeps whatever value it had before.
                if (infoAliado.uNumBalasRifleCorto == 32000)
                {
                    m_ammoTextBox.SetActive(false);
                }
                else
                {
                    m_ammoTextBox.SetActive(true);
                    m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasRifleCorto);
                    DisableButton((int)infoAliado.uNumBalasRifleCorto);
                }
                break;
            case IdElem.Val.ELEM_BAZOOKA:
                m_ammoTextBox.SetActive(true);
                m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasBazooka);
                DisableButton((int)infoAliado.uNumBalasBazooka);
                break;
            case IdElem.Val.ELEM_RIFLE:
                m_ammoTextBox.SetActive(true);
                m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasRifle);
                DisableButton((int)infoAliado.uNumBalasRifle);
                break;
            case IdElem.Val.ELEM_DISPARAR_ARPON:
                m_ammoTextBox.SetActive(true);
                m_ammoText.text = NumberStringCache.getNumberD1((int)infoAliado.uNumBalasArpon);
                DisableButton((int)infoAliado.uNumBalasArpon);
                break;
            default:
                ResetButton();
                break;
        }

    }

    void Update() {


        if (HUD_ConsoleHUDManager.Instance == null)
        {
            WeaponAmmo();
        }

        // The tooltip needs 1.5 seconds of continuous hover. At 60 fps that is about 90 frames of
        // deltaTime before the text is requested. toolTipOn makes sure it is requested once per
        // hover.
        if (hover) {
			if (currentHoverTime > 0) {
                currentHoverTime -= Time.deltaTime;
                return;
            }
			if (m_prefab != null && !toolTipOn) {
                // The tooltip text is the localized entry under "KeybindStrings/" plus the item's
                // virtual key.
                HudComponents.Instance().ToogleTooltip(true, LocalizationManager.GetTranslation("KeybindStrings/" + m_prefab.m_virtualKey, true, 0, true, false, null));
                toolTipOn = true;
            }
        }
    }

    //------------
    public void OnPointerClick(PointerEventData eventData)
    {
        int pointerButtonID = (int) eventData.button;

        // Left (0) and right (1) buttons are routed. A middle click falls through and is ignored.
        switch (pointerButtonID)
        {
            case 0:
                OnLeftClick();
                break;
            case 1:
                OnRightClick();
                break;
        }
    }

    bool hover;
    bool toolTipOn;

    //------------------
    public void OnPointerEnter(PointerEventData eventData)
    {
        hover = true;
        m_highlight = true;
		if (m_prefab != null) {
            m_IconImage.sprite = m_prefab.m_highlightIcon;
        }
    }

    //------------------
    public void OnPointerExit(PointerEventData eventData)
    {
        hover = false;
        if (toolTipOn)
        {
            HudComponents.Instance().ToogleTooltip(false, "");
        }
        toolTipOn = false;

        // Resetting the timer here makes each new hover wait the full delay again.
        currentHoverTime = 1.5f;
        m_highlight = false;
        if (m_prefab != null)
        {
            m_IconImage.sprite = m_prefab.m_icon;
        }
    }
    private void OnDisable()
    {
       // Hides the tooltip without checking toolTipOn, so a slot disabled while hovered leaves no
       // tooltip behind.
       HudComponents.Instance().ToogleTooltip(false, "");
    }
    void ResetButton()
    {
        // Only acts where Awake found the UIEffect, which means off console.
        if (buttonEffect != null)
        {
            m_ammoTextBox.SetActive(false);
            enableButton = true;
        }
    }

    //------------
    public void SetData(HudItem aItem, bool aIsActiveFLag, bool aIsHighlightedFlag)
    {
        //aIsActiveFLag attribute is used to preventively handle cases in which the standard keyboard is updated for the 'active' state
        //independently of the Unity UI
        if (!aIsActiveFLag)
        {
            //aItem is ignored
            return;
        }


        if (HUD_ConsoleHUDManager.Instance == null)
        {
            WeaponAmmo();
        }

        // Storing the item before the sprite logic lets OnPointerExit and later updates swap icons
        // for this item.
        m_prefab = aItem;

        
        if (buttonEffect != null)
        {

            // The locked state turns on the effect and drops the color on both the background and
            // the icon together.
            if (aItem.isLocked)         // grey out, I can't afford this custom skill
            {
                buttonEffect.effectFactor = 1;
                iconEffect.effectFactor = 1;
                buttonEffect.colorFactor = 0;
                iconEffect.colorFactor = 0;
            }
            else // ok
            {
                buttonEffect.effectFactor = 0;
                iconEffect.effectFactor = 0;
                buttonEffect.colorFactor = 1;
                iconEffect.colorFactor = 1;
            }

        }


        string characterString = aItem.getKeyString();
        // An empty key string hides the key box.
        bool enableKey = characterString != "";
        if (m_keyTextBox != null)
            m_keyTextBox.SetActive(enableKey);
        if (m_KeyText != null)
            m_KeyText.text = characterString;

        if (HUD_ConsoleHUDManager.Instance != null)
        {
            m_IconImage.sprite = aItem.m_consoleIcon;
        }
        else
        {
            m_IconImage.sprite = aItem.m_icon;
        }

        // This choice overrides the sprite set just above. If the pointer is already over the
        // slot, the highlight icon is shown at once.
        if (m_highlight)
        {
            m_IconImage.sprite = aItem.m_highlightIcon;
        }
        else
        {
            if (HUD_ConsoleHUDManager.Instance != null)
            {
                m_IconImage.sprite = aItem.m_consoleIcon;
            }
            else
            {
                m_IconImage.sprite = aItem.m_icon;
            }
        }

        m_IconImage.color = Color.white;

        // Unity keyboard has background alpha 0
        if (ConsoleInteractionHandler.Instance == null)
        {
            GetComponent<Image>().color = Color.white;
        }
        
    }

    public void ClearItem()
    {
      if (m_keyTextBox != null)
          m_keyTextBox.SetActive(false);
      if (m_KeyText != null)
          m_KeyText.text = "";
      
      // A clear color and null sprite make the icon invisible while the slot's GameObject stays
      // active.
      m_IconImage.sprite = null;
      m_IconImage.color = Color.clear;
      // Unity keyboard has background alpha 0
      if (HUD_ConsoleHUDManager.Instance == null)
      {
          GetComponent<Image>().color = Color.clear;
      }
      m_prefab = null;
    }

    public bool hasItemAvailable()
    {
        return m_prefab != null;
    }

    public HudItem getItem()
    {
        return m_prefab;
    }

    //------------
    public void OnLeftClick()
    {
        //Below enableButton boolean is used when no ammo and button is greyed out blocking any interaction while working with HUD elements,
        //needed for HUD Editor, which is enabled on the in-matchroom ATREZZO
        if (m_prefab != null && enableButton)
        {
            // The menu is closed and the usable item updated before the key press is sent, so the
            // game receives the press after the selection change.
            HUD_ActionPanelMulti.Instance().closeMenu(); // closes the popup menu
            HUD_ActionPanelMulti.Instance().UpdateUsableItemFromPopupMenu(m_prefab);
            // On console, deployable items, whistle and flute are only selected here. No key press
            // is sent for them.
            if (ConsoleInteractionHandler.Instance != null && (m_prefab.consoleItemDeployable || 
                m_prefab.m_itemInterfazID == IdElem.Val.ELEM_SILBATO || m_prefab.m_itemInterfazID == IdElem.Val.ELEM_FLAUTA))
            {
                //deployable items are the ones to select in our virtual platform in order to describe WHERE the item
                //is going to be used, however above item type is already selected, thus the second click is not needed
                //front/back arrows are used to change item
                return;
            }
            UnityToGame.SendVirtualKeyPress(m_prefab.m_virtualKey);
        }
        
    }

    //------------
    public void OnRightClick()
    {

    }
}
