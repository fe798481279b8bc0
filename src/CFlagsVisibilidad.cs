/// <summary>
/// Flag numbers of a creature's visibility bits (CBicho.GetFlagsVisibilidad, a 64-bit CBitArray)
/// under the names some classes use. Being a naked man is CBicho.TFlagsVisibilidad's
/// FL_VIS_TIO_EN_PELOTAS; the others take the free numbers after FL_VIS_ALL (45), in the order the
/// code lists them.
/// </summary>
public class CFlagsVisibilidad
{
	public enum TFlagVisibilidad
	{
		FVB_CONGELADO_RESTAURA_ESTADO = 46,
		// Footprints (CAcDejarPisadasLogicas) are not left with Man_out. Nothing sets it yet.
		Man_out = 57
	}

	public enum TFlagEjecVis
	{
		FVIS_SOY_TIO_EN_PELOTAS = CBicho.TFlagsVisibilidad.FL_VIS_TIO_EN_PELOTAS,
		FVIS_SOY_ALEMAN_DISFRAZADO = 47,
		FVIS_SOY_ALEMAN_CAMUFLAJEADO = 48,
		FVIS_SOY_APUNTABLE = 49,
		FVIS_RECIBO_COLISIONES_DIRECTAS = 50,
		FVIS_SOY_RUSO = 51,
		FVIS_SOY_RUSO_DISFRAZADO = 52,
		FVIS_SOY_ALEMAN_APUNTAME = 53
	}
}
