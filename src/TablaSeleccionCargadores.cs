/// <summary>
/// Static screen rectangles indexed by weapon type, used to test whether a point lies in a weapon's
/// clip selection zone or in the single uniform zone.
/// </summary>
public class TablaSeleccionCargadores
{	
	// INT POS DS TABLA
	private const int COORDX1= 0;
	private const int COORDY1= 1;
	private const int COORDX2= 2;
	private const int COORDY2= 3;

	/// <summary>
	/// Rows are indexed by (int)TTipoArma as {x1, y1, x2, y2}. Rows of zeros or {1,1,-1,-1} contain
	/// no point under the strict test, so those weapons never register a hit.
	/// </summary>
	private static int[][] TablaZonasSeleccion =
	{   new int[4]			//NO_ARMA
		,new int[]{0  , 15, 15, 50}	//WAPON_ARTGUN			
		,new int[]{90  , 30, 120, 50}	//WAPON_REVOLVER		
		,new int[]{90  , 30, 120, 50}	//WAPON_MAGNUM	andanadaArtificiero			
		,new int[]{10  , 40, 30, 80}	//WAPON_DYNAMITE		
		,new int[]{1,1,-1,-1}			//WAPON_CHICLE	
		,new int[]{1,1,-1,-1}		//WAPON_SLING
		,new int[]{130  , 30, 180, 50}	//WAPON_RIFLE		
		,new int[4]				//WAPON_SHOTGUN	
	};	
	
	private static int[] ZonaSeleccionUniforme =
	{
		60  , 60, 90, 90
	};

	/// <summary>
	/// Each entry lies one unit inside the top-left corner of its zone: RIFLE (131,31) against the
	/// zone (130,30).
	/// </summary>
	public static int[][] FakeClipPositions =
	{
		 new int[] { 0, 0 },
		 new int[] { 1, 16 },				//WAPON_ARTGUN			
		 new int[] { 91, 31 },			//WAPON_REVOLVER		
		 new int[] { 91, 31 },			//WAPON_MAGNUM	andanadaArtificiero			
		 new int[] { 11, 41 },	//WAPON_DYNAMITE		
		 new int[]{-1,-1},			//WAPON_CHICLE	
		 new int[]{-1,-1},	//WAPON_SLING
		 new int[] { 131, 31},			//WAPON_RIFLE		
		 new int[] { 0, 0}				//WAPON_SHOTGUN	
	};	
	public static bool EstaPosEnZonaDeCargador(int x, int y, TTipoArma TipoArma)
	{
		int xmin0 = TablaZonasSeleccion[(int)TipoArma][COORDX1];
		int xmax0 = TablaZonasSeleccion[(int)TipoArma][COORDX2];

		int ymin0 = TablaZonasSeleccion[(int)TipoArma][COORDY1];
		int ymax0 = TablaZonasSeleccion[(int)TipoArma][COORDY2];

		// Borders are excluded: for REVOLVER only x from 91 to 119 and y from 31 to 49 pass.
		return (x > xmin0 && x < xmax0 && y > ymin0 && y < ymax0);
	}

	//comprueba si estamos sobre la zona de selecs. del uniforme
	public static bool EstaPosEnZonaDeUniforme(int x, int y)
	{
		int xmin0 = ZonaSeleccionUniforme[COORDX1];
		int xmax0 = ZonaSeleccionUniforme[COORDX2];

		int ymin0 = ZonaSeleccionUniforme[COORDY1];
		int ymax0 = ZonaSeleccionUniforme[COORDY2];

		return (x > xmin0 && x < xmax0 && y > ymin0 && y < ymax0);
	}
}
