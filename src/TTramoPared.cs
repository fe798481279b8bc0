using Unity.Mathematics;

// estructura que conforma los tramos pasables de cada pared.
// a bajo nivel, y en realidad cada pared internamente, tiene una lista de tramos pasables.
public class TTramoPared
{
	public TVector2 PosIni; 
	/// <summary>
	/// These are allocated inline and filled by CopyFrom, so copies never share endpoint objects
	/// with their source.
	/// </summary>
	public TAlgoEsquivable ExtremoInicial = new TAlgoEsquivable();
    public TVector2 vec2PuntoInteriorInicio;
    public TVector2 vec2PuntoExteriorInicio;
    public int iIndexAristaPolyIni;

    public TVector2 PosFin;
	public TAlgoEsquivable ExtremoFinal = new TAlgoEsquivable();
    public TVector2 vec2PuntoInteriorFin;
    public TVector2 vec2PuntoExteriorFin;
    public int iIndexAristaPolyFin;

    /// <summary>
    /// Sections with the same group id are gathered into one TInfoGrupoTramos.
    /// </summary>
    public uint uIdGrupo;
    /// <summary>
    /// The endpoint obstacles are copied into this instance's own objects rather than by reference.
    /// </summary>
    public void CopyFrom(TTramoPared aSrc)
    {
        PosIni = aSrc.PosIni;
        ExtremoInicial.CopyFrom(aSrc.ExtremoInicial);
        vec2PuntoInteriorInicio = aSrc.vec2PuntoInteriorInicio;
        vec2PuntoExteriorInicio = aSrc.vec2PuntoExteriorInicio;
        iIndexAristaPolyIni = aSrc.iIndexAristaPolyIni;
        
        PosFin = aSrc.PosFin;
        ExtremoFinal.CopyFrom(aSrc.ExtremoFinal);
        vec2PuntoInteriorFin = aSrc.vec2PuntoInteriorFin;
        vec2PuntoExteriorFin = aSrc.vec2PuntoExteriorFin;
        iIndexAristaPolyFin = aSrc.iIndexAristaPolyFin;

        uIdGrupo = aSrc.uIdGrupo;
    }
};
