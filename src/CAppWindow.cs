/// <summary>
/// Exposes the application window's interface: lifecycle, video mode, focus, mouse capture, IME,
/// and forwarding of window messages. The handler class below defines the callbacks that receive
/// those events. Apart from the static registration done by the constructor and GetVideoMode
/// reporting m_modo, these members return fixed values or do nothing.
/// </summary>
public class CAppWindow
{
    const int ERR_INVALID_INI = 2;
    const int ERR_NOT_UNIQUE = 3;

    /// <summary>
    /// Every constructor call sets this, so GetAppWindow returns the most recently constructed
    /// window. Nothing clears it, not even Dispose.
    /// </summary>
    static CAppWindow sm_pActiveAppWindow;
    /// <summary>
    /// This is the only video mode ever reported; SetVideoMode and Init's modo argument leave it
    /// unchanged.
    /// </summary>
    GE_TVideoMode m_modo = new GE_TVideoMode(1024, 768, 16, true);

    public CAppWindow()
    {
        sm_pActiveAppWindow = this;
    }

    /// <summary>
    /// Dispose only forwards to End. The class declares no IDisposable, so a using block will not
    /// call it.
    /// </summary>
    public void Dispose()
    {
        End();
    }

    public int Init(uint hInstance, string pszCmdLine, int nCmdShow, GE_TVideoMode modo, IAppWindowEventHandler pHandler) => 0;

    public void End() { }

    public bool IsOk() => true;

    public static CAppWindow GetAppWindow() => sm_pActiveAppWindow;

    public uint GetHwnd() => 0;

    public bool GetTengoElFoco() => true;

    public int SetFullScreen(bool bFullScreen) => 0;

    public int Minimize() => 0;

    public int DisplayChange() => 0;

    public int Restore() => 0;

    /// <summary>
    /// Overwrites the caller's variable with m_modo, constructed with 1024, 768, 16 and true, and
    /// returns 0.
    /// </summary>
    public int GetVideoMode(ref GE_TVideoMode modo)
    {
        modo = m_modo;
        return 0;
    }

    public int SetVideoMode(GE_TVideoMode modo) => 0;

    public void SetCapture() { }

    public void ReleaseCapture() { }

    public bool IsActive() => true;

    public bool IsFullScreen() => true;

    public bool TestVideoMode(GE_TVideoMode tModo) => true;

    /// <summary>
    /// Returns null even after Init has received a handler, so callers must check the result before
    /// dispatching to it.
    /// </summary>
    public IAppWindowEventHandler GetEventHandler() => null;

    public void Run() { }

    public bool GetEnableClose() => false;
    public void SetEnableClose(bool bEnableClose) { }

    public void ActivaIME() { }
    public void DesActivaIME() { }

    public void HayQueNotificarAppWindowActivada() { }

    public uint AppWindowProc(uint message, uint wParam, uint lParam) => 0;

    public void NotifyWmClose() { }
    public void NotifyKeyDown(uint wParam, uint lParam) { }
    public void NotifyKeyUp(uint wParam, uint lParam) { }
    public void NotifyChar(uint wParam, uint lParam) { }
    public void NotifyMouseMove(uint x, uint y) { }
    public void NotifyMouseWheel(uint wParam, uint lParam) { }
    public void NotifyLButtonDown(uint wParam, uint lParam) { }
    public void NotifyMButtonDown(uint wParam, uint lParam) { }
    public void NotifyRButtonDown(uint wParam, uint lParam) { }
    public void NotifyLButtonUp(uint wParam, uint lParam) { }
    public void NotifyMButtonUp(uint wParam, uint lParam) { }
    public void NotifyRButtonUp(uint wParam, uint lParam) { }
    public void NotifyLeftDoubleClick(uint wParam, uint lParam) { }
    public void NotifyMiddleDoubleClick(uint wParam, uint lParam) { }
    public void NotifyRightDoubleClick(uint wParam, uint lParam) { }
    public void NotifyCaptureChanged(uint wParam, uint lParam) { }
    public void NotifyMouseOut() { }
}

/// <summary>
/// Base class for receivers of window events. Only EvUserWantsToCloseWindow must be implemented;
/// every other callback is a virtual no-op, so a subclass overrides just the events it needs.
/// </summary>
public abstract class IAppWindowEventHandler
{
    public enum Modo
    {
        NORMAL = 0
    }

    /// <summary>
    /// Nothing here assigns this field, so GetModo reports NORMAL, the enum default of 0, unless a
    /// subclass sets it.
    /// </summary>
    protected Modo m_Modo;

    public abstract void EvUserWantsToCloseWindow();
    public Modo GetModo() => m_Modo;

    public virtual void UpdateKeyBoardStatus() { }
    public virtual void EvWindowActivated() { }
    public virtual void EvWindowDeactivated() { }
    public virtual void EvCaptureChanged() { }
    public virtual void EvMouseOut() { }

    public virtual void EvKeyDown(int nVirtualKeyCode, bool bRepeticion, byte byScanCode) { }
    public virtual void EvKeyUp(int nVirtualKeyCode, bool bRepeticion, byte byScanCode) { }
    public virtual void EvChar(int nAsciiCode, bool bRepeticion) { }
    public virtual void EvMouseMove(int x, int y) { }
    public virtual void EvMouseWheel(int x, int y, int zDelta, int zDeltaMultiplica) { }
    public virtual void EvLeftClick(int x, int y) { }
    public virtual void EvMiddleClick(int x, int y) { }
    public virtual void EvRightClick(int x, int y) { }
    public virtual void EvLeftUnClick(int x, int y) { }
    public virtual void EvMiddleUnClick(int x, int y) { }
    public virtual void EvRightUnClick(int x, int y) { }
    public virtual void EvLeftDoubleClick(int x, int y) { }
    public virtual void EvMiddleDoubleClick(int x, int y) { }
    public virtual void EvRightDoubleClick(int x, int y) { }
    public virtual void EvJoyButtonDown(int nButton) { }
    public virtual void EvJoyButtonUp(int nButton) { }
}
