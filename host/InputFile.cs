// The start's input: the player's keys, clicks, pad and taps, read from the file named by --input
// (one event a line, "<frame> <device> ...", frames counted from 1; see README, "Start"). It stands
// in for the devices, and for the UI raycast that finds the object a click lands on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Program
{
	// The pad that pad lines press: plugged in from the first frame, as the engine and the pad reader report it.
	const string PadName = "Xbox Controller";

	[DllImport("TestPlugin")]
	static extern void _SetControllers(string payload);

	// The buttons that the pad reader reports pressed.
	static int padButtons;

	static void PadReader(int button, bool down)
	{
		padButtons = down ? padButtons | button : padButtons & ~button;
		_SetControllers("<CONTROLLER=0><NAME=" + PadName + "><BUTTONS=" + padButtons + ">");
	}

	// The first scene's input objects: InputManager, and the cursor that it shows and hides.
	public static void InputObjects()
	{
		new GameObject("InputManager").AddComponent<InputManager>();
		GameObject cursor = new GameObject("GameCursor");
		cursor.SetActive(false);
		GameCursor gameCursor = cursor.AddComponent<GameCursor>();
		gameCursor.m_uiCursor = new GameCursor.BitmapLookup();
		gameCursor.m_bitmaps = new GameCursor.BitmapLookup[0];
		cursor.SetActive(true);
	}

	// Runs the frames, each with its events, then closes the game as the engine does on quitting.
	public static void Run(int frames, string inputFile)
	{
		var actions = new List<(int frame, int order, Action action)>();
		if (inputFile != null)
			foreach (string line in File.ReadAllLines(inputFile))
			{
				string[] e = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
				if (e.Length == 3)
					InputEvent(int.Parse(e[0]), e[1], e[2], actions);
			}
		// A stable sort: the events of one frame and order run in the file's order.
		actions = actions.OrderBy(a => a.frame).ThenBy(a => a.order).ToList();
		int next = 0;
		// Application.Quit ends the start as it ends the program, after that frame.
		bool quit = false;
		Application.quitting += () => quit = true;
		for (int frame = 1; frame <= frames && !quit; frame++)
		{
			for (; next < actions.Count && actions[next].frame <= frame; next++)
				actions[next].action();
			EngineLoop.RunFrames(1);
			if (quit)
				Debug.Log("[START] The game quit at frame " + frame);
		}
		EngineLoop.Quit();
	}

	static void Show(string token)
	{
		int root = token.IndexOf('/');
		if (root > 0)
		{
			// Hidden also where the object is not loaded; a shown text says what it reads.
			Transform shown = GameObject.Find(token.Substring(0, root))?.transform.Find(token.Substring(root + 1));
			string text = shown == null ? null : shown.GetComponent<UnityEngine.UI.Text>()?.text ?? shown.GetComponent<TMPro.TMP_Text>()?.text;
			UnityEngine.UI.Slider slider = shown != null ? shown.GetComponent<UnityEngine.UI.Slider>() : null;
			Debug.Log("[SHOW] " + token + (shown != null && shown.gameObject.activeInHierarchy ? " shown" + (text != null ? " \"" + text.Replace("\n", "|") + "\"" : "")
				+ (slider != null ? " at " + slider.value : "") : " hidden"));
			return;
		}
		if (token == "VISOR")
		{
			// The view the player looks through: the map point at its top left corner (its scroll).
			TVector2 offset = default(TVector2);
			Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().GetOffset(ref offset);
			TVector3 centre = default(TVector3);
			Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().GetVisorMundo().GetCentroEnMundo(ref centre);
			Debug.Log("[SHOW] VISOR at " + (int)offset.x + " " + (int)offset.y + " centre " + Mathf.RoundToInt(centre.x) + " " + Mathf.RoundToInt(centre.y));
			return;
		}
		// The minimap's box of what the screen shows: its corners on the map.
		if (token == "MINIMAP")
		{
			RectTransform box = MiniMap.Instance.boxSelect.rectTransform;
			Debug.Log("[SHOW] MINIMAP box " + box.offsetMin.x.ToString("F1") + " " + box.offsetMin.y.ToString("F1") + " " + box.offsetMax.x.ToString("F1") + " " + box.offsetMax.y.ToString("F1"));
			return;
		}
		// The cursor the player sees at the pointer: its graphic, the action a click there gives.
		if (token == "CURSOR")
		{
			Debug.Log("[SHOW] CURSOR " + Globals.g_pJuego.GetSupraInterfaz().GetCursorGrafico());
			return;
		}
		// What the player hears: the listener's volume.
		if (token == "AudioListener")
		{
			Debug.Log("[SHOW] AudioListener volume " + AudioListener.volume);
			return;
		}
		CBicho bicho = Globals.g_pMundo?.GetBichoPorToken(token);
		if (bicho == null)
		{
			Debug.Log("[SHOW] " + token + ": no character has it");
			return;
		}
		TVector3 pos = bicho.GetPos();
		Debug.Log("[SHOW] " + token + " at " + (int)pos.x + " " + (int)pos.y + " " + (int)pos.z + " life " + bicho.GetVidaActual()
			+ (bicho.EstaAtontado() ? " stunned" : "") + (bicho.EstaAmordazado() ? " gagged" : "")
			+ (bicho.GetInfoAliado()?.pBichoAlQueEstaPegado != null ? " stuck to " + bicho.GetInfoAliado().pBichoAlQueEstaPegado.GetToken() : ""));
	}

	// One line's event: what it sets at its frame (order 1) and what it lets go of the next (order 0).
	static void InputEvent(int frame, string device, string what, List<(int, int, Action)> actions)
	{
		string[] a = what.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (device)
		{
			case "key":
				// Held for a number of frames (one if not given).
				KeyCode key = Enum.Parse<KeyCode>(a[0], true);
				actions.Add((frame, 1, () => Input.SetKey(key, true)));
				actions.Add((frame + (a.Length > 1 ? int.Parse(a[1]) : 1), 0, () => Input.SetKey(key, false)));
				break;
			case "click":
			case "rightclick":
				// The pointer rests on the object from the frame before, as a player's does before the press.
				int uiButton = device == "rightclick" ? 1 : 0;
				actions.Add((frame - 1, 1, () => EventSystem.pointerOver = GameObject.Find(what)));
				actions.Add((frame, 1, () => { EventSystem.pointerOver = GameObject.Find(what); Input.SetMouseButton(uiButton, true); }));
				actions.Add((frame + 1, 0, () => Input.SetMouseButton(uiButton, false)));
				break;
			case "mouse":
				// Over nothing of the UI, or over the object named after the button.
				a = what.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
				var at = new Vector3(float.Parse(a[0]), float.Parse(a[1]), 0f);
				actions.Add((frame, 1, () => { EventSystem.pointerOver = a.Length > 3 ? GameObject.Find(a[3]) : null; Input.mousePosition = at; }));
				if (a.Length > 2)
				{
					int button = a[2] == "right" ? 1 : 0;
					actions.Add((frame, 1, () => Input.SetMouseButton(button, true)));
					actions.Add((frame + 1, 0, () => Input.SetMouseButton(button, false)));
				}
				break;
			case "touch":
				var tap = new Vector2(float.Parse(a[0]), float.Parse(a[1]));
				actions.Add((frame, 1, () => { EventSystem.pointerOver = null; Input.SetTouches(new Touch { position = tap, phase = TouchPhase.Began }); }));
				actions.Add((frame + 1, 0, () => Input.SetTouches(new Touch { position = tap, phase = TouchPhase.Ended })));
				actions.Add((frame + 2, 0, () => Input.SetTouches()));
				break;
			case "pad":
				// A button of the pad as the game's input settings name it, or an axis pushed to its end (name+ or name-),
				// held for a number of frames (one if not given).
				string name = a[0].TrimEnd('+', '-');
				float value = a[0].EndsWith("-") ? -1f : 1f;
				int held = a.Length > 1 ? int.Parse(a[1]) : 1;
				actions.Add((0, 0, () => { Input.SetJoystickNames(PadName); PadReader(0, false); }));
				if (name == "LT")
				{
					// The left trigger as the pad reader reports it (bit 6 of its buttons), where the game reads an Xbox
					// pad's: its axis in the game's input settings, JOYSTICK_Axis_3, is the right stick's too.
					actions.Add((frame, 1, () => PadReader(1 << 6, true)));
					actions.Add((frame + held, 0, () => PadReader(1 << 6, false)));
				}
				else if (name.Length < a[0].Length)
				{
					actions.Add((frame, 1, () => Input.SetAxis(name, value)));
					actions.Add((frame + held, 0, () => Input.SetAxis(name, 0f)));
				}
				else
				{
					actions.Add((frame, 1, () => Input.SetButton(name, true)));
					actions.Add((frame + held, 0, () => Input.SetButton(name, false)));
				}
				break;
			case "show":
				// What the player sees of a character of the world (its token): where it stands, its
				// life, whether it lies stunned or gagged, the one it is stuck to; or of a scene object (its path): whether it is shown, and its text.
				actions.Add((frame, 1, () => Show(what)));
				break;
			default:
				throw new InvalidDataException("input file: unknown device '" + device + "' at frame " + frame);
		}
	}
}
