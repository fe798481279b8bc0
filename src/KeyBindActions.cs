/*
 * Holds the game's default key bindings and the helpers that act on them. Static tables map each
 * KeyGroup to arrays of TJVKey virtual-key actions. The constructor builds configurableKeyBinds, a
 * KeyCode-keyed dictionary whose KeyBind entries take their action and secondaryAction from
 * keyBindGroups and add option-screen data: an OptionsGroup, rebind and usability flags, a
 * character id for the digit keys, and a numeric id. The tables are static field initializers, so
 * C# fills them before the first instance is constructed, and the constructor can index
 * keyBindGroups directly. UseJVKey forwards an action array to UnityToGame one press at a time.
 * ChangeCharacter turns an ally id into an in-game character before selecting it.
 * OpenNotebookContentPage is the delegate attached to the F1 binding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static fields belong to the type rather than to an instance, so the action tables are always
/// rebuilt from this code. Only instance state such as configurableKeyBinds and keyBindVersion goes
/// with a serialized instance.
/// </summary>
[Serializable]
public class KeyBindActions
{
	/// <summary>
	/// Every new instance gets a freshly built dictionary of 56 bindings. Nothing here reads stored
	/// settings, so each instance starts from these defaults, and any saved or player-changed
	/// binding has to be applied to configurableKeyBinds afterwards.
	/// </summary>
	public KeyBindActions()
	{
		// The collection initializer calls Add for each entry, so a repeated KeyCode would throw
		// ArgumentException while the constructor runs; every key listed is distinct. Each
		// keyBindGroups indexer call throws KeyNotFoundException if its KeyGroup has no entry; all
		// 56 KeyGroup members have one. For the bindings from D through KeypadMinus, the id equals
		// the numeric value of the KeyGroup read, for example S has id 16 and keyS is 16; from F9
		// onward they differ, so code must not derive one from the other.
		Dictionary<KeyCode, KeyBind> value = new Dictionary<KeyCode, KeyBind>
		{
		{
			KeyCode.Alpha1,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyOne].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyOne].secondaryAction,
				characterID = IdAliado.Val.ID_COMANDO,
				defaultKeyCode = KeyCode.Alpha1,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 27
			}
		},
		{
			KeyCode.Alpha2,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyTwo].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyTwo].secondaryAction,
				characterID = IdAliado.Val.ID_FRANCOTIRADOR,
				defaultKeyCode = KeyCode.Alpha2,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 28
			}
		},
		{
			KeyCode.Alpha3,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyThree].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyThree].secondaryAction,
				characterID = IdAliado.Val.ID_LANCHERO,
				defaultKeyCode = KeyCode.Alpha3,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 29
			}
		},
		{
			KeyCode.Alpha4,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyFour].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyFour].secondaryAction,
				characterID = IdAliado.Val.ID_ARTIFICIERO,
				defaultKeyCode = KeyCode.Alpha4,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 30
			}
		},
		{
			KeyCode.Alpha5,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyFive].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyFive].secondaryAction,
				characterID = IdAliado.Val.ID_CONDUCTOR,
				defaultKeyCode = KeyCode.Alpha5,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 31
			}
		},
		{
			KeyCode.Alpha6,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keySix].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keySix].secondaryAction,
				characterID = IdAliado.Val.ID_ESPIA,
				defaultKeyCode = KeyCode.Alpha6,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 32
			}
		},
		{
			KeyCode.Alpha7,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keySeven].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keySeven].secondaryAction,
				characterID = IdAliado.Val.ID_NATACHA,
				defaultKeyCode = KeyCode.Alpha7,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 33
			}
		},
		{
			KeyCode.Alpha8,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyEight].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyEight].secondaryAction,
				characterID = IdAliado.Val.ID_RATERO,
				defaultKeyCode = KeyCode.Alpha8,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 34
			}
		},
		{
			KeyCode.Alpha9,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyNine].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyNine].secondaryAction,
				characterID = IdAliado.Val.ID_WHISKY,
				defaultKeyCode = KeyCode.Alpha9,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 35
			}
		},
		{
			KeyCode.Alpha0,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyZero].action,
				secondaryAction = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyZero].secondaryAction,
				characterID = IdAliado.Val.ID_NULO,
				defaultKeyCode = KeyCode.Alpha0,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 36
			}
		},
		{
			KeyCode.KeypadPlus,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyPadPlus].action,
				defaultKeyCode = KeyCode.KeypadPlus,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				Zoom = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 37
			}
		},
		{
			KeyCode.KeypadMinus,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyPadMinus].action,
				defaultKeyCode = KeyCode.KeypadMinus,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				Zoom = true,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 38
			}
		},
		{
			KeyCode.D,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyD].action,
				defaultKeyCode = KeyCode.D,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 0
			}
		},
		{
			KeyCode.B,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyB].action,
				defaultKeyCode = KeyCode.B,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 1
			}
		},
		{
			KeyCode.F,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyF].action,
				defaultKeyCode = KeyCode.F,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 2
			}
		},
		{
			KeyCode.U,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyU].action,
				defaultKeyCode = KeyCode.U,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 3
			}
		},
		{
			KeyCode.J,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyJ].action,
				defaultKeyCode = KeyCode.J,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 4
			}
		},
		{
			KeyCode.P,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyP].action,
				defaultKeyCode = KeyCode.P,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 5
			}
		},
		{
			KeyCode.V,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyV].action,
				defaultKeyCode = KeyCode.V,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 6
			}
		},
		{
			KeyCode.H,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyH].action,
				defaultKeyCode = KeyCode.H,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 7
			}
		},
		{
			KeyCode.A,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyA].action,
				defaultKeyCode = KeyCode.A,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 8
			}
		},
		{
			KeyCode.W,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyW].action,
				defaultKeyCode = KeyCode.W,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 9
			}
		},
		{
			KeyCode.Q,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyQ].action,
				defaultKeyCode = KeyCode.Q,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 10
			}
		},
		{
			KeyCode.E,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyE].action,
				defaultKeyCode = KeyCode.E,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 11
			}
		},
		{
			KeyCode.T,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyT].action,
				defaultKeyCode = KeyCode.T,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 12
			}
		},
		{
			KeyCode.R,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyR].action,
				defaultKeyCode = KeyCode.R,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 13
			}
		},
		{
			KeyCode.K,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyK].action,
				defaultKeyCode = KeyCode.K,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 14
			}
		},
		{
			KeyCode.C,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyC].action,
				defaultKeyCode = KeyCode.C,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 15
			}
		},
		{
			KeyCode.S,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyS].action,
				defaultKeyCode = KeyCode.S,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 16
			}
		},
		{
			KeyCode.L,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyL].action,
				defaultKeyCode = KeyCode.L,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 17
			}
		},
		{
			KeyCode.I,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyI].action,
				defaultKeyCode = KeyCode.I,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 18
			}
		},
		{
			KeyCode.Z,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyZ].action,
				defaultKeyCode = KeyCode.Z,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 19
			}
		},
		{
			KeyCode.O,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyO].action,
				defaultKeyCode = KeyCode.O,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 20
			}
		},
		{
			KeyCode.Y,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyY].action,
				defaultKeyCode = KeyCode.Y,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 21
			}
		},
		{
			KeyCode.N,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyN].action,
				defaultKeyCode = KeyCode.N,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 22
			}
		},
		{
			KeyCode.G,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyG].action,
				defaultKeyCode = KeyCode.G,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 23
			}
		},
		{
			KeyCode.M,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyM].action,
				defaultKeyCode = KeyCode.M,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 24
			}
		},
		{
			KeyCode.X,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyX].action,
				defaultKeyCode = KeyCode.X,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = true,
				usableKey = true,
				openManual = false,
				id = 25
			}
		},
		{
			KeyCode.Space,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keySPC].action,
				defaultKeyCode = KeyCode.Space,
				optionsGroup = KeyBindActions.OptionsGroup.Character,
				characterSelect = false,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 26
			}
		},
		{
			KeyCode.F9,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyF9].action,
				defaultKeyCode = KeyCode.F9,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 39
			}
		},
		{
			KeyCode.PageUp,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyCTRLN].action,
				defaultKeyCode = KeyCode.PageUp,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 41
			}
		},
		{
			KeyCode.Delete,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keySHIFTM1].action,
				defaultKeyCode = KeyCode.Delete,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 42
			}
		},
		{
			KeyCode.End,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyALTM].action,
				defaultKeyCode = KeyCode.End,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 43
			}
		},
		{
			KeyCode.Insert,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyCTRLS].action,
				defaultKeyCode = KeyCode.Insert,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 44
			}
		},
		{
			KeyCode.Home,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyCTRLL].action,
				defaultKeyCode = KeyCode.Home,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 45
			}
		},
		{
			KeyCode.Escape,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyEsc].action,
				defaultKeyCode = KeyCode.Escape,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 46
			}
		},
		{
			KeyCode.KeypadMultiply,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyPadMultiply].action,
				defaultKeyCode = KeyCode.KeypadMultiply,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 47
			}
		},
		{
			KeyCode.Tab,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyTab].action,
				defaultKeyCode = KeyCode.Tab,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 48
			}
		},
		{
			KeyCode.F10,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyF10].action,
				defaultKeyCode = KeyCode.F10,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 49
			}
		},
		{
			KeyCode.F11,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyF11].action,
				defaultKeyCode = KeyCode.F11,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 50
			}
		},
		{
			KeyCode.BackQuote,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyBackQuote].action,
				defaultKeyCode = KeyCode.BackQuote,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 51
			}
		},
		{
			KeyCode.LeftShift,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyShift].action,
				defaultKeyCode = KeyCode.LeftShift,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 52
			}
		},
		{
			KeyCode.Mouse1,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyRMB].action,
				defaultKeyCode = KeyCode.Mouse1,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 53
			}
		},
		{
			KeyCode.PageDown,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyALTM2].action,
				defaultKeyCode = KeyCode.PageDown,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = false,
				openManual = false,
				id = 54
			}
		},
		{
			KeyCode.F1,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyF1].action,
				defaultKeyCode = KeyCode.F1,
				optionsGroup = KeyBindActions.OptionsGroup.Common,
				characterSelect = false,
				rebindableKey = false,
				usableKey = true,
				openManual = true,
				openNotebook = new Action(KeyBindActions.OpenNotebookContentPage),
				id = 55
			}
		},
		{
			KeyCode.F8,
			new KeyBind
			{
				action = KeyBindActions.keyBindGroups[KeyBindActions.KeyGroup.keyF8].action,
				defaultKeyCode = KeyCode.F8,
				optionsGroup = KeyBindActions.OptionsGroup.General,
				characterSelect = false,
				rebindableKey = false,
				usableKey = true,
				openManual = false,
				id = 56
			}
		}
	};
		// Flag pattern across the entries: only the 26 letter bindings set rebindableKey true.
		// Only the ten digit bindings set characterSelect, a characterID and a secondaryAction.
		// Only KeypadPlus and KeypadMinus set Zoom. The 14 bindings from PageUp through PageDown
		// set usableKey false, and the other 42 set it true. F1 alone sets openManual and supplies
		// an openNotebook delegate. Entries that omit a member, such as secondaryAction on the
		// letters, leave it at whatever KeyBind gives it by default.
		this.configurableKeyBinds = value;
	}

	/// <summary>
	/// Sends each action in the array to the game as a separate virtual key press, in array order.
	/// The two values JVK_BOTON_AGACHARSEM and JVK_BOTON_LEVANTARSEM are never sent. Example with
	/// the keySPC group {AGACHARSE_LEVANTARSE, AGACHARSE, LEVANTARSE_NORMAL, AGACHARSEM,
	/// LEVANTARSEM}: the first three are sent and the last two are dropped. An empty array sends
	/// nothing, and a null array throws when Length is read.
	/// </summary>
	public static void UseJVKey(TJVKey[] JVKey)
	{
		for (int i = 0; i < JVKey.Length; i++)
		{
			// The test compares values, not positions, so the two excluded actions are skipped
			// wherever they sit in the array. Every other entry is sent, including repeats.
			if (JVKey[i] != TJVKey.JVK_BOTON_AGACHARSEM && JVKey[i] != TJVKey.JVK_BOTON_LEVANTARSEM)
			{
				// There is no early exit, so a group with several actions sends them all. keyA,
				// for instance, produces eight presses, one for each of its actions, whichever
				// character is active.
				UnityToGame.SendVirtualKeyPress(JVKey[i]);
			}
		}
	}

	/// <summary>
	/// Selects the character belonging to characterID. It does nothing when no character object is
	/// found for that id, or when the object's reverse lookup yields ID_NULO.
	/// </summary>
	public static void ChangeCharacter(IdAliado.Val characterID)
	{
		// A null result means no character object exists for this id, and the method returns
		// without any call to GameToUnity.
		CBicho sc = IdAliado.GetPunteroAliadoPorId(characterID);
		if (sc != null)
		{
			// The id passed to SelectCharacter is the one IdAliado derives from the object, not
			// the argument. The id and object handed over therefore come from the same lookup
			// pair.
			IdAliado.Val idAliadoPorBicho = IdAliado.GetIdAliadoPorBicho(sc);
			if (idAliadoPorBicho != IdAliado.Val.ID_NULO)
			{
				// Both the derived id and the character object go to GameToUnity, so a call only
				// happens after both lookups have succeeded.
				GameToUnity.SelectCharacter(idAliadoPorBicho, sc);
			}
		}
	}

	/// <summary>
	/// Delegate stored in the F1 binding's openNotebook. It opens the notebook, switches it to the
	/// contents category held by the manager, and then opens page index 0 of that category.
	/// </summary>
	public static void OpenNotebookContentPage()
	{
		// The notebook is opened before the category switch and page selection. The false argument
		// is passed through unchanged, and all three steps run on every call, so each call ends on
		// the first contents page.
		GameToUnity.OpenNotebook(false);
		NotebookManager.Instance.SwitchCategory(NotebookManager.Instance.contentsPage);
		// Page index 0 is applied to the content page object returned by the manager after the
		// category switch, not to whatever category was shown before.
		NotebookManager.Instance.GetNotebookContentPage().OpenPage(0);
	}

	/// <summary>
	/// This field has no initializer here, so a newly constructed instance holds 0 until other code
	/// assigns it.
	/// </summary>
	public float keyBindVersion;

	/// <summary>
	/// Flat list of 25 Common actions with no per-key structure. It includes JVK_BOTON_AGACHARSE
	/// and JVK_BOTON_LEVANTARSE_NORMAL, which keySPC also lists, and single-action entries that
	/// match letter groups, such as JVK_BOTON_PISTOLA (keyG) and JVK_BOTON_METRALLETA (keyM).
	/// </summary>
	public static KeyBindCommonGroups keyBindCommonGroup = new KeyBindCommonGroups
	{
		action = new TJVKey[]
		{
			TJVKey.JVK_TECLEAR_CHAT,
			TJVKey.JVK_BOTON_AGACHARSE,
			TJVKey.JVK_BOTON_LEVANTARSE_NORMAL,
			TJVKey.JVK_CURSOR_SENSIBLE,
			TJVKey.JVK_BOTON_SALIR,
			TJVKey.JVK_BOTON_EXAMINAR,
			TJVKey.JVK_BOTON_NARCOTICOS,
			TJVKey.JVK_BOTON_ASOMAR_BUCEANDO,
			TJVKey.JVK_BOTON_DESASOMAR_BUCEANDO,
			TJVKey.JVK_BOTON_DISFRAZSOLDADO,
			TJVKey.JVK_BOTON_DISFRAZCIVIL,
			TJVKey.JVK_BOTON_LATA_COMIDA,
			TJVKey.JVK_BOTON_BOTIQUIN,
			TJVKey.JVK_BOTON_PRISMATICOS,
			TJVKey.JVK_BOTON_SUMERGIR,
			TJVKey.JVK_BOTON_EMERGER,
			TJVKey.JVK_BOTON_ESCALA,
			TJVKey.JVK_BOTON_AP_ARRODILLADO,
			TJVKey.JVK_BOTON_SILBATO,
			TJVKey.JVK_BOTON_SOLTAR_A_WHISKY,
			TJVKey.JVK_BOTON_TENAZAS,
			TJVKey.JVK_BOTON_TABACO,
			TJVKey.JVK_BOTON_PISTOLA,
			TJVKey.JVK_BOTON_RIFLECORTO,
			TJVKey.JVK_BOTON_METRALLETA
		}
	};

	/// <summary>
	/// Flat list of 27 actions. It includes every digit group's primary action
	/// (SELECCIONAR_ALIADO_1 to _9, then DESELECCIONAR_INTERFACES) and the single actions of most
	/// non-letter groups, such as JVK_ZOOM_IN, JVK_MAPA, JVK_QUICK_SAVE and JVK_QUICK_LOAD. Its
	/// order follows the digits first, not the KeyGroup order.
	/// </summary>
	public static KeyBindGeneralGroups keyBindGeneralGroup = new KeyBindGeneralGroups
	{
		action = new TJVKey[]
		{
			TJVKey.JVK_SELECCIONAR_ALIADO_1,
			TJVKey.JVK_SELECCIONAR_ALIADO_2,
			TJVKey.JVK_SELECCIONAR_ALIADO_3,
			TJVKey.JVK_SELECCIONAR_ALIADO_4,
			TJVKey.JVK_SELECCIONAR_ALIADO_5,
			TJVKey.JVK_SELECCIONAR_ALIADO_6,
			TJVKey.JVK_SELECCIONAR_ALIADO_7,
			TJVKey.JVK_SELECCIONAR_ALIADO_8,
			TJVKey.JVK_SELECCIONAR_ALIADO_9,
			TJVKey.JVK_DESELECCIONAR_INTERFACES,
			TJVKey.JVK_SELECCIONAR_BICHO,
			TJVKey.JVK_NINGUNA,
			TJVKey.JVK_PAUSA,
			TJVKey.JVK_OJO,
			TJVKey.JVK_ZOOM_OUT,
			TJVKey.JVK_ZOOM_IN,
			TJVKey.JVK_ZOOM_NORMAL,
			TJVKey.JVK_SCROLLYZOOM_RAPIDO,
			TJVKey.JVK_CURSOR_CAMARA,
			TJVKey.JVK_CAMARA_LEFT,
			TJVKey.JVK_CAMARA,
			TJVKey.JVK_MAPA,
			TJVKey.JVK_FLASHEAR_OBJETOS,
			TJVKey.JVK_FLASHEAR_ENEMIGOS,
			TJVKey.JVK_TOGGLE_INTERFAZ,
			TJVKey.JVK_QUICK_SAVE,
			TJVKey.JVK_QUICK_LOAD
		}
	};

	/// <summary>
	/// Per-character action lists, one entry for each of the eight CharacterGroup members, so
	/// indexing by any member succeeds. Every list starts with JVK_BOTON_ATONTAR. An action can
	/// belong to several characters: JVK_BOTON_RIFLE appears under cFrancotirador and cNatacha, and
	/// JVK_BOTON_CUCHILLO under cProTec and cProMar.
	/// </summary>
	public static Dictionary<KeyBindActions.CharacterGroup, KeyBindCharacterGroups> keyBindCharacterGroups = new Dictionary<KeyBindActions.CharacterGroup, KeyBindCharacterGroups>
	{
		{
			KeyBindActions.CharacterGroup.cProTec,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_CUCHILLO,
					TJVKey.JVK_BOTON_SENUELO,
					TJVKey.JVK_BOTON_SENUELOON,
					TJVKey.JVK_BOTON_SENUELOOFF,
					TJVKey.JVK_BOTON_ENTERRARSE
				}
			}
		},
		{
			KeyBindActions.CharacterGroup.cFrancotirador,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_RIFLE
				}
			}
		},
		{
			KeyBindActions.CharacterGroup.cProMar,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_CUCHILLO,
					TJVKey.JVK_BOTON_ZODIAK,
					TJVKey.JVK_BOTON_PONER_TRAJE_BUZO,
					TJVKey.JVK_BOTON_QUITAR_TRAJE_BUZO,
					TJVKey.JVK_BOTON_ARPON,
					TJVKey.JVK_BOTON_COMIDAPECES,
					TJVKey.JVK_BOTON_GARFIO
				}
			}
		},
		{
			KeyBindActions.CharacterGroup.cArtificiero,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_DETECTOR,
					TJVKey.JVK_BOTON_BOMBA,
					TJVKey.JVK_BOTON_BOMBA_ACT,
					TJVKey.JVK_BOTON_GRANADA,
					TJVKey.JVK_BOTON_BAZOOKA,
					TJVKey.JVK_BOTON_SOPLETE,
					TJVKey.JVK_BOTON_MINA,
					TJVKey.JVK_BOTON_MINACONTRACARRO,
					TJVKey.JVK_BOTON_LANZALLAMAS
				}
			}
		},
		{
			KeyBindActions.CharacterGroup.cConductor,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_PALA,
					TJVKey.JVK_BOTON_CABLETRAMPA,
					TJVKey.JVK_BOTON_BOMBAHUMO,
					TJVKey.JVK_BOTON_BOMBA_GAS,
					TJVKey.JVK_BOTON_MOLOTOV,
					TJVKey.JVK_BOTON_CEPO
				}
			}
		},
		{
			KeyBindActions.CharacterGroup.cEspia,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_JERINGUILLA,
					TJVKey.JVK_BOTON_DISFRAZCABO,
					TJVKey.JVK_BOTON_DISFRAZOFICIAL,
					TJVKey.JVK_BOTON_INSIGNIA,
					TJVKey.JVK_BOTON_ESPIAMIRAR,
					TJVKey.JVK_BOTON_ESPIAIRA
				}
			}
		},
		{
			KeyBindActions.CharacterGroup.cNatacha,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_RIFLE,
					TJVKey.JVK_BOTON_PONER_VESTIDONATACHA,
					TJVKey.JVK_BOTON_QUITAR_VESTIDONATACHA,
					TJVKey.JVK_BOTON_PINTALABIOS,
					TJVKey.JVK_BOTON_GOLPEAR_CON_BOTELLA
				}
			}
		},
		{
			KeyBindActions.CharacterGroup.cRatero,
			new KeyBindCharacterGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATONTAR,
					TJVKey.JVK_BOTON_PEGARSE_BICHO,
					TJVKey.JVK_BOTON_ESCALA_SABANAS,
					TJVKey.JVK_BOTON_GANZUA
				}
			}
		}
	};

	/// <summary>
	/// Source of every binding's action arrays, with one entry for each of the 56 KeyGroup members.
	/// A letter group can gather actions that keyBindCharacterGroups files under different
	/// characters. keyA, for example, holds JVK_BOTON_PALA (cConductor), JVK_BOTON_RIFLE
	/// (cFrancotirador, cNatacha) and JVK_BOTON_GRANADA (cArtificiero). Only keyOne to keyNine set
	/// secondaryAction.
	/// </summary>
	public static Dictionary<KeyBindActions.KeyGroup, KeyBindGroups> keyBindGroups = new Dictionary<KeyBindActions.KeyGroup, KeyBindGroups>
	{
		{
			KeyBindActions.KeyGroup.keyA,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_LADRARDISTRAER,
					TJVKey.JVK_BOTON_FLAUTA,
					TJVKey.JVK_BOTON_MUNECO,
					TJVKey.JVK_BOTON_PALA,
					TJVKey.JVK_BOTON_RIFLE,
					TJVKey.JVK_BOTON_CUCHILLO,
					TJVKey.JVK_BOTON_JERINGUILLA,
					TJVKey.JVK_BOTON_GRANADA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyF,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_SUMERGIR,
					TJVKey.JVK_BOTON_EMERGER,
					TJVKey.JVK_BOTON_PRISMATICOS
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyC,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ATERRIZAR,
					TJVKey.JVK_BOTON_DESPEGAR,
					TJVKey.JVK_BOTON_BOTIQUIN
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyB,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_DETECTOR,
					TJVKey.JVK_BOTON_PONER_TRAJE_BUZO,
					TJVKey.JVK_BOTON_QUITAR_TRAJE_BUZO,
					TJVKey.JVK_BOTON_DISFRAZOFICIAL,
					TJVKey.JVK_BOTON_CABLETRAMPA,
					TJVKey.JVK_BOTON_PONER_VESTIDONATACHA,
					TJVKey.JVK_BOTON_QUITAR_VESTIDONATACHA,
					TJVKey.JVK_BOTON_PEGARSE_BICHO
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyE,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_COMIDAPECES,
					TJVKey.JVK_BOTON_AP_ARRODILLADO,
					TJVKey.JVK_BOTON_ESCALA,
					TJVKey.JVK_BOTON_ESPIAIRA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyD,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_RIFLECORTO
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyG,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_PISTOLA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyH,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_SILBATO,
					TJVKey.JVK_BOTON_SOLTAR_A_WHISKY
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyI,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_TENAZAS
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyJ,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_DISFRAZCIVIL
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyK,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_BOMBAHUMO,
					TJVKey.JVK_BOTON_ZODIAK,
					TJVKey.JVK_BOTON_BAZOOKA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyL,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_AP_TUMBADO,
					TJVKey.JVK_BOTON_SOPLETE,
					TJVKey.JVK_BOTON_ARPON,
					TJVKey.JVK_BOTON_ESCALA_SABANAS
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyM,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_METRALLETA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyN,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_NARCOTICOS
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyO,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_MINA,
					TJVKey.JVK_BOTON_BOMBA_GAS
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyP,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_DISFRAZPATRULLERO,
					TJVKey.JVK_BOTON_DISFRAZCABO,
					TJVKey.JVK_BOTON_MINACONTRACARRO,
					TJVKey.JVK_BOTON_CEPO,
					TJVKey.JVK_BOTON_GOLPEAR_CON_BOTELLA,
					TJVKey.JVK_BOTON_BOTELLA_NARCOTIZADA,
					TJVKey.JVK_BOTON_BOTELLA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyQ,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ASOMAR_BUCEANDO,
					TJVKey.JVK_BOTON_DESASOMAR_BUCEANDO,
					TJVKey.JVK_BOTON_ATONTAR
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyR,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_SENUELO,
					TJVKey.JVK_BOTON_SENUELOON,
					TJVKey.JVK_BOTON_SENUELOOFF
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyS,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_BOMBA_ACT,
					TJVKey.JVK_BOTON_GANZUA,
					TJVKey.JVK_BOTON_ENTERRARSE,
					TJVKey.JVK_BOTON_GARFIO,
					TJVKey.JVK_BOTON_INSIGNIA,
					TJVKey.JVK_BOTON_PINTALABIOS,
					TJVKey.JVK_BOTON_MOLOTOV
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyT,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_TABACO
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyU,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_DISFRAZSOLDADO
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyV,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_LATA_COMIDA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyW,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_EXAMINAR,
					TJVKey.JVK_BOTON_APVEN
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyX,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_AP_DEPIE,
					TJVKey.JVK_BOTON_SALIR
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyY,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_BOMBA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyZ,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_BOTON_ESPIAMIRAR,
					TJVKey.JVK_BOTON_LANZALLAMAS,
					TJVKey.JVK_BOTON_ATACAR,
					TJVKey.JVK_BOTON_ATACAR_MULTI,
					TJVKey.JVK_BOTON_NOATACAR,
					TJVKey.JVK_BOTON_NOATACAR_MULTI
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keySPC,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_AGACHARSE_LEVANTARSE,
					TJVKey.JVK_BOTON_AGACHARSE,
					TJVKey.JVK_BOTON_LEVANTARSE_NORMAL,
					TJVKey.JVK_BOTON_AGACHARSEM,
					TJVKey.JVK_BOTON_LEVANTARSEM
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyOne,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_1
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_1
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyTwo,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_2
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_2
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyThree,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_3
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_3
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyFour,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_4
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_4
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyFive,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_5
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_5
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keySix,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_6
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_6
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keySeven,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_7
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_7
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyEight,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_8
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_8
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyNine,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_9
				},
				secondaryAction = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_9
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyZero,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_DESELECCIONAR_INTERFACES
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyPadPlus,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_ZOOM_IN
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyPadMinus,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_ZOOM_OUT
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyF8,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_NINGUNA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyTab,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_MAPA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyF9,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_FLASHEAR_OBJETOS
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyF10,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_FLASHEAR_ENEMIGOS
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyALTM,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_CAMARA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyF11,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_TOGGLE_INTERFAZ
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyCTRLS,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_QUICK_SAVE
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyCTRLL,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_QUICK_LOAD
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keySHIFTM1,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_SELECCIONAR_BICHO
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyEsc,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_PAUSA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyShift,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_OJO
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyPadMultiply,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_ZOOM_NORMAL
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyF1,
			new KeyBindGroups
			{
				action = new TJVKey[1]
			}
		},
		{
			KeyBindActions.KeyGroup.keyCTRLN,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_CURSOR_CAMARA
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyALTM2,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_CAMARA_LEFT
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyRMB,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_CURSOR_SENSIBLE
				}
			}
		},
		{
			KeyBindActions.KeyGroup.keyBackQuote,
			new KeyBindGroups
			{
				action = new TJVKey[]
				{
					TJVKey.JVK_TECLEAR_CHAT
				}
			}
		}
	};

	/// <summary>
	/// Instance map from each binding's default KeyCode to its KeyBind. Each KeyBind also records
	/// that key in defaultKeyCode. Within this class only the constructor assigns it, with the 56
	/// entries built above.
	/// </summary>
	public Dictionary<KeyCode, KeyBind> configurableKeyBinds;

	/// <summary>
	/// Keys of keyBindCharacterGroups. All eight members have an entry there, so a new member would
	/// also need a table entry before it can be looked up.
	/// </summary>
	public enum CharacterGroup
	{
		cProTec,
		cFrancotirador,
		cProMar,
		cArtificiero,
		cConductor,
		cEspia,
		cNatacha,
		cRatero
	}

	/// <summary>
	/// Keys of keyBindGroups. Values count up from 0 in declaration order until keyCTRLS restarts
	/// the count at 52. That makes keyALTM2 50 and leaves 51 with no member.
	/// </summary>
	public enum KeyGroup
	{
		/// <summary>
		/// From keyD through keyPadMinus (values 0 to 38), the numeric value equals the id of the
		/// binding that reads the group. For example keyX is 25 and the X binding has id 25.
		/// Reordering or inserting members here would break that match.
		/// </summary>
		keyD,
		keyB,
		keyF,
		keyU,
		keyJ,
		keyP,
		keyV,
		keyH,
		keyA,
		keyW,
		keyQ,
		keyE,
		keyT,
		keyR,
		keyK,
		keyC,
		keyS,
		keyL,
		keyI,
		keyZ,
		keyO,
		keyY,
		keyN,
		keyG,
		keyM,
		keyX,
		/// <summary>
		/// Read by the Space binding. Its last two actions are the pair UseJVKey filters out. Space
		/// sits in the Character options group but, unlike the letter bindings in that group, has
		/// rebindableKey false.
		/// </summary>
		keySPC,
		/// <summary>
		/// keyOne to keyNine each hold one SELECCIONAR_ALIADO action and one matching
		/// SELECCIONAR_ALIADO_MULTIPLE secondaryAction. Alpha1 to Alpha9 pair them with
		/// characterIDs in this order: ID_COMANDO, ID_FRANCOTIRADOR, ID_LANCHERO, ID_ARTIFICIERO,
		/// ID_CONDUCTOR, ID_ESPIA, ID_NATACHA, ID_RATERO, ID_WHISKY.
		/// </summary>
		keyOne,
		keyTwo,
		keyThree,
		keyFour,
		keyFive,
		keySix,
		keySeven,
		keyEight,
		keyNine,
		/// <summary>
		/// Read by Alpha0. That binding sets characterSelect with characterID ID_NULO, but this
		/// group provides only JVK_DESELECCIONAR_INTERFACES and no secondaryAction.
		/// </summary>
		keyZero,
		/// <summary>
		/// keyPadPlus and keyPadMinus back the only two bindings flagged Zoom, holding JVK_ZOOM_IN
		/// and JVK_ZOOM_OUT. keyPadMultiply, with JVK_ZOOM_NORMAL, is neither flagged Zoom nor
		/// usable.
		/// </summary>
		keyPadPlus,
		keyPadMinus,
		/// <summary>
		/// From here on, the binding ids no longer equal these values. keyF8 is 39 but the F8
		/// binding has id 56, and keyF9 is 41 while the F9 binding has id 39.
		/// </summary>
		keyF8,
		keyTab,
		keyF9,
		keyF10,
		/// <summary>
		/// Group names here do not match the default keys that read them. End reads keyALTM,
		/// PageDown reads keyALTM2, PageUp reads keyCTRLN, Insert reads keyCTRLS, Home reads
		/// keyCTRLL and Delete reads keySHIFTM1.
		/// </summary>
		keyALTM,
		keyF11,
		keyBackQuote,
		/// <summary>
		/// Read by the Mouse1 binding, so the KeyCode-keyed dictionary also holds a mouse button
		/// alongside the keyboard keys.
		/// </summary>
		keyRMB,
		keySHIFTM1,
		/// <summary>
		/// This group's action is a one-element array holding the default TJVKey value rather than
		/// a listed action. The F1 binding's behaviour comes from its openManual flag and its
		/// openNotebook delegate.
		/// </summary>
		keyF1,
		keyCTRLN,
		keyALTM2,
		/// <summary>
		/// The explicit 52 fixes this member and the four after it at 52 to 56. Adding one member
		/// after keyALTM2 would take 51. Adding two would give the second 52, the same as keyCTRLS,
		/// and equal enum values make the same dictionary key, so the keyBindGroups initializer
		/// would throw ArgumentException.
		/// </summary>
		keyCTRLS = 52,
		keyCTRLL,
		keyEsc,
		keyShift,
		keyPadMultiply
	}

	/// <summary>
	/// Option category stored on each binding. The constructor uses General for the digits, the
	/// three keypad keys and the function and navigation keys. It uses Character for Space and the
	/// letters D, P, A, Q, E, R, K, S, L, Z, O and Y, and Common for the other 14 letters plus
	/// LeftShift, Mouse1 and F1.
	/// </summary>
	public enum OptionsGroup
	{
		General,
		Character,
		Common
	}
}
