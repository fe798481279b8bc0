internal static partial class DefineConstants
{
	public const int ANCHO_BARRITA = 2;

	public const int ALTO_BARRITA = 5;

	public const int POSX_BARRITA = 0;

	public const int BARRAPROGRESO_PORCIENTO_MINIMO_NUEVO_PINTADO = 1;

	/// <summary>
	/// Bar and text offsets differ by 51 in x and 42 in y: (176, 347) against (125, 305).
	/// </summary>
	public const int BARRAPROGRESO_OFFSETX_BARRA = 176;

	public const int BARRAPROGRESO_OFFSETY_BARRA = 347;

	public const int BARRAPROGRESO_OFFSETX_TEXTO = 125;

	public const int BARRAPROGRESO_OFFSETY_TEXTO = 305;

	public const int DURACION_FADE_BORRA_PANTALLA_INV = 12;

	public const int POS_Y_TITULO = 456;

	public const int DESP_Y_RELLENO = 7;

	public const int DESP_X_RELLENO = 0;

	public const int POS_X_BARRA = 0;

	/// <summary>
	/// Four vertices and two edges per ZAA; RANGO_ALTURA_ZAA is an int 25.
	/// </summary>
	public const int NVERTICES_ZAA = 4;

	public const int NARISTAS_ZAA = 2;

	public const int RANGO_ALTURA_ZAA = 25;

	public const int NUM_MAX_ESTADOS_FISICOS = 100;

	/// <summary>
	/// uint.MaxValue marks an invalid edge id, which leaves 0 usable as a real id.
	/// </summary>
	public const uint ID_ARISTA_INVALIDA = uint.MaxValue;

	public const int VERTICES_VENTANA_RECORTE_MODELO3D = 4;
}
