using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

/// <summary>
/// HUD_CharacterSlot is a visible Character head and healthbar that is clickable and located at the top left of the screen,
/// during character select in campaign mode.
/// </summary>
public class HUD_CharacterSlot : MonoBehaviour, IPointerClickHandler
{
    public GameObject m_headContainer;  // the parent of the head
    public bool usedByButton = false;

    private GameObject m_modelPrefab;
    private GameObject m_headModelInstance;
    public Image m_healthBar;

    bool m_isDead = false;

    private IdAliado.Val m_characterAliadoID;

    private TJVKey m_key;


    public void Awake()
    {
        m_headModelInstance = null;
    }

    // Instantiate model and pass it data from game
    public void init(GameObject aModelPrefab, TJVKey aKey, IdAliado.Val aCharacterId)
    {
        m_modelPrefab = aModelPrefab;
        m_characterAliadoID = aCharacterId;

        if(gameObject.GetComponent<HUD_ShowToolTipOnHover>() != null)
        {
            // The localisation term is the character's English name upper-cased under
            // CharacterNames/.
            gameObject.GetComponent<HUD_ShowToolTipOnHover>().i2TermToShow = LocalizationManager.GetTranslation("CharacterNames/" + IdAliado.GetEnglishNameForAliadoID(m_characterAliadoID).ToUpper());
        }

        m_key = aKey;
        SetModel(aModelPrefab);
    }

    public GameObject GetHeadModel()
    {
        if (m_headModelInstance == null)
        {
            Debug.Log("No head set");
        }
        return m_headModelInstance;
    }
    
    public IdAliado.Val GetAliadoID()
    {
        return m_characterAliadoID;
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so the old and new heads briefly coexist.
    /// </summary>
    void SetModel(GameObject aModelPrefab)
    {
        if (m_headModelInstance != null)
        {
            Destroy(m_headModelInstance);
        }
        m_headModelInstance = Instantiate(aModelPrefab, m_headContainer.transform);
    }

    public void CenterCamera()
    {

        Misc.CentraCamaraEnBicho(IdAliado.GetPunteroAliadoPorId(m_characterAliadoID), -1);
    }

    // Change head in big center render, and then send message to GameCode to "control" character
    public void onSelectCharacter(bool byPassUIButton)
    {
        if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null)
        {
            CBicho currentControlledBicho = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho();
            // Clicking the already-controlled character only recentres the camera. No key press is
            // sent, which avoids toggling selection.
            if (currentControlledBicho != null && IdAliado.GetIdAliadoPorBicho(currentControlledBicho) == m_characterAliadoID && byPassUIButton)
            {
                if (HUD_CharacterSelect.Instance() != null && (HUD_ConsoleHUDManager.Instance == null))
                {
                    HUD_CharacterSelect.Instance().setBigHeadModel(m_modelPrefab, m_characterAliadoID);
                }
                Misc.CentraCamaraEnBicho(currentControlledBicho, -1);
                return;
            }
        }
        if (HUD_CharacterSelect.Instance() != null && (HUD_ConsoleHUDManager.Instance == null))
        {
            HUD_CharacterSelect.Instance().setBigHeadModel(m_modelPrefab, m_characterAliadoID);
        }

        // Selection reaches the game as the character's hotkey press.
        UnityToGame.SendVirtualKeyPress(m_key);
        HUD_GameToUnity.Instance().OnSelectCharacter();
        if (ConsoleInteractionHandler.Instance != null)
        {
            ConsoleInteractionHandler.Instance.currentCharacterId = m_characterAliadoID;
            ConsoleInteractionHandler.Instance.currentCharacterBicho = UnityToGame.GetOriginalGameObjectForPlayer(m_characterAliadoID);
        }
        if (TabletInteractionHandler.Instance != null)
        {
            TabletInteractionHandler.Instance.currentCharacter = m_characterAliadoID;
        }
    }

    // Draw lifebars
    void Update()
    {
        // update lifebars
        if (m_healthBar != null)
        {
            // Health arrives as a percentage and is scaled to a 0..1 fill. A negative value marks
            // death.
            float healthPercentage = UnityToGame.GetCharacterHealthPercentage(m_characterAliadoID)*0.01f;
            // handle death
            if (!m_isDead && healthPercentage < 0 && ConsoleInteractionHandler.Instance == null)
            {
                m_isDead = true;

                // swap to skull
                if (HUD_CharacterSelect.Instance() != null)
                {
                    GameObject skullObject = HUD_CharacterSelect.Instance().GetSkullPrefab();
                    if (skullObject != null)
                    {
                        // remember data
                        m_modelPrefab = skullObject;
                        // put it on head
                        SetModel(skullObject);
                    }
                }
            }
            // slowly lerp healthbar to new value
            m_healthBar.fillAmount = Mathf.Lerp(m_healthBar.fillAmount, healthPercentage, Time.deltaTime * 2);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Check if the right mouse button was pressed, but the game hasn't been paused
        // This is a really gross hack, but we have to do it since I cannot figure out why the normal
        // GUI_Component_Slot OnPointerDown and OnPointerUp events are not firing in the campaign
        // select head screens and doesn't really accomplish what we really actually require.
        if (eventData.button == PointerEventData.InputButton.Right &&
            Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
        {
            HUD_Inventory.Instance().openLeftPanel(UnityToGame.GetOriginalGameObjectForPlayer(m_characterAliadoID));
        }
    }
}
