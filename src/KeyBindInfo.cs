/*
 * Turns key-binding data into display text. Two enums give short labels to Unity KeyCode integers,
 * and GetDescription reads those labels back. ParseHotKey rewrites each bracketed "#key" token in
 * a text into a quoted key label, or into a controller sprite tag when a console interaction
 * handler exists. Keyboard labels come from GetKeyNameByJvkey, which searches KeyBindManager's
 * bindings table for the key bound to an action. CurrentAction reads the same table.
 */
using System;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using static UnityEngine.AudioSettings;
using Steamworks;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using Steamworks.Data;

public static partial class KeyBindInfo
{
	/// <summary>
	/// Each value must equal the KeyCode it labels, because GetKeyNameByJvkey casts a bound KeyCode
	/// straight to this enum; One through Nine take 49 to 57 by following Zero = 48.
	/// </summary>
	public enum NonRebindableKeyCodes
	{
		[System.ComponentModel.Description("0")]
		Zero = 48,
		[System.ComponentModel.Description("1")]
		One,
		[System.ComponentModel.Description("2")]
		Two,
		[System.ComponentModel.Description("3")]
		Three,
		[System.ComponentModel.Description("4")]
		Four,
		[System.ComponentModel.Description("5")]
		Five,
		[System.ComponentModel.Description("6")]
		Six,
		[System.ComponentModel.Description("7")]
		Seven,
		[System.ComponentModel.Description("8")]
		Eight,
		[System.ComponentModel.Description("9")]
		Nine,
		[System.ComponentModel.Description("Tab")]
		Tab = 9,
		[System.ComponentModel.Description("CTRL + S")]
		CTRLS = 277,
		[System.ComponentModel.Description("CTRL + L")]
		CTRLL = 278,
		[System.ComponentModel.Description("CTRL + [1-9]")]
		CTRLN = 280,
		[System.ComponentModel.Description("SHIFT + MOUSE")]
		SHIFTM1 = 127,
		[System.ComponentModel.Description("ALT + MOUSE")]
		ALTM = 279,
		[System.ComponentModel.Description("ALT + MOUSE")]
		ALTM2 = 281,
		[System.ComponentModel.Description("F1")]
		F1 = 282,
		[System.ComponentModel.Description("F8")]
		F8 = 289,
		[System.ComponentModel.Description("F9")]
		F9 = 290,
		[System.ComponentModel.Description("F10")]
		F10 = 291,
		[System.ComponentModel.Description("F11")]
		F11 = 292,
		[System.ComponentModel.Description("`")]
		BackQuote = 96,
		[System.ComponentModel.Description("*")]
		kMultiply = 268,
		[System.ComponentModel.Description("Esc")]
		Esc = 27,
		[System.ComponentModel.Description("Num+")]
		KPlus = 270,
		[System.ComponentModel.Description("Num-")]
		KMinus = 269,
		[System.ComponentModel.Description("Spc")]
		Spacebar = 32,
		[System.ComponentModel.Description("RMB")]
		RMB = 324,
		[System.ComponentModel.Description("HOLD SHIFT")]
		Shift = 304
	}

	/// <summary>
	/// Keys that CheckAvailableKeys accepts. Values are KeyCode integers, and each Description is
	/// the label shown for a bound key.
	/// </summary>
	public enum AvailableKeyCodes
	{
		[System.ComponentModel.Description("-")]
		Minus = 45,
		[System.ComponentModel.Description("=")]
		Equals = 61,
		[System.ComponentModel.Description("Q")]
		Q = 113,
		[System.ComponentModel.Description("W")]
		W = 119,
		[System.ComponentModel.Description("E")]
		E = 101,
		[System.ComponentModel.Description("R")]
		R = 114,
		[System.ComponentModel.Description("T")]
		T = 116,
		[System.ComponentModel.Description("Y")]
		Y = 121,
		[System.ComponentModel.Description("U")]
		U = 117,
		[System.ComponentModel.Description("I")]
		I = 105,
		[System.ComponentModel.Description("O")]
		O = 111,
		[System.ComponentModel.Description("P")]
		P = 112,
		[System.ComponentModel.Description("A")]
		A = 97,
		[System.ComponentModel.Description("S")]
		S = 115,
		[System.ComponentModel.Description("D")]
		D = 100,
		[System.ComponentModel.Description("F")]
		F = 102,
		[System.ComponentModel.Description("G")]
		G = 103,
		[System.ComponentModel.Description("H")]
		H = 104,
		[System.ComponentModel.Description("J")]
		J = 106,
		[System.ComponentModel.Description("K")]
		K = 107,
		[System.ComponentModel.Description("L")]
		L = 108,
		[System.ComponentModel.Description("Z")]
		Z = 122,
		[System.ComponentModel.Description("X")]
		X = 120,
		[System.ComponentModel.Description("C")]
		C = 99,
		[System.ComponentModel.Description("V")]
		V = 118,
		[System.ComponentModel.Description("B")]
		B = 98,
		[System.ComponentModel.Description("N")]
		N = 110,
		[System.ComponentModel.Description("M")]
		M = 109,
		[System.ComponentModel.Description("Num0")]
		KZero = 256,
		[System.ComponentModel.Description("Num1")]
		KOne = 257,
		[System.ComponentModel.Description("Num2")]
		KTwo = 258,
		[System.ComponentModel.Description("Num3")]
		KThree = 259,
		[System.ComponentModel.Description("Num4")]
		KFour = 260,
		[System.ComponentModel.Description("Num5")]
		KFive = 261,
		[System.ComponentModel.Description("Num6")]
		KSix = 262,
		[System.ComponentModel.Description("Num7")]
		KSeven = 263,
		[System.ComponentModel.Description("Num8")]
		KEight = 264,
		[System.ComponentModel.Description("Num9")]
		KNine = 265
	}

	/// <summary>
	/// Finds the member name for the value, then that field's DescriptionAttribute. A value with no
	/// named member (such as a KeyCode cast to an enum lacking it) gets a null name and so returns
	/// null, as does a member without the attribute; GetKeyNameByJvkey relies on that null to fall
	/// through.
	/// </summary>
	public static string GetDescription(this Enum value)
	{
		Type type = value.GetType();
		string name = Enum.GetName(type, value);
		if (name != null)
		{
			System.Reflection.FieldInfo field = type.GetField(name);
			if (field != null)
			{
				System.ComponentModel.DescriptionAttribute descriptionAttribute = System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;
				if (descriptionAttribute != null)
				{
					return descriptionAttribute.Description;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Compares integers, so a KeyCode passes when its value appears in AvailableKeyCodes: 113
	/// passes as Q, Tab (9) fails.
	/// </summary>
	public static bool CheckAvailableKeys(KeyCode keyCode)
	{
		AvailableKeyCodes[] availableKeys = (AvailableKeyCodes[])Enum.GetValues(typeof(AvailableKeyCodes));
		for (int i = 0; i < availableKeys.Length; i++)
		{
			if ((int)keyCode == (int)availableKeys[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Replaces only the first bracketed token; ParseHotKey calls it again for the rest.
	/// </summary>
	private static string DoParse(string inputText, bool andHighlight, int fontSize)
	{
		string result = "";
		if (inputText.Contains("#key"))
		{
			// These are the first '[' and first ']' anywhere in the text, and the key name starts
			// six characters past '['. Example: "Press [#key:JUMP] now" gives open 6, close 16,
			// start 12, length 16 - 6 - 6 = 4, so hotKey is "JUMP".
			int openIndex = inputText.IndexOf('[');
			int closeIndex = inputText.IndexOf(']');
			int keyStart = openIndex + 6;
			int keyLength = closeIndex - openIndex - 6;
			string hotKey = "";
			try
			{
				hotKey = inputText.Substring(keyStart, keyLength);
			}
			catch (Exception ex)
			{
				// A missing or misplaced bracket makes Substring throw; the whole text is dropped
				// and "" returned, which also ends ParseHotKey's loop.
				global::UnityEngine.Debug.LogError("THERE WAS A PROBLEM WITH PARSING THIS HOTKEY - PLEASE CHECK i2: " + ex.Message);
				return "";
			}
			string replacement = "";
			// These names are localization terms under KeybindStrings/, not table lookups, and are
			// checked before the console branch, so they stay text on console too.
			if (hotKey == "LMB" || hotKey == "RMB" || hotKey == "SHIFT" || hotKey == "SPACE_BAR" || hotKey == "ENTER" || hotKey == "TAB" || hotKey == "CTRL" || hotKey == "ESC")
			{
				if (andHighlight)
				{
					replacement = "<color=#FEB005>'" + LocalizationManager.GetTranslation("KeybindStrings/" + hotKey) + "'</color>";
				}
				else
				{
					replacement = "'" + LocalizationManager.GetTranslation("KeybindStrings/" + hotKey) + "'";
				}
			}
			else if (ConsoleInteractionHandler.Instance != null)
			{
				replacement = ParseConsoleButton(hotKey, fontSize);
			}
			else
			{
				try
				{
					// The name is prefixed with "JVK_" to find the action, so "JUMP" would be
					// looked up as "JVK_JUMP". A name with no such member throws into the catch
					// below. An action bound to no key gives empty quotes, since GetKeyNameByJvkey
					// returns "".
					TJVKey jvKey = (TJVKey)Enum.Parse(typeof(TJVKey), "JVK_" + hotKey);
					if (andHighlight)
					{
						replacement = "<color=#FEB005>'" + GetKeyNameByJvkey(jvKey) + "'</color>";
					}
					else
					{
						replacement = " '" + GetKeyNameByJvkey(jvKey) + "'";
					}
				}
				catch
				{
					replacement = "INCORRECT HOT KEY: '" + hotKey + "'";
				}
			}
			// Text before '[', then the replacement, then everything after ']'; in the example
			// above the tail is Substring(17, 21 - 1 - 16) = " now".
			result += inputText.Substring(0, openIndex);
			result += replacement;
			return result + inputText.Substring(closeIndex + 1, inputText.Length - 1 - closeIndex);
		}
		return inputText;
	}

	/// <summary>
	/// Upper-cases the name and maps it to a TextMeshPro sprite tag; some aliases share a sprite,
	/// such as L1_BUTTON and LEFT_BUMPER.
	/// </summary>
	private static string ParseConsoleButton(string hotKey, int fontSize)
	{
		string text = "";
		switch (hotKey.ToUpper())
		{
		case "A_BUTTON":
			return text + "<sprite name=\"ButtonA\">";
		case "B_BUTTON":
			return text + "<sprite name=\"ButtonB\">";
		case "X_BUTTON":
			return text + "<sprite name=\"ButtonX\">";
		case "Y_BUTTON":
			return text + "<sprite name=\"ButtonY\">";
		case "LEFT_TRIGGER":
			return text + "<sprite name=\"TriggerLeft\">";
		case "RIGHT_TRIGGER":
			return text + "<sprite name=\"TriggerRight\">";
		case "LEFT_BUMPER":
		case "L1_BUTTON":
			return text + "<sprite name=\"LeftBumper\">";
		case "RIGHT_BUMPER":
		case "R1_BUTTON":
			return text + "<sprite name=\"RightBumper\">";
		case "RIGHT_STICK":
			return text + "<sprite name=\"RightStickButton\">";
		case "LEFT_STICK":
		case "LEFT STICK":
			return text + "<sprite name=\"LeftStickButton\">";
		case "DPAD":
			return text + "<sprite name=\"DPAD\">";
		case "DPAD_UP":
			return text + "<sprite name=\"DpadUp\">";
		case "DPAD_DOWN":
			return text + "<sprite name=\"DpadDown\">";
		case "L3_BUTTON":
			return text + "<sprite name=\"LeftStickButtonPress\">";
		case "R3_BUTTON":
			return text + "<sprite name=\"RightStickButtonPress\">";
		// An unknown name is logged, and the same message is returned so it appears in the text.
		default:
		{
			string missingButton = "MISSING BUTTON: " + hotKey;
			global::UnityEngine.Debug.LogError(missingButton);
			return missingButton;
		}
		}
	}

	/// <summary>
	/// Null or token-free text comes back unchanged. Otherwise each DoParse call replaces one token
	/// until no "#key" remains, so "[#key:A] and [#key:B]" takes two passes.
	/// </summary>
	public static string ParseHotKey(string inputText, bool andHighlight, int fontsize = 16)
	{
		if (inputText != null && inputText.Contains("#key"))
		{
			string text = inputText;
			while (text.Contains("#key"))
			{
				text = DoParse(text, andHighlight, fontsize);
			}
			return text;
		}
		return inputText;
	}

	/// <summary>
	/// True only on the frame a key from the table goes down (GetKeyDown) and only if that key's
	/// binding lists the action.
	/// </summary>
	public static bool CurrentAction(TJVKey compareJvkey)
	{
		// No action is reported while CommonPersistent.isPublicBeta is set and the issue report UI
		// is open.
		if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
		{
			return false;
		}
		foreach (KeyCode value in Enum.GetValues(typeof(KeyCode)))
		{
			if (!KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds.ContainsKey(value) || !global::UnityEngine.Input.GetKeyDown(value))
			{
				continue;
			}
			for (int i = 0; i < KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[value].action.Length; i++)
			{
				if (KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[value].action[i] == compareJvkey)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Text of the first key whose binding includes the action, as the key tables describe it
	/// (else the key's name); "" when no key is bound to it.
	/// </summary>
	public static string GetKeyNameByJvkey(TJVKey jvKey)
	{
		foreach (System.Collections.Generic.KeyValuePair<KeyCode, KeyBind> keyBind in KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds)
		{
			if (keyBind.Value.action != null && Array.IndexOf(keyBind.Value.action, jvKey) >= 0)
			{
				// A KeyCode not defined in an enum gives null, so the two label tables are tried
				// in turn, with the KeyCode's own name as the last resort.
				return ((AvailableKeyCodes)keyBind.Key).GetDescription()
					?? ((NonRebindableKeyCodes)keyBind.Key).GetDescription()
					?? keyBind.Key.ToString();
			}
		}
		return "";
	}
}
