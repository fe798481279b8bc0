/// <summary>
/// Message data for a passenger entering: passenger, entry physical state, animation flag.
/// </summary>
public class TMsgPasajeroAEntrar
{
	public TPasajero pPasajero;

	public CBicho.TEstadoFisico EstadoFisicoEntrada;

	public bool bUsarAnimacion;
}
