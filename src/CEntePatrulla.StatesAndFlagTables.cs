public partial class CEntePatrulla : CEnte
{
	// Estructura de estados
	enum TEstado
	{
		/// <summary>
		/// Values are numbered implicitly from 0 (ST_Inicio) to 87 (ST_AtendiendoMolotov), 88 in
		/// all. The static tables further down have 88 entries each, and s_aFlagsCursor labels
		/// every index with its state, so inserting, removing or reordering a state here shifts
		/// every entry after it in all of those tables at once.
		/// </summary>
		ST_Inicio,
		ST_EnCasa,
		ST_Fantasma,
		ST_Muerta,
		ST_ConflictoApuntando,
		ST_ConflictoDisparando,
		ST_ConflictoDeteniendo,
		ST_MirandoAliado,
		ST_Reagrupando,
		ST_ReagrupandoEnfundando,
		ST_Distraido,
		ST_AtendiendoCadaverYendo,
		ST_AtendiendoCadaverEmparrados,
		ST_AtendiendoCadaverAtendiendo,
		ST_AtendiendoPisadas,
		ST_AtendiendoPisadasMirandoAlrededor,
		ST_AtendiendoSonidoEncarando,
		ST_AtendiendoSonidoEmparrados,
		ST_AtendiendoSonidoYendo,
		ST_AtendiendoSonidoMirandoAlrededor,
		ST_AtendiendoGolpeEncarando,
		ST_AtendiendoGolpeEmparrados,
		ST_AtendiendoGolpeYendo,
		ST_AtendiendoGolpeMirandoAlrededor,
		ST_AtendiendoPasosYendo,
		ST_AtendiendoPasosMirandoAlrededor,
		ST_AtendiendoMovimientoEncarando,
		ST_AtendiendoMovimientoEmparrados,
		ST_AtendiendoSenueloYendo,
		ST_AtendiendoSenueloEmparrados,
		ST_AtendiendoSenueloBuscando,
		ST_AtendiendoSenueloPateando,
		ST_AtendiendoCivilYendo,
		ST_AtendiendoCivilEchandoBulla,
		ST_AtendiendoAtontadoYendo,
		ST_AtendiendoAtontadoEsperando,
		ST_AtendiendoTabacoYendo,
		ST_AtendiendoTabacoEmparrados,
		ST_AtendiendoTabacoCogiendo,
		ST_AtendiendoBotellaYendo,
		ST_AtendiendoBotellaEmparrados,
		ST_AtendiendoBotellaCogiendo,
		ST_PatrullandoYendoAPunto,
		ST_PatrullandoEsperando,
		ST_PatrullandoEncarando,
		ST_PatrullandoTirandoseAlSuelo,
		ST_PatrullandoArrodillandose,
		ST_PatrullandoLevantandose,
		ST_PatrullandoPasandoPorTransfer,
		ST_PatrullandoLanzandoTrigger,
		ST_PatrullandoEnlazandoConRuta,
		ST_PatrullandoEnlazandoConRutaFinal,
		ST_EncarcelandoYendo,
		ST_EncarcelandoEsperando,
		// Estados de la invasion
		ST_InvasionDejandoDeSerFantasma,
		ST_InvasionYendo,
		ST_InvasionYendoPorTransfer,
		ST_InvasionYendoPorTransferResto,
		// Estados de los scripts
		ST_ScriptYendo,
		ST_ScriptEsperando,
		ST_ScriptEsperandoInfinito,
		ST_ScriptDisparandoPos,
		ST_ScriptIgnorando,
		ST_ScriptFantasma,
		ST_ScriptDejandoDeSerFantasma,
		ST_ScriptInvasion,
		ST_ScriptCambiandoVisibilidad,
		ST_ScriptRutaYendoAPunto,
		ST_ScriptRutaEsperando,
		ST_ScriptRutaEncarando,
		ST_ScriptRutaTirandoseAlSuelo,
		ST_ScriptRutaLevantandose,
		ST_ScriptRutaArrodillandose,
		ST_ScriptRutaPasandoPorTransfer,
		ST_ScriptRutaLanzandoTrigger,
		ST_ScriptRutaEnlazandoConRuta,
		ST_ScriptRutaYendoPoseCostumbrista,
		ST_ScriptRutaPoseCostumbrista,
		// Estados de SinPatrullaje
		ST_SinPatrullajeYendoAPosReposo,
		ST_SinPatrullajeReagrupando,
		ST_SinPatrullajeEsperandoInfinito,
		// Estados de Atender malos
		ST_AtendiendoAtadoYAmordazadoYendo,
		ST_AtendiendoAtadoYAmordazadoEsperando,
		ST_AtendiendoTioEnPelotasYendo,
		// Estados de atender a un cable
		ST_AtendiendoCable,
		// Estados de atender a un foso
		ST_AtendiendoFosoYendo,
		ST_AtendiendoFosoMirandoAlrededor,
		ST_AtendiendoMolotov
	}

	/// <summary>
	/// The low four bits, selected by FLG_MascaraEstado, hold one of the four STG_ modes, 0 to 3.
	/// FLG_PatrullajeJodido lives in the top bit and is OR-ed on independently. For example,
	/// STG_Invadiendo | FLG_PatrullajeJodido is 0x80000002, and masking that with 0xf gives back
	/// 0x02. The underlying type is uint so the top bit fits without going negative.
	/// </summary>
	enum TEstadoGeneral : uint
	{
		STG_Inutil = 0x00,		// Estar muerta y tal.
		STG_Independiente = 0x01,	// Por su cuenta hasta ahora
		STG_Invadiendo = 0x02,	// Una invasion
		STG_SiguiendoScript = 0x03,	// Como su propio nombre indica, sigue un script.
		FLG_MascaraEstado = 0xf,
		FLG_PatrullajeJodido = 0x80000000,
	}

	/// <summary>
	/// Classifies the current m_Estado as nervous or calm by an explicit case list rather than by
	/// ranges, so neighbouring states can fall on different sides. For example,
	/// ST_ConflictoApuntando is calm but ST_ConflictoDisparando is nervous, and
	/// ST_AtendiendoMovimientoEmparrados is calm but ST_AtendiendoMovimientoEncarando is nervous.
	/// </summary>
	bool EstamosEnEstadoNervioso()
	{
		bool bRes = false;

		// Every TEstado value appears in exactly one of the two case groups. A value matching no
		// case leaves bRes at false, so a new state added to the enum but not listed here silently
		// counts as calm.
		switch(m_Estado)
		{
		// Estados tranquilos
		case TEstado.ST_Inicio:
		case TEstado.ST_EnCasa:
		case TEstado.ST_Fantasma:
		case TEstado.ST_Muerta:
		case TEstado.ST_ConflictoApuntando:
		case TEstado.ST_ConflictoDeteniendo:
		case TEstado.ST_MirandoAliado:
		case TEstado.ST_Reagrupando:
		case TEstado.ST_ReagrupandoEnfundando:
		case TEstado.ST_Distraido:
		case TEstado.ST_AtendiendoPisadas:
		case TEstado.ST_AtendiendoPisadasMirandoAlrededor:
		case TEstado.ST_AtendiendoSonidoEncarando:
		case TEstado.ST_AtendiendoSonidoEmparrados:
		case TEstado.ST_AtendiendoSonidoYendo:
		case TEstado.ST_AtendiendoSonidoMirandoAlrededor:
		case TEstado.ST_AtendiendoGolpeEncarando:
		case TEstado.ST_AtendiendoGolpeEmparrados:
		case TEstado.ST_AtendiendoGolpeYendo:
		case TEstado.ST_AtendiendoGolpeMirandoAlrededor:
		case TEstado.ST_AtendiendoPasosYendo:
		case TEstado.ST_AtendiendoPasosMirandoAlrededor:
		case TEstado.ST_AtendiendoMovimientoEmparrados:
		case TEstado.ST_AtendiendoSenueloYendo:
		case TEstado.ST_AtendiendoSenueloEmparrados:
		case TEstado.ST_AtendiendoSenueloBuscando:
		case TEstado.ST_AtendiendoSenueloPateando:
		case TEstado.ST_AtendiendoCivilYendo:
		case TEstado.ST_AtendiendoCivilEchandoBulla:
		case TEstado.ST_AtendiendoTabacoYendo:
		case TEstado.ST_AtendiendoTabacoEmparrados:
		case TEstado.ST_AtendiendoTabacoCogiendo:
		case TEstado.ST_AtendiendoBotellaYendo:
		case TEstado.ST_AtendiendoBotellaEmparrados:
		case TEstado.ST_AtendiendoBotellaCogiendo:
		case TEstado.ST_PatrullandoYendoAPunto:
		case TEstado.ST_PatrullandoEsperando:
		case TEstado.ST_PatrullandoEncarando:
		case TEstado.ST_PatrullandoTirandoseAlSuelo:
		case TEstado.ST_PatrullandoArrodillandose:
		case TEstado.ST_PatrullandoLevantandose:
		case TEstado.ST_PatrullandoPasandoPorTransfer:
		case TEstado.ST_PatrullandoLanzandoTrigger:
		case TEstado.ST_PatrullandoEnlazandoConRuta:
		case TEstado.ST_PatrullandoEnlazandoConRutaFinal:
		case TEstado.ST_EncarcelandoYendo:
		case TEstado.ST_EncarcelandoEsperando:
		case TEstado.ST_ScriptYendo:
		case TEstado.ST_ScriptEsperando:
		case TEstado.ST_ScriptEsperandoInfinito:
		case TEstado.ST_ScriptDisparandoPos:
		case TEstado.ST_ScriptIgnorando:
		case TEstado.ST_ScriptFantasma:
		case TEstado.ST_ScriptDejandoDeSerFantasma:
		case TEstado.ST_ScriptInvasion:
		case TEstado.ST_ScriptCambiandoVisibilidad:
		case TEstado.ST_ScriptRutaYendoAPunto:
		case TEstado.ST_ScriptRutaEsperando:
		case TEstado.ST_ScriptRutaEncarando:
		case TEstado.ST_ScriptRutaTirandoseAlSuelo:
		case TEstado.ST_ScriptRutaLevantandose:
		case TEstado.ST_ScriptRutaArrodillandose:
		case TEstado.ST_ScriptRutaPasandoPorTransfer:
		case TEstado.ST_ScriptRutaLanzandoTrigger:
		case TEstado.ST_ScriptRutaEnlazandoConRuta:
		case TEstado.ST_ScriptRutaYendoPoseCostumbrista:
		case TEstado.ST_ScriptRutaPoseCostumbrista:
		case TEstado.ST_SinPatrullajeYendoAPosReposo:
		case TEstado.ST_SinPatrullajeReagrupando:
		case TEstado.ST_SinPatrullajeEsperandoInfinito:
			// All calm states share this single break, which keeps bRes at its initial false.
			break;
		// Estados nerviosos
		case TEstado.ST_ConflictoDisparando: bRes = true; break;
		case TEstado.ST_AtendiendoCadaverYendo:
		case TEstado.ST_AtendiendoCadaverEmparrados:
		case TEstado.ST_AtendiendoCadaverAtendiendo:
		case TEstado.ST_AtendiendoMovimientoEncarando:
		case TEstado.ST_AtendiendoAtontadoYendo:
		case TEstado.ST_AtendiendoAtontadoEsperando:
		// Estados nerviosos creados a parte para en vigilancia
		case TEstado.ST_InvasionDejandoDeSerFantasma:
		case TEstado.ST_InvasionYendo:
		case TEstado.ST_InvasionYendoPorTransfer:
		case TEstado.ST_InvasionYendoPorTransferResto:
		// Estados nervioso que me he sacado de la manga para que no se me vaya la olla
		case TEstado.ST_AtendiendoAtadoYAmordazadoYendo:
		case TEstado.ST_AtendiendoAtadoYAmordazadoEsperando:
		case TEstado.ST_AtendiendoTioEnPelotasYendo:
		case TEstado.ST_AtendiendoCable:
		case TEstado.ST_AtendiendoFosoYendo:
		case TEstado.ST_AtendiendoFosoMirandoAlrededor:
		case TEstado.ST_AtendiendoMolotov:

			// Single exit point for every nervous case listed above, from the corpse states
			// through ST_AtendiendoMolotov.
			bRes = true; break;
		}

		return bRes;
	}

	/// <summary>
	/// Returns true as soon as any patroller of this group reports seeing pBicho through VeoTarget.
	/// With zero patrollers the loop never runs and the result is false.
	/// </summary>
	bool AlgunPatrulleroVeABicho(CBicho pBicho)
	{
		bool bRes = false;

		// The !bRes condition stops the scan at the first patroller that sees the creature, so
		// patrollers after it are not queried.
		for(uint i = 0; i < GetCantPatrulleros() && !bRes; i++)
		{
			// A fresh CTargetVisto is built and assigned to pBicho on every pass, so each
			// patroller's VeoTarget call receives its own target object.
			CTargetVisto Target = new CTargetVisto();
			Target.Asigna(pBicho);
			if(GetPatru(i).VeoTarget(Target))
				bRes = true;
		}

		return bRes;
	}

	// Ordenes
	TOrden DejaLoQueHaces()		{ return new TOrden(TOrden.TTipoOrden.DEJA_LO_QUE_HACES); }
	/// <summary>
	/// Each of these one-line order builders only constructs a TOrden tagged with one TTipoOrden
	/// plus, where one is given, its single payload. Nothing is dispatched or executed here; the
	/// caller decides which patroller receives the returned order.
	/// </summary>
	TOrden Enfunda()			{ return new TOrden(TOrden.TTipoOrden.ENFUNDA); }
	TOrden SeFantasma()			{ return new TOrden(TOrden.TTipoOrden.SE_FANTASMA); }
	TOrden DejaDeSerFantasma()	{ return new TOrden(TOrden.TTipoOrden.DEJA_DE_SER_FANTASMA); }
	TOrden SalDeHabitaculo()	{ return new TOrden(TOrden.TTipoOrden.SAL_DE_HABITACULO); }
	TOrden AtiendeCadaver()		{ return new TOrden(TOrden.TTipoOrden.ATIENDE_CADAVER); }
	TOrden MiraAlrededor()		{ return new TOrden(TOrden.TTipoOrden.MIRA_ALREDEDOR); }
	TOrden Busca()				{ return new TOrden(TOrden.TTipoOrden.BUSCA); }
	TOrden HazteInvisible()		{ return new TOrden(TOrden.TTipoOrden.HAZTE_INVISIBLE); }
	TOrden HazteVisible()		{ return new TOrden(TOrden.TTipoOrden.HAZTE_VISIBLE); }
	TOrden Escanea()			{ return new TOrden(TOrden.TTipoOrden.ESCANEA); }
	TOrden DejaDeEscanear()		{ return new TOrden(TOrden.TTipoOrden.DEJA_DE_ESCANEAR); }
	/// <summary>
	/// The wait time is passed through unchanged as the order's payload. Its unit is whatever the
	/// TOrden ESPERA handling uses.
	/// </summary>
	TOrden Espera(uint uTiempo)	{ return new TOrden(TOrden.TTipoOrden.ESPERA, uTiempo); }
	TOrden EncaraAngulo(TAngulo Ang)	{ return new TOrden(TOrden.TTipoOrden.ENCARA_ANGULO, Ang); }
	TOrden Patea(CBicho pBicho)	{ return new TOrden(TOrden.TTipoOrden.PATEA, pBicho); }
	TOrden EchaBulla(CTargetVisto Target)	{ return new TOrden(TOrden.TTipoOrden.ECHA_BULLA, Target); }
	TOrden CambiaPostura(CGestorEstadosLogicos.TEstadoLogico Postura)	{ return new TOrden(TOrden.TTipoOrden.CAMBIA_POSTURA, Postura); }
	TOrden Distraete(CTargetVisto Target)	{ return new TOrden(TOrden.TTipoOrden.DISTRAETE, Target); }
	TOrden Apunta(CTargetVisto Target)		{ return new TOrden(TOrden.TTipoOrden.APUNTA, Target); }
	TOrden ApuntaQuieto(CTargetVisto Target)	{ return new TOrden(TOrden.TTipoOrden.APUNTA_QUIETO, Target); }
	/// <summary>
	/// ApuntaConRetardo is the only targeted order that carries a second value, the delay, together
	/// with the target.
	/// </summary>
	TOrden ApuntaConRetardo(CTargetVisto Target, uint uRetardo)	{ return new TOrden(TOrden.TTipoOrden.APUNTA_CON_RETARDO, Target, uRetardo); }
	TOrden Dispara(CTargetVisto Target)		{ return new TOrden(TOrden.TTipoOrden.DISPARA, Target); }
	TOrden Deten(CTargetVisto Target)		{ return new TOrden(TOrden.TTipoOrden.DETEN, Target); }
	TOrden EncaraPosicion(TDescriptorPosicion pDescPos)	{ return new TOrden(TOrden.TTipoOrden.ENCARA_POSICION, pDescPos); }
	TOrden DisparaFogueo(TDescriptorPosicion pDescPos)	{ return new TOrden(TOrden.TTipoOrden.DISPARA_FOGUEO, pDescPos); }

	/// <summary>
	/// Full form of a move that also ends facing a given angle. The position, angle, speed, running
	/// flag and posture are all stored in the order in that argument order.
	/// </summary>
	TOrden VeAPuntoYEncara(TDescriptorPosicion pDescPos, TAngulo Ang, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico Postura)
	{
		return new TOrden(TOrden.TTipoOrden.VE_A_PUNTO_Y_ENCARA, pDescPos, Ang, fVel, bCorriendo, Postura);
	}
	TOrden VeAPuntoYEncaraAndando(TDescriptorPosicion pDescPos, TAngulo Ang)
	{
		// The Andando and Corriendo wrappers differ only in bCorriendo (false or true). Both pass
		// the same fixed speed of 100000000.0f and the EL_NORMAL posture.
		return VeAPuntoYEncara(pDescPos, Ang, 100000000.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	TOrden VeAPuntoYEncaraCorriendo(TDescriptorPosicion pDescPos, TAngulo Ang)
	{
		return VeAPuntoYEncara(pDescPos, Ang, 100000000.0f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	/// <summary>
	/// Same as VeAPuntoYEncara but without a final facing angle, so the order type is VE_A_PUNTO
	/// and the TOrden constructor takes one argument fewer.
	/// </summary>
	TOrden VeAPunto(TDescriptorPosicion pDescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico Postura)
	{
		return new TOrden(TOrden.TTipoOrden.VE_A_PUNTO, pDescPos, fVel, bCorriendo, Postura);
	}
	/// <summary>
	/// Moves towards a CTargetVisto rather than a fixed position descriptor, and uses the same
	/// speed, running and posture parameters as VeAPunto.
	/// </summary>
	TOrden VeATarget(CTargetVisto Target, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico Postura)
	{
		return new TOrden(TOrden.TTipoOrden.VE_A_TARGET, Target, fVel, bCorriendo, Postura);
	}
	/// <summary>
	/// The destination here is a transfer creature, passed as a CBicho, not a position. The
	/// wrappers below fill in the fixed speed and EL_NORMAL in the same way as the movement
	/// wrappers above.
	/// </summary>
	TOrden PasaPorTransfer(CBicho pTransfer, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico Postura)
	{
		return new TOrden(TOrden.TTipoOrden.PASA_POR_TRANSFER, pTransfer, fVel, bCorriendo, Postura);
	}
	TOrden PasaPorTransferCorriendo(CBicho pTransfer)
	{
		return PasaPorTransfer(pTransfer, 100000000.0f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	TOrden PasaPorTransferAndando(CBicho pTransfer)
	{
		return PasaPorTransfer(pTransfer, 100000000.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	TOrden VeAPuntoAndando(TDescriptorPosicion pDescPos)
	{
		return VeAPunto(pDescPos, 100000000.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	TOrden VeAPuntoCorriendo(TDescriptorPosicion pDescPos)
	{
		return VeAPunto(pDescPos, 100000000.0f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	TOrden VeATargetCorriendo(CTargetVisto Target)
	{
		return VeATarget(Target, 100000000.0f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	TOrden VeATargetAndando(CTargetVisto Target)
	{
		return VeATarget(Target, 100000000.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}
	/// <summary>
	/// Takes the same parameters as VeAPunto but tags the order VE_A_PUNTO_EN_FORMACION, so only
	/// the order type distinguishes the two.
	/// </summary>
	TOrden VeAPuntoEnFormacion(TDescriptorPosicion pDescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico Postura)
	{
		return new TOrden(TOrden.TTipoOrden.VE_A_PUNTO_EN_FORMACION, pDescPos, fVel, bCorriendo, Postura);
	}
	TOrden Coge(CBicho pBicho)	{ return new TOrden(TOrden.TTipoOrden.COGE, pBicho); }
	/// <summary>
	/// The prison is identified by an int index, which is stored as the order's payload.
	/// </summary>
	TOrden DetEntraEnCarcel(int iIndiceCarcel)	{ return new TOrden(TOrden.TTipoOrden.ENTRA_EN_CARCEL, iIndiceCarcel); }
	TOrden DetDejasDeEstarDetenido()	{ return new TOrden(TOrden.TTipoOrden.DEJAS_DE_ESTAR_DETENIDO); }
	TOrden MiraAliadoFacil(CTargetVisto Target)	{ return new TOrden(TOrden.TTipoOrden.MIRA_FACIL_TARGET, Target); }
	TOrden PonteEnCostumbrista(TPoseCostumbrista pPose)	{ return new TOrden(TOrden.TTipoOrden.POSE_COSTUMBRISTA, pPose); }
	TOrden ActivadLaCache()		{ return new TOrden(TOrden.TTipoOrden.ACTIVA_LA_CACHE); }
	TOrden GritadAlarma()		{ return new TOrden(TOrden.TTipoOrden.GRITAR_ALARMA); }

	/// <summary>
	/// Reads or writes this group's save state through one routine; _pRW.IsReading() decides the
	/// direction. The sequence invasion, follow-script, script-state, then ladder state must be
	/// identical on both paths, because the reader consumes data in the order the writer produced
	/// it.
	/// </summary>
	int miSav(ISavRW _pRW)
	{
		// Invasion
		_pRW.savSerialiseInstance(ref m_pInvasion);
		// Script
		_pRW.savSerialiseInstance(ref m_pSigueScript);
		// These are serialised by reference, so when reading, the fields themselves are replaced
		// by the loaded instances.
		_pRW.savSerialiseInstance(ref m_pStScript);
		// Carga el estado de la escala
		m_RecPatrulla.SavEstadoRec(_pRW, m_EstadoRec);
		// m_pAccion is not written to the save. On load it is rebuilt from the escala that matches
		// the restored m_EstadoRec.
		if(_pRW.IsReading())
		{
			CEscala pEscalaNueva = m_RecPatrulla.GetEscala(m_EstadoRec);
			// If no escala exists for the loaded state, m_pAccion is left null rather than keeping
			// its value from before the load.
			m_pAccion = (pEscalaNueva != null) ? pEscalaNueva.m_pAccion : null;
		}
		// El resto no leemos porque luego llamaremos al inicializar, cuando la logica logica ya tenga sus valores.
		//
		// Cuando leemos del savegame, los BoidCompor tienen sus punteros nulitos. Como en runtime los
		// punteros no valen valor de binario, ahora tenemos que ligarlos.
		if(_pRW.IsReading())
		{
			// The post-decrement loop visits indices n-1 down to 0 and exits immediately when the
			// count is 0, so no index equal to the count is ever read.
			uint i;
			i = GetCantBichos();
			while(i-- != 0)
			{
				if(GetPatru(i) != null)	// Puede ser null si uno de los patrulleros ya ha sido quitado
					GetPatru(i).LigaEntePatrullaEnCarga(this);
			}
			// The second pass relinks the creatures listed in m_papBichosFuera, using
			// m_uCantBichosFuera as the count and the same countdown pattern as the first pass.
			i = m_uCantBichosFuera;
			while(i-- != 0)
			{
				// These entries are reached through their behaviour component, which is cast to
				// CPatrullero before LigaEntePatrullaEnCarga is called. Null slots are skipped.
				if(m_papBichosFuera[i] != null)
					((CPatrullero)(object)m_papBichosFuera[i].GetCompor()).LigaEntePatrullaEnCarga(this);
			}
			// The senses object is relinked last, after both creature lists, and only on the
			// reading path.
			m_Sentidos.LigaEntePatrulla(this);
		}
		// Always returns 0, for both reading and writing.
		return 0;
	}
	// Fin de Savegame

	static TDescriptorPosicion DescPosNulo = TDescriptorPosicion.MakeDescPos(TVector3.Zero, null);

	/// <summary>
	/// Per-state flag words indexed by TEstado, one entry per state in enum order, as the trailing
	/// labels show. The values used are 0x00, 0x06, 0x08 and 0x0e. A state added to TEstado needs a
	/// matching entry here at the same position.
	/// </summary>
	static uint[] s_aFlagsCursor = {
/*  0 */	0x00,	// ST_Inicio
/*  1 */	0x00,	// ST_EnCasa
/*  2 */	0x00,	// ST_Fantasma
/*  3 */	0x00,	// ST_Muerta
/*  4 */	0x06,	// ST_ConflictoApuntando
/*  5 */	0x06,	// ST_ConflictoDisparando
/*  6 */	0x06,	// ST_ConflictoDeteniendo
/*  7 */	0x06,	// ST_MirandoAliado
/*  8 */	0x06,	// ST_Reagrupando
/*  9 */	0x06,	// ST_ReagrupandoEnfundando
/* 10 */	0x0e,	// ST_Distraido
/* 11 */	0x06,	// ST_AtendiendoCadaver
/* 12 */	0x06,	// ST_AtendiendoCadaverEmparrados
/* 13 */	0x06,	// ST_AtendiendoCadaverAtendiendo
/* 14 */	0x06,	// ST_AtendiendoPisadas
/* 15 */	0x06,	// ST_AtendiendoPisadasMirandoAlrededor
/* 16 */	0x06,	// ST_AtendiendoSonidoEncarando
/* 17 */	0x06,	// ST_AtendiendoSonidoEmparrados
/* 18 */	0x06,	// ST_AtendiendoSonidoYendo
/* 19 */	0x06,	// ST_AtendiendoSonidoMirandoAlrededor
/* 20 */	0x06,	// ST_AtendiendoGolpeEncarando
/* 21 */	0x06,	// ST_AtendiendoGolpeEmparrados
/* 22 */	0x06,	// ST_AtendiendoGolpeYendo
/* 23 */	0x06,	// ST_AtendiendoGolpeMirandoAlrededor
/* 24 */	0x06,	// ST_AtendiendoPasosYendo
/* 25 */	0x06,	// ST_AtendiendoPasosMirandoAlrededor
/* 26 */	0x06,	// ST_AtendiendoMovimientoEncarando
/* 27 */	0x06,	// ST_AtendiendoMovimientoEmparrados
/* 28 */	0x06,	// ST_AtendiendoSenueloYendo
/* 29 */	0x06,	// ST_AtendiendoSenueloEmparrados
/* 30 */	0x06,	// ST_AtendiendoSenueloBuscando
/* 31 */	0x06,	// ST_AtendiendoSenueloPateando
/* 32 */	0x06,	// ST_AtendiendoCivilYendo
/* 33 */	0x06,	// ST_AtendiendoCivilEchandoBulla
/* 34 */	0x06,	// ST_AtendiendoAtontadoYendo
/* 35 */	0x06,	// ST_AtendiendoAtontadoEsperando
/* 36 */	0x06,	// ST_AtendiendoTabacoYendo
/* 37 */	0x06,	// ST_AtendiendoTabacoEmparrados
/* 38 */	0x06,	// ST_AtendiendoTabacoCogiendo
/* 39 */	0x06,	// ST_AtendiendoBotellaYendo
/* 40 */	0x06,	// ST_AtendiendoBotellaEmparrados
/* 41 */	0x06,	// ST_AtendiendoBotellaCogiendo
/* 42 */	0x0e,	// ST_PatrullandoYendoAPunto
/* 43 */	0x0e,	// ST_PatrullandoEsperando
/* 44 */	0x0e,	// ST_PatrullandoEncarando
/* 45 */	0x0e,	// ST_PatrullandoTirandoseAlSuelo
/* 46 */	0x0e,	// ST_PatrullandoArrodillandose
/* 47 */	0x0e,	// ST_PatrullandoLevantandose
/* 48 */	0x0e,	// ST_PatrullandoPasandoPorTransfer
/* 49 */	0x0e,	// ST_PatrullandoLanzandoTrigger
/* 50 */	0x0e,	// ST_PatrullandoEnlazandoConRuta
/* 51 */	0x0e,	// ST_PatrullandoEnlazandoConRutaFinal
/* 52 */	0x06,	// ST_EncarcelandoYendo
/* 53 */	0x06,	// ST_EncarcelandoEsperando
/* 54 */	0x00,	// ST_InvasionDejandoDeSerFantasma
/* 55 */	0x06,	// ST_InvasionYendo
/* 56 */	0x06,	// ST_InvasionYendoPorTransfer
/* 57 */	0x06,	// ST_InvasionYendoPorTransferResto
/* 58 */	0x0e,	// ST_ScriptYendo
/* 59 */	0x0e,	// ST_ScriptEsperando
/* 60 */	0x0e,	// ST_ScriptEsperandoInfinito
/* 61 */	0x0e,	// ST_ScriptDisparandoPos
/* 62 */	0x0e,	// ST_ScriptIgnorando
/* 63 */	0x08,	// ST_ScriptFantasma
/* 64 */	0x08,	// ST_ScriptDejandoDeSerFantasma
/* 65 */	0x0e,	// ST_ScriptInvasion
/* 66 */	0x0e,	// ST_ScriptCambiandoVisibilidad
/* 67 */	0x0e,	// ST_ScriptRutaYendoAPunto
/* 68 */	0x0e,	// ST_ScriptRutaEsperando
/* 69 */	0x0e,	// ST_ScriptRutaEncarando
/* 70 */	0x0e,	// ST_ScriptRutaTirandoseAlSuelo
/* 71 */	0x0e,	// ST_ScriptRutaLevantandose
/* 72 */	0x0e,	// ST_ScriptRutaArrodillandose
/* 73 */	0x0e,	// ST_ScriptRutaPasandoPorTransfer
/* 74 */	0x0e,	// ST_ScriptRutaLanzandoTrigger
/* 75 */	0x0e,	// ST_ScriptRutaEnlazandoConRuta
/* 76 */	0x0e,	// ST_ScriptRutaYendoPoseCostumbrista
/* 77 */	0x0e,	// ST_ScriptRutaPoseCostumbrista
/* 78 */	0x0e,	// ST_SinPatrullajeYendoAPosReposo
/* 79 */	0x0e,	// ST_SinPatrullajeReagrupando
/* 80 */	0x0e,	// ST_SinPatrullajeEsperandoInfinito
/* 81 */	0x06,	// ST_AtendiendoAtadoYAmordazadoYendo
/* 82 */	0x06,	// ST_AtendiendoAtadoYAmordazadoEsperando
/* 83 */	0x06,	// ST_AtendiendoTioEnPelotasYendo
/* 84 */	0x06,	// ST_AtendiendoCable
/* 85 */	0x06,	// ST_AtendiendoFosoYendo
/* 86 */	0x06,	// ST_AtendiendoFosoMirandoAlrededor
/* 87 */	0x06	// ST_AtendiendoMolotov
	};

	/// <summary>
	/// 88 entries, the same number as TEstado values, and every entry is 0x00. Any lookup into it
	/// therefore yields 0 whatever the state.
	/// </summary>
	static uint[] s_aFlagsBichoAActivar = {
/* 0 */         0x00,
/* 1 */         0x00,
/* 2 */         0x00,
/* 3 */         0x00,
/* 4 */         0x00,
/* 5 */         0x00,
/* 6 */         0x00,
/* 7 */         0x00,
/* 8 */         0x00,
/* 9 */         0x00,
/* 10 */         0x00,
/* 11 */        0x00,
/* 12 */        0x00,
/* 13 */        0x00,
/* 14 */        0x00,
/* 15 */        0x00,
/* 16 */        0x00,
/* 17 */        0x00,
/* 18 */        0x00,
/* 19 */        0x00,
/* 20 */        0x00,
/* 21 */        0x00,
/* 22 */        0x00,
/* 23 */        0x00,
/* 24 */        0x00,
/* 25 */        0x00,
/* 26 */        0x00,
/* 27 */        0x00,
/* 28 */        0x00,
/* 29 */        0x00,
/* 30 */        0x00,
/* 31 */        0x00,
/* 32 */        0x00,
/* 33 */        0x00,
/* 34 */        0x00,
/* 35 */        0x00,
/* 36 */        0x00,
/* 37 */        0x00,
/* 38 */        0x00,
/* 39 */        0x00,
/* 40 */        0x00,
/* 41 */        0x00,
/* 42 */        0x00,
/* 43 */        0x00,
/* 44 */        0x00,
/* 45 */        0x00,
/* 46 */        0x00,
/* 47 */        0x00,
/* 48 */        0x00,
/* 49 */        0x00,
/* 50 */        0x00,
/* 51 */        0x00,
/* 52 */        0x00,
/* 53 */        0x00,
/* 54 */        0x00,
/* 55 */        0x00,
/* 56 */        0x00,
/* 57 */        0x00,
/* 58 */        0x00,
/* 59 */        0x00,
/* 60 */        0x00,
/* 61 */        0x00,
/* 62 */        0x00,
/* 63 */        0x00,
/* 64 */        0x00,
/* 65 */        0x00,
/* 66 */        0x00,
/* 67 */        0x00,
/* 68 */        0x00,
/* 69 */        0x00,
/* 70 */        0x00,
/* 71 */        0x00,
/* 72 */        0x00,
/* 73 */        0x00,
/* 74 */        0x00,
/* 75 */        0x00,
/* 76 */        0x00,
/* 77 */        0x00,
/* 78 */        0x00,
/* 79 */        0x00,
/* 80 */        0x00,
/* 81 */        0x00,
/* 82 */        0x00,
/* 83 */        0x00,
/* 84 */        0x00,
/* 85 */        0x00,
/* 86 */        0x00,
/* 87 */        0x00
	};

	/// <summary>
	/// 88 entries, the same number as TEstado values, and every entry is 0x10. Any lookup into it
	/// yields the same value whatever the state.
	/// </summary>
	static uint[] s_aFlagsBichoABorrar = {
/* 0 */         0x10,
/* 1 */         0x10,
/* 2 */         0x10,
/* 3 */         0x10,
/* 4 */         0x10,
/* 5 */         0x10,
/* 6 */         0x10,
/* 7 */         0x10,
/* 8 */         0x10,
/* 9 */         0x10,
/* 10 */        0x10,
/* 11 */        0x10,
/* 12 */        0x10,
/* 13 */        0x10,
/* 14 */        0x10,
/* 15 */        0x10,
/* 16 */        0x10,
/* 17 */        0x10,
/* 18 */        0x10,
/* 19 */        0x10,
/* 20 */        0x10,
/* 21 */        0x10,
/* 22 */        0x10,
/* 23 */        0x10,
/* 24 */        0x10,
/* 25 */        0x10,
/* 26 */        0x10,
/* 27 */        0x10,
/* 28 */        0x10,
/* 29 */        0x10,
/* 30 */        0x10,
/* 31 */        0x10,
/* 32 */        0x10,
/* 33 */        0x10,
/* 34 */        0x10,
/* 35 */        0x10,
/* 36 */        0x10,
/* 37 */        0x10,
/* 38 */        0x10,
/* 39 */        0x10,
/* 40 */        0x10,
/* 41 */        0x10,
/* 42 */        0x10,
/* 43 */        0x10,
/* 44 */        0x10,
/* 45 */        0x10,
/* 46 */        0x10,
/* 47 */        0x10,
/* 48 */        0x10,
/* 49 */        0x10,
/* 50 */        0x10,
/* 51 */        0x10,
/* 52 */        0x10,
/* 53 */        0x10,
/* 54 */        0x10,
/* 55 */        0x10,
/* 56 */        0x10,
/* 57 */        0x10,
/* 58 */        0x10,
/* 59 */        0x10,
/* 60 */        0x10,
/* 61 */        0x10,
/* 62 */        0x10,
/* 63 */        0x10,
/* 64 */        0x10,
/* 65 */        0x10,
/* 66 */        0x10,
/* 67 */        0x10,
/* 68 */        0x10,
/* 69 */        0x10,
/* 70 */        0x10,
/* 71 */        0x10,
/* 72 */        0x10,
/* 73 */        0x10,
/* 74 */        0x10,
/* 75 */        0x10,
/* 76 */        0x10,
/* 77 */        0x10,
/* 78 */        0x10,
/* 79 */        0x10,
/* 80 */        0x10,
/* 81 */        0x10,
/* 82 */        0x10,
/* 83 */        0x10,
/* 84 */        0x10,
/* 85 */        0x10,
/* 86 */        0x10,
/* 87 */        0x10
	};

	/// <summary>
	/// 88 values laid out in three rows. The trailing comments give running totals (32, 62, 88),
	/// which makes it easy to check the length against TEstado after an edit.
	/// </summary>
	static uint[] s_aOrdenVigiladorParaDirector =
	{
		8, 1, 8,   8,   0,  0,  0,  0,  5,  5, 11,  4,  5,  5,  5, 10,  3,  5,  0, 10,  3,  5,  0, 10, 5, 10,  3,  5,  5,  5,  0,  0,		/* 32 */
		2, 2, 5,   5,   5,  5,  5,  5,  5,  5,  1,  1,  1,  5,  5,  5,  1,  1,  1,  1,  1,  5, 7,  1,  1,  1,  6,  6,  6,  3,		/* 62 */
		6, 8, 7,   6,   6,  6,  6,  6,  6,  6,  6,  6,  6,  6,  6,  5,  1,  1,  1,  5,  5,  5, 10,  5, 10, 5														/* 88 */
	};

	/// <summary>
	/// Same length and running totals as s_aOrdenVigiladorParaDirector. The two tables differ at
	/// several positions, including indices 14 and 15 and most of the final row.
	/// </summary>
	static uint[] s_aOrdenVigiladorParaPatrullero =
	{
		8, 1, 8,   8,   0,  0,  0,  0,  5,  5, 11,  4,  5,  5,  1,  1,  3,  5,  0,  3,  3,  5,  0,  3, 5,  3,  3,  5,  5,  5,  0,  0,		/* 32 */
		5, 5, 1,   1,   5,  5,  5,  5,  5,  5,  1,  1,  1,  5,  5,  5,  1,  1,  1,  1,  1,  5, 7,  1,  1,  1,  6,  6,  6,  3,		/* 62 */
		6, 8, 7,   6,   6,  6,  6,  6,  6,  6,  6,  6,  6,  6,  6,  5,  1,  1,  1,  1,  1,  1,  1,  1, 1,  1														/* 88 */
	};

	/// <summary>
	/// Fills an event array from the indexed entries of pMsb. When pMsb is null, neither output is
	/// touched, so both keep whatever the caller passed in.
	/// </summary>
	private static void InitEventos(CMsb pMsb, ref uint[] pauEv, ref uint puCant)
	{
		if(pMsb != null)
		{
			// The count is written to puCant even when it is 0. In that case no array is
			// allocated, so pauEv keeps its previous value while puCant becomes 0.
			uint uCant = puCant = (uint)pMsb.GetNumIndexed();

			// Only a positive count allocates a new array. That array replaces the one the caller
			// passed in, sized exactly to the count.
			if(uCant > 0)
			{
				uint i;
				pauEv = new uint[puCant];
				for(i = 0; i < puCant; i++)
				{
					// Each indexed entry is read as a string and converted with Base.Str2Fli, and
					// the results are stored in the same order as the indices.
					string szEvento = pMsb.GetByIndex((int)i).GetStr();
					pauEv[i] = Base.Str2Fli(szEvento);
				}
			}
		}
	}

	/// <summary>
	/// Scores how relevant pTarget is to one patroller by adding fixed offsets, plus a distance
	/// term when both are in the same scenario; a lower score means less interest. For example, a
	/// patroller with no interesting target, a finished order, no sight of the target, the same
	/// scenario and Dist2APos 400 scores -4000000 - 3000000 + 400 = -6999600. The same patroller
	/// facing a target in another scenario scores -4000000 + 3000000 = -1000000.
	/// </summary>
	private static float Metrica(CPatrullero pPatrullero, CTargetVisto pTarget)
	{
		// The score starts at 0, and each condition below adds to it or subtracts from it
		// independently.
		float f = 0.0f;

		// Si ya esta con ese mismo target, ese bicho me importa menos
		if(pPatrullero.TieneTargetInteresante())
			if(PatrulleroTieneMismoTarget(pPatrullero, pTarget))
			{
				// This penalty applies only when the patroller already has an interesting target
				// and that target is the same creature as pTarget.
				f -= 10000000.0f;

				// A detaining patroller on that same target loses a further 9000000, for a total
				// of -19000000 from these two checks.
				if(pPatrullero.EstoyDeteniendo())
					f -= 9000000.0f;
				}

		// Si no esta atendiendo a nadie, me importa menos
		if(pPatrullero.HasTerminadoOrden())
			f -= 4000000.0f;

		// Si lo estoy viendo, me importa menos
		if(pPatrullero.VeoTarget(pTarget))
			f -= 2000000.0f;

		//	El de mi escenario mas proximo me importa menos
		//	Los de otros escenarios me importan mas
		if(pTarget.GetpDescPos().pSector != null)
		{
			// The scenario is taken from the target's sector when it has one. The creature's
			// m_nEscenario is used only when the sector is null.
			if(pPatrullero.GetEscenario() == pTarget.GetpDescPos().pSector.GetIndiceEscenario())
			{
				f -= 3000000.0f;
				// Within the same scenario, the distance term grows with separation, so a farther
				// patroller ends up with a higher score than a nearer one, all else being equal.
				f += pPatrullero.Dist2APos(pTarget.GetDescPos().Posicion);
			}
			else
				f += 3000000.0f;
		}
		else if(pTarget.GetBichoAunqueSeaDummy() != null)
		{
			// Fallback for targets without a sector. It applies the same -3000000 plus distance,
			// or +3000000 rule, using the creature's scenario index.
			if(pPatrullero.GetEscenario() == pTarget.GetBichoAunqueSeaDummy().m_nEscenario)
			{
				f -= 3000000.0f;
				f += pPatrullero.Dist2APos(pTarget.GetDescPos().Posicion);
			}
			else
				f += 3000000.0f;
		}
		else
		{
			// A target with neither a sector nor a creature is treated like one in another
			// scenario.
			f += 3000000.0f;
		}

		// The score is never clamped, so it can be any sum of the offsets above plus an arbitrary
		// distance term.
		return f;
	}

	// Metricla rollo vigilador
	private static bool PatrulleroTieneMismoTarget(CPatrullero pPatrullero, CTargetVisto pTarget)
	{
		// Compares the patroller's current target creature with the target's creature, dummy
		// included, using the == operator of CBicho.
		return pPatrullero.GetBichoTarget() == pTarget.GetBichoAunqueSeaDummy();
	}

	/// <summary>
	/// Searches the first uCant slots from the end towards index 0, with the search built into the
	/// loop condition. uCant must not exceed pVec.Length. For example, with {4,7,9} and uCant 3,
	/// looking for 7 checks index 2, then stops at index 1 and returns true. Looking for 5, uCant
	/// wraps from 0 to uint.MaxValue and the result is false.
	/// </summary>
	static bool ElementoEnVector(uint uElem, uint[] pVec, uint uCant)
	{
		while(uCant-- != 0 && pVec[uCant] != uElem);
		// Only a failed search makes uCant reach uint.MaxValue, because the decrement past 0
		// happens while evaluating the != 0 test. An empty range, uCant 0, therefore returns false
		// without reading the array.
		return (uCant != uint.MaxValue);
	}

	/// <summary>
	/// CBicho version of the same backward search. Elements are matched with the CBicho ==
	/// operator, and the same uint.MaxValue wraparound signals that the element was not found.
	/// </summary>
	static bool ElementoEnVector(CBicho uElem, CBicho[] pVec, uint uCant)
	{
		while(uCant-- != 0 && pVec[uCant] != uElem);
		return (uCant != uint.MaxValue);
	}
}
