/*
 * Runs one mission as a state machine advanced by Run on each tick and by RecibeEvento on each
 * event. Soldiers are first split into two flee groups; once both groups reach their zones, a
 * series of waves starts, and after the last wave the remaining soldiers are counted before the
 * final briefing and the completion flag. Init reads all tuning from a CMsb block, and
 * AntesPrimerRun and PostCargaBichos turn the stored names and tokens into group indices and
 * CBicho references. m_EstadoMision is the state both entry points read and advance, and Serialise
 * saves every field in one fixed order.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;

public class CIntendencia_RY : CIntendenciaLocal
{
	const string FLAG_CHICHINABOS_CONSEGUIDOS 	= "FL_CHICHINABOS_CONSEGUIDOS";
	const string COND_INVASION_LANZADA 			= "INVASION_LANZADA";
	const string COND_INVASION_A_PUNTO 			= "INVASION_PREPARADA";
	
	/// <summary>
	/// Mission states in the order Run and RecibeEvento advance them. Serialise stores the value as
	/// a byte, so saved games read states back by number and depend on these values staying as they
	/// are.
	/// </summary>
	enum TEstadoMision
	{
		EM_ESPERANDO_ACTIVAR_HUIDA_ALEMANES 					= 0,
		EM_ESPERANDO_FINALIZAR_HUIDA_ALEMANES 					= 1,
		EM_ESPERANDO_ACTIVAR_OLEADAS 							= 2,
		EM_ESPERANDO_FIN_OLEADAS_INVASION 						= 3,
		EM_ESPERANDO_ANIQUILACION_ALEMANES_RESTANTES 			= 4,
		EM_ESPERANDO_FINALIZAR_BRIEFING_FINAL  					= 5,
		EM_MISION_CUMPLIDA 										= 6
	}
	
	/// <summary>
	/// Marks TOleada.iTiempoFinalizar and m_iTimerOleada when no TIEMPO_FINALIZAR is configured.
	/// Run decrements only positive timers, so -1 never reaches 0 and such a wave ends only by its
	/// kill condition.
	/// </summary>
	const int 				NO_CUENTA_EL_TIEMPO		 			= -1;

	// miembros de la instancia.
	bool 					m_bGrupoNorteHaHuido;
	bool 					m_bGrupoSurHaHuido;
	bool 					m_bYaIniciadoBriefingIntermedio;
	bool 					m_bRecibidoEventoRadioAliado;
	bool 					m_bCodigosCogidos;
	bool 					m_bCuradoRyan;
	uint 					m_uPorcChusmaDebeSobrevivir;
	/// <summary>
	/// Flag ids resolved in Init; BorraVars resets them to uint.MaxValue rather than 0.
	/// </summary>
	uint 					m_uFlagChusmaMuertos;
	uint 					m_uFlagChusmaEnZonaSalvacion;
	uint 					m_uFlagVipsEnZonaSalvacion;
	uint 					m_uFlagMisionCumplida;
	
	uint 					m_uEvIniciarHuidaAlemanes;
	uint 					m_uEvIniciarBriefingIntermedio;
	uint 					m_uEvRadioRyan;
	uint 					m_uEvRadioAliado;
	uint 					m_nGrupoHuidaNorte;
	uint 					m_nGrupoHuidaSur;
	uint 					m_uCantOleadas;
	/// <summary>
	/// Index into m_paOleadas of the running wave: ActivarOleadas sets it to 0, Run increments it,
	/// and reaching m_uCantOleadas ends the wave phase.
	/// </summary>
	uint 					m_nOleadaAct;
	uint 					m_uMaxCantAlemanesVivosFinalMision;
	TEstadoMision 			m_EstadoMision;
	int 					m_uZonaSalvacion;
	int 					m_uZonaNorte;			
	int						m_uZonaHuidaNorte;
	int						m_uZonaHuidaSur;
	int						m_uZonaReservaOleadas;
	uint 					m_uIdCond_INVASION_A_PUNTO;
	uint 					m_uIdCond_INVASION_LANZADA;
	int 					m_iEscNoHuyen;
	int 					m_iEscHuyenNorte;
	/// <summary>
	/// Countdown in Run ticks for the current wave, copied from iTiempoFinalizar by
	/// ActivarOleadaAct; at 0, ComprobarFinOleadaAct ends the wave.
	/// </summary>
	int 					m_iTimerOleada;
	string 					m_szNombreGrupoHuidaNorte;
	string 					m_szNombreGrupoHuidaSur;
	string 					m_szTokenRyan;
	CListaBichos 			m_pListaChusma;
	CListaBichos 			m_pListaAlemanesRestantes;
	TOleada[] 				m_paOleadas;
	
	/// <summary>
	/// One iterator shared by AntesPrimerRun, ActivarHuidaAlemanes and
	/// GenerarListaAlemanesRestantes; each calls Set, walks to IsAtEnd and calls End, so none of
	/// them may call another while iterating.
	/// </summary>
	CLinkedListPtrPlusIterator_ReadOnly <CBicho> m_CBicho_PLus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

	TDepuracion 			m_Depuracion = new TDepuracion();
	
	/// <summary>
	/// One wave as read from OLEADAS: its script group, its end conditions and its optional tanks.
	/// Serialise writes the fields in its own order, which is the save layout and differs from the
	/// declaration order.
	/// </summary>
	class TOleada : ISavRWSerialise
	{
		public int 			iTiempoFinalizar;
		public uint 		uPorcMuertosParaFinalizar;
		/// <summary>
		/// Not read from the configuration; ActivarOleadaAct computes it from the group size when
		/// the wave starts.
		/// </summary>
		public uint			nVivosParaFinalizar;
		public uint 		uEvIniciar;
		public string 		szGrupo;
		/// <summary>
		/// Group index resolved from szGrupo in AntesPrimerRun.
		/// </summary>
		public uint			nGrupo;
		public uint 		uCantTanques;
		public TTanqueOleada[] paTanques;
		public TOleada()
		{
			iTiempoFinalizar = 0;
			uPorcMuertosParaFinalizar = 0;
			nVivosParaFinalizar = 0;
			uEvIniciar = 0;
			szGrupo = "";
			nGrupo = 0; 
			uCantTanques = 0; 
			paTanques = null;
		}
		public int Serialise(ISavRW _pRW)
		{
			szGrupo 				= _pRW.savStandardSerialise(szGrupo);
			iTiempoFinalizar 		= _pRW.savType(iTiempoFinalizar);
			uPorcMuertosParaFinalizar = _pRW.savType(uPorcMuertosParaFinalizar);
			nVivosParaFinalizar 	= _pRW.savType(nVivosParaFinalizar);
			uEvIniciar 				= _pRW.savType(uEvIniciar);
			nGrupo 					= _pRW.savType(nGrupo);
			uCantTanques 			= _pRW.savType(uCantTanques);
			paTanques 				= _pRW.savSerialiseArray<TTanqueOleada>(paTanques);
			return 0;
		}
	}
	
	/// <summary>
	/// Serialise stores the token, the event and the remaining delay but not pBicho;
	/// PostCargaBichos looks pBicho up again from szToken after a load.
	/// </summary>
	class TTanqueOleada : ISavRWSerialise
	{
		public string 	szToken;
		public uint 	uEvActivacion;
		/// <summary>
		/// Run ticks left before uEvActivacion is launched. It counts down only while its wave is
		/// current, and a RETARDO_ACTIVACION of 0 means Run never launches the event.
		/// </summary>
		public int 		iTiempoParaActivacion;
		public CBicho 	pBicho;
		public int Serialise(ISavRW _pRW)
		{
			szToken 				= _pRW.savStandardSerialise(szToken);
			uEvActivacion 			= _pRW.savType(uEvActivacion);
			iTiempoParaActivacion 	= _pRW.savType(iTiempoParaActivacion);
			return 0;
		}
		public TTanqueOleada()
		{
			uEvActivacion 			= 0;
			iTiempoParaActivacion 	= 0;
			pBicho 					= null;
		}
	}
	
	/// <summary>
	/// Debug switches read from the optional DEPURACION block: one makes Run start the flee on the
	/// first tick of the initial state, the other lets the EVU1 event start it without
	/// SoloFaltaQueLlameRyan being true.
	/// </summary>
	class TDepuracion
	{
		public bool bActivarHuidaAlemanesInstantanea;
		public bool bActivarHuidaAlemanesConTeclas;
		public TDepuracion()
		{
			BorraVars();
		}
		public void BorraVars()
		{
			bActivarHuidaAlemanesInstantanea = false;
			bActivarHuidaAlemanesConTeclas = false;
		}
		public int Serialise(ISavRW _pRW)
		{
			bActivarHuidaAlemanesInstantanea 		= _pRW.savType(bActivarHuidaAlemanesInstantanea);
			bActivarHuidaAlemanesConTeclas 		= _pRW.savType(bActivarHuidaAlemanesConTeclas);
			return 0;
		}
	}
	
	///*************************************************************************
	/// inicializacion de la intendencia local 
	///
	/// Init
	public override int Init(CMsb pMsb)
	{
		// ok stays 0 on success. Each section below runs only while ok is 0, so the first failing
		// key skips the rest, but the lists at the end are still created.
		int ok = 0;
		// End releases the previous lists if IsOk; BorraVars then resets every field before the
		// new values are read.
		End();
		BorraVars();
		string szTmp;

		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "FLAG_CHUSMA_MUERTOS", out szTmp, "", 
			"ERR: falta el par�metro FLAG_CHUSMA_MUERTOS en Intendencia local.\n");
		// Flag names are turned into ids once here; Run and SetMisionCumplida use only the ids.
		m_uFlagChusmaMuertos = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(szTmp);
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "FLAG_CHUSMA_EN_ZONA_SALVACION", out szTmp, "", 
			"ERR: falta el par�metro FLAG_CHUSMA_EN_ZONA_SALVACION en Intendencia local.\n");
		m_uFlagChusmaEnZonaSalvacion = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(szTmp);
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "FLAG_VIPS_EN_ZONA_SALVACION", out szTmp, "", 
			"ERR: falta el par�metro FLAG_VIPS_EN_ZONA_SALVACION en Intendencia local.\n");
		m_uFlagVipsEnZonaSalvacion = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(szTmp);
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "FLAG_MISION_CUMPLIDA", out szTmp, "", 
			"ERR: falta el par�metro FLAG_MISION_CUMPLIDA en Intendencia local.\n");
		m_uFlagMisionCumplida = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(szTmp);

		string szZona;
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ZONA_SALVACION", out szZona, "", 
			"ERR: falta el par�metro ZONA_SALVACION en Intendencia local.\n");
		// Zone names become zone numbers stored as int; callers cast them to uint for
		// EstaEnZonaInt.
		m_uZonaSalvacion = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona( szZona, true );
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ZONA_NORTE", out szZona, "", 
			"ERR: falta el par�metro ZONA_NORTE en Intendencia local.\n");
		m_uZonaNorte = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona( szZona, true );
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ZONA_HUIDA_NORTE", out szZona, "", 
			"ERR: falta el par�metro ZONA_HUIDA_NORTE en Intendencia local.\n");
		m_uZonaHuidaNorte = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona( szZona, true );
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ZONA_HUIDA_SUR", out szZona, "", 
			"ERR: falta el par�metro ZONA_HUIDA_SUR en Intendencia local.\n");
		m_uZonaHuidaSur = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona( szZona, true );
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ZONA_RESERVA_OLEADAS", out szZona, "", 
			"ERR: falta el par�metro ZONA_RESERVA_OLEADAS en Intendencia local.\n");
		m_uZonaReservaOleadas = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona( szZona, true );
		
		string szIdEscenario;
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ESC_NOHUYEN", out szIdEscenario, "", 
			"ERR: falta el par�metro ESC_NOHUYEN en Intendencia local.\n");
		m_iEscNoHuyen = Globals.g_pMundo.GetIdEscenarioMundoVisualByName( szIdEscenario );
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ESC_HUYEN_NORTE", out szIdEscenario, "", 
			"ERR: falta el par�metro ESC_HUYEN_NORTE en Intendencia local.\n");
		m_iEscHuyenNorte = Globals.g_pMundo.GetIdEscenarioMundoVisualByName( szIdEscenario );
		
		string szEvento;
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "EVENTO_LANZAR_HUIDA_ALEMANES", out szEvento, "", 
			"ERR: falta el par�metro EVENTO_LANZAR_HUIDA_ALEMANES en Intendencia local.\n");
		// Event names are packed by Str2Fli into the uint codes that RecibeEvento and LanzarEvento
		// use.
		m_uEvIniciarHuidaAlemanes = Base.Str2Fli(szEvento);
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "EVENTO_LANZAR_BRIEFING_INTERMEDIO", out szEvento, "", 
			"ERR: falta el par�metro EVENTO_LANZAR_BRIEFING_INTERMEDIO en Intendencia local.\n");
		m_uEvIniciarBriefingIntermedio = Base.Str2Fli(szEvento);
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "EVENTO_RADIO_RYAN", out szEvento, "", 
			"ERR: falta el par�metro EVENTO_RADIO_RYAN en Intendencia local.\n");
		m_uEvRadioRyan = Base.Str2Fli(szEvento);

		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "EVENTO_RADIO_ALIADO", out szEvento, "", 
			"ERR: falta el par�metro EVENTO_RADIO_ALIADO en Intendencia local.\n");
		m_uEvRadioAliado = Base.Str2Fli(szEvento);
			
		
		// Group names stay as strings here; AntesPrimerRun resolves them to indices.
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "GRUPO_HUIDA_NORTE", out m_szNombreGrupoHuidaNorte, "", 
			"ERR: falta el par�metro GRUPO_HUIDA_NORTE en Intendencia local.\n");
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "GRUPO_HUIDA_SUR", out m_szNombreGrupoHuidaSur, "", 
			"ERR: falta el par�metro GRUPO_HUIDA_SUR en Intendencia local.\n");
		
		CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "TOKEN_RYAN", out m_szTokenRyan, "", 
			"ERR: falta el par�metro TOKEN_RYAN en Intendencia local.\n");
		
		if (ok == 0)
		{
			// PORCENTAJE_CHUSMA_DEBE_SOBREVIVIR is required: when it is missing the value becomes
			// 0 and Init fails.
			CMsb pChusmaSobrevive = pMsb.FindKey("PORCENTAJE_CHUSMA_DEBE_SOBREVIVIR");
			if (pChusmaSobrevive != null)
				m_uPorcChusmaDebeSobrevivir = (uint)pChusmaSobrevive.GetInt();
			else
				m_uPorcChusmaDebeSobrevivir = 0;
			
			if (pChusmaSobrevive == null) ok = 1;
		}
		
		if (ok == 0)
		{
			CMsb pMsbOleadas = pMsb.FindKey("OLEADAS");
			int nRet = 1;
			if (pMsbOleadas != null) nRet = Init_Oleadas(pMsbOleadas);
			// A missing OLEADAS block fails Init, as does a block that is present but invalid.
			if (nRet != 0)
				ok = 1;
		}
		if (ok == 0)
		{
			// Also required; Run compares it with the live count of m_pListaAlemanesRestantes.
			CMsb pMalin = pMsb.FindKey("MAX_CANT_ALEMANES_VIVOS_FINAL_MISION");
			if (pMalin != null)
				m_uMaxCantAlemanesVivosFinalMision = (uint)pMalin.GetInt();
			else
				m_uMaxCantAlemanesVivosFinalMision = 0;
			
			if (pMalin == null) ok = 1;
		}
		if (ok == 0)
		{
			// DEPURACION is optional, and Init fails only when the block is present and
			// Init_Depuracion returns nonzero; Init_Depuracion returns 0 on every path.
			CMsb pMsbDepuracion = pMsb.FindKey("DEPURACION");
			int nRet = 1;
			if (pMsbDepuracion != null) nRet = Init_Depuracion(pMsbDepuracion);
			if (pMsbDepuracion != null && nRet != 0)
				ok = 1;
		}
		// The base Init runs only after every key was accepted.
		if (ok == 0)
			Init();
			
		// The lists are created after BorraVars has set them to null; AntesPrimerRun fills
		// m_pListaChusma and GenerarListaAlemanesRestantes fills the other.
		m_pListaChusma = new CListaBichos();
		m_pListaChusma.Init();
		
		m_pListaAlemanesRestantes = new CListaBichos();
		m_pListaAlemanesRestantes.Init();
		
		return ok;
	}
	
	///*************************************************************************
	/// End
	public override void End()
	{
		// Init calls this first, so a repeated Init releases the lists of the previous one before
		// resetting.
		if (IsOk())
		{
			LiberaVars();
		}
	}
	
	///*************************************************************************
	/// GetId
	public override uint GetId()
	{ 
		// Fixed id 8 for this class.
		return 8;
	}
	
	public override void RecibeEvento(uint Ev)
	{
		// Only the current state decides what an event means. Events that fit no case are ignored,
		// except by the two checks after the switch.
		switch(m_EstadoMision)
		{
		case TEstadoMision.EM_ESPERANDO_ACTIVAR_HUIDA_ALEMANES:
			bool vaActivarHuidaAlemanes = false;
			// The radio event starts the flee only if both COCO and CURY have arrived in earlier
			// calls; a radio event before that has no effect and is not remembered.
			if (Ev == m_uEvRadioRyan)
			{
				if (SoloFaltaQueLlameRyan())
					vaActivarHuidaAlemanes = true;
			}
			// Debug path: with the key switch on, EVU1 starts the flee without needing COCO and
			// CURY.
			if (Ev == Base.STR2FLI('E', 'V', 'U' ,'1') && m_Depuracion.bActivarHuidaAlemanesConTeclas)
			{
				vaActivarHuidaAlemanes = true;
			}
			if (Ev == Base.STR2FLI('C', 'O', 'C' ,'O'))
			{
				m_bCodigosCogidos = true;
			}
			if (Ev == Base.STR2FLI('C', 'U', 'R' ,'Y'))
			{
				m_bCuradoRyan = true;
			}
			
			// If every item counted by GetGestorChichinabos has been obtained, the flee starts,
			// FLAG_CHICHINABOS_CONSEGUIDOS is set and BRIN is launched. Otherwise, unless the
			// mission is aborted, SetTodoConseguido goes straight to
			// EM_ESPERANDO_FINALIZAR_BRIEFING_FINAL, skipping the flee and wave states.
			if (vaActivarHuidaAlemanes)
			{
				if (Globals.g_pMundo.GetIntendencia().GetGestorChichinabos().EstanTodosConseguidos())
				{
					ActivarHuidaAlemanes();
					Globals.g_pMundo.GetIntendencia().GetFlags().SetTrueFalse(FLAG_CHICHINABOS_CONSEGUIDOS, true); 
					Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('B', 'R', 'I', 'N'));
				}
				else if (!Globals.g_pMundo.GetIntendencia().GetFinalMision().EstaMisionAbortada())
					SetTodoConseguido();
			}
			break;
			
		case TEstadoMision.EM_ESPERANDO_ACTIVAR_OLEADAS:
			// Only records the event; Run starts the waves on its next tick in this state. EVU1
			// counts here too, without checking the debug switch.
			if (Ev == m_uEvRadioAliado || Ev == Base.STR2FLI('E', 'V', 'U' ,'1'))
				m_bRecibidoEventoRadioAliado = true;
			break;
			
		case TEstadoMision.EM_ESPERANDO_FINALIZAR_BRIEFING_FINAL:
			// FIMI completes the mission only from this state.
			if (Ev == Base.STR2FLI('F', 'I', 'M', 'I'))
				SetMisionCumplida();
			break;
		}
		// Set once and never cleared here; it is saved with the rest of the state.
		if (!m_bYaIniciadoBriefingIntermedio && Ev == m_uEvIniciarBriefingIntermedio)
			m_bYaIniciadoBriefingIntermedio = true;
		
		// EVU4 is checked outside the switch, so it moves to EM_ESPERANDO_FINALIZAR_BRIEFING_FINAL
		// from any state, including EM_MISION_CUMPLIDA.
		if (Ev == Base.STR2FLI('E', 'V','U','4'))
			SetTodoConseguido();
	}
	
	public override void NotificaBichoDestruido(CBicho pBicho)
	{
		// Both lists get the notice; m_pListaAlemanesRestantes stays empty until the wave phase
		// ends.
		m_pListaChusma.NotificaBichoDestruido(pBicho);
		m_pListaAlemanesRestantes.NotificaBichoDestruido(pBicho);
	}
	
	///*************************************************************************
	/// Run
	public override void Run()
	{
		CIntFlags pFlags = Globals.g_pMundo.GetIntendencia().GetFlags();
		
		// While GetVueltaPartida returns 3, the BOTIQUIN info is hidden on every tick once it has
		// been obtained.
		if (Globals.g_pJuego.GetVueltaPartida() == 3)
		{
			CIntInfoJug pInfoJug = Globals.g_pMundo.GetIntendencia().GetInfoJug();
			uint uIndInfo = pInfoJug.GetIndInfo("BOTIQUIN");
			if (pInfoJug.IsInfoConseguida(uIndInfo))
				pInfoJug.SetInfoVisible(uIndInfo, false);
		}
			
		// The threshold is a percentage of all listed bichos, rounded up. With 40 percent and 12
		// bichos, 480 / 100.0 = 4.8 rounds up to 5, so the flag is set once 5 or fewer are alive.
		// The product is taken in uint before the float division, and this method only ever sets
		// the flag.
		uint uVivosParaActivarFlag = (uint)Math.Ceiling(m_uPorcChusmaDebeSobrevivir * m_pListaChusma.GetCantBichos() / 100.0f);
		if (uVivosParaActivarFlag >= m_pListaChusma.GetCantBichosVivos_Fast())
			pFlags.SetTrueFalse(m_uFlagChusmaMuertos, true);
		
		switch(m_EstadoMision)
		{
		case TEstadoMision.EM_ESPERANDO_ACTIVAR_HUIDA_ALEMANES:
			// Debug: starts the flee on the first tick in this state, without any event.
			if (m_Depuracion.bActivarHuidaAlemanesInstantanea)
				ActivarHuidaAlemanes();
			break;
			
		case TEstadoMision.EM_ESPERANDO_FINALIZAR_HUIDA_ALEMANES:
			// Once all active members of both flee groups are in their flee zones,
			// INVASION_A_PUNTO is set, HUTE is launched and the state waits for the radio event.
			if (ComprobarFinHuidaAlemanes())
			{
				Globals.g_pMundo.GetIntendencia().GetCondExternas().SetValorCondicion(m_uIdCond_INVASION_A_PUNTO, true); 
				m_EstadoMision = TEstadoMision.EM_ESPERANDO_ACTIVAR_OLEADAS;
				Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('H', 'U', 'T', 'E'));
			}
			break;
			
		case TEstadoMision.EM_ESPERANDO_ACTIVAR_OLEADAS:
			if (m_bRecibidoEventoRadioAliado)
				ActivarOleadas();
			break;
			
		case TEstadoMision.EM_ESPERANDO_FIN_OLEADAS_INVASION:
			// Each tank of the current wave counts its delay down once per tick and launches its
			// event on the tick the delay reaches 0; with a RETARDO_ACTIVACION of 3, the event
			// fires on the wave's third tick. Tanks whose delay is already 0 are skipped.
			for (uint i=0;i<m_paOleadas[m_nOleadaAct].uCantTanques;i++)
			{
				TTanqueOleada pTanque = m_paOleadas[m_nOleadaAct].paTanques[i];
				if (pTanque.iTiempoParaActivacion > 0)
				{
					pTanque.iTiempoParaActivacion--;
					if (pTanque.iTiempoParaActivacion == 0)
						Globals.g_pMundo.GetIntendencia().LanzarEvento(pTanque.uEvActivacion);
				}
			}
			// Timers at -1 (no limit) or at 0 are left as they are.
			if (m_iTimerOleada > 0 && m_iTimerOleada != NO_CUENTA_EL_TIEMPO)
				m_iTimerOleada--;
			
			// When a wave ends, the next one starts at once. After the last wave, the soldiers
			// still standing are collected and the mission waits for their number to fall to the
			// configured maximum.
			if (ComprobarFinOleadaAct())
			{
				m_nOleadaAct++;
				if (m_nOleadaAct < m_uCantOleadas)
					ActivarOleadaAct();
				else
				{
					GenerarListaAlemanesRestantes();
					m_EstadoMision = TEstadoMision.EM_ESPERANDO_ANIQUILACION_ALEMANES_RESTANTES;
				}
			}
			break;
			
		case TEstadoMision.EM_ESPERANDO_ANIQUILACION_ALEMANES_RESTANTES:
			// With a maximum of 2, the mission moves on once 2 or fewer listed soldiers are alive,
			// unless it has been aborted.
			if (m_pListaAlemanesRestantes.GetCantBichosVivos(true) <= m_uMaxCantAlemanesVivosFinalMision && !Globals.g_pMundo.GetIntendencia().GetFinalMision().EstaMisionAbortada())
				SetTodoConseguido();
			break;
		}
		// The base Run follows this class's step on every tick.
		base.Run();
	}
	
	///*************************************************************************
	/// AntesPrimerRun
	public override void AntesPrimerRun()
	{
		// Group names and tank tokens read in Init are resolved here into the indices and CBicho
		// references that Run and the wave methods use.
		Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(m_szNombreGrupoHuidaNorte, ref m_nGrupoHuidaNorte);
		
		Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(m_szNombreGrupoHuidaSur, ref m_nGrupoHuidaSur);
		
		for (uint i=0; i<m_uCantOleadas; i++)
		{
			Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(m_paOleadas[i].szGrupo, ref m_paOleadas[i].nGrupo);
			
			for (uint j=0; j<m_paOleadas[i].uCantTanques; j++)
				m_paOleadas[i].paTanques[j].pBicho = Globals.g_pMundo.GetBichoPorToken(m_paOleadas[i].paTanques[j].szToken, true);
		}
		
		// Ids of the two external conditions that Run and ActivarOleadas set.
		m_uIdCond_INVASION_LANZADA = Globals.g_pMundo.GetIntendencia().GetIdCondicion(COND_INVASION_LANZADA);
		m_uIdCond_INVASION_A_PUNTO = Globals.g_pMundo.GetIntendencia().GetIdCondicion(COND_INVASION_A_PUNTO);
		
		// m_pListaChusma receives every TPB_CHUSMA bicho except the one whose token matches
		// TOKEN_RYAN, ignoring case; its size is the base of the percentage in Run.
		m_CBicho_PLus_Iter.Set(Globals.g_pMundo.GetListaBichos(), true);
		while(!m_CBicho_PLus_Iter.IsAtEnd)
		{
			CBicho pBicho = (CBicho)m_CBicho_PLus_Iter;
			if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA && !Base.EqualStringNoCase(pBicho.GetToken(), m_szTokenRyan))
				m_pListaChusma.Inserta(pBicho);
			m_CBicho_PLus_Iter++;
		}
		m_CBicho_PLus_Iter.End();
		
		Globals.g_pMundo.GetBichoPorToken(m_szTokenRyan, true);
	}
	
	///*************************************************************************
	/// PostCargaBichos
	public override void PostCargaBichos()
	{
		// After a load, the lists are updated and the tank references are looked up again by
		// token, because pBicho is not part of the save.
		m_pListaChusma.PostCargaBichos();
		m_pListaAlemanesRestantes.PostCargaBichos();
		
		for (uint i=0; i<m_uCantOleadas; i++)
		{
			for (uint j=0; j<m_paOleadas[i].uCantTanques; j++)
				m_paOleadas[i].paTanques[j].pBicho = Globals.g_pMundo.GetBichoPorToken(m_paOleadas[i].paTanques[j].szToken, true);
		}
	}
	
	///*************************************************************************
	/// Serialise
	public override int Serialise(ISavRW _pRW)
	{
		// When reading, defaults are restored first, so every field starts from a known state
		// before the stored values overwrite it.
		if (_pRW.IsReading())
			BorraVars();
		
		base.Serialise(_pRW);
		// The order of the calls below is the save layout. Reading and writing go through the same
		// calls, so a new field must go in one place, and doing so changes the layout of existing
		// saves.
		if (IsOk())
		{
			m_bGrupoNorteHaHuido 			= _pRW.savType(m_bGrupoNorteHaHuido);
			m_bGrupoSurHaHuido 				= _pRW.savType(m_bGrupoSurHaHuido);
			m_bYaIniciadoBriefingIntermedio	= _pRW.savType(m_bYaIniciadoBriefingIntermedio);
			m_bRecibidoEventoRadioAliado 	= _pRW.savType(m_bRecibidoEventoRadioAliado);
			m_bCodigosCogidos 				= _pRW.savType(m_bCodigosCogidos);
			m_bCuradoRyan 					= _pRW.savType(m_bCuradoRyan);
			m_uPorcChusmaDebeSobrevivir 	= _pRW.savType(m_uPorcChusmaDebeSobrevivir);
			
			m_uFlagChusmaMuertos 			= _pRW.savType(m_uFlagChusmaMuertos);
			m_uFlagChusmaEnZonaSalvacion 	= _pRW.savType(m_uFlagChusmaEnZonaSalvacion);
			m_uFlagVipsEnZonaSalvacion 		= _pRW.savType(m_uFlagVipsEnZonaSalvacion);
			m_uFlagMisionCumplida 			= _pRW.savType(m_uFlagMisionCumplida);
			m_uEvIniciarHuidaAlemanes 		= _pRW.savType(m_uEvIniciarHuidaAlemanes);
			m_uEvIniciarBriefingIntermedio 	= _pRW.savType(m_uEvIniciarBriefingIntermedio);
			m_uEvRadioRyan 					= _pRW.savType(m_uEvRadioRyan);
			m_uEvRadioAliado 				= _pRW.savType(m_uEvRadioAliado);
			m_nGrupoHuidaNorte 				= _pRW.savType(m_nGrupoHuidaNorte);
			m_nGrupoHuidaSur 				= _pRW.savType(m_nGrupoHuidaSur);
			m_uCantOleadas 					= _pRW.savType(m_uCantOleadas);
			m_nOleadaAct 					= _pRW.savType(m_nOleadaAct);
			m_uMaxCantAlemanesVivosFinalMision = _pRW.savType(m_uMaxCantAlemanesVivosFinalMision);
		
			// Saved as a byte and cast back to the enum.
			m_EstadoMision 					= (TEstadoMision)_pRW.savType((byte)m_EstadoMision);
			m_uZonaSalvacion 				= _pRW.savType(m_uZonaSalvacion);
			m_uZonaNorte 					= _pRW.savType(m_uZonaNorte);
			m_uZonaHuidaNorte 				= _pRW.savType(m_uZonaHuidaNorte);
			m_uZonaHuidaSur 				= _pRW.savType(m_uZonaHuidaSur);
			m_uZonaReservaOleadas 			= _pRW.savType(m_uZonaReservaOleadas);
			m_uIdCond_INVASION_A_PUNTO 		= _pRW.savType(m_uIdCond_INVASION_A_PUNTO);
			m_uIdCond_INVASION_LANZADA 		= _pRW.savType(m_uIdCond_INVASION_LANZADA);
			m_iEscNoHuyen 					= _pRW.savType(m_iEscNoHuyen);
			m_iEscHuyenNorte 				= _pRW.savType(m_iEscHuyenNorte);
			m_iTimerOleada 					= _pRW.savType(m_iTimerOleada);
			
			m_szNombreGrupoHuidaNorte 		= _pRW.savStandardSerialise(m_szNombreGrupoHuidaNorte);
			m_szNombreGrupoHuidaSur 		= _pRW.savStandardSerialise(m_szNombreGrupoHuidaSur);
			m_szTokenRyan 					= _pRW.savStandardSerialise(m_szTokenRyan);
			
			// Each TOleada stores its own tanks through its Serialise, without their CBicho
			// references.
			m_paOleadas 					= _pRW.savSerialiseArray<TOleada>(m_paOleadas);

			// The debug flags and then the two lists come last.
			m_Depuracion.Serialise(_pRW);
			miSav(_pRW);
		}
		return 0;
	}
	
	// miembros privados de la clase
	
	// BorraVars
	void BorraVars()
	{
		// Resets every field to its default, including nulling the lists and the wave array; Init
		// creates the lists again afterwards, and Serialise reads them back through miSav.
		m_bGrupoNorteHaHuido			= false;
		m_bGrupoSurHaHuido				= false;
		m_bYaIniciadoBriefingIntermedio	= false;
		m_bRecibidoEventoRadioAliado	= false;
		m_bCuradoRyan					= false;
		m_bCodigosCogidos				= false;
		
		m_uPorcChusmaDebeSobrevivir		= 0;
		m_iEscNoHuyen					= 0;
		m_iEscHuyenNorte				= 0;
		m_uZonaSalvacion				= 0;
		m_uZonaNorte					= 0;
		m_uZonaHuidaNorte				= 0;
		m_uZonaHuidaSur					= 0;
		m_uZonaReservaOleadas			= 0;

		m_uEvIniciarHuidaAlemanes		= 0;
		m_uEvIniciarBriefingIntermedio	= 0;
		m_uEvRadioRyan					= 0;
		m_uEvRadioAliado				= 0;
		m_nGrupoHuidaNorte				= 0;
		m_nGrupoHuidaSur				= 0;
		m_uMaxCantAlemanesVivosFinalMision = 0;
		m_iTimerOleada					= 0;
		
		m_nOleadaAct					= 0;
		m_uCantOleadas 					= 0;
		m_uIdCond_INVASION_LANZADA		= 0;
		m_uIdCond_INVASION_A_PUNTO		= 0;
		
		// uint.MaxValue marks a flag id that has not been resolved.
		m_uFlagChusmaMuertos 			= uint.MaxValue;
		m_uFlagChusmaEnZonaSalvacion 	= uint.MaxValue;
		m_uFlagVipsEnZonaSalvacion 		= uint.MaxValue;
		m_uFlagMisionCumplida 			= uint.MaxValue;		
		m_szTokenRyan 					= "";
		m_szNombreGrupoHuidaNorte 		= "";
		m_szNombreGrupoHuidaSur 		= "";
		
		// The mission restarts from its first state.
		m_EstadoMision					= TEstadoMision.EM_ESPERANDO_ACTIVAR_HUIDA_ALEMANES;
		m_pListaChusma 					= null;
		m_pListaAlemanesRestantes 		= null;
		m_paOleadas 					= null;
		
		m_Depuracion.BorraVars();
	}
	
	// LiberaVars
	void LiberaVars()
	{
		// Drops the lists and waves; End calls this only when IsOk.
		m_pListaChusma 					= null;
		m_pListaAlemanesRestantes 		= null;
		m_paOleadas 					= null;
	}
	
	
	// miSav
	int miSav(ISavRW _pRW)
	{
		// The lists are passed by ref, so the call can assign the fields when reading.
		_pRW.savSerialiseInstance<CListaBichos>(ref m_pListaChusma);
		_pRW.savSerialiseInstance<CListaBichos>(ref m_pListaAlemanesRestantes);
		return 0;
	}
	
	/// <summary>
	/// Sorts every soldier except the one with token ALE_DURMIENDO_XX. North group: in ZONA_NORTE
	/// or in scenario ESC_HUYEN_NORTE. South group: outside ZONA_NORTE and ZONA_RESERVA_OLEADAS,
	/// and in neither ESC_NOHUYEN nor ESC_HUYEN_NORTE. The two tests exclude each other, so no
	/// soldier matches both; soldiers in the reserve zone, or in ESC_NOHUYEN outside the north
	/// zone, are not moved.
	/// </summary>
	void ActivarHuidaAlemanes()
	{
		m_CBicho_PLus_Iter.Set(Globals.g_pMundo.GetListaBichos(), true);
		while(!m_CBicho_PLus_Iter.IsAtEnd)
		{
			CBicho pBicho = (CBicho)m_CBicho_PLus_Iter;
			if (pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO && !Base.EqualStringNoCase(pBicho.GetToken(), "ALE_DURMIENDO_XX"))
			{
				string szGrupoHuida = null;
				
				
				int nNumEscenario = pBicho.GetSector().GetIndiceEscenario();
				if (pBicho.EstaEnZonaInt((uint)m_uZonaNorte) || nNumEscenario == m_iEscHuyenNorte) 
				{
					szGrupoHuida = m_szNombreGrupoHuidaNorte;
				}
				if (!pBicho.EstaEnZonaInt((uint)m_uZonaNorte) && !pBicho.EstaEnZonaInt((uint)m_uZonaReservaOleadas) && nNumEscenario != m_iEscNoHuyen && nNumEscenario != m_iEscHuyenNorte) 
				{
					szGrupoHuida = m_szNombreGrupoHuidaSur;
				}
				
				// Gagged, undressed, dead or dying, and incapacitated soldiers are not moved,
				// whichever zone they are in.
				if (pBicho.EstaAmordazado() || pBicho.EstaDesnudo() || pBicho.EstaMuertoOMuriendo() || pBicho.EstaIncapacitado()) 
				{
					szGrupoHuida = null;
				}
				
				if (szGrupoHuida != null)
					Globals.g_pMundo.GetGestorGruposScript().PasarBichoAlGrupo(pBicho, szGrupoHuida);
					
			}
			m_CBicho_PLus_Iter++;
		}
		m_CBicho_PLus_Iter.End();

		// The flee event is launched after all moves; Run then polls ComprobarFinHuidaAlemanes in
		// the new state.
		Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEvIniciarHuidaAlemanes);
		m_EstadoMision = TEstadoMision.EM_ESPERANDO_FINALIZAR_HUIDA_ALEMANES;
	}

	
	/// <summary>
	/// Recomputes both flags on each call, so a group that leaves its zone again clears its flag;
	/// the flee ends only when both are true in the same call.
	/// </summary>
	bool ComprobarFinHuidaAlemanes()
	{
		CGrupoScript pGrupoHuidaNorte =Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(m_nGrupoHuidaNorte);
		CGrupoScript pGrupoHuidaSur = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(m_nGrupoHuidaSur);
					
		m_bGrupoNorteHaHuido = pGrupoHuidaNorte.GetListaMiembros().EstanTodosMiembrosActivosEnZonaInt((uint)m_uZonaHuidaNorte);
		m_bGrupoSurHaHuido = pGrupoHuidaSur.GetListaMiembros().EstanTodosMiembrosActivosEnZonaInt((uint)m_uZonaHuidaSur);
		return m_bGrupoNorteHaHuido && m_bGrupoSurHaHuido;
	}
	
	///*************************************************************************
	/// GetLitEstadoMision
	string GetLitEstadoMision()
	{
		// EM_ESPERANDO_FINALIZAR_BRIEFING_FINAL has no case below and yields this default text.
		string sEstado = "ESTADO_DESCONOCIDO";
		switch(m_EstadoMision)
		{
		case TEstadoMision.EM_ESPERANDO_ACTIVAR_HUIDA_ALEMANES:
			sEstado = "ESPERANDO_ACTIVAR_HUIDA_ALEMANES";
			break;
		case TEstadoMision.EM_ESPERANDO_FINALIZAR_HUIDA_ALEMANES:
			sEstado = "ESPERANDO_FINALIZAR_HUIDA_ALEMANES";
			break;
		case TEstadoMision.EM_ESPERANDO_ACTIVAR_OLEADAS:
			sEstado = "ESPERANDO_ACTIVAR_OLEADAS";
			break;
		case TEstadoMision.EM_ESPERANDO_FIN_OLEADAS_INVASION:
			sEstado = "ESPERANDO_FIN_OLEADAS_INVASION";
			break;
		case TEstadoMision.EM_ESPERANDO_ANIQUILACION_ALEMANES_RESTANTES:
			sEstado = "ESPERANDO_ANIQUILACION_ALEMANES_RESTANTES";
			break;
		case TEstadoMision.EM_MISION_CUMPLIDA:
			sEstado = "MISION_CUMPLIDA";
			break;
		}
		
		return sEstado;
	}

	/// <summary>
	/// Each indexed child of OLEADAS is one wave, with GRUPO, PORCENTAJE_MUERTOS_PARA_FINALIZAR and
	/// EVENTO_PARA_INICIAR read for each, and TANQUES and TIEMPO_FINALIZAR optional. An empty block
	/// fails, and the loop stops after the first wave whose percentage or tank data is missing.
	/// </summary>
	int Init_Oleadas(CMsb pMsb)
	{
		int ok = 0;
		m_uCantOleadas = (uint)pMsb.GetNumIndexed();
		if (m_uCantOleadas == 0) ok = 1;
		else
			m_paOleadas = Arrays.NewArray<TOleada>(m_uCantOleadas);
		for (uint i=0; i<m_uCantOleadas && ok == 0; i++)
		{
			CMsb pOleada = pMsb.GetByIndex((int)i);
			TOleada pOlea = m_paOleadas[i];
			
			CMsb.INIT_STR_OBLIGATORIO_FMT( pOleada, "GRUPO", out pOlea.szGrupo, "", 
			"ERR: falta el par�metro GRUPO en una oleada de Intendencia local.\n");
			
			if (ok == 0)
			{
				CMsb pMuertosParaFinalizar = pOleada.FindKey("PORCENTAJE_MUERTOS_PARA_FINALIZAR");
				if (pMuertosParaFinalizar != null)
					pOlea.uPorcMuertosParaFinalizar = (uint)pMuertosParaFinalizar.GetInt();
				else
					pOlea.uPorcMuertosParaFinalizar = 0;
				
				if (pMuertosParaFinalizar == null) ok = 1;
			}
			string szE;
			CMsb.INIT_STR_OBLIGATORIO_FMT( pOleada, "EVENTO_PARA_INICIAR", out szE, "", 
			"ERR: falta el par�metro EVENTO_PARA_INICIAR en una oleada de Intendencia local.\n");
			pOlea.uEvIniciar = Base.Str2Fli(szE);
			
			CMsb pTiempoParaFinalizar = pOleada.FindKey("TANQUES");
			// Without a TANQUES block, or with an empty one, uCantTanques stays 0 and paTanques
			// stays null; every loop over tanks is bounded by uCantTanques.
			if (pTiempoParaFinalizar != null && pTiempoParaFinalizar.GetNumIndexed() > 0)
				ok = Init_TanquesOleada(pTiempoParaFinalizar, i);
				
			if (ok == 0)
			{
				// A missing TIEMPO_FINALIZAR stores NO_CUENTA_EL_TIEMPO, so the wave has no time
				// limit; an explicit 0 ends the wave at the first check.
				pTiempoParaFinalizar = pOleada.FindKey("TIEMPO_FINALIZAR");
				if (pTiempoParaFinalizar != null)
					pOlea.iTiempoFinalizar = pTiempoParaFinalizar.GetInt();
				else
					pOlea.iTiempoFinalizar = NO_CUENTA_EL_TIEMPO;
			}
		}
		return ok;
	}
	
	int Init_TanquesOleada(CMsb pMsb, uint nOleada)
	{
		// TOKEN, EVENTO_ACTIVACION and RETARDO_ACTIVACION are read for each tank; a missing
		// RETARDO_ACTIVACION fails and stops the loop.
		int _ok = 0;
		TOleada pOle = m_paOleadas[nOleada];
		pOle.uCantTanques = (uint)pMsb.GetNumIndexed();
		pOle.paTanques = Arrays.NewArray<TTanqueOleada>(pOle.uCantTanques);
		for (uint i=0; i<pOle.uCantTanques && _ok == 0; i++)
		{
			TTanqueOleada pTanque = pOle.paTanques[i];
			CMsb pTanqueMsb = pMsb.GetByIndex((int)i);
			
			CMsb.INIT_STR_OBLIGATORIO_FMT( pTanqueMsb, "TOKEN", out pTanque.szToken, "", 
			"ERR: falta el par�metro TOKEN en un tanque de una oleada de Intendencia local.\n");
			
			string szEvento;
			CMsb.INIT_STR_OBLIGATORIO_FMT( pTanqueMsb, "EVENTO_ACTIVACION", out szEvento, "", 
			"ERR: falta el par�metro EVENTO_ACTIVACION en un tanque de una oleada de Intendencia local.\n");
			pTanque.uEvActivacion = Base.Str2Fli(szEvento);
			
			if (_ok == 0)
			{
				CMsb pRetardoTanque = pTanqueMsb.FindKey("RETARDO_ACTIVACION");
				if (pRetardoTanque != null)
					pTanque.iTiempoParaActivacion = pRetardoTanque.GetInt();
				else
					pTanque.iTiempoParaActivacion = 0;
				
				if (pRetardoTanque == null) _ok = 1;
			}
		}
		return _ok;
	}
	
	int Init_Depuracion(CMsb pMsb)
	{
		// Both keys are optional and default to false, so this section never fails.
		int _ok = 0;
		if (_ok == 0)
		{
			CMsb pActDepu = pMsb.FindKey("ACTIVAR_HUIDA_ALEMANES");
			if (pActDepu != null)
				m_Depuracion.bActivarHuidaAlemanesInstantanea = pActDepu.GetBool();
			else
				m_Depuracion.bActivarHuidaAlemanesInstantanea = false;
		}
		
		if (_ok == 0)
		{
			CMsb pActDepu = pMsb.FindKey("ACTIVAR_HUIDA_ALEMANES_CON_TECLAS");
			if (pActDepu != null)
				m_Depuracion.bActivarHuidaAlemanesConTeclas = pActDepu.GetBool();
			else
				m_Depuracion.bActivarHuidaAlemanesConTeclas = false;
		}
		
		return _ok;
	}
	
	void ActivarOleadas()
	{
		// Order matters here: the group transfer comes first, so the member count for the first
		// wave sees the group after it, and m_nOleadaAct must be 0 before ActivarOleadaAct indexes
		// m_paOleadas with it.
		Globals.g_pMundo.GetIntendencia().GetCondExternas().SetValorCondicion(m_uIdCond_INVASION_LANZADA, true); 
		Globals.g_pMundo.GetIntendencia().GetCondExternas().SetValorCondicion(m_uIdCond_INVASION_A_PUNTO, false); 
	
		Globals.g_pMundo.GetIntendencia().GetScore().NotificaDejaDeContarMuertosEnemigos();
		Globals.g_pMundo.GetIntendencia().GetScore().CalculaNumEnemigosAmordazados();
		PasarAlemanesHuidaNorteAInvasion0();
		m_EstadoMision = TEstadoMision.EM_ESPERANDO_FIN_OLEADAS_INVASION;
		m_nOleadaAct = 0;
		ActivarOleadaAct();
		Globals.g_pJuego.GetGestorMusicaJuego().PonerMusica("INVASION");
	}
	
	void ActivarOleadaAct()
	{
		// The survivor threshold comes from the group size when the wave starts: 20 members at 75
		// percent give 20 * 25 / 100 = 5, so the wave can end at 5 or fewer live, ungagged
		// members. Integer division rounds down, so 7 members at 50 percent give 3.
		TOleada pOlea = m_paOleadas[m_nOleadaAct];
		Globals.g_pMundo.GetIntendencia().LanzarEvento(pOlea.uEvIniciar);
		m_iTimerOleada = pOlea.iTiempoFinalizar;
		uint uCantAleMuertos = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(pOlea.nGrupo).GetListaMiembros().GetCantMiembros();
		pOlea.nVivosParaFinalizar = uCantAleMuertos * (100 - pOlea.uPorcMuertosParaFinalizar) / 100;
	}
	
	bool ComprobarFinOleadaAct()
	{
		// The wave ends when its timer is 0, or when live ungagged members are at or below
		// nVivosParaFinalizar and every tank is dead or dying. With no tanks, the tank test holds.
		bool finalizado = false;
		
		TOleada pOlea = m_paOleadas[m_nOleadaAct];
		if (m_iTimerOleada == 0)
			finalizado = true;
		
		bool tanquesMuertos = true;
		for (uint i=0; i<pOlea.uCantTanques; i++)
		{
			if (!pOlea.paTanques[i].pBicho.EstaMuertoOMuriendo())
				tanquesMuertos = false;
		}
		
		if (Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(pOlea.nGrupo).GetListaMiembros().GetCantMiembrosVivosSinAmordazar() <= pOlea.nVivosParaFinalizar 
				&&tanquesMuertos)
			finalizado = true;
		
		return finalizado;
	}
	
	//PasarAlemanesHuidaNorteAInvasion0
	void PasarAlemanesHuidaNorteAInvasion0()
	{   
		// Calls TraspasarTodosLosBichosVivosActivos with the first wave's group name and the north
		// flee group name, before the first wave is activated.
		Globals.g_pMundo.GetGestorGruposScript().TraspasarTodosLosBichosVivosActivos( m_paOleadas[0].szGrupo, m_szNombreGrupoHuidaNorte);
	}
	
	//GenerarListaAlemanesRestantes
	void GenerarListaAlemanesRestantes()
	{
		// Collects soldiers that are alive, not gagged, outside ZONA_HUIDA_SUR and
		// ZONA_RESERVA_OLEADAS and not in scenario ESC_NOHUYEN. The list is not cleared first, and
		// Run is called once per move out of the wave state.
		m_CBicho_PLus_Iter.Set(Globals.g_pMundo.GetListaBichos(), true);
		while(!m_CBicho_PLus_Iter.IsAtEnd)
		{
			CBicho pBicho = (CBicho)m_CBicho_PLus_Iter;
			if (pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO && !pBicho.EstaMuertoOMuriendo() && !pBicho.EstaAmordazado() && !pBicho.EstaEnZonaInt((uint)m_uZonaHuidaSur) && !pBicho.EstaEnZonaInt((uint)m_uZonaReservaOleadas) && pBicho.GetSector().GetIndiceEscenario() != m_iEscNoHuyen)
				m_pListaAlemanesRestantes.Inserta(pBicho);
			m_CBicho_PLus_Iter++;
		}
		m_CBicho_PLus_Iter.End();
	}
	
	bool SoloFaltaQueLlameRyan()
	{
		// True once both the COCO and CURY events have arrived; the two flags are saved.
		return m_bCodigosCogidos && m_bCuradoRyan;
	}
	
	void SetTodoConseguido()
	{
		// Waits for the final briefing and launches TOCO; the mission completes only when FIMI
		// arrives afterwards.
		m_EstadoMision = TEstadoMision.EM_ESPERANDO_FINALIZAR_BRIEFING_FINAL;
		Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('T', 'O', 'C', 'O'));
	}
	
	void SetMisionCumplida()
	{
		// Sets the configured completion flag and enters the last state, for which RecibeEvento
		// has no case.
		Globals.g_pMundo.GetIntendencia().GetFlags().SetTrueFalse(m_uFlagMisionCumplida, true);
		m_EstadoMision = TEstadoMision.EM_MISION_CUMPLIDA;
	}
}
