/// <summary>
/// Plain data holders for 2D and 3D geometry: TQuesitoLado groups eight 2D vectors for one side,
/// and the descriptor classes combine fixed numbers of such sides. TDescQuesito holds three sides
/// and TDescOclusor holds four. TDescOclusorParedGeometria holds one occluder side, two further
/// sides, each with a flag, and a plane kept as two slopes and an offset. TQuesito keeps a fixed
/// vertex buffer with a count and a sector, and TDescQuesitoLimites keeps per-segment distances,
/// vertices and sides; CopyFrom in TQuesito is the only behaviour.
/// </summary>
public class TQuesitoLado
{
    public TVector2 vecDirOrientada;

    public TVector2 vecNormOrientada;

    public TVector2 vecV0;

    public TVector2 vecV1;

    public TVector2 vecVFar;

    public TVector2 vecVNear;

    public TVector2 vecVMax;

    public TVector2 vecVMin;
}


public class TDescQuesito
{ // <CSTYLEREF name="TDescQuesito">
	
	public TVector3 vecObs;
	public TVector3 vecTri;
    public TVector2 vecOri;

    public float fOri;
    public float fAmpli;
    public float fDistMax;
    public bool bActivo;
	public uint uTipoV;
    public TAngulo aAmp;
    public TAngulo aGir;
    public float fDistAux;

	/// <summary>
	/// Created with exactly three TQuesitoLado slots when the descriptor is built.
	/// </summary>
	public TQuesitoLado[] Lado = Arrays.NewArray<TQuesitoLado>(3);
	
} // </CSTYLEREF>


public class TQuesitoPlanoCorte
{ // <CSTYLEREF name="TQuesitoPlanoCorte">
	
	public float fPendienteX;
	public float fPendienteY;
	public float fOffSetZ;
} // </CSTYLEREF>


public class TDescOclusor
{ // <CSTYLEREF name="TDescOclusor">
	public bool bIgnoraLadoLejano = false;
	/// <summary>
	/// Four side slots, one more than TDescQuesito.
	/// </summary>
	public TQuesitoLado[] Lado = Arrays.NewArray<TQuesitoLado>(4); 
	
} // </CSTYLEREF>



public class TDescOclusorParedGeometria
{ // <CSTYLEREF name="TDescOclusorParedGeometria">

	public TQuesitoLado LadoOclusor = new TQuesitoLado();
	
	public TQuesitoLado LadoSH = new TQuesitoLado();
	public bool bLadoSHvalido = false;
	
	public TQuesitoLado LadoSAH = new TQuesitoLado();
	public bool bLadoSAHvalido = false;
	
	public TQuesitoPlanoCorte PlanoCorte = new TQuesitoPlanoCorte();
} // </CSTYLEREF>




public class TDescParedOclusora
{ // <CSTYLEREF name="TDescParedOclusora">

	public TVector3 vecOrigen;

	public TVector3 vecParedVertSH;
	public TVector3 vecParedVertSAH;
	
	public TVector3 vecRayoOrigenVertSH;
	public TVector3 vecRayoOrigenVertSAH;

	public TSector pSectorOrigen;
	public TSector pSectorDestino;
	public TPared pParedOclusora;
	
	public TDescOclusorParedGeometria DescOclusorParedGeo = new TDescOclusorParedGeometria();
} // </CSTYLEREF>




public class TQuesito
{ // <CSTYLEREF name="TQuesito">
	
	public int iVertex;
	public uint uProf;
	/// <summary>
	/// Fixed capacity of 64; CopyFrom treats iVertex as the number of entries in use.
	/// </summary>
	public TVector3[] aVertices = new TVector3[ 64 ];

    /// <summary>
    /// Copies the count, depth and sector, then only the first iVertex vertices; entries past that
    /// keep what this instance already held, and a count above 64 would throw
    /// IndexOutOfRangeException.
    /// </summary>
    public void CopyFrom( TQuesito aSrc )
	{
		iVertex = aSrc.iVertex;
		uProf = aSrc.uProf;
		pSector = aSrc.pSector;

		for ( int i = 0; i < iVertex; i++ )
		{
			aVertices[i] = aSrc.aVertices[i];
		}
	}
	
	public TSector pSector;
} // </CSTYLEREF>



public class TDatosObelisco
{ // <CSTYLEREF name="TDatosObelisco">
	
	public TVector3 v3Origen;
	
	public TVector3 v3PosExtremoHorizontal;
	public TVector3 v3ExtremoIzquierdoObelisco;
	public TVector3 v3ExtremoDerechoObelisco;

	public TVector3 v3EsquinaIzquierdaObelisco;
	public TVector3 v3EsquinaDerechaObelisco;
	
	public TVector3 v3ExtremoIntermedioIzquierdo; ///ex punto a
	public TVector3 v3ExtremoIntermedioDerecho; ///ex punto b
	
	public TVector3 v3OrigenTriangulo;
	public float fDistOrigenTriangulo;

} // </CSTYLEREF>

public class TDescQuesitoLimites
{ // <CSTYLEREF name="TDescQuesitoLimites">
	
	// Información acerca de los límites que presenta el escenario de referencia.
	public uint uSegmentos;
    /// <summary>
    /// Three distances, one for each of the three rows in the arrays below.
    /// </summary>
    public float[] fDistLimites = new float[3];
	/// Arrays del número de segmentos configurados por el usuario. (2 ó 3)
	public TVector2 [ ][ ] avecVerticesTroceoCircular = Arrays.NewArray<TVector2>(
        3,
        5) ;
	/// <summary>
	/// Three rows of four sides, matching the three rows of five vertices above.
	/// </summary>
	public TQuesitoLado [ ][ ] aLadosDeTroceoCircular = Arrays.NewArray<TQuesitoLado> (
        3, 4);
} // </CSTYLEREF>
