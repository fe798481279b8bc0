/// <summary>
/// Runs a scripted briefing loaded from a CMsb file. Init reads the LINEAS entries, records where
/// each label falls, and turns every other entry into a CLineaBriefing object through
/// InterpretaLineaBriefing. Run is called once per frame: it runs the current line until that line
/// reports it is finished, then moves on in order, or to a jump set with SetSiguienteLinea or by a
/// break, and afterwards steps the background START processes, which are kept at most one per
/// TTipoStart. Lines and outside callers share state held here: the game run/draw flags, an
/// animated face shown through a CVisorSecuencias3D with a frame countdown, a preloaded video, a
/// saved volume, a one-shot wait flag and the event to raise at the end. Init must succeed before
/// Run does any line work, and End or a new Init releases the lines and every background process.
/// </summary>
public class CBriefing 
{

	/// <summary>
	/// Default screen position for the face sequence viewer, used as given when the viewer has 3D
	/// faces.
	/// </summary>
	private const int POSX_SECUENCIAS3D_DEFECTO			=	100;
	private const int POSY_SECUENCIAS3D_DEFECTO			=	100;

	/// <summary>
	/// Offsets added to the default position when the viewer reports no 3D faces, giving 100 - 30 =
	/// 70 and 100 - 85 = 15.
	/// </summary>
	private const int	SECUENCIAS2D_DX					=	-30;
	private const int	SECUENCIAS2D_DY					=	-85;
	/// <summary>
	/// Key whose presence, in an entry with no indexed children, marks that LINEAS entry as a label
	/// instead of an executable line.
	/// </summary>
	private const string MSBKEY_ETIQUETA					=	"ETIQ";


	/// <summary>
	/// Identifies the kind of a START, WAIT or STOP line, and is the key the background list is
	/// searched by, so two processes with the same value never run together.
	/// </summary>
	public enum TTipoStart
	{
		UNDEF = 0,
		SOLO_TIMER,
		WAVE,
		WAVE1,
		WAVE2,
		WAVE3,
		WAVEM,
		WAVEM_FADEOUT,
		GOTO_VISOR_0,
		GOTO_VISOR_1,
		GOTO_VISOR_2,
		GOTO_VISOR_3,
		GOTO_VISOR_4,
		GOTO_VISOR_5,
		GOTO_VISOR_6,
		VIDEO,
		GOTO,
		SIGUE_BICHO,
		ZOOM,
		GIRA_CAMARA,
		BMP,
		FADE,
		INTERLUDIO
	}

	/// <summary>
	/// Shared "no line" value for the current line before the first one starts, for the pending
	/// jump, for the on-break target (meaning a break ends the briefing) and for a failed label
	/// lookup.
	/// </summary>
	public const int NUM_LINEA_INVALIDO =  -1;


	/// <summary>
	/// Label record: the label name, and the index in m_ListaLineas of the first non-label line
	/// that follows it.
	/// </summary>
	private class TEtiqueta
	{
		public string pszNombre;
		public uint iLinea;
		public TEtiqueta()
		{
			pszNombre = null;
		}
	}


	/// <summary>
	/// Only clears m_bOk; until Init succeeds, Run reports the briefing as finished without
	/// touching any lines.
	/// </summary>
	public  CBriefing()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Loads DATA\BRIEFING\&lt;pszFile&gt; and builds the line list in three passes over LINEAS:
	/// count labels, record label positions, then create line objects. On any failure it releases
	/// everything through LiberaVars and m_bOk stays false.
	/// </summary>
	public int Init(string pszFile)
	{
		int iRetVal = Base.RET_OK;

		// End releases a previous briefing only if it was Ok, and BorraVars then resets every
		// field, so Init can be called again on the same object.
		End();
		BorraVars();

		int iDesplX	=	0;
		int iDesplY	=	0;
		
		m_pVisorSecuencias3D = new CVisorSecuencias3D();
		m_pVisorSecuencias3D.Init( POSX_SECUENCIAS3D_DEFECTO , POSY_SECUENCIAS3D_DEFECTO );
		// Example: with no 3D faces the viewer is moved from (100, 100) to (70, 15).
		if( !m_pVisorSecuencias3D.Get_ConCaras3D() )
		{
			iDesplX = SECUENCIAS2D_DX;
			iDesplY = SECUENCIAS2D_DY;

			TVectorI2 ViewportPos = new TVectorI2();
			ViewportPos.x = POSX_SECUENCIAS3D_DEFECTO + iDesplX;
			ViewportPos.y = POSY_SECUENCIAS3D_DEFECTO + iDesplY;
			m_pVisorSecuencias3D.Set_Posicion( ViewportPos );
		}

		// No face is shown right after loading, so Run's face countdown stays idle until
		// PonerCaraAnimada is called.
		m_iIdSecuenciaCaraAct		= (int)TIdSecuencia3D.IDS_INVALID;
		m_iIndiceSecuenciaAct		= EVisor.BAD_INDEX;
		m_iTimerMantenerCara		= 0;


		CInfoCMsb pInfoCMsb;
		string pszFileName = $"{"DATA\\BRIEFING\\"}{pszFile}";

		pInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero( pszFileName , CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
		if( pInfoCMsb != null )
		{
			CMsb pInfoCMsbRaiz	= pInfoCMsb.GetMsb();

			// The event is optional; the flag is set only when the key exists, and the string is
			// turned into a number with Base.Str2Fli.
			CMsb pMsb			= pInfoCMsbRaiz.FindKey( "EVENTO_AL_FINALIZAR" );
			if( pMsb != null )
			{
				m_bLanzarEventoAlFinalizar	= true;
				string pszEvento			= pMsb.GetStr();
				m_uEventoCuandoFinaliza = Base.Str2Fli( pszEvento );
			}

									pMsb	= pInfoCMsbRaiz.FindKey( "LINEAS" );
			int iNumLineas					= 0;
			if( pMsb != null )
			{
				// A missing LINEAS key leaves the count at zero; Init still succeeds with an empty
				// list, and the first Run reports the briefing as finished.
				iNumLineas = pMsb.GetNumIndexed();
			}
			if( iNumLineas != 0 )
			{
				m_uCantEtiq = 0;
				int i;

				//Primero miro las marcas
				for( i = 0 ; i < iNumLineas ; i++ )
				{
					CMsb pIbject = pMsb.GetByIndex( i );
					if( EsEtiqueta( pIbject ) )
					{
						// Labels are counted first so the label array can be sized exactly before
						// positions are recorded.
						m_uCantEtiq++;
					}
				}
				m_paEtiquetas = Arrays.NewArray< TEtiqueta >( m_uCantEtiq );
				int iE = 0;
				int iNumLineaNonMarca = 0;

				// Example: entries [A, label X, B, C, label Y] give A=0, B=1, C=2, X mapped to 1
				// and Y mapped to 3, one past the last line.
				for( i = 0 ; i < iNumLineas ; i++ )
				{
					CMsb pIbject = pMsb.GetByIndex( i );
					if( EsEtiqueta( pIbject ) )
					{
						string pszEtiq = pIbject.FindKeyedStr( MSBKEY_ETIQUETA , "" );
						m_paEtiquetas[iE].pszNombre = pszEtiq;
						m_paEtiquetas[iE].iLinea = (uint)iNumLineaNonMarca;
						iE++;
					}
					else
					{
						iNumLineaNonMarca++;
					}
				}


				// Only non-label entries become lines: in the example 5 entries minus 2 labels
				// gives 3.
				m_iNumListaLineas = (int)(iNumLineas - m_uCantEtiq);
				m_ListaLineas =  new CLineaBriefing[m_iNumListaLineas];
				for( int j = 0 ; j < m_iNumListaLineas ; j++ )
				{
					m_ListaLineas[ j ] = null;
				}

				iNumLineaNonMarca = 0;
				// Stops at the first entry that cannot be turned into a line, leaving later slots
				// null before LiberaVars drops them all.
				for( i = 0 ; i < iNumLineas && iRetVal == Base.RET_OK ; i++ )
				{
					CMsb pIbject = pMsb.GetByIndex( i );
					if( pIbject != null && !EsEtiqueta( pIbject ) )
					{
						// Each line object is built while the label table is still filled, so its
						// Init can resolve label names through GetNumLineaEtiqueta.
						CLineaBriefing pObj = InterpretaLineaBriefing( pIbject );
						if( pObj != null  )
						{
							m_ListaLineas[ iNumLineaNonMarca ]				= pObj;
						}
						else
						{
							// An unknown instruction, or an entry whose first field is missing,
							// returns null and fails the whole Init.
							iRetVal = Base.RET_FAIL_TRAP();
						}
						iNumLineaNonMarca++;
					}
				}


				//Fin, no necesito el array de etiquetas
				m_paEtiquetas = null;
			}
			// The CMsb is unloaded once every line has been built, whether or not building
			// succeeded.
			Globals.g_pGestorCMsb.UnLoadMsb( pInfoCMsb );
		}
		else
		{
			// The file could not be loaded, so nothing is built and Init fails.
			iRetVal = Base.RET_FAIL_TRAP();
		}
		if( iRetVal == Base.RET_OK )
		{
			m_bOk = true;
		}
		else
		{
			// Undoes partial work, including any background processes that line Init calls may
			// have added.
			LiberaVars();
		}

		// 1 signals failure and Base.RET_OK signals success, based only on m_bOk.
		return !IsOk() ? 1 : Base.RET_OK;
	}

	/// <summary>
	/// Does nothing unless Init succeeded, so calling it twice or before Init is harmless.
	/// </summary>
	public void End()
	{
		if( m_bOk )
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}	

	/// <summary>
	/// These flags start false after each Init and are only changed through the setters below,
	/// which lines can reach because each line receives this briefing in its Init.
	/// </summary>
	public bool GetRunJuego()
	{
		return m_bRunJuego;
	}

	public bool GetDrawJuego()
	{
		return m_bDrawJuego;
	}

	public void SetRunJuego( bool bRunJuego )
	{
		m_bRunJuego = bRunJuego;
	}

	public void SetDrawJuego( bool bDrawJuego )
	{
		m_bDrawJuego = bDrawJuego;
	}

	/// <summary>
	/// Per-frame step. It returns true when the briefing is over: it was never loaded, or there is
	/// no next line to activate. It returns false while lines are still running.
	/// </summary>
	public bool Run()
	{
		bool bRetVal = false;
		// The face viewer is advanced even when the briefing is not Ok, as long as it exists.
		if( m_pVisorSecuencias3D != null )
		{
			m_pVisorSecuencias3D.Run();
		}
		if( EstoyConCara3D() && m_pVisorSecuencias3D != null )
		{
			// The face countdown: a value above zero counts down by one per frame and the face is
			// removed when it reaches zero; -1 keeps the face shown. Example:
			// SetTimerRestanteCaraAnim(3) removes the face on the third Run.
			if( m_iTimerMantenerCara > 0 )
			{
				m_iTimerMantenerCara--;
			}
			if( m_iTimerMantenerCara == 0 )
			{
				QuitarCaraAnimadaAct();
			}
		}


		if( m_bOk )
		{
			// There is no current line on the first Run and after a line finished without a
			// successor being activated.
			if( m_pLineaActual == null )
			{
				if( !ActivaSiguienteLinea() )
				{
					bRetVal = true;
				}
			}
			if( !bRetVal )
			{
				bool bSigoProcesandoLineasEnMismoFrame;
				// Several lines can run in one frame: a line that finishes and asks to continue in
				// the same frame lets the next line run at once.
				do
				{
					bSigoProcesandoLineasEnMismoFrame = false;
					if( m_pLineaActual != null )
					{
						// Each line is told once, just before its first EjecutarLinea, even when
						// it is reached again by a jump.
						if( !m_pLineaActual.IsNotificadoPrimerRun() )
						{
							m_pLineaActual.SeVaHaEjecutarElPrimerRun();
						}
						// A false result means the line is finished, so the next line is chosen
						// through ActivaSiguienteLinea.
						if( !m_pLineaActual.EjecutarLinea() )
						{
							if( m_pLineaActual.ContinuarEjecutandoMismoFrame() )
							{
								bSigoProcesandoLineasEnMismoFrame = true;
							}
							if( !ActivaSiguienteLinea() )
							{
								bRetVal = true;
							}
						}
					}
				}while( bSigoProcesandoLineasEnMismoFrame && !bRetVal );
				// Background processes are stepped only while the briefing goes on, after the line
				// work of the frame.
				if( !bRetVal )
				{
					RunBackGround();
				}
			}
			
		}
		else
		{
			bRetVal = true;
		}

		return bRetVal;
	}

	/// <summary>
	/// Steps only the background processes, with no line work and no face countdown.
	/// </summary>
	public void RunSoloBackGround()
	{
		if( m_bOk )
		{
			RunBackGround();
		}
	}

	public void Draw( CRenderContext prc )
	{
	}


	/// <summary>
	/// Adds a background process, first removing any process with the same TTipoStart, which gets
	/// its last-run notice before it goes, so at most one process per type stays in the list.
	/// </summary>
	public void InsertaProcesoBackGround( CLineaBriefing_STARTGENERICO pLinea )
	{
		bool bEncontrado = false;

		// Every walk over the background list reuses this one iterator, pairing Set with End, so
		// these walks must not be nested inside each other.
		m_CLineaBriefing_STARTGENERICO_Iter.Set( m_ListaProcesosBackGround , true );
		while( !m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd && !bEncontrado )
		{
			CLineaBriefing_STARTGENERICO pLineaFondo = ( CLineaBriefing_STARTGENERICO )m_CLineaBriefing_STARTGENERICO_Iter;
			if( pLineaFondo.GetTipoStart() == pLinea.GetTipoStart()  )
			{
				pLineaFondo.NotificaUltimoRunBackGroung();
				bEncontrado = true;
				// The search stops after the first match, which is enough while the one-per-type
				// rule holds.
				m_CLineaBriefing_STARTGENERICO_Iter.BorraAct();
			}
			else
			{
				m_CLineaBriefing_STARTGENERICO_Iter++;
			}
		}
		m_CLineaBriefing_STARTGENERICO_Iter.End();

		// The new process is added after the old one of its type is gone, so it is not removed by
		// its own search.
		m_ListaProcesosBackGround.Inserta( pLinea );
	}

	/// <summary>
	/// True if any background process of the given TTipoStart is in the list; it stops at the first
	/// match.
	/// </summary>
	public bool IsEjecutingBackGround( TTipoStart TipoStart )
	{
		bool bEjecutando = false;

		m_CLineaBriefing_STARTGENERICO_Iter.Set( m_ListaProcesosBackGround , true );
		while( !m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd && !bEjecutando )
		{
			CLineaBriefing_STARTGENERICO pLineaFondo = ( CLineaBriefing_STARTGENERICO )m_CLineaBriefing_STARTGENERICO_Iter;
			if( pLineaFondo.GetTipoStart() == TipoStart  )
			{
				bEjecutando = true;
			}
			m_CLineaBriefing_STARTGENERICO_Iter++;
		}
		m_CLineaBriefing_STARTGENERICO_Iter.End();

		return bEjecutando;
	}
  
  
	/// <summary>
	/// Removes the first background process of the given type after its last-run notice; it does
	/// nothing if no process of that type is present.
	/// </summary>
	public void StopEjecutingBackGround( TTipoStart TipoStart )
	{
		bool bStopped = false;

		m_CLineaBriefing_STARTGENERICO_Iter.Set( m_ListaProcesosBackGround , true );
		while( !m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd && !bStopped )
		{
			CLineaBriefing_STARTGENERICO pLineaFondo = ( CLineaBriefing_STARTGENERICO )m_CLineaBriefing_STARTGENERICO_Iter;
			if( pLineaFondo.GetTipoStart() == TipoStart  )
			{
				pLineaFondo.NotificaUltimoRunBackGroung();
				bStopped = true;
				m_CLineaBriefing_STARTGENERICO_Iter.BorraAct();
			}
			else
			{
				m_CLineaBriefing_STARTGENERICO_Iter++;
			}
		}
		m_CLineaBriefing_STARTGENERICO_Iter.End();
	}

	/// <summary>
	/// Empties the background list, notifying each process before removing it; the loop never
	/// advances the iterator, because removing the current item is what moves it on.
	/// </summary>
	public void StopAllEjecutingBackGround()
	{
		m_CLineaBriefing_STARTGENERICO_Iter.Set( m_ListaProcesosBackGround , true );
		while( !m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd )
		{
			CLineaBriefing_STARTGENERICO pLineaFondo = ( CLineaBriefing_STARTGENERICO )m_CLineaBriefing_STARTGENERICO_Iter;
			pLineaFondo.NotificaUltimoRunBackGroung();
			m_CLineaBriefing_STARTGENERICO_Iter.BorraAct();
		}
		m_CLineaBriefing_STARTGENERICO_Iter.End();
	}


	/// <summary>
	/// Passes the text to every built line, not only the current one.
	/// </summary>
	public void NotificaMensajeTexto( string pszMensaje )
	{
		for( int i = 0 ; i < m_iNumListaLineas ; i++ )
		{
			m_ListaLineas[i].NotificaMensajeTextoRecibido( pszMensaje );
		}
	}

	/// <summary>
	/// Passes the event to every line in the list and skips null slots.
	/// </summary>
	public void NotificaEvento( uint uEvento )
	{
		for( int i = 0 ; i < m_iNumListaLineas ; i++ )
		{
			if( m_ListaLineas[i] != null )
			{
				m_ListaLineas[i].NotificaEventoRecibido( uEvento );
			}
		}
	}

	/// <summary>
	/// Only meaningful when HayEventoAlFinalizar returns true; otherwise it stays 0 from BorraVars.
	/// </summary>
	public uint GetEventoFinalizar()
	{
		return m_uEventoCuandoFinaliza;
	}

	public bool HayEventoAlFinalizar()
	{
		return m_bLanzarEventoAlFinalizar;
	}

	/// <summary>
	/// Affects only the background processes; the current line and the face countdown keep running.
	/// </summary>
	public void SetPausa(bool bSet)
	{
		if (bSet)
		{
			PausarBackground();
		}

		if (!bSet)
		{
			DespausarBackground();
		}
	}

	/// <summary>
	/// Shows a face sequence, or clears all faces when either the id or the sequence index is
	/// invalid. A shown face is held with the timer at -1 until a countdown is set.
	/// </summary>
	public void PonerCaraAnimada( int IdCara , int IndSecuencia , int IndSecuenciaNext = EVisor.BAD_INDEX )
	{
		Cinemascope pCine = Cinemascope.Instance();

		// The clear path also flushes the Cinemascope face animations; m_iIndiceSecuenciaAct keeps
		// its last value.
		if( IdCara == (int)TIdSecuencia3D.IDS_INVALID || IndSecuencia == EVisor.BAD_INDEX )
		{
			m_pVisorSecuencias3D.QuitarTodasSecuencias();
			m_iIdSecuenciaCaraAct = (int)TIdSecuencia3D.IDS_INVALID;

			pCine.FlushFaceAnims();
		}
		else
		{
			// The character is selected in Cinemascope before the sequences are requested from the
			// viewer.
			pCine.SelectCharacterFace( (TIdSecuencia3D)IdCara );

			m_pVisorSecuencias3D.PedirSecuencia( IdCara , IndSecuencia , true , 0 , true , false );
			// The optional follow-up sequence is requested right after the first one with a
			// different fifth argument.
			if( IndSecuenciaNext != EVisor.BAD_INDEX )
			{
				m_pVisorSecuencias3D.PedirSecuencia( IdCara , IndSecuenciaNext , true , 0 , false , false );
			}


			m_iIdSecuenciaCaraAct = IdCara;
			m_iIndiceSecuenciaAct = IndSecuencia;
			// -1 puts Run's countdown on hold: it neither counts down nor removes the face.
			m_iTimerMantenerCara = -1;

		}
	}

	/// <summary>
	/// After this EstoyConCara3D is false, so Run stops counting until a new face is shown.
	/// </summary>
	public void QuitarCaraAnimadaAct()
	{
		m_pVisorSecuencias3D.QuitarTodasSecuencias();
		m_iIdSecuenciaCaraAct = (int)TIdSecuencia3D.IDS_INVALID;
		Cinemascope.Instance().SelectCharacterFace( TIdSecuencia3D.IDS_INVALID );
	}

	public CVisorSecuencias3D GetVisorSecuencias3D()
	{
		return m_pVisorSecuencias3D; 
	}


	/// <summary>
	/// Sets the number of Run frames left before the current face is removed; 0 removes it on the
	/// next Run, and a negative value holds it.
	/// </summary>
	public void SetTimerRestanteCaraAnim( int iTimer )
	{
		m_iTimerMantenerCara = iTimer; 
	}

	/// <summary>
	/// Reads the flag and clears it, so one SetPuedesSalirDeWAITWAVE call satisfies exactly one
	/// check.
	/// </summary>
	public bool NotificadaFinEsperaRed()
	{
		bool bRetVal = m_bNotificadaFinEsperaRed;
		m_bNotificadaFinEsperaRed = false;

		return ( bRetVal );
	} 

	public void SetPuedesSalirDeWAITWAVE()
	{
		m_bNotificadaFinEsperaRed = true;
	}

	/// <summary>
	/// Case-insensitive lookup that returns the first label with the given name, so a repeated name
	/// resolves to its earliest position. The table is filled before the pass that builds line
	/// objects and set to null after it, so line Init code running inside that pass can resolve
	/// names here.
	/// </summary>
	public int GetNumLineaEtiqueta( string pszEtiq )
	{
		int iNumLinea = NUM_LINEA_INVALIDO;
		for( uint i = 0 ; i < m_uCantEtiq && iNumLinea == NUM_LINEA_INVALIDO ; i++ )
		{
			if( Base.EqualStringNoCase( pszEtiq , m_paEtiquetas[i].pszNombre ) )
			{
				iNumLinea = (int)(m_paEtiquetas[i].iLinea);
			}
		}
		return iNumLinea;
	}

	/// <summary>
	/// Stores the jump taken at the next line change; out-of-range values are ignored. Example:
	/// with 3 lines, a label after the last line maps to 3, and this check rejects it.
	/// </summary>
	public void SetSiguienteLinea( int iLin )
	{
		if( iLin < m_iNumListaLineas && iLin >= 0 )
		{
			m_iProximaLinea = iLin;
		}
	}

	/// <summary>
	/// Accepts a valid line index, or NUM_LINEA_INVALIDO to make the next break end the briefing.
	/// </summary>
	public void SetSiguienteLineaOnBreak( int iLin )
	{
		if( iLin == NUM_LINEA_INVALIDO || ( iLin >= 0 && iLin < m_iNumListaLineas )  )
		{
			m_iProximaLineaOnBreak = iLin;
		}
	}

	/// <summary>
	/// Handles a break request: picks the next line from the on-break target, stops all background
	/// processes, forces the current line to end, and clears the target. It returns true when the
	/// break ends the briefing.
	/// </summary>
	public bool NotificaBreakSolicitado()
	{
		bool bFinaliza = false;

		// Setting the next line to m_iNumListaLineas makes ActivaSiguienteLinea run past the end,
		// so the following Run reports the briefing finished.
		if( m_iProximaLineaOnBreak == NUM_LINEA_INVALIDO )
		{
			bFinaliza = true;
			m_iProximaLinea = m_iNumListaLineas;
		}
		else
		{
			bFinaliza = false;
			// A target out of range falls back to NUM_LINEA_INVALIDO, which makes the next change
			// simply move to the following line.
			if( m_iProximaLineaOnBreak < m_iNumListaLineas && m_iProximaLineaOnBreak >= 0 )
			{
				m_iProximaLinea = m_iProximaLineaOnBreak;
			}
			else
			{
				m_iProximaLinea = NUM_LINEA_INVALIDO;
			}
		}

		// Background processes are stopped before the current line is told to end.
		StopAllEjecutingBackGround();
		if( m_pLineaActual != null )
		{
			m_pLineaActual.TerminaEjecucionForzosamente();
		}

		// The on-break target is used once; a later break ends the briefing unless a new target is
		// set.
		m_iProximaLineaOnBreak = NUM_LINEA_INVALIDO;
		return bFinaliza;
	}

	/// <summary>
	/// Lets a caller know in advance whether a break would finish the briefing, using the same test
	/// as NotificaBreakSolicitado.
	/// </summary>
	public bool BreakProduciraFin()
	{
		return ( m_iProximaLineaOnBreak == NUM_LINEA_INVALIDO );
	}


	/// <summary>
	/// Returns the stored video without giving it up; it stays stored until replaced or Init runs
	/// again.
	/// </summary>
	public CPeliculaVideo DameVideoPrecargado()
	{
		return m_pVideoPrecargado;
	}

	/// <summary>
	/// Replaces the stored video; passing null or a video whose IsOk is false leaves none stored.
	/// </summary>
	public void TomaVideoPrecargado( CPeliculaVideo pVideo )
	{
		if( m_pVideoPrecargado != null )
		{
			m_pVideoPrecargado = null;
		}

		if( pVideo != null && pVideo.IsOk() )
		{
			m_pVideoPrecargado = pVideo;
		}
	}

	/// <summary>
	/// Holds whichever STARTWAVE line was last registered here; Init clears it to null.
	/// </summary>
	public CLineaBriefing_STARTWAVE GetUltimoSTARTWAVEM()
	{
		return m_pUltimoSTARTWAVEM;
	}

	public void SetUltimoSTARTWAVEM( CLineaBriefing_STARTWAVE pUltimoSTARTWAVEM )
	{
		m_pUltimoSTARTWAVEM = pUltimoSTARTWAVEM;
	}

	public void SetVolumenGuardado( float fVolumenAGuardar )
	{
		m_fVolumenGuardado = fVolumenAGuardar;
	}

	/// <summary>
	/// A negative value means nothing was saved, so the current device volume is returned. Example:
	/// never set gives -1 and the device volume; a saved 0.5 or 0 is returned as it is.
	/// </summary>
	public float GetVolumenGuardado()
	{
		float fRetVal;
		if( m_fVolumenGuardado >= 0 )
		{
			fRetVal = m_fVolumenGuardado;
		}
		else
		{
			fRetVal = Globals.g_pSoundDevice.GetVolumen();
		}
		return fRetVal;
	}


    //PRIVADAS/////////////////////////////
    private CLineaBriefing InterpretaLineaBriefing(CMsb pmsbLinea)
    {
        CLineaBriefing pLinea = null;


        CMsb pCampoInst;
        CMsb pCampoVal;

        // Field 0 is the instruction name and field 1 its value, which every line Init receives as
        // is.
        pCampoInst = pmsbLinea.GetByIndex(0);
        pCampoVal = pmsbLinea.GetByIndex(1);
        //Instruccion
        if (pCampoInst != null)
        {
            string pszInstruccion;
            pszInstruccion = pCampoInst.GetStr();
            // The names are tested one after another, with no else; because they all differ, at
            // most one branch creates the line. The names up to SETFORMATOESCRITORIO_SEIS_0 are
            // compared with Base.strcmp, zero meaning a match.
            if (Base.strcmp(pszInstruccion, "SUBTITLES") == 0)
            {
                CLineaBriefing_SUBTITLES pLineaBriefing = new CLineaBriefing_SUBTITLES();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }


            if (Base.strcmp(pszInstruccion, "CLEARSUBTITLES") == 0)
            {
                CLineaBriefing_CLEARSUBTITLES pLineaBriefing = new CLineaBriefing_CLEARSUBTITLES();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETPOS") == 0)
            {
                CLineaBriefing_SETPOS pLineaBriefing = new CLineaBriefing_SETPOS();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETESCENARIO") == 0)
            {
                CLineaBriefing_SETESCENARIO pLineaBriefing = new CLineaBriefing_SETESCENARIO();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETCAMARA") == 0)
            {
                CLineaBriefing_SETCAMARA pLineaBriefing = new CLineaBriefing_SETCAMARA();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETZOOM") == 0)
            {
                CLineaBriefing_SETZOOM pLineaBriefing = new CLineaBriefing_SETZOOM();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }


            // The paired _ON/_OFF names build the same line class and differ only in the boolean
            // passed to Init.
            if (Base.strcmp(pszInstruccion, "RUNJUEGO_ON") == 0)
            {
                CLineaBriefing_RUNJUEGO pLineaBriefing = new CLineaBriefing_RUNJUEGO();
                pLineaBriefing.Init(this, pCampoVal, true);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "RUNJUEGO_OFF") == 0)
            {
                CLineaBriefing_RUNJUEGO pLineaBriefing = new CLineaBriefing_RUNJUEGO();
                pLineaBriefing.Init(this, pCampoVal, false);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "DRAWJUEGO_ON") == 0)
            {
                CLineaBriefing_DRAWJUEGO pLineaBriefing = new CLineaBriefing_DRAWJUEGO();
                pLineaBriefing.Init(this, pCampoVal, true);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "DRAWJUEGO_OFF") == 0)
            {
                CLineaBriefing_DRAWJUEGO pLineaBriefing = new CLineaBriefing_DRAWJUEGO();
                pLineaBriefing.Init(this, pCampoVal, false);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SOUND_OFF") == 0)
            {
                CLineaBriefing_SOUND_OFF pLineaBriefing = new CLineaBriefing_SOUND_OFF();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETVOLUMEN_CERO") == 0)
            {
                CLineaBriefing_SETVOLUMEN_CERO pLineaBriefing = new CLineaBriefing_SETVOLUMEN_CERO();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "RESTOREVOLUMEN") == 0)
            {
                CLineaBriefing_RESTOREVOLUMEN pLineaBriefing = new CLineaBriefing_RESTOREVOLUMEN();
                pLineaBriefing.Init(this, pCampoVal);
                pLinea = pLineaBriefing;
            }
            if (Base.strcmp(pszInstruccion, "SETINVULNERABLE_ON") == 0)
            {
                CLineaBriefing_SETINVULNERABLE pLineaBriefing = new CLineaBriefing_SETINVULNERABLE();
                pLineaBriefing.Init(this, pCampoVal, true);
                pLinea = pLineaBriefing;
            }


            //Primero miro los STARTS
            if (Base.strcmp(pszInstruccion, "STARTGOTO") == 0)
            {
                // STARTGOTO variants pass both a TTipoStart and the matching viewer index, 0 to 6;
                // STARTGIRACAMARA and STARTSIGUEBICHO pass index 0.
                CLineaBriefing_STARTGOTO pLineaBriefing = new CLineaBriefing_STARTGOTO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_0, 0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTGIRACAMARA") == 0)
            {
                CLineaBriefing_STARTGIRACAMARA pLineaBriefing = new CLineaBriefing_STARTGIRACAMARA();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GIRA_CAMARA, 0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTGOTO1") == 0)
            {
                CLineaBriefing_STARTGOTO pLineaBriefing = new CLineaBriefing_STARTGOTO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_1, 1);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTGOTO2") == 0)
            {
                CLineaBriefing_STARTGOTO pLineaBriefing = new CLineaBriefing_STARTGOTO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_2, 2);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTGOTO3") == 0)
            {
                CLineaBriefing_STARTGOTO pLineaBriefing = new CLineaBriefing_STARTGOTO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_3, 3);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTGOTO4") == 0)
            {
                CLineaBriefing_STARTGOTO pLineaBriefing = new CLineaBriefing_STARTGOTO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_4, 4);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTGOTO5") == 0)
            {
                CLineaBriefing_STARTGOTO pLineaBriefing = new CLineaBriefing_STARTGOTO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_5, 5);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTGOTO6") == 0)
            {
                CLineaBriefing_STARTGOTO pLineaBriefing = new CLineaBriefing_STARTGOTO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_6, 6);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTSIGUEBICHO") == 0)
            {
                CLineaBriefing_STARTSIGUEBICHO pLineaBriefing = new CLineaBriefing_STARTSIGUEBICHO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.SIGUE_BICHO, 0);
                pLinea = pLineaBriefing;
            }

            // The STARTWAVE variants differ only in the TTipoStart passed, which is what separates
            // them in the background list.
            if (Base.strcmp(pszInstruccion, "STARTWAVE") == 0)
            {
                CLineaBriefing_STARTWAVE pLineaBriefing = new CLineaBriefing_STARTWAVE();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTWAVE1") == 0)
            {
                CLineaBriefing_STARTWAVE pLineaBriefing = new CLineaBriefing_STARTWAVE();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE1);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTWAVE2") == 0)
            {
                CLineaBriefing_STARTWAVE pLineaBriefing = new CLineaBriefing_STARTWAVE();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE2);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTWAVE3") == 0)
            {
                CLineaBriefing_STARTWAVE pLineaBriefing = new CLineaBriefing_STARTWAVE();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE3);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTWAVEM") == 0)
            {
                CLineaBriefing_STARTWAVE pLineaBriefing = new CLineaBriefing_STARTWAVE();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVEM);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTWAVEMFADEOUT") == 0)
            {
                CLineaBriefing_STARTWAVEMFADEOUT pLineaBriefing = new CLineaBriefing_STARTWAVEMFADEOUT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVEM_FADEOUT);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTBMP") == 0)
            {
                CLineaBriefing_STARTBMP pLineaBriefing = new CLineaBriefing_STARTBMP();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.BMP);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTFADE") == 0)
            {
                CLineaBriefing_STARTFADE pLineaBriefing = new CLineaBriefing_STARTFADE();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.FADE);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STARTVIDEO") == 0)
            {
                CLineaBriefing_STARTVIDEO pLineaBriefing = new CLineaBriefing_STARTVIDEO();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.VIDEO);
                pLinea = pLineaBriefing;
            }


            //Luego miro los WAITS
            if (Base.strcmp(pszInstruccion, "WAIT") == 0)
            {
                // WAIT lines are built with the same TTipoStart value as the matching START line,
                // for example WAITGOTO with GOTO_VISOR_0 as STARTGOTO, and WAITWAVE2 with WAVE2 as
                // STARTWAVE2.
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.SOLO_TIMER);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITGOTO") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITGIRACAMARA") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GIRA_CAMARA);
                pLinea = pLineaBriefing;
            }


            if (Base.strcmp(pszInstruccion, "WAITGOTO1") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_1);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITGOTO2") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_2);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITGOTO3") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_3);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITGOTO4") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_4);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITGOTO5") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_5);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITGOTO6") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.GOTO_VISOR_6);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITWAVE") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITWAVE1") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE1);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITWAVE2") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE2);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITWAVE3") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVE3);
                pLinea = pLineaBriefing;
            }
            // STOP lines also take the TTipoStart of the START line they share a type with: BMP,
            // FADE or WAVEM.
            if (Base.strcmp(pszInstruccion, "STOPBMP") == 0)
            {
                CLineaBriefing_STOP pLineaBriefing = new CLineaBriefing_STOP();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.BMP);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "STOPFADE") == 0)
            {
                CLineaBriefing_STOP pLineaBriefing = new CLineaBriefing_STOP();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.FADE);
                pLinea = pLineaBriefing;
            }
            
            if (Base.strcmp(pszInstruccion, "STOPWAVEM") == 0)
            {
                CLineaBriefing_STOP pLineaBriefing = new CLineaBriefing_STOP();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVEM);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITVIDEO") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.VIDEO);
                pLinea = pLineaBriefing;
            }
            if (Base.strcmp(pszInstruccion, "WAITFADE") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.FADE);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "WAITWAVEMFADEOUT") == 0)
            {
                CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                pLineaBriefing.Init(this, pCampoVal, TTipoStart.WAVEM_FADEOUT);
                pLinea = pLineaBriefing;
            }

            // Each desktop format name maps to its CGestorVentanasVisor constant.
            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_UNO_0") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_UNO_0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_DOS_0") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_DOS_0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_DOS_1") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_DOS_1);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_TRES_0") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_TRES_0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_TRES_1") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_TRES_1);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_CUATRO_0") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_CUATRO_0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_CUATRO_1") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_CUATRO_1);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_CINCO_0") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_CINCO_0);
                pLinea = pLineaBriefing;
            }

            if (Base.strcmp(pszInstruccion, "SETFORMATOESCRITORIO_SEIS_0") == 0)
            {
                CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_SEIS_0);
                pLinea = pLineaBriefing;
            }

            // The names from here on are compared without regard to case.
            if (Base.EqualStringNoCase(pszInstruccion, "STARTINTERLUDIO"))
            {
                    CLineaBriefing_STARTINTERLUDIO pLineaBriefing = new CLineaBriefing_STARTINTERLUDIO();
                    pLineaBriefing.Init(this, pCampoVal);
                    pLinea = pLineaBriefing;
            }

            //Luego miro los WAITS
            if (Base.EqualStringNoCase(pszInstruccion, "WAITINTERLUDIO"))
            {
                    CLineaBriefing_WAIT pLineaBriefing = new CLineaBriefing_WAIT();
                    pLineaBriefing.Init(this, pCampoVal, TTipoStart.INTERLUDIO);
                    pLinea = pLineaBriefing;
            }

	        if (Base.EqualStringNoCase( pszInstruccion, "WAITMENSAJETEXTO" ) )
            {
                    CLineaBriefing_WAITMENSAJETEXTO pLineaBriefing = new CLineaBriefing_WAITMENSAJETEXTO();
                    pLineaBriefing.Init(this, pCampoVal);
                    pLinea = pLineaBriefing;
            }

	        if (Base.EqualStringNoCase( pszInstruccion ,  "WAITEVENTO" ) )
            {
                    CLineaBriefing_WAITEVENTO pLineaBriefing = new CLineaBriefing_WAITEVENTO();
                    pLineaBriefing.Init(this, pCampoVal);
                    pLinea = pLineaBriefing;
            }

	        if (Base.EqualStringNoCase( pszInstruccion , "SETFORMATOESCRITORIO_LIBRE" ))
            {
                    CLineaBriefing_SETFORMATOESCRITORIO pLineaBriefing = new CLineaBriefing_SETFORMATOESCRITORIO();
                    pLineaBriefing.Init(this, pCampoVal, CGestorVentanasVisor.FORMATO_LIBRE);
                    pLinea = pLineaBriefing;
            }

	        if (Base.EqualStringNoCase( pszInstruccion , "LANZAEVENTOINTENDENCIA" )) 
            {
                    CLineaBriefing_LANZAEVENTOINTENDENCIA pLineaBriefing = new CLineaBriefing_LANZAEVENTOINTENDENCIA();
                    pLineaBriefing.Init(this, pCampoVal);
                    pLinea = pLineaBriefing;
            }

	        if (Base.EqualStringNoCase(pszInstruccion ,  "PRECARGAR_VIDEO" )) 
            {
                    CLineaBriefing_PRECARGARVIDEO pLineaBriefing = new CLineaBriefing_PRECARGARVIDEO();
                    pLineaBriefing.Init(this, pCampoVal );
                    pLinea = pLineaBriefing;
            }


	        if (Base.EqualStringNoCase( pszInstruccion ,  "IF_GOTO" ) )
            {
                    CLineaBriefing_IF_GOTO pLineaBriefing = new CLineaBriefing_IF_GOTO();
                    pLineaBriefing.Init(this, pCampoVal );
                    pLinea = pLineaBriefing;
            }

	        // GOTO, IF_GOTO and ON_ESC_GOTO get only the value field, and their label names can be
	        // resolved here because Init builds them while the label table is filled.
	        if (Base.EqualStringNoCase( pszInstruccion ,  "GOTO" ) )
            {
                    CLineaBriefing_GOTO pLineaBriefing = new CLineaBriefing_GOTO();
                    pLineaBriefing.Init(this, pCampoVal );
                    pLinea = pLineaBriefing;
            }
            if( Base.EqualStringNoCase( pszInstruccion , "ON_ESC_GOTO" ) )
            {
                    CLineaBriefing_ON_ESC_GOTO pLineaBriefing = new CLineaBriefing_ON_ESC_GOTO();
                    pLineaBriefing.Init(this, pCampoVal);
                    pLinea = pLineaBriefing;
            }

	        if (Base.EqualStringNoCase( pszInstruccion , "QUITAR_CARA" ) )
            {
                    CLineaBriefing_QUITARCARA pLineaBriefing = new CLineaBriefing_QUITARCARA();
                    pLineaBriefing.Init(this, pCampoVal);
                    pLinea = pLineaBriefing;
            }
	        if (Base.EqualStringNoCase( pszInstruccion , "CHANGEBLOCK" ) )
            {
                    CLineaBriefing_CHANGEBLOCK pLineaBriefing = new CLineaBriefing_CHANGEBLOCK();
                    pLineaBriefing.Init(this, pCampoVal);
                    pLinea = pLineaBriefing;
            }
	        if (Base.EqualStringNoCase( pszInstruccion , "ENABLEMODEL" ) )
            {
                    CLineaBriefing_ENABLEMODEL pLineaBriefing = new CLineaBriefing_ENABLEMODEL();
                    pLineaBriefing.Init( this ,pCampoVal );
                    pLinea = pLineaBriefing;
            }

	        if (Base.EqualStringNoCase( pszInstruccion , "DESTROYMAP" ) )
            {
                    CLineaBriefing_DESTROYMAP pLineaBriefing = new CLineaBriefing_DESTROYMAP();
                    pLineaBriefing.Init(this, pCampoVal );
                    pLinea = pLineaBriefing;
            }
        }

        // Null for an unknown name or a missing field 0, which makes Init fail.
        return pLinea;
    }


    private bool ActivaSiguienteLinea()
    {
        if( m_pLineaActual != null )
        {
            // The line being left is told before it stops being current.
            m_pLineaActual.NotificaUltimoRunAntesDePasarASiguienteLinea();
        }

        m_pLineaActual = null;
        // Only before the first line runs; an empty list leaves no current line, and the briefing
        // ends.
        if( m_iNumLineaActual == NUM_LINEA_INVALIDO )
        {
            if( m_iNumListaLineas > 0 )
            {
                m_pLineaActual = m_ListaLineas[0];
                m_iNumLineaActual = 0;
            }
        }
        else
        {
            // A pending jump wins over the following line and is consumed right here.
            if( m_iProximaLinea != NUM_LINEA_INVALIDO )
            {
                m_iNumLineaActual = m_iProximaLinea;
            }
            else
            {
                m_iNumLineaActual++;
            }
            m_iProximaLinea = NUM_LINEA_INVALIDO;
            if( m_iNumLineaActual < m_iNumListaLineas )
            {
                m_pLineaActual = m_ListaLineas[m_iNumLineaActual];
            }
        }

        return ( m_pLineaActual != null ? true : false );
    }
    /// <summary>
    /// Resets every field to its "nothing loaded" value, without releasing anything; Init calls it
    /// only after End has released the old state.
    /// </summary>
    private void BorraVars()
    {

        m_bRunJuego = false;
        m_bDrawJuego = false;
        m_ListaLineas = null;
        m_iNumListaLineas = 0;
        m_iNumLineaActual = NUM_LINEA_INVALIDO;
        m_pLineaActual = null;
        m_uEventoCuandoFinaliza = 0;
        m_bLanzarEventoAlFinalizar = false;
        m_pVisorSecuencias3D = null;
        m_iIdSecuenciaCaraAct = (int)TIdSecuencia3D.IDS_INVALID;
        m_iIndiceSecuenciaAct = EVisor.BAD_INDEX;

        m_iTimerMantenerCara = 0;

        m_bNotificadaFinEsperaRed = false;

        m_uCantEtiq = 0;
        m_paEtiquetas = null;

        m_iProximaLinea = NUM_LINEA_INVALIDO;
        m_iProximaLineaOnBreak = NUM_LINEA_INVALIDO;
        m_pUltimoSTARTWAVEM = null;
        m_pVideoPrecargado = null;

        // -1 marks "no saved volume" for GetVolumenGuardado.
        m_fVolumenGuardado = -1f;

    }

    /// <summary>
    /// Releases a loaded briefing: notifies the current line, empties the background list with
    /// last-run notices, and drops lines, labels and the face viewer. The current line index is
    /// left for BorraVars to reset.
    /// </summary>
    private void LiberaVars()
    {

        if( m_pLineaActual != null  )
        {
            m_pLineaActual.NotificaUltimoRunAntesDePasarASiguienteLinea();
        }

        m_CLineaBriefing_STARTGENERICO_Iter.Set( m_ListaProcesosBackGround , true );
        while( !m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd )
        {
            CLineaBriefing_STARTGENERICO pLinea = ( CLineaBriefing_STARTGENERICO )m_CLineaBriefing_STARTGENERICO_Iter;
            pLinea.NotificaUltimoRunBackGroung();
            m_CLineaBriefing_STARTGENERICO_Iter.BorraAct();
        }
        m_CLineaBriefing_STARTGENERICO_Iter.End();

        for( int i = 0 ; i < m_iNumListaLineas ; i++ )
        {
            m_ListaLineas[i] = null;
        }
        m_ListaLineas = null;
        m_iNumListaLineas = 0;
        //No hay que borrar las de la CList de STARTGENERICO, ya que se borran al acabar
        //la linea correspondiente.
        m_paEtiquetas = null;
        m_pVisorSecuencias3D = null;
    }

    /// <summary>
    /// True while a face is shown, which drives Run's face countdown.
    /// </summary>
    private bool EstoyConCara3D()
    {
        return ( ( m_iIdSecuenciaCaraAct != (int)TIdSecuencia3D.IDS_INVALID ) ? true : false );
    }

    /// <summary>
    /// Steps each background process once; a process whose EjecutaBackGround returns false gets its
    /// last-run notice and is removed, and the others are kept.
    /// </summary>
    private void RunBackGround()
    {
        m_CLineaBriefing_STARTGENERICO_Iter.Set( m_ListaProcesosBackGround , true );
        while( !m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd )
        {
            CLineaBriefing_STARTGENERICO pLinea = ( CLineaBriefing_STARTGENERICO )m_CLineaBriefing_STARTGENERICO_Iter;
            // Removal moves the iterator to the next item, so it is advanced only when the process
            // is kept.
            if( !pLinea.EjecutaBackGround() )
            {
                pLinea.NotificaUltimoRunBackGroung();
                m_CLineaBriefing_STARTGENERICO_Iter.BorraAct();
            }
            else
            {
                m_CLineaBriefing_STARTGENERICO_Iter++;
            }
        }
        m_CLineaBriefing_STARTGENERICO_Iter.End();
    }
    private void DrawBackGround(CRenderContext prc)
    {

    }
    /// <summary>
    /// Pauses every background process without removing any; DespausarBackground undoes it the same
    /// way.
    /// </summary>
    private void PausarBackground()
    {

        m_CLineaBriefing_STARTGENERICO_Iter.Set(m_ListaProcesosBackGround, true);
        while (!m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd)
        {
            CLineaBriefing_STARTGENERICO pLinea = (CLineaBriefing_STARTGENERICO)m_CLineaBriefing_STARTGENERICO_Iter;
            pLinea.Pausar();
            m_CLineaBriefing_STARTGENERICO_Iter++;
        }
        m_CLineaBriefing_STARTGENERICO_Iter.End();

    }
    private void DespausarBackground()
    {

        m_CLineaBriefing_STARTGENERICO_Iter.Set(m_ListaProcesosBackGround, true);
        while (!m_CLineaBriefing_STARTGENERICO_Iter.IsAtEnd)
        {
            CLineaBriefing_STARTGENERICO pLinea = (CLineaBriefing_STARTGENERICO)m_CLineaBriefing_STARTGENERICO_Iter;
            pLinea.Despausar();
            m_CLineaBriefing_STARTGENERICO_Iter++;
        }
        m_CLineaBriefing_STARTGENERICO_Iter.End();

    }

    /// <summary>
    /// A label is an entry with no indexed children and an ETIQ key, so an entry that carries an
    /// instruction and a value is never a label even if it has ETIQ.
    /// </summary>
    private bool EsEtiqueta( CMsb pMsb )
    {
        return ( pMsb.GetNumIndexed() == 0 && pMsb.FindKey( MSBKEY_ETIQUETA ) != null );
    }

    /// <summary>
    /// Set only by a successful Init and cleared by End; it gates Run, RunSoloBackGround and End.
    /// </summary>
    private bool m_bOk;
    private bool m_bRunJuego;						//Indica si hay que iterar el contenido de CJuego
    private bool m_bDrawJuego;						//Indica si hay que pedirle Draws a CJuego

    /// <summary>
    /// Executable lines in file order, with labels removed; label positions are indexes into this
    /// array.
    /// </summary>
    private CLineaBriefing[] m_ListaLineas;
    private int m_iNumListaLineas;
    private int m_iNumLineaActual;					//Indica la linea en curso
    /// <summary>
    /// Pending jump for the next line change, or NUM_LINEA_INVALIDO to move to the following line.
    /// </summary>
    private int m_iProximaLinea;
    /// <summary>
    /// Target line after a break; NUM_LINEA_INVALIDO means a break ends the briefing.
    /// </summary>
    private int m_iProximaLineaOnBreak;
    private CLineaBriefing m_pLineaActual;

    private uint m_uEventoCuandoFinaliza;
    private bool m_bLanzarEventoAlFinalizar;

    private CVisorSecuencias3D m_pVisorSecuencias3D;

    /// <summary>
    /// Shown face id, or IDS_INVALID when no face is shown.
    /// </summary>
    private int	m_iIdSecuenciaCaraAct;
    private int	m_iIndiceSecuenciaAct;
    /// <summary>
    /// Frames left before the face is removed: above zero counts down, zero removes it, -1 holds
    /// it.
    /// </summary>
    private int	m_iTimerMantenerCara;

    /// <summary>
    /// One-shot flag set by SetPuedesSalirDeWAITWAVE and cleared when read.
    /// </summary>
    private bool m_bNotificadaFinEsperaRed;

    /// <summary>
    /// Label count found in Init; it sizes m_paEtiquetas and bounds GetNumLineaEtiqueta.
    /// </summary>
    private uint m_uCantEtiq;
    //objetos del array no propietarios
    private TEtiqueta[] m_paEtiquetas;


    /// <summary>
    /// Background START processes, at most one per TTipoStart, stepped after line work by
    /// RunBackGround.
    /// </summary>
    private CLinkedListPtr<CLineaBriefing_STARTGENERICO> m_ListaProcesosBackGround = new CLinkedListPtr<CLineaBriefing_STARTGENERICO>();
    /// <summary>
    /// Single iterator shared by every method that walks the background list.
    /// </summary>
    private CLinkedListPtrIterator<CLineaBriefing_STARTGENERICO> m_CLineaBriefing_STARTGENERICO_Iter = new CLinkedListPtrIterator<CLineaBriefing_STARTGENERICO>();


    /// <summary>
    /// Last STARTWAVE line registered through SetUltimoSTARTWAVEM.
    /// </summary>
    private CLineaBriefing_STARTWAVE m_pUltimoSTARTWAVEM;
    private CPeliculaVideo m_pVideoPrecargado;

    /// <summary>
    /// Saved volume, negative when none has been saved.
    /// </summary>
    private float m_fVolumenGuardado;

}
