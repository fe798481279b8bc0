/*
 * Runs the inventory screen. It opens the owner's left panel and a right or small panel for a
 * second character, tracks the highlighted grid cell, and carries one item between panels. Each
 * pick-up, put-down, drop or unstack first notifies the game-side inventory interface
 * (Globals.g_pInventario.GetInterfazInventario()) and then mirrors the outcome on the
 * HUD_InventoryPanel objects. The move state (move-from/move-to panels, m_moveItem, m_moveOffset,
 * m_isItemMoving) is filled by PickupItem, consumed by PutItemDown or DropItem, and cleared by
 * resetMove. Update runs each frame while the left panel is active: it handles hover tooltips,
 * cursors, close keys, feeds the hovered cell back to the game, and redraws fit highlights while
 * an item moves. Console and mouse play take different branches depending on whether
 * HUD_ConsoleHUDManager.Instance or ConsoleInteractionHandler.Instance exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using I2.Loc;
using TMPro;
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Slider = UnityEngine.UI.Slider;

/// <summary>
/// Single-instance component: the first Awake stores itself in s_instance, and later copies destroy
/// their own component; other code reaches it through Instance() and HasInstance().
/// </summary>
public class HUD_Inventory : MonoBehaviour
{
	/// <summary>
	/// NORMAL picks up and places items. EXCHANGE ignores grid clicks and lets onClickedHead open
	/// another character's panel. EXAMINE opens the notebook help for a clicked item. USE sends a
	/// heal or eat order for a clicked item. A right mouse click in Update returns to NORMAL.
	/// </summary>
	private enum Mode
	{
		NORMAL,
		EXCHANGE,
		EXAMINE,
		USE
	}

	/// <summary>
	/// One head shown in the head row: the ally it stands for plus its instantiated model.
	/// CreateHeads builds these, onClickedHead indexes them, and closeLeftPanel destroys them.
	/// </summary>
	private struct HeadItem
	{
		public IdAliado.Val m_aliadoId;

		public GameObject m_headInstance;
	}

	[Header("Colours")]
	public Color m_highlightColor;

	public Color m_lockColour;

	[Header("Gameobject References")]
	public GameObject m_headModelParent;

	public GameObject m_inventoryTilePrefab;

	[SerializeField]
	private GameObject consoleDropButton;

	[SerializeField]
	private GameObject consoleUnstackButton;

	[SerializeField]
	private GameObject consoleClipButton;

	[SerializeField]
	private GameObject consoleCancelButton;

	[SerializeField]
	private GameObject consoleUseButton;

	[Header("Panels")]
	public HUD_InventoryPanel m_leftInventory;

	public HUD_InventoryPanel m_rightInventory;

	public HUD_InventoryPanel m_smallInventory;

	public Image m_moveItemImage;

	public Image m_consoleCursorObject;

	public GameObject m_overlaysParent;

	public Text m_debugString;

	/// <summary>
	/// Prefab table searched linearly by m_IdVal in findInventoryItemPrefab; the first entry with a
	/// matching id wins.
	/// </summary>
	public InventoryItemData[] m_inventoryItemData;

	/// <summary>
	/// Besides the panel owner, CreateHeads only shows heads for allies in this list.
	/// </summary>
	public List<IdAliado.Val> validHeads = new List<IdAliado.Val>();

	/// <summary>
	/// Normal sprite for all three mode buttons (exchange, examine, use); m_exchangePressedImage is
	/// likewise the pressed sprite for all three.
	/// </summary>
	public Sprite m_exchangeNormalImage;

	[Header("Images & Sprites")]
	public Sprite m_exchangePressedImage;

	public Image m_exchangeImage;

	public Image m_examineImage;

	public Image m_useImage;

	[Header("Text References")]
	[SerializeField]
	private Text itemTitle;

	[SerializeField]
	private TextMeshProUGUI itemInfo;

	private static HUD_Inventory s_instance;

	/// <summary>
	/// One input event object reused for every click sent to the game; UnstackObject sets its
	/// ModifKeyState to 1 for a single call and then puts it back to 0.
	/// </summary>
	private TEvInput m_TEvInput;

	/// <summary>
	/// Target panel of the latest placement, set in OnLeftClickGrid. PutItemDown's snow-suit branch
	/// reads it, and so does the stacking tween callback, which runs after the move state has been
	/// reset.
	/// </summary>
	private HUD_InventoryPanel m_lastMoveToPanel;

	private Camera screenCamera;

	/// <summary>
	/// True only when UpdateItemHighlights found a placement that is in bounds and not blocked;
	/// OnLeftClickGrid refuses to place an item otherwise.
	/// </summary>
	private bool gridHasHighlight;

	/// <summary>
	/// Distinct items under the moving item's footprint, rebuilt each frame in
	/// UpdateItemHighlights. OnLeftClickGrid reads it only once gridHasHighlight is true, which
	/// implies the list has been built.
	/// </summary>
	private List<InventoryItemData> intersectingObjects;

	/// <summary>
	/// Cell seen on the previous frame. Update compares it with the current highlight to run the
	/// tooltip timer.
	/// </summary>
	private Vector2Int lastHighlight = new Vector2Int(0, 0);

	/// <summary>
	/// Seconds left before the hover tooltip appears; Update resets it to 1.5 whenever the
	/// highlight moves to a new valid cell.
	/// </summary>
	private float hoverTime = 1.5f;

	public bool isOpen;

	[Header("Moving Item Image")]
	[SerializeField]
	private RectTransform moveRect;

	/// <summary>
	/// True while the bonus-book pickup tween plays; it blocks OnLeftClickGrid and closeLeftPanel
	/// until the tween's completion callback clears it.
	/// </summary>
	private bool colectingBonusBook;

	private List<HeadItem> m_headList;

	private Mode m_mode;

	/// <summary>
	/// Set only by SetMoveFromGridRef; cleared by PutItemDown and resetMove.
	/// </summary>
	private bool m_isItemMoving;

	private HUD_InventoryPanel m_highlightedPanel;

	private HUD_InventoryPanel m_moveFromPanel;

	private HUD_InventoryPanel m_moveToPanel;

	private InventoryItemData m_moveItem;

	private HUD_InventoryPanel m_moveItemPanel;

	/// <summary>
	/// Grid refs use (-1,-1) to mean no cell: off the grid, or no move in progress.
	/// </summary>
	private Vector2Int m_moveFromGridRef;

	private Vector2Int m_moveToGridRef;

	private Vector2Int m_highlightedGridRef;

	private Vector3 m_moveStartPos;

	/// <summary>
	/// Cell offset from the moving item's top-left corner to the pointer cell. It is half the item
	/// size with integer division, so for a 3x2 item it is (1,1), and hovering cell (4,3) targets
	/// top-left (3,2).
	/// </summary>
	private Vector2Int m_moveOffset = Vector2Int.zero;

	private InputModuleOverride m_InputModuleOverride;

	/// <summary>
	/// Tile button captured by Suspend so that Resume can select it again on console.
	/// </summary>
	private Button buttonToReactivate;

	/// <summary>
	/// Destroy removes only this component, at the end of the frame, and the remaining steps of
	/// Awake still run; the three panels start hidden either way.
	/// </summary>
	private void Awake()
	{
		if ((bool)s_instance)
		{
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			s_instance = this;
		}
		m_leftInventory.SetActive(false);
		m_rightInventory.SetActive(false);
		m_smallInventory.SetActive(false);
		m_TEvInput = new TEvInput();
		m_headList = new List<HeadItem>();
		// Console only: clears the title and info texts and sets up itemInfo's sprite asset and
		// line spacing for the descriptions that OnHighlightGrid writes.
		if (HUD_ConsoleHUDManager.Instance != null)
		{
			UpdateText("", "");
			itemInfo.spriteAsset = FontResources.getFontSpriteAsset("1.3");
			itemInfo.lineSpacing = 16f;
		}
	}

	/// <summary>
	/// Unity's overloaded null test also returns false after the instance has been destroyed.
	/// </summary>
	public static bool HasInstance()
	{
		if (s_instance == null)
		{
			return false;
		}
		return true;
	}

	public static HUD_Inventory Instance()
	{
		return s_instance;
	}

	public void toggleLeftPanel(CBicho aBicho)
	{
		if (m_leftInventory.isActive())
		{
			closeLeftPanel();
		}
		else
		{
			openLeftPanel(aBicho);
		}
	}

	public void UpdateText(string title, string info)
	{
		itemTitle.text = title;
		itemInfo.text = info;
	}

	/// <summary>
	/// Switches the game to inventory mode and resumes paused physical sounds. It hides the
	/// top-right, bottom-right and character HUD pieces, binds the left panel to aBicho, and has
	/// the game build the left grid with user grid and buttons enabled. On console, allies other
	/// than TPB_CHUSMA get a head image on the panel; with a mouse, CreateHeads fills the head row
	/// instead.
	/// </summary>
	public void openLeftPanel(CBicho aBicho)
	{
		Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_INVENTARIO);
		CGestorSonidosFisicos pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
		if (pSonidosFisicos != null && pSonidosFisicos.IsPaused())
		{
			pSonidosFisicos.Unpause();
		}
		if (HUD_ConsoleHUDManager.Instance != null)
		{
			HUD_ConsoleHUDManager.Instance.SetActiveUICategory(base.gameObject);
			ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(value: false);
			ConsoleCharacterHandler.Instance.expandedWheel.gameObject.SetActive(value: false);
			ConsoleInteractionHandler.Instance.receivingHoldFrom = null;
		}
		HudComponents.Instance().enableTopRight(aState: false);
		HudComponents.Instance().enableBottomRight(aState: false);
		HudComponents.Instance().enableCharacters(aState: false);
		m_leftInventory.setBicho(aBicho);
		m_leftInventory.SetActive(aFlag: true);
		m_leftInventory.m_itemsParent.SetActive(value: true);
		m_leftInventory.m_gridObjectParent.gameObject.SetActive(value: true);
        UnityEngine.Debug.Log("[ADF] Open Left panel");
		Globals.g_pInventario.GetInterfazInventario().GeneraCuadriculaIzqPorBicho(aBicho, _bCuadriculaUsuario: true, _bMuestraBotones: true);
		m_leftInventory.SetTitle(Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow().GetNombre());
		if (HUD_ConsoleHUDManager.Instance != null && aBicho.EsAliado() && aBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
		{
			m_leftInventory.SetHead(IdAliado.GetIdAliadoPorBicho(aBicho));
		}
		if (HUD_ConsoleHUDManager.Instance == null)
		{
			CreateHeads(IdAliado.GetIdAliadoPorBicho(aBicho));
		}
		// UpdateMovingItemVisual needs this camera to convert the mouse position into canvas
		// space.
		screenCamera = GetComponentInParent<Canvas>().worldCamera;
		if (consoleDropButton != null)
		{
			consoleDropButton.SetActive(value: false);
			consoleCancelButton.SetActive(value: true);
		}
		isOpen = true;
	}

	/// <summary>
	/// Does nothing while an item is being carried or the bonus book animates, so Escape and B
	/// cannot close the screen mid-move. Otherwise it destroys the heads, leaves the game
	/// inventory, hides every panel, resets the move and restores the HUD and cursor.
	/// </summary>
	public void closeLeftPanel()
	{
		if (!isItemMoving() && !colectingBonusBook)
		{
			for (int i = 0; i < m_headList.Count; i++)
			{
				UnityEngine.Object.Destroy(m_headList[i].m_headInstance);
			}
			m_headList.Clear();
			Globals.g_pInventario.SalDeInventario();
			if (HUD_ConsoleHUDManager.Instance != null)
			{
				HUD_ConsoleHUDManager.Instance.ResetAllUI();
				m_consoleCursorObject.gameObject.SetActive(value: false);
				ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(value: true);
				ConsoleCharacterHandler.Instance.expandedWheel.gameObject.SetActive(value: true);
			}
			m_leftInventory.SetActive(aFlag: false);
			m_leftInventory.m_itemsParent.SetActive(value: false);
			m_leftInventory.m_gridObjectParent.gameObject.SetActive(value: false);
			resetMove();
			closeRightPanel();
			closeSmallPanel();
			HudComponents.Instance().enableTopRight(aState: true);
			HudComponents.Instance().enableBottomRight(aState: true);
			HudComponents.Instance().enableCharacters(aState: true);
			// If the active sub-interface is not the inventory owner's, the last sub-interface in
			// the list with that owner is activated. SelectCharacter is called in this branch even
			// when no such sub-interface exists.
			if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null || Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho() != m_leftInventory.getBicho())
			{
				LinkedList<CSubInterfaz> linkedList = Globals.g_pJuego.GetSupraInterfaz().GetListaSubInterfaces().m_list;
				CSubInterfaz cSubInterfaz = null;
				cSubInterfaz = (from interfaz in linkedList
					where interfaz.GetBicho() == m_leftInventory.getBicho()
					select interfaz).LastOrDefault();
				if (cSubInterfaz != null)
				{
					Globals.g_pJuego.GetSupraInterfaz().DeseleccionaSubInterfaces();
					Globals.g_pJuego.GetSupraInterfaz().ActivaSubInterfaz(cSubInterfaz);
				}
				GameToUnity.SelectCharacter(IdAliado.GetIdAliadoPorBicho(m_leftInventory.getBicho()), m_leftInventory.getBicho());
			}
			HudComponents.Instance().ToogleTooltip(enableTooltip: false, "");
			resetUIButtons();
			m_mode = Mode.NORMAL;
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
			isOpen = false;
		}
	}

	/// <summary>
	/// Acts only when there is no ConsoleInteractionHandler, resetting the mode and all three
	/// button sprites. On console it changes nothing, so callers that need NORMAL also set m_mode
	/// themselves.
	/// </summary>
	private void resetUIButtons()
	{
		if (!(ConsoleInteractionHandler.Instance != null))
		{
			m_mode = Mode.NORMAL;
			m_exchangeImage.sprite = m_exchangeNormalImage;
			m_examineImage.sprite = m_exchangeNormalImage;
			m_useImage.sprite = m_exchangeNormalImage;
		}
	}

	/// <summary>
	/// Chooses the right or small panel by the character's grid size, and does nothing when
	/// getPanelForBicho returns null. The title comes from the game's right window for both panels.
	/// On console, the head area is shown for allies other than TPB_CHUSMA and hidden for everyone
	/// else.
	/// </summary>
	public void openOtherPanel(CBicho aBicho)
	{
		HUD_InventoryPanel panelForBicho = getPanelForBicho(aBicho);
		if (!(panelForBicho == null))
		{
			panelForBicho.setBicho(aBicho);
			panelForBicho.SetActive(aFlag: true);
			panelForBicho.m_itemsParent.SetActive(value: true);
			panelForBicho.m_gridObjectParent.gameObject.SetActive(value: true);
            UnityEngine.Debug.Log("[ADF] Open Other panel");
			Globals.g_pInventario.GetInterfazInventario().GeneraCuadriculaDchaPorBicho(aBicho);
			panelForBicho.SetTitle(Globals.g_pInventario.GetInterfazInventario().GetRightInventoryWindow().GetNombre());
			if (!(HUD_ConsoleHUDManager.Instance != null))
			{
				return;
			}
			if (aBicho.EsAliado() && aBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
			{
				if (panelForBicho.headRT != null && panelForBicho.headRT.transform.parent != null && panelForBicho.headRT.transform.parent.parent != null)
				{
					panelForBicho.headRT.transform.parent.parent.gameObject.SetActive(value: true);
				}
				panelForBicho.SetHead(IdAliado.GetIdAliadoPorBicho(aBicho));
			}
			else if (panelForBicho.headRT != null)
			{
				panelForBicho.headRT.transform.parent.parent.gameObject.SetActive(value: false);
			}
		}
	}

	public void toggleRightPanel(CBicho aBicho)
	{
		if (m_rightInventory.isActive())
		{
			closeRightPanel();
		}
		else
		{
			openRightPanel(aBicho);
		}
	}

	/// <summary>
	/// Only shows the panel and binds the character; unlike openOtherPanel, it asks the game for no
	/// grid.
	/// </summary>
	public void openRightPanel(CBicho aBicho)
	{
		m_rightInventory.setBicho(aBicho);
		m_rightInventory.SetActive(aFlag: true);
		m_rightInventory.m_itemsParent.SetActive(value: true);
		m_rightInventory.m_gridObjectParent.gameObject.SetActive(value: true);
	}

	public void closeRightPanel()
	{
		m_rightInventory.SetActive(aFlag: false);
		m_rightInventory.m_itemsParent.SetActive(value: false);
		m_rightInventory.m_gridObjectParent.gameObject.SetActive(value: false);
	}

	public void toggleSmallPanel()
	{
		if (m_smallInventory.isActive())
		{
			closeSmallPanel();
		}
		else
		{
			openSmallPanel();
		}
	}

	public void openSmallPanel()
	{
		m_smallInventory.SetActive(aFlag: true);
		m_smallInventory.m_itemsParent.SetActive(value: true);
		m_smallInventory.m_gridObjectParent.gameObject.SetActive(value: true);
	}

	public void closeSmallPanel()
	{
		m_smallInventory.SetActive(aFlag: false);
		m_smallInventory.m_itemsParent.SetActive(value: false);
		m_smallInventory.m_gridObjectParent.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Any grid 6 tall by 4 wide goes to m_rightInventory. Any other size, for example 4 by 4, goes
	/// to m_smallInventory. A null character, grid or grid info gives null.
	/// </summary>
	public HUD_InventoryPanel getPanelForBicho(CBicho aBicho)
	{
		if (aBicho != null)
		{
			CCuadriculaInv cCuadriculaInv = aBicho.GetCuadricula();
			if (cCuadriculaInv == null)
			{
				return null;
			}
			TInfoCuadricula cInfoCuadricula = cCuadriculaInv.GetInfoCuadricula();
			if (cInfoCuadricula == null)
			{
				return null;
			}
			if (cInfoCuadricula.iAlto == 6 && cInfoCuadricula.iAncho == 4)
			{
				return m_rightInventory;
			}
			return m_smallInventory;
		}
		return null;
	}

	public Color getHilightColor()
	{
		return m_highlightColor;
	}

	public Color getLockColor()
	{
		return m_lockColour;
	}

	public GameObject getTilePrefab()
	{
		return m_inventoryTilePrefab;
	}

	/// <summary>
	/// Finds the prefab whose m_IdVal equals the item's IdGfxEnCuad, so m_inventoryItemData needs
	/// an entry for every item shown.
	/// </summary>
	public Sprite GetItemSprite(CBicho itemBicho)
	{
		IdGfxEnCuad.Val idGfxEnCuad = itemBicho.GetInfoBichoEnCuadricula().IdGfxEnCuad;
		return findInventoryItemPrefab(idGfxEnCuad).getSprite();
	}

	/// <summary>
	/// Records the hovered cell and panel, and also makes them the move target, so a carried item
	/// aims at the last hovered cell.
	/// </summary>
	public void OnHighlightGrid(Vector2Int aGridRef, HUD_InventoryPanel aPanel)
	{
		SetHighlightedGridRef(aGridRef);
		SetHighlightedPanel(aPanel);
		if (HUD_ConsoleHUDManager.Instance != null)
		{
			IdGfxEnCuad.Val valAtGrid = aPanel.getValAtGrid(aGridRef);
			// Localization keys are "ItemDescriptions/" plus the English item name plus "Title" or
			// "Info". If a lookup returns null, it is retried with all whitespace removed: a name
			// "Tin Can" first tries "ItemDescriptions/Tin CanTitle" and then
			// "ItemDescriptions/TinCanTitle".
			string keyPrefix = "ItemDescriptions/" + IdGfxEnCuad.GetEnglishNameForInventoryId(valAtGrid);
			// An empty cell clears the texts and hides the clip, unstack and use buttons.
			if (valAtGrid == IdGfxEnCuad.Val.INV_NULO)
			{
				UpdateText("", "");
				if (consoleClipButton != null)
				{
					consoleClipButton.SetActive(value: false);
				}
				if (consoleUnstackButton != null)
				{
					consoleUnstackButton.SetActive(value: false);
				}
				if (consoleUseButton != null)
				{
					consoleUseButton.SetActive(value: false);
				}
			}
			else
			{
				int iOpt = 0;
				string id = keyPrefix + "Title";
				string translation = LocalizationManager.GetTranslation(id);
				if (translation == null)
				{
					id = Regex.Replace(id, "\\s+", "");
					translation = LocalizationManager.GetTranslation(id);
				}
				id = keyPrefix + "Info";
				string infoTranslation = LocalizationManager.GetTranslation(id);
				if (infoTranslation == null)
				{
					id = Regex.Replace(id, "\\s+", "");
					infoTranslation = LocalizationManager.GetTranslation(id);
				}
				UpdateText(translation, KeyBindInfo.ParseHotKey(infoTranslation, andHighlight: false, iOpt));
				InventoryItemData inventoryItemData = aPanel.FindInventoryItemInstance(aGridRef);
				// The clip, unstack and use buttons appear only while the game is not dragging an
				// object (ARRASTRANDO_OBJETO), and each also needs its own condition on the
				// hovered item.
				if (consoleClipButton != null)
				{
					consoleClipButton.SetActive(Globals.g_pInventario.GetInterfazInventario().GetCurrentState() != CInterfazInventario.TEstado.ARRASTRANDO_OBJETO && inventoryItemData != null && inventoryItemData.clipButton != null);
				}
				if (consoleUnstackButton != null)
				{
					consoleUnstackButton.SetActive(Globals.g_pInventario.GetInterfazInventario().GetCurrentState() != CInterfazInventario.TEstado.ARRASTRANDO_OBJETO && inventoryItemData != null && inventoryItemData.isStacked);
				}
				// The use test matches ObjetoEsUsableDesdeInventario: a TPB_BOTIQUIN or
				// TPB_LATA_COMIDA while the panel owner's current life is below its initial life.
				if (consoleUseButton != null)
				{
					consoleUseButton.SetActive(Globals.g_pInventario.GetInterfazInventario().GetCurrentState() != CInterfazInventario.TEstado.ARRASTRANDO_OBJETO && (inventoryItemData.GetBicho().GetTipoBicho() == TipoBicho.TPB_BOTIQUIN || inventoryItemData.GetBicho().GetTipoBicho() == TipoBicho.TPB_LATA_COMIDA) && aPanel.getBicho().GetVidaActual() < aPanel.getBicho().GetVidaInicial());
				}
			}
		}
		SetMoveToGridRef(aGridRef);
		SetMoveToPanel(aPanel);
	}

	public void OnUnHighlightGrid(Vector2Int aGridRef, HUD_InventoryPanel aPanel)
	{
		SetUnHighlighted(aGridRef, aPanel);
	}

	/// <summary>
	/// Panel LEFT maps to the game's left window; the right and small panels both map to the right
	/// window. With aCallGameLeftClick the game receives a click at the highlighted cell, not at
	/// the item's own position. Callers pass false when the game has already been told, as after an
	/// unstack or a put-down.
	/// </summary>
	public void PickupItem(InventoryItemData item, HUD_InventoryPanel aPanel, bool aCallGameLeftClick = true)
	{
        UnityEngine.Debug.Log("[ADF] PickupItem");
		CVentanaCuadriculaInv aVentana = ((aPanel.m_panelID != HUD_InventoryPanel.PanelID.LEFT) ? Globals.g_pInventario.GetInterfazInventario().GetRightInventoryWindow() : Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow());
		if (aCallGameLeftClick)
		{
			Globals.g_pInventario.GetInterfazInventario().Cuadricula_NotificaLEFTCLICK(aVentana, m_TEvInput, m_highlightedGridRef.x, m_highlightedGridRef.y);
		}
		// The HUD mirrors a pick-up only if the game entered ARRASTRANDO_OBJETO after the click;
		// otherwise the click had another meaning.
		if (Globals.g_pInventario.GetInterfazInventario().GetCurrentState()== CInterfazInventario.TEstado.ARRASTRANDO_OBJETO)
		{
            UnityEngine.Debug.Log("[ADF] PickupItem 1");
            if (aPanel.getBicho() != null)
			{
				SetMoveFromGridRef(item.GetGridPos());
				SetMoveFromPanel(aPanel);
				SetMoveToPanel(aPanel);
				InventoryItemData pickedItem = item;
				if (pickedItem != null)
				{
					SetMoveItem(pickedItem, aPanel);
					// The pointer holds the item by its middle cell. For a 2x3 item the offset is
					// (1,1); for a 1x1 item it is (0,0).
					SetMoveOffset(new Vector2Int(pickedItem.GetGridSize().x / 2, pickedItem.GetGridSize().y / 2));
					aPanel.unassignItemFromGrid(pickedItem, pickedItem.GetGridPos());
					if (consoleCancelButton != null)
					{
						consoleCancelButton.SetActive(value: false);
					}
					// The console drop button appears only for items lifted from the left panel,
					// since DropItem drops near the left window's owner.
					if (consoleDropButton != null && aPanel.m_panelID == HUD_InventoryPanel.PanelID.LEFT)
					{
						consoleDropButton.SetActive(value: true);
					}
				}
			}
		}
		else if (Globals.g_pInventario.GetInterfazInventario().GetCurrentState() == CInterfazInventario.TEstado.NEUTRO)
		{
            UnityEngine.Debug.Log("[ADF] PickupItem 2");
            InventoryItemData bonusItem = m_highlightedPanel.FindInventoryItemInstance(m_highlightedGridRef);
			if (bonusItem != null && bonusItem.GetInfo().pBicho.GetTipoBicho() == TipoBicho.TPB_CHICHINABO)
			{
				colectingBonusBook = true;
				if (bonusItem.gameObject.GetComponent<UIShiny>() != null)
				{
					bonusItem.gameObject.GetComponent<UIShiny>().Play(fromStart: true);
				}
				LeanTween.color(bonusItem.gameObject.GetComponent<RectTransform>(), Color.clear, 0.3f).setDelay(0.15f);
				LeanTween.size(bonusItem.gameObject.GetComponent<RectTransform>(), new Vector2(113f, 97f), 0.3f).setEaseOutSine().setOnComplete(delegate
				{
					aPanel.SyncInventoryItems();
					colectingBonusBook = false;
				});
			}
		}
	}

	/// <summary>
	/// Completes a move. The top-left cell is the move-to cell minus m_moveOffset. The game
	/// receives that cell and window and then the drag-mode left click; only after that are the HUD
	/// lists, positions and grid cells updated to match.
	/// </summary>
	private void PutItemDown()
	{
        UnityEngine.Debug.Log("[ADF] PutItemDown");
        m_isItemMoving = false;
		m_moveItemImage.gameObject.SetActive(value: false);
		HUD_InventoryPanel fromPanel = GetMoveFromPanel();
		HUD_InventoryPanel toPanel = GetMoveToPanel();
		Vector2Int gridPos = GetMoveToGridRef() - m_moveOffset;
		if (fromPanel != null)
		{
			fromPanel.ClearHighlightTiles();
		}
		if (toPanel != null)
		{
			toPanel.ClearHighlightTiles();
		}
		CVentanaCuadriculaInv aVentana = ((toPanel.m_panelID != HUD_InventoryPanel.PanelID.LEFT) ? Globals.g_pInventario.GetInterfazInventario().GetRightInventoryWindow() : Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow());
		Globals.g_pInventario.GetInterfazInventario().setCurrentGridAndPos(gridPos.x, gridPos.y, aVentana);
		Globals.g_pInventario.GetInterfazInventario().GestionaLEFTCLICK_ArrastandoObjeto(m_TEvInput);
		m_moveItem.SetGridPos(gridPos);
		// Across panels the tile object is moved, not destroyed, so its data stays with it.
		if (fromPanel != toPanel)
		{
			fromPanel.RemoveInventoryItem(m_moveItem, andDestroy: false);
			toPanel.InsertInventoryItem(m_moveItem);
		}
		toPanel.positionItems();
		toPanel.assignItemToGridIndex(m_moveItem, gridPos);
		m_moveItem.gameObject.SetActive(value: true);
		if (consoleDropButton != null)
		{
			consoleDropButton.SetActive(value: false);
			consoleCancelButton.SetActive(value: true);
		}
		// resetMove leaves m_moveItem set, and the snow-suit check below still reads it.
		resetMove();
		if (ConsoleInteractionHandler.Instance != null)
		{
			OnHighlightGrid(m_highlightedGridRef, m_highlightedPanel);
		}
		// After a snow suit is placed, the panel resyncs and whatever object the game now reports
		// as picked up is found in m_lastMoveToPanel (the last matching item wins) and lifted
		// without a second game click.
		if (m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_TRAJE_NIEVE_ALIADO)
		{
			toPanel.SyncInventoryItems();
			TInfoObjeto currentPickedUpObject = Globals.g_pInventario.GetInterfazInventario().GetCurrentPickedUpObject();
			if (currentPickedUpObject == null)
			{
				UnityEngine.Debug.Log("Get current picket object not founds!");
				return;
			}
			CBicho pBicho = currentPickedUpObject.pBicho;
			InventoryItemData itemToSelect = null;
			for (int i = 0; i < m_lastMoveToPanel.GetInventoryList().Count; i++)
			{
				if (m_lastMoveToPanel.GetInventoryList()[i].GetBicho() == pBicho)
				{
					itemToSelect = m_lastMoveToPanel.GetInventoryList()[i];
				}
			}
			PickupItem(itemToSelect, m_lastMoveToPanel, aCallGameLeftClick: false);
		}
	}

	/// <summary>
	/// Drops the carried item into the world. The drop spot is computed from the left window's
	/// owner and the drop type, and applied to the item's 2D animator if it has one, otherwise to
	/// its 3D visual. The tile is then destroyed and the move state is reset.
	/// </summary>
	private void DropItem()
	{
        UnityEngine.Debug.Log("[ADF] DropItem");
		TDescriptorPosicion singleTDP = new TDescriptorPosicion();
		if (m_moveItem.GetBicho().GetAnimador2d() != null)
		{
			CAnm2D animador2d = m_moveItem.GetBicho().GetAnimador2d();
			CBicho propietario = Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow().GetPropietario();
			singleTDP.DP_NULL();
			SoltadorObjetos.CalcPosicionSoltarObjeto(propietario, m_moveItem.GetBicho(), ref singleTDP.Posicion, ref singleTDP.pSector, Globals.g_pInventario.GetInterfazInventario().GetTipoSuelta(m_moveItem.GetBicho()));
			animador2d.SetPosicion(singleTDP.Posicion);
		}
		else
		{
			CAnimador animador = m_moveItem.GetBicho().GetAnimador();
			SoltadorObjetos.CalcPosicionSoltarObjeto(Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow().GetPropietario(), m_moveItem.GetBicho(), ref singleTDP.Posicion, ref singleTDP.pSector, Globals.g_pInventario.GetInterfazInventario().GetTipoSuelta(m_moveItem.GetBicho()));
			animador.m_pVisualDinamico.SetPos(singleTDP.Posicion);
		}
		// Notifying a click at (-1,-1) tells the game the object was released outside any grid, so
		// it is dropped to the world (after the spot is found: the game ends the drag, and
		// GetTipoSuelta reads the drag's grid).
		Globals.g_pInventario.GetInterfazInventario().Cuadricula_NotificaLEFTCLICK(Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow(), m_TEvInput, -1, -1);
		m_moveFromPanel.RemoveInventoryItem(m_moveItem, andDestroy: true);
		m_moveItem = null;
		if (consoleDropButton != null)
		{
			consoleDropButton.SetActive(value: false);
			consoleCancelButton.SetActive(value: true);
		}
		resetMove();
	}

	/// <summary>
	/// Decides whether placing item in panel counts as stacking. inventoryID is compared with list
	/// positions, so it must be the item's index in the move-from panel's list; that entry is
	/// skipped only when panel is the move-from panel.
	/// </summary>
	private bool DoesPanelContainStackableItem(HUD_InventoryPanel panel, InventoryItemData item, int inventoryID)
	{
		bool isStackable = false;
		bool hasSameRankUniform = false;
		bool isFusable = false;
		List<InventoryItemData> inventoryList = panel.GetInventoryList();
		// A uniform is a candidate when another uniform with the same RangoTraje is present, and
		// that same-rank match skips the fusion check below, so it returns true directly.
		if (Misc.EsUniforme(item.GetBicho()))
		{
			float rangoTraje = ((TInfoTraje)item.GetBicho().GetInfoEspecial()).RangoTraje;
			for (int i = 0; i < inventoryList.Count; i++)
			{
				if (i != inventoryID || !(panel == m_moveFromPanel))
				{
					InventoryItemData inventoryItemData = inventoryList[i];
					if (Misc.EsUniforme(inventoryItemData.GetBicho()) && ((TInfoTraje)inventoryItemData.GetBicho().GetInfoEspecial()).RangoTraje == rangoTraje)
					{
						hasSameRankUniform = true;
						isStackable = true;
					}
				}
			}
		}
		else
		{
			for (int j = 0; j < inventoryList.Count; j++)
			{
				if (j != inventoryID || !(panel == m_moveFromPanel))
				{
					if (inventoryList[j].m_IdVal == item.m_IdVal)
					{
						isStackable = true;
					}
				}
			}
		}
		// Magazines (the enum range INV_CARGADOR_RIFLE to INV_CARGADOR_ARPON), ampoules and
		// syringes are candidates even with no matching item; the range test depends on the enum's
		// order.
		if ((m_moveItem.m_IdVal >= IdGfxEnCuad.Val.INV_CARGADOR_RIFLE && m_moveItem.m_IdVal <= IdGfxEnCuad.Val.INV_CARGADOR_ARPON) || m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_AMPOLLA || m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_JERINGUILLA)
		{
			isStackable = true;
		}
		// Other candidates stay stackable only if the item is a limited-ammo weapon or the panel
		// owner holds something fusable with it. For example, a magazine with nothing fusable in
		// the panel gives false.
		if (isStackable && !hasSameRankUniform)
		{
			bool isLimitedAmmoWeapon = TiposArmas.GetTipoArmaPorTipoBicho(item.GetBicho().GetTipoBicho()) != TTipoArma.ARMA_NINGUNA && Misc.EsArmaConMunicionLimitada(m_moveItem.GetBicho());
			isFusable = panel.getBicho().GetBichoEnInventarioFusionableConBicho(item.GetBicho()) != null;
			isStackable = isLimitedAmmoWeapon || isFusable;
		}
		return isStackable;
	}

	/// <summary>
	/// Main click handler for a grid cell. Its behaviour depends on m_mode and on whether an item
	/// is already being carried.
	/// </summary>
	public void OnLeftClickGrid(Vector2Int aGridRef, HUD_InventoryPanel aPanel, bool aCallGameLeftClick = true)
	{
		if (colectingBonusBook)
		{
			return;
		}
        UnityEngine.Debug.Log("[ADF] OnLeftClickGrid");
        InventoryItemData clickedItem = aPanel.FindInventoryItemInstance(aGridRef);
		if (consoleUnstackButton != null)
		{
			consoleUnstackButton.SetActive(value: false);
		}
		if (m_mode == Mode.EXCHANGE)
		{
			return;
		}
		// EXAMINE opens the notebook at the help text for the clicked item and then returns to
		// NORMAL; a click on an empty cell keeps the mode.
		if (m_mode == Mode.EXAMINE)
		{
			if (clickedItem == null)
			{
				return;
			}
			string pchManual = AyudaBichos.ObtenerAyudaBicho(aPanel.FindInventoryItemInstance(aGridRef).GetBicho());
			Globals.g_pManual.SetModo(CManual.Origin.HUD, pchManual);
			GameToUnity.OpenNotebook();
			resetUIButtons();
			m_mode = Mode.NORMAL;
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
		}
		else if (m_mode == Mode.USE)
		{
			if (clickedItem == null)
			{
				return;
			}
			CBicho itemBicho = aPanel.FindInventoryItemInstance(aGridRef).GetBicho();
			CBicho ownerBicho = aPanel.getBicho();
			if (ObjetoEsUsableDesdeInventario(itemBicho, ownerBicho))
			{
				TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
				tOrdenUsuario.RellenaValoresPorDefecto();
				RellenaOrdenUsuarioDesdeInventarioPorObjeto(tOrdenUsuario, itemBicho);
				if (tOrdenUsuario.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO)
				{
					CSubInterfaz cSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(ownerBicho);
					if (cSubInterfaz != null)
					{
						cSubInterfaz.MandaOrden(tOrdenUsuario);
						m_mode = Mode.NORMAL;
						GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
						resetUIButtons();
						aPanel.SyncInventoryItems();
					}
				}
			}
		}
		else
		{
			if (!isItemMoving())
			{
				InventoryItemData itemAtGrid = aPanel.FindInventoryItemInstance(aGridRef);
				if (!(itemAtGrid != null))
				{
					return;
				}
				// Left Shift or the left trigger beyond its dead zone tries an unstack first. If
				// UnstackObject finds nothing to split, the item is picked up without another game
				// click, because UnstackObject already sent one.
				if (Input.GetKey(KeyCode.LeftShift) || InputManager.GetAxis(InputManager.InputAction.TriggerLeft) > InputManager.AxisDeadZoneUp)
				{
					if (!UnstackObject())
					{
						PickupItem(itemAtGrid, aPanel, aCallGameLeftClick: false);
					}
				}
				else if (itemAtGrid.GetBicho().EsMovible())
				{
					PickupItem(itemAtGrid, aPanel, aCallGameLeftClick);
				}
				return;
			}
			// Placement needs the game to be dragging and a valid, unblocked highlight from
			// UpdateItemHighlights this frame.
			if (Globals.g_pInventario.GetInterfazInventario().GetCurrentState() != CInterfazInventario.TEstado.ARRASTRANDO_OBJETO || !gridHasHighlight)
			{
				return;
			}
			InventoryItemData targetItem = null;
			if (intersectingObjects.Count == 1)
			{
				targetItem = intersectingObjects[0];
			}
			// Stackability and the source panel are captured before PutItemDown, because its
			// resetMove clears m_moveFromPanel, which DoesPanelContainStackableItem reads.
			bool isStackable = false;
			isStackable = DoesPanelContainStackableItem(m_highlightedPanel, m_moveItem, m_moveItem.GetID());
			m_lastMoveToPanel = m_highlightedPanel;
			HUD_InventoryPanel moveFromPanel = m_moveFromPanel;
			if (targetItem != null)
			{
				// Narcotics on either side of the drop. narcoticsIsTarget is true when the carried
				// item is not the narcotics. The ally test below reduces to fromAlly, so the
				// destination does not matter there.
				if (m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_NARCOTICOS || targetItem.m_IdVal == IdGfxEnCuad.Val.INV_NARCOTICOS)
				{
					bool narcoticsIsTarget = m_moveItem.m_IdVal != IdGfxEnCuad.Val.INV_NARCOTICOS;
					bool fromAlly = moveFromPanel.getBicho().EsAliado();
					bool toAlly = m_lastMoveToPanel.getBicho().EsAliado();
					InventoryItemData narcoticsItem = ((!narcoticsIsTarget) ? m_moveItem : targetItem);
					InventoryItemData poisonableItem = (narcoticsIsTarget ? m_moveItem : targetItem);
					if ((fromAlly && toAlly) || (!toAlly && fromAlly))
					{
						if (poisonableItem.m_IdVal == IdGfxEnCuad.Val.INV_BOTELLA || poisonableItem.m_IdVal == IdGfxEnCuad.Val.INV_CAJADEBOTELLAS || poisonableItem.m_IdVal == IdGfxEnCuad.Val.INV_COMIDA_PERRO || poisonableItem.m_IdVal == IdGfxEnCuad.Val.INV_COMIDA_PECES)
						{
							// A bottle or dog food counts as already drugged by its drugged
							// TipoBicho, a bottle crate by its bNarcotizada flag; fish food has no
							// case and never counts as drugged.
							bool alreadyDrugged = false;
							switch (poisonableItem.m_IdVal)
							{
							case IdGfxEnCuad.Val.INV_BOTELLA:
								if (poisonableItem.GetBicho().GetTipoBicho() == TipoBicho.TPB_BOTELLA_NARCOTIZADA)
								{
									alreadyDrugged = true;
								}
								break;
							case IdGfxEnCuad.Val.INV_CAJADEBOTELLAS:
								alreadyDrugged = ((TInfoCajaDeBotellas)poisonableItem.GetBicho().GetInfoEspecial()).bNarcotizada;
								break;
							case IdGfxEnCuad.Val.INV_COMIDA_PERRO:
								if (poisonableItem.GetBicho().GetTipoBicho() == TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA)
								{
									alreadyDrugged = true;
								}
								break;
							}
							// With more than one pill and an undrugged target, the item is placed,
							// both panels resync, and the object the game then reports as picked
							// up is found in the source panel (the last match) and lifted again.
							// For example, 3 pills dropped on a plain bottle leave the game
							// holding an object, which the HUD re-lifts.
							if (((TInfoNarcoticos)narcoticsItem.GetBicho().GetInfoEspecial()).iNumPastillas > 1 && !alreadyDrugged)
							{
								UnityEngine.Debug.Log("Poisoning Item");
								HUD_InventoryPanel sourcePanel = moveFromPanel;
								PutItemDown();
								moveFromPanel.SyncInventoryItems();
								m_lastMoveToPanel.SyncInventoryItems();
								CBicho pBicho = Globals.g_pInventario.GetInterfazInventario().GetCurrentPickedUpObject().pBicho;
								InventoryItemData itemToSelect = null;
								for (int i = 0; i < sourcePanel.GetInventoryList().Count; i++)
								{
									if (sourcePanel.GetInventoryList()[i].GetBicho() == pBicho)
									{
										itemToSelect = sourcePanel.GetInventoryList()[i];
									}
								}
								PickupItem(itemToSelect, sourcePanel, aCallGameLeftClick: false);
								return;
							}
						}
					}
					// Narcotics sitting under the drop, carried by an ally to a non-ally, are
					// refused, and the item stays in hand.
					if ((narcoticsIsTarget && !toAlly) && fromAlly)
					{
						return;
					}
				}
				// An immovable item under the footprint blocks the placement.
				if (!targetItem.GetInfo().pBicho.EsMovible())
				{
					return;
				}
			}
			bool isSnowSuit = m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_TRAJE_NIEVE_ALIADO;
			PutItemDown();
			// For a snow suit, PutItemDown already handled the follow-up pick-up.
			if (isSnowSuit)
			{
				return;
			}
			if (isStackable)
			{
				// Picks which tile pulses after stacking. By default it is the carried item's id.
				// For magazines it is the last item that Misc.EsCargadorDeTipoAdecuado accepts,
				// for ampoules or syringes the syringe, and for uniforms the last other uniform of
				// the same rank.
				IdGfxEnCuad.Val itemToScale = m_moveItem.m_IdVal;
				if (m_moveItem.m_IdVal >= IdGfxEnCuad.Val.INV_CARGADOR_RIFLE && m_moveItem.m_IdVal <= IdGfxEnCuad.Val.INV_CARGADOR_ARPON)
				{
					for (int j = 0; j < m_highlightedPanel.GetInventoryList().Count; j++)
					{
						if (Misc.EsCargadorDeTipoAdecuado(m_moveItem.GetBicho(), m_highlightedPanel.GetInventoryList()[j].GetBicho()))
						{
							itemToScale = m_highlightedPanel.GetInventoryList()[j].m_IdVal;
						}
					}
				}
				if (m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_AMPOLLA || m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_JERINGUILLA)
				{
					for (int k = 0; k < m_highlightedPanel.GetInventoryList().Count; k++)
					{
						if (m_highlightedPanel.GetInventoryList()[k].m_IdVal == IdGfxEnCuad.Val.INV_JERINGUILLA)
						{
							itemToScale = m_highlightedPanel.GetInventoryList()[k].m_IdVal;
						}
					}
				}
				if (Misc.EsUniforme(m_moveItem.GetBicho()))
				{
					float rangoTraje = ((TInfoTraje)m_moveItem.GetBicho().GetInfoEspecial()).RangoTraje;
					foreach (InventoryItemData inventoryList in m_lastMoveToPanel.GetInventoryList())
					{
						if ((!(m_lastMoveToPanel == m_moveFromPanel) || inventoryList.GetID() != m_moveItem.GetID()) && Misc.EsUniforme(inventoryList.GetBicho()) && ((TInfoTraje)inventoryList.GetBicho().GetInfoEspecial()).RangoTraje == rangoTraje)
						{
							itemToScale = inventoryList.m_IdVal;
						}
					}
				}
				// The panel is resynced before the tween so that FindInventoryItemInstance sees
				// the merged item. The tile scales to 1.25 over 0.25 s and then back to 1; the
				// callback looks the tile up again by id.
				m_lastMoveToPanel.SyncInventoryItems();
				LeanTween.scale(m_lastMoveToPanel.FindInventoryItemInstance(itemToScale).gameObject, Vector3.one * 1.25f, 0.25f).setEase(LeanTweenType.easeInBack).setOnComplete(delegate
				{
					LeanTween.scale(m_lastMoveToPanel.FindInventoryItemInstance((itemToScale)).gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutQuad);
				});
				if (ConsoleInteractionHandler.Instance != null)
				{
					OnHighlightGrid(m_highlightedGridRef, m_highlightedPanel);
				}
			}
			else if (targetItem != null)
			{
				PickupItem(targetItem, aPanel, aCallGameLeftClick: false);
			}
		}
	}

	/// <summary>
	/// Clears tile highlights on every active panel, and does nothing if the left panel is
	/// inactive. Update calls it before UpdateItemHighlights, so only the current frame's placement
	/// stays painted.
	/// </summary>
	private void UpdateHighlights()
	{
		if (m_leftInventory.isActive())
		{
			m_leftInventory.ClearHighlightTiles();
		}
		else
		{
			return;
		}
		if (m_rightInventory.isActive())
		{
			m_rightInventory.ClearHighlightTiles();
		}
		if (m_smallInventory.isActive())
		{
			m_smallInventory.ClearHighlightTiles();
		}
	}

	/// <summary>
	/// Console drop. It does nothing when nothing is carried. A uniform whose TipoTraje matches the
	/// suit worn by the ally holding it is not dropped. Otherwise the move and highlight cells and
	/// the game's cell are set to (-1,-1) before DropItem.
	/// </summary>
	public void ConsoleDropItem()
	{
        UnityEngine.Debug.Log("[ADF] ConsoleDropItem!!!");
        if (m_moveItem == null)
		{
			return;
		}
		if (Misc.EsUniforme(m_moveItem.GetBicho()))
		{
			TInfoTraje tInfoTraje = (TInfoTraje)m_moveItem.GetBicho().GetInfoEspecial();
			if (m_moveItem.GetBicho().GetBichoContenedorEnElQueEsta().GetInfoAliado().TipoTraje == tInfoTraje.TipoTraje)
			{
				return;
			}
		}
		CVentanaCuadriculaInv aVentana = ((m_highlightedPanel.m_panelID != HUD_InventoryPanel.PanelID.LEFT) ? Globals.g_pInventario.GetInterfazInventario().GetRightInventoryWindow() : Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow());
		m_moveToGridRef = new Vector2Int(-1, -1);
		m_highlightedGridRef = new Vector2Int(-1, -1);
		Globals.g_pInventario.GetInterfazInventario().setCurrentGridAndPos(-1, -1, aVentana);
		DropItem();
	}

	/// <summary>
	/// Console version of the USE click on the highlighted cell. After the order it re-runs
	/// OnHighlightGrid so the texts and buttons match the resynced panel.
	/// </summary>
	public void ConsoleUseItem()
	{
		CBicho itemBicho = m_highlightedPanel.FindInventoryItemInstance(m_highlightedGridRef).GetBicho();
		CBicho ownerBicho = m_highlightedPanel.getBicho();
		if (ObjetoEsUsableDesdeInventario(itemBicho, ownerBicho))
		{
			TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
			tOrdenUsuario.RellenaValoresPorDefecto();
			RellenaOrdenUsuarioDesdeInventarioPorObjeto(tOrdenUsuario, itemBicho);
			if (tOrdenUsuario.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO)
			{
				CSubInterfaz cSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(ownerBicho);
				if (cSubInterfaz != null)
				{
					cSubInterfaz.MandaOrden(tOrdenUsuario);
					m_mode = Mode.NORMAL;
					GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
					resetUIButtons();
					m_highlightedPanel.SyncInventoryItems();
					OnHighlightGrid(m_highlightedGridRef, m_highlightedPanel);
				}
			}
		}
	}

	/// <summary>
	/// Mouse drop off the grid. While the highlighted cell has x &gt;= 0 it returns, and
	/// GetHighlightedPanel falls back to the left panel when none is set. Off the grid, the move
	/// target becomes (-1,-1), and a left press drops the carried item if it came from an ally's
	/// panel. The worn-uniform rule of ConsoleDropItem applies here too.
	/// </summary>
	private void CheckForDrops()
	{
		if (GetHighlightedGridRef().x >= 0 && GetHighlightedPanel().m_gridSizeY >= 0)
		{
			return;
		}
		m_moveToGridRef = new Vector2Int(-1, -1);
		if (Input.GetMouseButtonDown(0) && m_moveFromPanel != null && m_moveFromPanel.getBicho().EsAliado())
		{
			if (Misc.EsUniforme(m_moveItem.GetBicho()))
			{
				TInfoTraje tInfoTraje = (TInfoTraje)m_moveItem.GetBicho().GetInfoEspecial();
				if (m_moveItem.GetBicho().GetBichoContenedorEnElQueEsta().GetInfoAliado().TipoTraje == tInfoTraje.TipoTraje)
				{
					return;
				}
			}
			DropItem();
		}
	}

	/// <summary>
	/// Paints where the carried item would land. The top-left cell is the hovered cell minus
	/// m_moveOffset. If toPanel.willFit rejects that area, nothing is painted and gridHasHighlight
	/// becomes false.
	/// </summary>
	private void UpdateItemHighlights()
	{
		HUD_InventoryPanel toPanel = GetMoveToPanel();
		Vector2Int topLeft = GetHighlightedGridRef() - m_moveOffset;
		InventoryItemData movingItem = m_moveItem;
		List<InventoryItemData> inventoryList = m_highlightedPanel.GetInventoryList();
		intersectingObjects = new List<InventoryItemData>();
		bool blocked = false;
		if (m_highlightedPanel != null && movingItem != null && toPanel.willFit(topLeft, movingItem.GetGridSize()))
		{
			// Scans each cell of the footprint. For a 2x2 item at top-left (1,1) that is (1,1),
			// (2,1), (1,2) and (2,2); two or more distinct items among them block the drop.
			for (int i = topLeft.y; i < topLeft.y + movingItem.GetGridSize().y; i++)
			{
				for (int j = topLeft.x; j < topLeft.x + movingItem.GetGridSize().x; j++)
				{
					Vector2Int gridRef = new Vector2Int(j, i);
					if (toPanel.getValAtGrid(gridRef) != IdGfxEnCuad.Val.INV_NULO)
					{
						if (!intersectingObjects.Contains(toPanel.FindInventoryItemInstance(gridRef)))
						{
							intersectingObjects.Add(toPanel.FindInventoryItemInstance(gridRef));
						}
						if (intersectingObjects.Count > 1)
						{
							blocked = true;
						}
					}
				}
			}
			// For a stacking candidate, the partner is the last match of each rule in order.
			// Same-rank uniform or same id comes first; then magazine to suitable weapon, ampoule
			// to syringe and syringe to ampoule each override it. If
			// Misc.BichoEsFusionableConBicho rejects the pair, the drop is blocked.
			if (DoesPanelContainStackableItem(m_highlightedPanel, m_moveItem, m_moveItem.GetID()))
			{
				UnityEngine.Debug.Log("Panel contains stackable item");
				CBicho cBicho = null;
				if (Misc.EsUniforme(m_moveItem.GetBicho()))
				{
					float rangoTraje = ((TInfoTraje)m_moveItem.GetBicho().GetInfoEspecial()).RangoTraje;
					for (int k = 0; k < inventoryList.Count; k++)
					{
						if ((!(m_highlightedPanel == m_moveFromPanel) || k != m_moveItem.GetID()) && Misc.EsUniforme(inventoryList[k].GetBicho()) && ((TInfoTraje)inventoryList[k].GetBicho().GetInfoEspecial()).RangoTraje == rangoTraje)
						{
							cBicho = inventoryList[k].GetBicho();
						}
					}
				}
				else
				{
					for (int l = 0; l < inventoryList.Count; l++)
					{
						if ((!(m_highlightedPanel == m_moveFromPanel) || l != m_moveItem.GetID()) && inventoryList[l].m_IdVal == m_moveItem.m_IdVal)
						{
							cBicho = inventoryList[l].GetBicho();
						}
					}
				}
				if (m_moveItem.m_IdVal >= IdGfxEnCuad.Val.INV_CARGADOR_RIFLE && m_moveItem.m_IdVal <= IdGfxEnCuad.Val.INV_CARGADOR_ARPON)
				{
					for (int m = 0; m < inventoryList.Count; m++)
					{
						if (Misc.EsCargadorDeTipoAdecuado(m_moveItem.GetBicho(), inventoryList[m].GetBicho()))
						{
							cBicho = inventoryList[m].GetBicho();
						}
					}
				}
				if (m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_AMPOLLA)
				{
					for (int n = 0; n < inventoryList.Count; n++)
					{
						if (inventoryList[n].m_IdVal == IdGfxEnCuad.Val.INV_JERINGUILLA)
						{
							cBicho = inventoryList[n].GetBicho();
						}
					}
				}
				if (m_moveItem.m_IdVal == IdGfxEnCuad.Val.INV_JERINGUILLA)
				{
					for (int o = 0; o < inventoryList.Count; o++)
					{
						if (inventoryList[o].m_IdVal == IdGfxEnCuad.Val.INV_AMPOLLA)
						{
							cBicho = inventoryList[o].GetBicho();
						}
					}
				}
				if (!Misc.BichoEsFusionableConBicho(movingItem.GetBicho(), cBicho))
				{
					blocked = true;
				}
			}
			// Blocked placements are painted red and cannot be clicked; clear ones get the normal
			// highlight and enable placement.
			if (blocked)
			{
				m_highlightedPanel.HighlightRed(topLeft, movingItem.GetGridSize());
				gridHasHighlight = false;
			}
			else
			{
				m_highlightedPanel.HighlightTilesForItem(topLeft, movingItem.GetGridSize());
				gridHasHighlight = true;
			}
		}
		else
		{
			gridHasHighlight = false;
		}
	}

	/// <summary>
	/// Hides the real tile and shows m_moveItemImage with its sprite and size. With a mouse, the
	/// image follows the pointer, converted into moveRect's local space with screenCamera; on
	/// console it follows the console cursor object.
	/// </summary>
	private void UpdateMovingItemVisual()
	{
		InventoryItemData inventoryItemData = m_moveItem;
		if (inventoryItemData != null)
		{
			inventoryItemData.gameObject.SetActive(value: false);
			Vector2 size = inventoryItemData.getSize();
			m_moveItemImage.gameObject.SetActive(value: true);
			m_moveItemImage.sprite = inventoryItemData.getSprite();
			m_moveItemImage.rectTransform.sizeDelta = size;
			if (HUD_ConsoleHUDManager.Instance == null)
			{
				Vector2 localPoint;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(moveRect, (Vector2)Input.mousePosition, screenCamera, out localPoint);
				m_moveItemImage.rectTransform.localPosition = localPoint;
			}
			else
			{
				m_moveItemImage.rectTransform.position = m_consoleCursorObject.transform.position;
			}
		}
	}

	/// <summary>
	/// Each frame the game receives the hovered cell and its window; when no panel is highlighted,
	/// GetHighlightedPanel supplies the left panel, so the left window is used.
	/// </summary>
	private void UpdateOriginalGame()
	{
		CVentanaCuadriculaInv aVentana = null;
		HUD_InventoryPanel highlightedPanel = GetHighlightedPanel();
		if ((bool)highlightedPanel)
		{
			aVentana = ((highlightedPanel.m_panelID != HUD_InventoryPanel.PanelID.LEFT) ? Globals.g_pInventario.GetInterfazInventario().GetRightInventoryWindow() : Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow());
		}
		Vector2Int highlightedGridRef = GetHighlightedGridRef();
		Globals.g_pInventario.GetInterfazInventario().setCurrentGridAndPos(highlightedGridRef.x, highlightedGridRef.y, aVentana);
	}

	private void Update()
	{
		// Everything is skipped while the public-beta issue report is open or the left panel is
		// inactive in the hierarchy.
		if ((CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen) || !m_leftInventory.gameObject.activeInHierarchy)
		{
			return;
		}
		// The tooltip timer runs only while the same valid cell stays hovered. After 1.5 s the
		// tooltip shows the item's text, or GLOBAL_VINV on an empty cell, and it is re-sent every
		// frame after that.
		if (lastHighlight == m_highlightedGridRef && m_highlightedGridRef != new Vector2Int(-1, -1))
		{
			if (hoverTime <= 0f)
			{
				CBicho cBicho = null;
				if (m_highlightedPanel != null)
				{
					if (m_highlightedPanel.FindInventoryItemInstance(m_highlightedGridRef) != null)
					{
						cBicho = m_highlightedPanel.FindInventoryItemInstance(m_highlightedGridRef).GetBicho();
					}
					else
					{
						cBicho = null;
						HudComponents.Instance().ToogleTooltip(enableTooltip: true, LocalizationManager.GetTranslation("GlobalText/GLOBAL_VINV"));
					}
				}
				if (cBicho != null)
				{
					HudComponents.Instance().ToogleTooltip(enableTooltip: true, cBicho.GetToolTip(forceEnglish: false));
				}
			}
			else
			{
				hoverTime -= Time.deltaTime;
			}
		}
		if (m_highlightedPanel != null && m_highlightedGridRef.x > -1 && m_highlightedGridRef.y > -1)
		{
			InventoryItemData hoveredItem = m_highlightedPanel.FindInventoryItemInstance(m_highlightedGridRef);
			switch (m_mode)
			{
			case Mode.EXAMINE:
				if (hoveredItem == null)
				{
					GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryExamineDisabled);
				}
				else
				{
					GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryExamine);
				}
				break;
			case Mode.USE:
				if (hoveredItem == null)
				{
					GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryUseDisabled);
				}
				else if (hoveredItem.GetBicho().GetTipoBicho() == TipoBicho.TPB_LATA_COMIDA || hoveredItem.GetBicho().GetTipoBicho() == TipoBicho.TPB_BOTIQUIN)
				{
					GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryUse);
				}
				else
				{
					GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryUseDisabled);
				}
				break;
			}
		}
		// Moving to a new valid cell hides the tooltip and restarts the timer; moving off the
		// grid, to (-1,-1), changes neither.
		if (lastHighlight != m_highlightedGridRef && m_highlightedGridRef != new Vector2Int(-1, -1))
		{
			HudComponents.Instance().ToogleTooltip(enableTooltip: false, "");
			hoverTime = 1.5f;
		}
		lastHighlight = m_highlightedGridRef;
		// Escape (on key up), Start or B close the screen unless the notebook is open. B is then
		// ignored until it is released, so the same press does not act again elsewhere.
		if (m_leftInventory.isActive() && (Input.GetKeyUp(KeyCode.Escape) || InputManager.GetButtonDown(InputManager.InputAction.Start) || InputManager.GetButtonDown(InputManager.InputAction.ButtonB)) && !NotebookManager.Instance.gameObject.activeInHierarchy)
		{
			closeLeftPanel();
			if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
			{
				InputManager.IgnoreButtonUntilReleased(InputManager.InputAction.ButtonB);
			}
		}
		// Order matters. The game's cell is updated first, old highlights are cleared, off-grid
		// drops are handled, and only then are the carried item's fit and image redrawn.
		UpdateOriginalGame();
		UpdateHighlights();
		CheckForDrops();
		HUD_InventoryPanel moveFromPanel = GetMoveFromPanel();
		HUD_InventoryPanel moveToPanel = GetMoveToPanel();
		if (moveFromPanel != null && moveToPanel != null && isItemMoving())
		{
			UpdateItemHighlights();
			UpdateMovingItemVisual();
		}
		if (Input.GetMouseButtonDown(1))
		{
			m_mode = Mode.NORMAL;
			resetUIButtons();
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
		}
	}

	/// <summary>
	/// Disabling the component closes the screen, except while NotebookManager's object is active.
	/// </summary>
	private void OnDisable()
	{
		if (m_leftInventory.isActive() && !NotebookManager.Instance.gameObject.activeInHierarchy)
		{
			closeLeftPanel();
		}
	}

	public bool isItemMoving()
	{
		return m_isItemMoving;
	}

	public void SetHighlightedGridRef(Vector2Int aGridRef)
	{
		m_highlightedGridRef = aGridRef;
	}

	/// <summary>
	/// Clears the highlight only when the cell equals the current one; aPanel is not compared, and
	/// the highlighted panel is left as it is, unlike ClearHighlight.
	/// </summary>
	public void SetUnHighlighted(Vector2Int aGridRef, HUD_InventoryPanel aPanel)
	{
		if (aGridRef == m_highlightedGridRef)
		{
			m_highlightedGridRef = new Vector2Int(-1, -1);
		}
	}

	public void SetHighlightedPanel(HUD_InventoryPanel aPanel)
	{
		m_highlightedPanel = aPanel;
	}

	public void SetMoveToGridRef(Vector2Int aGridRef)
	{
		m_moveToGridRef = aGridRef;
	}

	/// <summary>
	/// The only place that sets m_isItemMoving to true, so it marks the start of a move.
	/// </summary>
	public void SetMoveFromGridRef(Vector2Int aGridRef)
	{
		m_moveFromGridRef = aGridRef;
		m_isItemMoving = true;
	}

	public void SetMoveOffset(Vector2Int aOffset)
	{
		m_moveOffset = aOffset;
	}

	public void SetMoveItem(InventoryItemData aItem, HUD_InventoryPanel aPanel)
	{
		m_moveItem = aItem;
		m_moveItemPanel = aPanel;
	}

	public void SetMoveToPanel(HUD_InventoryPanel aPanel)
	{
		m_moveToPanel = aPanel;
	}

	public void SetMoveFromPanel(HUD_InventoryPanel aPanel)
	{
		m_moveFromPanel = aPanel;
	}

	public Vector2Int GetHighlightedGridRef()
	{
		return m_highlightedGridRef;
	}

	public Vector2Int GetMoveToGridRef()
	{
		return m_moveToGridRef;
	}

	public Vector2Int GetMoveFromGridRef()
	{
		return m_moveFromGridRef;
	}

	/// <summary>
	/// Falls back to the left panel, so callers never receive null while m_leftInventory exists.
	/// </summary>
	public HUD_InventoryPanel GetHighlightedPanel()
	{
		if ((bool)m_highlightedPanel)
		{
			return m_highlightedPanel;
		}
		return m_leftInventory;
	}

	public HUD_InventoryPanel GetMoveToPanel()
	{
		return m_moveToPanel;
	}

	public HUD_InventoryPanel GetMoveFromPanel()
	{
		return m_moveFromPanel;
	}

	/// <summary>
	/// The move target resets to the hovered cell rather than (-1,-1). m_moveItem is not cleared
	/// here; DropItem sets it to null itself.
	/// </summary>
	public void resetMove()
	{
		m_moveFromPanel = null;
		m_moveToPanel = null;
		m_moveFromGridRef = new Vector2Int(-1, -1);
		m_moveToGridRef = m_highlightedGridRef;
		m_isItemMoving = false;
		m_moveItemImage.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Returns the first prefab with the given id, or null when there is none.
	/// </summary>
	public InventoryItemData findInventoryItemPrefab(IdGfxEnCuad.Val aVal)
	{
		for (int i = 0; i < m_inventoryItemData.Length; i++)
		{
			if (m_inventoryItemData[i].m_IdVal == aVal)
			{
				return m_inventoryItemData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Clears both the hovered cell and panel when the coordinates match the current cell.
	/// </summary>
	public void ClearHighlight(Vector2Int aGridRef)
	{
		if (aGridRef.x == m_highlightedGridRef.x && aGridRef.y == m_highlightedGridRef.y)
		{
			m_highlightedGridRef = new Vector2Int(-1, -1);
			m_highlightedPanel = null;
		}
	}

	/// <summary>
	/// Ignored while an item is carried. It toggles between EXCHANGE and NORMAL, resetting the
	/// other mode buttons when entering, and plays the button sound either way.
	/// </summary>
	public void onExchangePressed()
	{
		if (m_isItemMoving)
		{
			return;
		}
		if (m_mode != Mode.EXCHANGE)
		{
			resetUIButtons();
			m_exchangeImage.sprite = m_exchangePressedImage;
			m_mode = Mode.EXCHANGE;
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryExchange);
		}
		else
		{
			m_exchangeImage.sprite = m_exchangeNormalImage;
			m_mode = Mode.NORMAL;
			m_mode = Mode.NORMAL;
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
		}
		PrimSonidos.Play_SonidoFisico(Base.STR2FLI('B', 'O', 'T', 'O'), 0u, 0.75f);
	}

	/// <summary>
	/// Same toggle for EXAMINE, which also sets the game cursor to "EXAMINAR".
	/// </summary>
	public void onExaminePressed()
	{
		if (m_isItemMoving)
		{
			return;
		}
		if (m_mode != Mode.EXAMINE)
		{
			resetUIButtons();
			m_examineImage.sprite = m_exchangePressedImage;
			m_mode = Mode.EXAMINE;
			GameToUnity.SetCursor("EXAMINAR");
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryExamine);
		}
		else
		{
			m_examineImage.sprite = m_exchangeNormalImage;
			m_mode = Mode.NORMAL;
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
		}
		PrimSonidos.Play_SonidoFisico(Base.STR2FLI('B', 'O', 'T', 'O'), 0u, 0.75f);
	}

	/// <summary>
	/// Same toggle for USE.
	/// </summary>
	public void onUsePress()
	{
		if (m_isItemMoving)
		{
			return;
		}
		if (m_mode != Mode.USE)
		{
			resetUIButtons();
			m_useImage.sprite = m_exchangePressedImage;
			m_mode = Mode.USE;
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.InventoryUse);
		}
		else
		{
			m_useImage.sprite = m_exchangeNormalImage;
			m_mode = Mode.NORMAL;
			GameCursor.SetUiCursorMode(GameCursor.CursorMode.Default);
		}
		PrimSonidos.Play_SonidoFisico(Base.STR2FLI('B', 'O', 'T', 'O'), 0u, 0.75f);
	}

	/// <summary>
	/// Head clicks count only in EXCHANGE. The right and small panels close before the index check,
	/// so an out-of-range index still closes them. A valid head opens that ally's panel, and
	/// onExchangePressed then toggles back to NORMAL.
	/// </summary>
	public void onClickedHead(int aIndex)
	{
		if (m_mode != Mode.EXCHANGE)
		{
			return;
		}
		closeRightPanel();
		closeSmallPanel();
		if (aIndex < 0 || aIndex >= m_headList.Count)
		{
			return;
		}
		CBicho punteroAliadoPorId = IdAliado.GetPunteroAliadoPorId(m_headList[aIndex].m_aliadoId);
		Globals.g_pJuego.GetSupraInterfaz().BichoPuedeHacerQueSurgaInventario(punteroAliadoPorId);
		if (punteroAliadoPorId != null)
		{
			openOtherPanel(punteroAliadoPorId);
		}
		onExchangePressed();
	}

	/// <summary>
	/// Fills the child slots of m_headModelParent. Slot 0 always holds the owner's head; the other
	/// slots go, in character-list order, to allies that are not the owner, have health above 0,
	/// are listed in validHeads and are less than 85 units from the owner. For example, with 3
	/// slots and 4 qualifying allies, the owner and the first two appear; with no slots, no heads
	/// are made.
	/// </summary>
	public void CreateHeads(IdAliado.Val aliadoId)
	{
		int childCount = m_headModelParent.transform.childCount;
		int headCount = 0;
		float maxHeadDistance = 85f;
		HeadItem item = default(HeadItem);
		if (childCount > 0)
		{
			Transform child = m_headModelParent.transform.GetChild(0);
			GameObject headPrefab = HUD_CharacterSelect.Instance().GetHeadPrefab(aliadoId);
			item.m_headInstance = UnityEngine.Object.Instantiate(headPrefab, child.transform);
			item.m_aliadoId = aliadoId;
			// HeadItem is a struct, so Add stores a copy, and reusing item for later heads does
			// not change earlier entries.
			m_headList.Add(item);
			headCount++;
			HUD_HeadStates.SetToPlayIdle(item.m_headInstance);
			TVector3 pos = IdAliado.GetPunteroAliadoPorId(aliadoId).GetPos();
			List<IdAliado.Val> characterList = HUD_CharacterSelect.Instance().getCharacterList();
			for (int i = 0; i < characterList.Count; i++)
			{
				if (headCount >= childCount || characterList[i] == aliadoId || UnityToGame.GetCharacterHealthPercentage(characterList[i]) <= 0f || !validHeads.Contains(characterList[i]))
				{
					continue;
				}
				TVector3 pos2 = IdAliado.GetPunteroAliadoPorId(characterList[i]).GetPos();
				if (GlobalMembers.DistVector(pos, pos2) < maxHeadDistance)
				{
					_ = (CControlTerminalGestorCaras)Globals.g_pJuego.GetSupraInterfaz().GetTerminal().FindControl(0, IdElem.Val.ELEM_GESTORCARAS);
					headPrefab = HUD_CharacterSelect.Instance().GetHeadPrefab(characterList[i]);
					child = m_headModelParent.transform.GetChild(headCount);
					item.m_headInstance = UnityEngine.Object.Instantiate(headPrefab, child.transform);
					item.m_aliadoId = characterList[i];
					m_headList.Add(item);
					headCount++;
					HUD_HeadStates.SetToPlayIdle(item.m_headInstance);
				}
			}
		}
	}

	/// <summary>
	/// Blocks the screen's input through its CanvasGroup and hides the carried image. On console it
	/// also turns off the input module override and remembers the hovered tile's button; Resume
	/// depends on both being stored here.
	/// </summary>
	public void Suspend()
	{
		EnableInput(aSetting: false);
		m_moveItemImage.enabled = false;
		if (ConsoleInteractionHandler.Instance != null)
		{
			m_InputModuleOverride = InputModuleOverride.s_inputModuleOverride;
			m_InputModuleOverride.DeactivateModule();
			// The tile is taken as child index y * m_gridSizeX + x. This must follow the order in
			// which tiles were created under m_gridObjectParent. It is stored so Resume can
			// reselect the same tile.
			buttonToReactivate = m_highlightedPanel.m_gridObjectParent.transform.GetChild(m_highlightedGridRef.y * m_highlightedPanel.m_gridSizeX + m_highlightedGridRef.x).GetComponent<InventoryTile>().GetConsoleHackButton();
		}
	}

	/// <summary>
	/// Reverses Suspend. On console it reactivates the stored module and selects the stored tile
	/// button, so it needs a prior Suspend.
	/// </summary>
	public void Resume()
	{
		EnableInput(aSetting: true);
		m_moveItemImage.enabled = true;
		if (ConsoleInteractionHandler.Instance != null)
		{
			m_InputModuleOverride.ActivateModule();
			buttonToReactivate.Select();
		}
	}

	/// <summary>
	/// Does nothing when the object has no CanvasGroup.
	/// </summary>
	private void EnableInput(bool aSetting)
	{
		CanvasGroup canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
		if (canvasGroup != null)
		{
			canvasGroup.interactable = aSetting;
			canvasGroup.blocksRaycasts = aSetting;
		}
	}

	/// <summary>
	/// Only med kits (TPB_BOTIQUIN) and food cans (TPB_LATA_COMIDA) are usable, and only while the
	/// owner's initial life exceeds its current life. An owner at 80 of 100 gives true, at 100 of
	/// 100 false, and a null object gives false.
	/// </summary>
	public bool ObjetoEsUsableDesdeInventario(CBicho pObjeto, CBicho pBichoPropietario)
	{
		bool result = false;
		if (pObjeto != null)
		{
			switch (pObjeto.GetTipoBicho())
			{
			case TipoBicho.TPB_BOTIQUIN:
				result = pBichoPropietario.GetVidaInicial() > pBichoPropietario.GetVidaActual();
				break;
			case TipoBicho.TPB_LATA_COMIDA:
				result = pBichoPropietario.GetVidaInicial() > pBichoPropietario.GetVidaActual();
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Maps a med kit to the heal verb and a food can to the eat verb, each with the item as
	/// target; every other case gives V_NULO, which callers check before sending the order.
	/// </summary>
	public void RellenaOrdenUsuarioDesdeInventarioPorObjeto(TOrdenUsuario pOrden, CBicho pObjeto)
	{
		if (pObjeto != null && pObjeto != null)
		{
			switch (pObjeto.GetTipoBicho())
			{
			case TipoBicho.TPB_BOTIQUIN:
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CURATE_DESDE_INVENTARIO;
				pOrden.u.pBicho = pObjeto;
				break;
			case TipoBicho.TPB_LATA_COMIDA:
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COME_DESDE_INVENTARIO;
				pOrden.u.pBicho = pObjeto;
				break;
			default:
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
				break;
			}
		}
		else
		{
			pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
		}
	}

	/// <summary>
	/// Sends a click with ModifKeyState 1 to the game at the hovered cell, then tells the game
	/// where the item under that cell sits. If the game reports exactly one object under the
	/// dragged one, the panel resyncs and its last list entry is picked up, which relies on the
	/// split item being appended at the end.
	/// </summary>
	private bool UnstackObject()
	{
        UnityEngine.Debug.Log("Unstacking");
        m_TEvInput.ModifKeyState = 1;
		CVentanaCuadriculaInv aVentana = ((m_highlightedPanel.m_panelID != HUD_InventoryPanel.PanelID.LEFT) ? Globals.g_pInventario.GetInterfazInventario().GetRightInventoryWindow() : Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow());
		Globals.g_pInventario.GetInterfazInventario().Cuadricula_NotificaLEFTCLICK(aVentana, m_TEvInput, m_highlightedGridRef.x, m_highlightedGridRef.y);
		m_TEvInput.ModifKeyState = 0;
		InventoryItemData stackItem = m_highlightedPanel.FindInventoryItemInstance(m_highlightedGridRef);
		Globals.g_pInventario.GetInterfazInventario().setCurrentGridAndPos(stackItem.GetGridPos().x, stackItem.GetGridPos().y, aVentana);
		if (Globals.g_pInventario.GetInterfazInventario().GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno() != null)
		{
			m_highlightedPanel.SyncInventoryItems();
			PickupItem(m_highlightedPanel.GetInventoryList()[m_highlightedPanel.GetInventoryList().Count - 1], m_highlightedPanel, aCallGameLeftClick: false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Invokes the hovered item's clip button as if it had been clicked; nothing happens without an
	/// item or a clip button.
	/// </summary>
	public void ConsoleRemoveClip()
	{
		InventoryItemData inventoryItemData = m_highlightedPanel.FindInventoryItemInstance(m_highlightedGridRef);
		if ((bool)inventoryItemData && (bool)inventoryItemData.clipButton)
		{
			inventoryItemData.clipButton.onClick.Invoke();
		}
	}
}
