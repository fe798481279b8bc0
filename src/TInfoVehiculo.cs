using UnityEngine;

/// <summary>
/// State of a vehicle or mounted gun owned by a CBicho: type, whether it can be taken, turret and
/// barrel turn managers, firing flag and the turret aiming limits.
/// </summary>
public class TInfoVehiculo
{
	//TIPO DEL VEHICULO
	private TTipoVehiculo TipoVehiculo;

	//Indica si el vehiculo puede ser cogido por el prota o no
	private bool bVehiculoCogible;

	// Algunas variables tienen algo de redundancia, sin embargo, es por justificación para poder tratar con vehiculos
	// que se cuelgan a posteriori como la ametralladora del kubel etc..

	//Indica si el vehiculo está andando
	private bool bEnMovimiento;

	//GESTORES DE GIROS: TORRETA Y CAÑON (USADO PARA TANQUE)
	private CGestorGiros pGestorGiroTorreta;
	private CGestorGiros pGestorGiroCanion;
	private TVector3 v3PosTorreta;

	//EJECUTANDO ORDEN DE DISPARO
	private bool bEjecutandoOrdenDisparo;

	//ANGULO ENCARAMIENTO TORRETA
	private CSectorAngular SectorAngular = new CSectorAngular();
	private bool bTieneLimiteAngular;
	private TAngulo aAngDer;
	private TAngulo aAngIz;
	private bool bLimAngMayorDe180;



	//------------------------------------------------------------------
	// Variables miembro
	//------------------------------------------------------------------
	private CBicho pPadre;					// El bicho que tiene el vehículo



	//------------------------------------------------------------------------ Inicializar
	public TInfoVehiculo()
	{
		bVehiculoCogible = false;
		bEnMovimiento = false;

		pGestorGiroTorreta = null;
		pGestorGiroCanion = null;
		v3PosTorreta = TVector3.Zero;

		bEjecutandoOrdenDisparo = false;

		// Angulo encaramiento torreta
		bTieneLimiteAngular = false;
		// Sector starts unset, so IsOk is expected to fail until SetLimitesAngulares succeeds.
		SectorAngular.End();
		bLimAngMayorDe180 = false;

		pPadre = null;
	}


	//------------------------------------------------------------------------ Get de TipoVehiculo: Willis CAMION KUBEL Scout
	public TTipoVehiculo GetTipoVehiculo()
	{
		return TipoVehiculo;
	}

	//------------------------------------------------------------------------ Indica si el vehiculo puede ser cogido o no por el prota
	public bool EsCogible()
	{
		return bVehiculoCogible;
	}

	//------------------------------------------------------------------------ Get de TGestorGirosTorreta
	public CGestorGiros GetGestorGirosTorreta()
	{
		return pGestorGiroTorreta;
	}

	//------------------------------------------------------------------------ Get de TGestorGirosCanion
	public CGestorGiros GetGestorGirosCanion()
	{
		return pGestorGiroCanion;
	}

	//------------------------------------------------------------------------ Get de la Posicion de la Torreta
	public TVector3 GetPosTorreta()
	{
		return v3PosTorreta;
	}

	//------------------------------------------------------------------------ Indica si esta ejecutando la orden de disparo
	public bool EjecutandoOrdenDeDisparo()
	{
		return bEjecutandoOrdenDisparo;
	}

	//------------------------------------------------------------------------ Indica si el Vehiculo esta en movimiento o no
	public bool EstaEnMovimiento()
	{
		return bEnMovimiento;
	}

	//------------------------------------------------------------------------ 
	public bool EsAnguloEncaramientoValido( TAngulo Angulo )
	{
		bool bRes = false;

		// A limit flagged but with a sector that is not ok leaves bRes false, so no angle is valid
		// in that case.
		if( bTieneLimiteAngular == true )
		{
			// Compruebo que los limites angulares estén inicializados
			if( SectorAngular.IsOk() == true )
			{
				// Compruebo si el angulo pertenece al sector
				CSectorAngular.TRelacion Relacion = SectorAngular.GetRelacionAngulo( Angulo );

				// With a normal limit only angles inside the sector are valid; with a limit over
				// 180 the stored sector is the reversed one, so angles to its right, its left or
				// giving REL_ERROR are the valid ones.
				if( bLimAngMayorDe180  == false )
				{
					// OJO: CONSIDERO QUE CRUZAR EL ANGULO IZ
					// PASA A REPRESENTAR CERO
					bRes = ( Relacion == CSectorAngular.TRelacion.REL_CONTENIDO );
				}
				else
				{
					// OJO: CONSIDERO QUE CRUZAR EL ANGULO IZ
					// PASA A REPRESENTAR CERO, EL RESTO DE ANGULOS
					// SON VALIDOS
					bRes = ( Relacion == CSectorAngular.TRelacion.REL_DERECHA ) ||  
						   ( Relacion == CSectorAngular.TRelacion.REL_IZQUIERDA ) ||
						   ( Relacion == CSectorAngular.TRelacion.REL_ERROR );
				}
			}
		}
		else
		{
			// No tiene limite angular, encarar en cualquier dirección
			bRes = true;
		}

		return bRes;
	}

	//------------------------------------------------------------------------ 
	public bool EsPuntoEncaramientoValido( TVector3 pPos )
	{
        bool bRes = false;

		if( bTieneLimiteAngular == true )
		{
			// Compruebo que los limites angulares estén inicializados
			if( SectorAngular.IsOk() == true )
			{
				// Compruebo si el angulo pertenece al sector
				TVector2 ObjetivoRelPadre = new TVector2();
				// Only x and y of the target relative to the owner are used, so height difference
				// never affects the check; needs SetPadre to have been called first or pPadre is
				// null here.
				ObjetivoRelPadre.x = pPos.x - pPadre.GetPos().x;
				ObjetivoRelPadre.y = pPos.y - pPadre.GetPos().y;

				CSectorAngular.TRelacion Relacion = SectorAngular.GetRelacionVector( ObjetivoRelPadre );

				// Same rule as EsAnguloEncaramientoValido, applied to the direction vector instead
				// of an angle.
				if( bLimAngMayorDe180 == false )
				{
					// OJO: CONSIDERO QUE CRUZAR EL ANGULO IZ
					// PASA A REPRESENTAR CERO
					bRes = ( Relacion == CSectorAngular.TRelacion.REL_CONTENIDO );
				}
				else
				{
					// OJO: CONSIDERO QUE CRUZAR EL ANGULO IZ
					// PASA A REPRESENTAR CERO, EL RESTO DE ANGULOS
					// SON VALIDOS
					bRes = ( Relacion == CSectorAngular.TRelacion.REL_DERECHA ) ||  
						   ( Relacion == CSectorAngular.TRelacion.REL_IZQUIERDA ) ||
						   ( Relacion == CSectorAngular.TRelacion.REL_ERROR );
				}
			}
		}
		else
		{
			// No tiene limite angular, encarar en cualquier dirección
			bRes = true;
		}

		return bRes;
	}

	//----------------------------------------------------- Versión método SOBRECARGADO de otro
	// ->>> Para vehículos que no vigilan direccionamiento
	public bool EsPuntoEncaramientoValido()
	{
		bool bRes = false;
		
		// Without a position this can only answer true when there is no angular limit; any limit
		// makes it false.
		if( bTieneLimiteAngular == false )
		{
			bRes = true;
		}
		
		return bRes;
	}

	//------------------------------------------------------------------------ 
	public int Serialise( ISavRW _pRW )
	{
		// Order of fields here is the save format; reading and writing both go through this
		// sequence, so fields must not be reordered or inserted without breaking older saves.
		TipoVehiculo = (TTipoVehiculo)_pRW.savType( (byte)TipoVehiculo );
		
		bVehiculoCogible = _pRW.savType( bVehiculoCogible );
		bEnMovimiento = _pRW.savType( bEnMovimiento );
		// Turret and barrel turn managers and pPadre are not saved; they must be set again after
		// loading.
		v3PosTorreta = _pRW.savType( v3PosTorreta );
		bEjecutandoOrdenDisparo = _pRW.savType( bEjecutandoOrdenDisparo );
		bTieneLimiteAngular = _pRW.savType( bTieneLimiteAngular );
		aAngDer = _pRW.savType( aAngDer );
		aAngIz = _pRW.savType( aAngIz );
		// The sector is saved as built, together with the raw limits and the over-180 flag, so
		// loading does not need to call SetLimitesAngulares again.
		SectorAngular.Serialise( _pRW );

		bLimAngMayorDe180 = _pRW.savType( bLimAngMayorDe180 );

		return 0;
	}


	//------------------------------------------------------------------------
	public CSectorAngular GetSectorAngular()
	{
		return SectorAngular;
	}


	//------------------------------------------------------
	// Métodos importantes para mantener posición torreta
	//------------------------------------------------------
	public void SetPadre( CBicho pPdr )
	{
		// A null owner is ignored, keeping any previous one.
		if( pPdr != null )
			pPadre = pPdr;
	}

	//------------------------------------------------------
	//------------------------------------------------------
	private CBicho GetPadre()
	{
		return pPadre;
	}



	//------------------------------------------------------------------------ 
	public void SetLimitesAngulares( TVector3 pPos , TAngulo aIz , TAngulo aDer )
	{
		// Valido tanto desde el derecho al izquierdo como al reves
		aAngDer = aDer;
		aAngIz = aIz;
		// The sector is first tried from left to right limit; if CSectorAngular rejects that
		// order, it is retried reversed and the limit is marked as wider than 180 degrees.
		bTieneLimiteAngular = SectorAngular.SetAngulos( pPos , aIz , aDer , true );
		if ( !bTieneLimiteAngular )
		{
			bTieneLimiteAngular = SectorAngular.SetAngulos( pPos , aDer , aIz , true );
			// Only true when the reversed order was accepted; if both orders fail there is no
			// limit and aiming is allowed in any direction.
			bLimAngMayorDe180 = bTieneLimiteAngular;
		}
		else
			bLimAngMayorDe180 = false;
	}

	//------------------------------------------------------------------------ 
	public bool TieneLimiteAngular()
	{
		return bTieneLimiteAngular;
	}

	//------------------------------------------------------------------------ 
	public bool LimiteAngularMasQue180()
	{
		return bLimAngMayorDe180;
	}

	//------------------------------------------------------------------------ Set de TTipoVehiculo: Canion Estatico o Ametralladora Estatica
	public void SetTipoVehiculo( TTipoVehiculo TVehiculo )
	{
		TipoVehiculo = TVehiculo;
	}

	//------------------------------------------------------------------------ Set de si el vehiculo es cogible o no
	public void SetVehiculoCogible( bool bEsCogible )
	{
		bVehiculoCogible = bEsCogible;
	}

	//------------------------------------------------------------------------ Set de TGestorGirosTorreta
	public void SetGestorGirosTorreta( CGestorGiros pGGTorreta )
	{
		// A null manager is ignored, so once set it cannot be cleared through this method.
		if( pGGTorreta != null )
			pGestorGiroTorreta = pGGTorreta;
	}

	//------------------------------------------------------------------------ Set de TGestorGirosCanion
	public void SetGestorGirosCanion( CGestorGiros pGGCanion )
	{
		if( pGGCanion != null )
			pGestorGiroCanion = pGGCanion;
	}

	//------------------------------------------------------------------------ Set de Posicion de la Torreta
	public void SetPosTorreta( TVector3 pPosTorr )
	{
		v3PosTorreta = pPosTorr;
	}

	//------------------------------------------------------------------------ Set de si esta ejecutando la orden de disparo
	public void SetEjecutandoOrdenDisparo( bool bVal )
	{
		bEjecutandoOrdenDisparo = bVal;
	}

	//------------------------------------------------------------------------ Set de si el Vehiculo esta en movimiento o no
	public void SetEnMovimiento( bool bVal )
	{
		bEnMovimiento = bVal;
	}


	//------------------------------------------------------------------------ Indica si se debe centrar respecto del centro segun el tipo de vehiculo
	public bool DeboCentrarRespectoDelCentro()
	{
		// Only the heavy static cannon returns false; every other type, including ones not listed,
		// returns true.
		bool bRes = true;

		switch( TipoVehiculo )
		{
			case TTipoVehiculo.TV_CANION_ESTATICO:
			bRes = false;
			break;

			case TTipoVehiculo.TV_CANION_ESTATICO_LIGERO:
			bRes = true;
			break;

			case TTipoVehiculo.TV_AMETRALLADORA_ESTATICA:
			bRes = true;
			break;

			case TTipoVehiculo.TV_WILLIS:
			break;

			case TTipoVehiculo.TV_KUBEL:
			break;

			case TTipoVehiculo.TV_SCOUT:
			break;

			case TTipoVehiculo.TV_CAMION:
			break;

			case TTipoVehiculo.TV_CAMION_JAPO:
			break;

			case TTipoVehiculo.TV_CAMION_ROTO:
			break;

			case TTipoVehiculo.TV_TANQUE:
			break;

			case TTipoVehiculo.TV_ZODIAC:
			break;

			case TTipoVehiculo.TV_PATRULLERA:
			break;
			
			case TTipoVehiculo.TV_BARCAZA:
			break;
		}		
		return bRes;
	}
}
