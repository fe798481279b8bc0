// The start's part of the HUD prefab for the inventory (HUD_Inventory): its panels, each with the
// holder of its grid's tiles and of its items (hidden till the panel opens); the tile and the items'
// prefabs (an item a picture of the grid, blank); the console's cursor and the buttons the pad
// presses (use: Y); the mouse's use, examine and exchange buttons and the heads' slots; the HUD's faces
// (GameHudFaces), which the inventory's faces animate through; and the binoculars' panel (BinocularsUI).
using UnityEditor.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
	// A commando's grid, as the game's table gives it (TablaInfo: 4 by 6).
	const int GRID_X = 4, GRID_Y = 6;

	static void InventoryPanels(HUD_Inventory inventory)
	{
		GameObject go = inventory.gameObject;
		go.transform.parent.gameObject.AddComponent<GameHudFaces>();
		foreach (HUD_InventoryPanel panel in new[] { inventory.m_leftInventory, inventory.m_rightInventory, inventory.m_smallInventory })
		{
			panel.m_gridSizeX = GRID_X;
			panel.m_gridSizeY = GRID_Y;
			panel.m_gridObjectParent = Child(panel.gameObject, "Grid", false).AddComponent<InventoryGridParent>();
			panel.m_itemsParent = Child(panel.gameObject, "Items", false);
			panel.m_titleText = Child(panel.gameObject, "Title", false).AddComponent<TextMeshProUGUI>();
			panel.weaponSilhouettes = new GameObject[0];
		}
		// The other character's panels stand for the game's right grid (the owner's, LEFT, the left one).
		inventory.m_rightInventory.m_panelID = inventory.m_smallInventory.m_panelID = HUD_InventoryPanel.PanelID.RIGHT;

		// The prefabs: a tile of the grid, and an item for each picture the mission's objects show.
		GameObject prefabs = Inactive("InventoryPrefabs");
		GameObject tile = Child(prefabs, "Tile", true);
		tile.AddComponent<RectTransform>();
		tile.AddComponent<Image>();
		tile.AddComponent<InventoryTile>();
		inventory.m_inventoryTilePrefab = tile;
		inventory.m_inventoryItemData = new[] { InventoryItem(prefabs, IdGfxEnCuad.Val.INV_LATA_COMIDA), InventoryItem(prefabs, IdGfxEnCuad.Val.INV_CUCHILLO),
			InventoryItem(prefabs, IdGfxEnCuad.Val.INV_PRISMATICOS) };

		inventory.m_consoleCursorObject = Child(go, "ConsoleCursor", false).AddComponent<Image>();
		inventory.m_moveItemImage = Child(go, "MoveItem", false).AddComponent<Image>();
		Serialized(inventory, "moveRect", inventory.m_moveItemImage.gameObject.AddComponent<RectTransform>());
		inventory.m_overlaysParent = Child(go, "Overlays", true);
		inventory.m_headModelParent = Child(go, "HeadModels", true);
		// The heads' slots (the owner's first, then the allies near him): a click on one in the
		// exchange mode opens that ally's inventory beside.
		for (int i = 0; i < CHARACTER_SLOTS; i++)
			UnityEventTools.AddIntPersistentListener(Child(inventory.m_headModelParent, "Head" + i, true).AddComponent<Button>().onClick, inventory.onClickedHead, i);
		inventory.m_exchangeImage = Child(go, "Exchange", true).AddComponent<Image>();
		// The exchange button: clicked, the next click on a head opens that ally's inventory.
		UnityEventTools.AddPersistentListener(inventory.m_exchangeImage.gameObject.AddComponent<Button>().onClick, inventory.onExchangePressed);
		inventory.m_examineImage = Child(go, "Examine", true).AddComponent<Image>();
		// The examine button: clicked, the next click on an item in the grid opens the manual at its page.
		UnityEventTools.AddPersistentListener(inventory.m_examineImage.gameObject.AddComponent<Button>().onClick, inventory.onExaminePressed);
		inventory.m_useImage = Child(go, "Use", true).AddComponent<Image>();
		// The use button: clicked, the next click on a kit or a can in the grid uses it.
		UnityEventTools.AddPersistentListener(inventory.m_useImage.gameObject.AddComponent<Button>().onClick, inventory.onUsePress);
		foreach (string name in new[] { "consoleDropButton", "consoleUnstackButton", "consoleClipButton", "consoleCancelButton" })
			Serialized(inventory, name, Child(go, name, false));
		// The use button (shown on a usable item): Y released uses the highlighted item.
		GameObject use = Child(go, "consoleUseButton", false);
		UnityEventTools.AddPersistentListener(use.AddComponent<Button>().onClick, inventory.ConsoleUseItem);
		HUD_ControllerButtonToUIButton pad = use.AddComponent<HUD_ControllerButtonToUIButton>();
		Serialized(pad, "consoleButtonActions", new[] { InputManager.InputAction.ButtonY });
		Serialized(pad, "executeOnButtonUp", true);
		Serialized(inventory, "consoleUseButton", use);
	}

	static InventoryItemData InventoryItem(GameObject prefabs, IdGfxEnCuad.Val picture)
	{
		GameObject item = Child(prefabs, picture.ToString(), true);
		item.AddComponent<RectTransform>();
		item.AddComponent<Image>();
		InventoryItemData data = item.AddComponent<InventoryItemData>();
		data.m_IdVal = picture;
		return data;
	}

	// The binoculars' panel: its display (hidden; its canvas group fades it) with the looked-at
	// soldier's rank, weapon and patrol and his health bar.
	static void BinocularsPanel(HudComponents components)
	{
		GameObject go = Child(components.gameObject, "Binoculars", true);
		GameObject display = Child(go, "Display", false);
		display.AddComponent<CanvasGroup>();
		BinocularsUI binoculars = go.AddComponent<BinocularsUI>();
		binoculars.m_display = display;
		binoculars.m_canvasList = new Canvas[0];
		binoculars.m_rank = Child(display, "Rank", true).AddComponent<TextMeshProUGUI>();
		binoculars.m_weapon = Child(display, "Weapon", true).AddComponent<TextMeshProUGUI>();
		binoculars.m_patrol = Child(display, "Patrol", true).AddComponent<TextMeshProUGUI>();
		binoculars.m_healthBar = Child(display, "Health", true).AddComponent<RectTransform>();
	}
}
