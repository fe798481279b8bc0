/// <summary>
/// Keeps a fixed, descending list of allowed zoom factors and looks it up by index, by exact value,
/// by the next step out or in from any factor, and as a signed level. Index searches report a miss
/// as -1.
/// </summary>
public class TablaZoomValidos
{
   private static float[] s_TablaZoom = new float[] { 4f, 2.8f, 2f, 1.4f, 1f, 0.7f, 0.5f, 0.35f, 0.25f, 0.17f };
    /// <summary>
    /// Placed after s_TablaZoom because static fields initialize in textual order; declared above
    /// it, this would read Length from a null array.
    /// </summary>
    private static int s_iNumMaxZoom = s_TablaZoom.Length;
    public const int INDICE_INVALIDO_ZOOM = -1;
    public static int GetNumElemTablaZoomValido()
    {
        return TablaZoomValidos.s_iNumMaxZoom;
    }
    public static float GetZoomFromTablaZoomValidoByIndice(int i)
    {
        if (i >= TablaZoomValidos.s_iNumMaxZoom)
        {
            return 0f;
        }
        return TablaZoomValidos.s_TablaZoom[i];
    }
    public static int FindIndiceFromTablaZoomValido(float fZoom)
    {
        int result = -1;
        bool bEncontrado = false;
        for (int i = 0; i < TablaZoomValidos.s_iNumMaxZoom && !bEncontrado; i++)
        {
            if (TablaZoomValidos.s_TablaZoom[i] == fZoom)
            {
                bEncontrado = true;
                result = i;
            }
        }
        return result;
    }
    /// <summary>
    /// Returns the first, and so largest, factor strictly below fZoom: for 1f it returns 5 (0.7),
    /// and -1 when fZoom ≤ 0.17.
    /// </summary>
    public static int GetIndiceZoomOutMenorQue(float fZoom)
    {
        int indice = 0;
        while (indice < TablaZoomValidos.s_iNumMaxZoom && fZoom <= TablaZoomValidos.s_TablaZoom[indice])
        {
            indice++;
        }
        if (indice >= TablaZoomValidos.s_iNumMaxZoom)
        {
            return -1;
        }
        return indice;
    }
    /// <summary>
    /// Scans from the end for the smallest factor strictly above fZoom: for 1f it returns 3 (1.4),
    /// and -1 when fZoom ≥ 4.
    /// </summary>
    public static int GetIndiceZoomInMayorQue(float fZoom)
    {
        int indice = TablaZoomValidos.s_iNumMaxZoom - 1;
        while (indice >= 0 && fZoom >= TablaZoomValidos.s_TablaZoom[indice])
        {
            indice--;
        }
        if (indice < 0)
        {
            return -1;
        }
        return indice;
    }
    public static int GetNivelZoom(int iIndiceTablaZoomValidos)
    {
        if (iIndiceTablaZoomValidos >= TablaZoomValidos.s_iNumMaxZoom)
        {
            return -1;
        }
        // Index 4 holds factor 1, so levels run from -4 at factor 4 to 5 at 0.17.
        return iIndiceTablaZoomValidos - 4;
    }
    public static int GetNivelZoom(float fZoom)
    {
        int result = -1;
        int indice = TablaZoomValidos.FindIndiceFromTablaZoomValido(fZoom);
        if (indice >= 0)
        {
            result = TablaZoomValidos.GetNivelZoom(indice);
        }
        return result;
    }
}
