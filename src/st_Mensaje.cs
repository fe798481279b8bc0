using System; // Para uint
using UnityEngine;

/// <summary>
/// Describes one message an alarm sends: recipient, priority, type and delay, whether it is forced
/// on a late player, and whether it goes out only on the first activation.
/// </summary>
public class st_Mensaje {
	public EMsgFM Msg; // Tipo de mensaje a enviar
	public uint uFli; // A quien va dirigido el mensaje
	public EPrioridadMFM Prioridad; // Su prioridad
	public ETipoMFM Tipo; // Su tipo
	public int iRetardo; // Tiempo que tarda en enviarse el mensaje desde que se activa la alarma
	public bool bImprescindible; // Si tiene esta marca significa que aunque llegue tarde a un jugador, se le va a forzar a que lo vea aunque sea fuera de tiempo
	public bool bSoloUnaVez; // Aunque se active varias veces la alarma, el mensaje se enviara solo la primera vez
	public bool bBuscarEnStrLocal; // Buscar la frase a mostrar en el string local de la intendencia
}
