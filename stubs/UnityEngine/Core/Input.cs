// Stand-in for UnityEngine (engine core): Input, whose device state the start and tests set; named
// inputs as the engine's default input settings map keys and the mouse.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly HashSet<string> s_ButtonHeld = new HashSet<string>(), s_ButtonDown = new HashSet<string>(), s_ButtonUp = new HashSet<string>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static readonly List<Touch> s_Touches = new List<Touch>();
		internal static readonly List<Event> s_Events = new List<Event>();
		// The pointer rests mid-screen until the mouse moves it (not at a screen edge, where the game scrolls the view).
		static Vector3 s_MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		static Vector2 s_MouseDelta;
		// The engine's default input settings: the keys of each button that src/ names.
		static readonly KeyCode[] s_Submit = { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 };
		static readonly KeyCode[] s_Cancel = { KeyCode.Escape, KeyCode.JoystickButton1 };

		// Device state, set by the start or by tests. Pressed/released flags last until the end of the frame.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) { if (s_Held.Add(key)) s_Down.Add(key); else return; }
			else if (s_Held.Remove(key)) s_Up.Add(key);
			else return;
			// A keyboard key is also an event for OnGUI.
			if (key < KeyCode.Mouse0)
				s_Events.Add(new Event { type = down ? EventType.KeyDown : EventType.KeyUp, keyCode = key, mousePosition = new Vector2(s_MousePosition.x, Screen.height - s_MousePosition.y) });
		}
		public static void SetButton(string buttonName, bool down)
		{
			if (down) { if (s_ButtonHeld.Add(buttonName)) s_ButtonDown.Add(buttonName); }
			else if (s_ButtonHeld.Remove(buttonName)) s_ButtonUp.Add(buttonName);
		}
		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
		// The engine mirrors the first touch into the mouse (simulateMouseWithTouches, on by default):
		// the pointer goes where it lands, and the left button is held until it ends.
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches.Clear();
			if (touches != null) s_Touches.AddRange(touches);
			if (s_Touches.Count == 0) return;
			mousePosition = s_Touches[0].position;
			SetMouseButton(0, s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled);
		}
		public static void SetJoystickNames(params string[] names) { s_JoystickNames = names ?? new string[0]; }
		internal static void EndFrame()
		{
			s_Down.Clear(); s_Up.Clear(); s_ButtonDown.Clear(); s_ButtonUp.Clear();
			mouseScrollDelta = Vector2.zero;
			s_MouseDelta = Vector2.zero;
			s_Events.Clear();
			inputString = "";
		}

		public static bool GetKey(KeyCode key) => s_Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
		public static bool GetKey(string name) => s_Held.Contains(KeyFromName(name));
		public static bool GetKeyUp(string name) => s_Up.Contains(KeyFromName(name));
		public static bool GetButton(string buttonName) => s_ButtonHeld.Contains(buttonName) || Array.Exists(ButtonKeys(buttonName), GetKey);
		public static bool GetButtonDown(string buttonName) => s_ButtonDown.Contains(buttonName) || Array.Exists(ButtonKeys(buttonName), GetKeyDown);
		public static bool GetButtonUp(string buttonName) => s_ButtonUp.Contains(buttonName) || Array.Exists(ButtonKeys(buttonName), GetKeyUp);
		static KeyCode[] ButtonKeys(string buttonName) => buttonName == "Submit" ? s_Submit : buttonName == "Cancel" ? s_Cancel : Array.Empty<KeyCode>();
		// The default settings' axes read keys (arrows and WASD) and the mouse (0.1 a pixel, or a wheel step); the others are set.
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
				case "Mouse X": return s_MouseDelta.x * 0.1f;
				case "Mouse Y": return s_MouseDelta.y * 0.1f;
				case "Mouse ScrollWheel": return mouseScrollDelta.y * 0.1f;
			}
			return s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
		}
		static float Keys(KeyCode key, KeyCode altKey) => GetKey(key) || GetKey(altKey) ? 1f : 0f;
		public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		public static Vector3 mousePosition { get => s_MousePosition; set { s_MouseDelta += (Vector2)(value - s_MousePosition); s_MousePosition = value; } }
		public static Vector2 mouseScrollDelta { get; set; }
		public static bool mousePresent { get; set; } = true;
		public static string inputString { get; set; } = "";
		public static int touchCount => s_Touches.Count;
		public static Touch GetTouch(int index) => s_Touches[index];
		static string[] s_JoystickNames = new string[0];
		public static string[] GetJoystickNames() => (string[])s_JoystickNames.Clone();

		// The engine's key names: "a", "1", "left shift", "space", "up", "[1]", "f1", "mouse 0", "joystick button 0" ...
		static KeyCode KeyFromName(string name)
		{
			string n = (name ?? "").Trim().ToLowerInvariant();
			if (n.Length == 1)
			{
				char c = n[0];
				if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
				if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
				return (KeyCode)c;
			}
			if (n.Length == 3 && n[0] == '[' && n[2] == ']')
			{
				char c = n[1];
				if (c >= '0' && c <= '9') return KeyCode.Keypad0 + (c - '0');
				switch (c) { case '.': return KeyCode.KeypadPeriod; case '/': return KeyCode.KeypadDivide; case '*': return KeyCode.KeypadMultiply; case '-': return KeyCode.KeypadMinus; case '+': return KeyCode.KeypadPlus; case '=': return KeyCode.KeypadEquals; }
			}
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left cmd": return KeyCode.LeftCommand;
				case "right cmd": return KeyCode.RightCommand;
				case "numlock": return KeyCode.Numlock;
				case "caps lock": return KeyCode.CapsLock;
				case "scroll lock": return KeyCode.ScrollLock;
				case "alt gr": return KeyCode.AltGr;
			}
			if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb)) return KeyCode.Mouse0 + mb;
			if (n.StartsWith("joystick button ") && int.TryParse(n.Substring(16), out int jb)) return KeyCode.JoystickButton0 + jb;
			if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
