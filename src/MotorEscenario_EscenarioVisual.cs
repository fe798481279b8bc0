public class GE_TInfoCamaraEscenarioVisual
{
    /// <summary>
    /// Upper bound on cameras per scenario.
    /// </summary>
    public const int MAX_CAMARAS_ESCENARIO = 8;

    /// <summary>
    /// The camera's turn. SetupComparable subtracts it from an object's angle to get the object's
    /// orientation relative to the camera.
    /// </summary>
    public TAngulo giro;
    public TAngulo inclinacion;
    public CTransformacionMundo pTransformacion;
}

//------------------------------------------------------------------------------
// TInfoGeneraSilueta: 5/Junio/2001.
// Generación de la silueta por la cual el EscenarioVisual realizará la gráfica
// de la stencil (con otras palabras, el objeto que delimita la máscara)
//------------------------------------------------------------------------------
public static class TInfoGeneraSilueta
{
    /// <summary>
    /// Selects the silhouette source: a bitmap outline or a selection zone.
    /// </summary>
    public const int SILUETA_BITMAP = 0;
    public const int SILUETA_ZONA_SELECCION = 1;

    public static void SetGeneraDeBitmap(CVisualGraficoSpriteSilueta pSpriteSilueta, OutlineRenderObject anInstance)
    {
        pSpriteSilueta.SetOutlineRenderObject(anInstance);
    }

    public static void SetGeneraDeZona(CVisualGraficoSpriteSilueta pSpriteSilueta, CZonaSeleccion pZonaSeleccion)
    {
        pSpriteSilueta.SetZoneOutline(pZonaSeleccion);
    }
};
