/// <summary>
/// Base for application modes. Subclasses must supply the three Run steps, while every other
/// notification and query has an empty or default body to override as needed. The ok flag is set
/// only by this Init and cleared by this End, so overrides of Init or End must call the base
/// version for IsOk to follow them.
/// </summary>
public abstract class CModoAplicacion
{
    private bool m_bOk;

    public abstract void Run();
    public abstract void Run_Update1();
    public abstract void Run_Update2();
    public CModoAplicacion() { m_bOk = false; }
    public virtual void End() { m_bOk = false; }
    public bool IsOk() { return (m_bOk); }
    public virtual void Draw(CRenderContext prc) { }
    public virtual void NotificaEventoInput(TEvInput pEvInput) { }
    public virtual void NotificaEventoMouseOut() { }
    public virtual void NotificaEventoCaptureChanged() { }
    /// <summary>
    /// Mouse capture is passed on to the application manager.
    /// </summary>
    public void Windows_SetCapture() { Globals.g_pGestorAplicacion.Windows_SetCapture(); }
    public void Windows_ReleaseCapture() { Globals.g_pGestorAplicacion.Windows_ReleaseCapture(); }
    public virtual void NotificaEntrandoEnEsteModo() { }
    public virtual void NotificaSaliendoDeEsteModo() { }
    public virtual void NotificaSeHaCargadoUnaNuevaMision() { }
    public virtual void NotificaSeHaCargadoUnaNuevaPartida() { }
    public virtual void NotificaRestartMision() { }
    public virtual void SetVolverAPantallaTutorial() { }
    public virtual void SetVolverAPantallaOpcionesGame() { }
    public virtual void SetVolverAPantallaMisiones() { }
    public virtual void VoyHaCargarUnaMission() { }
    public virtual void NotificaMensajeTexto(string pszMensaje) { }
    public virtual void RecibeEventoJuego(uint uFli) { }
    public virtual void SetTocarMusicaFondo(bool bSet) { }
    /// <summary>
    /// Modes that do not override this ask for the default cursor.
    /// </summary>
    public virtual CursorGrafico.Val GetCursorDeseado() { return (CursorGrafico.Val.DEFECTO); }
    public virtual int Init() { m_bOk = true; return (0); }
    protected void ObligaModoVideo(uint x, uint y)
    {
    }
}
