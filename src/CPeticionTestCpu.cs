/// <summary>
/// Request that runs the application manager's CPU test when executed.
/// </summary>
public class CPeticionTestCpu : CPeticion
{
    public CPeticionTestCpu() { }
    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionTestCpu(); }
};
