/// <summary>
/// Request that asks the application manager to pause when executed.
/// </summary>
public class CPeticionPausa : CPeticion
{
    public CPeticionPausa() { }
    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionPausa(); }
};
