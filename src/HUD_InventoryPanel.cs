/*
 * Shows one CBicho's inventory as a grid panel. On its first enable it builds the tile objects and
 * an index grid; after that, each enable reads the object list of the CBicho's CCuadriculaInv and
 * instantiates one InventoryItemData per placed object. m_grid mirrors the tiles: each cell holds
 * the index of the covering item in m_inventoryList, or -1 when empty, so inserts and removals
 * re-stamp every item as list indices shift. Placement queries read that grid, while highlight
 * methods recolor tiles found by the row-major child index y * m_gridSizeX + x. Items appear only
 * if setBicho ran before the panel was enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HUD_InventoryPanel : MonoBehaviour
{
	/// <summary>
	/// Shared by createInventoryItems and findItemBicho; each of them resets it with Set onto the
	/// current object list before walking it.
	/// </summary>
	private CLinkedListPtrIterator<TInfoObjeto> m_TInfoObjeto_Iter = new CLinkedListPtrIterator<TInfoObjeto>();
	public int m_gridSizeX;
	public int m_gridSizeY;
	public string debugName;
	public HUD_InventoryPanel.PanelID m_panelID;
	private bool m_isActive;
	/// <summary>
	/// Spacing between tile centers in local units; halves use integer division, so 85 / 2 gives
	/// 42.
	/// </summary>
	private int m_tileSize = 85;
	public InventoryGridParent m_gridObjectParent;
	public GameObject m_itemsParent;
	public TextMeshProUGUI m_titleText;
	public RawImage headRT;
	private bool m_titleSet;
	/// <summary>
	/// Emptied by ClearHighlightTiles whenever the tile highlights are reset.
	/// </summary>
	public List<IdGfxEnCuad.Val> intersectingObjects = new List<IdGfxEnCuad.Val>();
	public GameObject[] weaponSilhouettes;
	private List<InventoryItemData> m_inventoryList;
	/// <summary>
	/// Indexed [x, y]; each cell holds an index into m_inventoryList or -1 for empty. It is sized
	/// only on the first enable, so later changes to m_gridSizeX or m_gridSizeY are not picked up.
	/// </summary>
	private int[,] m_grid;
	/// <summary>
	/// Set after the first OnEnable so tiles and m_grid are built once per component.
	/// </summary>
	private bool m_hasCreatedData;
	private CBicho m_bicho;

	public List<InventoryItemData> GetInventoryList()
	{
		return m_inventoryList;
	}

	public void SetTitle(string aTextName)
	{
		m_titleText.gameObject.SetActive(true);
		m_titleText.text = aTextName;
	}

	public void SetHead(IdAliado.Val aliadoId)
	{
		if (headRT == null)
		{
			return;
		}
		
		headRT.gameObject.SetActive(true);
		
		// The ally id maps to a slot, and that slot selects which render texture of the expanded
		// wheel is shown as the head.
		var slotId = ConsoleCharacterHandler.Instance.GetSlotIdForAliadoId(aliadoId);
		headRT.texture = ConsoleCharacterHandler.Instance.expandedWheel.renderTextures[slotId];
	}

	public void setBicho(CBicho aBicho)
	{
		m_bicho = aBicho;
	}

	public CBicho getBicho()
	{
		return m_bicho;
	}

	private void Awake()
	{
		m_hasCreatedData = false;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Tiles and grid are built only on the first enable. Every enable then resets the grid and
	/// rebuilds the items from the CBicho, and SetParent gives the grid parent this panel to report
	/// tile events for.
	/// </summary>
	private void OnEnable()
	{
		if (!m_hasCreatedData)
		{
			createGridTiles();
			createInventoryGrid();
			m_hasCreatedData = true;
		}
		clearInventoryGrid();
		createInventoryItems();
		m_gridObjectParent.SetParent(base.transform);
		AllyWeaponSilhouette();
		// The head image stays hidden unless some texture, for example one from SetHead, has been
		// assigned.
		if (headRT != null && headRT.texture == null)
		{
			headRT.gameObject.SetActive(false);
		}
		HUD_Inventory.Instance().UpdateText("", "");
	}

	private void AllyWeaponSilhouette()
	{
		// A silhouette is shown only for an allied CBicho of type TPB_CHUSMA. Two specific tokens
		// pick entries 2 and 1 and any other such ally gets entry 0, so the array needs three
		// entries whenever those tokens can occur.
		if (m_bicho == null || weaponSilhouettes.Length == 0 || !m_bicho.EsAliado() || m_bicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
		{
			return;
		}
		if (m_bicho.GetToken() == "BS_SOLITARIO_02")
		{
			weaponSilhouettes[2].SetActive(true);
			return;
		}
		if (m_bicho.GetToken() == "RYAN")
		{
			weaponSilhouettes[1].SetActive(true);
			return;
		}
		weaponSilhouettes[0].SetActive(true);
	}

	/// <summary>
	/// Destroys the current item objects and rebuilds them from the CBicho. OnEnable must have run
	/// once first, because m_inventoryList is created by createInventoryItems.
	/// </summary>
	public void SyncInventoryItems()
	{
		ClearInventory();
		createInventoryItems();
	}

	private void OnDisable()
	{
		ClearInventory();
		// The head is hidden only while the console HUD manager exists.
		if (HUD_ConsoleHUDManager.Instance != null && headRT != null)
		{
			headRT.gameObject.SetActive(false);
		}
		
		if (weaponSilhouettes.Length != 0)
		{
			for (int i = 0; i < weaponSilhouettes.Length; i++)
			{
				weaponSilhouettes[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Item GameObjects are destroyed before the list is cleared, since clearing drops the only
	/// references to them; the grid is then reset to -1.
	/// </summary>
	private void ClearInventory()
	{
		DestroyAllInventoryItems();
		m_inventoryList.Clear();
		clearInventoryGrid();
	}

	public bool isActive()
	{
		return m_isActive;
	}

	/// <summary>
	/// Toggles the GameObject only when the flag changes. m_isActive tracks only calls made through
	/// this method, so activating the object directly leaves the flag unchanged.
	/// </summary>
	public void SetActive(bool aFlag)
	{
		if (aFlag == m_isActive)
		{
			return;
		}
		m_isActive = aFlag;
		if (aFlag)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void createInventoryGrid()
	{
		m_grid = new int[m_gridSizeX, m_gridSizeY];
	}

	private void DestroyAllInventoryItems()
	{
		for (int i = 0; i < m_inventoryList.Count; i++)
		{
			UnityEngine.Object.Destroy(m_inventoryList[i].gameObject);
		}
	}

	private void clearInventoryGrid()
	{
		for (int i = 0; i < m_gridSizeY; i++)
		{
			for (int j = 0; j < m_gridSizeX; j++)
			{
				m_grid[j, i] = -1;
			}
		}
	}

	/// <summary>
	/// Clones the prefab registered for aVal under m_itemsParent and fills in its size, position,
	/// owner, info and id. When no prefab is found it logs and returns null, and callers skip the
	/// item. The prefab itself is set to a zero size before it is cloned.
	/// </summary>
	public InventoryItemData CreateInventoryInstance(IdGfxEnCuad.Val aVal, Vector2Int aItemGridPos, Vector2Int aItemGridSize, CBicho itemBicho, TInfoObjeto itemInfo, int itemID)
	{
		InventoryItemData inventoryItemData = HUD_Inventory.Instance().findInventoryItemPrefab(aVal);
		if (inventoryItemData == null)
		{
			Debug.Log("Could not find Inventory Prefab " + aVal);
			return null;
		}
		inventoryItemData.SetGridSize(Vector2Int.zero);
		InventoryItemData inventoryItemData2 = UnityEngine.Object.Instantiate<InventoryItemData>(inventoryItemData, m_itemsParent.transform);
		inventoryItemData2.SetGridSize(aItemGridSize);
		inventoryItemData2.SetGridPos(aItemGridPos);
		inventoryItemData2.SetBicho(itemBicho);
		inventoryItemData2.SetInfo(itemInfo);
		inventoryItemData2.SetID(itemID);
		string spriteName = "";
		// The CBicho's grid graphic name is written into spriteName; a name containing
		// "Narcotizada" switches the clone to its alternate sprite.
		itemBicho.GetCompor().GetGfxBichoEnCuadricula(ref spriteName);
		if (spriteName != null && spriteName.Contains("Narcotizada"))
		{
			inventoryItemData2.setAltSprite();
		}
		return inventoryItemData2;
	}

	public void InsertInventoryItem(InventoryItemData itemInstance)
	{
		// Inserting at the front shifts every existing index up by one, so all items are
		// re-stamped into m_grid, not just the new one.
		m_inventoryList.Insert(0, itemInstance);
		itemInstance.transform.SetParent(m_itemsParent.transform);
		itemInstance.SetGridPos(itemInstance.GetGridPos());
		foreach (InventoryItemData inventoryItemData in m_inventoryList)
		{
			assignItemToGridIndex(inventoryItemData, inventoryItemData.GetGridPos());
		}
	}

	public void AddInventoryItem(InventoryItemData itemInstance)
	{
		// Appending keeps earlier indices, but every item is still re-stamped, which also resets
		// each item's id to its list index.
		m_inventoryList.Add(itemInstance);
		foreach (InventoryItemData inventoryItemData in m_inventoryList)
		{
			assignItemToGridIndex(inventoryItemData, inventoryItemData.GetGridPos());
		}
	}

	public void RemoveInventoryItem(InventoryItemData item, bool andDestroy = true)
	{
		// Later items move down one index; re-stamping the remaining items writes those new
		// indices into their cells.
		m_inventoryList.Remove(item);
		if (andDestroy)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		foreach (InventoryItemData inventoryItemData in m_inventoryList)
		{
			assignItemToGridIndex(inventoryItemData, inventoryItemData.GetGridPos());
		}
	}

	public InventoryItemData FindInventoryItemInstance(IdGfxEnCuad.Val aVal)
	{
		InventoryItemData item = m_inventoryList.Find((InventoryItemData itemData) => itemData.m_IdVal == aVal);
		return item;
	}

	/// <summary>
	/// Looks up the item covering a cell through m_grid. An out-of-range reference logs an error
	/// and returns null, and an empty cell also returns null.
	/// </summary>
	public InventoryItemData FindInventoryItemInstance(Vector2Int aGridRef)
	{
		int length = m_grid.GetLength(0);
		int length2 = m_grid.GetLength(1);
		if (aGridRef.x >= length || aGridRef.y >= length2)
		{
			Debug.LogError(string.Concat(new object[]
			{
				"FindInventoryItemInstance. Array error: - Size: [",
				length,
				", ",
				length2,
				"] -  Requested index: [",
				aGridRef.x,
				", ",
				aGridRef.y,
				"]"
			}));
			return null;
		}
		if (aGridRef.x < 0 || aGridRef.y < 0)
		{
			Debug.LogError(string.Concat(new object[]
			{
				"FindInventoryItemInstance. Array error: - Size: [",
				length,
				", ",
				length2,
				"] -  Requested index: [",
				aGridRef.x,
				", ",
				aGridRef.y,
				"]"
			}));
			return null;
		}
		int itemIndex = -1;
		try
		{
			itemIndex = m_grid[aGridRef.x, aGridRef.y];
		}
		catch (Exception ex)
		{
			Debug.LogError(string.Concat(new object[]
			{
				"FindInventoryItemInstance. Array error: - Size: [",
				length,
				", ",
				length2,
				"] -  Requested index: [",
				aGridRef.x,
				", ",
				aGridRef.y,
				"] --> ",
				ex.Message
			}));
			return null;
		}
		if (itemIndex == -1)
		{
			return null;
		}
		return m_inventoryList[itemIndex];
	}

	private void createInventoryItems()
	{
		// A fresh list replaces the old one on each call. Old item objects are not destroyed here;
		// OnDisable and SyncInventoryItems do that first through ClearInventory.
		m_inventoryList = new List<InventoryItemData>();
		if (m_bicho != null)
		{
			CCuadriculaInv cuadricula = m_bicho.GetCuadricula();
			cuadricula.GetInfoCuadricula();
			CLinkedListPtr<TInfoObjeto> listaObjetos = cuadricula.GetListaObjetos();
			this.m_TInfoObjeto_Iter.Set(listaObjetos, true);
			// itemID counts every entry that has a CBicho, including one whose prefab is missing;
			// assignItemToGridIndex later overwrites each id with the list index.
			int itemID = 0;
			while (!this.m_TInfoObjeto_Iter.IsAtEnd)
			{
				TInfoObjeto tinfoObjeto = this.m_TInfoObjeto_Iter;
				CBicho pBicho = tinfoObjeto.pBicho;
				if (pBicho != null)
				{
					// coordx and coordy give the object's top-left cell, and iDimCX and iDimCY
					// give the footprint it spans from there.
					Vector2Int aGridPos = new Vector2Int(tinfoObjeto.coordx, tinfoObjeto.coordy);
					TInfoBichoEnCuadricula infoBichoEnCuadricula = pBicho.GetInfoBichoEnCuadricula();
					Vector2Int aItemGridSize = new Vector2Int(infoBichoEnCuadricula.iDimCX, infoBichoEnCuadricula.iDimCY);
					IdGfxEnCuad.Val idGfxEnCuad = infoBichoEnCuadricula.IdGfxEnCuad;
					InventoryItemData inventoryItemData = CreateInventoryInstance(idGfxEnCuad, aGridPos, aItemGridSize, pBicho, tinfoObjeto, itemID);
					if (inventoryItemData)
					{
						AddInventoryItem(inventoryItemData);
						assignItemToGridIndex(inventoryItemData, aGridPos);
					}
					itemID++;
				}
				this.m_TInfoObjeto_Iter++;
			}
			this.m_TInfoObjeto_Iter.End();
		}
		// Also runs with no CBicho; the list is then empty and nothing moves.
		positionItems();
	}

	/// <summary>
	/// Walks the same object list and returns the first CBicho whose grid graphic id equals aID, or
	/// null.
	/// </summary>
	public CBicho findItemBicho(IdGfxEnCuad.Val aID)
	{
		if (m_bicho != null)
		{
			CCuadriculaInv cuadricula = m_bicho.GetCuadricula();
			cuadricula.GetInfoCuadricula();
			CLinkedListPtr<TInfoObjeto> listaObjetos = cuadricula.GetListaObjetos();
			this.m_TInfoObjeto_Iter.Set(listaObjetos, true);
			while (!this.m_TInfoObjeto_Iter.IsAtEnd)
			{
				TInfoObjeto tinfoObjeto = this.m_TInfoObjeto_Iter;
				CBicho pBicho = tinfoObjeto.pBicho;
				if (pBicho != null)
				{
					TInfoBichoEnCuadricula infoBichoEnCuadricula = pBicho.GetInfoBichoEnCuadricula();
					if (infoBichoEnCuadricula.IdGfxEnCuad == aID)
					{
						return pBicho;
					}
				}
				this.m_TInfoObjeto_Iter++;
			}
			this.m_TInfoObjeto_Iter.End();
		}
		return null;
	}

	/// <summary>
	/// Writes the item's current list index into each cell of its footprint, starting at aGridPos,
	/// and makes that index the item's id. Example: a 2x1 item at index 3 placed at (1,0) sets
	/// cells [1,0] and [2,0] to 3. Bounds are not checked, so the position should pass willFit
	/// first.
	/// </summary>
	public void assignItemToGridIndex(InventoryItemData item, Vector2Int aGridPos)
	{
		Vector2Int gridSize = item.GetGridSize();
		item.SetID(m_inventoryList.IndexOf(item));
		for (int i = 0; i < gridSize.y; i++)
		{
			for (int j = 0; j < gridSize.x; j++)
			{
				m_grid[aGridPos.x + j, aGridPos.y + i] = m_inventoryList.IndexOf(item);
			}
		}
	}

	/// <summary>
	/// Clears only the cells that still hold this item's index and leaves cells another item has
	/// taken; the float position is truncated to whole cells.
	/// </summary>
	public void unassignItemFromGrid(InventoryItemData item, Vector2 aGridPos)
	{
		Vector2Int gridSize = item.GetGridSize();
		for (int i = 0; i < gridSize.y; i++)
		{
			for (int j = 0; j < gridSize.x; j++)
			{
				if (m_grid[(int)aGridPos.x + j, (int)aGridPos.y + i] == m_inventoryList.IndexOf(item))
				{
					m_grid[(int)aGridPos.x + j, (int)aGridPos.y + i] = -1;
				}
			}
		}
	}

	/// <summary>
	/// Bounds check only. With m_gridSizeX 6, a width-2 item fits at x 4 (4+2=6) but not at x 5 (7
	/// &gt; 6).
	/// </summary>
	public bool willFit(Vector2Int aGridPos, Vector2Int aGridSize)
	{
		return aGridPos.x >= 0 && aGridPos.y >= 0 && aGridPos.x + aGridSize.x <= m_gridSizeX && aGridPos.y + aGridSize.y <= m_gridSizeY;
	}

	/// <summary>
	/// A cell counts as free when it is empty or already holds aVal, so passing the moving item's
	/// own index lets it overlap its old footprint.
	/// </summary>
	public bool CanOccupy(Vector2Int aGridPos, Vector2Int aGridSize, int aVal)
	{
		if (aGridPos.x < 0 || aGridPos.y < 0)
		{
			return false;
		}
		if (!willFit(aGridPos, aGridSize))
		{
			return false;
		}
		for (int i = 0; i < aGridSize.y; i++)
		{
			for (int j = 0; j < aGridSize.x; j++)
			{
				if (m_grid[aGridPos.x + j, aGridPos.y + i] != -1 && m_grid[aGridPos.x + j, aGridPos.y + i] != aVal)
				{
					return false;
				}
			}
		}
		return true;
	}

	public void positionItems()
	{
		for (int i = 0; i < m_inventoryList.Count; i++)
		{
			Vector3 itemGridPosition = getItemGridPosition(m_inventoryList[i]);
			m_inventoryList[i].GetComponent<RectTransform>().localPosition = itemGridPosition;
		}
	}

	/// <summary>
	/// Centers multi-cell items by shifting the top-left tile's position half a tile per extra
	/// cell, right in x and down in y. Example: a 2x3 item moves 42 right and 84 down, since 85 / 2
	/// is 42 in integer math.
	/// </summary>
	public Vector3 getItemGridPosition(InventoryItemData aItem)
	{
		Vector2Int gridPos = aItem.GetGridPos();
		Vector2Int gridSize = aItem.GetGridSize();
		Vector3 posAtGridRef = GetPosAtGridRef(new Vector2Int(gridPos.x, gridPos.y));
		posAtGridRef.x += (this.m_tileSize / 2 * (gridSize.x - 1));
		posAtGridRef.y -= (this.m_tileSize / 2 * (gridSize.y - 1));
		return new Vector3(posAtGridRef.x, posAtGridRef.y, 0f);
	}

	/// <summary>
	/// Sets every tile to off, or to locked where the CBicho's grid holds an object whose CBicho is
	/// not movable, and skips tiles beyond the child count. getBicho must not return null here.
	/// </summary>
	public void ClearHighlightTiles()
	{
		CCuadriculaInv cuadricula = getBicho().GetCuadricula();
		for (int i = 0; i < m_gridSizeY; i++)
		{
			for (int j = 0; j < m_gridSizeX; j++)
			{
				int tileIndex = i * m_gridSizeX + j;
				if (m_gridObjectParent.transform.childCount > tileIndex)
				{
					TInfoObjeto objetoEnCoordenadasCuadricula = cuadricula.GetObjetoEnCoordenadasCuadricula(j, i);
					if (objetoEnCoordenadasCuadricula != null && !objetoEnCoordenadasCuadricula.pBicho.EsMovible())
					{
						m_gridObjectParent.transform.GetChild(tileIndex).GetComponent<InventoryTile>().SetTileLocked();
					}
					else
					{
						m_gridObjectParent.transform.GetChild(tileIndex).GetComponent<InventoryTile>().SetTileOff();
					}
				}
			}
		}
		intersectingObjects.Clear();
	}

	/// <summary>
	/// Cells of the rectangle that fall outside the grid are skipped, so an item hanging over an
	/// edge colors only its inside part.
	/// </summary>
	public void HighlightRed(Vector2Int aTopLeftGridRef, Vector2Int aGridSize)
	{
		for (int i = aTopLeftGridRef.y; i < aTopLeftGridRef.y + aGridSize.y; i++)
		{
			for (int j = aTopLeftGridRef.x; j < aTopLeftGridRef.x + aGridSize.x; j++)
			{
				if (j >= 0 && i >= 0 && j < m_gridSizeX && i < m_gridSizeY)
				{
					m_gridObjectParent.transform.GetChild(i * m_gridSizeX + j).GetComponent<InventoryTile>().SetTileRed();
				}
			}
		}
	}

	/// <summary>
	/// Uses the same clipping as HighlightRed but applies the highlight color.
	/// </summary>
	public void HighlightTilesForItem(Vector2Int aTopLeftGridRef, Vector2Int aGridSize)
	{
		for (int i = aTopLeftGridRef.y; i < aTopLeftGridRef.y + aGridSize.y; i++)
		{
			for (int j = aTopLeftGridRef.x; j < aTopLeftGridRef.x + aGridSize.x; j++)
			{
				if (j >= 0 && i >= 0 && j < m_gridSizeX && i < m_gridSizeY)
				{
					m_gridObjectParent.transform.GetChild(i * m_gridSizeX + j).GetComponent<InventoryTile>().SetTileOn();
				}
			}
		}
	}

	/// <summary>
	/// Relies on createGridTiles adding tiles row by row, so child y * m_gridSizeX + x is the tile
	/// at (x, y); the index is not bounds-checked.
	/// </summary>
	public Vector3 GetPosAtGridRef(Vector2Int aGridRef)
	{
		return m_gridObjectParent.transform.GetChild(aGridRef.y * m_gridSizeX + aGridRef.x).GetComponent<RectTransform>().localPosition;
	}

	private void createGridTiles()
	{
		GameObject tilePrefab = HUD_Inventory.Instance().getTilePrefab();
		// The start offset centers the grid on its parent. With m_gridSizeX 4 and m_gridSizeY 3
		// the first tile sits at (-126, 84), and each step moves 85 right per column and 85 down
		// per row.
		Vector3 vector = new Vector3((float)(-(float)(m_gridSizeX * (this.m_tileSize / 2) - this.m_tileSize / 2)), (m_gridSizeY * (this.m_tileSize / 2) - this.m_tileSize / 2), 0f);
		for (int i = 0; i < m_gridSizeY; i++)
		{
			for (int j = 0; j < m_gridSizeX; j++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(tilePrefab, m_gridObjectParent.transform);
				gameObject.transform.name = i.ToString() + j.ToString();
				Vector3 b = new Vector3((this.m_tileSize * j), (float)(-(float)this.m_tileSize * i), 0f);
				b += vector;
				gameObject.transform.localPosition = b;
				// Each tile stores its (x, y) so that its pointer events report the right cell.
				gameObject.GetComponent<InventoryTile>().setGridRef(new Vector2Int(j, i));
			}
		}
	}

	/// <summary>
	/// Returns INV_NULO for negative or empty cells, otherwise the m_IdVal of the covering item.
	/// </summary>
	public IdGfxEnCuad.Val getValAtGrid(Vector2Int aGridRef)
	{
		if (aGridRef.x < 0 || aGridRef.y < 0)
		{
			return IdGfxEnCuad.Val.INV_NULO;
		}
		int itemIndex = m_grid[aGridRef.x, aGridRef.y];
		if (itemIndex == -1)
		{
			return IdGfxEnCuad.Val.INV_NULO;
		}
		return m_inventoryList[itemIndex].m_IdVal;
	}

	public enum PanelID
	{
		LEFT,
		RIGHT
	}

	private enum PanelSize
	{
		SMALL,
		LARGE
	}
}
