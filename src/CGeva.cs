/*
 * Turns window input callbacks into TEvInput records on the global input queue. Once per frame it
 * also polls Unity for held keys and mouse buttons into two status objects, then asks that queue
 * to dispatch. Click handlers first pass coordinates through the special-mouse filter, then mark a
 * press as single or double by comparing it with the last press of the same button in time and
 * position. Key and mouse events are queued only while m_Modo is NORMAL, and each queued event
 * zeroes the idle tick counter that the per-frame dispatch increments. Init must run before
 * polling, because polling uses the status objects Init creates.
 */
using static Base;
using UnityEngine;
using Unity.Mathematics;

public class CGeva : IAppWindowEventHandler
{
    // Infrastructura de tratamiento de doubleclicks

    private uint m_uiMilisegundosDoubleClick;	// Milisegundos que aceptamos en windows como tiempo doubleclick

    private uint m_TimerLastLeftClick;	// Ultimo left click, en Win32 en microsegundos
    private int m_iXLastLeftClick;	// Coordenada x de ultimo left click 
    private int m_iYLastLeftClick;	// Coordenada y de ultimo left click 

    private uint m_TimerLastMiddleClick;	// Ultimo middle click, en Win32 en microsegundos
    private int m_iXLastMiddleClick;	// Coordenada x de ultimo middle click 
    private int m_iYLastMiddleClick;	// Coordenada y de ultimo middle click 

    private uint m_TimerLastRightClick;	// Ultimo right click, en Win32 en microsegundos
    private int m_iXLastRightClick;		// Coordenada x de ultimo right click 
    private int m_iYLastRightClick;		// Coordenada y de ultimo right click 

    private int m_iTicksSinActividad;	// Ticks que llevamos sin rcibir input

    /// <summary>
    /// Created in Init and set to null in End; UpdateKeyBoardStatusFromWindows writes held-key
    /// state into it, so Init must come before any polling.
    /// </summary>
    private CStatusKeyboard m_pKeyBoardStatus;
    private CStatusMouseBotones m_pStatusMouseBotones;
    
    /// <summary>
    /// Virtual control key: UnityKeyIsDown ORs it into KEY_CONTROL with both physical Control keys,
    /// so it reads as held for as long as it stays true.
    /// </summary>
    public bool leftControl = false;
    /// <summary>
    /// Virtual vehicle flags, ORed by UnityKeyIsDown into KEY_UP, KEY_DOWN, KEY_LEFT, KEY_RIGHT and
    /// KEY_SHIFT (turbo); forward counts only when the selected unit reports IsDriver.
    /// </summary>
    public bool consoleVehicleForward = false;
    public bool consoleVehicleReverse = false;
    public bool consoleVehicleLeft = false;
    public bool consoleVehicleRight = false;
    public bool consoleVehicleTurbo = false;
    
    public CGeva()
    {
        m_pKeyBoardStatus = null;
        m_pStatusMouseBotones = null;
        m_iTicksSinActividad = 0;
    }
    /// <summary>
    /// After this the stored click positions are (0,0) and the left and right timers are 0. The
    /// next click's elapsed value is then the raw counter reading, so it becomes a double click
    /// only if that reading is within the double-click time and the click lands within 5 pixels of
    /// the origin.
    /// </summary>
    public void ResetTimerLastClick() // 15-09-2004: Cuando ha habido una salida de la ventana por el alt-tab, inicializo todos los timers de la ultim click
    {
        m_TimerLastLeftClick = 0;
        m_TimerLastRightClick = 0;
        m_iXLastLeftClick = 0;
        m_iYLastLeftClick = 0;
        m_iXLastMiddleClick = 0;
        m_iYLastMiddleClick = 0;
        m_iXLastRightClick = 0;
        m_iYLastRightClick = 0;
    }
    /// <summary>
    /// Sets NORMAL so events get queued, builds and initialises both status objects, reads the
    /// system double-click time used by the click handlers, then clears the click history.
    /// </summary>
    public void Init()
    {
        m_Modo = Modo.NORMAL;   
        m_pKeyBoardStatus = new CStatusKeyboard();
        m_pStatusMouseBotones = new CStatusMouseBotones();
        m_pKeyBoardStatus.Init();
        m_pStatusMouseBotones.Init();
        m_uiMilisegundosDoubleClick = UtWin32.GetDoubleClickTime();
        ResetTimerLastClick();
    }

    /// <summary>
    /// After End both status getters return null, and polling must not run again until Init is
    /// called.
    /// </summary>
    public void End()
    {
        m_pKeyBoardStatus = null;
        m_pStatusMouseBotones = null;
    }
    public CStatusKeyboard GetStatusKeyBoard()
    {
        return m_pKeyBoardStatus;
    }
    public CStatusMouseBotones GetStatusMouseBotones()
    {
        return m_pStatusMouseBotones;
    }

    // Traductor de mensajes; hecho ActualizaEstadoGeneral rato atras
    public void ReparteInputAlGestorAplicacion()
    {
        // Status is refreshed before the queue dispatches, so handlers that read held keys see
        // this frame's state. The idle counter counts calls since the last queued input: three
        // calls with no input leave it at 3, and any queued event sets it back to 0.
        UpdateKeyBoardStatusFromWindows();
        UpdateStatusMouseBotonesFromWindows();

        if (Globals.g_pColaEventosInput != null)
        {
            Globals.g_pColaEventosInput.ReparteInputAlGestorAplicacion(null);
        }

        m_iTicksSinActividad++;
    }
    public void Flush()
    {
        if (Globals.g_pColaEventosInput != null) Globals.g_pColaEventosInput.Flush();
    }
    public bool GetScrollEnMargenes()
    {
        return false;
    }
    public bool GetDrawTerminal()
    {
        return false;
    }
    public int GetTicksSinActividad()
    {
        return m_iTicksSinActividad;
    }
    public void ResetTicksSinActividad()
    {
        m_iTicksSinActividad = 0;
    }   
    
    // Metodos para notificacion de eventos win32 y mapeo de comandos
    public override void EvUserWantsToCloseWindow()
    {
    }

    // Vamos a sincronizar el capture changed con los comandos de ctrl y shift
    public override void EvCaptureChanged()
    {
        // Capture changes follow the same rule as key and mouse events: they are queued and count
        // as activity only in NORMAL mode.
        if (m_Modo == Modo.NORMAL)
        {
            m_iTicksSinActividad = 0;
            if (Globals.g_pColaEventosInput != null) Globals.g_pColaEventosInput.EncolaEvCapturaChanged();
        }
    }
    public override void EvMouseOut()
    {
        CGestionEspecialMouse pGestionEspecialMouse = Globals.g_pGestionEspecialMouse;
        // While special mouse readings are active and simulating a normal mouse, leaving the
        // window is not reported at all.
        if (pGestionEspecialMouse.ActivadasLecturasMouse() && pGestionEspecialMouse.HayQueSimularRatonNormal())
        {
            return;
        }

        if (m_Modo == Modo.NORMAL)
        {
            m_iTicksSinActividad = 0;
            if (Globals.g_pColaEventosInput != null) Globals.g_pColaEventosInput.EncolaEvMouseOut();
        }
    }
    public override void EvKeyDown(int nVirtualKeyCode, bool bRepeticion, byte byScanCode)
    {
        Ut_EncolaEventoTeclado(TEvInput.TTipo.KEYDOWN, nVirtualKeyCode, bRepeticion);
    }
    public override void EvKeyUp(int nVirtualKeyCode, bool bRepeticion, byte byScanCode)
    {
        Ut_EncolaEventoTeclado(TEvInput.TTipo.KEYUP, nVirtualKeyCode, bRepeticion);
    }
    public override void EvChar(int nAsciiCode, bool bRepeticion)
    {
        Ut_EncolaEventoTeclado(TEvInput.TTipo.CHAR, nAsciiCode, bRepeticion);
    }

    public override void EvMouseMove(int x, int y)
    {
        CGestionEspecialMouse pGestionEspecialMouse = Globals.g_pGestionEspecialMouse;
        // With special readings on, the real coordinates are ignored. A simulated position is
        // queued if simulation is on; otherwise the move is dropped.
        if (pGestionEspecialMouse.ActivadasLecturasMouse())
        {
            if (pGestionEspecialMouse.HayQueSimularRatonNormal())
            {
                int xSimulado = 0;
                int ySimulado = 0;
                pGestionEspecialMouse.LeerDatosMouseSimulaRatonNormal(ref xSimulado, ref ySimulado);
                Ut_EncolaEventoRaton(TEvInput.TTipo.MOUSEMOVE, xSimulado, ySimulado);
            }
        }
        else
        {
            Ut_EncolaEventoRaton(TEvInput.TTipo.MOUSEMOVE, x, y);
        }
    }
    public override void EvMouseWheel(int _x, int _y, int zDelta, int zDeltaMultiplica)
    {
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);
        // The cast applies to zDelta alone, then integer division and scaling follow. With zDelta
        // 240 and multiplier 120 the result is 2*120 = 240; with zDelta 60 it is 0. A zero
        // multiplier throws DivideByZeroException.
        Ut_EncolaEventoRaton(TEvInput.TTipo.MOUSEWHEEL, x, y, (short)zDelta / zDeltaMultiplica * 120);
    }
    public override void EvLeftClick(int _x, int _y)
    {
        uint timerNow = UtWin32.QueryPerformanceCounter();
        // Unsigned subtraction wraps, so a later counter reading minus an earlier one still gives
        // the elapsed count if the counter has rolled over.
        uint diff = timerNow - m_TimerLastLeftClick;

        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        bool bYaHayEncoladoDobleClick = false;
        // Both the time and the distance test must pass. For a previous click at (100,100), a
        // click at (103,98) within the window is a double click, while one at (106,100) is a
        // single click.
        if (diff <= m_uiMilisegundosDoubleClick && math.abs(m_iXLastLeftClick - x) <= 5 && math.abs(m_iYLastLeftClick - y) <= 5)
        {
            bYaHayEncoladoDobleClick = true;
        }
        // The history below is updated on every press, including double clicks, so a third quick
        // press at the same spot also comes out as a double click.
        TEvInput.TTipo Tipo = bYaHayEncoladoDobleClick ? TEvInput.TTipo.LEFTDOUBLECLICK : TEvInput.TTipo.LEFTCLICK;
        // Meto el evento
        Ut_EncolaEventoRaton(Tipo, x, y);
        // Guardo el timer y las coordenadas para el proximo doble click
        m_TimerLastLeftClick = timerNow;
        m_iXLastLeftClick = x;
        m_iYLastLeftClick = y;
    }
    public override void EvMiddleClick(int _x, int _y)
    {
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        uint timerNow = UtWin32.QueryPerformanceCounter();
        uint diff = timerNow - m_TimerLastMiddleClick;

        // Same time and 5-pixel test as the left button, but against the middle button's own
        // history.
        bool bYaHayEncoladoDobleClick = false;
        if (diff <= m_uiMilisegundosDoubleClick && math.abs(m_iXLastMiddleClick - x) <= 5 && Mathf.Abs(m_iYLastMiddleClick - y) <= 5)
        {
            bYaHayEncoladoDobleClick = true;
        }
        TEvInput.TTipo Tipo = bYaHayEncoladoDobleClick ? TEvInput.TTipo.MIDDLEDOUBLECLICK : TEvInput.TTipo.MIDDLECLICK;
        // Meto el evento
        Ut_EncolaEventoRaton(Tipo, x, y);
        // Guardo el timer y las coordenadas para el proximo doble click
        m_TimerLastMiddleClick = timerNow;
        m_iXLastMiddleClick = x;
        m_iYLastMiddleClick = y;
    }
    public override void EvRightClick(int _x, int _y)
    {
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        uint timerNow = UtWin32.QueryPerformanceCounter();
        uint diff = timerNow - m_TimerLastRightClick;

        // Same test again, against the right button's own history.
        bool bYaHayEncoladoDobleClick = false;
        if (diff <= m_uiMilisegundosDoubleClick && math.abs(m_iXLastRightClick - x) <= 5 && math.abs(m_iYLastRightClick - y) <= 5)
        {
            bYaHayEncoladoDobleClick = true;
        }
        TEvInput.TTipo Tipo = bYaHayEncoladoDobleClick ? TEvInput.TTipo.RIGHTDOUBLECLICK : TEvInput.TTipo.RIGHTCLICK;
        // Meto el evento
        Ut_EncolaEventoRaton(Tipo, x, y);
        // Guardo el timer y las coordenadas para el proximo doble click
        m_TimerLastRightClick = timerNow;
        m_iXLastRightClick = x;
        m_iYLastRightClick = y;
    }
    public override void EvLeftUnClick(int _x, int _y)
    {
        // Releases get the same coordinate filtering as presses but no double-click test, and they
        // leave the click history unchanged.
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        // Meto el evento
        Ut_EncolaEventoRaton(TEvInput.TTipo.LEFTUNCLICK, x, y);
    }
    public override void EvMiddleUnClick(int _x, int _y)
    {
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        // Meto el evento
        Ut_EncolaEventoRaton(TEvInput.TTipo.MIDDLEUNCLICK, x, y);
    }
    public override void EvRightUnClick(int _x, int _y)
    {
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        // Meto el evento
        Ut_EncolaEventoRaton(TEvInput.TTipo.RIGHTUNCLICK, x, y);
    }
    public override void EvLeftDoubleClick(int _x, int _y)
    {
        // Double clicks reported directly by the window are queued as they are, without reading or
        // updating the stored click history.
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        Ut_EncolaEventoRaton(TEvInput.TTipo.LEFTDOUBLECLICK, x, y);
    }
    public override void EvMiddleDoubleClick(int _x, int _y)
    {
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        Ut_EncolaEventoRaton(TEvInput.TTipo.MIDDLEDOUBLECLICK, x, y);
    }
    public override void EvRightDoubleClick(int _x, int _y)
    {
        int x = _x;
        int y = _y;
        FiltrarCoordenadasClickPorRatonEspecial(ref x, ref y);

        Ut_EncolaEventoRaton(TEvInput.TTipo.RIGHTDOUBLECLICK, x, y);
    }

    private void Ut_EncolaEventoTeclado(TEvInput.TTipo Tipo, int nKeyCode, bool bRepeticion)
    {
        // Outside NORMAL mode no keyboard event is queued and the idle counter is not reset.
        if (m_Modo == Modo.NORMAL)
        {
            m_iTicksSinActividad = 0;

            TEvInput stInput = new TEvInput();
            stInput.Tipo = Tipo;
            // For CHAR events this field carries the character code, not a virtual key.
            stInput.Keyboard.nKeyCode = (KEY)nKeyCode;
            stInput.Keyboard.bRepeticion = bRepeticion;
            // The modifier mask is sampled when the event is queued, not when it is dispatched.
            stInput.ModifKeyState = GetModifKeyState();

            if (Globals.g_pColaEventosInput != null)
            {
                Globals.g_pColaEventosInput.EncolaEvInput(stInput);
            }

            //We don't use this now
            Globals.g_pGestorAplicacion.GetPermiteInput();
            return;
        }

        // Vemos si estamos aequi para capturar tecla o question ask
        if (Globals.g_pGestorAplicacion.GetPermiteInput() == true && Globals.g_pGestorAplicacion.IsDeveloper())
        {
            if (Tipo == TEvInput.TTipo.KEYDOWN)
            {
            }
            if (Tipo == TEvInput.TTipo.KEYDOWN)
            {
            }

        }
    }
    private void Ut_EncolaEventoRaton(TEvInput.TTipo Tipo, int x, int y, int zDelta = 0)
    {
        if (m_Modo == Modo.NORMAL)
        {
            m_iTicksSinActividad = 0;

            TEvInput stInput = new TEvInput();
            stInput.Tipo = Tipo;
            // Coordinates are truncated to 16 bits, so values outside -32768..32767 wrap around.
            stInput.Mouse.x = (short)x;
            stInput.Mouse.y = (short)y;
            stInput.Mouse.zDelta = zDelta;
            stInput.ModifKeyState = GetModifKeyState();
            if (Globals.g_pColaEventosInput != null)
            {
                Globals.g_pColaEventosInput.EncolaEvInput(stInput);
            }
            return;
        }
    }

    private int GetModifKeyState()
    {
        int iRet = 0;

        // -1 has every bit set, so it differs from every combination of the three bits below.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
            return -1;

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // Bit 0 is Shift, bit 1 Control, bit 2 Alt. Shift alone gives 1 and Shift+Alt gives
            // 1|4 = 5.
            iRet |= (1 << 0);
        }

		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Globals.g_pGestorEventos.leftControl)
        {
            iRet |= (1 << 1);
        }

		if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            iRet |= (1 << 2);
        }
        return iRet;
    }
    public void UpdateKeyBoardStatusFromWindows()
    {
        // Walks the key codes the status object lists, polls each one through UnityKeyIsDown and
        // stores the result. Codes not handled there are stored as not pressed.
        int numKeyCodes = m_pKeyBoardStatus.GetNumKeyCodes();
        for (int i = 0; i < numKeyCodes; i++)
        {
            int keycode = m_pKeyBoardStatus.GetKeyCode(i);
            bool bPulsada = UnityKeyIsDown(keycode);
            m_pKeyBoardStatus.SetStatusKeyCode(keycode, bPulsada);
        }
    }

    private bool UnityKeyIsDown(int aKey)
    {
        // While the issue report is open in a public beta, every key reads as released, including
        // the virtual console flags.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
            return false;

        switch ((KEY)aKey)
        {
            // Forward from the console counts only if a unit is selected and it is a driver; the
            // other directions have no such check.
            case KEY.KEY_UP: return
                (Input.GetKey(KeyCode.UpArrow) ||
                    (MiscConsolas.Pri_GetBichoSeleccionado() != null && MiscConsolas.Pri_GetBichoSeleccionado().IsDriver() && consoleVehicleForward));
            case KEY.KEY_DOWN: return
                (
                    Input.GetKey(KeyCode.DownArrow)
                 || consoleVehicleReverse
                 );
            case KEY.KEY_LEFT: return
                (
                    Input.GetKey(KeyCode.LeftArrow)
                 || consoleVehicleLeft
                 );
            case KEY.KEY_RIGHT: return
                (
                    Input.GetKey(KeyCode.RightArrow)
                 || consoleVehicleRight
                 );
            case KEY.KEY_CONTROL: return
                (
                    Input.GetKey(KeyCode.RightControl)
                 || Input.GetKey(KeyCode.LeftControl)
                 || leftControl
                 );
            case KEY.KEY_SHIFT: return
                (Input.GetKey(KeyCode.RightShift)
                    || Input.GetKey(KeyCode.LeftShift)
                 || consoleVehicleTurbo
                 );
            case KEY.KEY_ALT: return
                (Input.GetKey(KeyCode.LeftAlt)
                || Input.GetKey(KeyCode.RightAlt)
                 );
            case KEY.KEY_SPACE: return (Input.GetKey(KeyCode.Space));
            case KEY.KEY_ADD: return (Input.GetKey(KeyCode.KeypadPlus));
            case KEY.KEY_SUBTRACT: return (Input.GetKey(KeyCode.KeypadMinus));
            case KEY.KEY_MULTIPLY: return (Input.GetKey(KeyCode.KeypadMultiply));
            case KEY.KEY_DIVIDE: return (Input.GetKey(KeyCode.KeypadDivide));
            case KEY.KEY_HOME: return (Input.GetKey(KeyCode.Home));
            case KEY.KEY_END: return (Input.GetKey(KeyCode.End));
            case KEY.KEY_F10: return (Input.GetKey(KeyCode.F10));
            case KEY.KEY_F11: return (Input.GetKey(KeyCode.F11));
            // Only the keypad Enter key is polled here.
            case KEY.KEY_ENTER: return (Input.GetKey(KeyCode.KeypadEnter));
            case KEY.KEY_TAB: return (Input.GetKey(KeyCode.Tab));
        }
        return false;
    }

    private void UpdateStatusMouseBotonesFromWindows()
    {
        // GetMouseButton is true on every frame the button is down, so this records whether the
        // button is held.
        m_pStatusMouseBotones.SetBotonStatus(TBotonCodeMouse.MOU_BLEFT, Input.GetMouseButton(0));
        m_pStatusMouseBotones.SetBotonStatus(TBotonCodeMouse.MOU_BRIGHT, Input.GetMouseButton(1));
        m_pStatusMouseBotones.SetBotonStatus(TBotonCodeMouse.MOU_BMIDDLE, Input.GetMouseButton(2));
    }

    ////////////////////////////////////////////////////
    // Ratones especiales
    private void FiltrarCoordenadasClickPorRatonEspecial(ref int px, ref int py)
    {
        CGestionEspecialMouse pGestionEspecialMouse = Globals.g_pGestionEspecialMouse;
        // Outside the special reading state the coordinates pass through unchanged. Inside it they
        // are replaced by the last simulated position, or by the fixed click position when no
        // normal mouse is being simulated.
        if (pGestionEspecialMouse.ActivadasLecturasMouse()) //Si estoy en el estado especial de lecturas del mouse
        {
            if (pGestionEspecialMouse.HayQueSimularRatonNormal())
            {
                pGestionEspecialMouse.LeerUltCoordenadasSimulaRatonNormal(ref px, ref py);
            }
            else
            {
                pGestionEspecialMouse.GetPosClickCuandoNoSimulaRatonNormal(ref px, ref py);
            }
        }
    }
}
