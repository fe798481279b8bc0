/// <summary>
/// Request carrying a mission-complete notice, its message and nine score values, which Ejecuta
/// passes to the application manager.
/// </summary>
public class CPeticionAvisoIntendenciaMisionCompleta : CPeticion
{
    protected IdAvisoIntendencia m_Aviso;
    protected string m_pszMsg;
    protected int m_iPuntosGeneral;
    protected int m_iPuntosTiempo;
    protected int m_iPuntosObjSec;
    protected int m_iPuntosHerido;
    protected int m_iPuntosEnNeut;
    protected int m_iPuntosEnSinD;
    protected int m_iPuntosEnSinM;
    protected int m_iPuntosNoDete;
    protected int m_iPuntosEscVis;

    /// <summary>
    /// The nine score arguments are stored unchanged and forwarded in the order they are taken
    /// here.
    /// </summary>
    public CPeticionAvisoIntendenciaMisionCompleta(IdAvisoIntendencia Aviso, string pszMsg,
        int iPuntosGeneral,
        int iPuntosTiempo,
        int iPuntosObjSec,
        int iPuntosHerido,
        int iPuntosEnNeut,
        int iPuntosEnSinD,
        int iPuntosEnSinM,
        int iPuntosNoDete,
        int iPuntosEscVis)
    {
        m_Aviso = Aviso;
        m_pszMsg = pszMsg;
        m_iPuntosGeneral = iPuntosGeneral;
        m_iPuntosTiempo = iPuntosTiempo;
        m_iPuntosObjSec = iPuntosObjSec;
        m_iPuntosHerido = iPuntosHerido;
        m_iPuntosEnNeut = iPuntosEnNeut;
        m_iPuntosEnSinD = iPuntosEnSinD;
        m_iPuntosEnSinM = iPuntosEnSinM;
        m_iPuntosNoDete = iPuntosNoDete;
        m_iPuntosEscVis = iPuntosEscVis;
    }

    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionAvisoIntendenciaMisionCompleta(m_Aviso, m_pszMsg, m_iPuntosGeneral, m_iPuntosTiempo, m_iPuntosObjSec, m_iPuntosHerido, m_iPuntosEnNeut, m_iPuntosEnSinD, m_iPuntosEnSinM, m_iPuntosNoDete, m_iPuntosEscVis); }
    /// <summary>
    /// Marks the request as priority through check A, so EsPrioritaria returns true.
    /// </summary>
    public override bool EsPrioritariaA() { return (true); }
};
