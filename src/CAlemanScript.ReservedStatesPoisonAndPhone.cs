/*
 * Runs the guard's fallback and special states. When a state change is refused by
 * AlSalirDelEstado, the target state and its arguments are parked in the *Res fields, and the
 * EjecutaEstadoEnReserva family later replays them. Further pieces cover a timed facial overlay
 * ("pegote"), a pit-trap sequence ticked by Run_Gl_TrampaFoso, a poison state that gets worse with
 * each dose, and the entry into answering a phone. The pieces share m_uFlags bits, the m_pBicho
 * body, and the sensor, watcher, shooter and movement components, which each state stops or
 * restarts as it enters and leaves.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// Returns true only when perception is on, an event of interest exists, that event is one of
	/// the ally, undefined, walrus or German-guard kinds listed, and
	/// TestSucedeAlgoEnVigilancia_Script also reports something; in every other case it returns
	/// false.
	/// </summary>
	private bool TestSucedeAlgoEnVigilancia_Distraido(bool _bNotifica = false)
	{
		m_pDisparador.EstaEjecutando();
		bool somethingHappens = false;
		bool perceptionOff = false;
		// Climbing, crossing a cable and being inside a habitaculo switch perception off, so
		// pending sensor events are not read in these states.
		switch (m_pBicho.GetEstadoFisico())
		{
		case CBicho.TEstadoFisico.FST_ESCALANDO:
		case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
		case CBicho.TEstadoFisico.FST_ENHABITACULO:
			perceptionOff = true;
			break;
		}
		if (!perceptionOff && m_pSentidos.TestHayEventoInteres())
		{
			CASSentidos.TEvento evento = m_pSentidos.GetEventoInteres(true).Evento;
			// Events not named in this switch leave somethingHappens false, so they are ignored
			// here even though an event of interest exists.
			switch (evento)
			{
			case CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO:
			case CASSentidos.TEvento.EV_VEB_ALIADO:
			case CASSentidos.TEvento.EV_VED_ALIADO:
			case CASSentidos.TEvento.EV_COL_ALIADO:
			case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
			case CASSentidos.TEvento.EV_VEB_INDEFINIDO:
			case CASSentidos.TEvento.EV_VED_INDEFINIDO:
			case CASSentidos.TEvento.EV_VEB_MORSA_AGRESIVA:
			case CASSentidos.TEvento.EV_VEB_ALEMAN_DISP:
			case CASSentidos.TEvento.EV_VEB_ALEMAN_HERIDO:
			case CASSentidos.TEvento.EV_VEB_ALEMAN_APUN:
				somethingHappens = this.TestSucedeAlgoEnVigilancia_Script(_bNotifica);
				break;
			}
			// The quartermaster is notified only when the caller asked for it and the script test
			// succeeded.
			if (_bNotifica && somethingHappens)
			{
				this.NotificaAIntendenciaSiAliadoVisto();
			}
		}
		return somethingHappens;
	}

	/// <summary>
	/// Of the TAlSaRet values, only ASR_ENFUNDAR causes work here: it moves the guard into
	/// STG_ENFUNDAR and starts the holster animation. The parked state waits until that finishes.
	/// </summary>
	private void EjecutaEstadoIntermedio(CAlemanScript.TAlSaRet AlSaRet)
	{
		if (AlSaRet == CAlemanScript.TAlSaRet.ASR_ENFUNDAR)
		{
			this.m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_ENFUNDAR;
			this.m_pDisparador.EnfundaArmaConAnimacion();
		}
	}

	/// <summary>
	/// Replays the state parked by an AplazaEstado_* call, choosing the handler from the global
	/// state stored in m_EstadoGlRes; a global state not listed here replays nothing.
	/// </summary>
	private void EjecutaEstadoEnReserva()
	{
		CAlemanScript.TEstadoGlobal estadoGlRes = this.m_EstadoGlRes;
		switch (estadoGlRes)
		{
		case CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE:
			this.EjecutaEstadoEnReserva_In();
			break;
		case CAlemanScript.TEstadoGlobal.STG_SCRIPT:
			this.EjecutaEstadoEnReserva_Sc();
			break;
		case CAlemanScript.TEstadoGlobal.STG_PATRULLANDO:
			this.EjecutaEstadoEnReserva_Pa();
			break;
		case CAlemanScript.TEstadoGlobal.STG_INVASION:
			this.EjecutaEstadoEnReserva_Iv();
			break;
		}
	}

	/// <summary>
	/// Each case calls the matching PonEnEstado_In_* with the arguments that the AplazaEstado_In_*
	/// counterpart stored. A new independent state needs its arguments saved in fields, plus a case
	/// here, or it is lost after a holster.
	/// </summary>
	private void EjecutaEstadoEnReserva_In()
	{
		CAlemanScript.TEstadoIndep estadoInRes = this.m_EstadoInRes;
		switch (estadoInRes)
		{
		case CAlemanScript.TEstadoIndep.STI_DISPARANDO:
			this.PonEnEstado_In_Disparando(this.m_TargetVistoDisparadoInDIS);
			break;
		case CAlemanScript.TEstadoIndep.STI_DISPARANDO_MATA:
			this.PonEnEstado_In_DisparandoMata(this.m_pBichoResInDIM, this.m_bContinuaConScriptInDIM);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_CADAVER:
			this.PonEnEstado_In_AtendiendoCadaver(this.m_BichoCadaverInATC);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO:
			this.PonEnEstado_In_AtendiendoEnemigoAgachado(this.m_BichoCadaverInAEA, this.m_pAsesinoAEA);
			break;
		case CAlemanScript.TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS:
			this.PonEnEstado_In_FrancotiradorGotoPos(this.m_DDescPosDestinoFGP);
			break;
		case CAlemanScript.TEstadoIndep.STI_DISTRAIDO:
			this.PonEnEstado_In_Distraido(this.m_TargetVistoQueMeDistrae.GetBicho());
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO:
			this.PonEnEstado_In_AtendiendoAlemanAtontado(this.m_BichoAlemanAtontado_InATA);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_VICTIMA:
			this.PonEnEstado_In_AtendiendoVictima(this.m_BichoVictimaInATV);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO:
			this.PonEnEstado_In_AtendiendoYendoASonido(this.m_SonLogInAPA);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO:
			this.PonEnEstado_In_AtendiendoEncarandoSonido(this.m_DescPosInAES);
			break;
		case CAlemanScript.TEstadoIndep.STI_DISPARANDO_QUIETO:
			this.PonEnEstado_In_DisparandoQuieto(this.m_TargetVistoInDIQ);
			break;
		case CAlemanScript.TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR:
			this.PonEnEstado_In_DisparandoFrancotirador(this.m_TargetVistoInDIQ);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB:
			this.PonEnEstado_In_AtendiendoHab(this.m_BichoHabInATH);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB_VACIO:
			this.PonEnEstado_In_AtendiendoHabVacio(this.m_BichoHabInAHV);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_PISADAS:
			this.PonEnEstado_In_AtendiendoPisadas(this.m_SensaPisadaInATP);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_SENUELO:
			this.PonEnEstado_In_AtendiendoSenuelo(this.m_SonLogInASE);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO:
			this.PonEnEstado_In_AtendiendoNino(this.m_pNinoInANI, this.m_BichoVistoInANI);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO_VISTO:
			this.PonEnEstado_In_AtendiendoNinoVisto(this.m_NinoVistoInANV);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_MISIONERO:
			this.PonEnEstado_In_AtendiendoMisionero(this.m_MisioneroInATM);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_DISPARO:
			this.PonEnEstado_In_AtendiendoDisparo(this.m_DescPosInATD);
			break;
		case CAlemanScript.TEstadoIndep.STI_DISPARANDO_VIGIA:
			this.PonEnEstado_In_DisparandoVigia(this.m_TargetVistoInDIV);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_TABACO:
			this.PonEnEstado_In_AtendiendoTabaco(this.m_pBichoTabaco);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_PERRO:
			this.PonEnEstado_In_AtendiendoPerro(this.m_TargetVistoPerro_InATD);
			break;
		case CAlemanScript.TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON:
			this.PonEnEstado_In_ArtilleroEstandoEnCanon();
			break;
		case CAlemanScript.TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON:
			this.PonEnEstado_In_ArtilleroVolviendoACanon();
			break;
		case CAlemanScript.TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA:
			this.PonEnEstado_In_ConductorArmaEstatica(this.m_DescPos_Orientar_In_CAE);
			break;
		case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO:
			// For a parked grenadier group attack, a stored visible creature is wrapped into a new
			// CTargetVisto. Otherwise the stored group position decides: attack it directly when
			// TraceLineEspecialGranadero succeeds, or walk toward it first when it fails.
			if (this.m_BichoVistoGAG.Asignado())
			{
				CTargetVisto target = new CTargetVisto();
				target.Asigna(this.m_BichoVistoGAG);
				this.PonEnEstado_In_GranaderoAtacaGrupo(target);
			}
			else
			{
				TDescriptorPosicion dpDestino = this.m_DescPosGrupoGAG;
				if (this.TraceLineEspecialGranadero(dpDestino))
				{
					this.PonEnEstado_In_GranaderoAtacaPos(dpDestino);
				}
				else
				{
					this.PonEnEstado_In_GranaderoVeHaciaGrupo(dpDestino);
				}
			}
			break;
		case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS:
			this.PonEnEstado_In_GranaderoAtacaPosDesdePos(this.m_DDescPos_In_GAPDP);
			break;
		case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA:
		{
			if (this.m_BichoVistoGAV.Asignado())
			{
				CTargetVisto target = new CTargetVisto();
				target.Asigna(this.m_BichoVistoGAV);
				this.PonEnEstado_In_GranaderoAtacaVentana(target);
			}
			else
			{
				TDescriptorPosicion dpDestino = this.m_PosDestinoGAV;
				this.PonEnEstado_In_GranaderoVeHaciaVentana(dpDestino);
			}
			break;
		}
		case CAlemanScript.TEstadoIndep.STI_ALEMAN_IR_PUNTOS:
			this.PonEnEstado_In_AlemanIrPuntos();
			break;
		case CAlemanScript.TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO:
			this.PonEnEstado_In_AlemanDormilonDurmiendo();
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL:
		{
			// The stored target is copied into a new CTargetVisto before it is passed, so the
			// state receives its own object rather than the reserve field.
			CTargetVisto target = new CTargetVisto();
			target.Asigna(this.m_TargetVistoAEF);
			this.PonEnEstado_In_AtendiendoEnemigo_Facil(target);
			break;
		}
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_EXPLOSION:
		{
			TDescriptorPosicion dpDestino = this.m_DescPosDestinoATE;
			this.PonEnEstado_In_AtendiendoExplosion(dpDestino);
			break;
		}
		case CAlemanScript.TEstadoIndep.STI_DOSIS_DE_VENENO:
			this.PonEnEstado_In_RecibeDosisDeVeneno();
			break;
		case CAlemanScript.TEstadoIndep.STI_CONTESTAR_EL_TELEFONO:
			this.PonEnEstado_In_ContestarElTelefono(this.m_pBichoTelefonoCET);
			break;
		case CAlemanScript.TEstadoIndep.STI_COGER_BOTELLA_TINTORRO:
			this.PonEnEstado_In_CogerBotellaTintorro(this.m_TargetVistoCBT);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_GARFIO:
			this.PonEnEstado_In_AtendiendoGarfio(this.m_descposTargetATG);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_MOLOTOV:
			this.PonEnEstado_In_AtendiendoMolotov(this.m_DescposMolotovInATM);
			break;
		case CAlemanScript.TEstadoIndep.STI_DANDO_ALARMA:
			this.PonEnEstado_In_DarAlarmaTarget(this.m_TargetInDarAlarmaTarget);
			break;
		case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_FOSO:
			this.PonEnEstado_In_AtendiendoFoso(this.m_pBicho_Foso_in_ATF);
			break;
		case CAlemanScript.TEstadoIndep.STI_ENCOGIENDO_HOMBROS:
			this.PonEnEstado_In_EncogerHombros();
			break;
		case CAlemanScript.TEstadoIndep.STI_ATACAR_A_LECHES:
			this.PonEnEstado_In_AtacarALeches(this.m_TargetVistoAAL);
			break;
		}
	}

	/// <summary>
	/// Replays parked script states, again passing back the argument fields that were stored when
	/// the change was refused.
	/// </summary>
	private void EjecutaEstadoEnReserva_Sc()
	{
		CAlemanScript.TEstadoScript estadoScRes = this.m_EstadoScRes;
		switch (estadoScRes)
		{
		case CAlemanScript.TEstadoScript.STS_YENDO_A_POSICION:
			this.PonEnEstado_Sc_YendoAPosicion(this.m_DescPosScYAP, this.m_StLogScYAP, this.m_fVelYAP);
			break;
		case CAlemanScript.TEstadoScript.STS_ESPERANDO:
			this.PonEnEstado_Sc_Esperando(this.m_iTimerScESP, this.m_uAnimScESP);
			break;
		case CAlemanScript.TEstadoScript.STS_VIGIA_MIRANDO_POR_PRISMATICOS:
			this.PonEnEstado_Sc_VigiaMirandoPorPrismaticos(this.m_iTimerSc_VigiaMirandoPorPrismaticos);
			break;
		case CAlemanScript.TEstadoScript.STS_DISPARANDO_POS:
			this.PonEnEstado_Sc_DisparandoPos(this.m_PosTargetScDIP, this.m_pBichoTargetScDIP);
			break;
		case CAlemanScript.TEstadoScript.STS_ASOMANDOSE:
			this.PonEnEstado_Sc_Asomandose();
			break;
		case CAlemanScript.TEstadoScript.STS_DEJANDO_DE_ASOMARSE:
			this.PonEnEstado_Sc_DejandoDeAsomarse();
			break;
		case CAlemanScript.TEstadoScript.STS_SIGUIENDO_RUTA:
			this.PonEnEstado_Sc_UsandoRuta(this.m_pRutaScSRU);
			break;
		case CAlemanScript.TEstadoScript.STS_CAMBIANDO_ESTADO_LOGICO:
			this.PonEnEstado_Sc_CambiandoEstadoLogico(this.m_StLogScCEL);
			break;
		case CAlemanScript.TEstadoScript.STS_FANTASMEANDO:
			this.PonEnEstado_Sc_Fantasmeando();
			break;
		case CAlemanScript.TEstadoScript.STS_ENCARANDO:
			this.PonEnEstado_Sc_Encarando(this.m_AnguloScENC);
			break;
		case CAlemanScript.TEstadoScript.STS_APOSTANDOSE:
			this.PonEnEstado_Sc_Apostandose(this.m_StLogScAPO, this.m_BichoTransferScAPO.pBicho);
			break;
		case CAlemanScript.TEstadoScript.STS_LANZANDO_ANIMACION:
			this.PonEnEstado_Sc_LanzandoAnimacion(this.m_sAnimScLAN, this.m_bQuitarAlFinalLAN);
			break;
		case CAlemanScript.TEstadoScript.STS_ENGANCHANDO_A_POSICION:
			this.PonEnEstado_Sc_EnganchandoAPosicion(this.m_pPosicionScENA, this.m_bYendoHastaPosicionScENA, this.m_StLogScENA, this.m_fVelENA, this.m_bAvanzaScriptAlFinalScENA);
			break;
		case CAlemanScript.TEstadoScript.STS_VIGILANDO_ZONA:
			this.PonEnEstado_Sc_VigilandoZona(this.m_iTimerTotalScVIZ);
			break;
		case CAlemanScript.TEstadoScript.STS_YENDO_A_POS_PARA_RECONTINUAR_CON_SCRIPT:
			this.PonEnEstado_Sc_YendoAPosParaRecontinuarConScript();
			break;
		case CAlemanScript.TEstadoScript.STS_ALEMAN_EN_HABITACULO:
			this.PonEnEstado_Sc_AlemanEnHabitaculo(this.m_pBichoMesaSAB, this.m_uTiempoBebiendoSAB);
			break;
		case CAlemanScript.TEstadoScript.STS_ENTRAR_EN_HABITACULO:
			this.PonEnEstado_Sc_EntrarEnHabitaculo(this.m_pHabitaculoEEH);
			break;
		}
	}

	private void EjecutaEstadoEnReserva_Pa()
	{
		CAlemanScript.TEstadoPatru estadoPaRes = this.m_EstadoPaRes;
		switch (estadoPaRes)
		{
		case CAlemanScript.TEstadoPatru.STP_VOLVIENDO_A_ORIGEN:
			this.PonEnEstado_Pa_VolviendoAOrigen(this.m_bSoloGiroPaVAO);
			break;
		case CAlemanScript.TEstadoPatru.STP_EN_PUNTO_PATRULLA:
			this.PonEnEstado_Pa_EnPuntoPatrulla();
			break;
		case CAlemanScript.TEstadoPatru.STP_EN_PATRULLAJE:
			this.PonEnEstado_Pa_EnPatrullaje();
			break;
		case CAlemanScript.TEstadoPatru.STP_QUIETO_EN_SITIO:
			this.PonEnEstado_Pa_QuietoEnSitio();
			break;
		}
	}

	/// <summary>
	/// Invasion has one entry point, so the replay only restores the stored invasion mode.
	/// </summary>
	private void EjecutaEstadoEnReserva_Iv()
	{
		this.PonEnModo_Invasion(this.m_ModoInvGlIv);
	}

	/// <summary>
	/// A time of -1 makes the overlay permanent until QuitaPegote is called. Otherwise iTiempo is
	/// the tick count that Run_Pegote counts down; for example, PonPegote(22, 50) shows expression
	/// 22 and it is removed on the 51st call.
	/// </summary>
	private void PonPegote(int Pegote, int iTiempo = -1)
	{
		this.m_bPegoteInfinito = (iTiempo == -1);
		this.m_bPegotePuesto = true;
		this.m_iTimerPegote = iTiempo;
		this.m_pBicho.Anim_SetPegoteExpresion(Pegote);
	}

	/// <summary>
	/// Resets the expression to 0 only if an overlay is set, so repeated calls do nothing.
	/// </summary>
	private void QuitaPegote()
	{
		if (this.m_bPegotePuesto)
		{
			this.m_bPegotePuesto = false;
			this.m_pBicho.Anim_SetPegoteExpresion(0);
		}
	}

	/// <summary>
	/// Called every tick. The timer is checked before it is decremented, so a time of 0 clears the
	/// overlay on the first call. A dead or dying body always loses its overlay, whether timed or
	/// infinite.
	/// </summary>
	private void Run_Pegote()
	{
		if (!this.m_pBicho.EstaMuertoOMuriendo())
		{
			if (this.m_bPegotePuesto && !this.m_bPegoteInfinito)
			{
				if (this.m_iTimerPegote <= 0)
				{
					this.QuitaPegote();
				}
				this.m_iTimerPegote--;
			}
		}
		else if (this.m_bPegotePuesto)
		{
			this.QuitaPegote();
		}
	}

	/// <summary>
	/// The message is ignored without a trap creature, or when the guard is already in the pit, in
	/// the dead global state, or dead or dying. This stops a second trap from restarting the
	/// sequence.
	/// </summary>
	private void ProcesaMensajeTrampaFoso(CBicho _pBichoTrampa, bool _bTrampaAsesina)
	{
		if (_pBichoTrampa != null && this.m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_EN_TRAMPA_FOSO && this.m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_MUERTO && !this.m_pBicho.EstaMuertoOMuriendo())
		{
			this.m_pBichoFoso = _pBichoTrampa;
			// The current mode and state are closed first, without holstering the weapon, so their
			// cleanup runs before the pit state overwrites m_EstadoGl.
			this.AlSalirDelModo(CAlemanScript.TFlagAlSaModo.FLASM_NULO);
			this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA);
			this.SetFlagsDeEstado_Gl(CAlemanScript.TEstadoGlobal.STG_EN_TRAMPA_FOSO);
			// Sets bit masks 65536 and 524288. SalDelModoTrampaFoso clears 65536, and the
			// climbing-out step clears 524288.
			this.m_uFlags |= 65536u;
			this.m_uFlags |= 524288u;
			this.m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_EN_TRAMPA_FOSO;
			this.m_pGMov.Para();
			this.m_pDisparador.Para();
			this.m_pVigilador.SetCabezaLibre();
			this.m_pVigilador.Desactivar();
			// A timer of 1 makes the first Run_Gl_TrampaFoso tick count it to 0, so the falling
			// step happens on the next tick.
			this.m_uTimerGlTrampaFoso = 1u;
			this.m_pSentidos.BorraMemoria();
			// A lethal trap sets bits 0 and 1 of m_uFlagsEnFoso. Bit 0 keeps the guard out of the
			// world when the stay ends, and bit 1 then kills him.
			if (_bTrampaAsesina)
			{
				this.m_uFlagsEnFoso = 3u;
			}
			this.m_uEstadoEnFoso = 1u;
			this.m_pBicho.GetFlags().Set(1u);
		}
	}

	/// <summary>
	/// The shared timer is counted down before the step is chosen, and each step acts only when the
	/// timer reaches 0. This gives the order falling, then inside (m_nTiempoEnFoso ticks), then
	/// climbing out (15 ticks) or leaving for good.
	/// </summary>
	private void Run_Gl_TrampaFoso()
	{
		if (this.m_uTimerGlTrampaFoso != 0u)
		{
			this.m_uTimerGlTrampaFoso -= 1u;
		}
		// m_uEstadoEnFoso stores the E_TRAMPA_FOSO step as a raw integer; the steps below write 2
		// and 3 into it to advance.
		CAlemanScript.E_TRAMPA_FOSO estadoEnFoso = (CAlemanScript.E_TRAMPA_FOSO)this.m_uEstadoEnFoso;
		switch (estadoEnFoso)
		{
		case CAlemanScript.E_TRAMPA_FOSO.ETF_CAYENDO:
			if (this.m_uTimerGlTrampaFoso == 0u)
			{
				this.m_pBicho.SetPintable(false);
				// The current list membership is saved so that the climb-out can put the body back
				// into the same lists.
				this.m_uFlagsListasTF = this.m_pBicho.GetFlagsListas();
				// The mask clears bit 64, so the body leaves every list except that one. The
				// lethal path removes it from list 64 separately.
				uint flags = this.m_uFlagsListasTF & 4294967231u;
				Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, flags, true);
				this.m_uEstadoEnFoso = 2u;
				this.m_uTimerGlTrampaFoso = this.m_nTiempoEnFoso;
				this.m_pBicho.GetVista().DesactivaVista();
			}
			break;
		case CAlemanScript.E_TRAMPA_FOSO.ETF_DENTRO:
			if (this.m_uTimerGlTrampaFoso == 0u)
			{
				// With bit 0 set, the guard never comes back: he loses his lantern and leaves pit
				// mode while he is still hidden and outside the lists.
				if ((this.m_uFlagsEnFoso & 1u) != 0u)
				{
					this.m_bTengoLinterna = false;
					this.SalDelModoTrampaFoso();
					// Bit 1 is cleared before the guard is killed, so this lethal branch runs only
					// once.
					if ((this.m_uFlagsEnFoso & 2u) != 0u)
					{
						this.m_uFlagsEnFoso &= 4294967293u;
						Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, 64u, true);
						this.PonEnEstado_Gl_Muerto();
					}
				}
				else
				{
					// A non-lethal trap restores the saved lists and visibility, then gives 15
					// ticks for climbing out.
					Globals.g_pMundo.MeteBichoEnListas(this.m_pBicho, this.m_uFlagsListasTF, true);
					this.m_pBicho.SetPintable(true);
					this.m_uTimerGlTrampaFoso = 15u;
					this.m_uEstadoEnFoso = 3u;
				}
			}
			break;
		case CAlemanScript.E_TRAMPA_FOSO.ETF_SALIENDO:
			if (this.m_uTimerGlTrampaFoso == 0u)
			{
				// Clears the 524288 bit set on entry and sends message 181 to the trap creature.
				// The reference is then dropped, so the trap is notified only once.
				this.m_uFlags &= 4294443007u;
				this.m_pBichoFoso.RecibeMensaje(181, null);
				this.m_pBichoFoso = null;
				this.SalDelModoTrampaFoso();
			}
			break;
		}
	}

	/// <summary>
	/// Clears the 65536 bit set on entry and returns to the script, if there is one.
	/// </summary>
	private void SalDelModoTrampaFoso()
	{
		this.m_uFlags &= 4294901759u;
		this.VuelveAlScriptSiHay();
	}

	private void AlSalirDelSubEstadoActual_In_DosisDeVeneno(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		this.SalDelSubEstado_DDV(_tSiguienteSubEstado);
	}

	/// <summary>
	/// Parks the poison state and starts the intermediate step. No arguments are stored, because
	/// the poison state has none.
	/// </summary>
	private void AplazaEstado_In_DosisDeVeneno(CAlemanScript.TAlSaRet _tAlSaRet)
	{
		this.m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
		this.m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_DOSIS_DE_VENENO;
		this.EjecutaEstadoIntermedio(_tAlSaRet);
	}

	/// <summary>
	/// If leaving the current state is refused, the poison is parked for later. Otherwise shooting,
	/// watching, senses and movement are all stopped before the dose substate begins.
	/// </summary>
	private void PonEnEstado_In_RecibeDosisDeVeneno()
	{
		CAlemanScript.TAlSaRet tAlSaRet = this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
		if (tAlSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
		{
			this.AplazaEstado_In_DosisDeVeneno(tAlSaRet);
		}
		else
		{
			this.SetEstadoIn(CAlemanScript.TEstadoIndep.STI_DOSIS_DE_VENENO, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
			if (this.m_pDisparador.EstaEjecutando())
			{
				this.m_pDisparador.Para();
			}
			this.m_pVigilador.Desactivar();
			this.m_pSentidos.SetDesactivo();
			this.m_pGMov.Para();
			// The dose count makes each poisoning worse: 0 leads to a short daze, 1 to falling
			// stunned, and 2 or more to death. The count stops rising at 3, because the default
			// case does not increment it.
			uint uNumVecesEnvenenado = this.m_uNumVecesEnvenenado;
			switch (uNumVecesEnvenenado)
			{
			case 0u:
				this.PasaEstado_DDV(CAlemanScript.TSubEstadoIndep.SSTI_DDV_ALELADO_CORTO, false);
				this.m_uNumVecesEnvenenado += 1u;
				break;
			case 1u:
				this.PasaEstado_DDV(CAlemanScript.TSubEstadoIndep.SSTI_DDV_CAE_ATONTADO, false);
				this.m_uNumVecesEnvenenado += 1u;
				break;
			case 2u:
				this.PasaEstado_DDV(CAlemanScript.TSubEstadoIndep.SSTI_DDV_SE_MUERE, false);
				this.m_uNumVecesEnvenenado += 1u;
				break;
			default:
				this.PasaEstado_DDV(CAlemanScript.TSubEstadoIndep.SSTI_DDV_SE_MUERE, false);
				break;
			}
		}
	}

	/// <summary>
	/// Sets the substate and applies its entry effects. The exit cleanup in SalDelSubEstado_DDV
	/// runs only when _bLlamaASalirDelEstado is true, and it is chosen by the substate passed in.
	/// </summary>
	private void PasaEstado_DDV(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado, bool _bLlamaASalirDelEstado = true)
	{
		if (_bLlamaASalirDelEstado)
		{
			this.SalDelSubEstado_DDV(_tSiguienteSubEstado);
		}
		this.SetSubEstadoIn(_tSiguienteSubEstado);
		switch (_tSiguienteSubEstado)
		{
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_ALELADO_CORTO:
		{
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
			this.m_uTimerDDV = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_DURACION_PRIMERA_DOSIS_VENENO;
			// The daze animation depends on posture: 761 when standing normally, 763 when lying or
			// crouched, and 762 when kneeling. Any other posture keeps the
			// TIEMPO_INFINITO_BEBIENDO value as the sequence.
			uint uForceSecuAle = CAlemanScript.TIEMPO_INFINITO_BEBIENDO;
			CGestorEstadosLogicos.TEstadoLogico estadoLogico = this.m_pBicho.GetGEL().GetEstadoLogico();
			switch (estadoLogico)
			{
			case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
				uForceSecuAle = 761u;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
				uForceSecuAle = 763u;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
				uForceSecuAle = 762u;
				break;
			}
			this.PonSecuenciaAle(uForceSecuAle, true);
			break;
		}
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_CAE_ATONTADO:
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
			this.m_uTimerDDV = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_DURACION_SEGUNDA_DOSIS_VENENO;
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_SE_MUERE:
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
			break;
		// On recovery the guard re-enables the watcher and senses that were switched off on entry,
		// looks around for 150 ticks, and shows expression 22 for 50 ticks.
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_MIRANDO_ALREDEDOR:
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
			this.m_pVigilador.Activar();
			this.m_pVigilador.MirarAlrededor();
			this.m_pSentidos.SetActivo();
			this.m_uTimerDDV = 150u;
			this.PonPegote(22, 50);
			break;
		}
	}

	/// <summary>
	/// Resets the notebook dot to the normal guard colour. For the daze it also removes the forced
	/// animation, and for looking around it removes the overlay.
	/// </summary>
	private void SalDelSubEstado_DDV(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		switch (_tSiguienteSubEstado)
		{
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_ALELADO_CORTO:
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
			this.QuitaSecuenciaAle();
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_CAE_ATONTADO:
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_SE_MUERE:
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_MIRANDO_ALREDEDOR:
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
			this.QuitaPegote();
			break;
		}
	}

	private void Run_In_DosisDeVeneno()
	{
		CAlemanScript.TSubEstadoIndep subEstadoIn = this.m_SubEstadoIn;
		switch (subEstadoIn)
		{
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_ALELADO_CORTO:
			this.SubRun_In_DosisDeVeneno_AleladoCorto();
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_CAE_ATONTADO:
			this.SubRun_In_DosisDeVeneno_CaeAtontado();
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_SE_MUERE:
			this.SubRun_In_DosisDeVeneno_SeMuere();
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_DDV_MIRANDO_ALREDEDOR:
			this.SubRun_In_DosisDeVeneno_MirandoAlrededor();
			break;
		}
	}

	/// <summary>
	/// The timer is decremented only while it is nonzero and then tested, so a duration of N ends
	/// on the Nth tick and a duration of 0 ends on the first.
	/// </summary>
	private void SubRun_In_DosisDeVeneno_AleladoCorto()
	{
		if (this.m_uTimerDDV != 0u)
		{
			this.m_uTimerDDV -= 1u;
		}
		if (this.m_uTimerDDV == 0u)
		{
			this.QuitaSecuenciaAle();
			this.PasaEstado_DDV(CAlemanScript.TSubEstadoIndep.SSTI_DDV_MIRANDO_ALREDEDOR, true);
		}
	}

	/// <summary>
	/// The stunned dose hands straight over to stunned mode with 500.
	/// </summary>
	private void SubRun_In_DosisDeVeneno_CaeAtontado()
	{
		this.PonEnModo_Atontado(500u);
	}

	/// <summary>
	/// Death is caused by sending the guard's own body an IMPACTO_SALVAJE impact from its own
	/// position through message 5. After that the dead global state is set.
	/// </summary>
	private void SubRun_In_DosisDeVeneno_SeMuere()
	{
		CImpacto impacto = new CImpacto();
		impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
		TMsgImpacto msgImpacto = new TMsgImpacto();
		msgImpacto.pBicho = this.m_pBicho;
		msgImpacto.pImpacto = impacto;
		msgImpacto.DescPosOrigen.CopyFrom(this.m_pBicho.GetpDescPos());
		this.m_pBicho.RecibeMensaje(5, msgImpacto);
		this.PonEnEstado_Gl_Muerto();
	}

	/// <summary>
	/// The 150-tick countdown advances only on ticks when vigilance finds nothing. When it reaches
	/// 0, the guard goes back to his script.
	/// </summary>
	private void SubRun_In_DosisDeVeneno_MirandoAlrededor()
	{
		if (!this.TestSucedeAlgoEnVigilancia(true))
		{
			if (this.m_uTimerDDV != 0u)
			{
				this.m_uTimerDDV -= 1u;
			}
			if (this.m_uTimerDDV == 0u)
			{
				this.VuelveAlScriptSiHay();
			}
		}
	}

	private void AlSalirDelSubEstadoActual_In_ContestarElTelefono(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		this.SalDelSubEstado_CET(_tSiguienteSubEstado);
	}

	/// <summary>
	/// Saves the phone creature together with the parked state, so the replay case for
	/// STI_CONTESTAR_EL_TELEFONO can pass it back.
	/// </summary>
	private void AplazaEstado_In_ContestarElTelefono(CAlemanScript.TAlSaRet _tAlSaRet, CBicho _pBichoTelefono)
	{
		this.m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
		this.m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_CONTESTAR_EL_TELEFONO;
		this.m_pBichoTelefonoCET = _pBichoTelefono;
		this.EjecutaEstadoIntermedio(_tAlSaRet);
	}

	private void PonEnEstado_In_ContestarElTelefono(CBicho _pBichoTelefono)
	{
		CAlemanScript.TAlSaRet tAlSaRet = this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
		if (tAlSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
		{
			this.AplazaEstado_In_ContestarElTelefono(tAlSaRet, _pBichoTelefono);
		}
		else
		{
			this.m_pBichoTelefonoCET = _pBichoTelefono;
			// Clears the 2097152 bit and resets the destination before the first substate starts.
			this.m_uFlags &= 4292870143u;
			this.m_descPosDestinoCET.DP_NULL();
			this.SetEstadoIn(CAlemanScript.TEstadoIndep.STI_CONTESTAR_EL_TELEFONO, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
			// The exit cleanup is skipped here because no phone substate has run yet.
			this.PasaEstado_CET(CAlemanScript.TSubEstadoIndep.SSTI_CET_YENDO, false);
		}
	}
}
