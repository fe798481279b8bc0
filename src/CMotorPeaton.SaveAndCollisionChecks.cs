/*
 * Saves and loads the pedestrian motor's state, and tests whether other creatures or special
 * collision volumes block a proposed position. Serialise passes every field through the ISavRW
 * object and assigns the result back, so one fixed sequence of calls serves both saving and
 * loading. It runs the base class first, then this class's fields, then the derived classes' data
 * through MiSav. The collision path starts at OtrosBichosImpidenMoverme, which walks the target
 * sector's avoidable entities. For each creature it calls BichoImpideMoverme, which hands off to
 * OtroBichoColisionaMiMovimiento, and it records the first blocking creature in
 * m_pBichoImpideMoverme. Teleport checks reuse the same test.
 */
using System;
using System.Dynamic;
using System.Runtime.ExceptionServices;

using UnityEngine;

using Newtonsoft.Json;


public partial class CMotorPeaton : CMotor
{
	/// <summary>
	/// Each field is passed to the reader-writer and assigned back, so the same line writes the
	/// current value when saving and takes the loaded value when reading. The stream is positional,
	/// so the order of these calls must stay identical in both directions; reordering, inserting or
	/// removing a call changes where every later field is read from.
	/// </summary>
	public override int Serialise( ISavRW _pRW )
	{
		int iOk = 0;

		// Before loading, the motor's variables are reset by BorraVars, so the load starts from a
		// cleared state rather than from whatever the object held before.
		if ( _pRW.IsReading() )
		{
			BorraVars();
		}

		// Base class state comes first in the stream, ahead of every field below, in both
		// directions.
		base.Serialise( _pRW );

		// The whole block is gated by IsOk; when it is false, none of this class's fields or the
		// derived classes' data are written or read, and the stream ends after the base class
		// data.
		if ( IsOk() )
		{
			m_fRadioVolRender		= _pRW.savType( m_fRadioVolRender );
			m_uEstado				= _pRW.savType( m_uEstado );
			m_uEstadoPausa			= _pRW.savType( m_uEstadoPausa );
			m_bSubidaAutomatica		= _pRW.savType( m_bSubidaAutomatica );
			m_bCorrigioConPared		= _pRW.savType( m_bCorrigioConPared );
			// References to other objects go through savPtr instead of savType, on both the save
			// and the load side.
			m_pEscala				= _pRW.savPtr(  m_pEscala  );	// Ptr
			m_pGancho				= _pRW.savPtr(  m_pGancho  );	// Ptr
			m_pVentana				= _pRW.savPtr(  m_pVentana );	// Ptr
			// Nested objects serialise themselves at this exact point in the sequence, so their
			// data sit between the surrounding fields.
			m_PosCableGarfio.Serialise( _pRW );
			m_pPoste				= _pRW.savPtr(  m_pPoste  );	// Ptr
			m_pBichoQueNoDeboEmpujar= _pRW.savPtr(  m_pBichoQueNoDeboEmpujar  );	// Ptr
			m_pBichoImpideMoverme	= _pRW.savPtr(  m_pBichoImpideMoverme  );	// Ptr
			m_pBichoQueMeAtropella	= _pRW.savPtr(  m_pBichoQueMeAtropella  );	// Ptr
			m_pPuerta				= _pRW.savPtr(  m_pPuerta  );	// Ptr
			m_pCable				= _pRW.savPtr(  m_pCable  );	// Ptr
			m_pPared				= _pRW.savPtr(  m_pPared  );	// Ptr
			m_pParedARebasar		= _pRW.savPtr(  m_pParedARebasar  );	// Ptr
			m_pSectorDondeCaigo		= _pRW.savPtr(  m_pSectorDondeCaigo  );	// Ptr
			m_pParedSaltoAcantilado	= _pRW.savPtr(  m_pParedSaltoAcantilado  );	// Ptr
			m_iTramoARebasar		= _pRW.savType( m_iTramoARebasar );
			m_bAgachado				= _pRW.savType( m_bAgachado );
			m_bSubiendo				= _pRW.savType( m_bSubiendo );
			m_bInercias				= _pRW.savType( m_bInercias );
			m_bApartable			= _pRW.savType( m_bApartable );
			m_bApartableInterno		= _pRW.savType( m_bApartableInterno );
			m_bApartableInternoPrePausa = _pRW.savType( m_bApartableInternoPrePausa );
			m_uMaxSecExplosion		= _pRW.savType( m_uMaxSecExplosion );
			m_uSecExplosionUsada	= _pRW.savType( m_uSecExplosionUsada );
			m_uVariacionAndar		= _pRW.savType( m_uVariacionAndar );
			m_bTieneSecuenciasSigiloso	= _pRW.savType( m_bTieneSecuenciasSigiloso );
			m_bTieneNuevasSecuenciasNadar = _pRW.savType( m_bTieneNuevasSecuenciasNadar );
			m_bTieneSecuenciaNadarLento = _pRW.savType( m_bTieneSecuenciaNadarLento );
			m_bTieneSecuenciasInclinarseCorriendo = _pRW.savType( m_bTieneSecuenciasInclinarseCorriendo );
			m_bDerribandoPuerta		= _pRW.savType( m_bDerribandoPuerta );
			m_bGirandoConAnim		= _pRW.savType( m_bGirandoConAnim );
			m_bLanzadaSALTO_BARANDA_T4 = _pRW.savType( m_bLanzadaSALTO_BARANDA_T4 );
			m_bEnganchateACable		= _pRW.savType( m_bEnganchateACable );
			m_bPosteColocado		= _pRW.savType( m_bPosteColocado );
			m_bApostadoEnPoste		= _pRW.savType( m_bApostadoEnPoste );
			m_vPosTreparPoste		= _pRW.savType( m_vPosTreparPoste );
			m_vPosPoste				= _pRW.savType( m_vPosPoste );
			m_bEscalandoHaciaValla	= _pRW.savType( m_bEscalandoHaciaValla );
			m_uTicksSinSerApartado	= _pRW.savType( m_uTicksSinSerApartado );
			m_uNumColisionesPeatones= _pRW.savType( m_uNumColisionesPeatones );
			m_uNumColisionesMasPrioritarias = _pRW.savType( m_uNumColisionesMasPrioritarias );
			m_uFuncValidezSectores	= _pRW.savType( m_uFuncValidezSectores );
			m_uSecSalirEsquina		= _pRW.savType( m_uSecSalirEsquina );
			m_uSecEsconderseEsquina = _pRW.savType( m_uSecEsconderseEsquina );
			m_uSecAsomadoEsquina	= _pRW.savType( m_uSecAsomadoEsquina );
			m_uSecEscondidoEsquina	= _pRW.savType( m_uSecEscondidoEsquina );
			m_fAlturaEnPie			= _pRW.savType( m_fAlturaEnPie );
			m_fTopEscalada			= _pRW.savType( m_fTopEscalada );
			m_fZAntigua				= _pRW.savType( m_fZAntigua );
			m_bEnHabitaculo			= _pRW.savType( m_bEnHabitaculo );
			m_bPuedesBucear			= _pRW.savType( m_bPuedesBucear );
			m_bCorriendo			= _pRW.savType( m_bCorriendo );
			m_bPrimerNodoDeRuta		= _pRW.savType( m_bPrimerNodoDeRuta );
			m_bPegadoParedHaciaIzquierda = _pRW.savType( m_bPegadoParedHaciaIzquierda );
			m_bEstabaAgachado		= _pRW.savType( m_bEstabaAgachado );
			m_bHaTerminadoDePalmar	= _pRW.savType( m_bHaTerminadoDePalmar );
			m_bPalmando				= _pRW.savType( m_bPalmando );
			m_bOrdenActualFallara   = _pRW.savType( m_bOrdenActualFallara );
			m_bImpulsadoForzosamente= _pRW.savType( m_bImpulsadoForzosamente );
			m_bImpulsadoForzosamenteAnterior = _pRW.savType( m_bImpulsadoForzosamenteAnterior );
			m_bDeLadoDerecho		= _pRW.savType( m_bDeLadoDerecho );
			m_bPreGirandoGotoBuscador= _pRW.savType( m_bPreGirandoGotoBuscador );
			m_bGotoVelAcercandose	= _pRW.savType( m_bGotoVelAcercandose );
			m_bAnimFrenando			= _pRW.savType( m_bAnimFrenando );
			m_bPrimerTickTrasGiroComienzo= _pRW.savType( m_bPrimerTickTrasGiroComienzo );
			m_bMovimientoFluido		= _pRW.savType( m_bMovimientoFluido );
			m_bApostadoEsquinaIzquierda = _pRW.savType( m_bApostadoEsquinaIzquierda );
			m_PasoPrecalculado		= _pRW.savType( m_PasoPrecalculado );
			m_PasoAngularPrecalculado = _pRW.savType( m_PasoAngularPrecalculado );
			m_PosFijaEsquina		= _pRW.savType( m_PosFijaEsquina );
			m_bRunGiradoTeclas		= _pRW.savType( m_bRunGiradoTeclas );
			m_bRunAceleradoTeclas	= _pRW.savType( m_bRunAceleradoTeclas );
			m_bAnteriorRunAceleradoTeclas = _pRW.savType( m_bAnteriorRunAceleradoTeclas );
			m_bZMovidaTeclas		= _pRW.savType( m_bZMovidaTeclas );
			m_bTeclaTurbo			= _pRW.savType( m_bTeclaTurbo );
			m_fVelTeclasNormal		= _pRW.savType( m_fVelTeclasNormal );
			m_fVelTeclasTurbo		= _pRW.savType( m_fVelTeclasTurbo );
			m_bControlableTeclas	= _pRW.savType( m_bControlableTeclas );
			m_bIniciativaMovimientoTeclasTurbo = _pRW.savType( m_bIniciativaMovimientoTeclasTurbo );
			m_bMuertoBajoAgua		= _pRW.savType( m_bMuertoBajoAgua );
			m_bMuertoAguaPuedeHundirse = _pRW.savType( m_bMuertoAguaPuedeHundirse );
			m_fMuertoVelCorriente	= _pRW.savType( m_fMuertoVelCorriente );

			// The animation flags object writes or reads its own data here, between the explosion,
			// movement and control fields above and the animation timer fields below.
			m_FlagsAnims.Serialise( _pRW );

			m_uTimerAnim			= _pRW.savType( m_uTimerAnim );
			m_fFrameAct				= _pRW.savType( m_fFrameAct );
			m_uSecLibreGen			= _pRW.savType( m_uSecLibreGen );
			m_uSecLibreGen2			= _pRW.savType( m_uSecLibreGen2 );
			m_uTickMarcaTiempo		= _pRW.savType( m_uTickMarcaTiempo );
			m_uTickMarcaTiempoExtra	= _pRW.savType( m_uTickMarcaTiempoExtra );
			m_uNumTicksParabola		= _pRW.savType( m_uNumTicksParabola );
			m_uCntr					= _pRW.savType( m_uCntr );
			// Each enum is stored as a single byte: it is cast to byte before the call and cast
			// back to the enum type on return, so only values that fit in one byte round-trip.
			m_EstadoFisicoDestino	= (CBicho.TEstadoFisico)_pRW.savType( (byte)m_EstadoFisicoDestino);	// Enum de tipo byte
			m_uVariacionLlevandoAlgo= (VariacionLlevandoAlgo)_pRW.savType( (byte)m_uVariacionLlevandoAlgo );	// Enum de tipo byte
			m_bSaltoVallaDesdeDerecha= _pRW.savType( m_bSaltoVallaDesdeDerecha );
			m_fZBaseSalto			= _pRW.savType( m_fZBaseSalto );
			m_fAlturaARebasarSalto	= _pRW.savType( m_fAlturaARebasarSalto );
			m_fAParabola			= _pRW.savType( m_fAParabola );
			m_fBParabola			= _pRW.savType( m_fBParabola );
			m_bPasoPorVentanaACanalon= _pRW.savType( m_bPasoPorVentanaACanalon );
			m_bPasoPorVentanaAEscala = _pRW.savType( m_bPasoPorVentanaAEscala );
			m_bPasoPorVentanaAGancho = _pRW.savType( m_bPasoPorVentanaAGancho );
			m_bSaltoVentanaImpulsadoLargo = _pRW.savType( m_bSaltoVentanaImpulsadoLargo );
			m_vPosSaltandoVentanaImpulsado = _pRW.savType( m_vPosSaltandoVentanaImpulsado );
			m_fVelSaltandoImpulsadoPrimerTick = _pRW.savType( m_fVelSaltandoImpulsadoPrimerTick );
			m_bPasaCableReverse		= _pRW.savType( m_bPasaCableReverse );
			m_bSumergirse			= _pRW.savType( m_bSumergirse );
			m_bOrdenPreviaSumergirse= _pRW.savType( m_bOrdenPreviaSumergirse );
			m_vRetrocesoSaltoAcantilado = _pRW.savType( m_vRetrocesoSaltoAcantilado );
			m_vPosRefSaltoAcantilado = _pRW.savType( m_vPosRefSaltoAcantilado );
			m_iEscenarioAntesDeSumergirse = _pRW.savType( m_iEscenarioAntesDeSumergirse );
			m_bCaeDeCabeza			= _pRW.savType( m_bCaeDeCabeza );
			m_VecVelTrasImpulsoForzoso = _pRW.savType( m_VecVelTrasImpulsoForzoso );
			m_uTimerAnimTrasImpulsoForzoso = _pRW.savType( m_uTimerAnimTrasImpulsoForzoso );
			m_uTimerFrenando		= _pRW.savType( m_uTimerFrenando );
			m_enmTipoAnimalTorsionable = (TTipoAnimalTorsionable)_pRW.savType( (byte)m_enmTipoAnimalTorsionable ); // Enum de tipo byte
			// The torsion arrays go through savStandardSerialise rather than savType, one call per
			// array, in the same order when saving and loading.
			m_afDestTorsionMorsa	= _pRW.savStandardSerialise( m_afDestTorsionMorsa );
			m_afCurrTorsionMorsa	= _pRW.savStandardSerialise( m_afCurrTorsionMorsa );
			m_afAceleracionTorsionMorsa	= _pRW.savStandardSerialise( m_afAceleracionTorsionMorsa );
			m_afMaxTorsionMorsa		= _pRW.savStandardSerialise( m_afMaxTorsionMorsa );
			m_afMaxVelAngTorsionMorsa = _pRW.savStandardSerialise( m_afMaxVelAngTorsionMorsa );
			m_afDestTorsionCocodrilo = _pRW.savStandardSerialise( m_afDestTorsionCocodrilo );	
			m_afCurrTorsionCocodrilo = _pRW.savStandardSerialise( m_afCurrTorsionCocodrilo );	
			m_afAceleracionTorsionCocodrilo	= _pRW.savStandardSerialise( m_afAceleracionTorsionCocodrilo );
			m_afMaxTorsionCocodrilo	= _pRW.savStandardSerialise( m_afMaxTorsionCocodrilo );
			m_afMaxVelAngTorsionCocodrilo = _pRW.savStandardSerialise( m_afMaxVelAngTorsionCocodrilo );
			m_TipoFinGotoBuscador	= (TFinGotoBusc)_pRW.savType( (byte)m_TipoFinGotoBuscador );		// Enum de tipo byte
			m_fInclinacionCorriendo  = _pRW.savType( m_fInclinacionCorriendo );
			m_fInclinacionCorriendoDeseada  = _pRW.savType( m_fInclinacionCorriendoDeseada );
			m_uTipoActividad		= _pRW.savType( m_uTipoActividad );
			m_ModoHorizontalMotor	= (ModoHorizontalMotor)_pRW.savType( (byte)m_ModoHorizontalMotor );	// Enum de tipo byte
			m_Modo3DFreeMotor		= (Modo3DFreeMotor)_pRW.savType( (byte)m_Modo3DFreeMotor );				// Enum de tipo byte
			m_ModoIninterrumpibleMotor = (ModoIninterrumpibleMotor)_pRW.savType( (byte)m_ModoIninterrumpibleMotor ); // Enum de tipo byte
			m_ModoEstaticoMotor		= (ModoEstaticoMotor)_pRW.savType( (byte)m_ModoEstaticoMotor );			// Enum de tipo byte
			// These three embedded state objects serialise in place, in this order, between the
			// byte-sized mode enums and the angle fields.
			m_DescPosFinalOrden.Serialise( _pRW );
			m_EstadoEstaticoDinamico.Serialise( _pRW );
			m_UsaAnim.Serialise( _pRW );
			m_AngDeseado			= _pRW.savType( m_AngDeseado );
			m_AngDeseadoFinAnim		= _pRW.savType( m_AngDeseadoFinAnim );
			m_VelAngMax				= _pRW.savType( m_VelAngMax );
			m_VelAngDeseada			= _pRW.savType( m_VelAngDeseada );
			m_VelAngActual			= _pRW.savType( m_VelAngActual );
			m_AcelAngMax			= _pRW.savType( m_AcelAngMax );
			m_VelAngOrdenGira		= _pRW.savType( m_VelAngOrdenGira );
			m_aIncAngulo			= _pRW.savType( m_aIncAngulo );
			m_aAcumuladorAngulo		= _pRW.savType( m_aAcumuladorAngulo );
			m_v3PosFinal			= _pRW.savType( m_v3PosFinal );
			m_Destino				= _pRW.savType( m_Destino );
			m_fZFinDesencaramandose = _pRW.savType( m_fZFinDesencaramandose );
			m_DestinoOriginal		= _pRW.savType( m_DestinoOriginal );
			m_DestinoSiguiente		= _pRW.savType( m_DestinoSiguiente );
			m_iContEsquivPeatones	= _pRW.savType( m_iContEsquivPeatones );
			m_bHayDestinoSiguiente	= _pRW.savType( m_bHayDestinoSiguiente );
			m_VecVelocidad			= _pRW.savType( m_VecVelocidad );
			m_fVelZ					= _pRW.savType( m_fVelZ );
			m_fVelMax				= _pRW.savType( m_fVelMax );
			m_fVelDeseada			= _pRW.savType( m_fVelDeseada );
			m_fAcelMax				= _pRW.savType( m_fAcelMax );
			m_fZInicioCaida			= _pRW.savType( m_fZInicioCaida );
			m_uNumImpulsos			= _pRW.savType( m_uNumImpulsos );
			m_fInterpol3DZIni		= _pRW.savType( m_fInterpol3DZIni );
			m_fInterpol3DDistMax	= _pRW.savType( m_fInterpol3DDistMax );
			m_AcelAng3DFree			= _pRW.savType( m_AcelAng3DFree );
			m_fPitchInclinacionHumano = _pRW.savType( m_fPitchInclinacionHumano );
			m_Impulso				= _pRW.savType( m_Impulso );
			m_bResbalandoHundirse	= _pRW.savType( m_bResbalandoHundirse );
			m_bDestinoDelantePared	= _pRW.savType( m_bDestinoDelantePared );
			m_PosPegadoPared		= _pRW.savType( m_PosPegadoPared );
			m_VecPared				= _pRW.savType( m_VecPared );
			m_VecNormalPared		= _pRW.savType( m_VecNormalPared );
			m_bParedRebasada		= _pRW.savType( m_bParedRebasada );
			m_bActualizarRecienEmergido = _pRW.savType( m_bActualizarRecienEmergido );
			m_PosCaidaSafe.Serialise( _pRW );
			m_pSectorFijoEsquina	= _pRW.savPtr( m_pSectorFijoEsquina );
			m_pSectorCaida			= _pRW.savPtr( m_pSectorCaida );
			m_pSectorFinalEmerger	= _pRW.savPtr( m_pSectorFinalEmerger );
			m_v3PosFinalEmerger		= _pRW.savType( m_v3PosFinalEmerger );
			m_bTransferirAlEmerger	= _pRW.savType( m_bTransferirAlEmerger );
			m_fOldRadioVolRender	= _pRW.savType( m_fOldRadioVolRender );
			m_DestinoParcialFachada	= _pRW.savType( m_DestinoParcialFachada );
			m_DestinoFinalEnLaOtraFachada = _pRW.savType( m_DestinoFinalEnLaOtraFachada );
			m_aIncAnguloRefCambioFachada = _pRW.savType( m_aIncAnguloRefCambioFachada );
			m_aIncAnguloBichoCambioFachada = _pRW.savType( m_aIncAnguloBichoCambioFachada );
			m_v3EjeGiroCambioFachada = _pRW.savType( m_v3EjeGiroCambioFachada );
			m_pFachada				= _pRW.savPtr( m_pFachada );
			m_v3VecAvanceHorizontal = _pRW.savType( m_v3VecAvanceHorizontal );
			m_pSectorCaida			= _pRW.savPtr( m_pSectorCaida );	// Ptr
			m_vPosicionCaida		= _pRW.savType( m_vPosicionCaida );
			m_bUsandoAnimacion		= _pRW.savType( m_bUsandoAnimacion );
			m_bEncararEscalas		= _pRW.savType( m_bEncararEscalas );
			m_fVelEscalada			= _pRW.savType( m_fVelEscalada );
			m_pFachadaDestino		= _pRW.savPtr(  m_pFachadaDestino );
			m_enmTipoElementoEnTejado =  (TTipoElementoEnTejado) _pRW.savType( (byte) m_enmTipoElementoEnTejado );	// Enum de tipo byte
			m_bOrdenSobrepasarFachadaPorArriba = _pRW.savType( m_bOrdenSobrepasarFachadaPorArriba );
			m_bOrdenCambioDeFachada = _pRW.savType( m_bOrdenCambioDeFachada );
			m_bOrdenBajadDeFachada	= _pRW.savType( m_bOrdenBajadDeFachada );
			m_aAnguloAcumuladoPosRefCambioFachada = _pRW.savType( m_aAnguloAcumuladoPosRefCambioFachada);				
			m_aAnguloAcumuladoPosBichoCambioFachada = _pRW.savType( m_aAnguloAcumuladoPosBichoCambioFachada );				
			m_v3PosInicialCambioFachada = _pRW.savType( m_v3PosInicialCambioFachada );
			m_aAngInicialCambioFachada = _pRW.savType( m_aAngInicialCambioFachada );
			m_pSectorInicialCambioFachada = _pRW.savPtr(  m_pSectorInicialCambioFachada );
			m_uLongSecCambioFachada	= _pRW.savType( m_uLongSecCambioFachada );
			m_uNumFaseAnimSaltarDesdeFachada = _pRW.savType( m_uNumFaseAnimSaltarDesdeFachada );
			m_uNumFaseAnimMorirEnFachada = _pRW.savType( m_uNumFaseAnimMorirEnFachada );
			m_bLanzadaSecFachadaSaltoT3 = _pRW.savType( m_bLanzadaSecFachadaSaltoT3 );
			m_bLanzadaSecCaerseHeridoDesdeFachadaT3 = _pRW.savType( m_bLanzadaSecCaerseHeridoDesdeFachadaT3 );
			m_bPonerAnimacionCambioFachada = _pRW.savType( m_bPonerAnimacionCambioFachada );
			m_bPosicionAjustadaSalirFachadaArriba = _pRW.savType( m_bPosicionAjustadaSalirFachadaArriba );
			m_bMovimientoRealInvertivo = _pRW.savType( m_bMovimientoRealInvertivo );
			m_pBichoAIgnorar		= _pRW.savPtr( m_pBichoAIgnorar );	// Ptr
			m_pBichoAEsquivar		= _pRW.savPtr( m_pBichoAEsquivar );	// Ptr
			m_iUltimoEsquivableEdgeIni = _pRW.savType( m_iUltimoEsquivableEdgeIni );
			m_iUltimoEsquivableEdgeEnd= _pRW.savType( m_iUltimoEsquivableEdgeEnd );
			m_bUltimoEsquivableClockwise= _pRW.savType( m_bUltimoEsquivableClockwise );
			m_pVentanaVolando		= _pRW.savPtr( m_pVentanaVolando );	// Ptr
			m_bEstoySiendoEsquivado	= _pRW.savType( m_bEstoySiendoEsquivado );
			m_bDeboEsquivarPeatones	= _pRW.savType( m_bDeboEsquivarPeatones );
			m_fRadioZonaChoque		= _pRW.savType( m_fRadioZonaChoque );
			m_fOffsetZonaChoque		= _pRW.savType( m_fOffsetZonaChoque );
			m_pBichoEnColisionEnZonaChoque = _pRW.savPtr( m_pBichoEnColisionEnZonaChoque );	// Ptr
			m_bMoviendoConControlPad= _pRW.savType( m_bMoviendoConControlPad );
			m_bMoviendoConControlPadFachada_Vertical = _pRW.savType( m_bMoviendoConControlPadFachada_Vertical );
			m_bMoviendoConControlPadFachada_Avance = _pRW.savType( m_bMoviendoConControlPadFachada_Avance );
			m_bPrimerGiroControlPad	= _pRW.savType( m_bPrimerGiroControlPad );
			m_bPrimerTickEnTransfer	= _pRW.savType( m_bPrimerTickEnTransfer );
			m_AnguloControlPad		= _pRW.savType( m_AnguloControlPad );
			m_bUltimoMovimientoVertical = _pRW.savType( m_bUltimoMovimientoVertical );
			m_bUltimoMovimientoHorizontal = _pRW.savType( m_bUltimoMovimientoHorizontal );
			m_bUltimoMovimientoAvance= _pRW.savType( m_bUltimoMovimientoAvance );
			m_iTimerSonido			= _pRW.savType( m_iTimerSonido );
			m_fLambdaConPared		= _pRW.savType( m_fLambdaConPared );
			m_fZInicioCaida			= _pRW.savType( m_fZInicioCaida );
			m_ucAccionesRecientes	= _pRW.savType( m_ucAccionesRecientes );
            m_ucTimeAutotransferReciente = _pRW.savType(m_ucTimeAutotransferReciente);
            m_pSectorAutotransfer   = _pRW.savPtr(m_pSectorAutotransfer);

            // Derived classes' data are placed after all of this class's fields, so they load only
            // once the state above has been restored.
            MiSav( _pRW );		// Llama al método de Serialise de las clases derivadas.
		}
		// iOk is set to 0 and not changed afterwards, so the method returns 0 whether it read or
		// wrote.
		return( iOk );
	}

    /// <summary>
    /// This is the current-state case of the collision test: the other creature is checked at its
    /// present position and angle.
    /// </summary>
    protected override bool BichoImpideMoverme( TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho )
	{
        return OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.m_DescPos.Posicion, pOtroBicho.GetAngulo() );
	}

    /// <summary>
    /// Blocking needs all of the following: both creatures are in a sector, the other has a
    /// collision volume, the other's collision type is strictly lower than mine, both sectors are
    /// on the same map, and my proposed position point lies inside the other's volume at its given
    /// position and angle. Equal collision types never block. A final vertical overlap test can
    /// still clear the result.
    /// </summary>
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho,TVector3 PosicionOtro, TAngulo AnguloOtro)
    {
        CVolColision pOtroBichoVolCol = pOtroBicho.GetVolColision();

        // The && chain short-circuits, so GetMapa is called only after both sectors have been
        // confirmed non-null, and the intersection test runs only when every earlier condition
        // holds.
        bool bImpide = (pOtroBicho.GetSector() != null) && (m_pBicho.GetSector() != null) && (pOtroBichoVolCol != null) &&
            (pOtroBicho.GetTipoColision() < m_pBicho.GetTipoColision()) &&
            (pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa()) &&
            CVolColision.SiIntersecaPuntualConVolumen(EstEstDin.Posicion, pOtroBichoVolCol, PosicionOtro, AnguloOtro); // Choca conmigo.
        // Tengo la misma condición de choque. Si el primer ente es más alto que me sobrepasa, ya estoy fuera de su camino.
        if (bImpide)
        {
            // This uses my own collision volume's height without a null check;
            // OtrosBichosImpidenMoverme confirms that volume exists before reaching here.
            float fMiTope = EstEstDin.Posicion.z + m_pBicho.GetVolColision().GetAltura();
            float fOtroTope = PosicionOtro.z + pOtroBichoVolCol.GetAltura();
            // Es imposible que en el eje Z estén totalmente fuera el uno del otro porque la detección de colisión sólo
            // sirve para choques puntuales.
            bImpide = !((EstEstDin.Posicion.z > fOtroTope) || (PosicionOtro.z > fMiTope));
        }

        return bImpide;
    }

    /// <summary>
    /// The result comes from the motor's stored state: it is legal only if that state has a sector
    /// and VolumenEnSectoresValidos also returns true.
    /// </summary>
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        return ((m_EstadoEstaticoDinamico.pSector != null) && (VolumenEnSectoresValidos()));
    }

    /// <summary>
    /// The method returns true at the first blocker found, in the order of the target sector's list
    /// of avoidable entities. It never blocks when my volume or sector is missing, when the target
    /// state has no sector or no avoidable list, or while the activity is ACTIVIDAD_TREPANDO_POSTE.
    /// </summary>
    public override bool OtrosBichosImpidenMoverme(TEstadoEstaticoDinamico EstEstDin)
    {
        bool bSiHayImpedimentos = false;

        // The recorded blocker is cleared on every call, so a creature found in an earlier check
        // is not reported again. It stays null when nothing blocks, and also when only a special
        // volume blocks.
        m_pBichoImpideMoverme = null;
        if ((m_pBicho.GetVolColision() != null) && (m_pBicho.GetSector() != null) && (m_uTipoActividad != (int)TipoActividad.ACTIVIDAD_TREPANDO_POSTE) && (m_uTipoActividad != (int)TipoActividad.ACTIVIDAD_TREPANDO_POSTE) &&
            (EstEstDin.pSector != null) && (EstEstDin.pSector.m_pEntesEsquivables != null))
        {
            // The count is read once before the loop, so the entries checked are those present
            // when the loop starts.
            int iNBichosColisionables = EstEstDin.pSector.m_pEntesEsquivables.Cuenta();

            // The loop condition includes !bSiHayImpedimentos, so scanning stops right after the
            // first impediment and later entries are not examined.
            for (int iInd = 0; (iInd < iNBichosColisionables) && (!bSiHayImpedimentos); iInd++)
            {
                TAlgoEsquivable pAlgoEsquivable = EstEstDin.pSector.m_pEntesEsquivables.GetElem(iInd);
                if (pAlgoEsquivable.EsUnBicho())
                {
                    CBicho pOtroBicho = pAlgoEsquivable.GetBicho();
                    // The motor's own creature is skipped, as is the creature returned by
                    // GetBichoHabitaculoEnElQueEsta, so neither of them can block movement.
                    if ((m_pBicho != pOtroBicho) && (m_pBicho.GetBichoHabitaculoEnElQueEsta() != pOtroBicho) && (BichoImpideMoverme(EstEstDin,pOtroBicho)))
                    {
                        m_pBichoImpideMoverme = pOtroBicho;
                        bSiHayImpedimentos = true;
                    }
                }
                else if (pAlgoEsquivable.EsUnVolEspecial())
                {
                    TVolColEspecial pVolEspecial = pAlgoEsquivable.GetVolEspecial();

                    if (pVolEspecial.EsChocable() &&
                        (VolumenImpideMoverme(EstEstDin, pVolEspecial.pVolCol, pVolEspecial.pSector, pVolEspecial.vPos, pVolEspecial.tAng)))
                    {
                        bSiHayImpedimentos = true;
                    }
                }
            }
        }

        return bSiHayImpedimentos;
    }

    /// <summary>
    /// Teleporting uses exactly the same blocking test as ordinary movement, including the update
    /// of m_pBichoImpideMoverme.
    /// </summary>
    public override bool OtrosBichosImpidenTeleportarme( TEstadoEstaticoDinamico EstEstDin)
    {
		return OtrosBichosImpidenMoverme( EstEstDin );
    }

    /// <summary>
    /// The base class reaches the motor's stored static/dynamic state through this override; it is
    /// the same m_EstadoEstaticoDinamico field that Serialise saves and PosicionEnMapaEsLegal
    /// checks.
    /// </summary>
    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        return m_EstadoEstaticoDinamico;
    }
}
