/*
 * Wraps Unity's legacy Input API for one active gamepad and maps each InputAction value to a
 * platform axis or button name through per-pad name tables. A coroutine started in Start polls the
 * joystick list, takes the first non-empty name, classifies it as an Xbox or PS4 pad, and swaps
 * the active name table and prompt sprites. Each frame, Update decides whether controller or
 * mouse/keyboard is in use, retargets the UI input module, swaps the HUD or cursor, runs deferred
 * pause and settings work, and samples the D-pad. On Xbox pads the triggers come from a bitmask
 * supplied by _gamecontroller, and LateUpdate keeps that frame's mask in buttons0 so the next
 * frame can detect presses and releases. Every static accessor goes through s_instance, so each
 * one depends on Awake having run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour
{
	/// <summary>
	/// Each value indexes the name tables and the sprite arrays, so the order of the values must
	/// match the order of every table. MaxInputActions (21) is the count used for loops and for the
	/// axis arrays.
	/// </summary>
	public enum InputAction : int
	{
		ButtonX = 0,
		ButtonA,
		ButtonB,
		ButtonY,
		TriggerLeft,
		TriggerRight,
		LeftBumper,
		RightBumper,
		LeftStickX,
		LeftStickY,
		RightStickX,
		RightStickY,
		LeftStickButton,
		RightStickButton,
		Start,
		DPadHorizontal,
		DPadVertical,
		Select,
		LeftStickButtonPress,
		RightStickButtonPress,
		DPadNeutral,
		MaxInputActions
	}

	/// <summary>
	/// NONE is set by the polling coroutine when no joystick name is present, and XBOX_PAD is also
	/// the fallback for any unrecognised pad.
	/// </summary>
	public enum pcController : int
	{
		NONE = 0,
		XBOX_PAD,
		PS4_PAD
	}

	/// <summary>
	/// Holds the name of the last detected joystick. The coroutine compares it on every poll to
	/// notice a different pad. It is not cleared on disconnect, so reconnecting the same pad does
	/// not count as a name change.
	/// </summary>
	private string m_controllerName = "";
	/// <summary>
	/// Holds the non-empty joystick count from the previous poll, used only to log when the count
	/// changes.
	/// </summary>
	private int nControllers;
	/// <summary>
	/// Supplies the per-controller buttons bitmask that the Xbox trigger paths read. It is fetched
	/// in Start.
	/// </summary>
	private static myGameController _gamecontroller;
	/// <summary>
	/// Points to the active name table, indexed by InputAction. Awake and the coroutine replace it
	/// whenever the pad type is decided.
	/// </summary>
	private string[] m_controllerNames;
	private Sprite[] m_controllerButtons;
	private bool m_controllerConnected;
	/// <summary>
	/// Stays true after a connection until ControllerRemoved runs, so the disconnect handling fires
	/// once per removal rather than on every poll.
	/// </summary>
	private bool m_HadControllerConnected;
	private static InputManager s_instance = null;

	public float m_controllerCheckTime = 0.25f;
	private WaitForSecondsRealtime m_controllerWait;

	/// <summary>
	/// The D-pad edge threshold used by dPadButtonRight and dPadButtonLeft.
	/// </summary>
	public static float AxisDeadZoneUp   = 0.5f;
	public static float AxisDeadZoneDown = 0.25f;
	public pcController m_pcController = pcController.XBOX_PAD;
	/// <summary>
	/// Holds the pad type last applied to the input module override, so a change of pad forces the
	/// UI submit and cancel names to be rewritten.
	/// </summary>
	private pcController lastController;
	
	/// <summary>
	/// Holds the last non-zero trigger bitmask seen in LateUpdate, which is the previous frame's
	/// state when read during Update.
	/// </summary>
	private static int buttons0 = 0 ;
	
	/// <summary>
	/// Hold current and previous samples per InputAction. Only the two D-pad slots are written, by
	/// UpdateAxisValues.
	/// </summary>
	private static float[]    s_AxisValues, s_lastAxisValues;
	
	/// <summary>
	/// The slot order follows InputAction, so the table length must stay 21. In this table the last
	/// three slots repeat the names of the stick buttons and the horizontal D-pad.
	/// </summary>
	private static readonly string[] s_pcPS4Names = new string[] {
		"PC_PS4_SQUARE_Button",
		"PC_PS4_X_Button",
		"PC_PS4_CIRCLE_Button",
		"PC_PS4_TRIANGLE_Button",
		"PC_PS4_L2_Button",
		"PC_PS4_R2_Button",
		"PC_PS4_L1_Button",
		"PC_PS4_R1_Button",
		"PC_PS4_LS_Horizontal",
		"PC_PS4_LS_Vertical",
		"PC_PS4_RS_Horizontal",
		"PC_PS4_RS_Vertical",
		"PC_PS4_LS_Button",
		"PC_PS4_RS_Button",
		"PC_PS4_OPTIONS_button",
		"PC_PS4_DPAD_LEFT_RIGHT",
		"PC_PS4_DPAD_UP_DOWN",
		"PC_PS4_Trackpad_Button",
		"PC_PS4_LS_Button",
		"PC_PS4_RS_Button",
		"PC_PS4_DPAD_LEFT_RIGHT"
	};
	
	private static readonly string[] s_pcXboxNames = new string[] {
		"XBOX_X_Button",
		"XBOX_A_Button",
		"XBOX_B_Button",
		"XBOX_Y_Button",
		"XBOX_LT_Button",
		"XBOX_RT_Button",
		"XBOX_LB_Button",
		"XBOX_RB_Button",
		
		"XBOX_LS_Horizontal",
		"XBOX_LS_Vertical",
		"XBOX_RS_Horizontal",
		"XBOX_RS_Vertical",
		
		"XBOX_LS_B_Button",
		"XBOX_RS_B_Button",
		
		"XBOX_Start_Button",
		"XBOX_DPAD_Horizontal",
		"XBOX_DPAD_Vertical",
		"XBOX_Back_Button",
		"XBOX_LS_B_Button",
		"XBOX_RS_B_Button",
		"XBOX_DPAD_Horizontal"
	};
		
		/// <summary>
		/// Awake, the polling coroutine and the UI override all select this table for Xbox pads.
		/// For example, ButtonA (index 1) reads the axis named "XBOX_B_Button".
		/// </summary>
		private static readonly string[] s_MACXboxNames = new string[] {
			"XBOX_LB_Button",
			"XBOX_B_Button",
			"XBOX_X_Button",
			"XBOX_RB_Button",
			"JOYSTICK_Axis_3",
			"JOYSTICK_Axis_7",
			"BUTTON7",
			"BUTTON8",

			"XBOX_LS_Horizontal",
			"XBOX_LS_Vertical",
			"JOYSTICK_Axis_3",
			"XBOX_RS_Horizontal", 

			"BUTTON14",
			"BUTTON15",

			"BUTTON12",
			"JOYSTICK_Axis_6", 
			"JOYSTICK_Axis_8",
			"BUTTON16",
			"BUTTON14",
			"BUTTON15",
			"XBOX_DPAD_Horizontal"

	};

		/// <summary>
		/// This is the PS4 counterpart chosen at the same three places. For example, DPadHorizontal
		/// (index 15) falls through GetAxis to "JOYSTICK_Axis_8".
		/// </summary>
		private static readonly string[] s_MACPS4Names = new string[] {
			"BUTTON0",
			"BUTTON1",
			"BUTTON2",
			"BUTTON3",
			"BUTTON6",
			"BUTTON7",
			"BUTTON4",
			"BUTTON5",

			"XBOX_LS_Horizontal",
			"XBOX_LS_Vertical",
			"JOYSTICK_Axis_3",
			"XBOX_RS_Horizontal",

			"BUTTON10",
			"BUTTON11",

			"BUTTON9",
			"JOYSTICK_Axis_8",
			"JOYSTICK_Axis_9",
			"BUTTON13",
			"BUTTON14",
			"BUTTON15",
			"XBOX_DPAD_Horizontal"
		};
		
		/// <summary>
		/// The two Linux tables hold identical names in the same InputAction order.
		/// </summary>
		private static readonly string[] s_LinuxXboxNames = new string[] {
			"XBOX_X_Button",
			"XBOX_A_Button",
			"XBOX_B_Button",
			"XBOX_Y_Button",
			"JOYSTICK_Axis_3",
			"JOYSTICK_Axis_6",
			"XBOX_LB_Button",
			"XBOX_RB_Button",
			
			"XBOX_LS_Horizontal",
			"XBOX_LS_Vertical",
			"XBOX_RS_Horizontal",
			"XBOX_RS_Vertical",
			
			"XBOX_RS_B_Button",
			"BUTTON10",
			
			"XBOX_Start_Button",			
			"JOYSTICK_Axis_7",
			"JOYSTICK_Axis_8",
			"XBOX_Back_Button",
			"XBOX_RS_B_Button",
			"BUTTON10",
			"XBOX_DPAD_Horizontal"
		};
		
		private static readonly string[] s_LinuxPS4Names = new string[] {
			"XBOX_X_Button",
			"XBOX_A_Button",
			"XBOX_B_Button",
			"XBOX_Y_Button",
			"JOYSTICK_Axis_3",
			"JOYSTICK_Axis_6",
			"XBOX_LB_Button",
			"XBOX_RB_Button",
			
			"XBOX_LS_Horizontal",
			"XBOX_LS_Vertical",
			"XBOX_RS_Horizontal",
			"XBOX_RS_Vertical",
			
			"XBOX_RS_B_Button",
			"BUTTON10",
			
			"XBOX_Start_Button",			
			"JOYSTICK_Axis_7",
			"JOYSTICK_Axis_8",
			"XBOX_Back_Button",
			"XBOX_RS_B_Button",
			"BUTTON10",
			"XBOX_DPAD_Horizontal"
		};
		
		private static readonly string[] s_xboxNames = new string[] {
			"XBOX_X_Button",
			"XBOX_A_Button",
			"XBOX_B_Button",
			"XBOX_Y_Button",
			"XBOX_LT_Button",
			"XBOX_RT_Button",
			"XBOX_LB_Button",
			"XBOX_RB_Button",
			
			"XBOX_LS_Horizontal",
			"XBOX_LS_Vertical",
			"XBOX_RS_Horizontal",
			"XBOX_RS_Vertical",
			
			"XBOX_LS_B_Button",
			"XBOX_RS_B_Button",
			
			"XBOX_Start_Button",
			"XBOX_DPAD_Horizontal",
			"XBOX_DPAD_Vertical",
			"XBOX_Back_Button",
			"XBOX_LS_B_Button",
			"XBOX_RS_B_Button",
			"XBOX_DPAD_Horizontal"
		};
		/// <summary>
		/// The trailing index comments give the InputAction slot of each entry.
		/// </summary>
		private static readonly string[] s_PS4Names = new string[] {
			"PS4_SQUARE_Button",	//0
			"PS4_X_Button",			//1
			"PS4_CIRCLE_Button",	//2
			"PS4_TRIANGLE_Button",	//3
			"PS4_L2_Axis",			//4
			"PS4_R2_Axis",			//5
			"PS4_L2_Button",		//6
			"PS4_R2_Button",		//7

			"PS4_LS_Horizontal",	//8
			"PS4_LS_Vertical",		//9
			"PS4_RS_Horizontal",	//10
			"PS4_RS_Vertical",		//11

			"PS4_LS_Button",		//12
			"PS4_RS_Button",		//13

			"PS4_OPTIONS_button",	//14
			"PS4_DPAD_LEFT_RIGHT",	//15
			"PS4_DPAD_UP_DOWN",		//16
			"PS4_Trackpad_Button",	//17
			"PS4_LS_Button",		//18
			"PS4_RS_Button",		//19
			"PS4_DPAD_LEFT_RIGHT"	//20
		};
		private static readonly string[] s_switchNames = new string[] {
			"SWITCH_Y_BUTTON",	//0
			"SWITCH_A_BUTTON",	//1
			"SWITCH_B_BUTTON",	//2
			"SWITCH_X_BUTTON",	//3
			"SWITCH_ZL_BUTTON",	//4
			"SWITCH_ZR_BUTTON",	//5
			"SWITCH_L_BUTTON",	//6
			"SWITCH_R_BUTTON",	//7
			
			"SWITCH_LS_HORIZONTAL",	//8
			"SWITCH_LS_VERTICAL",	//9
			"SWITCH_RS_HORIZONTAL",	//10
			"SWITCH_RS_VERTICAL",	//11
			
			"SWITCH_LS_BUTTON",		//12
			"SWITCH_RS_BUTTON",		//13
			
			"SWITCH_START",			//14
			"SWITCH_DPAD_HORIZONTAL",	//15
			"SWITCH_DPAD_VERTICAL",		//16
			"SWITCH_SELECT",		//17
			"SWITCH_LS_BUTTON",		//18
			"SWITCH_RS_BUTTON",		//19
			"SWITCH_DPAD_HORIZONTAL",	//20
		};
	/// <summary>
	/// These sprite arrays are assigned in the inspector and indexed by InputAction through
	/// GetButtonSprite. The array that matches the pad type is copied into m_controllerButtons.
	/// </summary>
	[SerializeField]
	private Sprite[] s_PS4Buttons;
	[SerializeField]
	private Sprite[] s_XBOXButtons;
	/// <summary>
	/// The setter logs the value and raises onControllerInputTypeSwitched on every assignment.
	/// Update only assigns when the mode actually flips.
	/// </summary>
	public static bool ControllerInUse
	{
		get => s_instance.m_controllerInUse;
		set {
            Debug.Log ("[INPUTMANAGER] Set controller in use: " + (value ? "YES" : "No"));
			s_instance.m_controllerInUse = value;
            if (onControllerInputTypeSwitched != null) {
                InputManager.onControllerInputTypeSwitched();
            }
        }
	}
	private bool m_controllerInUse;
	/// <summary>
	/// Sizes m_ignoreButtonList and bounds ResetIgnoreButtonList. It is a separate value from
	/// InputAction.MaxInputActions.
	/// </summary>
	public const int MAX_INPUT_ACTIONS = 23;

	private bool m_shouldPauseGame;
	private bool m_shouldReloadSettings;

	[SerializeField]
	private Sprite[] s_SwitchButtons;

	/// <summary>
	/// The coroutine calls this when the detected pad name changes. Besides setting both connection
	/// flags, it cancels a pause request left pending by UserHasChanged.
	/// </summary>
	public static void ControllerConnected() 
	{
		Debug.Log("[INPUTMANAGER] --> Controller connected");
		s_instance.m_controllerConnected    = true;
		s_instance.m_HadControllerConnected = true;
		s_instance.m_shouldPauseGame = false;
	}
	public static void ControllerRemoved() 
	{
		Debug.Log("[INPUTMANAGER] --> Controller removed");
		s_instance.m_HadControllerConnected = false;
		s_instance.m_controllerConnected    = false;
	}
	private void UpdateControllerState() {}
	public static bool willPauseGame => s_instance.m_shouldPauseGame;
	/// <summary>
	/// The setting is forwarded only while FEManager.Instance() is null; otherwise the call does
	/// nothing.
	/// </summary>
	public static void PauseGameUpdate(bool aSetting)
	{
		if(FEManager.Instance() != null)
			return;
			
		OriginalGame.PauseGameUpdate(aSetting);
	}
	/// <summary>
	/// Without an FEManager instance the work is deferred: Update later reloads settings and then
	/// requests the in-game menu. With an instance, the settings are reloaded at once.
	/// </summary>
	public static void UserHasChanged()
	{
		if(FEManager.Instance() == null)
		{
			s_instance.m_shouldPauseGame     = true;
			s_instance.m_shouldReloadSettings = true;
		}
		else
		{
			OriginalGame.ReloadUserSettings();
		}
	}
	private bool[] m_ignoreButtonList = new bool[MAX_INPUT_ACTIONS];

	public delegate void OnControllerInputTypeSwitched();
	public static event OnControllerInputTypeSwitched onControllerInputTypeSwitched;

	/// <summary>
	/// Turning runInBackground off stops the game while the window is unfocused. Only the first
	/// instance registers as s_instance, and later ones return before touching any tables.
	/// </summary>
	private void Awake()
	{
		Application.runInBackground = false;
		if(s_instance)
			return;
		s_instance = this;

		Debug.Log("[INPUTMANAGER] MACOSX Controller Map: " + (m_pcController == pcController.PS4_PAD ? "PS4" : "XBOX"));
		// These choices come from the inspector value of m_pcController, which stands until the
		// coroutine's first poll identifies the real pad.
		m_controllerNames   = m_pcController == pcController.PS4_PAD ? s_MACPS4Names : s_MACXboxNames;
		
		m_controllerButtons = m_pcController == pcController.PS4_PAD ? s_PS4Buttons : s_XBOXButtons;
        SpecializationManager.Singleton.InitializeSpecializations();
	}
	void Start()
	{
		nControllers = 0;
		// The wait object is built once here, so the poll interval is fixed from this point on.
		m_controllerWait = new WaitForSecondsRealtime(m_controllerCheckTime);
		// In PublicBeta builds the component is disabled, so Update, LateUpdate and the polling
		// never run and m_controllerConnected stays false. The rest of Start still executes.
		if(CommonPersistent.Instance().m_buildType != CommonPersistent.BuildType.PublicBeta)
			StartCoroutine(delayCheckControllers(0));
		else
			this.enabled = false;

		// Allocated here rather than in Awake. The D-pad queries and UpdateAxisValues must not run
		// before Start.
		s_lastAxisValues = new float[(int)InputManager.InputAction.MaxInputActions];
		s_AxisValues     = new float[(int)InputManager.InputAction.MaxInputActions];
		for(int i=0; i<(int)InputManager.InputAction.MaxInputActions; i++)
		{
			s_AxisValues[i] = s_lastAxisValues[i] = 0.0f;
		}

		_gamecontroller = myGameController.Instance();
	}
	/// <summary>
	/// Copying the current sample into the last slot before reading a new one gives the edge
	/// detection its two frames. For example, samples of 0 then 1 make dPadButtonRight true for
	/// exactly one frame.
	/// </summary>
	void UpdateAxisValues()
	{
		s_lastAxisValues[(int)InputAction.DPadHorizontal] = s_AxisValues[(int)InputAction.DPadHorizontal];
		s_lastAxisValues[(int)InputAction.DPadVertical]   = s_AxisValues[(int)InputAction.DPadVertical];

		s_AxisValues    [(int)InputAction.DPadHorizontal] = GetAxis(InputAction.DPadHorizontal);
		s_AxisValues    [(int)InputAction.DPadVertical]   = GetAxis(InputAction.DPadVertical);
	}
	/// <summary>
	/// One step of the contraCode sequence. IsAxis separates axis steps, which need a deflection
	/// past 0.8 in the IsPositive direction, from button steps.
	/// </summary>
	private struct CheatCodeButton
	{
		public InputAction InputAction;
		public bool IsPositive;
		public bool IsAxis;

		public CheatCodeButton(InputAction aInput, bool isPositive, bool aIsAxis)
		{
			InputAction = aInput;
			IsPositive = isPositive;
			IsAxis = aIsAxis;
		}
	}
	/// <summary>
	/// The expected order is DPadVertical +,+,−,−, then DPadHorizontal −,+,−,+, then ButtonB,
	/// ButtonA and Start.
	/// </summary>
	private List<CheatCodeButton> contraCode = new List<CheatCodeButton> {
		new CheatCodeButton(InputAction.DPadVertical, true, true),
		new CheatCodeButton(InputAction.DPadVertical, true, true),
		new CheatCodeButton(InputAction.DPadVertical, false, true),
		new CheatCodeButton(InputAction.DPadVertical, false, true),
		new CheatCodeButton(InputAction.DPadHorizontal, false, true),
		new CheatCodeButton(InputAction.DPadHorizontal, true, true),
		new CheatCodeButton(InputAction.DPadHorizontal, false, true),
		new CheatCodeButton(InputAction.DPadHorizontal, true, true),
		new CheatCodeButton(InputAction.ButtonB, true, false),
		new CheatCodeButton(InputAction.ButtonA, true, false),
		new CheatCodeButton(InputAction.Start, true, false),

	};
	/// <summary>
	/// This is the ContraCode progress state. progress means the current step's input is held, and
	/// currentTime counts seconds since the last step advanced or the sequence reset.
	/// </summary>
	private int currentCodePos = 0;
	private float currentTime = 0.0f;
	private bool progress = false;

	void Update()
	{
		// Debug builds log every held mapped button, every non-zero mapped axis, raw axes 1 to 28
		// and BUTTON0 to BUTTON20 on each frame. Every name must be defined in the Input Manager
		// settings, because Unity's Input.GetAxis and Input.GetButton throw for unknown names.
		if(Debug.isDebugBuild)
		{
			for(int i=0; i<(int)InputAction.MaxInputActions; i++)
			{
				if(Input.GetButton(s_instance.m_controllerNames[i]))
					Debug.Log("[INPUTMANAGER] Controller Button --> " + i + " --> " + s_instance.m_controllerNames[i]);
				
				float joyValue = Input.GetAxis(s_instance.m_controllerNames[i]);
				if(joyValue != 0.0f)
					Debug.Log("[INPUTMANAGER] Controller axis --> " + i + " --> " + s_instance.m_controllerNames[i] + "  - Value: " + joyValue);
			}
			for(int i=1; i<=28; i++)
			{
				string axisName = "JOYSTICK_Axis_" + i;
				float joyValue = Input.GetAxis(axisName);
				if(joyValue != 0.0f)
					Debug.Log("[INPUTMANAGER] Controller ROW axis --> " + i + " --> " + axisName + "  - Value: " + joyValue);
			}
			if(Input.GetButton("BUTTON0"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON0");
			if(Input.GetButton("BUTTON1"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON1");
			if(Input.GetButton("BUTTON2"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON2");
			if(Input.GetButton("BUTTON3"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON3");
			if(Input.GetButton("BUTTON4"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON4");
			if(Input.GetButton("BUTTON5"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON5");
			if(Input.GetButton("BUTTON6"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON6");
			if(Input.GetButton("BUTTON7"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON7");
			if(Input.GetButton("BUTTON8"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON8");
			if(Input.GetButton("BUTTON9"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON9");
			if(Input.GetButton("BUTTON10"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON10");
			if(Input.GetButton("BUTTON11"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON11");
			if(Input.GetButton("BUTTON12"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON12");
			if(Input.GetButton("BUTTON13"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON13");
			if(Input.GetButton("BUTTON14"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON14");
			if(Input.GetButton("BUTTON15"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON15");
			if(Input.GetButton("BUTTON16"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON16");
			if(Input.GetButton("BUTTON17"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON17");
			if(Input.GetButton("BUTTON18"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON18");
			if(Input.GetButton("BUTTON19"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON19");
			if(Input.GetButton("BUTTON20"))
				Debug.Log("[INPUTMANAGER] Controller BUTTON20");
				
			
		}
		// Controller mode ends on a disconnect, on any mouse movement or click, or on non-zero
		// keyboard "Horizontal" or "Vertical" axes.
		if(m_controllerInUse)
		{		
			if(!isControllerConnected() ||
				Mathf.Abs(Input.GetAxis("Mouse X")) > 0.0f || 
				Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.0f || 
				Input.GetMouseButton(0) ||
				Input.GetMouseButton(1) ||
				Input.GetAxis("Vertical") != 0.0f ||
				Input.GetAxis("Horizontal") != 0.0f)
			{	
				ControllerInUse = false;
			}
		}
		// Controller mode starts on any joystick axis movement or any mapped button held. The
		// prompt sprites are reselected at the same time to match the pad type.
		if(!m_controllerInUse)
		{
			if(Mathf.Abs(Input.GetAxis("Horizontal_Joy")) != 0.0f ||
				Mathf.Abs(Input.GetAxis("Vertical_Joy" )) != 0.0f ||
				InputManager.GetAnyButton())
			{
				ControllerInUse = true;
				m_controllerButtons = m_pcController == InputManager.pcController.PS4_PAD ? s_PS4Buttons : s_XBOXButtons;
			}
		}
		if(UnityEngine.EventSystems.EventSystem.current.currentInputModule != null)
		{
			InputModuleOverride modOverride = InputModuleOverride.s_inputModuleOverride;
			// This rewrites the UI axes to the joystick names when controller mode is active and
			// not yet applied, or whenever the pad type changed since the last rewrite. Submit and
			// cancel come from the MAC tables; for an Xbox pad they are "XBOX_B_Button" and
			// "XBOX_X_Button".
			if(m_controllerInUse && modOverride.verticalAxis != "Vertical_Joy" && m_pcController != pcController.NONE
			 || m_pcController != lastController)
			{
				lastController = m_pcController;
				modOverride.verticalAxis = "Vertical_Joy";
				modOverride.horizontalAxis = "Horizontal_Joy";
				modOverride.submitButton = m_pcController == pcController.XBOX_PAD ? s_MACXboxNames[(int)InputManager.InputAction.ButtonA] : s_MACPS4Names[(int)InputManager.InputAction.ButtonA];
				modOverride.cancelButton = m_pcController == pcController.XBOX_PAD ? s_MACXboxNames[(int)InputManager.InputAction.ButtonB] : s_MACPS4Names[(int)InputManager.InputAction.ButtonB];
			}
			// This runs after the block above, so in mouse/keyboard mode the default names are
			// restored even when a pad-type change just rewrote them.
			if(!m_controllerInUse && modOverride.verticalAxis != "Vertical")
			{
				modOverride.verticalAxis = "Vertical";
				modOverride.horizontalAxis = "Horizontal";
				modOverride.submitButton = "Submit";
				modOverride.cancelButton = "Cancel";
			}
		}
		// A HUD swap or cursor change returns early, which skips pause handling and D-pad sampling
		// for that frame. They resume on the next frame, once the HUD matches.
		if(Globals.g_pJuego != null)
		{
			if(	m_controllerInUse && isControllerConnected() && GameUIManager.GetHudType() == GameUIManager.HudType.DESKTOP)
			{
				GameUIManager.SwitchHUDInstances();
				return;
			}
			else if((!isControllerConnected() || !m_controllerInUse) && GameUIManager.GetHudType() == GameUIManager.HudType.CONSOLE)
			{
				GameUIManager.SwitchHUDInstances();
				return;
			}
		}
		else
		{
			if(m_controllerInUse && GameCursor.ToggleCursor)
			{
				GameUIManager.SetCursorActive(false);
				return;
			}
			else if(!m_controllerInUse && !GameCursor.ToggleCursor)
			{
				GameUIManager.SetCursorActive(true);
				return;
			}
		}
		

		// Deferred work from UserHasChanged is handled one stage per frame. An FEManager instance
		// cancels it; otherwise settings reload first, and the in-game menu is requested once the
		// map accepts input and help is not shown.
		if(m_shouldPauseGame)
		{
			if(FEManager.Instance() != null)
			{
				Debug.Log("[INPUTMANAGER] 1:shouldPauseGame --> FALSE");
				m_shouldPauseGame = false;
				m_shouldReloadSettings = false;
			}
			else if(m_shouldReloadSettings)
			{
				m_shouldReloadSettings = false;
				OriginalGame.ReloadUserSettings();
			}
			else if(MapManager.CanSendInputToGame() && !HUD_Help.isActive)
			{
				Debug.Log("[INPUTMANAGER] 2:shouldPauseGame --> FALSE");
				Globals.g_pGestorAplicacion.PeticionIrAMenuInGame();
				m_shouldPauseGame = false;
			}
		}
		
		// The D-pad is sampled only in connected controller mode, so the stored values keep their
		// last reading while the mouse or keyboard is in use.
		if(m_controllerInUse && isControllerConnected())
			UpdateAxisValues();
	}
	/// <summary>
	/// The first pass runs immediately because Start passes 0. Each later pass waits
	/// m_controllerCheckTime of real time, which ignores Time.timeScale.
	/// </summary>
	IEnumerator delayCheckControllers(float aDelay)
	{
		while(true)
		{
			if(aDelay > 0 )
				yield return m_controllerWait;

			int idx = -1;
			string[] joystickNames = Input.GetJoystickNames();
			int numJoysticks = 0;
			// Empty entries are skipped, so only named joysticks are counted.
			for(int i = 0; i < joystickNames.Length; ++i)
			{
				if(!string.IsNullOrEmpty(joystickNames[i])) ++numJoysticks;
			}
			if(nControllers != numJoysticks)
			{
				Debug.Log("[INPUTMANAGER] Checking controller. Change from " + nControllers + " to " + numJoysticks + " controllers:");
				for(int i = 0; i < joystickNames.Length; ++i)
				{
					if(!string.IsNullOrEmpty(joystickNames[i])) Debug.Log("[INPUTMANAGER] " + i + " --> " + joystickNames[i]);
				}
			}
			nControllers = numJoysticks;
			// The loop stops at the first non-empty entry, so only the lowest-index named joystick
			// is ever used.
			for (int i = 0; idx < 0 && i < joystickNames.Length; i++)
			{
				if(!string.IsNullOrEmpty(joystickNames[i])) idx = i;
			}
			if(idx >= 0)
			{
				// The pad is reclassified only on a new connection or a different name. Polls that
				// see the same pad change nothing.
				if(!m_controllerConnected || m_controllerName != Input.GetJoystickNames()[idx])
				{
					bool haveToUpdateUI = m_controllerName != Input.GetJoystickNames()[idx];
					m_controllerName = Input.GetJoystickNames()[idx];
					
					// Matching is case-insensitive on the substrings "XBOX" and "DUALSHOCK". For
					// example, a name containing "Xbox" maps to XBOX_PAD, and anything unmatched
					// also maps to XBOX_PAD.
					if(m_controllerName.ToUpper().Contains("XBOX"))
					{
						Debug.Log("[INPUTMANAGER] XBOX Controller connected");
						m_pcController = pcController.XBOX_PAD;
						
					}
					else if(m_controllerName.ToUpper().Contains("DUALSHOCK"))
					{
						Debug.Log("[INPUTMANAGER] PS4 Controller connected");
						m_pcController = pcController.PS4_PAD;
					}
					else
					{
						Debug.Log("[INPUTMANAGER] Unknown Controller connected");						
						m_pcController = pcController.XBOX_PAD;
					}

					Debug.Log("[INPUTMANAGER] MACOSX Controller Map: " + (m_pcController == pcController.PS4_PAD ? "PS4" : "XBOX"));
					m_controllerNames   = m_pcController == pcController.PS4_PAD ? s_MACPS4Names : s_MACXboxNames;
					
					
					m_controllerButtons = m_pcController == pcController.PS4_PAD ? s_PS4Buttons : s_XBOXButtons;
					// ControllerConnected runs only when the name differs. Reconnecting the same
					// pad sets the flags directly and leaves any pending pause request in place.
					if(haveToUpdateUI) ControllerConnected();
					if(!m_controllerConnected)  Debug.Log("[INPUTMANAGER] Controller Connected = " + Input.GetJoystickNames()[idx] + "  - Idx: " + idx);
					m_controllerConnected = true;
					m_HadControllerConnected = true;
				}
			}
			else
			{
				// ControllerRemoved runs only when a pad had been connected, and it clears that
				// flag, so repeated empty polls stay silent.
				m_pcController = pcController.NONE;
				if(m_HadControllerConnected)
				{
					ControllerRemoved();
					Debug.Log("[INPUTMANAGER] Controller Disconnected");
				}
			}
			aDelay = m_controllerCheckTime;
		}
	}
	public static InputManager Instance()
	{
		return s_instance;
	}
	/// <summary>
	/// This returns null when the action index is past the end of the assigned sprite array.
	/// </summary>
	public Sprite GetButtonSprite(InputAction button)
	{
		if((int)button >= m_controllerButtons.Length)
			return null;
		return m_controllerButtons[(int)button];
	}
	public static bool isControllerConnected()
	{
		return s_instance.m_controllerConnected;
	}
	public static pcController getControllerTypeConnected()
	{
		return s_instance.m_pcController;
	}
	/// <summary>
	/// The check is true only on the frame the horizontal D-pad crosses above AxisDeadZoneUp. For
	/// example, last 0.2 and now 1.0 gives true, and the next frame, with last 1.0, gives false.
	/// </summary>
	public static bool dPadButtonRight() 
	{
		return s_AxisValues    [(int)InputAction.DPadHorizontal] > AxisDeadZoneUp && s_lastAxisValues[(int)InputAction.DPadHorizontal] < AxisDeadZoneUp;
	}
		
	/// <summary>
	/// This mirrors dPadButtonRight below −AxisDeadZoneUp. For example, last 0 and now −1 gives
	/// true once.
	/// </summary>
	public static bool dPadButtonLeft() 
	{
		return s_AxisValues    [(int)InputAction.DPadHorizontal] < -AxisDeadZoneUp && s_lastAxisValues[(int)InputAction.DPadHorizontal] > -AxisDeadZoneUp;
	}
	public static float GetAxisLast(InputAction aActionName)
	{
		return s_lastAxisValues[(int)aActionName];
	}
	
	/// <summary>
	/// The special cases are tested in order: Xbox triggers, RightStickY, the Xbox D-pad, then the
	/// PS4 vertical D-pad. Anything not handled falls back to the active name table.
	/// </summary>
	public static float GetAxis(InputAction aActionName)
	{
		if(!isControllerConnected())
			return 0f;
		// On an Xbox pad, a trigger reads 1 if bit 6 (left) or bit 7 (right) is set on any
		// controller's bitmask. Otherwise it falls through to the table lookup.
		if(s_instance.m_pcController == pcController.XBOX_PAD)
		{
			if(aActionName == InputAction.TriggerLeft)
			{
				_gamecontroller.getControllers();
				for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
				{
					if(((_gamecontroller.fixed_controllers[ci].buttons >> 6) & 0x01) == 1)
					{
						Debug.Log ("LeftTrigger axis pressed");
						return 1f;
					}

				}
			}
			if(aActionName == InputAction.TriggerRight)
			{
				_gamecontroller.getControllers();
				for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
				{
					if(((_gamecontroller.fixed_controllers[ci].buttons >> 7) & 0x01) == 1)
					{
						Debug.Log ("RightTrigger axis pressed");
						return 1f;
					}
				}
			}
		}
		// This applies to every pad type: the value is the "XBOX_RS_Horizontal" axis negated, so
		// 0.6 becomes −0.6.
		if(aActionName == InputAction.RightStickY) 
		{
			float eje = Input.GetAxis("XBOX_RS_Horizontal");
			if(eje != 0f)
			{
				return -eje;
			}
			else
			{
				return 0f;
			}
		}
		if(s_instance.m_pcController == pcController.XBOX_PAD)
		{
			if(aActionName == InputAction.DPadVertical)
			{
				// The Xbox D-pad is decoded from the pair of axes 5 and 6. Vertical is (1,−1)→1
				// and (−1,1)→−1, while horizontal is (1,1)→1 and (−1,−1)→−1. Because the
				// comparisons are exact, any other pair or any partial value gives 0.
				float tmp0 = Input.GetAxis("JOYSTICK_Axis_5");
				float tmp1 = Input.GetAxis("JOYSTICK_Axis_6");
				if(tmp0 == 1 && tmp1 == -1)
				{
					return 1f;
				}
				else if(tmp0 == -1 && tmp1 == 1)
				{
					return -1f;
				}
				return 0f;
			}
			else if(aActionName == InputAction.DPadHorizontal)
			{
				float tmp0 = Input.GetAxis("JOYSTICK_Axis_5");
				float tmp1 = Input.GetAxis("JOYSTICK_Axis_6");
				if(tmp0 == 1 && tmp1 == 1)
				{
					return 1f;
				}
				else if(tmp0 == -1 && tmp1 == -1)
				{
					return -1f;
				}
				return 0f;
			}
		}
		else
		{
			// On non-Xbox pads the vertical D-pad is raw axis 9 negated. Horizontal still falls
			// through to the table lookup.
			if(aActionName == InputAction.DPadVertical)
			{
				float tmp0 = Input.GetAxis("JOYSTICK_Axis_9");
				if(tmp0 != 0f)
				{
					return -tmp0;
				}
				else
				{
					return 0f;
				}
			}
		}
		return s_instance.GetAxisCore(aActionName);
	}
	/// <summary>
	/// This reads the active table's name for the action directly, with none of the special cases
	/// or the connection check.
	/// </summary>
	float GetAxisCore(InputAction aActionName)
	{
		return Input.GetAxis(m_controllerNames[(int)aActionName]);
	}
	/// <summary>
	/// Every mapped name of the active table is tested with GetButton, including the names used for
	/// axes.
	/// </summary>
	public static bool GetAnyButton()
	{
		if(!isControllerConnected())
			return false;
		for(int i=0; i<(int)InputAction.MaxInputActions; i++)
		{
			if(Input.GetButton(s_instance.m_controllerNames[i]))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Xbox triggers come from the bitmask as in GetAxis. Every other case, and a trigger whose bit
	/// is clear, uses the table name.
	/// </summary>
	public static bool GetButton(InputAction aActionName)
	{
		if(!isControllerConnected())
			return false;
		if(s_instance.m_pcController == pcController.XBOX_PAD)
		{
			if(aActionName == InputAction.TriggerLeft)
			{
				_gamecontroller.getControllers();
				for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
				{
					if(((_gamecontroller.fixed_controllers[ci].buttons >> 6) & 0x01) == 1)
					{
						Debug.Log ("LeftTrigger pressed");
						return true;
					}
				}
			}
			if(aActionName == InputAction.TriggerRight)
			{
				_gamecontroller.getControllers();
				for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
				{
					if(((_gamecontroller.fixed_controllers[ci].buttons >> 7) & 0x01) == 1)
					{
						Debug.Log ("RightTrigger pressed");
						return true;
					}
				}
			}
		}
		if(Input.GetButton(s_instance.m_controllerNames[(int)aActionName]))
			return true;
		return false;
	}
	
	/// <summary>
	/// A press is ignored while the action is marked by IgnoreButtonUntilReleased.
	/// </summary>
	public static bool GetButtonDown(InputAction aActionName)
	{
		if(!isControllerConnected())
			return false;
		if(s_instance.m_ignoreButtonList[(int)aActionName])
			return false;

		if(s_instance.m_pcController == pcController.XBOX_PAD)
		{
			if(aActionName == InputAction.TriggerLeft)
			{
				_gamecontroller.getControllers();
				for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
				{
					// This is an Xbox trigger press edge: the bit is set now and buttons0 from the
					// previous frame is 0. Any bit held last frame, even a different one,
					// suppresses the press.
					if(((_gamecontroller.fixed_controllers[ci].buttons >> 6) & 0x01) == 1 && buttons0 == 0)
					{
						Debug.Log ("LeftTrigger Down");
						return true;
					}
				}
			}
			if(aActionName == InputAction.TriggerRight)
			{
				_gamecontroller.getControllers();
				for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
				{
					if(((_gamecontroller.fixed_controllers[ci].buttons >> 7) & 0x01) == 1 && buttons0 == 0)
					{
						Debug.Log ("RightTrigger Down");
						return true;
					}
				}
			}
		}
		if(Input.GetButtonDown(s_instance.m_controllerNames[(int)aActionName]))
			return true;
		return false;
	}
	
	/// <summary>
	/// Ignored actions return false here as well, which matches GetButtonDown.
	/// </summary>
	public static bool GetButtonUp(InputAction aActionName)
	{
		if(!isControllerConnected())
			return false;
		if(s_instance.m_ignoreButtonList[(int)aActionName])
			return false;
		if(s_instance.m_pcController == pcController.XBOX_PAD)
		{
			if(aActionName == InputAction.TriggerLeft)
			{
				_gamecontroller.getControllers();
				for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
				{
					myController tmpJO = _gamecontroller.fixed_controllers[ci];
					// This is an Xbox trigger release edge. For example, buttons0 of 0x40 (bit 6)
					// last frame and an all-zero bitmask now reports a left trigger release.
					if(((buttons0 >> 6) & 0x01) == 1 && tmpJO.buttons == 0)
					{
						Debug.Log ("LeftTrigger Up");
						return true;
					}
				}
			}
			if(aActionName == InputAction.TriggerRight)
			{
				if(s_instance.m_pcController == pcController.XBOX_PAD)
				{	
					_gamecontroller.getControllers();
					for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
					{
						myController tmpJO = _gamecontroller.fixed_controllers[ci];

						if(((buttons0 >> 7) & 0x01) == 1 && tmpJO.buttons == 0)
						{
							Debug.Log ("RightTrigger Up");
							return true;
						}
					}
				}
			}
		}
		if(Input.GetButtonUp(s_instance.m_controllerNames[(int)aActionName]))
			return true;
		return false;
	}
	
	/// <summary>
	/// ButtonBack, ButtonAdvance and ButtonOption report nothing in mouse/keyboard mode, and in
	/// controller mode they are press edges of B, A and Start.
	/// </summary>
	public static bool ButtonBack()
	{
		if(!ControllerInUse)
			return false;
		return GetButtonDown(InputAction.ButtonB);
	}
	
	public static bool ButtonAdvance()
	{
		if(!ControllerInUse)
			return false;
		return GetButtonDown(InputAction.ButtonA);
	}
	
	public static bool ButtonOption()
	{
		if(!ControllerInUse)
			return false;
		if(GetButtonDown(InputAction.Start))
		{
			return true;
		}
		return false;

	}
	/// <summary>
	/// Each call advances the sequence by at most one step. A step needs the expected input
	/// pressed, which sets progress, and then released, which advances the position. A different
	/// input resets the sequence.
	/// </summary>
	public void ContraCode()
	{
		currentTime += Time.deltaTime;
		// If more than 0.75 s pass without the step advancing, the sequence restarts from the
		// first step.
		if(currentTime > 0.75f)
		{
			progress = false;
			currentCodePos = 0;
			currentTime = 0.0f;
		}
		
		// Actions 0 to 17 are scanned in enum order, and the scan returns at the first branch that
		// fires, so lower-index inputs are examined first.
		for(int i = 0; i < (int)InputAction.LeftStickButtonPress; i++)
		{
			// Axis
			if(i == (int)InputAction.TriggerLeft || i == (int)InputAction.TriggerRight ||
				i == (int)InputAction.LeftStickX || i == (int)InputAction.LeftStickY ||
				i == (int)InputAction.RightStickX || i == (int)InputAction.RightStickY ||
				i == (int)InputAction.DPadHorizontal || i == (int)InputAction.DPadVertical)
			{
				// A reading above 0.8 or below −0.8 counts as pressed. A press on the expected
				// axis in the expected direction sets progress, and a press in that direction on
				// any other scanned axis resets. The step completes when the expected axis reads
				// exactly 0 while progress is set.
				if(GetAxis((InputAction)i) > 0.8 && contraCode[currentCodePos].IsPositive && contraCode[currentCodePos].InputAction == (InputAction)i)
				{
					progress = true;
					return;
				}
				else if(GetAxis((InputAction)i) > 0.8 && contraCode[currentCodePos].IsPositive && contraCode[currentCodePos].InputAction != (InputAction)i)
				{
					Debug.Log((InputAction)i + " reset: " + GetAxis((InputAction)i));
					progress = false;
					currentCodePos = 0;
					currentTime = 0.0f;
					return;
				}
				else if(GetAxis((InputAction)i) < -0.8 && !contraCode[currentCodePos].IsPositive && contraCode[currentCodePos].InputAction == (InputAction)i)
				{
					progress = true;
					return;
				}
				else if(GetAxis((InputAction)i) < -0.8 && !contraCode[currentCodePos].IsPositive && contraCode[currentCodePos].InputAction != (InputAction)i)
				{
					Debug.Log((InputAction)i + " reset: " + GetAxis((InputAction)i));
					progress = false;
					currentCodePos = 0;
					currentTime = 0.0f;
					return;
				}
				else if(GetAxis((InputAction)i) == 0 && contraCode[currentCodePos].InputAction == (InputAction)i && progress)
				{
					// After the last of the 11 steps completes, TriggerCheat runs with an empty
					// action.
					if(currentCodePos + 1 == contraCode.Count)
					{
						TriggerCheat(()=>{
						});
						return;
					}
					else
					{
						currentCodePos++;
						progress = false;
						currentTime = 0.0f;
					}
				}
			}
			// Button
			if(i != (int)InputAction.TriggerLeft && i != (int)InputAction.TriggerRight &&
				i != (int)InputAction.LeftStickX && i != (int)InputAction.LeftStickY &&
				i != (int)InputAction.RightStickX && i != (int)InputAction.RightStickY &&
				i != (int)InputAction.DPadHorizontal && i != (int)InputAction.DPadVertical)
			{
				// Button steps follow the same pattern as axis steps: down on the expected button
				// sets progress, down on any other scanned button resets, and up on the expected
				// button completes the step.
				if(GetButtonDown((InputAction)i) && contraCode[currentCodePos].InputAction == (InputAction)i)
				{
					progress = true;
					return;
				}
				else if(GetButtonDown((InputAction)i) && contraCode[currentCodePos].InputAction != (InputAction)i)
				{
					Debug.Log((InputAction)i + " reset");
					progress = false;
					currentCodePos = 0;
					currentTime = 0.0f;
					return;
				}
				else if(GetButtonUp((InputAction)i) && contraCode[currentCodePos].InputAction == (InputAction)i && progress)
				{
					if(currentCodePos + 1 == contraCode.Count)
					{
						TriggerCheat(()=>{
						});
						return;
					}
					else
					{
						currentCodePos++;
						progress = false;
						currentTime = 0.0f;
					}
				}
			}
		}
	}

	/// <summary>
	/// This plays the "VOZALARM" clip loaded from Resources, then invokes the given action.
	/// </summary>
	private void TriggerCheat(UnityEngine.Events.UnityAction action)
	{
		LeanAudio.play(Resources.Load<AudioClip>("VOZALARM"));

		action();
	}

	/// <summary>
	/// The guard keeps each action in m_waitReleaseList at most once. LateUpdate clears the flag on
	/// the frame the button's GetButtonUp fires.
	/// </summary>
	public static void IgnoreButtonUntilReleased(InputAction aActionName)
	{
		if(!s_instance.m_ignoreButtonList[(int)aActionName])
		{
			s_instance.m_ignoreButtonList[(int)aActionName] = true;	
			s_instance.m_waitReleaseList.Add(aActionName);
		}
	}
	
	/// <summary>
	/// Only buttons that went down this frame are marked; buttons that were already held stay
	/// active.
	/// </summary>
	public static void IgnoreAllButtonsUntilReleased()
	{
		int tos = s_instance.m_controllerNames.Length;
		for(int i = 0; i < tos; ++i)
		{
			if(Input.GetButtonDown(s_instance.m_controllerNames[i]))
			{	
				IgnoreButtonUntilReleased((InputAction)i);
			}
		}
	}
	
	/// <summary>
	/// This clears every flag but leaves m_waitReleaseList untouched, so LateUpdate still removes
	/// those entries when each button is released.
	/// </summary>
	void ResetIgnoreButtonList()
	{
		for(int i = 0; i < MAX_INPUT_ACTIONS; ++i)
		{
			m_ignoreButtonList[i] = false;
		}
		
	}		
		
	List<InputAction> m_waitReleaseList = new List<InputAction>();
	
	/// <summary>
	/// This runs after every Update, so buttons0 holds this frame's bitmask when the next frame's
	/// trigger edge checks read it.
	/// </summary>
	void LateUpdate ()
	{
		buttons0 = 0 ;
		
		// With several controllers, the last one with a non-zero bitmask wins.
		_gamecontroller.getControllers();
		for (int ci = 0; ci < _gamecontroller.num_controllers; ci++) 
		{
			myController tmpJO = _gamecontroller.fixed_controllers[ci];
			if(tmpJO.buttons != 0)
			{
				
				buttons0 = tmpJO.buttons;
				
			}
		}
		
		// The index advances only when nothing is removed, because RemoveAt shifts the next entry
		// into the current slot.
		int i = 0;
		while(i < m_waitReleaseList.Count)
		{
			int button = (int)m_waitReleaseList[i];
			if(Input.GetButtonUp(m_controllerNames[button]))
			{
				m_ignoreButtonList[button] = false;
				m_waitReleaseList.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
	}

	private void callControllerApplet()
	{
	}
}
