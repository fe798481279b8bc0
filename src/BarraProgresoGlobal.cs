/// <summary>
/// Passes a default percentage to the global progress bar's SetPorDefecto, and does nothing while
/// no bar is set.
/// </summary>
public class BarraProgresoGlobal
{
    public static void SetPorcentajeBarraProgresoSeccionPorDefecto(int iPorcentaje)
    {
        if (Globals.g_pBarraProgreso != null)
        {
            Globals.g_pBarraProgreso.SetPorDefecto(iPorcentaje);
        }
    }
}
