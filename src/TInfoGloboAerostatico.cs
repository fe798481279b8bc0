using UnityEngine;


//Informacion que se envia a la hora de iniciar la conduccion del globo aerostatico
//Esto es un destino concreto al que el globo aerostatico se dirige
public class TInfoGloboAerostatico {
	public TVector3 Destino;
	public TEstadoPublicoGloboAerostatico EstadoPublico;
	public TEstadoInternoGloboAerostatico EstadoInterno;
	public TEstadoPublicoGloboAerostatico GetEstadoPublico(  ) { return EstadoPublico; }
	public TEstadoInternoGloboAerostatico GetEstadoInterno(  ) { return EstadoInterno; }
	/// <summary>
	/// Reads and writes share this one order, so reordering these fields breaks existing saves.
	/// </summary>
	public int Serialise(ISavRW _pRW) {
		Destino = _pRW.savType( Destino);
		// Both states are stored as a byte, so their enum values must stay within 0 to 255.
		EstadoPublico = ( TEstadoPublicoGloboAerostatico)_pRW.savType( (byte)EstadoPublico);
		EstadoInterno = ( TEstadoInternoGloboAerostatico)_pRW.savType( (byte)EstadoInterno);
		return 0;
	}
}; // Fin clase TInfoGloboAerostatico
