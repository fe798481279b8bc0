/// <summary>
/// Request to play an interlude file at a viewer position.
/// </summary>
public class CPeticionInterludio : CPeticion
{
    private string m_pszfilame;
    private TVectorI2 m_vposvisor;

	/// <summary>
	/// Without a position, the viewer position defaults to the zero vector.
	/// </summary>
	public CPeticionInterludio(string _pszfileinterludio) { m_pszfilame = _pszfileinterludio; m_vposvisor = TVectorI2.Zero; }
	public CPeticionInterludio(string _pszfileinterludio, TVectorI2 _vposvisor) { m_pszfilame = _pszfileinterludio; m_vposvisor = _vposvisor; }

    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionInterludio(m_pszfilame, m_vposvisor); }
};
