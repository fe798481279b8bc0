// The start's part of the level scene for the pad: the HUD's inventory, whose list of valid heads
// the character select fills as the interface's faces come and go; and the console HUD prefab that
// GameUIManager swaps in while a pad is in use: the desktop HUD's panels with the console's own
// parts (interaction handler, stick movement, character wheels, action buttons and their items, item
// wheel, help overlay), its art blank.
using Coffee.UIExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
	const int WHEEL_SLOTS = 5;

	static void PadScene(GameUIManager manager, HudComponents components)
	{
		GameObject inventory = Child(components.gameObject, "Inventory", true);
		HUD_Inventory hudInventory = inventory.AddComponent<HUD_Inventory>();
		hudInventory.m_leftInventory = Child(inventory, "Left", false).AddComponent<HUD_InventoryPanel>();
		hudInventory.m_rightInventory = Child(inventory, "Right", false).AddComponent<HUD_InventoryPanel>();
		hudInventory.m_smallInventory = Child(inventory, "Small", false).AddComponent<HUD_InventoryPanel>();
		Serialized(hudInventory, "itemTitle", Child(inventory, "ItemTitle", true).AddComponent<Text>());
		Serialized(hudInventory, "itemInfo", Child(inventory, "ItemInfo", true).AddComponent<TextMeshProUGUI>());
		InventoryPanels(hudInventory);
		BinocularsPanel(components);

		GameObject hud = Object.Instantiate(components.gameObject, components.transform.parent);
		hud.name = "ConsoleHUD";
		manager.m_hudPrefabConsole = hud;
		HudComponents console = hud.GetComponent<HudComponents>();
		// Its load/save message, where the desktop HUD's sits (LoadSaveConfirmation finds it by name while the pad is in use).
		hud.transform.Find("LoadSavedText").name = "ConsoleLoadSavedText";

		HUD_ConsoleHUDManager hudManager = hud.AddComponent<HUD_ConsoleHUDManager>();
		Serialized(hudManager, "uiCategories", new GameObject[0]);
		Serialized(hudManager, "blurCanvasGroup", Child(hud, "Blur", true).AddComponent<CanvasGroup>());

		// The interaction handler: its prompts and panels (hidden), the action overlay, the cursor
		// and the console modes, each idle.
		ConsoleInteractionHandler interaction = hud.AddComponent<ConsoleInteractionHandler>();
		GameObject overlay = Child(Child(hud, "ActionOverlayParent", true).AddComponent<RectTransform>().gameObject, "ActionOverlay", true);
		Serialized(interaction, "actionOverlay", overlay.AddComponent<RectTransform>());
		overlay.AddComponent<VerticalLayoutGroup>();
		Serialized(interaction, "interactionParentLayout", overlay.transform.parent.gameObject.AddComponent<VerticalLayoutGroup>());
		// The overlay's two fixed rows (the title, the cycle prompt), then a row an action: its text and its button's image.
		Serialized(interaction, "actionTitle", Child(Child(overlay, "Title", false), "Text", true).AddComponent<TextMeshProUGUI>());
		Child(overlay, "Cycle", false);
		GameObject row = Child(Inactive("ConsolePrefabs"), "ActionRow", true);
		HUD_ActionOverlayElement element = row.AddComponent<HUD_ActionOverlayElement>();
		element.actionText = Child(row, "Text", true).AddComponent<TextMeshProUGUI>();
		element.actionButton = Child(row, "Button", true).AddComponent<Image>();
		Serialized(interaction, "actionMenuItemPrefab", row);
		foreach (string name in new[] { "overWatchPanel", "drivingPanel", "showAimPrompt", "showTankAimPrompt", "inventoryIcon" })
			Serialized(interaction, name, Child(hud, name, false));
		GameObject swimming = Child(hud, "swimmingPrompt", false);
		Child(swimming, "Swim", false);
		Child(swimming, "Dive", false);
		Serialized(interaction, "swimmingPrompt", swimming);
		interaction.bottomItemPanel = Child(hud, "BottomItemPanel", true);
		interaction.activatorPrompt = Child(hud, "ActivatorPrompt", false);
		interaction.activatorPrompt.AddComponent<CanvasGroup>();
		interaction.activatorPrompt.AddComponent<Button>();
		Serialized(interaction, "aCanvas", console.m_mainCanvas);
		HUD_ActionPanelMulti actions = console.m_bottomRight.m_actionPanelMulti;
		Serialized(interaction, "actionButtons", new[] { actions.m_WeaponButton, actions.m_scenaryButton, actions.m_onePressButton, actions.m_twoPressButton });
		Serialized(interaction, "consoleActionButtons", ConsoleActionButtons(console.m_bottomRight));
		ItemWheel(actions);
		HelpOverlay(hud);
		// Start sends the game the Escape key (ConsoleEscape): its in-game menu, the pause menu.
		hud.AddComponent<ConsoleEscape>().button = InputManager.InputAction.Start;
		Serialized(interaction, "consoleCursor", Child(hud, "ConsoleCursor", true).AddComponent<ConsoleCursor>());
		interaction.multiSelect = MultiSelect(hud, console.m_mainCanvas);
		interaction.consoleParachuteMode = Child(hud, "ParachuteMode", false).AddComponent<ConsoleParachuteMode>();
		interaction.consoleViewConeMode = Child(hud, "ViewConeMode", false).AddComponent<ConsoleViewConeMode>();
		// The pad's load/save panel (D-pad right): shown by its alpha, which the game fades.
		interaction.consoleLoadSaveMode = Child(hud, "LoadSaveMode", true).AddComponent<ConsoleLoadSaveMode>();
		interaction.consoleLoadSaveMode.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
		interaction.consolePeekingMode = Child(hud, "PeekingMode", false).AddComponent<ConsolePeekingMode>();
		interaction.consoleUniform = Child(hud, "Uniform", false).AddComponent<ConsoleUniform>();
		// The outfit the expanded character wheel shows (its holder shown for a character who can dress).
		interaction.consoleUniform.currentUniformImage = Child(interaction.consoleUniform.gameObject, "Image", true).AddComponent<Image>();
		GameObject activators = Child(hud, "ActivatorWheel", false);
		interaction.activatorWheel = activators.AddComponent<HUD_ActivatorWheel>();
		interaction.activatorWheel.expandContainer = Child(activators, "Expand", false);
		interaction.activatorWheel.holdRadial = Child(activators, "HoldRadial", true).AddComponent<Image>();
		GameObject activator = Child(activators, "Activator", true);
		Child(activator, "Highlight", true);
		Child(Child(activator, "Icon", false), "Image", true).AddComponent<Image>();
		Serialized(interaction.activatorWheel, "activators", new[] { activator });
		console.m_bottomRight.m_activators = new HUD_ActivatorItem[0];

		// The stick's movement of the selected character, and its stance indicator (hidden).
		ConsoleMovement movement = hud.AddComponent<ConsoleMovement>();
		foreach (string name in new[] { "crouchIcon", "proneIcon", "standIcon", "proneIconMulti", "standIconMulti", "dropIndicator" })
			Serialized(movement, name, Child(hud, name, false));
		GameObject stance = Child(hud, "stanceIndicator", false);
		stance.AddComponent<CanvasGroup>();
		Serialized(movement, "stanceIndicator", stance);

		// The character select's slots are the expanded wheel's: a slot's head holds its mask and
		// its render; the one after the allies becomes the group select button (a frame and a highlight).
		GameObject[] slots = console.m_characterSelect.m_characterSlots;
		foreach (GameObject slot in slots)
		{
			slot.AddComponent<RectTransform>();
			slot.AddComponent<Image>();
			slot.transform.GetChild(0).gameObject.AddComponent<SpriteMask>();
			Child(slot, "Frame", true);
			Child(slot, "Highlight", true).AddComponent<Image>();
			// The slot's fifth child; the group slot's ring icon (lit while chosen) comes after it.
			Child(slot, "Health", true).AddComponent<Image>();
			HUD_CharacterSlot characterSlot = slot.GetComponent<HUD_CharacterSlot>();
			Child(characterSlot.m_headContainer, "Mask", true).AddComponent<SpriteMask>();
			GameObject render = Child(characterSlot.m_headContainer, "Render", true);
			render.AddComponent<RawImage>();
			render.AddComponent<UIEffect>();
			slot.AddComponent<HUD_ControlUIEffects>().uiEffect = slot.AddComponent<UIEffect>();
		}
		// The wheels and their handler come after the character select, which counts the allies first.
		GameObject wheels = Child(hud, "CharacterWheels", true);
		GameObject expanded = Child(wheels, "CharacterWheel", true);
		expanded.AddComponent<RectTransform>();
		HUD_CharacterWheelHandler wheel = expanded.AddComponent<HUD_CharacterWheelHandler>();
		Serialized(wheel, "characterTitle", Child(expanded, "Title", true).AddComponent<TextMeshProUGUI>());
		Serialized(wheel, "characterInfo", Child(expanded, "Info", true).AddComponent<TextMeshProUGUI>());
		Serialized(wheel, "ringSpriteRenderer", Child(expanded, "Ring", true).AddComponent<SpriteRenderer>());
		Serialized(wheel, "holdRadial", Child(Child(Child(expanded, "RadialButton", true), "Radial", true), "Fill", true).AddComponent<Image>());

		// The docked wheel at the bottom: five slots, each with a small frame and a big one.
		GameObject docked = Child(wheels, "DockedWheel", true);
		HUD_CharacterWheelBottom bottom = docked.AddComponent<HUD_CharacterWheelBottom>();
		bottom.Slots = new GameObject[WHEEL_SLOTS];
		bottom.smallFrames = new GameObject[WHEEL_SLOTS];
		bottom.bigFrames = new GameObject[WHEEL_SLOTS];
		bottom.headContainers = new RawImage[WHEEL_SLOTS];
		bottom.healthBars = new Image[WHEEL_SLOTS];
		bottom.bigHeadContainers = new RawImage[WHEEL_SLOTS];
		bottom.bigHealthBars = new Image[WHEEL_SLOTS];
		bottom.contextBars = new Image[WHEEL_SLOTS];
		bottom.effects = new HUD_ControlUIEffects[WHEEL_SLOTS];
		for (int i = 0; i < WHEEL_SLOTS; i++)
		{
			bottom.Slots[i] = Child(docked, "Slot" + i, true);
			Child(bottom.Slots[i], "Head", true);
			bottom.smallFrames[i] = Frame(bottom.Slots[i], "SmallFrame", 5);
			bottom.bigFrames[i] = Frame(bottom.Slots[i], "BigFrame", 6);
			bottom.headContainers[i] = Child(bottom.Slots[i], "SmallHead", true).AddComponent<RawImage>();
			bottom.bigHeadContainers[i] = Child(bottom.Slots[i], "BigHead", true).AddComponent<RawImage>();
			bottom.healthBars[i] = Child(bottom.Slots[i], "Health", true).AddComponent<Image>();
			bottom.bigHealthBars[i] = Child(bottom.Slots[i], "BigHealth", true).AddComponent<Image>();
			bottom.contextBars[i] = Child(bottom.Slots[i], "Context", true).AddComponent<Image>();
			bottom.effects[i] = bottom.Slots[i].AddComponent<HUD_ControlUIEffects>();
			bottom.effects[i].uiEffect = bottom.Slots[i].AddComponent<UIEffect>();
		}
		bottom.circleSprite = Child(docked, "Circle", true).AddComponent<SpriteRenderer>();

		ConsoleCharacterHandler characters = wheels.AddComponent<ConsoleCharacterHandler>();
		characters.characterSlots = slots;
		characters.expandedWheel = wheel;
		characters.dockedWheel = bottom;
	}

	// The console HUD's items (the HUD's item a game element: its key, its category and slot on
	// the console), and its action buttons, each pressed by its pad button (the right trigger the
	// weapon, X the scenery, B one press, Y two presses; held, the button opens the item wheel).
	static HUD_ControllerButtonToMultiAction[] ConsoleActionButtons(HUD_BottomRightPanel panel)
	{
		GameObject items = Child(panel.gameObject, "Items", false);
		panel.m_items = new[] {
			ConsoleItem(items, "Strike", IdElem.Val.ELEM_GOLPEAR, TJVKey.JVK_BOTON_ATONTAR, HudItem.ItemCatagory.WEAPONS, 0),
			ConsoleItem(items, "Knife", IdElem.Val.ELEM_CUCHILLO, TJVKey.JVK_BOTON_CUCHILLO, HudItem.ItemCatagory.WEAPONS, 1),
			ConsoleItem(items, "SneakSteal", IdElem.Val.ELEM_PEGARSE_A_BICHO, TJVKey.JVK_BOTON_PEGARSE_BICHO, HudItem.ItemCatagory.WEAPONS, 2) };
		// The stick is aimed: the left trigger's action mode takes the soldier as its target, the right trigger clicks him.
		panel.m_items[2].hasConsoleActionMode = true;
		HUD_ActionPanelMulti actions = panel.m_actionPanelMulti;
		var buttons = new[] { actions.m_WeaponButton, actions.m_scenaryButton, actions.m_onePressButton, actions.m_twoPressButton };
		var pad = new[] { InputManager.InputAction.TriggerRight, InputManager.InputAction.ButtonX, InputManager.InputAction.ButtonB, InputManager.InputAction.ButtonY };
		var controls = new HUD_ControllerButtonToMultiAction[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].m_catagory = (HudItem.ItemCatagory)i;
			controls[i] = buttons[i].gameObject.AddComponent<HUD_ControllerButtonToMultiAction>();
			controls[i].inactiveScale = Vector3.one;
			Serialized(controls[i], "consoleButtonAction", pad[i]);
			Serialized(controls[i], "isAxis", pad[i] == InputManager.InputAction.TriggerRight);
			Serialized(controls[i], "buttonImage", Child(buttons[i].gameObject, "PadButton", true).AddComponent<Image>());
			Serialized(controls[i], "buttonHighlight", Child(buttons[i].gameObject, "Highlight", true).AddComponent<Image>());
			Serialized(controls[i], "expandHint", Child(buttons[i].gameObject, "ExpandHint", false));
			Serialized(controls[i], "holdRadial", Child(buttons[i].gameObject, "HoldRadial", true).AddComponent<Image>());
		}
		return controls;
	}

	static HudItem ConsoleItem(GameObject items, string name, IdElem.Val id, TJVKey key, HudItem.ItemCatagory category, int slot)
	{
		HudItem item = Child(items, name, true).AddComponent<HudItem>();
		item.m_itemInterfazID = id;
		item.m_virtualKey = key;
		item.m_itemCatagory = item.m_consoleItemCatagory = category;
		item.m_itemSlot = item.m_consoleItemSlot = slot;
		return item;
	}

	// The item wheel: the action panel's pop-out, its eight slots shown, each with its coloured icon
	// (its second child); the item's title and text, the heal prompt and the close button's image.
	static void ItemWheel(HUD_ActionPanelMulti actions)
	{
		GameObject menu = actions.m_menu.gameObject;
		menu.AddComponent<RectTransform>();
		foreach (HUD_ActionPopupElement button in actions.m_menu.m_buttons)
		{
			button.gameObject.SetActive(true);
			Child(button.gameObject, "Colour", false);
		}
		HUD_ItemWheelHandler wheel = menu.AddComponent<HUD_ItemWheelHandler>();
		Serialized(wheel, "itemTitle", Child(menu, "Title", true).AddComponent<TextMeshProUGUI>());
		Serialized(wheel, "itemText", Child(menu, "Text", true).AddComponent<TextMeshProUGUI>());
		Serialized(wheel, "categoryButtons", new[] { actions.m_WeaponButton, actions.m_scenaryButton, actions.m_onePressButton, actions.m_twoPressButton });
		Serialized(wheel, "healInfo", Child(menu, "HealInfo", false));
		wheel.circleSprite = Child(menu, "Circle", true).AddComponent<SpriteRenderer>();
		GameObject close = Child(menu, "Close", true);
		close.AddComponent<Image>();
		Serialized(wheel, "closeButtonImage", close.AddComponent<HUD_ShowConsoleButtonImage>());
	}

	// The group select (ConsoleMultiSelect, the character wheels' last slot), active as the HUD holds
	// it: the HUD's canvas, the stick's cursor and its box (hidden), the prompts; and the console
	// camera (ConsoleCamera) it asks about: its controls (hidden), its hold radial, its follow marks.
	static ConsoleMultiSelect MultiSelect(GameObject hud, Canvas canvas)
	{
		ConsoleMultiSelect select = Child(hud, "MultiSelect", true).AddComponent<ConsoleMultiSelect>();
		Serialized(select, "mainCanvas", canvas);
		GameObject cursor = Child(select.gameObject, "Cursor", false);
		cursor.AddComponent<RectTransform>();
		Serialized(select, "selectCursor", cursor.AddComponent<Image>());
		Serialized(select, "boxSelect", Child(select.gameObject, "Box", false).AddComponent<Image>());
		Serialized(select, "activeControls", Child(select.gameObject, "ActiveControls", false));
		Serialized(select, "modeControls", Child(select.gameObject, "ModeControls", false));
		ConsoleCamera camera = Child(hud, "ConsoleCamera", true).AddComponent<ConsoleCamera>();
		camera.controls = Child(camera.gameObject, "Controls", false);
		Serialized(camera, "holdRadial", Child(camera.gameObject, "HoldRadial", true).AddComponent<Image>());
		camera.followIndicatorON = Child(camera.gameObject, "FollowOn", false);
		camera.followIndicatorOFF = Child(camera.gameObject, "FollowOff", false);
		return select;
	}

	// The help overlay (HUD_Help): its panel (hidden) with the stance text and the parts it shows.
	static void HelpOverlay(GameObject hud)
	{
		GameObject help = Child(hud, "Help", true);
		GameObject panel = Child(help, "Panel", false);
		HUD_Help hudHelp = help.AddComponent<HUD_Help>();
		hudHelp.m_helpPenel = panel;
		hudHelp.m_stanceAndDrivingTextObject = Child(panel, "StanceText", true).AddComponent<TextMeshProUGUI>();
		hudHelp.m_bottomRightPanel = Child(panel, "BottomRight", true);
		hudHelp.m_stanceObject = Child(panel, "Stance", true);
		hudHelp.m_stanceDot = Child(panel, "StanceDot", true);
		hudHelp.m_stanceLine = Child(panel, "StanceLine", true);
	}

	// The level scene's input manager, with the pad buttons' images (blank) that the console HUD shows.
	static void SceneInputManager()
	{
		GameObject go = Inactive("InputManager");
		InputManager input = go.AddComponent<InputManager>();
		Serialized(input, "s_XBOXButtons", new Sprite[(int)InputManager.InputAction.MaxInputActions]);
		Serialized(input, "s_PS4Buttons", new Sprite[(int)InputManager.InputAction.MaxInputActions]);
		go.SetActive(true);
	}

	static GameObject Frame(GameObject slot, string name, int children)
	{
		GameObject frame = Child(slot, name, false);
		frame.AddComponent<Image>();
		for (int i = 0; i < children; i++)
			Child(frame, name + i, false);
		return frame;
	}
}
