using UnityEngine;

// aleman script data

public partial class CAlemanScript: CCompor
{
	/// <summary>
	/// Each call below both writes and reads. On save it writes the current value, and on load it
	/// assigns back the value read. The order of these calls is the save layout, so reordering,
	/// inserting or removing one shifts every later field and breaks existing saves.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		// On load, fields are reset before anything is read, so any state not covered by the
		// stream starts from its cleared value rather than a leftover one.
		if (_pRW.IsReading())
			BorraVars();
		// The base class data comes first in the stream, and this class's fields follow it.
		// Swapping these two steps would misalign both.
		base.Serialise(_pRW);
		// When IsOk() is false, none of this class's fields are read or written. The stream then
		// holds only the base data, and a load must see the same IsOk() result as the save did.
		if (IsOk())
		{
			m_InfoAlescript.Serialise(_pRW);
			// Enum states are stored as a single byte each. A value above 255 would be cut down on
			// save. Widening the cast changes the record size and moves every later field.
			m_EstadoSc = (TEstadoScript)_pRW.savType((byte)m_EstadoSc);
			m_EstadoGl = (TEstadoGlobal)_pRW.savType((byte)m_EstadoGl);
			m_EstadoIn = (TEstadoIndep)_pRW.savType((byte)m_EstadoIn);
			m_SubEstadoIn = (TSubEstadoIndep)_pRW.savType((byte)m_SubEstadoIn);
			m_SubEstadoSc = (TSubEstadoScript)_pRW.savType((byte)m_SubEstadoSc);
			m_Nerviosismo = (TNerviosismo)_pRW.savType((byte)m_Nerviosismo);
			// Tick counters are stored at their own type width, so changing a field's declared
			// type also changes the save layout.
			m_TicksParaRecuperarLaCalma = _pRW.savType(m_TicksParaRecuperarLaCalma);
			m_uParGlobalTicksParaCalma = _pRW.savType(m_uParGlobalTicksParaCalma);
			// Flag words are stored whole, so adding bits inside an existing word keeps the
			// layout, while changing the word's type does not.
			m_uFlags = _pRW.savType(m_uFlags);
			m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR = _pRW.savType(m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR);
			m_uFlagsListas = _pRW.savType(m_uFlagsListas);

			// misiones
			// DIP
			m_PosTargetScDIP.Serialise(_pRW);

			// DIS
			m_TargetVistoDisparadoInDIS.Serialise(_pRW);
			m_TargetVistoDisparadoInDIS_PosIntuida.Serialise(_pRW);
			m_uParGlobalTicksApuntadoFijoDIS = _pRW.savType(m_uParGlobalTicksApuntadoFijoDIS);
			m_uTimerApuntandoFijoDIS = _pRW.savType(m_uTimerApuntandoFijoDIS);
			// References to other objects go through savPtr instead of being written as raw
			// values, so the load side receives the reference back from the reader.
			m_pBichoPistaInDIS = _pRW.savPtr(m_pBichoPistaInDIS);
			m_nPistaID = _pRW.savType(m_nPistaID);
			m_nPuntoDePistaInDIS = _pRW.savType(m_nPuntoDePistaInDIS);
			m_nTicksSinVerTargetInDIS = _pRW.savType(m_nTicksSinVerTargetInDIS);
			m_iTimerInDIS = _pRW.savType(m_iTimerInDIS);
			
			// ATT y DIL
			m_bTengoLinterna = _pRW.savType(m_bTengoLinterna);
			m_fTimeLinterna = _pRW.savType(m_fTimeLinterna);
			
			// ATT
			m_bFocoAsociado = _pRW.savType(m_bFocoAsociado);
			m_pBichoFoco = _pRW.savPtr(m_pBichoFoco);
			m_pFoco = _pRW.savPtr(m_pFoco);
			m_bNoMirarAlPerro = _pRW.savType(m_bNoMirarAlPerro);
			m_nTiempoSenuelo = _pRW.savType(m_nTiempoSenuelo);
			m_nTiempoTabaco = _pRW.savType(m_nTiempoTabaco);
			m_nTiempoCadaver = _pRW.savType(m_nTiempoCadaver);
			m_nTiempoEnModoAtontado = _pRW.savType(m_nTiempoEnModoAtontado);
			m_nTiempoEnModoAtontadoFacil = _pRW.savType(m_nTiempoEnModoAtontadoFacil);
			m_nTiempoEnModoEmpujado = _pRW.savType(m_nTiempoEnModoEmpujado);
			m_pBichoTabaco = _pRW.savPtr(m_pBichoTabaco);
			m_iTimerInATT = _pRW.savType(m_iTimerInATT);
			m_iTimerInATT_MarcaTiempo = _pRW.savType(m_iTimerInATT_MarcaTiempo);
			m_uFaseAnimFumar = _pRW.savType(m_uFaseAnimFumar);			
			m_bSoloFumarATT = _pRW.savType(m_bSoloFumarATT);

			// FRANCOTIRADOR
			m_ModoEspecialQueSoy = (TModoEspecial)_pRW.savType((uint)m_ModoEspecialQueSoy); // atributos activos y pasivos
			m_bSoyBuzo = _pRW.savType(m_bSoyBuzo);
			m_bModoFrancotiradorActivado = _pRW.savType(m_bModoFrancotiradorActivado);
			m_nCuentaAtras_Disparo_SoyFrancotirador = _pRW.savType(m_nCuentaAtras_Disparo_SoyFrancotirador);
			// The container is written through savStandardSerialise, so its contents and size are
			// owned by that helper rather than by this method.
			m_av3DelayPosTarget = _pRW.savStandardSerialise(m_av3DelayPosTarget);
			m_nNextPosTargetDelay = _pRW.savType(m_nNextPosTargetDelay);
			m_fTimeMiraFrancotirador = _pRW.savType(m_fTimeMiraFrancotirador);
			m_bFrancotiradorSegundoDisparo = _pRW.savType(m_bFrancotiradorSegundoDisparo);
			m_iTimerSc_VigiaMirandoPorPrismaticos = _pRW.savType(m_iTimerSc_VigiaMirandoPorPrismaticos);
			m_bEsperaInfinitaSc_VigiaMirandoPorPrismaticos = _pRW.savType(m_bEsperaInfinitaSc_VigiaMirandoPorPrismaticos);
			m_uSecuenciaPrismaticos = _pRW.savType(m_uSecuenciaPrismaticos);
			m_iTimerSecuenciaPrismaticos = _pRW.savType(m_iTimerSecuenciaPrismaticos);
			m_szTokenArtilleroDeVigia = _pRW.savStandardSerialise(m_szTokenArtilleroDeVigia);
			m_pBichoArtilleroDeVigia = _pRW.savPtr(m_pBichoArtilleroDeVigia);
			
			// ARTILLERO DE VIGIA
			m_TargetVistoInDIV.Serialise(_pRW);
			m_nTiempoParaSiguienteOrdenDisparoDIV = _pRW.savType(m_nTiempoParaSiguienteOrdenDisparoDIV);
			m_iTimerMirandoFijoInDIV = _pRW.savType(m_iTimerMirandoFijoInDIV);
			m_szZonaDisparoCanon = _pRW.savStandardSerialise(m_szZonaDisparoCanon);
			m_nZonaDisparoCanon = _pRW.savType(m_nZonaDisparoCanon);
			m_pBichoCanonDeArtillero = _pRW.savPtr(m_pBichoCanonDeArtillero);
			m_AnguloInicialCanonDeArtillero = _pRW.savType(m_AnguloInicialCanonDeArtillero);

			// CONDUCTOR ARMA ESTATICA
			m_TargetVisto_In_CAE.Serialise(_pRW);
			m_LastTargetVisto_In_CAE.Serialise(_pRW);
			m_DescPos_Orientar_In_CAE.Serialise(_pRW);
			m_nTimer_In_ConductorArmaEstatica = _pRW.savType(m_nTimer_In_ConductorArmaEstatica);
			m_bConductorArmaEstatica_EstaEncaradaATarget = _pRW.savType(m_bConductorArmaEstatica_EstaEncaradaATarget);
			m_bConductorArmaEstatica_AtiendeSonidos = _pRW.savType(m_bConductorArmaEstatica_AtiendeSonidos);		

			// miserables de mierda
			m_iTimer = _pRW.savType(m_iTimer);
			m_pBichoAQuienTortura = _pRW.savPtr(m_pBichoAQuienTortura);
			m_szTokenBichoTorturado = _pRW.savStandardSerialise(m_szTokenBichoTorturado);
			m_TipoTortura = (TTipoTortura)_pRW.savType((byte)m_TipoTortura);

			// comportamiento global
				// alambrada electrica
			m_pBichoAlambrada = _pRW.savPtr(m_pBichoAlambrada);
			// Nested records write their own fields inline at this point through their own
			// Serialise.
			m_BichoTargetInDIM.Serialise(_pRW);
			m_bContinuaConScriptInDIM = _pRW.savType(m_bContinuaConScriptInDIM);
			m_UltBichoImpacto.Serialise(_pRW);
			m_UltDummyImpacto.Serialise(_pRW);

			
			m_bSaliendoDeAtontado = _pRW.savType(m_bSaliendoDeAtontado);
			m_iTimerGlAtontado = _pRW.savType(m_iTimerGlAtontado);
			m_NextAtontadoStage = (TAtontadoStage)_pRW.savType((byte)m_NextAtontadoStage);
			m_uTicksAtontado = _pRW.savType(m_uTicksAtontado);

			// CHECK TRAZAS CADAVER
			m_uEstadoCTC = _pRW.savType(m_uEstadoCTC);
			m_uFlagsCTC = _pRW.savType(m_uFlagsCTC);
			m_uTimerCTC = _pRW.savType(m_uTimerCTC);

			// ACERCARSE Y APUNTAR
			m_uEstadoAYA = _pRW.savType(m_uEstadoAYA);
			m_uFlagsAYA = _pRW.savType(m_uFlagsAYA);
			m_uTimerAYA = _pRW.savType(m_uTimerAYA);

			// EMPUJADO
			m_iTimerGlEmpujado = _pRW.savType(m_iTimerGlEmpujado);
			m_iTimerGlEmpujado = _pRW.savType(m_iTimerGlEmpujado);

				// INTERRUPCION HUIDA DIVERSION
			m_TargetVistoQueMeDistrae.Serialise(_pRW);
			m_uTimerIDO = _pRW.savType(m_uTimerIDO);
			m_DescPosDestinoIDO.Serialise(_pRW);
			m_uEventosIDO = _pRW.savType(m_uEventosIDO);
			m_uEstadoIDO = _pRW.savType(m_uEstadoIDO);
			m_bMensajeDistrayendoRecibido = _pRW.savType(m_bMensajeDistrayendoRecibido);

			// REACCION ATOMICA
			m_DescPosInicial.Serialise(_pRW);
			m_AnguloInicial = _pRW.savType(m_AnguloInicial);
			m_pBichoResInDIM = _pRW.savPtr(m_pBichoResInDIM);
			
			// Script en FSMUser:
				// Para atender a órdenes en forma de script
			m_iTimerScFAN = _pRW.savType(m_iTimerScFAN);

			// Script en ParteAmbiente:
				// Para atender órdenes de mover un bicho de forma aleatoria de entre un grupo
			m_BichoTransferScAPO.Serialise(_pRW);
			// Logical states are stored as uint, not byte, here and at every other TEstadoLogico
			// field.
			m_StLogScAPO = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_StLogScAPO);

				// para atender al script de dormir alemán un rato
			m_iTimerLAN = _pRW.savType(m_iTimerLAN);
			m_bQuitarAlFinalLAN = _pRW.savType(m_bQuitarAlFinalLAN);

				// para atender la zona camino del cadáver
			m_BichoCadaverInATC.Serialise(_pRW);
			m_bHaMiradoCadaverInATC = _pRW.savType(m_bHaMiradoCadaverInATC);
			m_bEnPxInATC = _pRW.savType(m_bEnPxInATC);
			m_iTimerInATC = _pRW.savType(m_iTimerInATC);

				// para atender a la zona diversion queda
			m_TargetVistoInDIQ.Serialise(_pRW);
			m_iTimerInDIQ = _pRW.savType(m_iTimerInDIQ);

				// para atender al script de atender a un disparo escuchado para los post-misión
				// a veces tiene que gritar, reaccionar y/o lanzar fuego y esos comportamientos
				// son muy complejos como para tenerlos aquí aquí
			m_BichoCadaverInAEA.Serialise(_pRW);
			m_pAsesinoAEA = _pRW.savPtr(m_pAsesinoAEA);
			m_uTimerAEA = _pRW.savType(m_uTimerAEA);
		
				// para atender a la orden de estar en un sitio fijo mirando a uno de los puntos de
				// fijarse del suelo
			m_DDescPosDestinoFGP.Serialise(_pRW);
			m_uTimerFGP = _pRW.savType(m_uTimerFGP);

				// para atender a la orden de lanzar granadas de aproximación contra un target escuchado
			m_fParGlobalMinDistLanzamientoGAV = _pRW.savType(m_fParGlobalMinDistLanzamientoGAV);
			m_BichoVistoGAV.Serialise(_pRW);
			m_PosDestinoGAV.Serialise(_pRW);
			m_uTimerGAV = _pRW.savType(m_uTimerGAV);

				// para atender a la orden de lanzar granadas de aproximación contra un target escuchado
			m_fParGlobalMinDistLanzamientoGAG = _pRW.savType(m_fParGlobalMinDistLanzamientoGAG);
			m_BichoVistoGAG.Serialise(_pRW);
			m_DescPosGrupoGAG.Serialise(_pRW);
			m_uTimerGAG = _pRW.savType(m_uTimerGAG);

				// para atender una orden de arma atmosférica en plan puente de zona peligrosa con target visto
			m_DDescPos_In_GAPDP.Serialise(_pRW);
			m_uTimerGAPDP = _pRW.savType(m_uTimerGAPDP);

				// para atender la scescucharhablar
				// para atender la scescucharlog
			m_iIdZonaPeligrosa = _pRW.savType(m_iIdZonaPeligrosa);
			m_iTimerZonaPeligrosa = _pRW.savType(m_iTimerZonaPeligrosa);

				// para atender habitación donde estoy en habitáculo
			m_BichoHabInATH.Serialise(_pRW);
			m_bEnPuntoExamInATH = _pRW.savType(m_bEnPuntoExamInATH);

				// para atender a una habitación que está siendo registrada boca a boca
			m_BichoHabInAHV.Serialise(_pRW);
			m_iVertActInAHV = _pRW.savType(m_iVertActInAHV);
			m_iCantVertMirarInAHV = _pRW.savType(m_iCantVertMirarInAHV);
			m_PolyInAHV.Serialise(_pRW);
			m_AngEnVerticeInAHV = _pRW.savType(m_AngEnVerticeInAHV);
			m_EstadoMAHInAHV = (TEstadoMAH)_pRW.savType((byte)m_EstadoMAHInAHV);
			m_iTimerInAHV = _pRW.savType(m_iTimerInAHV);
			
				// para atender a la zona de la camára escuchado pisada
			m_SensaPisadaInATP.Serialise(_pRW);
			m_pBichoPisada = _pRW.savPtr(m_pBichoPisada);
			m_iTimerInATP = _pRW.savType(m_iTimerInATP);

				// para atender al acercamiento lento por algo girado exteriormente
			m_SonLogInAPA.Serialise(_pRW);
			m_iTimerInAPA = _pRW.savType(m_iTimerInAPA);
			m_bYaEncaradoInAPA = _pRW.savType(m_bYaEncaradoInAPA);
			m_DescPosYendoInAPA.Serialise(_pRW);

				// para mantener constancia de hacia donde va la invasión en danger mode
			m_szNodoIniInvasion = _pRW.savStandardSerialise(m_szNodoIniInvasion);
			// These saved copies of the global, independent and script states are stored after the
			// live states. On load they are restored alongside them, so both sets keep their
			// values across a save.
			m_EstadoGlRes = (TEstadoGlobal)_pRW.savType((byte)m_EstadoGlRes);
			m_EstadoInRes = (TEstadoIndep)_pRW.savType((byte)m_EstadoInRes);
			m_EstadoScRes = (TEstadoScript)_pRW.savType((byte)m_EstadoScRes);
			m_EstadoIv = (TEstadoInvasion)_pRW.savType((byte)m_EstadoIv);
			m_SubEstadoIv = (TSubEstadoInvasion)_pRW.savType((byte)m_SubEstadoIv);

				// para mantener constancia de que estaba apostado
			m_pEnElQueSeAposta = _pRW.savPtr(m_pEnElQueSeAposta);
			m_pBichoAcechandoSigiloso = _pRW.savPtr(m_pBichoAcechandoSigiloso);
			m_bPrimerTickEnfunda = _pRW.savType(m_bPrimerTickEnfunda);
			m_iTimerEnfundar = _pRW.savType(m_iTimerEnfundar);

			// guardar el arma que soy mientras estoy atontado y teóricamente enfundado
			m_uNumGranadas = _pRW.savType(m_uNumGranadas);
			// Weapon identifiers are stored as a byte, so IdArma.Val values must fit in 0 to 255
			// to survive a save.
			m_uIdArmaNormal = (IdArma.Val)_pRW.savType((byte)m_uIdArmaNormal);
			m_uArmaAntesDeAtontado = (IdArma.Val)_pRW.savType((byte)m_uArmaAntesDeAtontado);

			// guardar los datos para andar en el DIP
			m_uTimerAIP = _pRW.savType(m_uTimerAIP);
			m_bMovilidadPuntosInteresantes = _pRW.savType(m_bMovilidadPuntosInteresantes);
			// The whole set of AIP destinations is stored as one block by savSerialiseSet.
			m_ConjuntoDestinosAIP = _pRW.savSerialiseSet(m_ConjuntoDestinosAIP);

			m_pBichoCamaADD = _pRW.savPtr(m_pBichoCamaADD);
			m_descPosSonidoADD.Serialise(_pRW);
			m_uTimerADD = _pRW.savType(m_uTimerADD);
			m_bDormilonConVista = _pRW.savType(m_bDormilonConVista);

			m_TargetVistoAEF.Serialise(_pRW);
			m_uTimerAEF = _pRW.savType(m_uTimerAEF);
			m_uTimerVistaAEF = _pRW.savType(m_uTimerVistaAEF);

			m_pBicho_Notificado_TeTomoDeTarget = _pRW.savPtr(m_pBicho_Notificado_TeTomoDeTarget);
			m_pBicho_Notificado_TeEstoyApuntando = _pRW.savPtr(m_pBicho_Notificado_TeEstoyApuntando);
			m_pBicho_Notificado_TeEstoyDisparando = _pRW.savPtr(m_pBicho_Notificado_TeEstoyDisparando);

			m_bAndandoInPAT = _pRW.savType(m_bAndandoInPAT);
			m_bLlevadoGlMUE = _pRW.savType(m_bLlevadoGlMUE);
			m_pBichoQueMeLlevaGlMUE = _pRW.savPtr(m_pBichoQueMeLlevaGlMUE);

			m_iTimerScESP = _pRW.savType(m_iTimerScESP);
			m_uAnimScESP = _pRW.savType(m_uAnimScESP);
			m_bEsperaInfinitaScESP = _pRW.savType(m_bEsperaInfinitaScESP);

			m_pBichoTargetScDIP = _pRW.savPtr(m_pBichoTargetScDIP);

			// InAPD
			m_iTimer_InAPD = _pRW.savType(m_iTimer_InAPD);

			// InATD
			m_TargetVistoPerro_InATD.Serialise(_pRW);
            
			// InATA
			m_BichoAlemanAtontado_InATA.Serialise(_pRW);
			m_iTimerInATA = _pRW.savType(m_iTimerInATA);
			m_bYendoAAlemanAtontadoInATA = _pRW.savType(m_bYendoAAlemanAtontadoInATA);
			m_bSiendoAtendidoPorMiATA = _pRW.savType(m_bSiendoAtendidoPorMiATA);
            
			// ATV
			m_BichoVictimaInATV.Serialise(_pRW);

			// Compores
			_pRW.savSerialiseInstance(ref m_pSentidos);
			_pRW.savSerialiseInstance(ref m_pGMov);
			_pRW.savSerialiseInstance(ref m_pInvasion);

			m_bYaHeEntradoEnComportamientoHuida = _pRW.savType(m_bYaHeEntradoEnComportamientoHuida);
			m_bYaHeEntradoEnComportamientoInvasion = _pRW.savType(m_bYaHeEntradoEnComportamientoInvasion);
			m_iTimerYendoAgachado = _pRW.savType(m_iTimerYendoAgachado);
			m_bYendoAAlambrada = _pRW.savType(m_bYendoAAlambrada);
			m_iTimerAnimacionCAL = _pRW.savType(m_iTimerAnimacionCAL);
			m_pBichoAlambradaIv = _pRW.savPtr(m_pBichoAlambradaIv);
			m_nTimer_Iv_EsperandoGMovHaFallado = _pRW.savType(m_nTimer_Iv_EsperandoGMovHaFallado);
			m_nTimer_Iv_EsperandoGMovHaFallado_ParGlobal = _pRW.savType(m_nTimer_Iv_EsperandoGMovHaFallado_ParGlobal);
			m_pBichoTransferInDIS = _pRW.savPtr(m_pBichoTransferInDIS);
			m_bEnfundandoArma = _pRW.savType(m_bEnfundandoArma);
			m_bEnfundandoInATH = _pRW.savType(m_bEnfundandoInATH);
			m_SonLogInASE.Serialise(_pRW);
			m_bEncaradoInASE = _pRW.savType(m_bEncaradoInASE);
			m_iTimerInASE = _pRW.savType(m_iTimerInASE);
			m_DescPosScYAP.Serialise(_pRW);
			m_StLogScYAP = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_StLogScYAP);
			m_fVelYAP = _pRW.savType(m_fVelYAP);

			m_pRutaScSRU = _pRW.savPtr(m_pRutaScSRU);
			// The event count is stored just before the event array, so on load both come back
			// together from the same point in the stream.
			m_nCantidadDeEventosRuta = _pRW.savType(m_nCantidadDeEventosRuta);
			m_pnEventosRuta = _pRW.savStandardSerialise(m_pnEventosRuta);

			m_SonLogInASE.Serialise(_pRW);
			m_bEncaradoInASE = _pRW.savType(m_bEncaradoInASE);
			m_iTimerInASE = _pRW.savType(m_iTimerInASE);
			m_bHaLLegadoInASE = _pRW.savType(m_bHaLLegadoInASE);
			m_DescPosUltimoSenuelo.Serialise(_pRW);
			m_bNuncaMasAtenderSenuelo = _pRW.savType(m_bNuncaMasAtenderSenuelo);
			m_nCuentaRomperSenuelo =  _pRW.savType(m_nCuentaRomperSenuelo);

			m_DescPosDestinoATE.Serialise(_pRW);
			m_iTimerInATE = _pRW.savType(m_iTimerInATE);
			m_DescPosInATD.Serialise(_pRW);
			m_iTimerInATD = _pRW.savType(m_iTimerInATD);

			m_StLogScCEL = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_StLogScCEL);

			m_AnguloScENC = _pRW.savType(m_AnguloScENC);
			m_bYendoHastaPosicionScENA = _pRW.savType(m_bYendoHastaPosicionScENA);
			m_fVelENA = _pRW.savType(m_fVelENA);
			m_StLogScENA = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_StLogScENA);

			m_EstadoPaRes = (TEstadoPatru)_pRW.savType((byte)m_EstadoPaRes);
			m_EstadoPa = (TEstadoPatru)_pRW.savType((byte)m_EstadoPa);
			m_bSoloGiroPaVAO = _pRW.savType(m_bSoloGiroPaVAO);

			m_bHeInterrumpidoScript = _pRW.savType(m_bHeInterrumpidoScript);
			m_bAvanzaScriptAlFinalScENA = _pRW.savType(m_bAvanzaScriptAlFinalScENA);

			m_bInfinitoScVIZ = _pRW.savType(m_bInfinitoScVIZ);
			m_iTimerTotalScVIZ = _pRW.savType(m_iTimerTotalScVIZ);
			m_iTimerEsperaScVIZ = _pRW.savType(m_iTimerEsperaScVIZ);
			m_iDispQuedanScVIZ = _pRW.savType(m_iDispQuedanScVIZ);

			m_ModoInvGlIv = (TModoInvasion)_pRW.savType((byte)m_ModoInvGlIv);
			m_bPegotePuesto = _pRW.savType(m_bPegotePuesto);
			m_bPegoteInfinito = _pRW.savType(m_bPegoteInfinito);
			m_iTimerPegote = _pRW.savType(m_iTimerPegote);

			m_DescPosMuerto.Serialise(_pRW);

			m_bAproxVistaATC = _pRW.savType(m_bAproxVistaATC);
			m_bParaSiLoVeriasATC = _pRW.savType(m_bParaSiLoVeriasATC);
			m_bPosAsesinoAtendida = _pRW.savType(m_bPosAsesinoAtendida);

			m_uTimerATC = _pRW.savType(m_uTimerATC);

			// posdefinida
			m_szPosPredefInicial = _pRW.savStandardSerialise(m_szPosPredefInicial);
			// The starting logical state is stored as uint, matching the other TEstadoLogico
			// fields.
			m_EstadoLogicoInicial = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_EstadoLogicoInicial);

			// param global para saber si debe arrodillarse al estar atendiendo scdevuelvira con target visto
			m_bArrodillandoseInDIQ = _pRW.savType(m_bArrodillandoseInDIQ);

			// param global para saber si debe arrodillarse al estar atendiendo scmirafijo con target visto en DIS
			m_bArrodillandoseInDIS = _pRW.savType(m_bArrodillandoseInDIS);

			// para atender a la zona perdida
			m_nZonaPerdidaID = _pRW.savType(m_nZonaPerdidaID);
			m_nZonaPerdida_PuntoActual = _pRW.savType(m_nZonaPerdida_PuntoActual);

			// flag para guardar estado intermedio de desenfundar arma al estar ejecutando la scexclamar
			m_bDesenfundandoArma = _pRW.savType(m_bDesenfundandoArma);

			m_bArrodillandoseInAPA = _pRW.savType(m_bArrodillandoseInAPA);

			m_nTiempoGolpePared = _pRW.savType(m_nTiempoGolpePared);

			m_nTimerInAES = _pRW.savType(m_nTimerInAES);
			m_DescPosInAES.Serialise(_pRW);

			m_bEmpiezaEnInvasion = _pRW.savType(m_bEmpiezaEnInvasion);

			m_pNinoInANI = _pRW.savPtr(m_pNinoInANI);
			m_BichoVistoInANI.Serialise(_pRW);
			m_iTimerEscuchandoInANI = _pRW.savType(m_iTimerEscuchandoInANI);

			m_bLoHaMandadoAConfinamiendoInATM = _pRW.savType(m_bLoHaMandadoAConfinamiendoInATM);

			m_bLoHaMandadoAConfinamiendoInANV = _pRW.savType(m_bLoHaMandadoAConfinamiendoInANV);
			m_NinoVistoInANV.Serialise(_pRW);

			m_bYendoAMisioneroInATM = _pRW.savType(m_bYendoAMisioneroInATM);
			m_MisioneroInATM.Serialise(_pRW);

			// En ATP
			_pRW.SavSerialisePtrList(m_ListaAlemanesEnCaminoATP);
			m_descPosDondeMeQuitaronElUniforme.Serialise(_pRW);
			m_uNumAlemanesMeHanVistoATP = _pRW.savType(m_uNumAlemanesMeHanVistoATP);

			m_uTimerPendiente = _pRW.savType(m_uTimerPendiente);
			m_uSecuenciaPuesta = _pRW.savType(m_uSecuenciaPuesta);

			// ConductorAntorcha
            m_bSoyIgnifugo = _pRW.savType(m_bSoyIgnifugo);
            
            
			// SABOTAJE Y PARPADEO DE LUCES ROJO
			m_iNumTicksAParpadear = _pRW.savType(m_iNumTicksAParpadear);
			m_iNumTicksParpadeando = _pRW.savType(m_iNumTicksParpadeando);


			// misión en el bar
			m_pBichoMesaSAB = _pRW.savPtr(m_pBichoMesaSAB);
			// Event positions are nested records that serialise themselves in place.
			m_descPosEventoSAB.Serialise(_pRW);
			m_uTimerSAB = _pRW.savType(m_uTimerSAB);
			m_uTiempoBebiendoSAB = _pRW.savType(m_uTiempoBebiendoSAB);

			// habitación de exnovia del habitáculo
			m_pHabitaculoEEH = _pRW.savPtr(m_pHabitaculoEEH);

			// costumbrista
			_pRW.savSerialiseInstance(ref m_pAnimCostumbristaPAC);
			m_iTimerEjecucionPAC = _pRW.savType(m_iTimerEjecucionPAC);
			m_uTimerPAC = _pRW.savType(m_uTimerPAC);
			m_uVeces1PAC = _pRW.savType(m_uVeces1PAC);
			m_uVeces2PAC = _pRW.savType(m_uVeces2PAC);

			// miSav's data sits between the PAC fields and the initial animation name. Moving this
			// call moves that block within the save.
			miSav(_pRW);

			// animacion inicial
			m_szAniInicial = _pRW.savStandardSerialise(m_szAniInicial);

			// mision de los perros encadenados
			m_bStoppedCachePuesta = _pRW.savType(m_bStoppedCachePuesta);

			// TRAMPAS
			// en fosos
			m_nTiempoEnFoso = _pRW.savType(m_nTiempoEnFoso);
            m_uEstadoEnFoso = _pRW.savType(m_uEstadoEnFoso);
			m_uFlagsEnFoso = _pRW.savType(m_uFlagsEnFoso);

			m_uFlagsListasTF = _pRW.savType(m_uFlagsListasTF);
			m_uTimerGlTrampaFoso = _pRW.savType(m_uTimerGlTrampaFoso);
			m_pBichoFoso = _pRW.savPtr(m_pBichoFoso);

			// DORMILON DESPIERTA VECINOS
			m_uTimerDDV = _pRW.savType(m_uTimerDDV);

			// CONSEJERO DE ESPIONAJE
			m_uNumVecesEnvenenado = _pRW.savType(m_uNumVecesEnvenenado);
			m_pBichoTelefonoCET = _pRW.savPtr(m_pBichoTelefonoCET);
			m_descPosDestinoCET.Serialise(_pRW);
			m_uTimerCET = _pRW.savType(m_uTimerCET);

			// SALA
			m_TargetVistoCBT.Serialise(_pRW);
			m_uTimerCBT = _pRW.savType(m_uTimerCBT);
			m_uTimerMarcaCBT = _pRW.savType(m_uTimerMarcaCBT);
			m_uFlagsAAL = _pRW.savType(m_uFlagsAAL);
			m_uTimerAnimAAL = _pRW.savType(m_uTimerAnimAAL);
			m_uTimerAAL = _pRW.savType(m_uTimerAAL);
			m_TargetVistoAAL.Serialise(_pRW);
			m_TargetVistoInAAL_PosIntuida.Serialise(_pRW);
			// This is a squared distance, so it is compared against squared lengths without a
			// square root. For example, a limit of 3 units is stored as 9.
			m_Dist2Minima = _pRW.savType(m_Dist2Minima);
			m_uTicksEntreOstiasJaimito = _pRW.savType(m_uTicksEntreOstiasJaimito);

			// ATOMICA GENERICA
			m_descposTargetATG.Serialise(_pRW);

			// ATACAR TORRE MOLOTOV
			m_DescposMolotovInATM.Serialise(_pRW);
			m_iTimerATM = _pRW.savType(m_iTimerATM);

			// DANDO ALARMA A TARGET
			m_iTimerInDandoAlarma = _pRW.savType(m_iTimerInDandoAlarma);
			m_TargetInDarAlarmaTarget.Serialise(_pRW);

			// DESLUMBRADO
			m_iTicksEnDeslumbrado = _pRW.savType(m_iTicksEnDeslumbrado);

			// EMBORRACHADO
			m_iTicksEnEmborrachado = _pRW.savType(m_iTicksEnEmborrachado);

			// ORIENTAR A POSICION AL SALIR DE HABITACULO
			m_DescposOrientarseAlSalirDeHabitaculo.Serialise(_pRW);
			m_bHayQueOrientarseAlSalirDeHabitaculo = _pRW.savType(m_bHayQueOrientarseAlSalirDeHabitaculo);

			//Atento a Apostados
			m_iTimerAtentoAApostados = _pRW.savType(m_iTimerAtentoAApostados);
			// Immunity ticks are stored here next to the watch timer. Like every field, their
			// place in the order must not change.
			m_TicksInmune = _pRW.savType(m_TicksInmune);

			// FOSO
			m_pBicho_Foso_in_ATF = _pRW.savPtr(m_pBicho_Foso_in_ATF);

			//TRAZA NARANJA INUTIL PARA EL MOLON
			m_pBichoConTrazaNaranja = _pRW.savPtr(m_pBichoConTrazaNaranja);
			m_iTimerTrazaNaranja = _pRW.savType(m_iTimerTrazaNaranja);

            m_szToolTip = _pRW.savStandardSerialise(m_szToolTip);

            // These weapon ids are the last fields written. New fields added after them leave
            // every earlier field where it is.
            m_ArmaPrincipal = (IdArma.Val)_pRW.savType((byte)m_ArmaPrincipal);
            m_ArmaSecundaria = (IdArma.Val)_pRW.savType((byte)m_ArmaSecundaria);
        }
		// The result is always 0, whether reading or writing and whether or not IsOk() held.
		return 0;
	}
}
