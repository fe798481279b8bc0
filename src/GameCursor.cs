using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class GameCursor : MonoBehaviour {

	[System.Serializable] public class BitmapLookup
	{
		public string m_spanishName;
		public Texture2D m_bitmap;
		public Vector2 m_cursorOffset = Vector2.zero;
	}

	public enum CursorMode
	{
		Default, //the default cursor based on our current state
		InventoryExchange, //cursor when entering exchange mode in inventory
		InventoryExamine, //cursor when entering examine mode in inventory
		InventoryExamineDisabled, //cursor when entering disabled examine mode in inventory
		InventoryUse, //cursor when entering use mode in inventory
		InventoryUseDisabled, //cursor when entering disabled use mode in inventory
	}

	public BitmapLookup m_uiCursor; //the one used by all ui elements (we don't necessarily need a dictionary since there is only one possible value ... we still need the structure to have access to the offsets, however)
	public BitmapLookup[] m_bitmaps; //use in values of the dictionary
	public Vector2 consoleOffset; //offset used with console cursor
	[Range(0.0f, 1.0f)] public float m_relativeSize = 0.06f; //size of the cursor relative to the screen's height ... e.g. 0.1 means each cursor will be 10% of the screen's height in size
	
	private static GameCursor s_instance = null; //the local instance
	
	private Dictionary<string, BitmapLookup> m_cursorDictionary; //maps from name in spanish to its entry to the bitmaps
	private CursorMode m_uiCursorMode; //cursor mode enabled by ui code
	private Vector2 m_size = new Vector2(16, 16); //the rendered size of the cursor ... (16x16 is just a temp fallback
	private Vector2 m_offset = Vector2.zero; //the actual offset used in the current frame
	private bool m_isMousePresent; //whether Input says we have a mouse or not
	private int m_isHiddenCount; //number of times an attempt to hide the cursor occurred but it shouldn't (makes sure we don't unhide too soon)
	private float m_screenHeight; //internally stored screen height
	public static bool ToggleCursor = true;
	private Texture2D m_texture = null;

	//sniper mode
	public GameObject sniperDistortPrefab;
	private GameObject sniperLens;
	
	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
			DontDestroyOnLoad(this);
			s_instance.m_isMousePresent = Input.mousePresent;
			InitCursors();
			Cursor.visible = false;

			//make sure we use a cool arrow ^^
			SetCursor(GetLookup("Flecha"));
		}
		else if (s_instance != this)
		{
			Cursor.visible = false;
			Destroy(this);
		}
	}

	public static Texture2D CurrentCursorTexture;

	public static Texture2D GetCursorTexture (string aBitmapName)
	{
		BitmapLookup lookup = GetCursorLookup (aBitmapName);
		if (lookup == null) {
			return null;
		}
		return lookup.m_bitmap;
	}
	
	public static BitmapLookup GetCursorLookup (string aBitmapName)
	{
		if (!string.IsNullOrEmpty (aBitmapName) && s_instance) {
			return s_instance.GetLookup (aBitmapName);
		}
		return null;
	}
	
	//create cursor dictionary
	private void InitCursors ()
	{
		m_cursorDictionary = new Dictionary<string, BitmapLookup>();
		for (int i = 0; i < m_bitmaps.Length; ++i)
		{
			Texture2D tex = m_bitmaps[i].m_bitmap;
			if (m_cursorDictionary.ContainsKey(m_bitmaps[i].m_spanishName))
			{
				Debug.LogWarning("CURSOR: Ignoring duplicate setting for " + m_bitmaps[i].m_spanishName + " of " + (tex != null ? tex.name : "null"));
			}
			else
			{
				m_cursorDictionary[m_bitmaps[i].m_spanishName] = m_bitmaps[i];
				if (tex == null)
				{
#if UNITY_EDITOR
					Debug.LogWarning("CURSOR: Texture was not defined for key " + m_bitmaps[i].m_spanishName);
#endif
				}
			}
		}
	}
	
	//get the lookup by name ONLY if known
	private BitmapLookup GetLookup (string aBitmapName)
	{
		BitmapLookup lookup = GetUiCursorBitmapLookup ();
		if (lookup == null && !m_cursorDictionary.TryGetValue (aBitmapName, out lookup)) {
			lookup = null;
		}
		return lookup;
	}

	public static void SetUiCursorMode (CursorMode aCursorMode)
	{
		if (s_instance != null && s_instance.m_uiCursorMode != aCursorMode) {
			s_instance._SetUiCursorMode (aCursorMode);
		}
	}

	public void _SetUiCursorMode (CursorMode aCursorMode)
	{
		m_uiCursorMode = aCursorMode;
	}

	private BitmapLookup GetUiCursorBitmapLookup ()
	{
		//mmm this is a hack to get the arrow in normal states and not in the hud...
		if (Globals.g_pGestorAplicacion==null || Globals.g_pGestorAplicacion.GetTipoModoActivo()!=CGestorAplicacion.TModo.MODO_JUEGO ||
			UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
			switch (m_uiCursorMode) {
			case CursorMode.InventoryExchange:
				return GetAnimatedCursor (CCursoresGraficos.InfoCursorIntercambiar);
			case CursorMode.InventoryExamine:
				return GetAnimatedCursor (CCursoresGraficos.InfoCursorExaminar);
			case CursorMode.InventoryExamineDisabled:
				return GetAnimatedCursor (CCursoresGraficos.InfoCursorNExaminar);
			case CursorMode.InventoryUse:
				return GetAnimatedCursor (CCursoresGraficos.InfoCursorUsar);
			case CursorMode.InventoryUseDisabled:
				return GetAnimatedCursor (CCursoresGraficos.InfoCursorNUsarEnInventario);
			default:
				return m_uiCursor;
			}
		}
		//else, all cursors are disabled
		return null;
	}

	private BitmapLookup GetAnimatedCursor (CCursoresGraficos.CInfoFrame[] aCursorAnimation)
	{
		int frame = (int)(Globals.g_pGestorAplicacion.m_cpuMillisecondTimer / 40);
		frame %= aCursorAnimation.Length;
		BitmapLookup lookup;
		if (!m_cursorDictionary.TryGetValue (aCursorAnimation[frame].m_szBitmap, out lookup)) {
			lookup = null;
		}
		return lookup;
	}
	
	private void OnGUI ()
	{
		//graphics rendering time!
		if (Event.current.type == EventType.Repaint &&
			m_texture != null &&
			m_isHiddenCount == 0 &&
			m_isMousePresent && !PipRenderTarget.isLocked)
		{
			//cache cursor size (only update when screen height changes...
			float height = Screen.currentResolution.height;
			if (m_screenHeight != height)
			{
				m_screenHeight = height;
				height *= m_relativeSize;
				m_size = new Vector2(height, height);
			}
			
			if (ConsoleInteractionHandler.Instance != null)
			{
				Cursor.lockState = CursorLockMode.Locked;
			}
			else
			{
				Cursor.lockState = CursorLockMode.Confined;

			}

			Vector3 cursorPos = new Vector3(Event.current.mousePosition.x, Event.current.mousePosition.y, 0);
			Rect rect = new Rect(cursorPos.x - m_size.x * m_offset.x, cursorPos.y - m_size.y * m_offset.y, m_size.x, m_size.y);
            rect.size = m_size;
			bool sniperMode = m_texture.name == "SniperAim" || m_texture.name == "SniperAimBlocked";

	bool sniperInSelect = m_texture.name == "SniperAimBlocked"; //sniper is on select state in console mode

			if(ConsoleInteractionHandler.Instance != null && sniperLens != null)//in console, select mode has a special cursor, that's why the texture isn't like it is in Sniper mode.
			sniperMode = sniperMode || sniperLens.activeInHierarchy && m_texture.name.Contains("Select");

			//sniper mode
			if(sniperMode)
			{
				if(sniperLens == null) //instantiate lens
				{ 
				sniperLens = Instantiate(sniperDistortPrefab, Camera.main.ScreenToWorldPoint(ConsoleInteractionHandler.Instance != null ?//if in console mode, distortion tracks the trascendent mouse position, else, it tracks normal mouse position
				new Vector2 (ConsoleCursor.GetFakeMousePos2D [0], Screen.height - ConsoleCursor.GetFakeMousePos2D [1])	//get console mouse position	
				 : Event.current.mousePosition), Quaternion.identity, Camera.main.transform);

				}
			else //update lens scale and position
			{
				if(!sniperLens.activeInHierarchy)
				sniperLens.SetActive(true);

				sniperLens.transform.GetChild(1).gameObject.SetActive(sniperInSelect);
			}

		}
			else	if(sniperLens != null && sniperLens.activeInHierarchy) // when sniper mode is solved
				sniperLens.SetActive(false);

			if (ConsoleInteractionHandler.Instance != null)
			{
				rect = new Rect(ConsoleCursor.GetFakeMousePos2D[0]+consoleOffset.x - m_size.x * m_offset.x,  ConsoleCursor.GetFakeMousePos2D[1]+consoleOffset.y - m_size.y * m_offset.y, m_size.x, m_size.y);
				// Don't render in menus or if texture has been set to Arrow, since the console has its own cursor
				if(Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO || (m_texture.name == "Arrow" || m_texture.name.Contains("Select")))
					ToggleCursor = false;
			}

			if (ToggleCursor && !sniperMode)
				Graphics.DrawTexture(rect, m_texture);


			}
		}
	
	private void SniperPosAndScale()
	{

		if(sniperLens != null && sniperLens.activeInHierarchy)
		{
		//adapt to camera zoom
		sniperLens.transform.localScale = Vector3.one* Camera.main.orthographicSize*0.05f;

		//follow cursor
		Vector2 mousePos = ConsoleInteractionHandler.Instance != null ?//if in console mode, distortion tracks the trascendent mouse position, else, it tracks normal mouse position
		new Vector2 (ConsoleCursor.GetFakeMousePos2D [0]+consoleOffset.x, Screen.height  - (ConsoleCursor.GetFakeMousePos2D [1]+consoleOffset.y) )	//get console mouse position	
		 : new Vector2(Input.mousePosition.x,Input.mousePosition.y );
		
		Vector3 pos = new Vector3 (mousePos.x, mousePos.y, 0);


		sniperLens.transform.position = Camera.main.ScreenToWorldPoint (pos);

		}

	}

	void Update()
	{
		SniperPosAndScale();
	}
	
	//get the currently selected cursor size
	public static Vector2 GetCursorSize ()
	{
		return s_instance.m_size;
	}

	//set cursor texture
	public static void SetCursor (BitmapLookup aLookup)
	{
		if (aLookup != null) {
			s_instance.m_texture = aLookup.m_bitmap;
            CurrentCursorTexture = s_instance.m_texture;
            s_instance.m_offset = aLookup.m_cursorOffset;
		} else {
			s_instance.m_texture = null;
            CurrentCursorTexture = s_instance.m_texture;
		}
	}
	
	//hide the cursor
	public static void HideCursor (bool aFlag)
	{
		s_instance.m_isMousePresent = Input.mousePresent;
		if (aFlag) {
			s_instance.m_isHiddenCount++;
		} else if (s_instance.m_isHiddenCount > 0) {
			s_instance.m_isHiddenCount--;
		}
		Cursor.visible = false;
	}
	
	//show the cursor
	public static void ShowCursor ()
	{
		s_instance.m_isHiddenCount = 0;
	}
}
