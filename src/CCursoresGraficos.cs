/// <summary>
/// Keeps a static table of cursor definitions, each a list of named frames with a per-frame tick
/// count, and turns those names into bitmaps from a graphics resource library. Init loads the
/// library file chosen by GetNombreGRLCursores and resolves every frame's bitmap once. After that,
/// the getters read each entry's current frame, and RunAnimacion advances that frame one tick per
/// call. Lookups index the table by the cursor's integer value, so an entry's position has to equal
/// its enum value. Because the table is static, all instances share the resolved bitmaps and
/// animation positions.
/// </summary>
public class CCursoresGraficos
{
		/// <summary>
		/// Leaves the object not ready: nothing is loaded, and IsOk reports false until Init
		/// succeeds.
		/// </summary>
		public CCursoresGraficos()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Returns 0 on success and 1 when the library cannot be initialised. On failure the library
	/// reference is dropped and m_bOk stays false, so a later End does nothing.
	/// </summary>
	public int Init()
	{
		int iError = 0;

		// A new library object is created on every call, so calling Init again replaces the
		// previous reference.
		m_pResourceLibraryCursores = new CGraphicsResourceLibrary();

		// A nonzero result from the library's own Init counts as failure. The library is then
		// discarded so that no bitmap lookups are made against it.
		if ((m_pResourceLibraryCursores == null) ||
			m_pResourceLibraryCursores.Init(GetNombreGRLCursores()) != 0)
		{
			iError = 1;
			m_pResourceLibraryCursores = null;
		}

		if (iError == 0)
		{
			int iContCursor;

			// Walks entries 0 to LAST-1. The trailing LAST sentinel entry, which has no frames, is
			// left out by this bound.
			for (iContCursor = 0; iContCursor < (int)CursorGrafico.Val.LAST; iContCursor++)
			{
				CInfoCursorGrafico pCursorActual = m_TablaCursoresGraficos[iContCursor];
				CInfoFrame[] paTablaFrames = pCursorActual.m_paTablaInfoFrames;
				// Entries such as MIRILLA and NMIRILLA carry a null frame array and only have a
				// viewer bitmap, hence this check.
				if (paTablaFrames != null)
				{
					// Stops at the first frame whose name is null or empty, so frames after such a
					// gap keep a null m_pBitMap. Frames that repeat a name, such as the second
					// Vista2 in InfoCursorOjoAct, are separate objects and each get their own
					// lookup.
					for (int i = 0; i < paTablaFrames.Length && !string.IsNullOrEmpty(paTablaFrames[i].m_szBitmap); i++)
					{
						// The bitmap is stored on the static frame object itself, so it is shared
						// by every CCursoresGraficos instance.
						paTablaFrames[i].m_pBitMap = m_pResourceLibraryCursores.GetBitmapByName(paTablaFrames[i].m_szBitmap);
					}
				}
				// Only entries given a viewer bitmap name get m_pBitmapEnVisor set. For all others
				// it stays null, and GetBitmapCursorEnVisor returns null.
				if (!string.IsNullOrEmpty(pCursorActual.m_pszBitmapEnVisor))
				{
					pCursorActual.m_pBitmapEnVisor = m_pResourceLibraryCursores.GetBitmapByName(pCursorActual.m_pszBitmapEnVisor);
				}
			}
		}

		// m_bOk becomes true only when the library loaded; the resolution loop above has by then
		// gone over all entries.
		if (iError == 0)
		{
			m_bOk = true;
		}

		return iError;
	}

	/// <summary>
	/// Only acts after a successful Init. It drops the library reference and clears m_bOk, but
	/// leaves in place the bitmaps already written into the static frames and m_pBitmapEnVisor
	/// fields.
	/// </summary>
	public void End()
	{
		if (IsOk())
		{
			if (m_pResourceLibraryCursores != null)
			{
				m_pResourceLibraryCursores = null;
			}
			m_bOk = false;
		}
	}

	/// <summary>
	/// Returns the bitmap of the cursor's current frame, as set by the last InitAnimacion and
	/// RunAnimacion calls. It falls back to the current frame of fixed entry 75 when the value is
	/// out of range or the entry has no frame array. When the current frame has an empty name, it
	/// returns null without using the fallback.
	/// </summary>
	public CBitmap GetBitmapCursor(CursorGrafico.Val TipoCursor)
	{
		CBitmap pResult = null;
		// bError tells two null results apart. True means the cursor could not be resolved and the
		// fallback applies; false means the frame names no bitmap.
		bool bError = true; // Por defecto indica que hay error.
		
		// Negative values, and LAST or beyond, skip straight to the fallback.
		if ((int)TipoCursor >= 0 &&
			(int)TipoCursor < (int)CursorGrafico.Val.LAST)
		{
			// When the entry is flagged m_bVioleta and the GetNoVioletas preference is set, the
			// SENSIBLE entry's frames and frame position are used instead. SENSIBLE is itself
			// flagged, so it maps onto itself.
			if (m_TablaCursoresGraficos[(int)TipoCursor].m_bVioleta &&
				Globals.g_pPreferencias.GetNoVioletas())
			{
				TipoCursor = CursorGrafico.Val.SENSIBLE;
			}

			CInfoFrame[] pCaInfoFrames = m_TablaCursoresGraficos[(int)TipoCursor].m_paTablaInfoFrames;
			if (pCaInfoFrames != null)
			{
				// m_pInfoFrameActual is an index into this array. RunAnimacion keeps it between 0
				// and Length-1, and InitAnimacion resets it to 0.
				int iFrameActual = m_TablaCursoresGraficos[(int)TipoCursor].m_pInfoFrameActual;
				CCursoresGraficos.CInfoFrame pCuando = pCaInfoFrames[iFrameActual];
				if (pCuando != null)
				{
					pResult = pCuando.m_pBitMap;
					// A frame that has a name but whose bitmap is still null (Init not run, or the
					// lookup returned null) keeps bError true and so falls back. A frame with no
					// name yields null.
					bError = !string.IsNullOrEmpty(pCuando.m_szBitmap);
				}
			}
		}

		// Example: MIRILLA has no frame array, so pResult stays null with bError true, and the
		// bitmap comes from entry 75.
		if ((pResult == null) && bError)
		{
			// Coloca el cursor por defecto.
			int iDefecto = 75;

			// The fallback reads entry 75's own current frame, so the fallback image follows that
			// entry's animation state.
			CInfoFrame pCuando = m_TablaCursoresGraficos[iDefecto].m_paTablaInfoFrames[m_TablaCursoresGraficos[iDefecto].m_pInfoFrameActual];
			if (pCuando != null)
			{
				pResult = pCuando.m_pBitMap;
			}
		}

		return pResult;
	}

	/// <summary>
	/// Name counterpart of GetBitmapCursor; it reads only names, so it gives the same answers
	/// before Init. Entries without a frame array return their viewer bitmap name, so MIRILLA
	/// yields "CONTORNOLUPA" rather than the fallback. An empty name, or a value out of range,
	/// falls back to the current frame name of entry 75.
	/// </summary>
	public string GetBitmapName(CursorGrafico.Val TipoCursor)
	{
		if ((int)TipoCursor >= 0 &&
			(int)TipoCursor < (int)CursorGrafico.Val.LAST)
		{
			string pszResult = null; // por defecto el bitmap no esta definido

			// Same m_bVioleta substitution as GetBitmapCursor, so the name reported matches the
			// bitmap that call would pick.
			if (m_TablaCursoresGraficos[(int)TipoCursor].m_bVioleta &&
				Globals.g_pPreferencias.GetNoVioletas())
			{
				TipoCursor = CursorGrafico.Val.SENSIBLE;
			}

			CInfoFrame[] pCaInfoFrames = m_TablaCursoresGraficos[(int)TipoCursor].m_paTablaInfoFrames;
			if (pCaInfoFrames != null)
			{
				int iFrameActual = m_TablaCursoresGraficos[(int)TipoCursor].m_pInfoFrameActual;
				CInfoFrame pCuando = pCaInfoFrames[iFrameActual];
				if (pCuando != null)
				{
					pszResult = pCuando.m_szBitmap;
				}
			}
			else
			{
				// Reached only for entries with a null frame array; for those, the viewer bitmap
				// name stands in for a frame name.
				pszResult = m_TablaCursoresGraficos[(int)TipoCursor].m_pszBitmapEnVisor;
			}

			// Unlike GetBitmapCursor, an empty frame name here falls back to entry 75 instead of
			// giving null.
			if (!string.IsNullOrEmpty(pszResult) ) // si la entrada esta definida devuelve la entrada
			{
				return pszResult;
			}
		}

		// Coloca el cursor por defecto.
		int iDefecto = 75;
		// Reached both for out-of-range values and for in-range entries whose name came out empty.
		CInfoFrame pCuando_ = m_TablaCursoresGraficos[iDefecto].m_paTablaInfoFrames[m_TablaCursoresGraficos[iDefecto].m_pInfoFrameActual];
		if (pCuando_ != null)
		{
			return pCuando_.m_szBitmap;
		}
		return null;
	}
	/// <summary>
	/// Returns the bitmap that Init resolved from m_pszBitmapEnVisor: null before Init and for
	/// entries without a viewer name. There is no range check, so the value must be a valid table
	/// index or the array access throws.
	/// </summary>
	public CBitmap GetBitmapCursorEnVisor(CursorGrafico.Val TipoCursor)
	{
		return m_TablaCursoresGraficos[(int)TipoCursor].m_pBitmapEnVisor;
	}

	/// <summary>
	/// Restarts the entry's animation at frame 0 with no ticks counted; values out of range are
	/// ignored.
	/// </summary>
	public void InitAnimacion(CursorGrafico.Val TipoCursor)
	{
		if ((int)TipoCursor >= 0 &&
			(int)TipoCursor < (int)CursorGrafico.Val.LAST)
		{
			m_TablaCursoresGraficos[(int)TipoCursor].m_pInfoFrameActual = 0; // Esto lo ponemos siempre a 0 para que siempre empieze desde la posicion 0.
			m_TablaCursoresGraficos[(int)TipoCursor].m_iTimerFrameActual = 0;
		}
	}
	/// <summary>
	/// Advances the entry's animation by one tick and returns true only when the frame index moved,
	/// so a caller can redraw only then. Each frame stays for m_iTimer calls. With timer 2, the
	/// first call leaves the tick count at 1, and the second reaches 2, moves to the next frame and
	/// returns true. After the last frame the index wraps to 0.
	/// </summary>
	public bool RunAnimacion(CursorGrafico.Val TipoCursor)
	{
		bool bResult = false;

		if ((int)TipoCursor >= 0 &&
			(int)TipoCursor < (int)CursorGrafico.Val.LAST)
		{
			int iEntradaTablaAnimacion = (int)TipoCursor;

			if (m_TablaCursoresGraficos[iEntradaTablaAnimacion].m_bVioleta &&
				Globals.g_pPreferencias.GetNoVioletas())
			{
				TipoCursor = CursorGrafico.Val.SENSIBLE;
			}

			CInfoCursorGrafico pCursorActual = m_TablaCursoresGraficos[iEntradaTablaAnimacion];
			// The frame index before this tick is saved so that the return value can report
			// whether it changed.
			int estadoCursorActual = pCursorActual.m_pInfoFrameActual; // nos guardamos por si luego cambiamos el estado y hay que notificar que hay un cambio

			if (null != pCursorActual.m_paTablaInfoFrames)
			{
				// Entries with no frame array never count ticks, so RunAnimacion always returns
				// false for them.
				pCursorActual.m_iTimerFrameActual++;

				// si tiene la aniacion comleta cambiar a la siguiente
				if (pCursorActual.m_iTimerFrameActual >= pCursorActual.m_paTablaInfoFrames[estadoCursorActual].m_iTimer)
				{
					pCursorActual.m_pInfoFrameActual++;
					pCursorActual.m_iTimerFrameActual = 0;

					// si estoy en el ultimo frame entonces me vuelvo al principio
					if (pCursorActual.m_pInfoFrameActual >= pCursorActual.m_paTablaInfoFrames.Length)
					{
						pCursorActual.m_pInfoFrameActual = 0;
					}
				}
			}
			bResult = estadoCursorActual != pCursorActual.m_pInfoFrameActual;
		}

		return bResult;
	}

	/// <summary>
	/// Returns the effect set on the entry. Only MIRILLA (TE_LUPA_FRANCOTIRADOR) and NMIRILLA
	/// (TE_LUPA_FRANCOTIRADOR_ROJA) set one; every other entry gives TE_NINGUNO. There is no range
	/// check and no m_bVioleta substitution.
	/// </summary>
	public TTipoEfecto GetTipoEfecto(CursorGrafico.Val TipoCursor)
	{
		return m_TablaCursoresGraficos[(int)TipoCursor].m_TipoEfecto;
	}

	/// <summary>
	/// True only for the MIRILLA and NMIRILLA entries. Indexed without a range check, like
	/// GetTipoEfecto.
	/// </summary>
	public bool GetOcultarCursorMundo(CursorGrafico.Val TipoCursor)
	{
		return m_TablaCursoresGraficos[(int)TipoCursor].m_bOcultarCursorMundo;
	}

	/// <summary>
	/// True between a successful Init and the next End.
	/// </summary>
	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Picks the console-interface cursor library when the application manager reports that
	/// interface, and the standard file otherwise. Init passes this name to the library, so the
	/// choice is made once per Init.
	/// </summary>
	public static string GetNombreGRLCursores()
	{
		return Globals.g_pGestorAplicacion.UsaInterfazConsolas() ? "DATA\\INTERFAZ\\CURSORESCONSOLA.GRL" : "DATA\\INTERFAZ\\CURSORES.GRL";
	}

	/// <summary>
	/// Set only by a successful Init and cleared by End.
	/// </summary>
	private bool m_bOk;
	/// <summary>
	/// Public reference to the loaded library; it is null before Init, after a failed Init and
	/// after End.
	/// </summary>
	public CGraphicsResourceLibrary m_pResourceLibraryCursores;

	/// <summary>
	/// Each CInfoFrame names a bitmap in the library and the number of RunAnimacion calls it stays
	/// current (1 when omitted). This single frame has timer 3, so it ticks three calls, wraps from
	/// index 1 back to 0 and never reports a change.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorDefecto =
   {
    new CInfoFrame("Flecha",3)
   };
	private static readonly CInfoFrame[] InfoCursorEnganche =
	{
	 new CInfoFrame("Enganche",3)
	};
	/// <summary>
	/// Single frame. The BRIEFING entry that uses it is flagged m_bVioleta, so with GetNoVioletas
	/// set, the SENSIBLE frames show instead.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorBriefing =
	{
	 new CInfoFrame("Briefing",1)
	};
	/// <summary>
	/// Sixteen frames at 2 ticks each, so one full loop takes 32 RunAnimacion calls, with a change
	/// reported on every second call.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorInterrogacion =
	{
	 new CInfoFrame("Interr1",2), new CInfoFrame("Interr2",2), new CInfoFrame("Interr3",2), new CInfoFrame("Interr4",2), new CInfoFrame("Interr5",2), new CInfoFrame("Interr6",2), 
	 new CInfoFrame("Interr7",2), new CInfoFrame("Interr8",2), new CInfoFrame("Interr9",2), new CInfoFrame("Interr10",2), new CInfoFrame("Interr11",2), new CInfoFrame("Interr12",2), 
	 new CInfoFrame("Interr13",2), new CInfoFrame("Interr14",2), new CInfoFrame("Interr15",2), new CInfoFrame("Interr16",2), 
	};
	/// <summary>
	/// Timer left at the default of 1. InfoCursorDefecto names the same bitmap through its own
	/// frame object, which has timer 3.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorFlecha =
	{
	 new CInfoFrame("Flecha")
	};
	private static readonly CInfoFrame[] InfoCursorPistola =
	{
	 new CInfoFrame("Pistola"),
	};
	private static readonly CInfoFrame[] InfoCursorNPistola =
	{
	 new CInfoFrame("NPistola")
	};
	private static readonly CInfoFrame[] InfoCursorCuchillo =
	{
	 new CInfoFrame("Cuchillo1")
	};
	/// <summary>
	/// Five frames at 2 ticks make a 10-call loop. Its first bitmap, Cuchillo1, is also the still
	/// frame of InfoCursorCuchillo; the two frame objects are resolved separately.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorCuchilloAct =
	{
	 new CInfoFrame("Cuchillo1",2), new CInfoFrame("Cuchillo2",2), new CInfoFrame("Cuchillo3",2), new CInfoFrame("Cuchillo4",2), new CInfoFrame("Cuchillo5",2)
	};
	private static readonly CInfoFrame[] InfoCursorNLanzarCuchillo =
	{
	 new CInfoFrame("NLCuchi")
	};
	private static readonly CInfoFrame[] InfoCursorLanzarCuchillo =
	{
	 new CInfoFrame("LCuchi")
	};
	/// <summary>
	/// Six frames at 3 ticks give an 18-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorLanzarCuchilloAct =
	{
	 new CInfoFrame("LCuchiA0",3), new CInfoFrame("LCuchiA1",3), new CInfoFrame("LCuchiA2",3), new CInfoFrame("LCuchiA3",3), new CInfoFrame("LCuchiA4",3), new CInfoFrame("LCuchiA5",3)
	};

	/// <summary>
	/// The CURDEBUG entry using this frame is flagged m_bVioleta, as is the KILLER entry below.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorDebug =
{
		new CInfoFrame("Debug")
	};

	/// <summary>
	/// Public, so other classes can read these frames directly. The array reference is readonly,
	/// but Init still writes m_pBitMap into each element. Five frames at 2 ticks make a 10-call
	/// loop.
	/// </summary>
	public static readonly CInfoFrame[] InfoCursorUsar =
	{
		new CInfoFrame("Usar1",2), new CInfoFrame("Usar2",2), new CInfoFrame("Usar3",2), new CInfoFrame("Usar4",2), new CInfoFrame("Usar5",2)
		};


	/// <summary>
	/// Seven frames at 2 ticks: a change every second call, with a 14-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorConducir =
   {
	new CInfoFrame("Conduc1",2), new CInfoFrame("Conduc2",2), new CInfoFrame("Conduc3",2), new CInfoFrame("Conduc4",2), new CInfoFrame("Conduc5",2), new CInfoFrame("Conduc6",2), new CInfoFrame("Conduc7",2)
   };
	/// <summary>
	/// No timers given, so each of the 16 frames lasts one call and RunAnimacion returns true on
	/// every call.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSeleccionAli =
	{
	 new CInfoFrame("Select1"), new CInfoFrame("Select2"), new CInfoFrame("Select3"), new CInfoFrame("Select4"), new CInfoFrame("Select5"), new CInfoFrame("Select6"), new CInfoFrame("Select7"), new CInfoFrame("Select8"), 
	 new CInfoFrame("Select9"), new CInfoFrame("Select10"), new CInfoFrame("Select11"), new CInfoFrame("Select12"), new CInfoFrame("Select13"), new CInfoFrame("Select14"), new CInfoFrame("Select15"), new CInfoFrame("Select16"), 
	};
	private static readonly CInfoFrame[] InfoCursorCoger =
	{
	 new CInfoFrame("Coger0")
	};
	private static readonly CInfoFrame[] InfoCursorDesCoger =
	{
	 new CInfoFrame("CogerDes")
	};
	/// <summary>
	/// Ten one-call frames ending on Coger0, the bitmap of the single-frame InfoCursorCoger. The
	/// loop shows that image before restarting at Coger1.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorCogerAct =
	{
	 new CInfoFrame("Coger1"), new CInfoFrame("Coger2"), new CInfoFrame("Coger3"), new CInfoFrame("Coger4"), new CInfoFrame("Coger5"), new CInfoFrame("Coger6"), new CInfoFrame("Coger7"), new CInfoFrame("Coger8"), 
	 new CInfoFrame("Coger9"), new CInfoFrame("Coger0"), 
	};
	private static readonly CInfoFrame[] InfoCursorNCabeEnInv =
	{
	 new CInfoFrame("NCabeEnInv")
	};

	private static readonly CInfoFrame[] InfoCursorCamara =
	{
	 new CInfoFrame("Camara")
	};
	/// <summary>
	/// Eighteen one-call frames, so the image changes on every RunAnimacion call.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorCamaraAct =
	{
	 new CInfoFrame("Camara1"), new CInfoFrame("Camara2"), new CInfoFrame("Camara3"), new CInfoFrame("Camara4"), new CInfoFrame("Camara5"), new CInfoFrame("Camara6"), new CInfoFrame("Camara7"), new CInfoFrame("Camara8"), 
	 new CInfoFrame("Camara9"), new CInfoFrame("Camara10"), new CInfoFrame("Camara11"), new CInfoFrame("Camara12"), new CInfoFrame("Camara13"), new CInfoFrame("Camara14"), new CInfoFrame("Camara15"), new CInfoFrame("Camara16"), 
	 new CInfoFrame("Camara17"), new CInfoFrame("Camara18"), 
	};
	/// <summary>
	/// Runs Vista0 up to Vista3 and back through Vista2 and Vista1 as separate entries, so the loop
	/// bounces without repeating its end frames. Six frames at 3 ticks make 18 calls.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorOjoAct =
	{
	 new CInfoFrame("Vista0",3), new CInfoFrame("Vista1",3), new CInfoFrame("Vista2",3), new CInfoFrame("Vista3",3), new CInfoFrame("Vista2",3), new CInfoFrame("Vista1",3)
	};
	/// <summary>
	/// Still image using Vista2, a bitmap that InfoCursorOjoAct also shows mid-loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorOjo =
	{
	 new CInfoFrame("Vista2")
	};
	private static readonly CInfoFrame[] InfoCursorPtoMira =
	{
	 new CInfoFrame("PtoMira")
	};
	private static readonly CInfoFrame[] InfoCursorNPtoMira =
	{
	 new CInfoFrame("nPtoMira")
	};

	private static readonly CInfoFrame[] InfoCursorKiller =
	{
	 new CInfoFrame("Killer")
	};


	/// <summary>
	/// Four frames at 3 ticks make a 12-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorEscalar =
	{
	 new CInfoFrame("Escalar0",3), new CInfoFrame("Escalar1",3), new CInfoFrame("Escalar2",3), new CInfoFrame("Escalar3",3)
	};
	/// <summary>
	/// Nine frames at 3 ticks make a 27-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorNadar =
	{
	 new CInfoFrame("Nadar0",3), new CInfoFrame("Nadar1",3), new CInfoFrame("Nadar2",3), new CInfoFrame("Nadar3",3), new CInfoFrame("Nadar4",3), new CInfoFrame("Nadar5",3), new CInfoFrame("Nadar6",3), new CInfoFrame("Nadar7",3), 
	 new CInfoFrame("Nadar8",3)
	};
	/// <summary>
	/// Single frame reusing Distrae7, the last bitmap of InfoCursorDistraerEspia.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorNDistraerEspia =
	{
	 new CInfoFrame("Distrae7",1)
	};
	/// <summary>
	/// Eight frames at 2 ticks make 16 calls, ending on Distrae7, which NDISTRAER_ESPIA also shows.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorDistraerEspia =
	{
	 new CInfoFrame("Distrae0",2), new CInfoFrame("Distrae1",2), new CInfoFrame("Distrae2",2), new CInfoFrame("Distrae3",2), new CInfoFrame("Distrae4",2), new CInfoFrame("Distrae5",2), new CInfoFrame("Distrae6",2), 
	 new CInfoFrame("Distrae7",2)
	};
	/// <summary>
	/// Eight frames at 2 ticks make a 16-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorDistraerNatacha =
	{
	 new CInfoFrame("DistN0",2), new CInfoFrame("DistN1",2), new CInfoFrame("DistN2",2), new CInfoFrame("DistN3",2), new CInfoFrame("DistN4",2), new CInfoFrame("DistN5",2), new CInfoFrame("DistN6",2), new CInfoFrame("DistN7",2)
	};
	private static readonly CInfoFrame[] InfoCursorNDistraerNatacha =
	{
	 new CInfoFrame("NDistN")
	};
	/// <summary>
	/// Ten frames with the default timer: a new image on every call.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSaltarV =
	{
	 new CInfoFrame("SaltarV0"), new CInfoFrame("SaltarV1"), new CInfoFrame("SaltarV2"), new CInfoFrame("SaltarV3"), new CInfoFrame("SaltarV4"), new CInfoFrame("SaltarV5"), new CInfoFrame("SaltarV6"), new CInfoFrame("SaltarV7"), 
	 new CInfoFrame("SaltarV8"), new CInfoFrame("SaltarV9"), 
	};
	/// <summary>
	/// Public like InfoCursorUsar. Seven frames at 2 ticks make a 14-call loop.
	/// </summary>
	public static readonly CInfoFrame[] InfoCursorExaminar =
	{
		new CInfoFrame("Exam1",2), new CInfoFrame("Exam2",2), new CInfoFrame("Exam3",2), new CInfoFrame("Exam4",2), new CInfoFrame("Exam5",2), new CInfoFrame("Exam6",2), new CInfoFrame("Exam7",2)
	};
	public static readonly CInfoFrame[] InfoCursorNExaminar =
	{
		new CInfoFrame("NExam")
	};

	private static readonly CInfoFrame[] InfoCursorECaja =
	{
	 new CInfoFrame("ECaja")
	};
	private static readonly CInfoFrame[] InfoCursorEMuerto =
	{
	 new CInfoFrame("EMuerto")
	};
	private static readonly CInfoFrame[] InfoCursorEAgujero =
	{
	 new CInfoFrame("EAgujero")
	};
	
	/// <summary>
	/// Public. Eight frames at 2 ticks make a 16-call loop.
	/// </summary>
	public static readonly CInfoFrame[] InfoCursorIntercambiar =
	{
	 new CInfoFrame("Interc0",2), new CInfoFrame("Interc1",2), new CInfoFrame("Interc2",2), new CInfoFrame("Interc3",2), new CInfoFrame("Interc4",2), new CInfoFrame("Interc5",2), new CInfoFrame("Interc6",2), new CInfoFrame("Interc7",2)
	};
	/// <summary>
	/// Single frame with timer 2. The extra tick only delays the wrap from index 1 back to 0, so
	/// the bitmap never changes.
	/// </summary>
	public static readonly CInfoFrame[] InfoCursorUsarEnInventario =
	{
		new CInfoFrame("UsarInv",2)
	};
	public static readonly CInfoFrame[] InfoCursorNUsarEnInventario =
	{
		new CInfoFrame("NUsarInv",2)
	};

	private static readonly CInfoFrame[] InfoCursorNDejarBotella =
	{
	 new CInfoFrame("NDBote")
	};


	private static readonly CInfoFrame[] InfoCursorDejarBotella =
	{
	 new CInfoFrame("DBote")
	};


	private static readonly CInfoFrame[] InfoCursorNDejarBotellaNarco =
	{
	 new CInfoFrame("NDBoteN")
	};


	private static readonly CInfoFrame[] InfoCursorDejarBotellaNarco =
	{
	 new CInfoFrame("DBoteN")
	};


	private static readonly CInfoFrame[] InfoCursorNReparar =
	{
	 new CInfoFrame("NReparar")
	};


	/// <summary>
	/// Five frames at 2 ticks make a 10-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorReparar =
	{
	 new CInfoFrame("Reparar0",2), new CInfoFrame("Reparar1",2), new CInfoFrame("Reparar2",2), new CInfoFrame("Reparar3",2), new CInfoFrame("Reparar4",2)
	};


	/// <summary>
	/// Five frames at 3 ticks make a 15-call loop; InfoCursorTreparPoste below has the same shape.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorPasarCable =
	{
	 new CInfoFrame("Cable0",3), new CInfoFrame("Cable1",3), new CInfoFrame("Cable2",3), new CInfoFrame("Cable3",3), new CInfoFrame("Cable4",3)
	};
	private static readonly CInfoFrame[] InfoCursorTreparPoste =
	{
	 new CInfoFrame("Poste0",3), new CInfoFrame("Poste1",3), new CInfoFrame("Poste2",3), new CInfoFrame("Poste3",3), new CInfoFrame("Poste4",3)
	};
	/// <summary>
	/// Six frames at 2 ticks make a 12-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorDetector =
	{
	 new CInfoFrame("Detector1",2), new CInfoFrame("Detector2",2), new CInfoFrame("Detector3",2), new CInfoFrame("Detector4",2), new CInfoFrame("Detector5",2), new CInfoFrame("Detector6",2)
	};
	private static readonly CInfoFrame[] InfoCursorGranada =
	{
	 new CInfoFrame("Granada")
	};
	private static readonly CInfoFrame[] InfoCursorNGranada =
	{
	 new CInfoFrame("NGranada")
	};
	/// <summary>
	/// Five frames at 2 ticks make a 10-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorGranadaPorTransfer =
	{
	 new CInfoFrame("LanzaGr0",2), new CInfoFrame("LanzaGr1",2), new CInfoFrame("LanzaGr2",2), new CInfoFrame("LanzaGr3",2), new CInfoFrame("LanzaGr4",2)
	};
	/// <summary>
	/// Three frames at 3 ticks make a 9-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorNAsomar =
   {
	 new CInfoFrame("NAsomar1",3), new CInfoFrame("NAsomar2",3), new CInfoFrame("NAsomar3",3)
   };
	/// <summary>
	/// Same three-frame, 9-call shape as InfoCursorNAsomar, but each entry keeps its own frame
	/// index.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorAsomar =
	{
	 new CInfoFrame("Asomar1",3), new CInfoFrame("Asomar2",3), new CInfoFrame("Asomar3",3)
	};
	
	private static readonly CInfoFrame[] InfoCursorNApuntarVentana =
	{
	 new CInfoFrame("NApVen")
	};
	private static readonly CInfoFrame[] InfoCursorApuntarVentana =
	{
	 new CInfoFrame("ApVen")
	};
	/// <summary>
	/// Twelve frames running Puerta1 up to Puerta7 and back down to Puerta2, so wrapping to Puerta1
	/// continues the swing. At 2 ticks each, a loop takes 24 calls.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorPuerta =
	{
	 new CInfoFrame("Puerta1",2), new CInfoFrame("Puerta2",2), new CInfoFrame("Puerta3",2), new CInfoFrame("Puerta4",2), new CInfoFrame("Puerta5",2), new CInfoFrame("Puerta6",2), 
	 new CInfoFrame("Puerta7",2), new CInfoFrame("Puerta6",2), new CInfoFrame("Puerta5",2), new CInfoFrame("Puerta4",2), new CInfoFrame("Puerta3",2), new CInfoFrame("Puerta2",2), 
	};
	private static readonly CInfoFrame[] InfoCursorPuertaCerr =
	{
	 new CInfoFrame("PuertaC")
	};
	/// <summary>
	/// Six frames at 3 ticks make 18 calls; InfoCursorNAgujero and InfoCursorPaso below use the
	/// same timing.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorAgujero =
	{
	 new CInfoFrame("Agujero0",3), new CInfoFrame("Agujero1",3), new CInfoFrame("Agujero2",3), new CInfoFrame("Agujero3",3), new CInfoFrame("Agujero4",3), new CInfoFrame("Agujero5",3)
	};
	private static readonly CInfoFrame[] InfoCursorNAgujero =
	{
	 new CInfoFrame("NAgujero0",3), new CInfoFrame("NAgujero1",3), new CInfoFrame("NAgujero2",3), new CInfoFrame("NAgujero3",3), new CInfoFrame("NAgujero4",3), new CInfoFrame("NAgujero5",3)
	};
	private static readonly CInfoFrame[] InfoCursorPaso =
	{
	 new CInfoFrame("Paso0",3), new CInfoFrame("Paso1",3), new CInfoFrame("Paso2",3), new CInfoFrame("Paso3",3), new CInfoFrame("Paso4",3), new CInfoFrame("Paso5",3)
	};
	/// <summary>
	/// Sixteen 2-tick frames make a 32-call loop. CondVA3 and CondVA6 each fill three consecutive
	/// frames, so those images hold for 6 calls.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorCondAgua =
	{
	 new CInfoFrame("CondVA0",2), new CInfoFrame("CondVA1",2), new CInfoFrame("CondVA2",2), new CInfoFrame("CondVA3",2), new CInfoFrame("CondVA3",2), new CInfoFrame("CondVA3",2), 
	 new CInfoFrame("CondVA2",2), new CInfoFrame("CondVA1",2), new CInfoFrame("CondVA0",2), new CInfoFrame("CondVA4",2), new CInfoFrame("CondVA5",2), new CInfoFrame("CondVA6",2), 
	 new CInfoFrame("CondVA6",2), new CInfoFrame("CondVA6",2), new CInfoFrame("CondVA5",2), new CInfoFrame("CondVA4",2), 
	};
	/// <summary>
	/// Seventeen one-call frames. VehicT7 fills four consecutive frames and holds for 4 calls;
	/// VehicT0 appears only as the last frame before the wrap back to VehicT1.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorUsarVehicT =
	{
	 new CInfoFrame("VehicT1"), new CInfoFrame("VehicT2"), new CInfoFrame("VehicT3"), new CInfoFrame("VehicT4"), new CInfoFrame("VehicT5"), new CInfoFrame("VehicT6"), new CInfoFrame("VehicT7"), new CInfoFrame("VehicT7"), 
	 new CInfoFrame("VehicT7"), new CInfoFrame("VehicT7"), new CInfoFrame("VehicT6"), new CInfoFrame("VehicT5"), new CInfoFrame("VehicT4"), new CInfoFrame("VehicT3"), new CInfoFrame("VehicT2"), new CInfoFrame("VehicT1"), 
	 new CInfoFrame("VehicT0"), 
	};
	/// <summary>
	/// Fourteen one-call frames. VehicuA6 fills two consecutive frames, and VehicuA0 is both last
	/// and first, so it shows for two calls across the wrap.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorUsarVehicA =
	{
		 new CInfoFrame("VehicuA0"), new CInfoFrame("VehicuA1"), new CInfoFrame("VehicuA2"), new CInfoFrame("VehicuA3"), new CInfoFrame("VehicuA4"), new CInfoFrame("VehicuA5"), new CInfoFrame("VehicuA6"), new CInfoFrame("VehicuA6"), 
		 new CInfoFrame("VehicuA5"), new CInfoFrame("VehicuA4"), new CInfoFrame("VehicuA3"), new CInfoFrame("VehicuA2"), new CInfoFrame("VehicuA1"), new CInfoFrame("VehicuA0"), 
	};
	private static readonly CInfoFrame[] InfoCursorNUsarVehicA =
	{
	 new CInfoFrame("NVehicuA")
	};
	/// <summary>
	/// Same fourteen-frame bounce as InfoCursorUsarVehicA, with Vehicai0 shown for two calls across
	/// the wrap.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorUsarVehicAire =
	{
	 new CInfoFrame("Vehicai0"), new CInfoFrame("Vehicai1"), new CInfoFrame("Vehicai2"), new CInfoFrame("Vehicai3"), new CInfoFrame("Vehicai4"), new CInfoFrame("Vehicai5"), new CInfoFrame("Vehicai6"), new CInfoFrame("Vehicai6"), 
	 new CInfoFrame("Vehicai5"), new CInfoFrame("Vehicai4"), new CInfoFrame("Vehicai3"), new CInfoFrame("Vehicai2"), new CInfoFrame("Vehicai1"), new CInfoFrame("Vehicai0"), 
	};
	private static readonly CInfoFrame[] InfoCursorNUsarVehicAire =
	{
	 new CInfoFrame("NVehicai")
	};
	/// <summary>
	/// Five frames at 3 ticks make a 15-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorUsarEscala =
	{
	 new CInfoFrame("UEscala0",3), new CInfoFrame("UEscala1",3), new CInfoFrame("UEscala2",3), new CInfoFrame("UEscala3",3), new CInfoFrame("UEscala4",3)
	};
	/// <summary>
	/// These repeat the bitmaps of InfoCursorApuntarVentana and InfoCursorNApuntarVentana in
	/// separate arrays, so the APVEN and APUNVEN entries never share frame objects.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorApVen =
	{
	 new CInfoFrame("ApVen")
	};
	private static readonly CInfoFrame[] InfoCursorNApVen =
	{
	 new CInfoFrame("NApVen")
	};
	/// <summary>
	/// Five frames at 3 ticks make a 15-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSaltarVentana =
	{
	 new CInfoFrame("SaltVen1",3), new CInfoFrame("SaltVen2",3), new CInfoFrame("SaltVen3",3), new CInfoFrame("SaltVen4",3), new CInfoFrame("SaltVen5",3)
	};
	/// <summary>
	/// Six frames at 2 ticks make a 12-call loop. Besides the SENSIBLE cursor, GetBitmapCursor and
	/// GetBitmapName show these frames for every m_bVioleta entry when GetNoVioletas is set.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSensible =
	{
	 new CInfoFrame("Sensi1",2), new CInfoFrame("Sensi2",2), new CInfoFrame("Sensi3",2), new CInfoFrame("Sensi4",2), new CInfoFrame("Sensi5",2), new CInfoFrame("Sensi6",2)
	};

	/// <summary>
	/// Seven frames at 2 ticks make a 14-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorBotiquin =
	{
	 new CInfoFrame("Curar0",2), new CInfoFrame("Curar1",2), new CInfoFrame("Curar2",2), new CInfoFrame("Curar3",2), new CInfoFrame("Curar4",2), new CInfoFrame("Curar5",2), new CInfoFrame("Curar6",2)
	};
	private static readonly CInfoFrame[] InfoCursorNBotiquin =
	{
	 new CInfoFrame("NCurar")
	};
	/// <summary>
	/// Six frames bouncing Cizalla0 up to Cizalla3 and back to Cizalla1, at 3 ticks each: 18 calls.
	/// InfoCursorConTenazas has the same shape.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorTenazas =
	{
	 new CInfoFrame("Cizalla0",3), new CInfoFrame("Cizalla1",3), new CInfoFrame("Cizalla2",3), new CInfoFrame("Cizalla3",3), new CInfoFrame("Cizalla2",3), new CInfoFrame("Cizalla1",3)
	};
	private static readonly CInfoFrame[] InfoCursorNTenazas =
	{
	 new CInfoFrame("NCizalla")
	};

	private static readonly CInfoFrame[] InfoCursorConTenazas =
	{
	 new CInfoFrame("ConTena0",3), new CInfoFrame("ConTena1",3), new CInfoFrame("ConTena2",3), new CInfoFrame("ConTena3",3), new CInfoFrame("ConTena2",3), new CInfoFrame("ConTena1",3)
	};
	/// <summary>
	/// Five one-call frames; InfoCursorConSoplete below loops four.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSoplete =
	{
	 new CInfoFrame("Soplete0"), new CInfoFrame("Soplete1"), new CInfoFrame("Soplete2"), new CInfoFrame("Soplete3"), new CInfoFrame("Soplete4"), 
	};
	private static readonly CInfoFrame[] InfoCursorNSoplete =
	{
	 new CInfoFrame("SopleteN")
	};
	private static readonly CInfoFrame[] InfoCursorConSoplete =
	{
	 new CInfoFrame("ConSop0"), new CInfoFrame("ConSop1"), new CInfoFrame("ConSop2"), new CInfoFrame("ConSop3"), 
	};

	/// <summary>
	/// Still images: SIGUEME uses Sigueme1 and NSIGUEME uses Sigueme2, as QUEDATE and NQUEDATE do
	/// with Quedate1 and Quedate2.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSigueme =
	{
	 new CInfoFrame("Sigueme1")
	};
	private static readonly CInfoFrame[] InfoCursorNSigueme =
	{
	 new CInfoFrame("Sigueme2")
	};
	private static readonly CInfoFrame[] InfoCursorQuedate =
	{
	 new CInfoFrame("Quedate1")
	};
	private static readonly CInfoFrame[] InfoCursorNQuedate =
	{
	 new CInfoFrame("Quedate2")
	};
	private static readonly CInfoFrame[] InfoCursorBazooka =
	{
	 new CInfoFrame("Bazoka")
	};
	private static readonly CInfoFrame[] InfoCursorNBazooka =
	{
	 new CInfoFrame("NBazoka")
	};
	private static readonly CInfoFrame[] InfoCursorPrismaticos =
	{
	 new CInfoFrame("Prismat1")
	};
	private static readonly CInfoFrame[] InfoCursorNPrismaticos =
	{
	 new CInfoFrame("Prismat2")
	};
	/// <summary>
	/// Five frames at 3 ticks make a 15-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorTirarse =
   {
	 new CInfoFrame("Tirarse0",3), new CInfoFrame("Tirarse1",3), new CInfoFrame("Tirarse2",3), new CInfoFrame("Tirarse3",3), new CInfoFrame("Tirarse4",3)
   };
	private static readonly CInfoFrame[] InfoCursorBombaAct =
	{
	 new CInfoFrame("Bomba")
	};
	private static readonly CInfoFrame[] InfoCursorNBombaAct =
	{
	 new CInfoFrame("NBomba")
	};
	private static readonly CInfoFrame[] InfoCursorBombaTiempo =
	{
	 new CInfoFrame("BombaT")
	};
	private static readonly CInfoFrame[] InfoCursorNBombaTiempo =
	{
	 new CInfoFrame("NBombaT")
	};
	private static readonly CInfoFrame[] InfoCursorMina =
	{
	 new CInfoFrame("Mina")
	};
	private static readonly CInfoFrame[] InfoCursorNMina =
	{
	 new CInfoFrame("NMina")
	};
	private static readonly CInfoFrame[] InfoCursorMinaContraCarro =
	{
	 new CInfoFrame("MinaContraCarro")
	};
	private static readonly CInfoFrame[] InfoCursorNMinaContraCarro =
	{
	 new CInfoFrame("NMinaContraCarro")
	};
	private static readonly CInfoFrame[] InfoCursorGanzua =
	{
	 new CInfoFrame("Ganzua")
	};
	private static readonly CInfoFrame[] InfoCursorNGanzua =
	{
	 new CInfoFrame("NGanzua")
	};
	/// <summary>
	/// Ten 2-tick frames running Llave1 up to Llave6 and back to Llave2, a 20-call bounce.
	/// InfoCursorConLlave has the same shape.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorLlave =
	{
	 new CInfoFrame("Llave1",2), new CInfoFrame("Llave2",2), new CInfoFrame("Llave3",2), new CInfoFrame("Llave4",2), new CInfoFrame("Llave5",2), new CInfoFrame("Llave6",2), new CInfoFrame("Llave5",2), new CInfoFrame("Llave4",2), 
	 new CInfoFrame("Llave3",2), new CInfoFrame("Llave2",2), 
	};
	private static readonly CInfoFrame[] InfoCursorConLlave =
	{
	new CInfoFrame("ConLlav1",2), new CInfoFrame("ConLlav2",2), new CInfoFrame("ConLlav3",2), new CInfoFrame("ConLlav4",2), new CInfoFrame("ConLlav5",2), new CInfoFrame("ConLlav6",2), new CInfoFrame("ConLlav5",2), new CInfoFrame("ConLlav4",2), 
	new CInfoFrame("ConLlav3",2), new CInfoFrame("ConLlav2",2), 
	};
	private static readonly CInfoFrame[] InfoCursorNLlave =
	{
	 new CInfoFrame("NLlave")
	};
	/// <summary>
	/// An explicit timer of 1 is the same as the default used by single frames elsewhere.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorRomperCuello =
	{
		 new CInfoFrame("RomperCuello", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNRomperCuello =
	{
		 new CInfoFrame("NRomperCuello", 1)
	};
	/// <summary>
	/// Seven frames at 2 ticks make a 14-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorJeringuilla =
	{
	 new CInfoFrame("JerinEsp0",2), new CInfoFrame("JerinEsp1",2), new CInfoFrame("JerinEsp2",2), new CInfoFrame("JerinEsp3",2), new CInfoFrame("JerinEsp4",2), new CInfoFrame("JerinEsp5",2), new CInfoFrame("JerinEsp6",2)
	};
	private static readonly CInfoFrame[] InfoCursorNJeringuilla =
	{
	 new CInfoFrame("NJerinEsp")
	};
	private static readonly CInfoFrame[] InfoCursorArriba =
	{
	 new CInfoFrame("Arriba")
	};
	private static readonly CInfoFrame[] InfoCursorAbajo =
	{
	 new CInfoFrame("Abajo")
	};
	/// <summary>
	/// Five frames at 2 ticks make a 10-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorDesactivar =
	{
	 new CInfoFrame("Desact0",2), new CInfoFrame("Desact1",2), new CInfoFrame("Desact2",2), new CInfoFrame("Desact3",2), new CInfoFrame("Desact4",2)
	};
	/// <summary>
	/// Six frames at 2 ticks make a 12-call loop; InfoCursorNEsconderse has the same length.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorEsconderse =
	{
	 new CInfoFrame("Esconde0",2), new CInfoFrame("Esconde1",2), new CInfoFrame("Esconde2",2), new CInfoFrame("Esconde3",2), new CInfoFrame("Esconde4",2), new CInfoFrame("Esconde5",2)
	};
	private static readonly CInfoFrame[] InfoCursorNEsconderse =
	{
	 new CInfoFrame("NEsconde0",2), new CInfoFrame("NEsconde1",2), new CInfoFrame("NEsconde2",2), new CInfoFrame("NEsconde3",2), new CInfoFrame("NEsconde4",2), new CInfoFrame("NEsconde5",2)
	};
	/// <summary>
	/// Five frames at 3 ticks make a 15-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSalirEscondite =
	{
	 new CInfoFrame("SalEsc0",3), new CInfoFrame("SalEsc1",3), new CInfoFrame("SalEsc2",3), new CInfoFrame("SalEsc3",3), new CInfoFrame("SalEsc4",3)
	};
	private static readonly CInfoFrame[] InfoCursorEnterrarse =
	{
	 new CInfoFrame("Enterrarse")
	};
	private static readonly CInfoFrame[] InfoCursorNEnterrarse =
	{
	 new CInfoFrame("NEnterrarse")
	};
	private static readonly CInfoFrame[] InfoCursorAtontar =
	{
	 new CInfoFrame("Atontar")
	};
	private static readonly CInfoFrame[] InfoCursorNAtontar =
	{
	 new CInfoFrame("NAtontar")
	};
	private static readonly CInfoFrame[] InfoCursorGolpearPared =
	{
	 new CInfoFrame("GolpearPared", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNGolpearPared =
	{
	 new CInfoFrame("NGolpearPared", 1)
	};
	private static readonly CInfoFrame[] InfoCursorAbrirPuertaInterior =
	{
	 new CInfoFrame("AbrirPuertaInterior", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNAbrirPuertaInterior =
	{
	 new CInfoFrame("NAbrirPuertaInterior", 1)
	};
	private static readonly CInfoFrame[] InfoCursorCerrarPuertaInterior =
	{
	 new CInfoFrame("CerrarPuertaInterior", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNCerrarPuertaInterior =
	{
	 new CInfoFrame("NCerrarPuertaInterior", 1)
	};
	private static readonly CInfoFrame[] InfoCursorMolotov =
	{
	 new CInfoFrame("Molotov", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNMolotov =
	{
	 new CInfoFrame("NMolotov", 1)
	};
	/// <summary>
	/// Six frames at 2 ticks make a 12-call loop. The first bitmap is TMolotov without a number.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorTMolotov =
	{
	 new CInfoFrame("TMolotov",2), 
	 new CInfoFrame("TMolotov1",2), 
	 new CInfoFrame("TMolotov2",2), 
	 new CInfoFrame("TMolotov3",2), 
	 new CInfoFrame("TMolotov4",2), 
	 new CInfoFrame("TMolotov5",2), 
	};
	/// <summary>
	/// Four frames at 3 ticks make a 12-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorPegarseABicho =
	{
	 new CInfoFrame("PegarseABicho0",3), 
	 new CInfoFrame("PegarseABicho1",3), 
	 new CInfoFrame("PegarseABicho2",3), 
	 new CInfoFrame("PegarseABicho3",3), 
	};
	private static readonly CInfoFrame[] InfoCursorNPegarseABicho =
	{
	 new CInfoFrame("NPegarseABicho")
	};
	private static readonly CInfoFrame[] InfoCursorEmpujar =
	{
	 new CInfoFrame("Empujar")
	};
	private static readonly CInfoFrame[] InfoCursorNEmpujar =
	{
	 new CInfoFrame("NEmpujar")
	};
	/// <summary>
	/// ComidaPerro gives timer 1 explicitly and NComidaPerro uses the default; both behave the
	/// same.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorComidaPerro =
	{
		 new CInfoFrame("ComidaPerro", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNComidaPerro =
	{
		 new CInfoFrame("NComidaPerro")
	};
	private static readonly CInfoFrame[] InfoCursorComidaPerroNarco =
	{
		 new CInfoFrame("CPerroNar")
	};
	private static readonly CInfoFrame[] InfoCursorNComidaPerroNarco =
	{
		 new CInfoFrame("NCPerroNar")
	};
	private static readonly CInfoFrame[] InfoCursorComidaPeces =
	{
		 new CInfoFrame("ComidaPeces", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNComidaPeces =
	{
		 new CInfoFrame("NComidaPeces", 1)
	};
	private static readonly CInfoFrame[] InfoCursorArpon =
	{
		 new CInfoFrame("Arpon", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNArpon =
	{
		 new CInfoFrame("NArpon", 1)
	};
	private static readonly CInfoFrame[] InfoCursorLanzarTabaco =
	{
		 new CInfoFrame("LanzarTabaco", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNLanzarTabaco =
	{
		 new CInfoFrame("NLanzarTabaco", 1)
	};
	private static readonly CInfoFrame[] InfoCursorMetralleta =
	{
		 new CInfoFrame("Metralleta", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNMetralleta =
	{
		 new CInfoFrame("NMetralleta", 1)
	};
	private static readonly CInfoFrame[] InfoCursorDejarEscala =
	{
		 new CInfoFrame("EscalaEnrollable", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNDejarEscala =
	{
		 new CInfoFrame("NEscalaEnrollable", 1)
	};
	private static readonly CInfoFrame[] InfoCursorAmordazar =
	{
		 new CInfoFrame("Amordazar", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNAmordazar =
	{
		 new CInfoFrame("NAmordazar", 1)
	};
	private static readonly CInfoFrame[] InfoCursorRifleCorto =
	{
		 new CInfoFrame("RifleCorto", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNRifleCorto =
	{
		 new CInfoFrame("NRifleCorto", 1)
	};
	private static readonly CInfoFrame[] InfoCursorCepo =
	{
		 new CInfoFrame("Cepo", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNCepo =
	{
		 new CInfoFrame("NCepo", 1)
	};
	/// <summary>
	/// Eight frames bouncing Foso0 up to Foso4 and back to Foso1, at 2 ticks each: 16 calls.
	/// InfoCursorNPala mirrors it with the N names.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorPala =
	{
	 new CInfoFrame("Foso0",2), 
	 new CInfoFrame("Foso1",2), 
	 new CInfoFrame("Foso2",2), 
	 new CInfoFrame("Foso3",2), 
	 new CInfoFrame("Foso4",2), 
	 new CInfoFrame("Foso3",2), 
	 new CInfoFrame("Foso2",2), 
	 new CInfoFrame("Foso1",2), 
	};
	private static readonly CInfoFrame[] InfoCursorNPala =
	{
	 new CInfoFrame("NFoso0",2), 
	 new CInfoFrame("NFoso1",2), 
	 new CInfoFrame("NFoso2",2), 
	 new CInfoFrame("NFoso3",2), 
	 new CInfoFrame("NFoso4",2), 
	 new CInfoFrame("NFoso3",2), 
	 new CInfoFrame("NFoso2",2), 
	 new CInfoFrame("NFoso1",2), 
	};
	/// <summary>
	/// Five frames at 3 ticks make a 15-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorSalirFachada =
	{
	 new CInfoFrame("SalirFachada1", 3), 
	 new CInfoFrame("SalirFachada2", 3), 
	 new CInfoFrame("SalirFachada3", 3), 
	 new CInfoFrame("SalirFachada4", 3), 
	 new CInfoFrame("SalirFachada5", 3), 
	};
	private static readonly CInfoFrame[] InfoCursorAutotransfer =
	{
		 new CInfoFrame("Autotransfer", 1)
	};
	private static readonly CInfoFrame[] InfoCursorTrampaCable1 =
	{
	 new CInfoFrame("CableT1")
	};
	/// <summary>
	/// Eleven frames at 2 ticks make a 22-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorTrampaCable2 =
	{
	 new CInfoFrame("CableT21",2), 
	 new CInfoFrame("CableT22",2), 
	 new CInfoFrame("CableT23",2), 
	 new CInfoFrame("CableT24",2), 
	 new CInfoFrame("CableT25",2), 
	 new CInfoFrame("CableT26",2), 
	 new CInfoFrame("CableT27",2), 
	 new CInfoFrame("CableT28",2), 
	 new CInfoFrame("CableT29",2), 
	 new CInfoFrame("CableT210",2), 
	 new CInfoFrame("CableT211",2), 
	};
	private static readonly CInfoFrame[] InfoCursorNTrampaCable =
	{
	 new CInfoFrame("NCableT")
	};
	/// <summary>
	/// Four frames at 3 ticks going BombaTrampa, BombaTrampa1, BombaTrampa2, BombaTrampa1, so a
	/// loop takes 12 calls.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorBombaTrampa =
	{
	 new CInfoFrame("BombaTrampa",3), 
	 new CInfoFrame("BombaTrampa1",3), 
	 new CInfoFrame("BombaTrampa2",3), 
	 new CInfoFrame("BombaTrampa1",3), 
	};
	private static readonly CInfoFrame[] InfoCursorEspiaMirar =
	{
		 new CInfoFrame("EspiaMirar", 1)
	};
	private static readonly CInfoFrame[] InfoCursorEspiaVeAPunto =
	{
		 new CInfoFrame("EspiaVeAPunto", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNEspiaVeAPunto =
	{
	 new CInfoFrame("NEspiaVeAPunto")
	};
	private static readonly CInfoFrame[] InfoCursorPuntoMiraGeneral =
	{
		 new CInfoFrame("PtoMGen")
	};
	private static readonly CInfoFrame[] InfoCursorNPuntoMiraGeneral =
	{
		 new CInfoFrame("NPtoMGen")
	};
	private static readonly CInfoFrame[] InfoCursorInterrogar =
	{
		 new CInfoFrame("Interrogar", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNInterrogar =
	{
		 new CInfoFrame("NInterrogar", 1)
	};
	private static readonly CInfoFrame[] InfoCursorTirachinas =
	{
		 new CInfoFrame("Tirachinas", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNTirachinas =
	{
		 new CInfoFrame("NTirachinas", 1)
	};
	private static readonly CInfoFrame[] InfoCursorMuneco =
	{
		 new CInfoFrame("Muneco", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNMuneco =
	{
		 new CInfoFrame("NMuneco", 1)
	};
	private static readonly CInfoFrame[] InfoCursorSenuelo =
	{
		 new CInfoFrame("Senuelo", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNSenuelo =
	{
		 new CInfoFrame("NSenuelo", 1)
	};
	/// <summary>
	/// Seven frames at 2 ticks make a 14-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorRobar =
	{
	 new CInfoFrame("Robar0",2), new CInfoFrame("Robar1",2), new CInfoFrame("Robar2",2), new CInfoFrame("Robar3",2), new CInfoFrame("Robar4",2), new CInfoFrame("Robar5",2), new CInfoFrame("Robar6",2), 
	};
	private static readonly CInfoFrame[] InfoCursorEscape =
	{
		 new CInfoFrame("Escape", 1)
	};
	/// <summary>
	/// Inter1 is both the first and the last frame, so across the wrap it stays for 4 calls in a
	/// row. The full loop is 7 frames at 2 ticks, or 14 calls.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorInteractuar =
	{
	 new CInfoFrame("Inter1",2), new CInfoFrame("Inter2",2), new CInfoFrame("Inter3",2), new CInfoFrame("Inter4",2), new CInfoFrame("Inter3",2), new CInfoFrame("Inter2",2), new CInfoFrame("Inter1",2), 
	};
	private static readonly CInfoFrame[] InfoCursorNarcotizar =
	{
		 new CInfoFrame("Narcotizar", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNNarcotizar =
	{
		 new CInfoFrame("NNarcotizar", 1)
	};
	/// <summary>
	/// Ten frames at 2 ticks make 20 calls; InfoCursorNCogerZodiak has the same length.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorCogerZodiak =
	{
	 new CInfoFrame("Zodiak0",2), new CInfoFrame("Zodiak1",2), new CInfoFrame("Zodiak2",2), new CInfoFrame("Zodiak3",2), new CInfoFrame("Zodiak4",2), new CInfoFrame("Zodiak5",2), new CInfoFrame("Zodiak6",2), new CInfoFrame("Zodiak7",2), 
	 new CInfoFrame("Zodiak8",2), new CInfoFrame("Zodiak9",2), 
	};
	private static readonly CInfoFrame[] InfoCursorNCogerZodiak =
	{
	 new CInfoFrame("NZodiak0",2), new CInfoFrame("NZodiak1",2), new CInfoFrame("NZodiak2",2), new CInfoFrame("NZodiak3",2), new CInfoFrame("NZodiak4",2), new CInfoFrame("NZodiak5",2), 
	 new CInfoFrame("NZodiak6",2), new CInfoFrame("NZodiak7",2), new CInfoFrame("NZodiak8",2), new CInfoFrame("NZodiak9",2), 
	};
	private static readonly CInfoFrame[] InfoCursorGolpearConBotella =
	{
		 new CInfoFrame("GolpearConBotella", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNGolpearConBotella =
	{
		 new CInfoFrame("NGolpearConBotella", 1)
	};
	private static readonly CInfoFrame[] InfoCursorPuntoParacaidas =
	{
		 new CInfoFrame("PuntoParacaidas", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNPuntoParacaidas =
	{
		 new CInfoFrame("NPuntoParacaidas", 1)
	};
	private static readonly CInfoFrame[] InfoCursorEspejo =
	{
		 new CInfoFrame("Espejo", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNEspejo =
	{
		 new CInfoFrame("NEspejo", 1)
	};
	/// <summary>
	/// Five frames at 2 ticks make a 10-call loop, as does InfoCursorNGarfio.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorGarfio =
	{
	 new CInfoFrame("Garfio10",2), new CInfoFrame("Garfio11",2), new CInfoFrame("Garfio12",2), new CInfoFrame("Garfio13",2), new CInfoFrame("Garfio14",2)
   };
	private static readonly CInfoFrame[] InfoCursorNGarfio =
   {
	 new CInfoFrame("NGarfio10",2), new CInfoFrame("NGarfio11",2), new CInfoFrame("NGarfio12",2), new CInfoFrame("NGarfio13",2), new CInfoFrame("NGarfio14",2)
   };
	private static readonly CInfoFrame[] InfoCursorEngancharGarfio =
   {
	 new CInfoFrame("EGarfio", 1), 
   };
	/// <summary>
	/// Nine frames at 2 ticks make an 18-call loop.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorGarfioPunto2 =
   {
	 new CInfoFrame("Garfio21",2), new CInfoFrame("Garfio22",2), new CInfoFrame("Garfio23",2), new CInfoFrame("Garfio24",2), new CInfoFrame("Garfio25",2), new CInfoFrame("Garfio26",2), 
	 new CInfoFrame("Garfio27",2), new CInfoFrame("Garfio28",2), new CInfoFrame("Garfio29",2)
   };
	private static readonly CInfoFrame[] InfoCursorNFlecha =
	{
		 new CInfoFrame("NFlecha", 1)
	};
	private static readonly CInfoFrame[] InfoCursorVolverConDueno =
	{
		 new CInfoFrame("VolverConDueno", 1)
	};
	private static readonly CInfoFrame[] InfoCursorBombaHumo =
	{
		 new CInfoFrame("BombaHumo", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNBombaHumo =
	{
		 new CInfoFrame("NBombaHumo", 1)
	};
	/// <summary>
	/// Five frames at 2 ticks make a 10-call loop; InfoCursorGasTransfer has the same timing.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorBombaHumoVentana =
	{
	 new CInfoFrame("HumoVen",2), 
	 new CInfoFrame("HumoVen1",2), 
	 new CInfoFrame("HumoVen2",2), 
	 new CInfoFrame("HumoVen3",2), 
	 new CInfoFrame("HumoVen4",2), 
	};
	private static readonly CInfoFrame[] InfoCursorBombaGas =
	{
		 new CInfoFrame("BombaGas", 1)
	};
	private static readonly CInfoFrame[] InfoCursorNBombaGas =
	{
		 new CInfoFrame("NBombaGas", 1)
	};
	private static readonly CInfoFrame[] InfoCursorGasTransfer =
	{
	 new CInfoFrame("GasTransfer",2), 
	 new CInfoFrame("GasTransfer1",2), 
	 new CInfoFrame("GasTransfer2",2), 
	 new CInfoFrame("GasTransfer3",2), 
	 new CInfoFrame("GasTransfer4",2), 
	};
	/// <summary>
	/// Nine frames at 2 ticks make 18 calls. InfoCursorNEscalaSabanas has eleven frames (22 calls),
	/// so the two loops differ in length.
	/// </summary>
	private static readonly CInfoFrame[] InfoCursorEscalaSabanas =
	{
	 new CInfoFrame("EscSab0",2), new CInfoFrame("EscSab1",2), new CInfoFrame("EscSab2",2), new CInfoFrame("EscSab3",2), new CInfoFrame("EscSab4",2), new CInfoFrame("EscSab5",2), 
	 new CInfoFrame("EscSab6",2), new CInfoFrame("EscSab7",2), new CInfoFrame("EscSab8",2)
   };
	private static readonly CInfoFrame[] InfoCursorNEscalaSabanas =
   {
	 new CInfoFrame("NEscSab0",2), new CInfoFrame("NEscSab1",2), new CInfoFrame("NEscSab2",2), new CInfoFrame("NEscSab3",2), new CInfoFrame("NEscSab4",2), 
	 new CInfoFrame("NEscSab5",2), new CInfoFrame("NEscSab6",2), new CInfoFrame("NEscSab7",2), new CInfoFrame("NEscSab8",2), new CInfoFrame("NEscSab9",2), 
	 new CInfoFrame("NEscSab10",2)
   };
	private static readonly CInfoFrame[] InfoCursorParacaidas =
   {
	 new CInfoFrame("Paraca", 1),
   };

	/// <summary>
	/// One animation step: a bitmap name, the number of RunAnimacion calls it stays current, and
	/// the bitmap that Init looks up for that name.
	/// </summary>
	public class CInfoFrame
	{
		/// <summary>
		/// m_pBitMap starts null and is filled only by Init, so before Init GetBitmapCursor finds
		/// no bitmap here.
		/// </summary>
		public CInfoFrame(string pszBitmap, int iTimer = 1)
		{
			m_iTimer = iTimer;
			m_szBitmap = pszBitmap;
			m_pBitMap = null;
		}

		/// <summary>
		/// Ticks the frame lasts; RunAnimacion compares its counter with &gt;=, so 0 behaves like
		/// 1.
		/// </summary>
		public int m_iTimer;
		/// <summary>
		/// Lookup key in the library. An empty value ends Init's resolution loop for the array, and
		/// makes GetBitmapCursor return null for this frame.
		/// </summary>
		public string m_szBitmap;
		public CBitmap m_pBitMap;
	};
	/// <summary>
	/// Per-cursor record: fixed settings (frames, m_bVioleta, effect, viewer bitmap name, hide
	/// flag) plus the animation position that InitAnimacion and RunAnimacion change.
	/// </summary>
	public class CInfoCursorGrafico
	{
		/// <summary>
		/// Most table entries pass only the frame array and m_bVioleta; the other settings keep
		/// these defaults unless given.
		/// </summary>
		public CInfoCursorGrafico(CursorGrafico.Val TipoCursorGrafico, CInfoFrame[] paTablaInfoFrames, bool bVioleta = false, TTipoEfecto TipoEfecto = TTipoEfecto.TE_NINGUNO, string pszBitmapEnVisor = null, bool bOcultarCursorMundo = false)
		{
			m_TipoCursorGrafico = TipoCursorGrafico;
			m_paTablaInfoFrames = paTablaInfoFrames;
			m_pInfoFrameActual = 0;
			m_iTimerFrameActual = 0;
			m_bVioleta = bVioleta;
			m_TipoEfecto = TipoEfecto;
			m_pszBitmapEnVisor = pszBitmapEnVisor;
			m_pBitmapEnVisor = null;
			m_bOcultarCursorMundo = bOcultarCursorMundo;
		}

		public CursorGrafico.Val m_TipoCursorGrafico;
		/// <summary>
		/// readonly fixes only the array reference; Init still writes into its elements.
		/// </summary>
		public readonly CInfoFrame[] m_paTablaInfoFrames;
		/// <summary>
		/// When true and GetNoVioletas is set, the lookups show SENSIBLE's frames instead of this
		/// entry's.
		/// </summary>
		public bool m_bVioleta;
		/// <summary>
		/// Holds an index into m_paTablaInfoFrames, from 0 up to Length-1 once RunAnimacion has
		/// wrapped it.
		/// </summary>
		public int m_pInfoFrameActual;
		/// <summary>
		/// Ticks counted on the current frame; reset to 0 on every frame change and by
		/// InitAnimacion.
		/// </summary>
		public int m_iTimerFrameActual;
		public TTipoEfecto m_TipoEfecto;
		/// <summary>
		/// Library name of the bitmap used in the viewer. GetBitmapName also returns it for entries
		/// with no frame array.
		/// </summary>
		public readonly string m_pszBitmapEnVisor;
		/// <summary>
		/// Resolved by Init from m_pszBitmapEnVisor and returned by GetBitmapCursorEnVisor.
		/// </summary>
		public CBitmap m_pBitmapEnVisor;
		/// <summary>
		/// Returned by GetOcultarCursorMundo; only MIRILLA and NMIRILLA set it.
		/// </summary>
		public bool m_bOcultarCursorMundo;
	};

	/// <summary>
	/// Indexed by (int)CursorGrafico.Val, so entries must stay in enum order. Being static, this
	/// table and the frame objects it points to, including each cursor's animation position, are
	/// shared by all instances. The final LAST entry is a sentinel that the range checks exclude.
	/// </summary>
	private static CInfoCursorGrafico[] m_TablaCursoresGraficos =
{
	new CInfoCursorGrafico(CursorGrafico.Val.DEFECTO,					InfoCursorDefecto,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.FLECHA,					InfoCursorFlecha,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.ENGANCHE,					InfoCursorEnganche,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.PISTOLA,					InfoCursorPistola,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPISTOLA,					InfoCursorNPistola,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.CUCHILLO,					InfoCursorCuchillo,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.CUCHILLO_ACT,				InfoCursorCuchilloAct,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NLANZAR_CUCHILLO,			InfoCursorNLanzarCuchillo,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.LANZAR_CUCHILLO,			InfoCursorLanzarCuchillo,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.LANZAR_CUCHILLO_ACT,		InfoCursorLanzarCuchilloAct,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.INTERROGACION,				InfoCursorInterrogacion,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.CURDEBUG,					InfoCursorDebug,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.USAR,						InfoCursorUsar,						false),
	new CInfoCursorGrafico(CursorGrafico.Val.CONDUCIR,					InfoCursorConducir,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.SELECCION_ALI,				InfoCursorSeleccionAli,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.COGER,						InfoCursorCoger,					false),
				   
	new CInfoCursorGrafico(CursorGrafico.Val.COGER_ACT,					InfoCursorCogerAct,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NCABEENINV,				InfoCursorNCabeEnInv,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.DESCOGER,					InfoCursorDesCoger,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.CAMARA,					InfoCursorCamara,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.CAMARA_ACT,				InfoCursorCamaraAct,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.OJO,						InfoCursorOjo,						false),
	new CInfoCursorGrafico(CursorGrafico.Val.OJO_ACT,					InfoCursorOjoAct,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.PTOMIRA,					InfoCursorPtoMira,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPTOMIRA,					InfoCursorNPtoMira,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.KILLER,					InfoCursorKiller,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.ESCALAR,					InfoCursorEscalar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NADAR,						InfoCursorNadar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.MIRILLA,					null,								false, TTipoEfecto.TE_LUPA_FRANCOTIRADOR, "CONTORNOLUPA", true),
	new CInfoCursorGrafico(CursorGrafico.Val.NMIRILLA,					null,								false, TTipoEfecto.TE_LUPA_FRANCOTIRADOR_ROJA, "CONTORNOLUPARED", true),
	new CInfoCursorGrafico(CursorGrafico.Val.BRIEFING,					InfoCursorBriefing,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.NDISTRAER_ESPIA,			InfoCursorNDistraerEspia,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.DISTRAER_ESPIA,			InfoCursorDistraerEspia,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.DISTRAER_NATACHA,			InfoCursorDistraerNatacha,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NDISTRAER_NATACHA,			InfoCursorNDistraerNatacha,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.SALTAR_VALLA,				InfoCursorSaltarV,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.EXAMINAR,					InfoCursorExaminar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NEXAMINAR,					InfoCursorNExaminar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ECAJA,						InfoCursorECaja,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.EMUERTO,					InfoCursorEMuerto,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.EAGUJERO,					InfoCursorEAgujero,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.INTERCAMBIAR,				InfoCursorIntercambiar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.USAR_EN_INVENTARIO,		InfoCursorUsarEnInventario,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NUSAR_EN_INVENTARIO,		InfoCursorNUsarEnInventario,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.NDEJAR_BOTELLA,			InfoCursorNDejarBotella,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.DEJAR_BOTELLA,				InfoCursorDejarBotella,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NDEJAR_BOTELLA_NARCO,		InfoCursorNDejarBotellaNarco,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.DEJAR_BOTELLA_NARCO,		InfoCursorDejarBotellaNarco,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.NREPARAR,					InfoCursorNReparar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.REPARAR,					InfoCursorReparar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.PASAR_CABLE,				InfoCursorPasarCable,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.TREPAR_POSTE,				InfoCursorTreparPoste,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.GRANADA,					InfoCursorGranada,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NGRANADA,					InfoCursorNGranada,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.GRANADA_POR_TRANSFER,		InfoCursorGranadaPorTransfer,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.DETECTOR,					InfoCursorDetector,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.ASOMAR,					InfoCursorAsomar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NASOMAR,					InfoCursorNAsomar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NAPUNVEN,					InfoCursorNApuntarVentana,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.APUNVEN,					InfoCursorApuntarVentana,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.PUERTA,					InfoCursorPuerta,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.PUERTA_CERR,				InfoCursorPuertaCerr,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.AGUJERO,					InfoCursorAgujero,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NAGUJERO,					InfoCursorNAgujero,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.PASO,						InfoCursorPaso,						false),
	new CInfoCursorGrafico(CursorGrafico.Val.COND_AGUA,					InfoCursorCondAgua,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.USAR_VEHICT,				InfoCursorUsarVehicT,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.USAR_VEHICAGUA,			InfoCursorUsarVehicA,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NUSAR_VEHICAGUA,			InfoCursorNUsarVehicA,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.USAR_VEHICAIRE,			InfoCursorUsarVehicAire,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NUSAR_VEHICAIRE,			InfoCursorNUsarVehicAire,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.USAR_ESCALA,				InfoCursorUsarEscala,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.APVEN,						InfoCursorApVen,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NAPVEN,					InfoCursorNApVen,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.SALTVEN,					InfoCursorSaltarVentana,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.SENSIBLE,					InfoCursorSensible,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.BOTIQUIN,					InfoCursorBotiquin,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NBOTIQUIN,					InfoCursorNBotiquin,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.TENAZAS,					InfoCursorTenazas,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NTENAZAS,					InfoCursorNTenazas,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.CONTENAZAS,				InfoCursorConTenazas,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.SOPLETE,					InfoCursorSoplete,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NSOPLETE,					InfoCursorNSoplete,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.CONSOPLETE,				InfoCursorConSoplete,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.SIGUEME,					InfoCursorSigueme,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NSIGUEME,					InfoCursorNSigueme,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.QUEDATE,					InfoCursorQuedate,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NQUEDATE,					InfoCursorNQuedate,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.BAZOOKA,					InfoCursorBazooka,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NBAZOOKA,					InfoCursorNBazooka,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.PRISMATICOS,				InfoCursorPrismaticos,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPRISMATICOS,				InfoCursorNPrismaticos,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.TIRARSE,					InfoCursorTirarse,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.BOMBA_ACT,					InfoCursorBombaAct,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NBOMBA_ACT,				InfoCursorNBombaAct,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.BOMBA_TIEMPO,				InfoCursorBombaTiempo,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NBOMBA_TIEMPO,				InfoCursorNBombaTiempo,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.MINA,						InfoCursorMina,						false),
	new CInfoCursorGrafico(CursorGrafico.Val.NMINA,						InfoCursorNMina,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.MINACONTRACARRO,			InfoCursorMinaContraCarro,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NMINACONTRACARRO,			InfoCursorNMinaContraCarro,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.GANZUA,					InfoCursorGanzua,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NGANZUA,					InfoCursorNGanzua,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.LLAVE,						InfoCursorLlave,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.CONLLAVE,					InfoCursorConLlave,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NLLAVE,					InfoCursorNLlave,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.ROMPER_CUELLO,				InfoCursorRomperCuello,				true),
	new CInfoCursorGrafico(CursorGrafico.Val.NROMPER_CUELLO,			InfoCursorNRomperCuello,			true),
	new CInfoCursorGrafico(CursorGrafico.Val.JERINGUILLA,				InfoCursorJeringuilla,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NJERINGUILLA,				InfoCursorNJeringuilla,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ARRIBA,					InfoCursorArriba,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.ABAJO,						InfoCursorAbajo,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.DESACTIVAR,				InfoCursorDesactivar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ESCONDERSE,				InfoCursorEsconderse,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NESCONDERSE,				InfoCursorNEsconderse,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.SALIR_ESCONDITE,			InfoCursorSalirEscondite,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.ENTERRARSE,				InfoCursorEnterrarse,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NENTERRARSE,				InfoCursorNEnterrarse,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ATONTAR,					InfoCursorAtontar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NATONTAR,					InfoCursorNAtontar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.GOLPEAR_PARED,				InfoCursorGolpearPared,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NGOLPEAR_PARED,			InfoCursorNGolpearPared,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.PUERTA_INTERIOR_ABRIR,		InfoCursorAbrirPuertaInterior,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPUERTA_INTERIOR_ABRIR,	InfoCursorNAbrirPuertaInterior,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.PUERTA_INTERIOR_CERRAR,	InfoCursorCerrarPuertaInterior,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPUERTA_INTERIOR_CERRAR,	InfoCursorNCerrarPuertaInterior,	false),
	new CInfoCursorGrafico(CursorGrafico.Val.MOLOTOV,					InfoCursorMolotov,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NMOLOTOV,					InfoCursorNMolotov,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.MOLOTOV_POR_TRANSFER,		InfoCursorTMolotov,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.PEGARSE_A_BICHO,			InfoCursorPegarseABicho,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPEGARSE_A_BICHO,			InfoCursorNPegarseABicho,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.EMPUJAR,					InfoCursorEmpujar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NEMPUJAR,					InfoCursorNEmpujar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.COMIDAPERRO,				InfoCursorComidaPerro,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NCOMIDAPERRO,				InfoCursorNComidaPerro,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.COMIDAPERRO_NARCO,			InfoCursorComidaPerroNarco,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NCOMIDAPERRO_NARCO,		InfoCursorNComidaPerroNarco,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.COMIDAPECES,				InfoCursorComidaPeces,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NCOMIDAPECES,				InfoCursorNComidaPeces,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ARPON,						InfoCursorArpon,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NARPON,					InfoCursorNArpon,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.LANZARTABACO,				InfoCursorLanzarTabaco,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NLANZARTABACO,				InfoCursorNLanzarTabaco,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.METRALLETA,				InfoCursorMetralleta,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NMETRALLETA,				InfoCursorNMetralleta,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.DEJARESCALA,				InfoCursorDejarEscala,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NDEJARESCALA,				InfoCursorNDejarEscala,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.AMORDAZAR,					InfoCursorAmordazar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NAMORDAZAR,				InfoCursorNAmordazar,				true),
	new CInfoCursorGrafico(CursorGrafico.Val.RIFLECORTO,				InfoCursorRifleCorto,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NRIFLECORTO,				InfoCursorNRifleCorto,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.CEPO,						InfoCursorCepo,						false),
	new CInfoCursorGrafico(CursorGrafico.Val.NCEPO,						InfoCursorNCepo,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.PALA,						InfoCursorPala,						false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPALA,						InfoCursorNPala,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.SALIR_FACHADA,				InfoCursorSalirFachada,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.AUTOTRANSFER,				InfoCursorAutotransfer,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.TRAMPACABLE1,				InfoCursorTrampaCable1,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.TRAMPACABLE2,				InfoCursorTrampaCable2,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NTRAMPACABLE,				InfoCursorNTrampaCable,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.BOMBATRAMPA,				InfoCursorBombaTrampa,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ESPIAMIRAR,				InfoCursorEspiaMirar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ESPIAVEAPUNTO,				InfoCursorEspiaVeAPunto,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NESPIAVEAPUNTO,			InfoCursorNEspiaVeAPunto,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.PUNTOMIRAGEN,				InfoCursorPuntoMiraGeneral,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NPUNTOMIRAGEN,				InfoCursorNPuntoMiraGeneral,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.INTERROGAR,				InfoCursorInterrogar,				true),
	new CInfoCursorGrafico(CursorGrafico.Val.NINTERROGAR,				InfoCursorNInterrogar,				true),
	new CInfoCursorGrafico(CursorGrafico.Val.TIRACHINAS,				InfoCursorTirachinas,				true),
	new CInfoCursorGrafico(CursorGrafico.Val.NTIRACHINAS,				InfoCursorNTirachinas,				true),
	new CInfoCursorGrafico(CursorGrafico.Val.MUNECO,					InfoCursorMuneco,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NMUNECO,					InfoCursorNMuneco,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.SENUELO,					InfoCursorSenuelo,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NSENUELO,					InfoCursorNSenuelo,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.ROBAR,						InfoCursorRobar,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.ESCAPE,					InfoCursorEscape,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.INTERACTUAR,				InfoCursorInteractuar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NARCOTIZAR,				InfoCursorNarcotizar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NNARCOTIZAR,				InfoCursorNNarcotizar,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.COGERZODIAK,				InfoCursorCogerZodiak,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NCOGERZODIAK,				InfoCursorNCogerZodiak,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.GOLPEARCONBOTELLA,			InfoCursorGolpearConBotella,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.NGOLPEARCONBOTELLA,		InfoCursorNGolpearConBotella,		false),
	new CInfoCursorGrafico(CursorGrafico.Val.PUNTOPARACAIDAS,			InfoCursorPuntoParacaidas,			true),
	new CInfoCursorGrafico(CursorGrafico.Val.NPUNTOPARACAIDAS,			InfoCursorNPuntoParacaidas,			true),
	new CInfoCursorGrafico(CursorGrafico.Val.ESPEJO,					InfoCursorEspejo,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.NESPEJO,					InfoCursorNEspejo,					true),
	new CInfoCursorGrafico(CursorGrafico.Val.GARFIO,					InfoCursorGarfio,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NGARFIO,					InfoCursorNGarfio,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.EGARFIO,					InfoCursorEngancharGarfio,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.GARFIO_PUNTO2,				InfoCursorGarfioPunto2,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NFLECHA,					InfoCursorNFlecha,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.VOLVER_CON_DUENO,			InfoCursorVolverConDueno,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.BOMBA_HUMO,				InfoCursorBombaHumo,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.NBOMBA_HUMO,				InfoCursorNBombaHumo,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.BOMBA_HUMO_VENTANA,		InfoCursorBombaHumoVentana,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.BOMBA_GAS,					InfoCursorBombaGas,					false),
	new CInfoCursorGrafico(CursorGrafico.Val.NBOMBA_GAS,				InfoCursorNBombaGas,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.GAS_POR_TRANSFER,			InfoCursorGasTransfer,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.ESCALA_SABANAS,			InfoCursorEscalaSabanas,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.NESCALA_SABANAS,			InfoCursorNEscalaSabanas,			false),
	new CInfoCursorGrafico(CursorGrafico.Val.PARACAIDAS,				InfoCursorParacaidas,				false),
	new CInfoCursorGrafico(CursorGrafico.Val.LAST,						null,								false),

	};

	/// <summary>
	/// Effect attached to a cursor entry and read through GetTipoEfecto; TE_NINGUNO is the
	/// constructor default.
	/// </summary>
	public enum TTipoEfecto
	{
		TE_NINGUNO,
		TE_LUPA_FRANCOTIRADOR,
		TE_LUPA_FRANCOTIRADOR_ROJA
	}
};
