// The start's part of the level scene for playing the mission: the HUD prefab's character-select
// panel (HUD_CharacterSelect) with a slot a commando, each a portrait button, and blank heads.
using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
	const int CHARACTER_SLOTS = 10;

	static void PlayHud(HudComponents components)
	{
		HUD_CharacterSelect select = components.m_characterSelect;
		// The slots are the panel's first children; a slot's first child is the spot its head shows in.
		select.m_characterSlots = new GameObject[CHARACTER_SLOTS];
		for (int i = 0; i < CHARACTER_SLOTS; i++)
		{
			GameObject slot = Child(select.gameObject, "Slot" + i, false);
			Child(slot, "Spot", true);
			HUD_CharacterSlot characterSlot = slot.AddComponent<HUD_CharacterSlot>();
			characterSlot.m_headContainer = Child(slot, "Head", true);
			UnityEventTools.AddBoolPersistentListener(slot.AddComponent<Button>().onClick, characterSlot.onSelectCharacter, true);
			select.m_characterSlots[i] = slot;
		}
		// A head model and the poses of its render cameras for each commando (zero: the default pose).
		select.m_headPrefabs = new GameObject[IdAliado.NUM_ALIADOS - 1];
		var poses = new List<HUD_CharacterSelect.CharacterHeadCamData>();
		for (int i = 0; i < select.m_headPrefabs.Length; i++)
		{
			select.m_headPrefabs[i] = Child(components.transform.parent.gameObject, "Head" + (i + 1), true);
			poses.Add(new HUD_CharacterSelect.CharacterHeadCamData { cameraTransform = new List<Vector3> { Vector3.zero, Vector3.zero } });
		}
		Serialized(select, "smallHeadCameraTransform", poses);
		Serialized(select, "bigHeadCameraTransform", poses);
		select.m_bigHeadContainer = Child(select.gameObject, "BigHead", true);
		select.m_bigHeadContainer.AddComponent<HUD_BigCharacterHead>();
		select.gameObject.SetActive(true);

		components.m_bottomRight.m_bigCharacterHealthImage = Child(components.m_bottomRight.gameObject, "BigCharacterHealth", true).AddComponent<Image>();

		// The action panel's four buttons (weapon, scenery, one press, two presses), blank.
		HUD_ActionPanelMulti actions = components.m_bottomRight.m_actionPanelMulti;
		actions.m_WeaponButton = ActionButton(actions, "WeaponButton");
		actions.m_scenaryButton = ActionButton(actions, "ScenaryButton");
		actions.m_onePressButton = ActionButton(actions, "OnePressButton");
		actions.m_twoPressButton = ActionButton(actions, "TwoPressButton");

		// The view cone's prefab (a soldier's sight line drawn on the ground; its meshes blank),
		// the one OriginalGame holds.
		GameObject cone = Child(Inactive("LaserPrefabs"), "ViewCone", true);
		LaserInstance laser = cone.AddComponent<LaserInstance>();
		laser.m_renderer = cone.AddComponent<MeshRenderer>();
		laser.m_mesh = cone.AddComponent<MeshFilter>();
		GameObject water = Child(cone, "Water", true);
		laser.m_waterRenderer = water.AddComponent<MeshRenderer>();
		laser.m_waterMesh = water.AddComponent<MeshFilter>();
		OriginalGame.Instance().m_laserInstancePrefab = cone;
	}

	static HUD_MultiActionButton ActionButton(HUD_ActionPanelMulti actions, string name)
	{
		GameObject button = Child(actions.gameObject, name, true);
		button.AddComponent<Image>();
		HUD_MultiActionButton multiActionButton = button.AddComponent<HUD_MultiActionButton>();
		multiActionButton.m_IconImage = Child(button, "Icon", true).AddComponent<Image>();
		multiActionButton.m_ammoTextBox = Child(button, "Ammo", false);
		return multiActionButton;
	}
}
