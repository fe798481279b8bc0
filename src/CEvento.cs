/*
 * Turns what a character's senses pick up into one classified event that CSentidos can rank. Each
 * Init overload takes one input (a seen CBicho or CDummy, a sound log, a footprint, a seen target
 * or a numbered message) and first calls BorraVars, which marks the type DESCONOCIDO. It then
 * tests candidate types in a fixed order, and the first that passes wins. If none passes, the type
 * stays DESCONOCIDO, m_bOk is false and Init returns 1. After that, GetPrioridad and EsIgnorable
 * rank the event, DecrementaTiempo counts down its ignore time, and Serialise saves or restores
 * it.
 */
using System;

public class CEvento : ISavRWSerialise
{
	/// <summary>
	/// Serialise stores this enum as a byte, so the numeric order of the members is part of the
	/// saved data. The parameterless Init sets NINGUNO, while BorraVars sets DESCONOCIDO to mean
	/// that nothing matched.
	/// </summary>
	public enum TTipoEvento
	{
		MSG_CAMION_EN_DESTINO,
		MSG_SAL_DE_CASA,
		MSG_COLISION,
		MSG_FINALIZA_SCRIPT,
		MSG_CAMBIA_RUTA,
		MSG_EJECUTA_SCRIPT,
		VEO_ALIADO,
		VEO_ALIADO_CHUSMA,
		VEO_ESPIA,
		VEO_CHICA,
		VDU_ALIADO,
		VDU_ALIADO_CHUSMA,
		VDU_ESPIA,
		VDU_CHICA,
		VEO_VEHICULO_ALIADO,
		VEO_ESPOSADO,
		VEO_TRANSFER,
		VEO_MORSA_AGRESIVA,
		VEO_ALEMAN_INTERESANTE,
		VDU_ALEMAN_INTERESANTE,
		OIGO_DISPARO_ALEMAN,
		VEO_MUERTO_DESCONOCIDO,
		VEO_ALIADO_MUERTO_DESCONOCIDO,
		OIGO_NO_IGNORABLE,
		MSG_CHIVATAZO,
		OIGO_DISPARO_ALIADO,
		OIGO_EXPLOSION,
		OIGO_CAER_CUERPO,
		OIGO_MOVIMIENTO_PERSONA,
		VEO_ATONTADO,
		VEO_ATADOYAMORDAZADO,
		VEO_TIOENPELOTAS,
		OIGO_GOLPE_PARED,
		OIGO_VOZ_ALARMA,
		OIGO_VOZ_ALTO,
		OIGO_VER_MUERTO,
		VEO_MISIONERO,
		VEO_MUERTO_CONOCIDO,
		VEO_ALIADO_MUERTO_CONOCIDO,
		VEO_TRAMPA_FOSO,
		VEO_MOLOTOV,
		VEO_PISADAS,
		VEO_TABACO,
		VEO_BOTELLA,
		OIGO_SENUELO,
		MSG_TROPEZADO_CON_CABLE,
		VEO_ALIADO_FACIL,
		VEO_ALIADO_CHUSMA_FACIL,
		VDU_ALIADO_FACIL,
		VDU_ALIADO_CHUSMA_FACIL,
		OIGO_MOVIMIENTO_PERRO,
		MSG_TE_DISTRAIGO,
		NINGUNO,
		NUM_EVENTOS,
		DESCONOCIDO
	}

	/// <summary>
	/// The character this event is about; it stays null for dummy events and for messages other
	/// than 85.
	/// </summary>
	private CBicho m_pBicho;

	private CDummy m_pDummy;

	/// <summary>
	/// Owned by the event and filled through CopyFrom rather than by storing the caller's object.
	/// </summary>
	private TDescriptorPosicion m_DescPos = new TDescriptorPosicion();

	/// <summary>
	/// Only the footprint overload sets this; BorraVars resets it to TAngulo.c_ZeroAng.
	/// </summary>
	private TAngulo m_Ang;

	private TTipoEvento m_Tipo;

	/// <summary>
	/// Holds the container's m_uint for most messages and the whole objectParam for message 5;
	/// BorraVars puts a boxed int 0 here.
	/// </summary>
	private object m_uParam;

	/// <summary>
	/// Set to 1500 by BorraVars and counted down by DecrementaTiempo.
	/// </summary>
	private int m_TicksIgnoradoRestante;

	/// <summary>
	/// True only after an Init found a type; Dispose and Serialise both check it.
	/// </summary>
	private bool m_bOk;

	/// <summary>
	/// The object is not usable until one of the Init overloads has run.
	/// </summary>
	public CEvento()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		if (m_bOk)
		{
			LiberaVars();
		}
	}

	/// <summary>
	/// Because the type becomes NINGUNO rather than DESCONOCIDO, this overload always succeeds and
	/// returns 0.
	/// </summary>
	public int Init()
	{
		BorraVars();
		m_Tipo = TTipoEvento.NINGUNO;
		m_bOk = true;
		return 0;
	}

	/// <summary>
	/// m_bOk is set to true whatever the source's flag is, whereas CopyFrom copies the source's
	/// m_bOk.
	/// </summary>
	public int Init(CEvento Evento)
	{
		m_pBicho = Evento.m_pBicho;
		m_pDummy = Evento.m_pDummy;
		m_DescPos.CopyFrom(Evento.m_DescPos);
		m_Ang.CopyFrom(Evento.m_Ang);
		m_Tipo = Evento.m_Tipo;
		m_uParam = Evento.m_uParam;
		m_TicksIgnoradoRestante = Evento.m_TicksIgnoradoRestante;
		m_bOk = true;
		return 0;
	}

	/// <summary>
	/// Each branch needs three things: a visibility flag bit on the character, the type not being
	/// ignored by pSentidos, and a type-specific filter. For example, if bit 1 is set but
	/// CumpleDescubiertoEspecialNoFacil fails, the checks go on to VEO_ESPOSADO (also bit 1) and
	/// finally to VEO_ALIADO_FACIL. This order keeps the _FACIL variants last, so they apply only
	/// when the stricter checks fail.
	/// </summary>
	public int Init(CBicho pBicho, CSentidos pSentidos, TDescriptorPosicion pDescPos)
	{
		BorraVars();
		m_pBicho = pBicho;
		m_DescPos.CopyFrom(pDescPos);
		CBitArray flagsVisibilidad = pBicho.GetFlagsVisibilidad();
		if (flagsVisibilidad.IsSet(1) && !pSentidos.Ignoro(TTipoEvento.VEO_ALIADO) && pSentidos.CumpleDescubiertoEspecialNoFacil(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ALIADO;
		}
		else if (flagsVisibilidad.IsSet(14) && !pSentidos.Ignoro(TTipoEvento.VEO_ALIADO_CHUSMA) && pSentidos.CumpleDescubiertoEspecialNoFacil(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ALIADO_CHUSMA;
		}
		else if (flagsVisibilidad.IsSet(8) && !pSentidos.Ignoro(TTipoEvento.VEO_ESPIA) && pSentidos.CumpleDescubroEspiaYChica(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ESPIA;
		}
		else if (flagsVisibilidad.IsSet(9) && !pSentidos.Ignoro(TTipoEvento.VEO_CHICA) && pSentidos.CumpleDescubroEspiaYChica(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_CHICA;
		}
		else if (flagsVisibilidad.IsSet(11) && !pSentidos.Ignoro(TTipoEvento.VEO_VEHICULO_ALIADO) && pSentidos.CumpleVehiculoInteresa(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_VEHICULO_ALIADO;
		}
		else if (flagsVisibilidad.IsSet(1) && !pSentidos.Ignoro(TTipoEvento.VEO_ESPOSADO) && pSentidos.CumpleEsposado(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ESPOSADO;
		}
		else if (flagsVisibilidad.IsSet(6) && !pSentidos.Ignoro(TTipoEvento.VEO_TRANSFER) && pSentidos.CumpleFiltraTransfer(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_TRANSFER;
		}
		else if (flagsVisibilidad.IsSet(28) && !pSentidos.Ignoro(TTipoEvento.VEO_MORSA_AGRESIVA) && pSentidos.CumpleMorsaHostil(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_MORSA_AGRESIVA;
		}
		else if (flagsVisibilidad.IsSet(10) && !pSentidos.Ignoro(TTipoEvento.VEO_ALEMAN_INTERESANTE) && pSentidos.CumpleFiltraAlemanInteresante(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ALEMAN_INTERESANTE;
		}
		else if (flagsVisibilidad.IsSet(2) && !pSentidos.Ignoro(TTipoEvento.VEO_MUERTO_DESCONOCIDO) && pSentidos.CumpleCadaverAlemanDesconocido(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_MUERTO_DESCONOCIDO;
		}
		else if (flagsVisibilidad.IsSet(2) && !pSentidos.Ignoro(TTipoEvento.VEO_ALIADO_MUERTO_DESCONOCIDO) && pSentidos.CumpleCadaverAliadoDesconocido(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ALIADO_MUERTO_DESCONOCIDO;
		}
		else if (flagsVisibilidad.IsSet(19) && !pSentidos.Ignoro(TTipoEvento.VEO_ATONTADO) && pSentidos.CumpleCualquiera(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ATONTADO;
		}
		else if (flagsVisibilidad.IsSet(27) && !pSentidos.Ignoro(TTipoEvento.VEO_ATADOYAMORDAZADO) && pSentidos.CumpleCualquiera(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ATADOYAMORDAZADO;
		}
		else if (flagsVisibilidad.IsSet(37) && !pSentidos.Ignoro(TTipoEvento.VEO_TIOENPELOTAS) && pSentidos.CumpleCualquiera(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_TIOENPELOTAS;
		}
		else if (flagsVisibilidad.IsSet(17) && !pSentidos.Ignoro(TTipoEvento.VEO_MISIONERO) && pSentidos.CumpleNoIgnorable(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_MISIONERO;
		}
		else if (flagsVisibilidad.IsSet(2) && !pSentidos.Ignoro(TTipoEvento.VEO_MUERTO_CONOCIDO) && pSentidos.CumpleAleman(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_MUERTO_CONOCIDO;
		}
		else if (flagsVisibilidad.IsSet(2) && !pSentidos.Ignoro(TTipoEvento.VEO_ALIADO_MUERTO_CONOCIDO) && pSentidos.CumpleAliado(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ALIADO_MUERTO_CONOCIDO;
		}
		else if (flagsVisibilidad.IsSet(41) && !pSentidos.Ignoro(TTipoEvento.VEO_TRAMPA_FOSO) && pSentidos.CumpleMarcarTrampaFoso(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_TRAMPA_FOSO;
		}
		else if (flagsVisibilidad.IsSet(40) && !pSentidos.Ignoro(TTipoEvento.VEO_MOLOTOV) && pSentidos.CumpleCualquiera(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_MOLOTOV;
		}
		else if (flagsVisibilidad.IsSet(7) && !pSentidos.Ignoro(TTipoEvento.VEO_PISADAS) && pSentidos.CumpleFiltraPisada(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_PISADAS;
		}
		else if (flagsVisibilidad.IsSet(24) && !pSentidos.Ignoro(TTipoEvento.VEO_TABACO) && pSentidos.CumplePuedeCogerse(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_TABACO;
		}
		else if (flagsVisibilidad.IsSet(38) && !pSentidos.Ignoro(TTipoEvento.VEO_BOTELLA) && pSentidos.CumplePuedeCogerse(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_BOTELLA;
		}
		else if (flagsVisibilidad.IsSet(1) && !pSentidos.Ignoro(TTipoEvento.VEO_ALIADO_FACIL) && pSentidos.CumpleDescubiertoEspecialFacil(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ALIADO_FACIL;
		}
		else if (flagsVisibilidad.IsSet(14) && !pSentidos.Ignoro(TTipoEvento.VEO_ALIADO_CHUSMA_FACIL) && pSentidos.CumpleDescubiertoEspecialFacil(pBicho))
		{
			m_Tipo = TTipoEvento.VEO_ALIADO_CHUSMA_FACIL;
		}
		// No branch matched, so the type is still DESCONOCIDO from BorraVars.
		m_bOk = !(m_Tipo == TTipoEvento.DESCONOCIDO);
		if (!m_bOk)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// The event keeps the sound's character, sector and position. The height is then replaced with
	/// the sector's height at that point.
	/// </summary>
	public int Init(TSonLog pSonLog, CSentidos pSentidos)
	{
		BorraVars();
		m_pBicho = pSonLog.pBicho;
		m_DescPos.pSector = pSonLog.pSector;
		m_DescPos.Posicion = pSonLog.Posicion;
		m_DescPos.Posicion.z = m_DescPos.pSector.GetAltura(m_DescPos.Posicion);
		// Sound type 1 is tested twice: first with the German-interest filter and later with the
		// ally filter. A shot that passes both filters becomes OIGO_DISPARO_ALEMAN.
		if (pSonLog.uTipoSonido == 1 && !pSentidos.Ignoro(TTipoEvento.OIGO_DISPARO_ALEMAN) && pSentidos.CumpleFiltraAlemanInteresante(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_DISPARO_ALEMAN;
		}
		else if (pSonLog.uTipoSonido == uint.MaxValue && !pSentidos.Ignoro(TTipoEvento.OIGO_NO_IGNORABLE) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_NO_IGNORABLE;
		}
		else if (pSonLog.uTipoSonido == 1 && !pSentidos.Ignoro(TTipoEvento.OIGO_DISPARO_ALIADO) && pSentidos.CumpleAliado(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_DISPARO_ALIADO;
		}
		else if (pSonLog.uTipoSonido == 8 && !pSentidos.Ignoro(TTipoEvento.OIGO_EXPLOSION) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_EXPLOSION;
		}
		else if (pSonLog.uTipoSonido == 12 && !pSentidos.Ignoro(TTipoEvento.OIGO_CAER_CUERPO) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_CAER_CUERPO;
		}
		else if (pSonLog.uTipoSonido == 4 && !pSentidos.Ignoro(TTipoEvento.OIGO_MOVIMIENTO_PERSONA) && pSentidos.CumpleAliadoONeutral(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_MOVIMIENTO_PERSONA;
		}
		else if (pSonLog.uTipoSonido == 14 && !pSentidos.Ignoro(TTipoEvento.OIGO_GOLPE_PARED) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_GOLPE_PARED;
		}
		else if (pSonLog.uTipoSonido == 5 && !pSentidos.Ignoro(TTipoEvento.OIGO_VOZ_ALARMA) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_VOZ_ALARMA;
		}
		else if (pSonLog.uTipoSonido == 11 && !pSentidos.Ignoro(TTipoEvento.OIGO_VOZ_ALTO) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_VOZ_ALTO;
		}
		else if (pSonLog.uTipoSonido == 7 && !pSentidos.Ignoro(TTipoEvento.OIGO_VER_MUERTO) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_VER_MUERTO;
		}
		else if (pSonLog.uTipoSonido == 6 && !pSentidos.Ignoro(TTipoEvento.OIGO_SENUELO) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_SENUELO;
		}
		else if (pSonLog.uTipoSonido == 16 && !pSentidos.Ignoro(TTipoEvento.OIGO_MOVIMIENTO_PERRO) && pSentidos.CumpleCualquiera(pSonLog))
		{
			m_Tipo = TTipoEvento.OIGO_MOVIMIENTO_PERRO;
		}
		m_bOk = !(m_Tipo == TTipoEvento.DESCONOCIDO);
		if (!m_bOk)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Follows the same pattern as the CBicho overload with the VDU types and fewer cases. It fills
	/// m_pDummy, so m_pBicho stays null.
	/// </summary>
	public int Init(CDummy pDummy, CSentidos pSentidos, TDescriptorPosicion pDescPos)
	{
		BorraVars();
		m_pDummy = pDummy;
		m_DescPos.CopyFrom(pDescPos);
		CBitArray flagsVisibilidad = pDummy.GetFlagsVisibilidad();
		if (flagsVisibilidad.IsSet(1) && !pSentidos.Ignoro(TTipoEvento.VDU_ALIADO) && pSentidos.CumpleDescubiertoEspecialNoFacil(pDummy))
		{
			m_Tipo = TTipoEvento.VDU_ALIADO;
		}
		else if (flagsVisibilidad.IsSet(14) && !pSentidos.Ignoro(TTipoEvento.VDU_ALIADO_CHUSMA) && pSentidos.CumpleDescubiertoEspecialNoFacil(pDummy))
		{
			m_Tipo = TTipoEvento.VDU_ALIADO_CHUSMA;
		}
		else if (flagsVisibilidad.IsSet(8) && !pSentidos.Ignoro(TTipoEvento.VDU_ESPIA) && pSentidos.CumpleDescubroEspiaYChica(pDummy))
		{
			m_Tipo = TTipoEvento.VDU_ESPIA;
		}
		else if (flagsVisibilidad.IsSet(9) && !pSentidos.Ignoro(TTipoEvento.VDU_CHICA) && pSentidos.CumpleDescubroEspiaYChica(pDummy))
		{
			m_Tipo = TTipoEvento.VDU_CHICA;
		}
		else if (flagsVisibilidad.IsSet(10) && !pSentidos.Ignoro(TTipoEvento.VDU_ALEMAN_INTERESANTE) && pSentidos.CumpleFiltraAlemanInteresante(pDummy))
		{
			m_Tipo = TTipoEvento.VDU_ALEMAN_INTERESANTE;
		}
		else if (flagsVisibilidad.IsSet(1) && !pSentidos.Ignoro(TTipoEvento.VDU_ALIADO_FACIL) && pSentidos.CumpleDescubiertoEspecialFacil(pDummy))
		{
			m_Tipo = TTipoEvento.VDU_ALIADO_FACIL;
		}
		else if (flagsVisibilidad.IsSet(14) && !pSentidos.Ignoro(TTipoEvento.VDU_ALIADO_CHUSMA_FACIL) && pSentidos.CumpleDescubiertoEspecialFacil(pDummy))
		{
			m_Tipo = TTipoEvento.VDU_ALIADO_CHUSMA_FACIL;
		}
		m_bOk = !(m_Tipo == TTipoEvento.DESCONOCIDO);
		if (!m_bOk)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// The type is fixed to VEO_PISADAS before the check, so this overload always returns 0.
	/// </summary>
	public int Init(TPisadaInfo pPisadaInfo, TDescriptorPosicion pDescPos, CSentidos pSentidos)
	{
		BorraVars();
		m_Tipo = TTipoEvento.VEO_PISADAS;
		m_pBicho = pPisadaInfo.pBicho;
		m_DescPos.CopyFrom(pDescPos);
		// The footprint's fAng is in degrees.
		m_Ang.SetGrados(pPisadaInfo.fAng);
		m_bOk = !(m_Tipo == TTipoEvento.DESCONOCIDO);
		if (!m_bOk)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// The delegated overload runs BorraVars again, sets the type and sets m_bOk.
	/// </summary>
	public int Init(CTargetVisto pTargetVisto, CSentidos pSentidos)
	{
		BorraVars();
		if (pTargetVisto.EsBicho())
		{
			Init(pTargetVisto.GetBicho(), pSentidos, pTargetVisto.GetpDescPos());
		}
		else if (pTargetVisto.EsDummy())
		{
			Init(pTargetVisto.GetDummy(), pSentidos, pTargetVisto.GetpDescPos());
		}
		// Overwrites the position the delegated Init copied from GetpDescPos with the one from
		// GetDescPos.
		m_DescPos.CopyFrom(pTargetVisto.GetDescPos());
		if (!m_bOk)
		{
			return 1;
		}
		return 0;
	}

	public int Init(int iMensaje, object objectParam, CSentidos pSentidos)
	{
		// contenedor is null when objectParam is not a MsgTypeContainer. The branches that read
		// contenedor.m_uint depend on the sender passing one for those message numbers.
		MsgTypeContainer contenedor = objectParam as MsgTypeContainer;
		BorraVars();
		// Message 50 is checked against two packed four-character codes first. Any other message
		// 50 falls through to MSG_CAMBIA_RUTA.
		if (iMensaje == 50 && Base.STR2FLI('C', 'D', 'E', 'S') == contenedor.m_uint)
		{
			m_Tipo = TTipoEvento.MSG_CAMION_EN_DESTINO;
			m_uParam = contenedor.m_uint;
		}
		else if (iMensaje == 50 && Base.STR2FLI('S', 'A', 'L', 'C') == contenedor.m_uint)
		{
			m_Tipo = TTipoEvento.MSG_SAL_DE_CASA;
			m_uParam = contenedor.m_uint;
		}
		else if (iMensaje == 38)
		{
			// The seen character is only forwarded while IsInvisiblePorAlemanes is false.
			if (!Globals.g_pJuego.IsInvisiblePorAlemanes())
			{
				pSentidos.VeoBicho((CBicho)objectParam, ((CBicho)objectParam).GetDescPos_INSTANCE());
			}
		}
		else if (iMensaje == 3)
		{
			m_Tipo = TTipoEvento.MSG_FINALIZA_SCRIPT;
			m_uParam = contenedor.m_uint;
		}
		else if (iMensaje == 50)
		{
			m_Tipo = TTipoEvento.MSG_CAMBIA_RUTA;
			m_uParam = contenedor.m_uint;
		}
		else if (iMensaje == 5)
		{
			// Keeps the whole parameter object rather than a uint, because the script payload is
			// passed on as is.
			m_Tipo = TTipoEvento.MSG_EJECUTA_SCRIPT;
			m_uParam = objectParam;
		}
		else if (iMensaje == 117)
		{
			CTargetVisto cTargetVisto = new CTargetVisto();
			cTargetVisto.Asigna(((TMsgDelata)objectParam).BichoVistoADelatar);
			pSentidos.VeoTarget(cTargetVisto);
		}
		else if (iMensaje == 186)
		{
			m_Tipo = TTipoEvento.MSG_TROPEZADO_CON_CABLE;
			m_uParam = contenedor.m_uint;
		}
		else if (iMensaje == 85)
		{
			// The event takes the sender character and a copy of its current position.
			m_Tipo = TTipoEvento.MSG_TE_DISTRAIGO;
			m_pBicho = (CBicho)objectParam;
			m_DescPos.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
		}
		m_bOk = !(m_Tipo == TTipoEvento.DESCONOCIDO);
		if (!m_bOk)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Does not touch m_bOk; each caller sets that flag itself after classifying.
	/// </summary>
	public void BorraVars()
	{
		m_Tipo = TTipoEvento.DESCONOCIDO;
		m_pBicho = null;
		m_pDummy = null;
		m_Ang.Set(TAngulo.c_ZeroAng);
		m_DescPos.DP_NULL();
		m_uParam = 0;
		// A newly reset event starts with 1500 ticks before DecrementaTiempo reaches zero.
		m_TicksIgnoradoRestante = 1500;
	}

	public void LiberaVars()
	{
	}

	public TTipoEvento GetTipo()
	{
		return m_Tipo;
	}

	/// <summary>
	/// The priority comes only from the type, through CSentidos.Ev2Pri.
	/// </summary>
	public uint GetPrioridad()
	{
		return CSentidos.Ev2Pri(GetTipo());
	}

	public CBicho GetBicho()
	{
		return m_pBicho;
	}

	public CDummy GetDummy()
	{
		return m_pDummy;
	}

	/// <summary>
	/// Prefers the character over the dummy and passes along the event's own position object. If
	/// neither is set, an unassigned CTargetVisto comes back.
	/// </summary>
	public CTargetVisto GetTarget()
	{
		CTargetVisto retVal = new CTargetVisto();
		if (GetBicho() != null)
		{
			retVal.Asigna(GetBicho(), GetpDescPos());
		}
		else if (GetDummy() != null)
		{
			retVal.Asigna(GetDummy(), GetpDescPos());
		}
		return retVal;
	}

	public TAngulo GetAng()
	{
		return m_Ang;
	}

	public object GetParam()
	{
		return m_uParam;
	}

	public TDescriptorPosicion GetpDescPos()
	{
		return m_DescPos;
	}

	/// <summary>
	/// Returns the same object as GetpDescPos, so callers that change it change the event.
	/// </summary>
	public TDescriptorPosicion GetDescPos()
	{
		return GetpDescPos();
	}

	/// <summary>
	/// The cast to object avoids calling this operator recursively. Two nulls are equal, and null
	/// against non-null is not.
	/// </summary>
	public static bool operator ==(CEvento o1, CEvento o2)
	{
		if ((object)o1 == null)
		{
			return (object)o2 == null;
		}
		return o1.Equals(o2);
	}

	public static bool operator !=(CEvento o1, CEvento o2)
	{
		return !(o1 == o2);
	}

	/// <summary>
	/// Only another CEvento with the same type and the same character and dummy references can
	/// compare equal.
	/// </summary>
	public override bool Equals(object o)
	{
		if (!(o is CEvento cEvento))
		{
			return false;
		}
		if (GetTipo() == cEvento.m_Tipo && GetBicho() == cEvento.GetBicho() && GetDummy() == cEvento.GetDummy())
		{
			return !GetpDescPos().Equals(cEvento.GetpDescPos());
		}
		return false;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	/// <summary>
	/// The comparison is strict: an event whose priority equals OIGO_NO_IGNORABLE's priority counts
	/// as not ignorable.
	/// </summary>
	public bool EsIgnorable()
	{
		return GetPrioridad() < CSentidos.Ev2Pri(TTipoEvento.OIGO_NO_IGNORABLE);
	}

	/// <summary>
	/// Returns the count after decrementing, so the 1500th call after a reset returns 0. Further
	/// calls go negative.
	/// </summary>
	public int DecrementaTiempo()
	{
		m_TicksIgnoradoRestante--;
		return m_TicksIgnoradoRestante;
	}

	/// <summary>
	/// The same code path reads and writes, so the field order here is the file format. m_bOk goes
	/// first, and the other fields are stored only when it is true.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_Ang = _pRW.savType(m_Ang);
			// The type goes through a byte in both directions, so it relies on the enum values
			// fitting in 0–255.
			m_Tipo = (TTipoEvento)_pRW.savType((byte)m_Tipo);
			m_uParam = _pRW.savStandardSerialise(m_uParam);
			m_TicksIgnoradoRestante = _pRW.savType(m_TicksIgnoradoRestante);
			// The character and dummy are saved as object references through savPtr, not inline.
			m_pBicho = _pRW.savPtr(m_pBicho);
			m_pDummy = _pRW.savPtr(m_pDummy);
			m_DescPos.Serialise(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Unlike Init(CEvento), this copies m_bOk from the source and assigns the angle directly.
	/// </summary>
	public void CopyFrom(CEvento aSrc)
	{
		m_pBicho = aSrc.m_pBicho;
		m_pDummy = aSrc.m_pDummy;
		m_DescPos.CopyFrom(aSrc.m_DescPos);
		m_Ang = aSrc.m_Ang;
		m_Tipo = aSrc.m_Tipo;
		m_uParam = aSrc.m_uParam;
		m_TicksIgnoradoRestante = aSrc.m_TicksIgnoradoRestante;
		m_bOk = aSrc.m_bOk;
	}
}
