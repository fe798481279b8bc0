using UnityEngine;


//-----------------------------------------------------------------------------
// TPasajeroEntrando: Pasajero En Proceso de Entrada a Vehiculo
//-----------------------------------------------------------------------------
public class TPasajeroEntrando : ISavRWSerialise
{
	//------------------------------------------------------ Variables miembro
	public CBicho			pBichoAnfitrion;			// Puntero al vehiculo en el que va a subirse
	/// <summary>
	/// Entry record for a passenger getting into a host vehicle; the driver always uses seat 0.
	/// </summary>
	public CBicho			pBichoHuesped;				// Puntero al viajero
	public uint				uAsientoPasajero;			// Indica el asiento del pasajero (El CONDUCTOR SIEMPRE ES EL 0)
	public uint				uNumTicksPasados;			// Numero de ticks pasados durante la tranzicion
	public uint				uNumTicksRestante;			// Numero de ticks restantes para borrar pasajero
	public CBicho.TEstadoFisico		EstadoFisicoEntrada;



	//--------------------------------------------------------- Serialise
	public int Serialise( ISavRW _pRW )
	{
		// Host and passenger are saved as pointers so they are restored to the same objects after
		// loading; the field order below is the save format.
		pBichoAnfitrion = _pRW.savPtr( pBichoAnfitrion );
		pBichoHuesped = _pRW.savPtr( pBichoHuesped );
		uAsientoPasajero = _pRW.savType( uAsientoPasajero );
		uNumTicksPasados = _pRW.savType( uNumTicksPasados );
		uNumTicksRestante = _pRW.savType( uNumTicksRestante );
		// Physical state is stored as a byte, so TEstadoFisico values must fit in 0 to 255.
		EstadoFisicoEntrada = (CBicho.TEstadoFisico) _pRW.savType( (byte) EstadoFisicoEntrada );
		
		return 0;
	}
}




//------------------------------------------------------------------------ TPasajeroSaliendo
public class TPasajeroSaliendo : ISavRWSerialise
{
	//------------------------------------------------------------------------ Variables miembro

	public CBicho		pBicho;						// Puntero al pasajero
	/// <summary>
	/// Exit record for a passenger leaving the vehicle, with the position and angle it ends at;
	/// seat 0 is the driver.
	/// </summary>
	public uint			uAsientoQueOcupaba;			// Indica el asiento que ocupaba el pasajero (El CONDUCTOR SIEMPRE ES EL 0)
	public TVector3		vec3PosFinal;				// Posicion final del Bicho al terminar la transicion con suelo
	public TAngulo 		angAnguloFinal;				// Angulo final del Bicho al terminar la transicion
	public uint			uNumTicksPasados;			// Numero de ticks pasados durante la tranzicion
	public uint			uNumTicksRestante;			// Numero de ticks restantes para terminar la transicion


	//--------------------------------------------------------- Serialise
	public int Serialise( ISavRW _pRW )
	{
		// Field order is the save format and must match between save and load.
		pBicho = _pRW.savPtr( pBicho );
		uAsientoQueOcupaba = _pRW.savType( uAsientoQueOcupaba );
		vec3PosFinal = _pRW.savType( vec3PosFinal );
		angAnguloFinal = _pRW.savType( angAnguloFinal );
		uNumTicksPasados = _pRW.savType( uNumTicksPasados );
		uNumTicksRestante = _pRW.savType( uNumTicksRestante );
		
		return 0;
	}
}


//------------------------------------------------------------------------ TInfoPasajeroRecienSalido
public class TInfoPasajeroRecienSalido
{
	//------------------------------------------------------------------------ Variables miembro
	public CBicho			pBicho;						// Puntero al pasajero (P)
	/// <summary>
	/// Info about a passenger that has just left, including whether it was entering or driving and
	/// the optional exit sequence to use.
	/// </summary>
	public bool				bEstabaEntrando;			// Indica si el P estaba entrando (_->)
	public bool				bEstabaConduciendo;			// Indica si el P estaba conduciendo
	public uint				uAsientoQueOcupaba;			// Indica el asiento que ocupaba el P (EL CONDUCTOR SIEMPRE ES EL 0)

	public bool				bTieneSecSalir;				// Indica si el BICHO del PASAJERO tiene una seccuencia de salir definida 
	public bool				bHacerUsoDeSecSalir;
	public int				iSecSalir;					// Indice de la sequencia disponible
	public TVector3			vec3PosFinSalir;			// Posicion final resultado de la secuencia de salir 
	public TAngulo 			angAnguloFinSalir;			// Angulo Final resultado de la secuencia de salir	
	
	
	//--------------------------------------------------------- Serialise
	public int Serialise( ISavRW _pRW )
	{
		// Saved in declaration order; new fields must be appended to keep older saves readable.
		pBicho = _pRW.savPtr( pBicho );
		bEstabaEntrando = _pRW.savType( bEstabaEntrando );
		bEstabaConduciendo = _pRW.savType( bEstabaConduciendo );
		uAsientoQueOcupaba = _pRW.savType( uAsientoQueOcupaba );
	    bTieneSecSalir = _pRW.savType( bTieneSecSalir );
	    bHacerUsoDeSecSalir = _pRW.savType( bHacerUsoDeSecSalir );
	    iSecSalir = _pRW.savType( iSecSalir );
		vec3PosFinSalir = _pRW.savType( vec3PosFinSalir );
		angAnguloFinSalir = _pRW.savType( angAnguloFinSalir );

		return 0;
	}
}
