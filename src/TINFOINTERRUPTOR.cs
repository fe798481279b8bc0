/// <summary>
/// Holds a switch's shared data as a bicho's type info: its type code (one of the TI_ constants),
/// on state, long-view flag and camera view. Serialise saves these in a fixed order.
/// </summary>
public class TINFOINTERRUPTOR
{
	public const uint TI_NULO = 0u;

	public const uint TI_RUEDA = 1u;

	public const uint TI_PALANCA = 2u;

	public const uint TI_GENERICO = 4u;

	public TInfoPosDramatica InfoVentanaDramatica = new TInfoPosDramatica();

	public uint uTipoInterruptor;

	public bool bTiempoVisualizacionLargo;

	public bool bEncendido;

	/// <summary>
	/// Copies the camera view into the given object field by field; a null target is ignored.
	/// </summary>
	public void GetDatosPosVentanaDramatica(TInfoPosDramatica pInfoPosDramatica)
	{
		if (pInfoPosDramatica != null)
		{
			pInfoPosDramatica.AngGiro.CopyFrom(InfoVentanaDramatica.AngGiro);
			pInfoPosDramatica.AngIncl.CopyFrom(InfoVentanaDramatica.AngIncl);
			pInfoPosDramatica.fNivelZoom = InfoVentanaDramatica.fNivelZoom;
			pInfoPosDramatica.Pos.CopyFrom(InfoVentanaDramatica.Pos);
			pInfoPosDramatica.uEscenario = InfoVentanaDramatica.uEscenario;
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		uTipoInterruptor = _pRW.savType(uTipoInterruptor);
		bTiempoVisualizacionLargo = _pRW.savType(bTiempoVisualizacionLargo);
		bEncendido = _pRW.savType(bEncendido);
		InfoVentanaDramatica.Serialise(_pRW);
		return 0;
	}
}
