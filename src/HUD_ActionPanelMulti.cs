/*
 * Drives a HUD panel of four action buttons (weapons, scenary, one-press, two-press) plus an
 * eight-slot popout menu, and keeps for each allied character the item chosen for each button. A
 * refresh runs in order: OnStartUpdateItemsAndControls empties the four active lists and the
 * popout. SetItem is then called per item to set its lock, sort it into its category list and fill
 * the popout slot for the open category. OnEndUpdateItemsAndControls then picks the current
 * character and has SetupUsableItems choose each button's item, comparing each list with a copied
 * snapshot of the previous refresh so buttons change only when items or locks change. Popup picks
 * and hotkeys write straight into the character's SelectedItems entry, which later refreshes keep
 * while that item is still listed; one instance is kept in a static field and extra copies remove
 * themselves in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000458 RID: 1112
public class HUD_ActionPanelMulti : MonoBehaviour
{
	// Token: 0x0600249F RID: 9375 RVA: 0x000C3D3F File Offset: 0x000C1F3F
	public HudItem.ItemCatagory GetCurrentCategory()
	{
		// Returns the category last passed to toggleMenu, which also filters which items SetItem
		// puts in the popout; before any toggle it is the enum's default value.
		return this.m_activeCatagory;
	}

	// Token: 0x060024A1 RID: 9377 RVA: 0x000C3DEA File Offset: 0x000C1FEA
	private void Awake()
	{
		// The first instance to wake becomes the shared one; a later one destroys only this
		// component, leaving its GameObject in place. Unity's null test here also treats a
		// destroyed former instance as absent, so a new one can take over.
		if (!HUD_ActionPanelMulti.s_instance)
		{
			HUD_ActionPanelMulti.s_instance = this;
			return;
		}
		UnityEngine.Object.Destroy(this);
	}

	// Token: 0x060024A2 RID: 9378 RVA: 0x000C3E08 File Offset: 0x000C2008
	private void Start()
	{
		// Caches the eleven per-character SelectedItems entries; the indexer throws if a key is
		// missing, so this depends on the CharacterSelectedItems constructor adding every one of
		// these ids. Because SelectedItems is a class, each field refers to the same object as its
		// dictionary entry, so choices written through either are seen by both while entries are
		// not replaced.
		this.greenBeret = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_COMANDO];
		this.sniper = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_FRANCOTIRADOR];
		this.driver = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_CONDUCTOR];
		this.sapper = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_ARTIFICIERO];
		this.spy = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_ESPIA];
		this.diver = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_LANCHERO];
		this.natasha = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_NATACHA];
		this.thief = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_RATERO];
		this.whisky = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_WHISKY];
		this.wilson = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_WILSON];
		this.ally = this.characterItemDictionary.selectedItems[IdAliado.Val.ID_CHUSMA];
	}

	// Token: 0x060024A3 RID: 9379 RVA: 0x000C3F81 File Offset: 0x000C2181
	public static bool HasInstance()
	{
		// Uses Unity's overloaded equality, so a destroyed instance reads as absent.
		return !(HUD_ActionPanelMulti.s_instance == null);
	}

	// Token: 0x060024A4 RID: 9380 RVA: 0x000C3F91 File Offset: 0x000C2191
	public static HUD_ActionPanelMulti Instance()
	{
		// Can return null before any instance has run Awake; HasInstance checks that first.
		return HUD_ActionPanelMulti.s_instance;
	}

	// Token: 0x060024A5 RID: 9381 RVA: 0x000C3F98 File Offset: 0x000C2198
	public void openMenu()
	{
		this.m_menu.gameObject.SetActive(true);
	}

	// Token: 0x060024A6 RID: 9382 RVA: 0x000C3FAB File Offset: 0x000C21AB
	public void closeMenu()
	{
		this.m_menu.gameObject.SetActive(false);
	}

	// Token: 0x060024A7 RID: 9383 RVA: 0x000C3FC0 File Offset: 0x000C21C0
	public void toggleMenu(HudItem.ItemCatagory aCatogory)
	{
		// The category is stored even when this call closes the menu, so later SetItem calls
		// filter by it either way.
		this.m_activeCatagory = aCatogory;
		if (this.m_menu.gameObject.activeSelf)
		{
			this.closeMenu();
			return;
		}
		this.openMenu();
	}

	// Token: 0x060024A8 RID: 9384 RVA: 0x000C3FE7 File Offset: 0x000C21E7
	public void ClearAllItems()
	{
		// Empties all eight popout slots and all four buttons, then hides the menu;
		// OnEndUpdateItemsAndControls calls this when the active sub-interface switches to ID_NULO
		// or ID_CHUSMA.
		this.ClearPopoutItems();
		this.m_WeaponButton.GetComponent<HUD_MultiActionButton>().ClearItem();
		this.m_scenaryButton.GetComponent<HUD_MultiActionButton>().ClearItem();
		this.m_onePressButton.GetComponent<HUD_MultiActionButton>().ClearItem();
		this.m_twoPressButton.GetComponent<HUD_MultiActionButton>().ClearItem();
		this.closeMenu();
	}

	// Token: 0x060024A9 RID: 9385 RVA: 0x000C4028 File Offset: 0x000C2228
	public void ClearPopoutItems()
	{
		// The count of eight is fixed, so m_menu's button array must hold at least eight elements
		// or getElement will throw.
		for (int i = 0; i < 8; i++)
		{
			this.m_menu.getElement(i).ClearItem();
		}
	}

	// Token: 0x060024AC RID: 9388 RVA: 0x000C4128 File Offset: 0x000C2328
	public void SetItem(HudItem aItem, bool isActiveFlag, bool isHighlighted, bool isLocked)
	{
		// A null item is ignored before any list is touched.
		if (aItem == null)
		{
			return;
		}
		// Only active items get their lock state and are sorted into the category lists that
		// OnEndUpdateItemsAndControls later reads; inactive ones can still reach the popout below.
		if (isActiveFlag)
		{
			aItem.isLocked = isLocked;
			this.SortActiveHudItems(aItem);
		}
		// With a console interaction handler present, the console category and slot are used
		// instead of the regular ones, here and at the slot lookup.
		HudItem.ItemCatagory itemCatagory = ConsoleInteractionHandler.Instance ? aItem.m_consoleItemCatagory : aItem.m_itemCatagory;
		// Items outside the category opened by toggleMenu are sorted but not shown in the popout.
		if (this.m_activeCatagory != itemCatagory)
		{
			return;
		}
		int itemSlot = ConsoleInteractionHandler.Instance ? aItem.m_consoleItemSlot : aItem.m_itemSlot;
		// While the category's button has no item, the popout is left untouched.
		if (GetButton(itemCatagory).GetHudItem() == null)
		{
			return;
		}
		// Outside the console HUD, the item already on the button is skipped so the popout shows
		// only alternatives; when HUD_ConsoleHUDManager exists every item is written to its slot.
		if (GetButton(itemCatagory).GetHudItem().m_itemInterfazID != aItem.m_itemInterfazID ||HUD_ConsoleHUDManager.Instance != null)
            this.m_menu.getElement(itemSlot).SetData(aItem, isActiveFlag, isHighlighted);
	}

	/// <summary>
	/// Maps each of the four categories to its button; any other category gives null.
	/// </summary>
	private HUD_MultiActionButton GetButton(HudItem.ItemCatagory itemCatagory)
	{
		switch (itemCatagory)
		{
			case HudItem.ItemCatagory.WEAPONS:
				return m_WeaponButton;
			case HudItem.ItemCatagory.TWOPRESS:
				return m_twoPressButton;
			case HudItem.ItemCatagory.ONEPRESS:
				return m_onePressButton;
			case HudItem.ItemCatagory.SCENARY:
				return m_scenaryButton;
			default:
				return null;
		}
	}

	// Token: 0x060024AD RID: 9389 RVA: 0x000C41F1 File Offset: 0x000C23F1
	public void OnStartUpdateItemsAndControls()
	{
		// Starts a refresh: the active lists are rebuilt by SetItem calls before
		// OnEndUpdateItemsAndControls compares them with the prev snapshots, which are left as
		// they are here.
		this.m_activeWeaponList.Clear();
		this.m_activeScenaryList.Clear();
		this.m_activeOnePressList.Clear();
		this.m_activeTwoPressList.Clear();
		this.ClearPopoutItems();
	}

	// Token: 0x060024AE RID: 9390 RVA: 0x000C4220 File Offset: 0x000C2420
	public void OnEndUpdateItemsAndControls()
	{
		// Any missing link in the game, supra-interface or active sub-interface chain ends the
		// refresh before buttons or stances change.
		if (Globals.g_pJuego == null)
		{
			return;
		}
		if (Globals.g_pJuego.GetSupraInterfaz() == null)
		{
			return;
		}
		if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null)
		{
			return;
		}
		// Popout flags are set from the list counts before any button item is chosen.
		this.UpdateButtonsAfterSorting();
		AllyStances allyStances = AllyStances.Instance;
		// Stances are shown, and the panel emptied, only on the call where the active id is
		// ID_NULO or ID_CHUSMA and differs from prevID; every other call hides them if they are
		// visible.
		if ((Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetId() == IdAliado.Val.ID_NULO
            || Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetId() == IdAliado.Val.ID_CHUSMA)
            && Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetId() != this.prevID)
        {
            this.prevID = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetId();
            this.ClearAllItems();
            if (allyStances != null)
            {
                allyStances.gameObject.SetActive(true);
            }
		}
		else if (allyStances != null && allyStances.gameObject.activeInHierarchy)
		{
			allyStances.gameObject.SetActive(false);
		}
		// With the multiple-selection sub-interface active there is no single character, so the
		// last singly selected one is reused, or the first of the selected list when none has been
		// seen yet.
		if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple())
		{
			if (this.prevBicho != null)
			{
				this.currentBicho = this.prevBicho;
			}
			else
			{
				this.currentBicho = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().GetListaBichosSeleccionados().GetPrimero();
			}
		}
		else
		{
			// Remembered so a later multiple selection keeps showing this character's items.
			this.currentBicho = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho();
			this.prevBicho = this.currentBicho;
		}
		this.cCharacter = IdAliado.GetIdAliadoPorBicho(this.currentBicho);
		// prevID ends up as the character whose items were just set up, which is what the stance
		// check compares against next time.
		this.prevID = this.cCharacter;
		// Each call passes the character's stored choice by reference, so SetupUsableItems can
		// replace or clear it inside the dictionary entry.
		this.SetupUsableItems(this.m_activeWeaponList, ref this.characterItemDictionary.selectedItems[this.cCharacter].weaponSelectedItem, ref this.m_WeaponButton, ref this.prevActiveWeaponList);
		this.SetupUsableItems(this.m_activeScenaryList, ref this.characterItemDictionary.selectedItems[this.cCharacter].scenarySelectedItem, ref this.m_scenaryButton, ref this.prevActiveScenaryList);
		this.SetupUsableItems(this.m_activeOnePressList, ref this.characterItemDictionary.selectedItems[this.cCharacter].onePressSelectedItem, ref this.m_onePressButton, ref this.prevActiveOnePressList);
		this.SetupUsableItems(this.m_activeTwoPressList, ref this.characterItemDictionary.selectedItems[this.cCharacter].twoPressSelectedItem, ref this.m_twoPressButton, ref this.prevActiveTwoPressList);
	}

	// Token: 0x060024AF RID: 9391 RVA: 0x000C448C File Offset: 0x000C268C
	public void AddToList(List<HudItem> items, ref List<HudItem> addToList)
	{
		// Builds field-by-field copies rather than adding the same objects; SetItem changes
		// isLocked on the live items, and shared objects would make the snapshot always match the
		// new list.
		foreach (HudItem hudItem in items)
		{
			HudItem hudItem2 = new HudItem();
			hudItem2.consoleItemDeployable = hudItem.consoleItemDeployable;
			hudItem2.hasConsoleActionMode = hudItem.hasConsoleActionMode;
			hudItem2.isLocked = hudItem.isLocked;
			hudItem2.m_consoleIcon = hudItem.m_consoleIcon;
			hudItem2.m_consoleItemCatagory = hudItem.m_consoleItemCatagory;
			hudItem2.m_consoleItemSlot = hudItem.m_consoleItemSlot;
			hudItem2.m_highlightIcon = hudItem.m_highlightIcon;
			hudItem2.m_icon = hudItem.m_icon;
			hudItem2.m_itemCatagory = hudItem.m_itemCatagory;
			hudItem2.m_itemInterfazID = hudItem.m_itemInterfazID;
			hudItem2.m_itemSlot = hudItem.m_itemSlot;
			hudItem2.m_virtualKey = hudItem.m_virtualKey;
			addToList.Add(hudItem2);
		}
	}

	// Token: 0x060024B0 RID: 9392 RVA: 0x000C4540 File Offset: 0x000C2740
	public bool CompareList(List<HudItem> firstList, List<HudItem> secondList, ref HudItem dictionaryItem, HudItem buttonItem)
	{
		// Returns true when the new list matches the snapshot and SetupUsableItems can skip its
		// work. Lists match when they have equal length and, index by index, equal lock state and
		// virtual key. An empty new list always gives false, so clearing still runs.
		for (int i = 0; i < firstList.Count; i++)
		{
			if (secondList.Count != firstList.Count)
			{
				return false;
			}
			if (firstList[i].isLocked != secondList[i].isLocked)
			{
				return false;
			}
			if (firstList[i].m_virtualKey != secondList[i].m_virtualKey)
			{
				return false;
			}
			// When the button shows nothing, a match also needs a stored choice whose key equals
			// none of the items; a null choice, or one whose key is listed, forces setup. E.g.,
			// button empty, stored key 5, items keyed 1 and 2 matching the snapshot gives true.
			if (buttonItem == null)
			{
				if (dictionaryItem != null)
				{
					if (dictionaryItem.m_virtualKey == firstList[i].m_virtualKey)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}
		// In that matched-with-empty-button case the stored choice is dropped.
		if (dictionaryItem != null && buttonItem == null && firstList.Count != 0)
		{
			dictionaryItem = null;
		}
		return firstList.Count != 0;
	}

	// Token: 0x060024B1 RID: 9393 RVA: 0x000C45E4 File Offset: 0x000C27E4
	public void UpdateUsableItemFromPopupMenu(HudItem hudItem)
	{
		if (Globals.g_pJuego == null)
		{
			return;
		}
		if (Globals.g_pJuego.GetSupraInterfaz() == null)
		{
			return;
		}
		if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null)
		{
			return;
		}
		// Category follows the same console rule as SetItem; the item becomes the current
		// character's stored choice for that category and is shown on its button, so the next
		// refresh keeps it while it is still listed.
		HudItem.ItemCatagory m_activeCatagory = ConsoleInteractionHandler.Instance ? hudItem.m_consoleItemCatagory : hudItem.m_itemCatagory;
		if (m_activeCatagory == HudItem.ItemCatagory.WEAPONS)
		{
			if (this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].weaponSelectedItem != hudItem)
			{
				this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].weaponSelectedItem = hudItem;
			}
			// The per-category field mirrors the stored choice only after a popup pick; refreshes
			// do not update it.
			this.m_WeaponSelectedItem = this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].weaponSelectedItem;
			this.m_WeaponButton.GetComponent<HUD_MultiActionButton>().SetItem(this.m_WeaponSelectedItem, true, false);
		}
		if (m_activeCatagory == HudItem.ItemCatagory.SCENARY)
		{
			if (this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].scenarySelectedItem != hudItem)
			{
				this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].scenarySelectedItem = hudItem;
			}
			this.m_scenarySelectedItem = this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].scenarySelectedItem;
			this.m_scenaryButton.GetComponent<HUD_MultiActionButton>().SetItem(this.m_scenarySelectedItem, true, false);
		}
		if (m_activeCatagory == HudItem.ItemCatagory.ONEPRESS)
		{
			if (this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].onePressSelectedItem != hudItem)
			{
				this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].onePressSelectedItem = hudItem;
			}
			this.m_onePressSelectedItem = this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].onePressSelectedItem;
			this.m_onePressButton.GetComponent<HUD_MultiActionButton>().SetItem(this.m_onePressSelectedItem, true, false);
		}
		if (m_activeCatagory == HudItem.ItemCatagory.TWOPRESS)
		{
			if (this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].twoPressSelectedItem != hudItem)
			{
				this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].twoPressSelectedItem = hudItem;
			}
			this.m_twoPressSelectedItem = this.characterItemDictionary.selectedItems[IdAliado.GetIdAliadoPorBicho(this.currentBicho)].twoPressSelectedItem;
			this.m_twoPressButton.GetComponent<HUD_MultiActionButton>().SetItem(this.m_twoPressSelectedItem, true, false);
		}
	}

	/// <summary>
	/// Chooses the button item for one category after a refresh. Nothing changes when CompareList
	/// reports a match. Otherwise the snapshot is replaced with copies of the new list and the
	/// button shows the stored choice if still listed, else the first item, which also becomes the
	/// stored choice. Example: stored B, list [A, C] gives stored and shown A.
	/// </summary>
	private void SetupUsableItems(List<HudItem> m_activeItemList, ref HudItem selectedItemDictionary, ref HUD_MultiActionButton multiActionButton, ref List<HudItem> prevList)
	{
		if (this.CompareList(m_activeItemList, prevList, ref selectedItemDictionary, multiActionButton.GetHudItem()))
		{
			return;
		}
		prevList.Clear();
		this.AddToList(m_activeItemList, ref prevList);
		for (int i = 0; i < m_activeItemList.Count; i++)
		{
			// A missing stored choice, or one no longer in the list, is replaced by the first item;
			// otherwise the branch below keeps showing the stored choice.
			if (selectedItemDictionary == null || !m_activeItemList.Contains(selectedItemDictionary))
			{
				selectedItemDictionary = m_activeItemList[0];
				multiActionButton.SetItem(selectedItemDictionary, true, false);
			}
			else if (selectedItemDictionary != null)
			{
				HudItem shownItem = m_activeItemList.Contains(selectedItemDictionary) ? selectedItemDictionary : m_activeItemList[0];
				multiActionButton.SetItem(shownItem, true, false);
			}
			// A pending knife re-equip for ID_LANCHERO shows the listed throwing knife on the
			// button and ends setup, leaving the stored choice as set above; the flag is cleared
			// so this happens once.
			if (this.m_reEquipKnife && this.cCharacter == IdAliado.Val.ID_LANCHERO && m_activeItemList[i].m_itemInterfazID == IdElem.Val.ELEM_CUCHILLO_LANZABLE)
			{
				this.m_reEquipKnife = false;
				multiActionButton.SetItem(m_activeItemList[i], true, false);
				return;
			}
		}
		// An empty list drops the stored choice and blanks the button; when no choice was stored
		// the button is not cleared here.
		if (m_activeItemList.Count == 0 && selectedItemDictionary != null)
		{
			selectedItemDictionary = null;
			multiActionButton.ClearItem();
		}
	}

	// Token: 0x060024B3 RID: 9395 RVA: 0x000C48D6 File Offset: 0x000C2AD6
	public void ReEquipKnifeOnDiverPickedUp()
	{
		// Only raises the flag; it takes effect on the next SetupUsableItems run for ID_LANCHERO
		// that does not return early and finds ELEM_CUCHILLO_LANZABLE, and stays raised until
		// then.
		this.m_reEquipKnife = true;
	}

	// Token: 0x060024C3 RID: 9411 RVA: 0x000C59BC File Offset: 0x000C3BBC
	private void Update()
	{
		// Per-frame checks are skipped when a console interaction handler exists, and also when
		// there is no supra-interface or the multiple-selection sub-interface is active.
		if (ConsoleInteractionHandler.Instance != null)
			return;

		CSupraInterfaz csupraInterfaz = (Globals.g_pJuego != null) ? Globals.g_pJuego.GetSupraInterfaz() : null;
		if (csupraInterfaz != null && csupraInterfaz.GetSubInterfazActivo() != csupraInterfaz.GetSubInterfazMultiple())
		{
			if (csupraInterfaz.GetSubInterfazActivo() == null)
			{
				// No active sub-interface hides the bottom-right HUD group.
				HudComponents.Instance().enableBottomRight(false);
				return;
			}
			// An open popout closes when the active character is dead or dying.
			if (csupraInterfaz.GetSubInterfazActivo().GetBicho().EstaMuertoOMuriendo() && this.m_menu.gameObject.activeSelf)
			{
				this.closeMenu();
			}
		}
	}

	/// <summary>
	/// Looks for an item bound to the given key through CurrentAction and, on a hit, makes it the
	/// stored choice and shows it on the button; with no hit nothing changes.
	/// </summary>
	public void HotkeySetThingie(List<HudItem> m_activeItemList, ref HudItem selectedItemDictionary,
		ref HUD_MultiActionButton multiActionButton, KeyCode keyCode)
	{
		if (CurrentAction(m_activeItemList, keyCode))
		{
			selectedItemDictionary = hotKeyHudItem;
			multiActionButton.SetItem(hotKeyHudItem, true, false);
		}
	}

	/// <summary>
	/// Called from SetItem for active items. Items whose interface id is in the terminal's current
	/// selection go to the front of their category list, others to the back. Example: selection
	/// holds X, items arrive A, X, B giving [X, A, B]; two front items arriving X then Y leave Y
	/// ahead of X. Categories other than the four are ignored.
	/// </summary>
	public void SortActiveHudItems(HudItem hudItem)
	{
		HudItem.ItemCatagory itemCategory = ConsoleInteractionHandler.Instance ? hudItem.m_consoleItemCatagory : hudItem.m_itemCatagory;

		// get actual inventory items to sort
		ogPanelElems = Globals.g_pJuego.GetSupraInterfaz().GetTerminal().GetCurrentSelectedItems();
		switch (itemCategory)
		{
			case HudItem.ItemCatagory.WEAPONS:
				if (ogPanelElems.Contains(hudItem.m_itemInterfazID))
					m_activeWeaponList.Insert(0, hudItem);
				else
					m_activeWeaponList.Add(hudItem);
				break;
			case HudItem.ItemCatagory.SCENARY:
				if (ogPanelElems.Contains(hudItem.m_itemInterfazID))
					m_activeScenaryList.Insert(0, hudItem);
				else
					m_activeScenaryList.Add(hudItem);
				break;
			case HudItem.ItemCatagory.ONEPRESS:
				if (ogPanelElems.Contains(hudItem.m_itemInterfazID))
					m_activeOnePressList.Insert(0, hudItem);
				else
					m_activeOnePressList.Add(hudItem);
				break;
			case HudItem.ItemCatagory.TWOPRESS:
				if (ogPanelElems.Contains(hudItem.m_itemInterfazID))
					m_activeTwoPressList.Insert(0, hudItem);
				else
					m_activeTwoPressList.Add(hudItem);
				break;
		}
	}

	/// <summary>
	/// A button offers its popout only with two or more items, e.g., count 1 gives false and count
	/// 3 gives true; all four flags are set before the toggles run.
	/// </summary>
	public void UpdateButtonsAfterSorting()
	{
		m_WeaponButton.hasItemsInPanel = m_activeWeaponList.Count > 1;
		m_scenaryButton.hasItemsInPanel = m_activeScenaryList.Count > 1;
		m_onePressButton.hasItemsInPanel = m_activeOnePressList.Count > 1;
		m_twoPressButton.hasItemsInPanel = m_activeTwoPressList.Count > 1;

		m_WeaponButton.TogglePopoutButton();
		m_scenaryButton.TogglePopoutButton();
		m_onePressButton.TogglePopoutButton();
		m_twoPressButton.TogglePopoutButton();
	}
	
	/// <summary>
	/// Returns the SelectedItems cached in Start for a character id; any other id, such as ID_NULO,
	/// gives null.
	/// </summary>
	public SelectedItems ChooseChar(IdAliado.Val charPass)
	{
		switch (charPass)
		{
			case IdAliado.Val.ID_COMANDO:
				return greenBeret;
			case IdAliado.Val.ID_FRANCOTIRADOR:
				return sniper;
			case IdAliado.Val.ID_CONDUCTOR:
				return driver;
			case IdAliado.Val.ID_ARTIFICIERO:
				return sapper;
			case IdAliado.Val.ID_ESPIA:
				return spy;
			case IdAliado.Val.ID_LANCHERO:
				return diver;
			case IdAliado.Val.ID_NATACHA:
				return natasha;
			case IdAliado.Val.ID_RATERO:
				return thief;
			case IdAliado.Val.ID_WHISKY:
				return whisky;
			case IdAliado.Val.ID_WILSON:
				return wilson;
			case IdAliado.Val.ID_CHUSMA:
				return ally;
			default:
				return null;
		}
	}

	/// <summary>
	/// Scans items in list order and, for each, every action bound to the key; the first unlocked
	/// item whose virtual key matches is stored in hotKeyHudItem and true returned. List order
	/// decides ties, so items sorted to the front win.
	/// </summary>
	public bool CurrentAction(List<HudItem> compareJvkey, KeyCode kcode)
	{
		for (int i = 0; i < compareJvkey.Count; i++)
			for (int j = 0;
				j < KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[kcode].action.Length;
				j++)
				if (compareJvkey[i].m_virtualKey ==
					KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[kcode].action[j] &&
					!compareJvkey[i].isLocked)
				{
					// The result is handed back through this field, which HotkeySetThingie reads;
					// a false return leaves the previous value in place.
					hotKeyHudItem = compareJvkey[i];
					return true;
				}

		return false;
	}

	// Token: 0x04001C98 RID: 7320
	[SerializeField]
	public List<IdElem.Val> ogPanelElems;

	// Token: 0x04001C99 RID: 7321
	[SerializeField]
	public HUD_ActionPopoutMenu m_menu;

	// Token: 0x04001C9A RID: 7322
	[SerializeField]
	public HUD_MultiActionButton m_WeaponButton;

	// Token: 0x04001C9B RID: 7323
	[SerializeField]
	public HUD_MultiActionButton m_scenaryButton;

	// Token: 0x04001C9C RID: 7324
	[SerializeField]
	public HUD_MultiActionButton m_onePressButton;

	// Token: 0x04001C9D RID: 7325
	[SerializeField]
	public HUD_MultiActionButton m_twoPressButton;

	// Token: 0x04001C9E RID: 7326
	[SerializeField]
	public List<HudItem> m_activeWeaponList = new List<HudItem>();

	// Token: 0x04001C9F RID: 7327
	[SerializeField]
	public List<HudItem> m_activeScenaryList = new List<HudItem>();

	// Token: 0x04001CA0 RID: 7328
	[SerializeField]
	public List<HudItem> m_activeOnePressList = new List<HudItem>();

	// Token: 0x04001CA1 RID: 7329
	[SerializeField]
	public List<HudItem> m_activeTwoPressList = new List<HudItem>();

	// Token: 0x04001CA3 RID: 7331
	public CBicho currentBicho;

	// Token: 0x04001CA4 RID: 7332
	public HudItem m_WeaponSelectedItem;

	// Token: 0x04001CA5 RID: 7333
	public HudItem m_scenarySelectedItem;

	// Token: 0x04001CA6 RID: 7334
	public HudItem m_onePressSelectedItem;

	// Token: 0x04001CA7 RID: 7335
	public HudItem m_twoPressSelectedItem;

	// Token: 0x04001CA8 RID: 7336
	public IdAliado.Val cCharacter;

	// Token: 0x04001CA9 RID: 7337
	public SelectedItems greenBeret;
	/// <summary>
	/// With greenBeret, these hold the per-character entries fetched in Start and returned by
	/// ChooseChar.
	/// </summary>
	public SelectedItems sniper;
	public SelectedItems driver;
	public SelectedItems sapper;
	public SelectedItems spy;
	public SelectedItems diver;
	public SelectedItems natasha;
	public SelectedItems thief;
	public SelectedItems whisky;
	public SelectedItems wilson;
	public SelectedItems ally;
	private HudItem hotKeyHudItem = null;
	/// <summary>
	/// Shared instance set by the first Awake.
	/// </summary>
	private static HUD_ActionPanelMulti s_instance;

	// Token: 0x04001CAC RID: 7340
	private HudItem.ItemCatagory m_activeCatagory;

	// Token: 0x04001CAF RID: 7343
	private CBicho prevBicho;

	// Token: 0x04001CB0 RID: 7344
	private CBicho prevPrevBicho;

	// Token: 0x04001CB1 RID: 7345
	private IdAliado.Val prevID;

	// Token: 0x04001CB2 RID: 7346
	private List<HudItem> prevActiveWeaponList = new List<HudItem>();

	// Token: 0x04001CB3 RID: 7347
	private List<HudItem> prevActiveScenaryList = new List<HudItem>();

	// Token: 0x04001CB4 RID: 7348
	private List<HudItem> prevActiveOnePressList = new List<HudItem>();

	// Token: 0x04001CB5 RID: 7349
	private List<HudItem> prevActiveTwoPressList = new List<HudItem>();

	// Token: 0x04001CB6 RID: 7350
	[SerializeField]
	public CharacterSelectedItems characterItemDictionary = new CharacterSelectedItems();

	/// <summary>
	/// Set by ReEquipKnifeOnDiverPickedUp and cleared in SetupUsableItems when the knife is shown.
	/// </summary>
	private bool m_reEquipKnife;
}

// Token: 0x02000459 RID: 1113
[Serializable]
public class SelectedItems
{
	// Token: 0x04001CB7 RID: 7351
	public HudItem weaponSelectedItem;

	// Token: 0x04001CB8 RID: 7352
	public HudItem scenarySelectedItem;

	// Token: 0x04001CB9 RID: 7353
	public HudItem onePressSelectedItem;

	// Token: 0x04001CBA RID: 7354
	public HudItem twoPressSelectedItem;

	// Token: 0x04001CBB RID: 7355
	public IdAliado.Val allyId;
}

// Token: 0x0200045A RID: 1114
[Serializable]
public class CharacterSelectedItems
{
	// Token: 0x0600250D RID: 9485 RVA: 0x000C64F8 File Offset: 0x000C46F8
	public CharacterSelectedItems()
	{
		// One entry per ally id, each with allyId matching its key; Start indexes all eleven, so
		// an id left out here makes Start throw, and Dictionary.Add would throw on a repeated id.
		Dictionary<IdAliado.Val, SelectedItems> dictionary = new Dictionary<IdAliado.Val, SelectedItems>();
		dictionary.Add(IdAliado.Val.ID_COMANDO, new SelectedItems
		{
			allyId = IdAliado.Val.ID_COMANDO
		});
		dictionary.Add(IdAliado.Val.ID_FRANCOTIRADOR, new SelectedItems
		{
			allyId = IdAliado.Val.ID_FRANCOTIRADOR
		});
		dictionary.Add(IdAliado.Val.ID_CONDUCTOR, new SelectedItems
		{
			allyId = IdAliado.Val.ID_CONDUCTOR
		});
		dictionary.Add(IdAliado.Val.ID_ARTIFICIERO, new SelectedItems
		{
			allyId = IdAliado.Val.ID_ARTIFICIERO
		});
		dictionary.Add(IdAliado.Val.ID_ESPIA, new SelectedItems
		{
			allyId = IdAliado.Val.ID_ESPIA
		});
		dictionary.Add(IdAliado.Val.ID_LANCHERO, new SelectedItems
		{
			allyId = IdAliado.Val.ID_LANCHERO
		});
		dictionary.Add(IdAliado.Val.ID_NATACHA, new SelectedItems
		{
			allyId = IdAliado.Val.ID_NATACHA
		});
		dictionary.Add(IdAliado.Val.ID_RATERO, new SelectedItems
		{
			allyId = IdAliado.Val.ID_RATERO
		});
		dictionary.Add(IdAliado.Val.ID_WHISKY, new SelectedItems
		{
			allyId = IdAliado.Val.ID_WHISKY
		});
		dictionary.Add(IdAliado.Val.ID_WILSON, new SelectedItems
		{
			allyId = IdAliado.Val.ID_WILSON
		});
		dictionary.Add(IdAliado.Val.ID_CHUSMA, new SelectedItems
		{
			allyId = IdAliado.Val.ID_CHUSMA
		});
		this.selectedItems = dictionary;
	}

	// Token: 0x04001CBC RID: 7356
	public Dictionary<IdAliado.Val, SelectedItems> selectedItems;
}
