/*
 * Holds the single bindings table: a KeyBindActions whose configurableKeyBinds maps each KeyCode
 * to a KeyBind with actions, id and default key. Other code reaches it through Instance() and
 * GetKeyBinds(). SpawnKeyBinds fills an options panel with one ChangeKeyBinds row per bound action
 * of a group. ResetKeyBinds moves bindings back to their default keys or reloads the save. Load
 * replaces the table object, so a reference fetched earlier points at the old table.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Steamworks.Data;
using Steamworks;
using UnityEngine;
using static KeyBindActions;

public class KeyBindManager : MonoBehaviour
{
	private KeyBindActions keyBindActions;

	public GameObject keyBindPrefab;

	public OptionsGroup currentGroup = OptionsGroup.Common;

	/// <summary>
	/// Refilled on each spawn with every binding in KeyCode enum order; the spawn loops search it
	/// for matching actions.
	/// </summary>
	public List<KeyBind> characterKeyBindActions = new List<KeyBind>();

	private List<ChangeKeyBinds> keyBindButtons = new List<ChangeKeyBinds>();

	private static KeyBindManager s_instance;

	private float keyBindVersion;

	public bool keybindsChanged = false;

	/// <summary>
	/// The first instance is kept across scene loads and later copies remove this component. The
	/// table is still rebuilt at version 0.3 whichever branch runs, then the saved bindings, if any,
	/// replace it.
	/// </summary>
	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
			UnityEngine.Object.DontDestroyOnLoad(this);
		}
		else
		{
			UnityEngine.Object.Destroy(this);
		}
		keyBindVersion = 0.3f;
		KeyBindActions keyBindActions = new KeyBindActions();
		keyBindActions.keyBindVersion = keyBindVersion;
		this.keyBindActions = keyBindActions;
		LoadSaveKeybinds.Load(ref this.keyBindActions);
	}

	public static KeyBindManager Instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Old children are destroyed and both lists cleared first, so repeated calls do not stack
	/// rows. An unlisted group adds no rows.
	/// </summary>
	public void SpawnKeyBinds(Transform parentTransform, OptionsGroup optionsGroup)
	{
		DespawKeyBinds(parentTransform);
		keyBindButtons.Clear();
		characterKeyBindActions.Clear();
		switch (optionsGroup)
		{
		case OptionsGroup.Common:
			SpawnCommonTab(parentTransform, KeyBindActions.keyBindCommonGroup.action);
			break;
		case OptionsGroup.Character:
			SpawnCharacterTab(parentTransform);
			break;
		case OptionsGroup.General:
			SpawnCommonTab(parentTransform, KeyBindActions.keyBindGeneralGroup.action);
			break;
		}
	}

	private void SpawnCommonTab(Transform parentTransform, TJVKey[] jvkList)
	{
		foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode)))
		{
			if (!keyBindActions.configurableKeyBinds.ContainsKey(keyCode))
			{
				continue;
			}
			characterKeyBindActions.Add(keyBindActions.configurableKeyBinds[keyCode]);
		}
		// Rows follow the group's action order, not key order. Every binding containing the action
		// gets a row, and a binding that lists it twice gets two. Each row receives the binding id
		// before Init.
		for (int i = 0; i < jvkList.Length; i++)
		{
			for (int j = 0; j < characterKeyBindActions.Count; j++)
			{
				for (int k = 0; k < characterKeyBindActions[j].action.Length; k++)
				{
					if (characterKeyBindActions[j].action[k] == jvkList[i])
					{
						GameObject keyBindObject = UnityEngine.Object.Instantiate(keyBindPrefab, parentTransform);
						keyBindObject.name = characterKeyBindActions[j].action[k].ToString();
						keyBindObject.GetComponent<ChangeKeyBinds>().id = characterKeyBindActions[j].id;
						keyBindObject.GetComponent<ChangeKeyBinds>().Init();
						keyBindButtons.Add(keyBindObject.GetComponent<ChangeKeyBinds>());
					}
				}
			}
		}
	}

	private void SpawnCharacterTab(Transform parentTransform)
	{
		foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode)))
		{
			if (!keyBindActions.configurableKeyBinds.ContainsKey(keyCode))
			{
				continue;
			}
			characterKeyBindActions.Add(keyBindActions.configurableKeyBinds[keyCode]);
		}
		foreach (CharacterGroup characterGroup in Enum.GetValues(typeof(CharacterGroup)))
		{
			// A header reuses the row prefab. Children 1 and 2 are hidden, and child 3 shows the
			// translated name found by casting the group to CharacterNameI2.
			GameObject headerObject = UnityEngine.Object.Instantiate(keyBindPrefab, parentTransform);
			headerObject.transform.GetChild(1).gameObject.SetActive(false);
			headerObject.transform.GetChild(2).gameObject.SetActive(false);
			headerObject.transform.GetChild(3).GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.GetTranslation("CharacterNames/" + (CharacterNameI2)characterGroup);
			headerObject.transform.GetChild(3).gameObject.SetActive(true);
			for (int i = 0; i < KeyBindActions.keyBindCharacterGroups[characterGroup].action.Length; i++)
			{
				for (int j = 0; j < characterKeyBindActions.Count; j++)
				{
					for (int k = 0; k < characterKeyBindActions[j].action.Length; k++)
					{
						if (characterKeyBindActions[j].action[k] == KeyBindActions.keyBindCharacterGroups[characterGroup].action[i])
						{
							GameObject keyBindObject = UnityEngine.Object.Instantiate(keyBindPrefab, parentTransform);
							keyBindObject.name = characterKeyBindActions[j].action[k].ToString();
							keyBindObject.GetComponent<ChangeKeyBinds>().id = characterKeyBindActions[j].id;
							keyBindObject.GetComponent<ChangeKeyBinds>().Init();
							keyBindButtons.Add(keyBindObject.GetComponent<ChangeKeyBinds>());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so old children still exist while new rows are
	/// added.
	/// </summary>
	public void DespawKeyBinds(Transform parent)
	{
		foreach (Transform item in parent)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
	}

	public KeyBindActions GetKeyBinds()
	{
		return keyBindActions;
	}

	/// <summary>
	/// With resetAll, each key hands its binding to that binding's default key: the entry is
	/// re-keyed if the default is free, else the two entries swap. Example: W holds X (default Q)
	/// and Q holds Y (default W); visiting W swaps them, placing both on their defaults. Otherwise
	/// the save is reloaded, dropping unsaved edits.
	/// </summary>
	public void ResetKeyBinds(bool resetAll)
	{
		if (resetAll)
		{
			foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode)))
			{
				if (keyBindActions.configurableKeyBinds.ContainsKey(keyCode))
				{
					KeyBind keyBind = keyBindActions.configurableKeyBinds[keyCode];
					KeyCode defaultKeyCode = keyBindActions.configurableKeyBinds[keyCode].defaultKeyCode;
					if (!keyBindActions.configurableKeyBinds.ContainsKey(defaultKeyCode))
					{
						keyBindActions.configurableKeyBinds.Remove(keyCode);
						keyBindActions.configurableKeyBinds.Add(defaultKeyCode, keyBind);
					}
					else
					{
						keyBindActions.configurableKeyBinds[keyCode] = keyBindActions.configurableKeyBinds[defaultKeyCode];
						keyBindActions.configurableKeyBinds[defaultKeyCode] = keyBind;
					}
				}
			}
			// If any binding still sits off its default, the whole pass reruns by recursion; the
			// method returns only once every binding is on its default.
			for (int i = 0; i < keyBindActions.configurableKeyBinds.Count; i++)
			{
				foreach (KeyCode currentKeyCode in Enum.GetValues(typeof(KeyCode)))
				{
					if (keyBindActions.configurableKeyBinds.ContainsKey(currentKeyCode))
					{
						KeyCode currentDefaultKeyCode = keyBindActions.configurableKeyBinds[currentKeyCode].defaultKeyCode;
						if (currentKeyCode != currentDefaultKeyCode)
						{
							ResetKeyBinds(resetAll);
							return;
						}
					}
				}
			}
			return;
		}
		LoadSaveKeybinds.Load(ref keyBindActions);
	}
}
