using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class BonusBook : MonoBehaviour
{
    public GameObject m_bonusBookParent;
    private GameObject m_bonusBookInstance;

    public TextMeshProUGUI helpText;
    public GameObject continueButton;
    private CGestorAplicacion.TModo m_entryMode = CGestorAplicacion.TModo.MODO_JUEGO;

    private void OnEnable()
    {      
        TMP_SpriteAsset spriteAsset = FontResources.getFontSpriteAsset("1.3");
        helpText.text = KeyBindInfo.ParseHotKey(LocalizationManager.GetTranslation("Additionals/NOTEBOOK_EXIT"), false);

        if (spriteAsset != null)
        {   
            helpText.spriteAsset = spriteAsset;
        }
    }

    /// <summary>
    /// The prefab is loaded once through Addressables and reused; m_open is set before loading
    /// finishes.
    /// </summary>
    public void onBonusBookOpen()
    {
        m_open = true;

        // give the asset a parent so system knows the position prefab is supposed to be in        
        if (m_bonusBookInstance == null)
        {
            AssetReference bonusBookAsset = MapData.Instance().getBonusBookAssetRef();
           
            if (bonusBookAsset != null)
            {
                // pull the prefab into the scene
                bonusBookAsset.Instantiate(m_bonusBookParent.transform, false).Completed += onLoadedBook;
            }
        }
        else
        {
            onBonusBookOpenLoaded();
        }
    }

    private void onLoadedBook(AsyncOperationHandle<GameObject> obj)
    {
        // get a reference to the new instance
        m_bonusBookInstance = obj.Result.gameObject;
        onBonusBookOpenLoaded();
    }

    /// <summary>
    /// The entry mode is captured before switching to MODO_COLECCIONARIO so closing can return to
    /// the in-game menu or gameplay.
    /// </summary>
    private void onBonusBookOpenLoaded()
    {
        // CLOSE the menu ready for when it is needed
        gameObject.SetActive(false);

        // set the manager mode to what it needs to know
        m_entryMode = Globals.g_pGestorAplicacion.GetTipoModoActivo();

        // exit early if there is no bonus book
        if (!hasBonusBook())
        {
            return;
        }

        // START showing the menu in game
        gameObject.SetActive(true);

        //NOTE: this might be doing the job of an fsm!!!
        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_COLECCIONARIO);


        int childCount = m_bonusBookInstance.transform.childCount;
        CGestorChichinabos gestorChichinabos = Globals.g_pMundo.GetIntendencia().GetGestorChichinabos();
        // Child i of the book is shown only if collectible i is obtained, so child order must
        // match collectible ids.
        for (int i = 0; i < childCount; i++)
        {
            bool active = gestorChichinabos.EstaChichinaboConseguido(i) ? true : false;
            m_bonusBookInstance.transform.GetChild(i).gameObject.SetActive(active);
        }
    }

    public bool hasBonusBook()
	{
		if (MapData.Instance().getBonusBookAssetRef() != null)
		{
            return true;
		}
		else
		{
            return false;
		}
    }

    private bool m_open;
    public bool IsBonusBookOpen()
    {
        return m_open;
    }

    public void Update()
    {
        // Input is ignored while the issue report screen is open in the public beta.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
        {
            return;
        }

        if (m_bonusBookInstance != null)
        {
            // From MODO_AVISOINTENDENCIA the book closes on A or a click and leaves the
            // application mode unchanged; otherwise B, a click or Escape closes it and restores
            // the mode.
            if (m_entryMode == CGestorAplicacion.TModo.MODO_AVISOINTENDENCIA)
            {
                if (!continueButton.activeInHierarchy)
                {
                    helpText.gameObject.SetActive(false);
                    continueButton.SetActive(true);
                }

                if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0) || Input.GetKeyUp(KeyCode.Escape) || InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
                {
                    m_open = false;
                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (!helpText.gameObject.activeInHierarchy)
                {
                    helpText.gameObject.SetActive(true);
                    continueButton.gameObject.SetActive(false);
                }

                if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0) || Input.GetKeyUp(KeyCode.Escape) || InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
                {
                    m_open = false;
                    gameObject.SetActive(false);
                    if (m_entryMode == CGestorAplicacion.TModo.MODO_MENUINGAME)
                    {
                        //NOTE: this might be doing the job of an fsm!!!
                        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_MENUINGAME);
                    }
                    else
                    {
                        //NOTE: this might be doing the job of an fsm!!!
                        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
                    }
                }
            }
        }
    }
}
