/*
 * Keeps the game's user and debug preferences in memory and stores them as a keyed text file,
 * named by PREFERENCES_FILE, through UnitySaveData. InitFromFile resets every field to its default
 * with BorraVars. CargaFicheroPreferencias then loads the file, and ParsePreferencias overwrites
 * only the keys that are present, each using the current value as its fallback. Save writes the
 * fields back using the same key names. Setters that call SetHayCambio raise m_bHayCambios, which
 * End and GrabarSiEsNecesario check before writing. Per-mission viewer positions and
 * shortcut-panel lines live in m_ListaUltimasPosPorMision and are read and written as the
 * ULTIMAS_POS_POR_MISION block.
 */
using System;

public class CPreferencias
{
    /// <summary>
    /// CargaFicheroPreferencias loads and Save writes under this same name, so renaming it leaves
    /// any file stored under the old name unread.
    /// </summary>
    public const string PREFERENCES_FILE = "COMM2.CFG";

	/// <summary>
	/// SetModoVideoJuego and ParsePreferencias clamp m_iModoVideo into 0..MAXMODOVIDEO-1, that is
	/// 0..3.
	/// </summary>
	public const int MAXMODOVIDEO = 4;

	public CPreferencias()
	{
		// Until InitFromFile runs, IsOk reports false and End does nothing, so an object that was
		// never initialised is never saved.
		m_bOk = false;
	}
	public int InitFromFile()
	{
		int iError = 0;
		// End runs first so that a previously loaded state with pending changes is written, and
		// the mission list emptied, before the fields are reset.
		End();
		// Defaults must be in place before loading, because every parsed key falls back to the
		// current field value when it is absent.
		BorraVars();
		// A result of 1 means no file could be loaded or it had no root block; the freshly reset
		// defaults are then written at once, so the next start finds a file.
		if(CargaFicheroPreferencias() ==1)
		{
			m_bOk = true;
			Save();
		}
		// iError is not changed after its initialisation, so the object ends up marked ok and the
		// method returns 0 whether the file was read or the defaults were used.
		if(iError == 0)
		{
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}
		if (!IsOk())
		{
			return 1;
		}
		return iError;
	}
	/// <summary>
	/// Saves only when a tracked change is pending, then empties the mission list and marks the
	/// object not ok. A second call finds m_bOk false and does nothing.
	/// </summary>
	public void End()
	{
		if(m_bOk)
		{
			if (m_bHayCambios)
			{
				Save();
			}
			LiberaVars();
			m_bOk = false;
		}
	}
	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// True only when the file holds ESPECIAL set to true; BorraVars defaults it to false.
	/// </summary>
	public bool GetDeveloper()
	{
		return m_bDeveloper;
	}
	// Sonido
	public bool GetMusicaOnOff()
	{
		return m_bMusicaOnOff;
	}
	public float GetVolumenMusicaJuego()
	{
		return m_fVolumenMusicaJuego;
	}
	public float GetVolumenEfectosJuego()
	{
		return m_fVolumenEfectosJuego;
	}
	public float GetVolumenGeneral()
	{
		return m_fVolumenGeneral;
	}
	public float GetVolumenBriefing()
	{
		return m_fVolumenBriefing;
	}
	public float GetVolumenAllied()
	{
		return m_fVolumenAllied;
	}
	/// <summary>
	/// Passes false for the error flag; the private overload does the name matching.
	/// </summary>
	public float GetVolumenPorTipo(string pszTipo)
	{
		return GetVolumenPorTipo(pszTipo, false);
	}
	public bool GetTooltip()
	{
		return m_bTooltip;
	}
	/// <summary>
	/// Setters that call SetHayCambio, like this one, make End and GrabarSiEsNecesario write the
	/// file. Setters that only assign the field leave the change unwritten until some other tracked
	/// change or a direct Save call.
	/// </summary>
	public void SetTooltip(bool bTooltip)
	{
		m_bTooltip = bTooltip;
		SetHayCambio();
	}
	public bool GetPintarYUVDescomprimido()
	{
		return m_bPintarYUVDescomprimido;
	}
	public void SetPintarYUVDescomprimido(bool bPintarYUVDescomprimido)
	{
		m_bPintarYUVDescomprimido = bPintarYUVDescomprimido;
		SetHayCambio();
	}
	public bool GetPintarSonidos()
	{
		return m_bPintarSonidos;
	}

	public void SetPintarSonidos(bool bPintar)
	{
		m_bPintarSonidos = bPintar;
		SetHayCambio();
	}
	public bool GetCirculosSeleccion()
	{
		return m_bCirculosSeleccion;
	}
	/// <summary>
	/// Does not call SetHayCambio, so this value reaches the file only when a later Save runs for
	/// another reason.
	/// </summary>
	public void SetCirculosSeleccion(bool bCirculosSeleccion)
	{
		m_bCirculosSeleccion = bCirculosSeleccion;
	}
	public bool GetInvulnerable_Invisible()
	{
		return m_bInvulnerable_Invisible;
	}
	public void SetInvulnerable_Invisible(bool bInvulnerable_Invisible)
	{
		m_bInvulnerable_Invisible = bInvulnerable_Invisible;
	}
	public CGestorAplicacion.TipoCpu GetTipoCpu()
	{
		return m_TipoCpu;
	}
	/// <summary>
	/// The file stores this enum as a number; Save and ParsePreferencias hold the mapping between
	/// the two.
	/// </summary>
	public void SetTipoCpu(CGestorAplicacion.TipoCpu TipoCpu )
	{
		m_TipoCpu = TipoCpu;
	}
	public bool GetCargaDinamica()
	{
		return m_bCargaDinamica;
	}
	public TTipoCargaDinamica GetCargaDinamicaEscenarios3D()
	{
		return m_TipoCargaDinamicaEscenarios3D;
	}
	public bool GetBichosFijaEscenarios3DEnMem()
	{
		return m_bBichosFijaEscenarios3DEnMem;
	}
	public bool GetGestionDinamicaVolsComp()
	{
		return m_bGestionDinamicaVolsComp;
	}
	public bool GetGenerarTodosVolsCompCamara()
	{
		return m_bGenerarTodosVolsCompCamara;
	}
	public bool GetCargaDinamicaMasksVol()
	{
		return m_bCargaDinamicaMasksVol;
	}
	public bool GetMargenesUnlock()
	{
		return m_bMargenesUnlock;
	}
	public bool GetCamaraVisor()
	{
		return m_bCamaraVisor;
	}
	public void SetCamaraVisor(bool bCamaraVisor)
	{
		m_bCamaraVisor = bCamaraVisor;
	}
	public bool GetNoVioletas()
	{
		return m_bNoVioletas;
	}
	/// <summary>
	/// None of the sound setters below marks a pending change; their values are written at the next
	/// Save triggered elsewhere.
	/// </summary>
	public void SetMusicaOnOff(bool bMusicaOnOff)
	{
		m_bMusicaOnOff = bMusicaOnOff;
	}

	public void SetSoundQuality(bool bSoundQuality)
	{
		m_bSoundQuality = bSoundQuality;
	}
	public void SetVolumenMusicaJuego(float fVol)
	{
		m_fVolumenMusicaJuego = fVol;
	}
	public void SetVolumenEfectosJuego(float fVol)
	{
		m_fVolumenEfectosJuego = fVol;
	}
	public void SetVolumenGeneral(float fVol)
	{
		m_fVolumenGeneral = fVol;
	}

	public void SetVolumenBriefing(float fVol)
	{
		m_fVolumenBriefing = fVol;
	}

	public void SetVolumenAllied(float fVol)
	{
		m_fVolumenAllied = fVol;
	}

	public void SetCargaDinamicaEscenarios3D(TTipoCargaDinamica Tipo)
	{
		m_TipoCargaDinamicaEscenarios3D = Tipo;
	}
	/// <summary>
	/// The text is built entirely from the current fields. A key that ParsePreferencias reads but
	/// that is not emitted here, such as AVISA_LIMITE_MASCARAS_SOBREPASADO, is not part of what
	/// gets saved.
	/// </summary>
	public void Save()
	{
		// The flag is cleared first, so End and GrabarSiEsNecesario do not write again until a new
		// change is tracked.
		m_bHayCambios = false;
			CGenMsb Msb = new CGenMsb();
			Msb.Init();

    // Quateno
			Msb.AbrirCorchete();
			// These key names must match the lookups ParsePreferencias makes under QUATENO; the
			// level is written as the integer value of TQuateno.
			Msb.AddKeyToken("QUATENO");
			Msb.AddValBool(m_InfoQuateno.bCaras3D,	"CARAS3D");
			Msb.AddValBool(m_InfoQuateno.bEfectosAtmosfericos,	"EFECTOS_ATMOSFERICOS");
			Msb.AddValBool(m_InfoQuateno.bZoomGuai,	"ZOOM_GUAI");
			Msb.AddValBool(m_InfoQuateno.bFrameadoAdaptativo,	"FRAMEADO_ADAPTATIVO");
			Msb.AddValInt((int)m_InfoQuateno.Nivel,	"NIVEL");
			Msb.AddValBool(m_InfoQuateno.bQuitaPintadoBichosAdaptativo, "QUITA_PINTADO_BICHOS_ADAPTATIVO");
			Msb.CerrarCorchete();

		// InfoRed
			Msb.AddKeyToken("INFORED");
			// VOLCADO, DEBUG and the empty DEVERDAD are written between INFORED and its closing
			// call. This matches the lookups ParsePreferencias makes inside the INFORED block.
			Msb.AddKeyToken("VOLCADO");
			Msb.AddValBool(m_InfoRed.VolcadoInfoDebug.bVolcar,	"VOLCADO");
			Msb.AddValBool(m_InfoRed.VolcadoInfoDebug.bBichosDespiertos,	"BICHOS_DESPIERTOS");
			Msb.AddValBool(m_InfoRed.VolcadoInfoDebug.bAliadosControlados,	"ALIADOS_CONTROLADOS");
			Msb.AddValBool(m_InfoRed.VolcadoInfoDebug.bResumenBichos,	"RESUMEN_BICHOS");
			Msb.AddValBool(m_InfoRed.VolcadoInfoDebug.bTodoEnCargaPartida,	"TODO_EN_CARGA_PARTIDA");
			Msb.AddValBool(m_InfoRed.VolcadoInfoDebug.bLimitarItemDebug,	"LIMITAR_ITEM_DEBUG");
			Msb.AddValStr(m_InfoRed.VolcadoInfoDebug.szItem,	"LIMITAR_A_ITEM");
			// The extra item list is a keyed list closed by CerrarParentesis, with one string per
			// entry. uCantBichos must not exceed the length of papszBichos; ParsePreferencias sets
			// both together.
			Msb.AddKeyToken("BICHOS_ADICIONALES",1);
			for(uint ui=0; ui<m_InfoRed.VolcadoInfoDebug.uCantBichos; ui++)
			{
				Msb.AddValStr(m_InfoRed.VolcadoInfoDebug.papszBichos[ui] );
			}
			Msb.CerrarParentesis();
			Msb.CerrarCorchete(); // Volcado
			Msb.AddKeyToken("DEBUG");
			Msb.AddValBool(m_InfoRed.Debug.bProbandoRedEnUnSoloOrdenata,	"PROBANDO_RED_EN_UN_SOLO_ORDENATA");
			Msb.AddValBool(m_InfoRed.Debug.bUsarComprobacionCRC,	"USAR_COMPROBACION_CRC");
			Msb.AddValBool(m_InfoRed.Debug.bComprobarVersionDatos,	"COMPROBAR_VERSION_DATOS");
			Msb.CerrarCorchete(); // Debug
			Msb.AddKeyToken("DEVERDAD");
			Msb.CerrarCorchete(); // DeVerDad

			Msb.CerrarCorchete(); // InfoRed

		// SONIDOS is the last named block read back as a unit. The keys after it are looked up
		// directly on the root block by ParsePreferencias.
		Msb.AddKeyToken("SONIDOS");
		Msb.AddValBool(m_bMusicaOnOff,	"MUSICAJUEGO");
		Msb.AddValBool(m_bSoundQuality, "QUALITYSOUND");
		Msb.AddValBool(m_bSonidoDesactivado, "SONIDODESACTIVADO");
		Msb.AddValFloat(m_fVolumenMusicaJuego, "VOLMUSICAJUEGO");
		Msb.AddValFloat(m_fVolumenEfectosJuego, "VOLEFECTOSJUEGO");
		Msb.AddValFloat(m_fVolumenGeneral, "VOLGENERAL" );
		Msb.AddValFloat(m_fVolumenAllied, "VOLALLIED");
		Msb.AddValFloat(m_fVolumenBriefing, "VOLBRIEFING");
		Msb.CerrarCorchete();
		// ESPECIAL is written only when true. On reload a missing key keeps the false default, so
		// the outcome is the same.
		if(m_bDeveloper)
		{		Msb.AddValBool(m_bDeveloper,	"ESPECIAL");
		}
		Msb.AddValBool(m_bEsVersionDemo,"VERSION_DEMO");
		Msb.AddValBool(m_bRollingEnVentana,"ROLLING_EN_VENTANA");
		Msb.AddValBool(m_bInfoVueltaProgramaEnRolling,	"INFOVUELTAPROGRAMAENROLLING");
		Msb.AddValBool(m_bEliminaMaterialesRedundantes,	"ELIMINA_MATERIALES_REDUNDANTES");
		Msb.AddValBool(m_bCompresionAnimaciones,"COMPRESION_ANIMACIONES");
		Msb.AddValInt(m_iMegaCache,	"MEGACACHE");
		Msb.AddValInt(m_iNumEntradasCache,	"NUMENTRADASCACHE");
		Msb.AddValBool(m_bQuiereCache,	"CACHE");
		Msb.AddValBool(m_bIniciarEnFullScreen, "INICIAR_EN_FULL_SCREEN");
		Msb.AddValBool(m_bEjecucionLimitadaPorEsc, "EJECUCION_LIMITADA_POR_ESC");
		Msb.AddValBool(m_bNoEjecutarSoloPorPintar, "NO_EJECUTAR_ESC_SOLO_POR_PINTAR");
		Msb.AddValBool(m_bPintarYUVDescomprimido,	"YUVDESCOMPRIMIDO");
		Msb.AddValBool(m_bTooltip,	"TOOLTIP");
		Msb.AddValBool(m_bMensajeMomentaneo,"MENSAJE_MOMENTANEO");
		Msb.AddValBool(m_bPintarSonidos,	"PINTARSONIDOS");
		Msb.AddValInt(m_iModoVideo,	"MODOVIDEO");
		Msb.AddValBool(m_bCirculosSeleccion,	"CIRCULOSSELECCION");
		Msb.AddValBool(m_bInvulnerable_Invisible,	"INVULNERABLEINVISIBLE");
		// The numeric codes are fixed here rather than taken from the enum: UNDEF 0, BAJA 1, MEDIA
		// 2, ALTA 4, and any other value 3. ParsePreferencias reads 3 back as UNDEF, so a value
		// outside the four named cases is saved as 3 and reloads as UNDEF.
		int iTipoCpu;
		switch(m_TipoCpu)
		{
			case CGestorAplicacion.TipoCpu.UNDEF:
				iTipoCpu = 0;
				break;
			case CGestorAplicacion.TipoCpu.BAJA:
				iTipoCpu = 1;
				break;
			case CGestorAplicacion.TipoCpu.MEDIA:
				iTipoCpu = 2;
				break;
			case CGestorAplicacion.TipoCpu.ALTA:
				iTipoCpu = 4;
				break;
			default:
				iTipoCpu = 3;
				break;
		}
		Msb.AddValInt(iTipoCpu,	"TIPOCPU");
		Msb.AddValBool(m_bCargaDinamica,	"CARGADINAMICA");
		Msb.AddValInt((int)m_TipoCargaDinamicaEscenarios3D,	"CARGADINAMICA_ESCENARIOS3D");
		Msb.AddValBool(m_bBichosFijaEscenarios3DEnMem,	"BICHOS_FIJA_ESCENARIOS3D_ENMEM");
		Msb.AddValBool(m_bGestionDinamicaVolsComp,	"GESTION_DINAMICA_VOLSCOMP");
		Msb.AddValBool(m_bGenerarTodosVolsCompCamara,	"GENERAR_TODOS_VOLSCOMP_CAMARA");
		Msb.AddValBool(m_bCargaDinamicaMasksVol,	"CARGADINAMICA_MASKSVOL");
		Msb.AddValBool(m_bCamaraVisor,	"CAMARAVISOR");
		Msb.AddValBool(m_bNoVioletas,	"NOVIOLETAS");
		Msb.AddValBool(m_bPermiteVistasAlemanes,	"PERMITEVISTASALEMANES");
		Msb.AddValInt(m_iNumRollingDemoInicialALanzar,	"NUM_ROLLING_INICIAL_EN_DEMO");
		Msb.AddValBool(m_bMargenesUnlock,	"MARGENES_UNLOCK");
		// Stored as an int; ParsePreferencias casts it back to uint, so values up to int.MaxValue
		// round-trip unchanged.
		Msb.AddValInt((int)m_uZoomOutAtajoEscenarios,	"ZOOMOUT_ATAJOESCENARIOS");
		Msb.AddValInt(m_iTicksMediaEstGMT,	"TICKS_MEDIAEST_GMT");
		Msb.AddValBool(m_bExpandGMTIni,	"EXPAND_GMT_INI");
		// The key is left out when the string is empty; on reload the field then keeps its empty
		// default.
		if(m_szExpandGMT.Length != 0)
		{
			Msb.AddValStr_Comillas(m_szExpandGMT,	"EXPAND_GMT");
		}
		// Written only while the free-format flag is set, as four indexed integers x, y, w, h.
		// ParsePreferencias accepts this block only when it has exactly four entries, read in that
		// order.
		if(m_bEscritorioFormatoLibre)
		{
			Msb.AddKeyToken("ESCRITORIO_FORMATO_LIBRE",1);
			Msb.AddValInt(m_RectFormatoLibre.x);
			Msb.AddValInt(m_RectFormatoLibre.y);
			Msb.AddValInt(m_RectFormatoLibre.w);
			Msb.AddValInt(m_RectFormatoLibre.h);
			Msb.CerrarParentesis();
		}
		Msb.AddValFloat(m_scrollSpeed, "SCROLL_SPEED");
		Msb.AddValFloat(m_viewconeAlpha, "VIEWCONE_ALPHA");
		Msb.AddValFloat(m_outlineAlpha, "OUTLINE_ALPHA");
		Msb.AddValInt(m_controller, "CONTROLLER");
		Msb.AddValBool(m_vibration, "VIBRATION");
		Msb.AddValBool(m_saveReminder, "SAVE_REMINDER");
		Msb.AddValBool(m_subtitles, "SUBTITLES");
		Msb.AddValInt(m_screenWidth, "SCREEN_WIDTH");
		Msb.AddValInt(m_screenHeight, "SCREEN_HEIGHT");
		Msb.AddValInt(m_qualtyLevel, "QUALITY_LEVEL");
		Msb.AddValBool(m_antiAlias, "ANTI_ALIAS");
		Msb.AddValBool(m_fullscreen, "FULLSCREEN");
		Msb.AddValInt(m_refreshRate, "REFRESH_RATE");
		Msb.AddValBool(m_hasRatedApp, "HAS_RATED_APP");
		Msb.AddValStr(m_textLanguage, "TEXT_LANGUAGE");
		Msb.AddValStr(m_audioLanguage, "AUDIO_LANGUAGE");
		// Each mission becomes one bracketed block. MIS and LINEA are always written, and the
		// viewer keys only when bVisorValido is set, matching the chain of checks in
		// LeerUltimaPosMision.
		Msb.AddKeyToken("ULTIMAS_POS_POR_MISION",1);
		CLinkedListPtrIterator<TUltimaPosMision> pIter;
		TUltimaPosMision pUltimaPos;
		for(pIter = new CLinkedListPtrIterator<TUltimaPosMision>(m_ListaUltimasPosPorMision, true);!pIter.IsAtEnd;pIter++)
		{
			pUltimaPos = (TUltimaPosMision)pIter;
			Msb.AbrirCorchete();
			Msb.AddValStr(pUltimaPos.szMision,	"MIS");
			Msb.AddValInt(pUltimaPos.iPrimLineaPan,	"LINEA");
			if(pUltimaPos.bVisorValido)
			{
				Msb.AddValStr(pUltimaPos.szEscenario,	"ESC");
				Msb.AddKeyToken("XYZ",1);
				// Coordinates are truncated toward zero. An x of 152.8 is saved as 152 and -3.7 as
				// -3, so a reloaded position differs by less than one unit per axis.
				Msb.AddValInt((int)pUltimaPos.v3Pos.x);
				Msb.AddValInt((int)pUltimaPos.v3Pos.y);
				Msb.AddValInt((int)pUltimaPos.v3Pos.z);
				Msb.CerrarParentesis();
				Msb.AddValInt(pUltimaPos.iCamara,	"CAMARA");
				// The angle is truncated as well (45.9 becomes 45), while the zoom keeps its
				// fraction.
				Msb.AddValInt((int)pUltimaPos.fAngulo,	"ANGULO");
				Msb.AddValFloat(pUltimaPos.fZoom,	"ZOOM");
			}
			Msb.CerrarCorchete();
		}

		Msb.CerrarParentesis();

		Msb.CerrarCorchete();

			// The whole generated text is wrapped in a buffer and handed to UnitySaveData under
			// the name that CargaFicheroPreferencias loads.
			var Buffer = new ByteBuffer(Msb.GetStrTodoElBuf());
			UnityEngine.Debug.Log("Save options to file --> COMM2.CFG");
			UnitySaveData.Save(PREFERENCES_FILE, Buffer);
	}
	/// <summary>
	/// Clamps into 0..MAXMODOVIDEO-1, so 7 becomes 3 and -2 becomes 0. No pending change is marked.
	/// </summary>
	public void SetModoVideoJuego(int iModoVideo)
	{
		m_iModoVideo = iModoVideo;
		if(m_iModoVideo<0)
		{
			m_iModoVideo=0;
		}
		if(m_iModoVideo>=MAXMODOVIDEO)
		{
			m_iModoVideo=MAXMODOVIDEO-1;
		}
	}

	/// <summary>
	/// The mode index does not affect the result; every mode yields the global game resolution, so
	/// the Juego and Menus variants below return the same size.
	/// </summary>
	public uint GetSizeXModoVideo(int iModoVideo)
	{
		return (uint) Globals.GAME_RESOLUTION_X;
	}
	public uint GetSizeYModoVideo(int iModoVideo)
	{
		return (uint) Globals.GAME_RESOLUTION_Y;
	}

	public uint GetSizeXModoVideoJuego()
	{
		return GetSizeXModoVideo(m_iModoVideo);
	}
	public uint GetSizeYModoVideoJuego()
	{
		return GetSizeYModoVideo(m_iModoVideo);
	}
	public uint GetSizeXModoVideoMenus()
	{
		return GetSizeXModoVideo(0);
	}
	public uint GetSizeYModoVideoMenus()
	{
		return GetSizeYModoVideo(0);
	}
	public TVideoMode GetVideoMode()
	{
		TVideoMode vm = new TVideoMode();
		vm.uSizeX = GetSizeXModoVideo(m_iModoVideo);
		vm.uSizeY = GetSizeYModoVideo(m_iModoVideo);
		return vm;
	}
	public int GetNumVideoMode()
	{
		return m_iModoVideo;
	}
	public bool GetEscritorioEnFormatoLibre()
	{
		return m_bEscritorioFormatoLibre;
	}
	/// <summary>
	/// Hands back m_RectFormatoLibre. The value is meaningful only while
	/// GetEscritorioEnFormatoLibre is true, because ParsePreferencias fills the rectangle only when
	/// it sets that flag.
	/// </summary>
	public void GetFormatoLibreEscritorio(ref TRect pRect)
	{
		pRect = m_RectFormatoLibre;
	}
	public bool GetPermiteVistaAlemanes()
	{
		return m_bPermiteVistasAlemanes;
	}
	public void SetPermiteVistaAlemanes(bool b)
	{
		m_bPermiteVistasAlemanes = b;
	}
	public int GetNumEntradasCache()
	{
		return m_iNumEntradasCache;
	}

	public int GetMegaCache()
	{
		return m_iMegaCache;
	}

	public bool GetQuiereCache()
	{
		return m_bQuiereCache;
	}

	public bool GetQuiereCompresionAnimaciones()
	{
		return m_bCompresionAnimaciones;
	}

	public bool GetEliminarMaterialesRedundantes()
	{
		return m_bEliminaMaterialesRedundantes;
	}

	public bool GetAvisaLimiteDeMascarasSobrepasado()
	{
		return m_bAvisaLimiteMascarasSobrepasado;
	}
	public uint GetNivelZoomOutAtajoEscenarios()
	{
		return m_uZoomOutAtajoEscenarios;
	}
	/// <summary>
	/// A change is tracked only when the value differs, so setting the same level again does not
	/// force a write.
	/// </summary>
	public void SetNivelZoomOutAtajoEscenarios(uint uZoomOut)
	{
		if(m_uZoomOutAtajoEscenarios!=uZoomOut)
		{
			m_uZoomOutAtajoEscenarios = uZoomOut;
			SetHayCambio();
		}
	}
	/// <summary>
	/// Returns 0 when the mission has no entry; null or empty names also give 0, because the lookup
	/// returns null for them.
	/// </summary>
	public int GetPrimeraLineaAtajosMision(string pszMision)
	{
		TUltimaPosMision pPos;
		int iPrimeraLinea;
		pPos = GetUltimasPosMision(pszMision);
		if(pPos!=null)
		{
			iPrimeraLinea = pPos.iPrimLineaPan;
		}
		else
		{
			iPrimeraLinea = 0;
		}
		return iPrimeraLinea;
	}
	/// <summary>
	/// A mission with no entry gets a new one holding only the line, with bVisorValido false. The
	/// viewer getters keep returning their zero defaults until SetDatosUltimoVisorMision fills the
	/// entry.
	/// </summary>
	public void SetPrimeraLineaAtajosMision(string pszMision, int iPrimeraLinea)
	{
		TUltimaPosMision pPos;
		pPos = GetUltimasPosMision(pszMision);
		if(pPos!=null)
		{
			pPos.iPrimLineaPan = iPrimeraLinea;
		}
		else
		{
			pPos = new TUltimaPosMision();
			pPos.szMision = pszMision;
			pPos.iPrimLineaPan = iPrimeraLinea;
			pPos.bVisorValido = false;
			m_ListaUltimasPosPorMision.Inserta(pPos);
		}
		SetHayCambio();
	}
	/// <summary>
	/// Null or empty mission names are ignored. Otherwise the scenario, centre, camera, angle and
	/// zoom are all read from pVisor and the entry is marked valid, so pVisor is dereferenced and
	/// must not be null.
	/// </summary>
	public void SetDatosUltimoVisorMision(string pszMision, CVentanaVisorMundo pVisor)
	{
		if(!string.IsNullOrEmpty(pszMision))
		{
			TUltimaPosMision pPos;
			pPos = GetUltimasPosMision(pszMision);
			if(pPos==null)
			{
				pPos = new TUltimaPosMision();
				pPos.szMision = pszMision;
				pPos.iPrimLineaPan = 0;
				m_ListaUltimasPosPorMision.Inserta(pPos);
			}
			// The scenario is stored by name, taken from the world's scenario description, which
			// lets it be saved as text in the ESC key.
			pPos.szEscenario = Globals.g_pMundo.GetDescEscenario(pVisor.GetEscenario()).GetNombre();
			pVisor.GetVisorMundo().GetCentroEnMundo(ref pPos.v3Pos);		
			pPos.iCamara = pVisor.GetCamara();
			pPos.fAngulo = pVisor.GetGiro().GetGrados();
			pPos.fZoom =pVisor.GetZoom();
			pPos.bVisorValido = true;
			SetHayCambio();
		}
	}
	/// <summary>
	/// True for any stored entry, including one that holds only a panel line with no valid viewer
	/// data.
	/// </summary>
	public bool HayUltimasPosGrabadasDeMision(string pszMision)
	{
		if(GetUltimasPosMision(pszMision)!=null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null both when there is no entry and when the entry exists but its viewer data is
	/// not valid.
	/// </summary>
	public string GetUltimoEscenarioMision(string pszMision)
	{
		string pszEscenario;
		TUltimaPosMision pPos;
		pPos = GetUltimasPosMision(pszMision);
		if(pPos!=null)
		{
			if(pPos.bVisorValido)
			{
				pszEscenario = pPos.szEscenario;
			}
			else
			{
				pszEscenario = null;
			}		
		}
		else
		{
			pszEscenario = null;
		}
		return pszEscenario;
	}
	/// <summary>
	/// The viewer getters share one rule: values come from the entry only while bVisorValido is
	/// set, and otherwise zero is returned (the origin, here). Callers can tell a missing mission
	/// from stored zeros only through HayUltimasPosGrabadasDeMision.
	/// </summary>
	public TVector3 GetUltimaPosMision(string pszMision)
	{
		TVector3 v3Pos;
		TUltimaPosMision pPos;
		v3Pos = new TVector3();
		pPos = GetUltimasPosMision(pszMision);
		if(pPos!=null)
		{
			if(pPos.bVisorValido)
			{
				GlobalMembers.SetVector(ref v3Pos, pPos.v3Pos.x, pPos.v3Pos.y, pPos.v3Pos.z);
			}
			else
			{
				GlobalMembers.SetVector(ref v3Pos, 0.0F, 0.0F, 0.0F);
			}		
		}
		else
		{
			GlobalMembers.SetVector(ref v3Pos, 0.0F, 0.0F, 0.0F);
		}
		return v3Pos;
	}
	public int GetUltimaCamaraMision(string pszMision)
	{
		int iCamara;
		TUltimaPosMision pPos;
		pPos = GetUltimasPosMision(pszMision);
		if(pPos!=null)
		{
			if(pPos.bVisorValido)
			{
				iCamara = pPos.iCamara;
			}
			else
			{
				iCamara = 0;
			}		
		}
		else
		{
			iCamara = 0;
		}
		return iCamara;
	}
	public float GetUltimoAnguloMision(string pszMision)
	{
		float fAngulo;
		TUltimaPosMision pPos;
		pPos = GetUltimasPosMision(pszMision);
		if(pPos!=null)
		{
			if(pPos.bVisorValido)
			{
				fAngulo = pPos.fAngulo;
			}
			else
			{
				fAngulo = 0.0F;
			}		
		}
		else
		{
			fAngulo = 0.0F;
		}
		return fAngulo;
	}
	public float GetUltimoZoomMision(string pszMision)
	{
		float fZoom;
		TUltimaPosMision pPos;
		pPos = GetUltimasPosMision(pszMision);
		if(pPos!=null)
		{
			if(pPos.bVisorValido)
			{
				fZoom = pPos.fZoom;
			}
			else
			{
				fZoom = 0.0F;
			}		
		}
		else
		{
			fZoom = 0.0F;
		}
		return fZoom;
	}

	/// <summary>
	/// Writes only when a tracked change is pending. Changes made through setters that skip
	/// SetHayCambio do not trigger this write on their own.
	/// </summary>
	public void GrabarSiEsNecesario()
	{
		if(m_bHayCambios)
		{
			Save();
		}
	}

	public bool EsVersionDemo()
	{
		return m_bEsVersionDemo;
	}

	public bool GetRollingEnVentana()
	{
		return m_bRollingEnVentana;
	}
    // QUATENO
    public bool GetConEfectosAtmosfericos()
	{
		return m_InfoQuateno.bEfectosAtmosfericos;
	}
	public bool GetConZoomGuai()
	{
		return m_InfoQuateno.bZoomGuai;
	}
	public bool GetConCaras3D()
	{
		return m_InfoQuateno.bCaras3D;
	}
	public bool GetConFrameadoAdaptativo()
	{
		return m_InfoQuateno.bFrameadoAdaptativo;
	}
	public TQuateno GetNivelQuateno()
	{
		return m_InfoQuateno.Nivel;
	}
	/// <summary>
	/// Only levels below 3 are accepted, because st_aInfoQuateno has three rows indexed by level.
	/// The four effect flags are copied from that row; bQuitaPintadoBichosAdaptativo is not
	/// changed.
	/// </summary>
	public void SetNivelQuateno(TQuateno Nivel)
	{
		if((int)Nivel<3)
		{
			m_InfoQuateno.Nivel = Nivel;
			SetHayCambio();
			// For example, level 1 copies the row false, false, true, false, so only bCaras3D ends
			// up on and the other three flags are cleared.
			m_InfoQuateno.bEfectosAtmosfericos =	st_aInfoQuateno[(int)Nivel].bEfectosAtmosfericos;
			m_InfoQuateno.bZoomGuai =				st_aInfoQuateno[(int)Nivel].bZoomGuai;
			m_InfoQuateno.bCaras3D =				st_aInfoQuateno[(int)Nivel].bCaras3D;
			m_InfoQuateno.bFrameadoAdaptativo =	st_aInfoQuateno[(int)Nivel].bFrameadoAdaptativo;
		}
	}
	public bool GetQuitaPintadoBichosAdaptativo()
	{
		return m_InfoQuateno.bQuitaPintadoBichosAdaptativo;
	}
	public bool GetInfoVueltaProgramaEnRolling()
	{
		return m_bInfoVueltaProgramaEnRolling;
	}

	// InfoRed
	public bool GetVolcadoInfoDebugRed()
	{
		return m_InfoRed.VolcadoInfoDebug.bVolcar;
	}
	public uint GetVIDR_CantBichos()
	{
		return m_InfoRed.VolcadoInfoDebug.uCantBichos;
	}
	/// <summary>
	/// i must be below GetVIDR_CantBichos. When no list was loaded, papszBichos is null and any
	/// index fails.
	/// </summary>
	public string GetVIDR_Bicho(uint i)
	{
		return m_InfoRed.VolcadoInfoDebug.papszBichos[i];
	}

	public bool GetVIDR_BichosDespiertos()
	{
		return m_InfoRed.VolcadoInfoDebug.bBichosDespiertos;
	}
	public bool GetVIDR_AliadosControlados()
	{
		return m_InfoRed.VolcadoInfoDebug.bAliadosControlados;
	}
	public bool GetVIDR_ResumenBichos()
	{
		return m_InfoRed.VolcadoInfoDebug.bResumenBichos;
	}
	public bool GetVIDR_LimitarItemDebug()
	{
		return m_InfoRed.VolcadoInfoDebug.bLimitarItemDebug;
	}
	public bool GetVIDR_TodoEnCargaPartida()
	{
		return m_InfoRed.VolcadoInfoDebug.bTodoEnCargaPartida;
	}
	/// <summary>
	/// Reports only whether the per-ticks interval is nonzero; the interval value itself is not
	/// exposed.
	/// </summary>
	public bool GetVIDR_VolcarCadaNTicks()
	{
		return m_InfoRed.VolcadoInfoDebug.uCadaCuantosTicksTodo != 0;
	}
	public string GetVIDR_Item()
	{
		return m_InfoRed.VolcadoInfoDebug.szItem;	
	}
	public bool GetUsarComprobacionCRCRed()
	{
		return m_InfoRed.Debug.bUsarComprobacionCRC;
	}
	public bool GetComprobarVersionDatosEnRed()
	{
		return m_InfoRed.Debug.bComprobarVersionDatos;	
	}
	public bool GetProbandoRedEnUnSoloOrdenata()
	{
		return m_InfoRed.Debug.bProbandoRedEnUnSoloOrdenata;	
	}

	// Debug
	public bool GetMensajeMomentaneo()
	{
		return m_bMensajeMomentaneo;	
	}
	
	// QUATENO
	public bool HacerMamboleoVehiculosAgua()
	{
		// True only at PAW_ALTO, the level that TInfoQuateno.BorraVars selects.
		return (m_InfoQuateno.Nivel==TQuateno.PAW_ALTO);
	}
	public bool IniciarEnFullScreen()
	{
		return m_bIniciarEnFullScreen;
	}
	
	// Media de estimacion de tiempo para el GMT.
	public int GetTicksMediaEstGMT()
	{
		return m_iTicksMediaEstGMT;
	}
	
	// Clase de objetos a expandir
	public string GetExpandGMT()
	{
		return m_szExpandGMT;
	}
	
	public bool GetExpandGMTIni()
	{
		return m_bExpandGMTIni;
	}

	public bool EjecucionLimitadaPorEsc()
	{
		return m_bEjecucionLimitadaPorEsc;
	}

	public bool NoEjecutarSoloPorPintar()
	{
		return m_bNoEjecutarSoloPorPintar;
	}

	/// <summary>
	/// Only raises the flag. The write happens later in End or GrabarSiEsNecesario, or at once when
	/// Save is called directly.
	/// </summary>
	private void SetHayCambio()
	{
		m_bHayCambios = true;
	}
	/// <summary>
	/// Returns the first entry whose name matches the argument under Base.EqualStringNoCase; null
	/// or empty names return null without a scan. It reuses the member iterator, resetting it with
	/// Set and releasing it with End, so one scan must finish before another begins.
	/// </summary>
	private TUltimaPosMision GetUltimasPosMision(string pszMision)
	{
		TUltimaPosMision pPos = null;
		m_TUltimaPosMision_Iter.Set(m_ListaUltimasPosPorMision, true);
		if(!string.IsNullOrEmpty(pszMision))
		{
			// The loop stops once pPos is set, so with duplicate names only the first entry the
			// iterator reaches is returned.
			while(!m_TUltimaPosMision_Iter.IsAtEnd && pPos==null)
			{
				TUltimaPosMision pPosAux = (TUltimaPosMision)m_TUltimaPosMision_Iter;
				if(Base.EqualStringNoCase(pPosAux.szMision, pszMision))
				{
					pPos = pPosAux;
				}
				m_TUltimaPosMision_Iter++;
			}
		}
		// End runs on both paths, including the empty-name path where Set was still called.
		m_TUltimaPosMision_Iter.End();
		return pPos;

	}

	/// <summary>
	/// Returns false only when the MIS name is empty, and the caller then drops the entry. Viewer
	/// data counts as valid only if ESC, XYZ and CAMARA are all present, checked in that order.
	/// When ESC is found but XYZ is missing, the scenario name is kept but bVisorValido is false.
	/// </summary>
	bool LeerUltimaPosMision(CMsb pMsbMision, TUltimaPosMision pUltimaPos)
	{
		pUltimaPos.szMision = pMsbMision.FindKeyedStr("MIS");
		if(pUltimaPos.szMision.Length == 0)
		{
			return false;
		}
		CMsb pMsbEsc;
		pMsbEsc = pMsbMision.FindKey("ESC");
		if(pMsbEsc==null)
		{
			pUltimaPos.bVisorValido = false;			
		}
		else
		{
			pUltimaPos.szEscenario = pMsbEsc.GetStr();
			if((pMsbEsc = pMsbMision.FindKey("XYZ"))==null)
			{
				pUltimaPos.bVisorValido = false;			
			}
			else
			{
				pMsbEsc.GetVector3(ref pUltimaPos.v3Pos);		
				if ((pMsbEsc = pMsbMision.FindKey("CAMARA"))==null)
				{
					pUltimaPos.bVisorValido = false;			
				}
				else
				{
					pUltimaPos.iCamara = pMsbEsc.GetInt();
					// Once CAMARA is present, ANGULO and ZOOM are optional and default to 0.
					pUltimaPos.fAngulo = pMsbMision.FindKeyedFloat("ANGULO",0.0F);
					pUltimaPos.fZoom = pMsbMision.FindKeyedFloat("ZOOM",0.0F);
					pUltimaPos.bVisorValido = true;
				}
			}
		}
		// The panel line is read whether or not the viewer data is valid, and defaults to 0.
		pUltimaPos.iPrimLineaPan = pMsbMision.FindKeyedInt("LINEA",0);
		return true;
	}
	/// <summary>
	/// Compares the type name against five fixed names. Any other name returns the allied volume,
	/// not the 1.0 starting value.
	/// </summary>
	float GetVolumenPorTipo(string pszTipo, bool bSacarError)
	{
		float fVol;
		fVol = 1.0F;
		if(Base.EqualStringNoCase(pszTipo,"VOL_ALIADOS"))
		{
			fVol = GetVolumenAllied();
		}
		else if(Base.EqualStringNoCase(pszTipo,"VOL_BRIEFING"))
		{
			fVol = GetVolumenBriefing();
		}
		else if(Base.EqualStringNoCase(pszTipo,"VOL_GENERAL"))
		{
			fVol = GetVolumenGeneral();
		}
		else if(Base.EqualStringNoCase(pszTipo,"VOL_EFECTOS"))
		{
			fVol = GetVolumenEfectosJuego();
		}
		else if(Base.EqualStringNoCase(pszTipo,"VOL_MUSICA"))
		{
			fVol = GetVolumenMusicaJuego();
		}
		else
		{
			fVol = GetVolumenAllied();
		}
		return fVol;

	}

	/// <summary>
	/// VOL_GENERAL and VOL_EFECTOS both map to Sfx, and unmatched names map to AlliedSoldier.
	/// GetVolumeName returns VOL_EFECTOS for Sfx, so converting VOL_GENERAL to a type and back
	/// yields VOL_EFECTOS.
	/// </summary>
	public static OriginalGame.VolumeType GetVolumeType(string pszTipo)
	{
		if (Base.EqualStringNoCase(pszTipo, "VOL_ALIADOS"))
		{
			return OriginalGame.VolumeType.AlliedSoldier;
		}
		else if (Base.EqualStringNoCase(pszTipo, "VOL_BRIEFING"))
		{
			return OriginalGame.VolumeType.Briefing;
		}
		else if (Base.EqualStringNoCase(pszTipo, "VOL_GENERAL"))
		{
			return OriginalGame.VolumeType.Sfx;
		}
		else if (Base.EqualStringNoCase(pszTipo, "VOL_EFECTOS"))
		{
			return OriginalGame.VolumeType.Sfx;
		}
		else if (Base.EqualStringNoCase(pszTipo, "VOL_MUSICA"))
		{
			return OriginalGame.VolumeType.Music;
		}
		else
		{
			return OriginalGame.VolumeType.AlliedSoldier;
		}
	}

	/// <summary>
	/// Reverses GetVolumeType for its four types. Any other value gives VOL_UNKNOWN, which
	/// GetVolumeType in turn maps to AlliedSoldier.
	/// </summary>
	public static string GetVolumeName(OriginalGame.VolumeType aType)
	{
		switch (aType)
		{
			case OriginalGame.VolumeType.AlliedSoldier:
				return "VOL_ALIADOS";
			case OriginalGame.VolumeType.Briefing:
				return "VOL_BRIEFING";
			case OriginalGame.VolumeType.Sfx:
				return "VOL_EFECTOS";
			case OriginalGame.VolumeType.Music:
				return "VOL_MUSICA";
			default:
				return "VOL_UNKNOWN";
		}
	}

	/// <summary>
	/// Sets the defaults that parsing falls back on; it also ends the mission list and clears
	/// m_bHayCambios, so a reset alone never triggers a write. m_hasRatedApp, the two language
	/// strings and m_RectFormatoLibre are not assigned here; ParsePreferencias gives the languages
	/// an empty-string fallback.
	/// </summary>
	void BorraVars()
	{
		m_bRollingEnVentana = true;
		m_bInfoVueltaProgramaEnRolling = false;
		m_bEsVersionDemo = false;
		m_bEscritorioFormatoLibre = false;
		m_bMargenesUnlock = false;
		m_bMusicaOnOff = true;
		m_bSoundQuality = true;
		m_bSonidoDesactivado = false;
		// A default level of 2 remains when ZOOMOUT_ATAJOESCENARIOS is missing from the file.
		m_uZoomOutAtajoEscenarios = 2;
		// All five volume defaults come from OriginalGame.DefaultPrefs, with one call per field.
		m_fVolumenMusicaJuego = OriginalGame.DefaultPrefs().m_musicVolume;
		m_fVolumenEfectosJuego = OriginalGame.DefaultPrefs().m_effectsVolume;
		m_fVolumenGeneral = OriginalGame.DefaultPrefs().m_generalVolume;
		m_fVolumenAllied = OriginalGame.DefaultPrefs().m_alliesVolume;
		m_fVolumenBriefing = OriginalGame.DefaultPrefs().m_briefingVolume;
		m_bTooltip = false;
		m_bPintarYUVDescomprimido = true;
		m_bPintarSonidos = true;
		m_iModoVideo = 0;
		m_bCirculosSeleccion = true;
		m_bInvulnerable_Invisible = true;
		m_TipoCpu = CGestorAplicacion.TipoCpu.UNDEF;
		m_bDeveloper = false;
		m_iNumEntradasCache = 50;
		m_iMegaCache = 1250;
		m_bQuiereCache = true;
		m_bPermiteVistasAlemanes = true;
		m_TipoCargaDinamicaEscenarios3D = TTipoCargaDinamica.LOW_MEMORY;
		m_bCargaDinamica = true;
		m_bBichosFijaEscenarios3DEnMem = true;
		m_bGestionDinamicaVolsComp = false;
		m_bGenerarTodosVolsCompCamara = true;
		m_bCargaDinamicaMasksVol = false;
		m_bCamaraVisor = true;
		m_bNoVioletas = false;
		m_bCompresionAnimaciones = true;	
		m_bEliminaMaterialesRedundantes = false;
		m_bAvisaLimiteMascarasSobrepasado = false;
		m_bMensajeMomentaneo = false;
		m_bIniciarEnFullScreen = true;
		m_bEjecucionLimitadaPorEsc = false;
		m_bNoEjecutarSoloPorPintar = false;
		m_iNumRollingDemoInicialALanzar = 0;
		m_iTicksMediaEstGMT = 500;
		m_szExpandGMT = "";
		m_bExpandGMTIni = false;
		
		// The network debug settings go back to all false, with no extra items and the item "-".
		// The detail level goes back to PAW_ALTO with all four effect flags on.
		m_InfoRed.BorraVars();
	    m_InfoQuateno.BorraVars();
		m_ListaUltimasPosPorMision.End();
		m_bHayCambios = false;
		// This is set here because TInfoQuateno.BorraVars does not reset it.
		m_InfoQuateno.bQuitaPintadoBichosAdaptativo = false;
		
    m_scrollSpeed = 0.5f;
    m_viewconeAlpha = 0.5f;
    m_outlineAlpha = 1.0f;
    m_controller = 0;
    m_vibration = false;
    m_saveReminder = false;
    m_subtitles = true;
    m_screenWidth = 0;
    m_screenHeight = 0;
    m_qualtyLevel = 2;
    m_antiAlias = true;
    m_fullscreen = true;
    m_refreshRate = 0;
  }
	void LiberaVars()
	{
		// Re-initialises the mission list. End calls this after saving, and InitFromFile calls it
		// only on its error branch.
		m_ListaUltimasPosPorMision.Init();
	}

	/// <summary>
	/// Returns 1 when nothing usable was loaded, either because LoadMsbDesdeFichero gave null or
	/// because the loaded data had no root block. Returns 0 after a successful parse.
	/// </summary>
	int CargaFicheroPreferencias()
	{
		int iError = 1;
		CInfoCMsb InfoMsb;

    // ApplyUnityOptions runs after parsing on both paths, so it works on the loaded values or on
    // the BorraVars defaults.
    ByteBuffer Buffer = UnitySaveData.Load(PREFERENCES_FILE);
		InfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(Buffer, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
		if(InfoMsb!=null)
		{
			iError = ParsePreferencias(InfoMsb);
		}

		// Apply the options to the original game class.
		OriginalGameOptions.ApplyUnityOptions();

		return iError;
	}

	/// <summary>
	/// Reads each key with the current field as its fallback, so it must run after BorraVars; keys
	/// missing from the file keep their defaults. Returns 0 once a root block exists and 1
	/// otherwise, and the loaded data is released with UnLoadMsb on both paths.
	/// </summary>
	int ParsePreferencias(CInfoCMsb pInfoMsb)
	{
		int iError = 1;
		if(pInfoMsb!=null)
		{
			CMsb pMsb;
			pMsb = pInfoMsb.GetMsb();
			if(pMsb!=null)
			{
				iError = 0;
			}
			else
			{
				// With no root block, the data is released here and no field changes.
				Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
				return iError;
			}
			CMsb pMsbAux;
    // Quateno
			pMsbAux = pMsb.FindKey("QUATENO");
			if(pMsbAux!=null)
			{
				m_InfoQuateno.bEfectosAtmosfericos = pMsbAux.FindKeyedBool("EFECTOS_ATMOSFERICOS",m_InfoQuateno.bEfectosAtmosfericos);
				m_InfoQuateno.bZoomGuai = pMsbAux.FindKeyedBool("ZOOM_GUAI",m_InfoQuateno.bZoomGuai);
				m_InfoQuateno.bCaras3D = pMsbAux.FindKeyedBool("CARAS3D",m_InfoQuateno.bCaras3D);
				m_InfoQuateno.bFrameadoAdaptativo = pMsbAux.FindKeyedBool("FRAMEADO_ADAPTATIVO",m_InfoQuateno.bFrameadoAdaptativo);
				// Unlike SetNivelQuateno, this reads the level and the four effect flags as
				// separate keys, so a file can pair any level with any combination of flags.
				m_InfoQuateno.Nivel =	(TQuateno)pMsbAux.FindKeyedInt("NIVEL",(int)m_InfoQuateno.Nivel);
				m_InfoQuateno.bQuitaPintadoBichosAdaptativo = pMsbAux.FindKeyedBool("QUITA_PINTADO_BICHOS_ADAPTATIVO", m_InfoQuateno.bQuitaPintadoBichosAdaptativo);
			}

	// InfoRed
			CMsb pMsbInfoRed = pMsb.FindKey("INFORED");
			if(pMsbInfoRed!=null)
			{
				CMsb pMsbAux2;
				pMsbAux = pMsbInfoRed.FindKey("VOLCADO");
				if(pMsbAux!=null)
				{
					m_InfoRed.VolcadoInfoDebug.bVolcar = pMsbAux.FindKeyedBool("VOLCADO",m_InfoRed.VolcadoInfoDebug.bVolcar);
					m_InfoRed.VolcadoInfoDebug.bBichosDespiertos = pMsbAux.FindKeyedBool("BICHOS_DESPIERTOS",m_InfoRed.VolcadoInfoDebug.bBichosDespiertos);
					m_InfoRed.VolcadoInfoDebug.bAliadosControlados = pMsbAux.FindKeyedBool("ALIADOS_CONTROLADOS",m_InfoRed.VolcadoInfoDebug.bAliadosControlados);
					m_InfoRed.VolcadoInfoDebug.bResumenBichos = pMsbAux.FindKeyedBool("RESUMEN_BICHOS",m_InfoRed.VolcadoInfoDebug.bResumenBichos);
					m_InfoRed.VolcadoInfoDebug.bTodoEnCargaPartida = pMsbAux.FindKeyedBool("TODO_EN_CARGA_PARTIDA",m_InfoRed.VolcadoInfoDebug.bTodoEnCargaPartida);
					m_InfoRed.VolcadoInfoDebug.bLimitarItemDebug = pMsbAux.FindKeyedBool("LIMITAR_ITEM_DEBUG",m_InfoRed.VolcadoInfoDebug.bLimitarItemDebug);
					m_InfoRed.VolcadoInfoDebug.szItem = pMsbAux.FindKeyedStr("LIMITAR_A_ITEM",m_InfoRed.VolcadoInfoDebug.szItem);
					// The list is replaced only when the key holds at least one entry. An empty or
					// missing list keeps the previous count and array, which after BorraVars are 0
					// and null.
					if((pMsbAux2 = pMsbAux.FindKey("BICHOS_ADICIONALES"))!=null)
					{
						if(pMsbAux2.GetNumIndexed()>0)
						{
							// Count and array are set together here, so uCantBichos equals
							// papszBichos.Length; the loop in Save and GetVIDR_Bicho depend on
							// that.
							m_InfoRed.VolcadoInfoDebug.uCantBichos = (uint)pMsbAux2.GetNumIndexed();
							m_InfoRed.VolcadoInfoDebug.papszBichos = new string[m_InfoRed.VolcadoInfoDebug.uCantBichos];
							for(uint ui=0; ui<m_InfoRed.VolcadoInfoDebug.uCantBichos; ui++)
							{
								string pszBicho = pMsbAux2.GetByIndex((int)ui).GetStr();
								m_InfoRed.VolcadoInfoDebug.papszBichos[ui] = pszBicho;
							}
						}
					}
				}
				pMsbAux2 = pMsbInfoRed.FindKey("DEBUG");
				if(pMsbAux2!=null)
				{
					m_InfoRed.Debug.bProbandoRedEnUnSoloOrdenata = pMsbAux2.FindKeyedBool("PROBANDO_RED_EN_UN_SOLO_ORDENATA",m_InfoRed.Debug.bProbandoRedEnUnSoloOrdenata);
					m_InfoRed.Debug.bUsarComprobacionCRC = pMsbAux2.FindKeyedBool("USAR_COMPROBACION_CRC",m_InfoRed.Debug.bUsarComprobacionCRC);
					m_InfoRed.Debug.bComprobarVersionDatos = pMsbAux2.FindKeyedBool("COMPROBAR_VERSION_DATOS",m_InfoRed.Debug.bComprobarVersionDatos);
				}
				pMsbAux = pMsbInfoRed.FindKey("DEVERDAD");
				// A dump request forces CRC checking on, and then both the dump flag and the
				// single-machine flag are cleared. For example, VOLCADO true in the file leaves
				// CRC on and VOLCADO off in memory, and the next Save writes it as false.
				if(m_InfoRed.VolcadoInfoDebug.bVolcar)
				{
					 m_InfoRed.Debug.bUsarComprobacionCRC = true;
				}
				
				// Para que al final no lo saque en Debug
				m_InfoRed.Debug.bProbandoRedEnUnSoloOrdenata = false;
				m_InfoRed.VolcadoInfoDebug.bVolcar = false;
			}

	//  Sonidos
			pMsbAux = pMsb.FindKey("SONIDOS");
			if(pMsbAux!=null)
			{
				m_bSoundQuality = pMsbAux.FindKeyedBool("QUALITYSOUND",m_bSoundQuality);
				m_bMusicaOnOff = pMsbAux.FindKeyedBool("MUSICAJUEGO",m_bMusicaOnOff);
				m_bSonidoDesactivado = pMsbAux.FindKeyedBool("SONIDODESACTIVADO",m_bSonidoDesactivado);
				// Any volume key missing from SONIDOS keeps its DefaultPrefs value.
				m_fVolumenMusicaJuego = pMsbAux.FindKeyedFloat("VOLMUSICAJUEGO", m_fVolumenMusicaJuego);
				m_fVolumenEfectosJuego = pMsbAux.FindKeyedFloat("VOLEFECTOSJUEGO", m_fVolumenEfectosJuego);
				m_fVolumenGeneral = pMsbAux.FindKeyedFloat("VOLGENERAL",m_fVolumenGeneral);
				m_fVolumenAllied = pMsbAux.FindKeyedFloat("VOLALLIED",m_fVolumenAllied);
				m_fVolumenBriefing = pMsbAux.FindKeyedFloat("VOLBRIEFING",m_fVolumenBriefing);
			}
			// From here on, keys are read from the root block rather than from a named sub-block.
			m_bPintarYUVDescomprimido = pMsb.FindKeyedBool("YUVDESCOMPRIMIDO",m_bPintarYUVDescomprimido);
			m_bTooltip = pMsb.FindKeyedBool("TOOLTIP",m_bTooltip);
			m_bMensajeMomentaneo = pMsb.FindKeyedBool("MENSAJE_MOMENTANEO",m_bMensajeMomentaneo);
			m_bInfoVueltaProgramaEnRolling = pMsb.FindKeyedBool("INFOVUELTAPROGRAMAENROLLING",m_bInfoVueltaProgramaEnRolling);
			m_bPintarSonidos = pMsb.FindKeyedBool("PINTARSONIDOS",m_bPintarSonidos);
			m_bDeveloper = pMsb.FindKeyedBool("ESPECIAL",m_bDeveloper);
			m_iTicksMediaEstGMT = pMsb.FindKeyedInt("TICKS_MEDIAEST_GMT",m_iTicksMediaEstGMT);
			m_bExpandGMTIni = pMsb.FindKeyedBool("EXPAND_GMT_INI",m_bExpandGMTIni);
			m_szExpandGMT = pMsb.FindKeyedStr("EXPAND_GMT",m_szExpandGMT);
			m_bAvisaLimiteMascarasSobrepasado = pMsb.FindKeyedBool("AVISA_LIMITE_MASCARAS_SOBREPASADO",m_bAvisaLimiteMascarasSobrepasado);
			m_bCirculosSeleccion = pMsb.FindKeyedBool("CIRCULOSSELECCION",m_bCirculosSeleccion);
			m_bInvulnerable_Invisible = pMsb.FindKeyedBool("INVULNERABLEINVISIBLE",m_bInvulnerable_Invisible);
			m_bCargaDinamica = pMsb.FindKeyedBool("CARGADINAMICA",m_bCargaDinamica);
			m_TipoCargaDinamicaEscenarios3D = (TTipoCargaDinamica)pMsb.FindKeyedInt("CARGADINAMICA_ESCENARIOS3D",(int)m_TipoCargaDinamicaEscenarios3D);
			m_bBichosFijaEscenarios3DEnMem = pMsb.FindKeyedBool("BICHOS_FIJA_ESCENARIOS3D_ENMEM",m_bBichosFijaEscenarios3DEnMem);
			m_bGestionDinamicaVolsComp = pMsb.FindKeyedBool("GESTION_DINAMICA_VOLSCOMP",m_bGestionDinamicaVolsComp);
			m_bGenerarTodosVolsCompCamara = pMsb.FindKeyedBool("GENERAR_TODOS_VOLSCOMP_CAMARA",m_bGenerarTodosVolsCompCamara);
			m_bCargaDinamicaMasksVol = pMsb.FindKeyedBool("CARGADINAMICA_MASKSVOL",m_bCargaDinamicaMasksVol);
			m_bCamaraVisor = pMsb.FindKeyedBool("CAMARAVISOR",m_bCamaraVisor);
			m_bNoVioletas = pMsb.FindKeyedBool("NOVIOLETAS",m_bNoVioletas);
			m_bQuiereCache = pMsb.FindKeyedBool("CACHE",m_bQuiereCache);
			m_bCompresionAnimaciones = pMsb.FindKeyedBool("COMPRESION_ANIMACIONES",m_bCompresionAnimaciones);	
			m_bEliminaMaterialesRedundantes = pMsb.FindKeyedBool("ELIMINA_MATERIALES_REDUNDANTES",m_bEliminaMaterialesRedundantes);
			m_bPermiteVistasAlemanes = pMsb.FindKeyedBool("PERMITEVISTASALEMANES", m_bPermiteVistasAlemanes);
			m_bMargenesUnlock = pMsb.FindKeyedBool("MARGENES_UNLOCK",m_bMargenesUnlock);
			// A negative stored value wraps when cast to uint; for example, -1 becomes 4294967295.
			m_uZoomOutAtajoEscenarios = (uint)pMsb.FindKeyedInt("ZOOMOUT_ATAJOESCENARIOS",(int)m_uZoomOutAtajoEscenarios);
			m_bIniciarEnFullScreen = pMsb.FindKeyedBool("INICIAR_EN_FULL_SCREEN",m_bIniciarEnFullScreen);
			m_bEjecucionLimitadaPorEsc = pMsb.FindKeyedBool("EJECUCION_LIMITADA_POR_ESC",m_bEjecucionLimitadaPorEsc);
			m_bNoEjecutarSoloPorPintar = pMsb.FindKeyedBool("NO_EJECUTAR_ESC_SOLO_POR_PINTAR",m_bNoEjecutarSoloPorPintar);
			int iTipoCpu;
			// The fallback is the current enum as an integer, so a missing key keeps m_TipoCpu.
			// Values outside 0..4 match no case and also leave it unchanged, and code 3 reads back
			// as UNDEF, matching the default branch in Save.
			iTipoCpu = pMsb.FindKeyedInt("TIPOCPU",(int)m_TipoCpu);
			switch(iTipoCpu)
			{
				case 0:
					m_TipoCpu = CGestorAplicacion.TipoCpu.UNDEF;
					break;
				case 1:
					m_TipoCpu = CGestorAplicacion.TipoCpu.BAJA;
					break;
				case 2:
					m_TipoCpu = CGestorAplicacion.TipoCpu.MEDIA;
					break;
				case 3:
					m_TipoCpu = CGestorAplicacion.TipoCpu.UNDEF;
					break;
				case 4:
					m_TipoCpu = CGestorAplicacion.TipoCpu.ALTA;
					break;
			}
			m_bEsVersionDemo = pMsb.FindKeyedBool("VERSION_DEMO",m_bEsVersionDemo );
			// Unlike its neighbours, this fallback is the constant false, so a file without
			// ROLLING_EN_VENTANA turns off the true default set in BorraVars.
			m_bRollingEnVentana = pMsb.FindKeyedBool("ROLLING_EN_VENTANA",false);
			m_iNumEntradasCache = pMsb.FindKeyedInt("NUMENTRADASCACHE",m_iNumEntradasCache);      
			// Clamped to 0..200, so a stored 350 becomes 200 and -5 becomes 0.
			if(m_iNumEntradasCache<0)
			{
				m_iNumEntradasCache=0;
			}
			if(m_iNumEntradasCache>200)
			{
				m_iNumEntradasCache=200;
			}
			m_iMegaCache = pMsb.FindKeyedInt("MEGACACHE",m_iMegaCache);
			// Only a lower bound applies to the cache size; negative values become 0.
			if(m_iMegaCache<0)
			{
				m_iMegaCache=0;
			}
			int iModoVideo;
			// Applies the same 0..MAXMODOVIDEO-1 clamp as SetModoVideoJuego.
			iModoVideo = pMsb.FindKeyedInt("MODOVIDEO",m_iModoVideo);
			m_iModoVideo = iModoVideo;
			if(m_iModoVideo<0)
			{
				m_iModoVideo=0;
			}
			if(m_iModoVideo>=MAXMODOVIDEO)
			{
				m_iModoVideo=MAXMODOVIDEO-1;
			}

			// Falls back to 0, not to the current value.
			m_iNumRollingDemoInicialALanzar = pMsb.FindKeyedInt("NUM_ROLLING_INICIAL_EN_DEMO",0);

			CMsb pMsbFormatoLibre;
			
			pMsbFormatoLibre = pMsb.FindKey("ESCRITORIO_FORMATO_LIBRE");
			// Accepted only with exactly four indexed values. With any other count the flag keeps
			// its false default and the rectangle is left alone.
			if(pMsbFormatoLibre!=null && pMsbFormatoLibre.GetNumIndexed()==4)
			{
				m_bEscritorioFormatoLibre = true;
				m_RectFormatoLibre.x = pMsbFormatoLibre.GetByIndex(0).GetInt();
				m_RectFormatoLibre.y = pMsbFormatoLibre.GetByIndex(1).GetInt();
				m_RectFormatoLibre.w = pMsbFormatoLibre.GetByIndex(2).GetInt();
				m_RectFormatoLibre.h = pMsbFormatoLibre.GetByIndex(3).GetInt();			

			}
			
			// Acceso.
			m_scrollSpeed = pMsb.FindKeyedFloat("SCROLL_SPEED", m_scrollSpeed);
			m_viewconeAlpha = pMsb.FindKeyedFloat("VIEWCONE_ALPHA", m_viewconeAlpha);
			m_outlineAlpha = pMsb.FindKeyedFloat("OUTLINE_ALPHA", m_outlineAlpha);

			// Accesibilidad.
			m_controller = pMsb.FindKeyedInt("CONTROLLER", m_controller);
			m_vibration = pMsb.FindKeyedBool("VIBRATION", m_vibration);
			m_saveReminder = pMsb.FindKeyedBool("SAVE_REMINDER", m_saveReminder);
			m_subtitles = pMsb.FindKeyedBool("SUBTITLES", m_subtitles);

			// Ajustes.
			m_screenWidth = pMsb.FindKeyedInt("SCREEN_WIDTH", m_screenWidth);
			m_screenHeight = pMsb.FindKeyedInt("SCREEN_HEIGHT", m_screenHeight);
			m_qualtyLevel = pMsb.FindKeyedInt("QUALITY_LEVEL", m_qualtyLevel);
			m_antiAlias = pMsb.FindKeyedBool("ANTI_ALIAS", m_antiAlias);
			m_fullscreen = pMsb.FindKeyedBool("FULLSCREEN", m_fullscreen);
			m_refreshRate = pMsb.FindKeyedInt("REFRESH_RATE", m_refreshRate);
			m_hasRatedApp = pMsb.FindKeyedBool("HAS_RATED_APP", m_hasRatedApp);
			// Both language strings fall back to empty text, not to their current values.
			m_textLanguage = pMsb.FindKeyedStr("TEXT_LANGUAGE", "");
			m_audioLanguage = pMsb.FindKeyedStr("AUDIO_LANGUAGE", "");

	// Atajos de cada mision.
			TUltimaPosMision pUltimaPos;
			// pMsbFormatoLibre is reused here to hold the mission list block.
			pMsbFormatoLibre = pMsb.FindKey("ULTIMAS_POS_POR_MISION");
			if(pMsbFormatoLibre!=null)
			{
				CMsb pMsbMision;
				for(int i = 0; i<pMsbFormatoLibre.GetNumIndexed();i++)
				{
					pUltimaPos = new TUltimaPosMision();
					pMsbMision = pMsbFormatoLibre.GetByIndex(i);
					// Entries whose MIS name is empty are dropped; the rest are inserted into the
					// list that BorraVars emptied. Duplicate names in the file give duplicate
					// entries, and GetUltimasPosMision finds only one of them.
					if(LeerUltimaPosMision(pMsbMision, pUltimaPos))
					{
						m_ListaUltimasPosPorMision.Inserta(pUltimaPos);
					}
					else
					{
						pUltimaPos = null;
					}
				}
			}

			// Liberamos la memoria.
			Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
			// No es necesario borrarlo del fichero, al guardar se reescribe.
		}
		return iError;
	}



  // New options -------------------------------------------------------------
  /*
  * Gets the value of the specific field.
  *
  * @return float value
  */
  public float GetScrollSpeed()
  {
    return m_scrollSpeed;
  }

  /// <summary>
  /// None of the setters in this section calls SetHayCambio, so these options reach the file only
  /// when Save runs for another reason or is called directly.
  /// </summary>
  public void SetScrollSpeed(float aSpeed)
  {
    m_scrollSpeed = aSpeed;
  }

  public float GetViewconeAlpha()
  {
    return m_viewconeAlpha;
  }

  public void SetViewconeAlpha(float anAlpha)
  {
    m_viewconeAlpha = anAlpha;
  }

  public float GetOutlineAlpha()
  {
    return m_outlineAlpha;
  }

  public void SetOutlineAlpha(float anAlpha)
  {
    m_outlineAlpha = anAlpha;
  }

  /*
  * Gets the value of the specific field.
  *
  * @return int value
  */
  public int GetController()
  {
    return m_controller;
  }

  public void SetController(int aController)
  {
    m_controller = aController;
  }

  public bool GetVibration()
  {
    return m_vibration;
  }

  public void SetVibration(bool aSetting)
  {
    m_vibration = aSetting;
  }

  public bool GetSaveReminder()
  {
    return m_saveReminder;
  }

  public void SetSaveReminder(bool aSetting)
  {
    m_saveReminder = aSetting;
  }

  public bool GetSubtitles()
  {
    return m_subtitles;
  }

  public void SetSubtitles(bool aSetting)
  {
    m_subtitles = aSetting;
  }

	/*
	* Gets the value of the specific field.
	*
  * Does not apply the screen resolution.
	*
	* @return int value
	*/
	public int GetScreenWidth()
	{
    return m_screenWidth;
  }

  public void SetScreenWidth(int aWidth)
  {
    m_screenWidth = aWidth;
  }

	/* 
  * Gets the value of the specific field.
	*
  * Does not apply the screen resolution.
  *
	* @return int value
	*/
  public int GetScreenHeight()
  {
    return m_screenHeight;
  }

  public void SetScreenHeight(int aHeight)
  {
    m_screenHeight = aHeight;
  }

  /* 
  * Gets the value of the specific field.
  *
  * @return int value
  */
  public int GetQualityLevel()
  {
    return m_qualtyLevel;
  }

  public void SetQualityLevel(int aLevel)
  {
    m_qualtyLevel = aLevel;
  }

  /* 
  * Gets the value of the specific field.
  *
  * @return bool value
  */
  public bool GetAntiAlias()
  {
    return m_antiAlias;
  }
  /// <summary>
  /// Unlike the other new-option setters, this one also calls
  /// OriginalGameOptions.ApplyFullScreenAntiAlias right after storing the value.
  /// </summary>
  public void SetAntiAlias(bool aSetting)
  {
    m_antiAlias = aSetting;
    OriginalGameOptions.ApplyFullScreenAntiAlias();
  }

  /* 
  * Gets the value of the specific field.
  *
  * @return bool value
  */
  public bool GetFullscreen()
  {
    return m_fullscreen;
  }

  public void SetFullscreen(bool aSetting)
  {
    m_fullscreen = aSetting;
  }

  /* 
  * Gets the value of the specific field.
  *
  * Does not apply the screen resolution.
  *
  * @return int value
  */
  public int GetRefreshRate()
  {
    return m_refreshRate;
  }

  public void SetRefreshRate(int aRate)
  {
    m_refreshRate = aRate;
  }

  /* 
  * Gets the value of the specific field.
  * 
  * @return string value
  */
  public string GetTextLanguage()
  {
    return m_textLanguage;
  }

  public void SetTextLanguage(string aSetting)
  {
    m_textLanguage = aSetting;
  }

  /* 
  * Gets the value of the specific field.
  * 
  * @return string value
  */
  public string GetAudioLanguage()
  {
    return m_audioLanguage;
  }

  public void SetAudioLanguage(string aSetting)
  {
    m_audioLanguage = aSetting;
  }

  /* 
  * Gets the value of the specific field.
  * 
  * @return bool value
  */
  public bool GetHasRatedApp()
  {
    return m_hasRatedApp;
  }

  public void SetHasRatedApp(bool aSetting)
  {
    m_hasRatedApp = aSetting;
  }
  /// <summary>
  /// One row per detail level, indexed by (int)TQuateno, in the order 0, 1, 2. SetNivelQuateno
  /// relies on there being exactly three rows.
  /// </summary>
  public static _InfoQuateno[] st_aInfoQuateno = new _InfoQuateno[]
	{ new _InfoQuateno(Base.STR2FLI('P','B','A','J'),false,false,false,false)
	, new _InfoQuateno(Base.STR2FLI('P','M','E','D'),false,false,true,false)
	, new _InfoQuateno(Base.STR2FLI('P','A','L','T'),true,true,true,false)
  };

	/// <summary>
	/// Set to true by InitFromFile and cleared by End; End does nothing while it is false.
	/// </summary>
	bool m_bOk;
	bool m_bQuiereCache;
	bool m_bPintarYUVDescomprimido;
	bool m_bTooltip;
	bool m_bPintarSonidos; 
	bool m_bCirculosSeleccion;
	bool m_bInvulnerable_Invisible;
	bool m_bCargaDinamica;
	TTipoCargaDinamica m_TipoCargaDinamicaEscenarios3D;
	bool m_bBichosFijaEscenarios3DEnMem;
	bool	m_bGestionDinamicaVolsComp;
	bool m_bGenerarTodosVolsCompCamara;
	bool	m_bCargaDinamicaMasksVol; 
	bool	m_bCamaraVisor; 
	bool	m_bNoVioletas;
	bool	m_bPermiteVistasAlemanes;
	bool	m_bMusicaOnOff;
	bool m_bSoundQuality;
	bool m_bSonidoDesactivado;
	float	m_fVolumenMusicaJuego;
	float	m_fVolumenEfectosJuego;
	float	m_fVolumenGeneral;
  float m_fVolumenAllied;
  float m_fVolumenBriefing;
  bool	m_bCompresionAnimaciones; 
	bool	m_bEliminaMaterialesRedundantes; 
	/// <summary>
	/// Clamped to 0..200 when read from the file.
	/// </summary>
	int				m_iNumEntradasCache;
	int				m_iMegaCache;
	uint			m_uZoomOutAtajoEscenarios;
	bool			m_bEscritorioFormatoLibre;
	/// <summary>
	/// Meaningful only while m_bEscritorioFormatoLibre is true.
	/// </summary>
	TRect			m_RectFormatoLibre;
	CGestorAplicacion.TipoCpu m_TipoCpu;
	/// <summary>
	/// Kept within 0..MAXMODOVIDEO-1 by its setter and by the parser.
	/// </summary>
	int				m_iModoVideo;
	bool			m_bDeveloper;
	bool			m_bMargenesUnlock;
	bool			m_bAvisaLimiteMascarasSobrepasado;
	/// <summary>
	/// Set by SetHayCambio and cleared by Save and BorraVars; End and GrabarSiEsNecesario write
	/// only while it is set.
	/// </summary>
	bool			m_bHayCambios;
	bool			m_bEsVersionDemo;
	bool			m_bRollingEnVentana;
	bool			m_bInfoVueltaProgramaEnRolling;
	bool			m_bMensajeMomentaneo;
	bool			m_bIniciarEnFullScreen;
	bool			m_bEjecucionLimitadaPorEsc;
	bool			m_bNoEjecutarSoloPorPintar;
	int				m_iNumRollingDemoInicialALanzar;
	int				m_iTicksMediaEstGMT;
	string			m_szExpandGMT;
	bool			m_bExpandGMTIni;
	
	/// <summary>
	/// Every GetUltimasPosMision call shares this iterator, with Set and End bracketing each scan.
	/// </summary>
	CLinkedListPtrIterator<TUltimaPosMision> m_TUltimaPosMision_Iter = new CLinkedListPtrIterator<TUltimaPosMision>();
	
	TInfoQuateno m_InfoQuateno = new TInfoQuateno();
	TInfoRed m_InfoRed = new TInfoRed();
	/// <summary>
	/// The setters in this class look a mission up before inserting, so they add at most one entry
	/// per name; only a file with repeated names can create duplicates.
	/// </summary>
	CLinkedListPtr<TUltimaPosMision> m_ListaUltimasPosPorMision = new CLinkedListPtr<TUltimaPosMision>();

  // New options.
  private float m_scrollSpeed;
  private float m_viewconeAlpha;
  private float m_outlineAlpha;

  private int m_controller;
  private bool m_vibration;
  private bool m_saveReminder;
  private bool m_subtitles;

  private int m_screenWidth;
  private int m_screenHeight;
  private int m_qualtyLevel;
  private bool m_antiAlias;
  private bool m_fullscreen;
  private int m_refreshRate;
  private string m_textLanguage;
  private string m_audioLanguage;
  private bool m_hasRatedApp;

  // Nested classes
  public class TInfoRed
  {
    /// <summary>
    /// papszBichos and uCantBichos describe the same list and must change together.
    /// </summary>
    public class _VolcadoInfoDebug
    {
      public bool bVolcar;
      public bool bBichosDespiertos;
      public bool	bAliadosControlados;
      public bool	bLimitarItemDebug;
      public bool	bResumenBichos;
      public bool bCRCInfoDebug;
      public bool	bTodoEnCargaPartida;
      public string[]	papszBichos;
      public uint		uCantBichos;
      public string szItem;
      /// <summary>
      /// GetVIDR_VolcarCadaNTicks reports false while this is zero, and BorraVars sets it to zero.
      /// </summary>
      public uint	uCadaCuantosTicksTodo;
    }
    public class _Debug 
    {
      public bool bUsarComprobacionCRC;
      public bool bComprobarVersionDatos;
      public bool	bProbandoRedEnUnSoloOrdenata;
    }
    public _VolcadoInfoDebug VolcadoInfoDebug = new _VolcadoInfoDebug();
    public _Debug Debug = new _Debug();

    /// <summary>
    /// Starts from the same cleared state that CPreferencias.BorraVars restores through this
    /// method.
    /// </summary>
    public TInfoRed()
    {
       BorraVars();
    }
    public void Dispose()
    {
      VolcadoInfoDebug.papszBichos = null;
    }
    public void BorraVars()
    {
      Debug.bProbandoRedEnUnSoloOrdenata = false;
      Debug.bUsarComprobacionCRC = false;
      Debug.bComprobarVersionDatos = false;

      VolcadoInfoDebug.bVolcar = false;
      VolcadoInfoDebug.bBichosDespiertos = false;
      VolcadoInfoDebug.bAliadosControlados = false;
      VolcadoInfoDebug.bLimitarItemDebug = false;
      VolcadoInfoDebug.bResumenBichos = false;
      VolcadoInfoDebug.bTodoEnCargaPartida = false;
      VolcadoInfoDebug.papszBichos = null;
      VolcadoInfoDebug.uCantBichos = 0;
      VolcadoInfoDebug.uCadaCuantosTicksTodo = 0;
      // The item filter defaults to "-" rather than to empty text.
      VolcadoInfoDebug.szItem = "-";
    }

  }
  public class TInfoQuateno
  {
    public bool bEfectosAtmosfericos;
    public bool bZoomGuai;
    public bool bCaras3D;
    public bool bFrameadoAdaptativo;
    public TQuateno Nivel;
	public bool bQuitaPintadoBichosAdaptativo;
    /// <summary>
    /// Selects PAW_ALTO with all four effect flags on. No row of st_aInfoQuateno matches this
    /// combination, since none of them sets bFrameadoAdaptativo.
    /// </summary>
    public void BorraVars()
    {
      bEfectosAtmosfericos = true;
      bZoomGuai = true;
      bCaras3D = true;
      bFrameadoAdaptativo = true;

      Nivel = TQuateno.PAW_ALTO;
    }
  }

  /// <summary>
  /// Fixed effect settings for one detail level, used as a row of st_aInfoQuateno.
  /// </summary>
  public class _InfoQuateno
  {
    /// <summary>
    /// Packed by Base.STR2FLI from the four characters given in each table row.
    /// </summary>
    public uint uFli;
    public bool bEfectosAtmosfericos;
    public bool bZoomGuai;
    public bool bCaras3D;
    public bool bFrameadoAdaptativo;
    /// <summary>
    /// The flag arguments follow the order bEfectosAtmosfericos, bZoomGuai, bCaras3D,
    /// bFrameadoAdaptativo, and the st_aInfoQuateno rows rely on that order.
    /// </summary>
    public _InfoQuateno(uint aF, bool aEf, bool aZ, bool aC, bool aFr)
    {
      uFli = aF;
      bEfectosAtmosfericos = aEf;
      bZoomGuai = aZ;
      bCaras3D = aC;
      bFrameadoAdaptativo = aFr;
    }
  }
  /// <summary>
  /// bVisorValido tells whether szEscenario, v3Pos, iCamara, fAngulo and fZoom hold real viewer
  /// data; szMision and iPrimLineaPan are meaningful either way.
  /// </summary>
  class TUltimaPosMision
  {
    public string szMision;
    public string szEscenario;
    public TVector3 v3Pos;
    public int iCamara;
    public float fAngulo;
    public float fZoom;
    public int iPrimLineaPan;
    public bool bVisorValido;
  }
}
