/// <summary>
/// Request that switches the application manager to the mode given at construction.
/// </summary>
public class CPeticionSimple : CPeticion
{
    protected CGestorAplicacion.TModo m_Modo;
    
    public CPeticionSimple(CGestorAplicacion.TModo Modo)
	{
		m_Modo = Modo;
	}
    public override void Ejecuta() { Globals.g_pGestorAplicacion.SetModo(m_Modo); }
};
