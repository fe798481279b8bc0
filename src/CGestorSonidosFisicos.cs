/*
 * Tracks looped and streamed sounds on top of a static-sound manager and a stream manager, handing
 * callers its own local ids, while one-shots are throttled, played once and not tracked. Callers
 * register up to two listener viewports with SetOyente, start sounds through the Play methods, and
 * call Run each frame so that stored volumes, viewport zoom and distance from the view centre
 * reach the engines. Two shared iterator fields walk the loop and stream lists, so each method
 * sets and ends them itself and none may run inside another's walk. Serialise writes or reads
 * settings, preloads, loops, the fli table and streams in a fixed order, and PostCarga must follow
 * a load to restart the engine sounds at their saved positions.
 */
using System;

public class CGestorSonidosFisicos : ISavRWSerialise
{
    /// <summary>
    /// Index of the main window's viewer in m_TablaVisores; 1 is the dramatic window's, and
    /// MAXVENTANASCONSONIDOS sizes the table and bounds every scan over it.
    /// </summary>
    public const int VISORVENTANAPRINCIPAL = 0;
    public const int VISORVENTANADRAMATICA = 1;
    public const int MAXVENTANASCONSONIDOS = 2;

    // Typedef struct
	private class TSonidoBuclado
    {
        /// <summary>
        /// Record of one tracked loop: nFli is the sound entry it plays, nId the static manager's
        /// handle and nIdLocal the id handed to callers; nId is replaced when PostCarga restarts
        /// the sound, nIdLocal is not.
        /// </summary>
        public uint nFli;
        public uint nId;
        public uint nIdLocal;
        /// <summary>
        /// Volume given by the caller before distance, zoom and master scaling; Run recomputes the
        /// engine volume from it each frame.
        /// </summary>
        public float fOrgVolume;
        /// <summary>
        /// True for loops started with world positions (PlayLoopVector, PlayLoopPos), which Run
        /// attenuates and pans by distance; false for global and scenario loops, which only get
        /// zoom and master scaling.
        /// </summary>
        public bool bFocused;
        /// <summary>
        /// Scenario used to find the viewer; -1 marks a global loop that ignores viewers.
        /// </summary>
        public int iEscenario;
        /// <summary>
        /// Number of valid entries in pvec3WorldPos; 0 for non-positional loops, whose array is
        /// null.
        /// </summary>
        public int iNumvec3WorldPos;
        /// <summary>
        /// Playback position last read from the engine, saved so PostCarga can resume from it.
        /// </summary>
        public uint uPosActual;
        public uint TipoSonidoFisico;
        public bool bSonandoAhora;
        /// <summary>
        /// Map position last computed for the sound: the point itself, or the point on the polyline
        /// nearest the view centre.
        /// </summary>
        public TVector2 vec2PosEnCoordsDeMapa;
        public TVector3[] pvec3WorldPos;

        #region implicit code
        public int Serialise(ISavRW _pRW)
        {
            // Fields are read or written in this fixed order, which is the save format; adding or
            // reordering fields changes it for existing saves.
            nFli = _pRW.savType(nFli);
            nId = _pRW.savType(nId);
            nIdLocal = _pRW.savType(nIdLocal);
            fOrgVolume = _pRW.savType(fOrgVolume);
            bFocused = _pRW.savType(bFocused);
            iEscenario = _pRW.savType(iEscenario);
            iNumvec3WorldPos = _pRW.savType(iNumvec3WorldPos);
            uPosActual = _pRW.savType(uPosActual);
            TipoSonidoFisico = _pRW.savType(TipoSonidoFisico);
            bSonandoAhora = _pRW.savType(bSonandoAhora);
            vec2PosEnCoordsDeMapa = _pRW.savType(vec2PosEnCoordsDeMapa);
            pvec3WorldPos = _pRW.savStandardSerialise(pvec3WorldPos);

            return 0;
        }
        public TSonidoBuclado()
        {
        }
        #endregion implicit code
    }

    // Typedef struct
	private class TSonidoStream
    {
        /// <summary>
        /// uId is the stream manager's handle, replaced on reload; uIdLocal is the id handed to
        /// callers and stays stable.
        /// </summary>
        public uint uId;
        public uint uIdLocal;
        public float fOrgVolume;
        /// <summary>
        /// Set by PauseStream so that a global Unpause leaves this stream paused.
        /// </summary>
        public bool bPausadoPorElJuego;
        public uint uPosActual;
        /// <summary>
        /// File name, a comma and the volume type's name, which PostCarga splits back apart to
        /// restart the stream.
        /// </summary>
        public string sNameAndType;

        #region implicit code
        public int Serialise(ISavRW _pRW)
        {
            uId = _pRW.savType(uId);
            uIdLocal = _pRW.savType(uIdLocal);
            fOrgVolume = _pRW.savType(fOrgVolume);
            bPausadoPorElJuego = _pRW.savType(bPausadoPorElJuego);
            uPosActual = _pRW.savType(uPosActual);
            sNameAndType = _pRW.savType(sNameAndType);

            return 0;
        }
        public TSonidoStream()
        {
        }
        #endregion implicit code
    }




    /// <summary>
    /// Set only after Init succeeds and cleared by End; End skips releasing anything while it is
    /// false.
    /// </summary>
    bool m_bOk;
    bool m_bPaused;
    float m_fVolume;
    /// <summary>
    /// Last issued local ids for loops and streams; each new id is the counter plus one, skipping 0
    /// on wrap, so 0 can signal failure. After BorraVars the first id issued is 2.
    /// </summary>
    uint m_uNextId;
    uint m_uNextIdStream;
    /// <summary>
    /// Shared iterators used by nearly every method; each walk sets one on its list and ends it
    /// before returning, so methods using the same iterator cannot be nested.
    /// </summary>
    CLinkedListPtrIterator<TSonidoBuclado> m_TSonidoBuclado_Iter = new CLinkedListPtrIterator<TSonidoBuclado>();
    CLinkedListPtrIterator<TSonidoStream> m_TSonidoStream_Iter = new CLinkedListPtrIterator<TSonidoStream>();
    /// <summary>
    /// One listener entry per window, filled by SetOyente and searched by GetInfoVisorSonidos.
    /// </summary>
    TInfoVisorSonidos[] m_TablaVisores = Arrays.NewArray<TInfoVisorSonidos>(MAXVENTANASCONSONIDOS);
	CLinkedListPtr<TSonidoBuclado> m_ListaSonidosBuclados = new CLinkedListPtr<TSonidoBuclado>();
    /// <summary>
    /// Fli numbers preloaded through PreloadSound, kept so a save can replay the preloads.
    /// </summary>
    CLinkedList<uint> m_ListaDePreloads = new CLinkedList<uint>();
    CLinkedListPtr<TSonidoStream> m_ListaDeSonidosStream = new CLinkedListPtr<TSonidoStream>();

    /*
	// Constructores/Destructores
	 */

	public CGestorSonidosFisicos()
	{
		m_bOk = false;
	}

    /*
	// Metodos publicos
	 */

    public int Init(string pszBasePath)
	{
		// Calling End first releases whatever a previous Init left, so Init can be called again;
		// BorraVars then resets volume, counters and viewers before the lists are initialised.
		End();
		int iRet = 1;

		BorraVars();

		// Succeeds only if all three list inits return 0; on any failure the partial state is
		// released and 1 is returned.
		if ((m_ListaSonidosBuclados.Init() == 0)
		&& (m_ListaDePreloads.Init() == 0)
		&& (m_ListaDeSonidosStream.Init() == 0))
		{
			iRet = 0;
			m_bOk = true;
		}

		if (iRet != 0)
		{
			LiberaVars();
		}

		return iRet;
	}

    public void End()
	{
		if (IsOk())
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
    /// Per-frame update: captures each loop's and stream's playback position for saving and pushes
    /// recomputed volumes to the engines, so changes from SetVol, UpdateLoop* and viewer updates
    /// take effect here.
    /// </summary>
    public void Run()
	{
		TEntradaFli.ResetTablaFlis();

        m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);
        m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

		while (!m_TSonidoBuclado_Iter.IsAtEnd)
		{
            TSonidoBuclado p_TBuclado = m_TSonidoBuclado_Iter;
            float fAuxVolume = 0.0f;
            float fAuxPan = 0.0f;

            p_TBuclado.uPosActual = Globals.g_pGestorStatic.GetCurrentPosition(p_TBuclado.nId);
            fAuxVolume = p_TBuclado.fOrgVolume;

            if (p_TBuclado.bFocused)
            {
                // Positional loop: volume starts at the caller's value and is scaled by distance
                // from the view centre and viewer zoom, and the nearest map point is stored.
                // Example: a view rect at (0,0) of size 800x600 has centre (400,300); a point
                // mapped to (600,300) at zoom 1 gives 0.75 of the original volume and pan 0.25.
                p_TBuclado.vec2PosEnCoordsDeMapa = CalcVolYPan(p_TBuclado.iEscenario, null, p_TBuclado.pvec3WorldPos, p_TBuclado.iNumvec3WorldPos, ref fAuxVolume, ref fAuxPan);

                float fAuxFinalVolume = fAuxVolume * m_fVolume;

                Globals.g_pGestorStatic.SetVolumen(p_TBuclado.nId, fAuxFinalVolume);
                Globals.g_pGestorStatic.SetPan(p_TBuclado.nId, fAuxPan);
            }
            else
            {
                // Non-positional loop: global loops (-1) keep full volume; scenario loops take the
                // viewer's zoom volume, or drop to 0 when no active viewer covers the scenario.
                // Pan is left as UpdateLoopGenerica or the start call set it.
                float fZoomToApply = 1.0f;

                if (p_TBuclado.iEscenario != -1)
                {
                    TInfoVisorSonidos pInfoVisor = GetInfoVisorSonidos(p_TBuclado.iEscenario);

                    if (pInfoVisor != null && pInfoVisor.m_Activa)
                    {
                        fZoomToApply = pInfoVisor.m_fZoomVolume;
                    }
                    else
                    {
                        fZoomToApply = 0.0f;
                    }
                }

                // Example: original 0.8, viewer zoom 0.5 (zoom volume 0.5) and master 1 give 0.4.
                float fFinalVol = fAuxVolume * fZoomToApply * m_fVolume;

                Globals.g_pGestorStatic.SetVolumen(p_TBuclado.nId, fFinalVol);
            }

			m_TSonidoBuclado_Iter++;
        }

        m_TSonidoBuclado_Iter.End();

        while (!m_TSonidoStream_Iter.IsAtEnd)
        {
            TSonidoStream p_TStreamFull = m_TSonidoStream_Iter;

            // Streams get their stored volume without the master volume; SetVolStream changes
            // reach the engine here.
            p_TStreamFull.uPosActual = Globals.g_pGestorSonidosStream.GetCurrentPosition(p_TStreamFull.uId);

            Globals.g_pGestorSonidosStream.SetVol(p_TStreamFull.uId, p_TStreamFull.fOrgVolume);

            m_TSonidoStream_Iter++;
        }

        m_TSonidoStream_Iter.End();
    }

    public void Pause()
    {
		// Only sounds in the two lists are paused here; streams started with PlayStream are not in
		// them.
		m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);
		m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

		while (!m_TSonidoBuclado_Iter.IsAtEnd)
		{
			TSonidoBuclado p_TBuclado = m_TSonidoBuclado_Iter;

			Globals.g_pGestorStatic.Pausa(p_TBuclado.nId);

			m_TSonidoBuclado_Iter++;
		}

		m_TSonidoBuclado_Iter.End();

		while (!m_TSonidoStream_Iter.IsAtEnd)
		{
			TSonidoStream p_TStream = m_TSonidoStream_Iter;

			Globals.g_pGestorSonidosStream.Pause(p_TStream.uId);

			m_TSonidoStream_Iter++;
		}

        m_TSonidoStream_Iter.End();

		StopAllPuntuales();

		m_bPaused = true;
	}

    public void Unpause()
    {
		m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);
		m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

		while (!m_TSonidoBuclado_Iter.IsAtEnd)
		{
			TSonidoBuclado p_TBuclado = m_TSonidoBuclado_Iter;

			Globals.g_pGestorStatic.Reanuda(p_TBuclado.nId);

			m_TSonidoBuclado_Iter++;
		}

		m_TSonidoBuclado_Iter.End();

		while (!m_TSonidoStream_Iter.IsAtEnd)
		{

			TSonidoStream p_TStream = m_TSonidoStream_Iter;

			// Streams paused individually with PauseStream stay paused; every other tracked stream
			// resumes.
			if (!p_TStream.bPausadoPorElJuego)
			{
				Globals.g_pGestorSonidosStream.UnPause(p_TStream.uId);
			}

			m_TSonidoStream_Iter++;
		}

		m_TSonidoStream_Iter.End();

		m_bPaused = false;
	}

    public bool IsPaused()
    {
        return m_bPaused;
    }

    public void SetVolume(float fVol)
    {
        m_fVolume = fVol;

    }

    public float GetVolume()
    {
        return m_fVolume;
    }

    // Para configurar el punto de escucha (mundo)
    public void SetOyente(int iNumVisor, bool bActiva, CTransformacionMundo pTransformacionMundo, TRect pRectVisor, float fZoomVisor, int iEscenario)
    {
		// Indices at or above MAXVENTANASCONSONIDOS are ignored. Deactivating only clears
		// m_Activa, keeping the last rectangle, zoom and scenario.
		if (iNumVisor < MAXVENTANASCONSONIDOS)
		{
			m_TablaVisores[iNumVisor].m_Activa = bActiva;
			if (bActiva)
			{
				m_TablaVisores[iNumVisor].m_RectVision = pRectVisor;
                m_TablaVisores[iNumVisor].m_TransformacionMundo.CopyFrom(pTransformacionMundo);
				m_TablaVisores[iNumVisor].m_fZoom = fZoomVisor;
				// Zoom volume is the zoom capped at 1: zoom 0.5 halves volumes, while zoom 3 keeps
				// them at full and only steepens distance falloff in CalcVolYPan.
				m_TablaVisores[iNumVisor].m_fZoomVolume = (m_TablaVisores[iNumVisor].m_fZoom > 1.0f) ? 1.0f : m_TablaVisores[iNumVisor].m_fZoom;
				m_TablaVisores[iNumVisor].m_iEscenario = iEscenario;
			}
		}
	}

    /// <summary>
    /// Global variants pass scenario -1, which skips the viewer lookup so only the master volume
    /// scales the sound.
    /// </summary>
    public uint PlayOneShotGlobal(uint nFli, float fVol, float fPan, uint TipoSonidoFisico)
    {
        return PlayOneShotGenerica(nFli, -1, fVol, fPan, TipoSonidoFisico);
    }

    public uint PlayLoopGlobal(uint nFli, float fVol, float fPan, uint TipoSonidoFisico)
    {
        return PlayLoopGenerica(nFli, -1, fVol, fPan, TipoSonidoFisico);
    }

    public void UpdateLoopGlobal(uint nId, float fVol, float fPan)
    {
        UpdateLoopGenerica(nId, -1, fVol, fPan);
    }

    /// <summary>
    /// Scenario variants scale volume by the zoom volume of the viewer showing iEscenario, or
    /// silence the sound when no active viewer covers it.
    /// </summary>
    public uint PlayOneShotEscenario(uint nFli, int iEscenario, float fVol, float fPan, uint TipoSonidoFisico)
    {
        return PlayOneShotGenerica(nFli, iEscenario, fVol, fPan, TipoSonidoFisico);
    }

    public uint PlayLoopEscenario(uint nFli, int iEscenario, float fVol, float fPan, uint TipoSonidoFisico)
    {
        return PlayLoopGenerica(nFli, iEscenario, fVol, fPan, TipoSonidoFisico);
    }

    public void UpdateLoopEscenario(uint nId, int iEscenario, float fVol, float fPan)
    {
        UpdateLoopGenerica(nId, iEscenario, fVol, fPan);
    }

    /// <summary>
    /// Plays a positional one-shot without tracking it: volume and pan come from the position's
    /// distance to the view centre, and the sound is skipped, returning 0, when that volume times
    /// the master is under 0.1 or when the fli entry refuses to replay.
    /// </summary>
    public uint PlayOneShotPos(uint nFli, TVector3 pPos, uint iEscenario, float fVol, uint TipoSonidoFisico, string pszId = null)
	{
		bool bSonando = false;
		uint uiRet = 0; // id == 0, no se ha reproducido el sonido.
		float fAuxVol = fVol;
		float fAuxPan = 0.0f;
		CalcVolYPan((int)iEscenario, null, pPos, ref fAuxVol, ref fAuxPan);
		float fFinalVol = fAuxVol * m_fVolume;
		
		//Ignorar sonidos q estén apagados por el volumen global
		if (fFinalVol >= 0.1f)
		{
			bSonando = true;
			TEntradaFli pEntradaFli = TEntradaFli.GetFliInfo(nFli);

			if (pEntradaFli != null)
			{
				bSonando = false;
				// Throttle: a non-multiple fli plays only while bTocado is false and then latches
				// it; a multiple fli replays once uNumMilisegundosEspera has passed since
				// uLastTime, and the unsigned subtraction still gives the elapsed time when
				// timeGetTime wraps. Example: uLastTime 1000 and wait 200 block at 1150 (gap 150)
				// and play at 1250.
				if (!pEntradaFli.bFliMultiple)
				{
					if (!pEntradaFli.bTocado)
					{
						pEntradaFli.bTocado = true;
						bSonando = true;
					}
				}
				else
				{
					uint uAhora = UtWin32.timeGetTime();
					if (pEntradaFli.bTocado)
					{
						if ((uAhora - pEntradaFli.uLastTime) >= pEntradaFli.uNumMilisegundosEspera)
						{
							pEntradaFli.uLastTime = uAhora;
							bSonando = true;
						}
					}
					else
					{
						pEntradaFli.uLastTime = uAhora;
						pEntradaFli.bTocado = true;
						bSonando = true;
					}
				}
				if (bSonando)
				{

					// Loop flag 0 requests a single play; the engine handle is returned directly,
					// so callers use it with StopOneShot and SonandoStaticNoBuclado rather than
					// the local-id methods.
					uiRet = Globals.g_pGestorStatic.PlaySonidoEstatico(nFli, TipoSonidoFisico, 0, fAuxPan, fFinalVol, pszId);

				}
			}
		}
		if (!bSonando)
		{
			return 0;
		}

		return uiRet;
	}

    public uint PlayLoopPos(uint nFli, TVector3 pPos, uint iEscenario, float fVol, uint TipoSonidoFisico)
    {
        // Wraps the single position in a one-element array so it follows the polyline path with
        // one point.
        TVector3[] aPosVector = new TVector3[1];
        aPosVector[0] = pPos;
        return PlayLoopVector(nFli, aPosVector, 1, iEscenario, fVol, TipoSonidoFisico);
    }

    /// <summary>
    /// Starts and tracks a positional loop over a polyline of world points. Unlike one-shots there
    /// is no 0.1 volume cutoff, so a far sound still starts silent and Run raises it as the view
    /// approaches. Returns the new local id, or 0 when the fli is unregistered or throttled.
    /// </summary>
    public uint PlayLoopVector(uint nFli, TVector3[] pPos, int iNumPoint, uint iEscenario, float fVol, uint TipoSonidoFisico)
    {
        bool bSonando = false;
        uint uAhora = UtWin32.timeGetTime();
        float fAuxPan = 0.0f;
        TEntradaFli pEntradaFli = TEntradaFli.GetFliInfo(nFli);
        float fAuxVol = 0.0f;
        TSonidoBuclado pSonidoBuclado = null;

        fAuxVol = fVol;

        if (pEntradaFli != null)
        {
            if (!pEntradaFli.bFliMultiple)
            {
                if (!pEntradaFli.bTocado)
                {
                    pEntradaFli.bTocado = true;
                    bSonando = true;
                }
            }
            else
            {
                if (pEntradaFli.bTocado)
                {
                    if ((uAhora - pEntradaFli.uLastTime) >= pEntradaFli.uNumMilisegundosEspera)
                    {
                        pEntradaFli.uLastTime = uAhora;
                        bSonando = true;
                    }
                }
                else
                {
                    pEntradaFli.uLastTime = uAhora;
                    pEntradaFli.bTocado = true;
                    bSonando = true;
                }
            }

            if (bSonando)
            {
                pSonidoBuclado = new TSonidoBuclado();
                if (pSonidoBuclado != null)
                {

                    pSonidoBuclado.vec2PosEnCoordsDeMapa = CalcVolYPan((int)iEscenario, null, pPos, iNumPoint, ref fAuxVol, ref fAuxPan);

                    pSonidoBuclado.nFli = nFli;
                    // The engine gets the attenuated volume times master, while fOrgVolume keeps
                    // the caller's value so Run can recompute from it.
                    pSonidoBuclado.nId = Globals.g_pGestorStatic.PlaySonidoEstatico(nFli, TipoSonidoFisico, 1, fAuxPan, fAuxVol * m_fVolume, null);
                    pSonidoBuclado.uPosActual = Globals.g_pGestorStatic.GetCurrentPosition(pSonidoBuclado.nId);
                    // The counter wraps past 0 back to 1: from uint.MaxValue the next id is 1, so
                    // 0 is never issued.
                    pSonidoBuclado.nIdLocal = m_uNextId = (m_uNextId + 1 == 0) ? 1 : m_uNextId + 1;
                    pSonidoBuclado.fOrgVolume = fVol;
                    pSonidoBuclado.bFocused = true;
                    pSonidoBuclado.iEscenario = (int)iEscenario;
                    pSonidoBuclado.bSonandoAhora = true;
                    pSonidoBuclado.TipoSonidoFisico = TipoSonidoFisico;
                    pSonidoBuclado.iNumvec3WorldPos = iNumPoint;

                    // The points are copied into a new array owned by the record, so the caller's
                    // array itself is not kept.
                    pSonidoBuclado.pvec3WorldPos = new TVector3[iNumPoint];

                    for (int i = 0; i < iNumPoint; i++)
                    {
                        pSonidoBuclado.pvec3WorldPos[i] = pPos[i];
                    }
                    
                    m_ListaSonidosBuclados.Inserta(pSonidoBuclado); 
                }

            }
        }

        if ((!bSonando) || (pSonidoBuclado == null))
        {
            return 0;
        }

        return pSonidoBuclado.nIdLocal;
    }

    /// <summary>
    /// Updates a tracked loop's stored volume and scenario, and its position only when it has
    /// exactly one point; polyline loops keep their points. Changes reach the engine at the next
    /// Run, and an id of 0 or an unknown id does nothing.
    /// </summary>
    public void UpdateLoopPos(uint nId, TVector3 pNewPos, uint iEscenario, float fVol)
    {
        float fAuxVol = fVol;

        if (nId > 0)
        {
            m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

            bool bBusqueda = false;

            // The search stops at the first match without advancing, leaving the iterator on it
            // until End.
            while (!m_TSonidoBuclado_Iter.IsAtEnd && !bBusqueda)
            {
                TSonidoBuclado pBuscado = m_TSonidoBuclado_Iter;

                bBusqueda = (pBuscado.nIdLocal == nId);

                if (bBusqueda)
                {
                    pBuscado.fOrgVolume = fAuxVol;
                    if (pBuscado.iNumvec3WorldPos == 1)
                    {
                        pBuscado.pvec3WorldPos[0] = pNewPos;
                    }

                    pBuscado.iEscenario = (int)iEscenario;
                }
                else
                {
                    m_TSonidoBuclado_Iter++;
                    
                }
            }

            m_TSonidoBuclado_Iter.End();
        }
    }

    /// <summary>
    /// Streams started here are not tracked: the engine's handle is returned, and the NoLoop and
    /// NoBuclado methods take it.
    /// </summary>
    public uint PlayStream(string pSoundFileName, OriginalGame.VolumeType aVolumeType, float fVol = 1f)
    {
        return Globals.g_pGestorSonidosStream.Play(pSoundFileName, aVolumeType, fVol);
    }

	public uint PlayStreamLoop(string pSoundFileName, OriginalGame.VolumeType aVolumeType, float fVol = 1f)
    {
		TSonidoStream pSonidoStream = new TSonidoStream();

		if (pSonidoStream != null)
		{
			pSonidoStream.uId = 0;
			// The volume type is stored by name so PostCarga can turn it back into a type on
			// reload.
			pSonidoStream.sNameAndType = pSoundFileName + "," + CPreferencias.GetVolumeName(aVolumeType);
			pSonidoStream.bPausadoPorElJuego = false;
			pSonidoStream.fOrgVolume = fVol;
			pSonidoStream.uId = Globals.g_pGestorSonidosStream.PlayLoop(pSoundFileName, aVolumeType, fVol);
			// A local id is consumed even if the engine fails to start the stream; only a nonzero
			// engine handle puts the record in the list, otherwise 0 is returned.
			pSonidoStream.uIdLocal = m_uNextIdStream = (m_uNextIdStream + 1 == 0) ? 1 : m_uNextIdStream + 1;

			if (pSonidoStream.uId != 0)
			{
				m_ListaDeSonidosStream.Inserta(pSonidoStream);
			}
			else
			{
				pSonidoStream = null;
			}
		}
		if (pSonidoStream == null)
		{
			return 0;
		}
		else
		{
			return pSonidoStream.uIdLocal;
		}
	}

    public void PauseStream(uint uIdLocal)
    {
        TSonidoStream p_Sonido = null;

        // Unknown local ids are ignored.
        if (GetSonidoStream(uIdLocal, ref p_Sonido))
        {
            Globals.g_pGestorSonidosStream.Pause(p_Sonido.uId);
            p_Sonido.bPausadoPorElJuego = true;
        }
    }

    public void UnpauseStream(uint uIdLocal)
    {
        TSonidoStream p_Sonido = null;

        if (GetSonidoStream(uIdLocal, ref p_Sonido))
        {
            Globals.g_pGestorSonidosStream.UnPause(p_Sonido.uId);
            p_Sonido.bPausadoPorElJuego = false;
        }
    }

    public void SetVolStream(uint uIdLocal, float fVol)
    {
        TSonidoStream p_Sonido = null;

        if (GetSonidoStream(uIdLocal, ref p_Sonido))
        {
            // Only stored; Run sends it to the stream manager on the next frame.
            p_Sonido.fOrgVolume = fVol;
        }
    }

    public void SetVolStreamNoLoop(uint uId, float fVol)
    {
        Globals.g_pGestorSonidosStream.SetVol(uId, fVol);
    }

    /// <summary>
    /// Stops and removes the tracked stream with this local id; 0 or an unknown id does nothing.
    /// </summary>
    public void StopStream(uint uIdLocal)
    {
        if (uIdLocal > 0)
        {
            m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

            bool bBusqueda = false;

            while (!m_TSonidoStream_Iter.IsAtEnd && !bBusqueda)
            {
                TSonidoStream pSonidoStream = m_TSonidoStream_Iter;
                bBusqueda = (pSonidoStream.uIdLocal == uIdLocal);

                if (bBusqueda)
                {
                    Globals.g_pGestorSonidosStream.Stop(pSonidoStream.uId);

                    pSonidoStream = null;

                    // BorraAct removes the current entry, and bBusqueda ends the loop so the
                    // iterator is not advanced afterwards.
                    m_TSonidoStream_Iter.BorraAct();
                }
                else
                {
                    m_TSonidoStream_Iter++;
                }
            }

            m_TSonidoStream_Iter.End();
        }
    }

    public void StopStreamNoBuclado(uint uId)
    {
        if (uId > 0)
        {
            Globals.g_pGestorSonidosStream.Stop(uId);
        }
    }

    public void StopAllStream()
    {
		// Drops every tracked entry without stopping each one, then a single
		// StopAllQueEstenSonando call handles the engine side; the loop relies on BorraAct leaving
		// the iterator on the next entry.
		m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

		while (!m_TSonidoStream_Iter.IsAtEnd)
		{
			TSonidoStream pSonidoStream = m_TSonidoStream_Iter;

			m_TSonidoStream_Iter.BorraAct();
		}

		m_TSonidoStream_Iter.End();

		Globals.g_pGestorSonidosStream.StopAllQueEstenSonando();
	}

    public void StopOneShot(uint uId)
    {
        // Takes the engine handle returned by a one-shot, not a local id.
        Globals.g_pGestorStatic.StopPlay(uId);
    }

    public void StopAllPuntuales()
    {
    }

    /// <summary>
    /// Stops and removes the loop with this local id and clears its fli entry's bTocado and
    /// uLastTime, so a non-multiple fli can be played again and a multiple one skips its wait.
    /// </summary>
    public void StopLoop(uint nIdLocal)
    {
		if (nIdLocal > 0)
		{
			m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

			bool bBusqueda = false;

			while (!m_TSonidoBuclado_Iter.IsAtEnd && !bBusqueda)
			{
				TSonidoBuclado pSonidoBuclado = m_TSonidoBuclado_Iter;
				bBusqueda = (pSonidoBuclado.nIdLocal == nIdLocal);

				if (bBusqueda)
				{
					Globals.g_pGestorStatic.StopPlay(pSonidoBuclado.nId);

					TEntradaFli pEntrada = TEntradaFli.GetFliInfo(pSonidoBuclado.nFli);
					pEntrada.bTocado = false;
					pEntrada.uLastTime = 0;

                    pSonidoBuclado.pvec3WorldPos = null;
                    pSonidoBuclado = null;

					m_TSonidoBuclado_Iter.BorraAct();
				}
				else
				{
					m_TSonidoBuclado_Iter++;
				}
			}

			m_TSonidoBuclado_Iter.End();
		}
	}

    /// <summary>
    /// Stops and removes every tracked loop; unlike StopLoop, the fli entries keep their bTocado
    /// and uLastTime.
    /// </summary>
    public void StopAllLoop()
    {
        m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

        while (!m_TSonidoBuclado_Iter.IsAtEnd)
        {
            TSonidoBuclado pSonidoBuclado = m_TSonidoBuclado_Iter;

            Globals.g_pGestorStatic.StopPlay(pSonidoBuclado.nId);

            pSonidoBuclado.pvec3WorldPos = null;
            pSonidoBuclado = null;

            m_TSonidoBuclado_Iter.BorraAct();
        }

        m_TSonidoBuclado_Iter.End();
    }

    /// <summary>
    /// Maps a local id to the engine handle; false for unknown ids.
    /// </summary>
    public bool SonandoStatic(uint uIdLocal)
    {
        bool bRet = false;
        TSonidoBuclado pSonidoBuclado = null;
        
        if (GetSonidoBuclado(uIdLocal, ref pSonidoBuclado))
        {
            bRet = Globals.g_pGestorStatic.EstaSonando(pSonidoBuclado.nId);
        }

        return bRet;
    }

    public bool SonandoStaticNoBuclado(uint uId)
    {
        return Globals.g_pGestorStatic.EstaSonando(uId);
    }

    public bool SonandoStream(uint uIdLocal)
    {
        bool bRet = false;
        TSonidoStream pSonidoStream = null;

        if (GetSonidoStream(uIdLocal, ref pSonidoStream))
        {
            bRet = Globals.g_pGestorSonidosStream.Sonando(pSonidoStream.uId);
        }

        return bRet;
    }

    public bool SonandoStreamNoBuclado(uint uId)
    {
        return Globals.g_pGestorSonidosStream.Sonando(uId);
    }

    public bool EstaFliRegistrado(uint uFli)
    {
		return (TEntradaFli.GetFliInfo(uFli) != null);
	}

    /// <summary>
    /// Registers a fli for preloading and asks the sound data manager to load it. Returns 1 only
    /// when adding to the preload list fails; a fli of 0, an unregistered fli or one already
    /// preloaded returns 0 without doing anything.
    /// </summary>
    public int PreloadSound(uint nFli)
    {
        int iRet = 1;
        TEntradaFli pEntradaFli = TEntradaFli.GetFliInfo(nFli);
        if ((nFli != 0) && (pEntradaFli != null))
        {
            if (!pEntradaFli.bEstaPrecargado)
            {
                if (m_ListaDePreloads.Inserta(nFli))
                {
                    pEntradaFli.bEstaPrecargado = true;
                    Globals.g_pGestorDatosSonido.PrecargarSonido(nFli);
                    iRet = 0;
                }
            }
            else
            {
                // Ya estaba precargado el sonido, no hacemos nada.
                iRet = 0;
            }
        }
        else
        {
            iRet = 0;
        }

        return iRet;
    }

    /// <summary>
    /// Empties the preload list and clears every entry's preloaded flag so later PreloadSound calls
    /// load again; loaded data is released by ClearPreloads, not here.
    /// </summary>
    public void ResetPreloading()
    {
        m_ListaDePreloads.Init();

		for (int i=0; i<TEntradaFli.s_aInfoFli.Length; ++i)
		{
			TEntradaFli.s_aInfoFli[i].bEstaPrecargado = false;
		}
    }

    /// <summary>
    /// Frequency goes to the engine at once, unlike volume, which SetVol only stores for Run.
    /// </summary>
    public void SetFreq(uint uIdLocal, float fFreq)
    {
        if (uIdLocal > 0)
        {
            m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

            bool bBusqueda = false;
            TSonidoBuclado pBuscado; // Value is initialized in iterator.

            while (!m_TSonidoBuclado_Iter.IsAtEnd && !bBusqueda)
            {
                pBuscado = m_TSonidoBuclado_Iter;

                bBusqueda = (pBuscado.nIdLocal == uIdLocal);

                if (bBusqueda)
                {
                    Globals.g_pGestorStatic.SetFrecuencia(pBuscado.nId, fFreq);
                }
                else
                {
                    m_TSonidoBuclado_Iter++;
                }
            }

            m_TSonidoBuclado_Iter.End();
        }
    }

    /// <summary>
    /// Stores the caller volume; Run applies attenuation, zoom and master to it on the next frame.
    /// </summary>
    public void SetVol(uint uIdLocal, float fVol)
    {
        if (uIdLocal > 0)
        {
            m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

            bool bBusqueda = false;
            TSonidoBuclado pBuscado; // Value is initialized in iterator.

            while (!m_TSonidoBuclado_Iter.IsAtEnd && !bBusqueda)
            {
                pBuscado = m_TSonidoBuclado_Iter;

                bBusqueda = (pBuscado.nIdLocal == uIdLocal);

                if (bBusqueda)
                {
                    pBuscado.fOrgVolume = fVol;
                }
                else
                {
                    m_TSonidoBuclado_Iter++;
                }
            }

            m_TSonidoBuclado_Iter.End();
        }
    }

	#region ISavRWSerialise implementation

    /// <summary>
    /// The four blocks are written and read in the same order; a change to one side must be
    /// mirrored on the other or loading misreads everything after it.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
		if (_pRW.IsWriting())
		{
			GrabaSonidosPrecargados(_pRW);
			GrabaSonidosBuclados(_pRW);
			GrabaTablaFlis(_pRW);
			GrabaSonidosStream(_pRW);
		}
		else
		{
			// Loading only rebuilds records; the nId and uId saved with them refer to the previous
			// session until PostCarga restarts them.
			CargaSonidosPrecargados(_pRW);
			CargaSonidosBuclados(_pRW);
			CargaTablaFlis(_pRW);
			CargaSonidosStream(_pRW);
		}

		return 0;
    }

	/// <summary>
	/// Must run after a load: restarts each saved loop silent and at pan 0 from its saved position,
	/// with Run later restoring its volume (and pan for positional loops), then restarts each
	/// stream from its stored file name and volume type.
	/// </summary>
	public void PostCarga()
	{
		m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);
		m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

		while (!m_TSonidoBuclado_Iter.IsAtEnd)
		{
			TSonidoBuclado p_TBuclado = m_TSonidoBuclado_Iter;

			p_TBuclado.nId = Globals.g_pGestorStatic.PlaySonidoEstatico(p_TBuclado.nFli, p_TBuclado.TipoSonidoFisico, /*LOOP*/1, 0.0f, 0.0f, null);
			Globals.g_pGestorStatic.SetCurrentPosition(p_TBuclado.nId, p_TBuclado.uPosActual);

			m_TSonidoBuclado_Iter++;
		}

		m_TSonidoBuclado_Iter.End();

		while (!m_TSonidoStream_Iter.IsAtEnd)
		{
			TSonidoStream p_TStreamFull = m_TSonidoStream_Iter;

			// Streams paused by the game restart silent. They are then paused directly, and
			// fOrgVolume is kept so that Run does not lose it.
			float fAuxVol = (p_TStreamFull.bPausadoPorElJuego) ? 0.0f : p_TStreamFull.fOrgVolume;

			string[] sValues = p_TStreamFull.sNameAndType.Split(',');
			// Entries without a comma fall back to volume type 0.
			OriginalGame.VolumeType eVolType = ((sValues.Length > 1) ? CPreferencias.GetVolumeType(sValues[1]) : 0);

			p_TStreamFull.uId = Globals.g_pGestorSonidosStream.PlayLoop(sValues[0], eVolType, fAuxVol, p_TStreamFull.uPosActual);

			// A stream that failed to restart keeps uId 0.
			if ((p_TStreamFull.uId != 0) && (p_TStreamFull.bPausadoPorElJuego))
			{
				Globals.g_pGestorSonidosStream.Pause(p_TStreamFull.uId);
			}

			m_TSonidoStream_Iter++;
		}

        m_TSonidoStream_Iter.End();
    }
    #endregion ISavRWSerialise implementation

    #region ISerialisable implementation

    /// <summary>
    /// On read, BorraVars first resets volume, counters and viewers. Everything after m_bOk is
    /// written only when the manager was initialised, and is read only then.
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
			m_fVolume = _pRW.savType(m_fVolume);
			m_TablaVisores = _pRW.savSerialiseArray(m_TablaVisores);
			m_uNextId = _pRW.savType(m_uNextId);
			m_uNextIdStream = _pRW.savType(m_uNextIdStream);

			MiSav(_pRW);
		}

		return 0;
    }
    #endregion ISerialisable implementation

    #region Debug drawing

    public void DrawTrazas(CRenderContext pRc, bool bTrazasStream, bool bTrazasDatos, TVectorI2 vPos)
    {
        return;
    }

    public void DrawTrazasBuclados(CRenderContext prc, CVentanaVisorMundo pVentanaVisorMundo )
    {
        return;
    }

    #endregion Debug drawing

    #region Internal methods
    /// <summary>
    /// Scales pfVol in place by distance from the viewer rectangle's centre and sets pfPan, both
    /// from a map position. Beyond 800 map units, or with no viewer for the scenario, the sound is
    /// silent. Zoom above 1 steepens falloff: at zoom 2 and distance 200 the divisor is
    /// 0.65*2*200/800 = 0.325, so volume keeps 0.675.
    /// </summary>
    void CalcVolYPan(int iEscenario, TInfoVisorSonidos pInfoVisorSonidos, TVector2 vec2PosEnCoordsDeMapa, ref float pfVol, ref float pfPan)
    {
		if (pInfoVisorSonidos == null)
		{
			pInfoVisorSonidos = GetInfoVisorSonidos(iEscenario);
		}

		if (pInfoVisorSonidos == null)
		{
			pfVol = pfPan = 0.0f;
			return;
		}

		TVector2 pVisionCentral = new TVector2();
        TVector2 pVectorDeCalculo = new TVector2();
		pVisionCentral.x = pInfoVisorSonidos.m_RectVision.x + pInfoVisorSonidos.m_RectVision.w / 2f;
		pVisionCentral.y = pInfoVisorSonidos.m_RectVision.y + pInfoVisorSonidos.m_RectVision.h / 2f;

		pVectorDeCalculo.x = vec2PosEnCoordsDeMapa.x - pVisionCentral.x;
		pVectorDeCalculo.y = vec2PosEnCoordsDeMapa.y - pVisionCentral.y;

		float fModulo = GlobalMembers.ModVector(pVectorDeCalculo);

		if (fModulo > 800f)
		{
			pfVol = pfPan = 0.0f;
		}
		else
		{
			if (pInfoVisorSonidos.m_fZoom > 1.0f)
			{
				float fDivisor = (0.65f * pInfoVisorSonidos.m_fZoom * fModulo) / 800f;
				if (fDivisor > 1.0f)
				{
					fDivisor = 1.0f;
				}

				pfVol *= (1.0f - fDivisor);
			}
			else
			{
				pfVol *= (1.0f - (fModulo / 800f));
			}

			// Pan sign follows the horizontal offset: a point 400 units left of centre at zoom 1
			// gives -0.5.
			pfPan = (pInfoVisorSonidos.m_fZoom * pVectorDeCalculo.x) / 800f;
		}

		// Applied in every branch, so zoom below 1 lowers all sounds; at distance 0 and zoom 0.5
		// the volume halves.
		pfVol *= pInfoVisorSonidos.m_fZoomVolume;
	}

    /// <summary>
    /// Converts a world position to map coordinates through the viewer's world transform, then
    /// attenuates; returns that map position, or (0,0) with silent volume and pan when no viewer
    /// covers the scenario.
    /// </summary>
    TVector2 CalcVolYPan(int iEscenario, TInfoVisorSonidos pInfoVisorSonidos, TVector3 pPos, ref float pfVol, ref float pfPan)
    {
        TVector2 pVec2PosEnCoordsDeMapa = new TVector2();

        if (pInfoVisorSonidos == null)
        {
            pInfoVisorSonidos = GetInfoVisorSonidos(iEscenario);
        }

        if (pInfoVisorSonidos == null)
        {
            pfVol = pfPan = 0.0f;
            pVec2PosEnCoordsDeMapa.x = 0.0f;
            pVec2PosEnCoordsDeMapa.y = 0.0f;
        }
        else
        {
            pInfoVisorSonidos.m_TransformacionMundo.MundoAMapa(ref pVec2PosEnCoordsDeMapa, pPos);
            CalcVolYPan(iEscenario, pInfoVisorSonidos, pVec2PosEnCoordsDeMapa, ref pfVol, ref pfPan);
        }

        return pVec2PosEnCoordsDeMapa;
	}

    /// <summary>
    /// Polyline version: no viewer or no points silences the sound; one point behaves like the
    /// single-position overload; with more points the sound is placed at the point of the polyline
    /// nearest the view centre, and that map point is returned.
    /// </summary>
    TVector2 CalcVolYPan(int iEscenario, TInfoVisorSonidos pInfoVisorSonidos, TVector3[] pPos, int iNumPoints, ref float pfVol, ref float pfPan)
    {
		if (pInfoVisorSonidos == null)
		{
			pInfoVisorSonidos = GetInfoVisorSonidos(iEscenario);
		}

        TVector2 vec2PosEnCoordsDeMapa = new TVector2();

        if ((pInfoVisorSonidos == null) || (iNumPoints == 0))
		{
			pfVol = pfPan = 0.0f;
		}
		else if (iNumPoints == 1)
		{
			vec2PosEnCoordsDeMapa = CalcVolYPan(iEscenario, pInfoVisorSonidos, pPos[0], ref pfVol, ref pfPan);
		}
		else
		{
			TVector2 pMindis1 = new TVector2();
			TVector2 pMindis2 = new TVector2();
			TVector2 vec2Pos = new TVector2();
			vec2Pos.x = pInfoVisorSonidos.m_RectVision.x + pInfoVisorSonidos.m_RectVision.w / 2f;
			vec2Pos.y = pInfoVisorSonidos.m_RectVision.y + pInfoVisorSonidos.m_RectVision.h / 2f;
			TVector2 pAux2 = new TVector2();
			float fMinDist = float.MaxValue;
            TVector2 pAuxVec3AEv2 = new TVector2();
            TVector2 pAuxVec3AEv2b = new TVector2();
			float t;
			float fRes;

			// Primero buscamos los dos puntos que posean la menor distancia entre el punto de proyeccion y estos
			for (int i = 0; i < iNumPoints; ++i)
			{
				// Each consecutive pair of mapped points forms a segment given as start and
				// direction; the one with the smallest absolute distance to the view centre wins,
				// and on ties the earlier segment is kept.
				pInfoVisorSonidos.m_TransformacionMundo.MundoAMapa(ref pAuxVec3AEv2b, pPos[i]);

				if (i >= 1)
				{
					pAuxVec3AEv2.x = pAuxVec3AEv2b.x - pAux2.x;
					pAuxVec3AEv2.y = pAuxVec3AEv2b.y - pAux2.y;

					float currentDistance = Math.Abs(Geometry.geom2d_signed_dist_point_to_segment(vec2Pos.x, vec2Pos.y, pAux2.x, pAux2.y, pAuxVec3AEv2.x, pAuxVec3AEv2.y));

					if (currentDistance < fMinDist)
					{
						fMinDist = currentDistance;
						pMindis1 = pAux2;
						pMindis2 = pAuxVec3AEv2b;
					}
				}

				// The current mapped point becomes the start of the next segment.
				pAux2 = pAuxVec3AEv2b;
			}


			// Hecho esto, proyectamos el punto que inicialmente tenemos.

			pAuxVec3AEv2.x = pMindis2.x - pMindis1.x;
			pAuxVec3AEv2.y = pMindis2.y - pMindis1.y;

			t = 0;
			fRes = 0;

			Geometry.geom2d_project_point_on_line(vec2Pos.x, vec2Pos.y, pMindis1.x, pMindis1.y, pAuxVec3AEv2.x, pAuxVec3AEv2.y, ref t, ref fRes);

			// Clamping t to [0,1] keeps the point on the chosen segment rather than its extended
			// line. Example: segment (0,0)-(100,0) and centre (150,50) give t = 1.5, clamped to 1,
			// so the sound sits at (100,0).
			if (t > 1.0f)
			{
				t = 1.0f;
			}
			else if (t < 0.0f)
			{
				t = 0.0f;
			}

			vec2PosEnCoordsDeMapa.x = pMindis1.x + t * pAuxVec3AEv2.x;
			vec2PosEnCoordsDeMapa.y = pMindis1.y + t * pAuxVec3AEv2.y;

			CalcVolYPan(iEscenario, pInfoVisorSonidos, vec2PosEnCoordsDeMapa, ref pfVol, ref pfPan);
		}
        return vec2PosEnCoordsDeMapa;
	}

    /// <summary>
    /// Reports the preloaded flag of a registered fli; an unregistered fli gives false.
    /// </summary>
    bool EstaPrecargado(uint nFli)
    {
        bool bEsta = false;

        TEntradaFli pEntradaFli = TEntradaFli.GetFliInfo(nFli);
        if (pEntradaFli != null)
        {
            bEsta = pEntradaFli.bEstaPrecargado;
        }
        return bEsta;
    }

    /// <summary>
    /// Resets settings to defaults: not paused, master volume 1, both id counters at 1 and all
    /// viewers inactive. The lists are not touched.
    /// </summary>
    void BorraVars()
    {
		m_bPaused = false;
		m_fVolume = 1.0f;
		m_uNextId = 1;
		m_uNextIdStream = 1;
		for(int i=0; i<MAXVENTANASCONSONIDOS; ++i)
		{
			m_TablaVisores[i].m_Activa = false;
		}
	}

    /// <summary>
    /// Sounds are stopped while their records still hold engine handles, then the lists are
    /// emptied, then the static manager is reset and loaded data released.
    /// </summary>
    void LiberaVars()
    {
		StopAllLoop();
		StopAllStream();
		StopAllPuntuales();
		ClearListaPreloads();
		ClearListaSonidosBuclados();
		ClearListaSonidosStreams();
		ClearPreloads();
	}

    /// <summary>
    /// Linear search by local id; the found record is captured before the iterator advances, and
    /// ppDestino is left unchanged when nothing matches.
    /// </summary>
    bool GetSonidoStream(uint uIdLocal, ref TSonidoStream ppDestino)
    {
		m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);
		bool bBusqueda = false;
        TSonidoStream pBuscado = null; // Value is not initialized in iterator here.

		while (!bBusqueda && !m_TSonidoStream_Iter.IsAtEnd)
		{
			pBuscado = m_TSonidoStream_Iter;

			bBusqueda = (pBuscado.uIdLocal == uIdLocal);

			m_TSonidoStream_Iter++;
		}

		m_TSonidoStream_Iter.End();
        if (bBusqueda)
        {
            ppDestino = pBuscado;
        }
		return bBusqueda;
	}

    /// <summary>
    /// Same search as GetSonidoStream, over the loop list.
    /// </summary>
    bool GetSonidoBuclado(uint uIdLocal, ref TSonidoBuclado ppDestino)
    {
		m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);
		bool bBusqueda = false;
        TSonidoBuclado pBuscado = null; // Value is not initialized in iterator here.

		while (!bBusqueda && !m_TSonidoBuclado_Iter.IsAtEnd)
		{
			pBuscado = m_TSonidoBuclado_Iter;

			bBusqueda = (pBuscado.nIdLocal == uIdLocal);

			m_TSonidoBuclado_Iter++;
		}

		m_TSonidoBuclado_Iter.End();
        if (bBusqueda)
        {
            ppDestino = pBuscado;
        }

		return bBusqueda;
	}

    void ClearListaPreloads()
    {
        // Elimina todos los sonidos precargados de la lista.
        m_ListaDePreloads.End();
    }

    /// <summary>
    /// Removes stream records without stopping them in the engine; LiberaVars calls StopAllStream
    /// before this.
    /// </summary>
    void ClearListaSonidosStreams()
    {
		m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

		while (!m_TSonidoStream_Iter.IsAtEnd)
		{
			TSonidoStream pSonidoStream = m_TSonidoStream_Iter;
			m_TSonidoStream_Iter.BorraAct();
		}

		m_TSonidoStream_Iter.End();
    }

    /// <summary>
    /// Removes loop records without stopping them in the engine; LiberaVars calls StopAllLoop
    /// before this.
    /// </summary>
    void ClearListaSonidosBuclados()
    {
		m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

		while (!m_TSonidoBuclado_Iter.IsAtEnd)
		{
			TSonidoBuclado pSonidoBuclado = m_TSonidoBuclado_Iter;

            pSonidoBuclado.pvec3WorldPos = null;
			
            m_TSonidoBuclado_Iter.BorraAct();
        }

		m_TSonidoBuclado_Iter.End();
    }

    void ClearPreloads()
    {
        // Clear Mixer Precargados.
        Globals.g_pGestorStatic.Reset();

        // Liberar sonidos precargados.
        Globals.g_pGestorDatosSonido.LiberarSonidosCargados();
    }

    /// <summary>
    /// Writes the count followed by each fli; CargaSonidosPrecargados reads the same layout and
    /// replays PreloadSound for each.
    /// </summary>
    void GrabaSonidosPrecargados(ISavRW _pRW)
    {
        CLinkedListIterator<uint> iterPreloads = new CLinkedListIterator<uint>(m_ListaDePreloads, true);
        _pRW.savType(m_ListaDePreloads.Cuenta());

        while (!iterPreloads.IsAtEnd)
        {
            uint uiFli = iterPreloads;

            _pRW.savType(uiFli);

            iterPreloads++;
        }
    }

    /// <summary>
    /// Count first, then each record through TSonidoBuclado.Serialise, the layout
    /// CargaSonidosBuclados expects.
    /// </summary>
    void GrabaSonidosBuclados(ISavRW _pRW)
    {
		m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

		_pRW.savType(m_ListaSonidosBuclados.Cuenta());

		while (!m_TSonidoBuclado_Iter.IsAtEnd)
		{
            TSonidoBuclado pSonido = m_TSonidoBuclado_Iter;

            pSonido.Serialise(_pRW);

			m_TSonidoBuclado_Iter++;
		}

		m_TSonidoBuclado_Iter.End();
    }

    /// <summary>
    /// Writes the table length and every entry; on load, entries are read by index into the
    /// existing array, so the saved count must not exceed the current table length.
    /// </summary>
    void GrabaTablaFlis(ISavRW _pRW)
    {
		int iElementos = _pRW.savType(TEntradaFli.s_aInfoFli.Length);

		for (int i = 0; i < iElementos; i++)
		{
			TEntradaFli.s_aInfoFli[i].Serialise(_pRW);
		}
    }

    void GrabaSonidosStream(ISavRW _pRW)
    {
		m_TSonidoStream_Iter.Set(m_ListaDeSonidosStream, true);

		_pRW.savType(m_ListaDeSonidosStream.Cuenta());

		while (!m_TSonidoStream_Iter.IsAtEnd)
		{
            TSonidoStream pSonido = m_TSonidoStream_Iter;

			pSonido.Serialise(_pRW);

			m_TSonidoStream_Iter++;
		}

        m_TSonidoStream_Iter.End();
    }

    /// <summary>
    /// The 0 passed in only supplies the type to read; the returned value is the count. Each fli
    /// goes through PreloadSound again, so the preload list and data are rebuilt rather than
    /// copied.
    /// </summary>
    int CargaSonidosPrecargados(ISavRW _pRW)
    {
        int iRet = 0;
        uint uiFli = 0;
        uint uiElementos = _pRW.savType(uiFli);

        for (uint i = 0; i < uiElementos; i++)
        {
            uiFli = _pRW.savType(uiFli);

            PreloadSound(uiFli);
        }

        return iRet;
    }

    /// <summary>
    /// Records are created fresh and filled from the save; their nId stays stale until PostCarga.
    /// </summary>
    int CargaSonidosBuclados(ISavRW _pRW)
    {
		int iRet = 0;

		uint uiElementos = _pRW.savType(0u);

		for (uint i = 0; i < uiElementos; i++)
		{
            TSonidoBuclado pSonido = new TSonidoBuclado();

            pSonido.Serialise(_pRW);

			m_ListaSonidosBuclados.Inserta(pSonido);
		}

        return iRet;
    }

    int CargaTablaFlis(ISavRW _pRW)
    {
        int iValor = 0;
        int iElementos = _pRW.savType(iValor);
        for (int i = 0; i < iElementos; i++)
        {
            TEntradaFli.s_aInfoFli[i].Serialise(_pRW);
        }
        return iValor;
    }

    /// <summary>
    /// Stream records are rebuilt the same way; their uId is replaced in PostCarga.
    /// </summary>
    int CargaSonidosStream(ISavRW _pRW)
    {
		int iRet = 0;

		uint uiElementos = _pRW.savType(0u);

		for (uint i = 0; i < uiElementos; i++)
		{
            TSonidoStream pSonido = new TSonidoStream();

            pSonido.Serialise(_pRW);


            m_ListaDeSonidosStream.Inserta(pSonido);
		}

        return iRet;
    }


    /// <summary>
    /// Returns the first active viewer, index 0 before 1, whose scenario is iEscenario or is the
    /// scenario one level above it (the parent of its visual scenario); null when none matches.
    /// Only one parent level is checked.
    /// </summary>
    TInfoVisorSonidos GetInfoVisorSonidos(int iEscenario)
    {
		TInfoVisorSonidos pRet = null;
        CDescEscenario pEscenario = null;
		for (int i = 0; ((pRet == null) && (i < MAXVENTANASCONSONIDOS)); i++)
		{
			if (m_TablaVisores[i].m_Activa)
			{
				// Funcion internal que busca la estructura VisorSonidos q contenga el escenario iEscenario.
				if (m_TablaVisores[i].m_iEscenario == iEscenario)
				{
					pRet = m_TablaVisores[i];
				}
				else
				{
					// Puede ser que el escenario de este visor sea el padre del escenario del sonido, en ese caso, se aplicara el volumen del visor.
					pEscenario = Globals.g_pMundo.GetDescEscenario(iEscenario);

                    CEscenarioMundoVisual theEMV = null;
					if (pEscenario != null)
					{
                        theEMV = pEscenario.GetEmv();
                        if (theEMV != null)
                        {
                            theEMV = theEMV.GetEMVPadre();
                        }
					}

					if ((theEMV != null) && (theEMV.GetEscenario() == m_TablaVisores[i].m_iEscenario))
					{
						pRet = m_TablaVisores[i];
					}
				}
			}
		}

		return pRet;
	}

    /// <summary>
    /// Plays a non-positional one-shot: global (-1) at caller volume times master, scenario sounds
    /// also times the viewer's zoom volume. With no active viewer the zoom is 0, so the final
    /// volume falls under the 0.1 cutoff and nothing plays. Returns the engine handle or 0.
    /// </summary>
    uint PlayOneShotGenerica(uint nFli, int iEscenario, float fVol, float fPan, uint TipoSonidoFisico)
    {
        bool bSonando = false;
        uint uAhora = UtWin32.timeGetTime();
        uint uiRet = 0; // id == 0, no se ha reproducido el sonido.
        TEntradaFli pEntradaFli = TEntradaFli.GetFliInfo(nFli);
        TInfoVisorSonidos pInfoVisor;
        float fZoomToApply = 1.0f;

        if (iEscenario != -1)
        {
            pInfoVisor = GetInfoVisorSonidos(iEscenario);

            if (pInfoVisor != null && pInfoVisor.m_Activa)
            {
                fZoomToApply = pInfoVisor.m_fZoomVolume;
            }
            else
            {
                fZoomToApply = 0.0f;
            }
        }

        // Example: volume 0.5, master 0.8 and zoom volume 0.2 give 0.08, under the 0.1 cutoff, so
        // nothing plays.
        float fFinalVol = fVol * m_fVolume * fZoomToApply;

        if (pEntradaFli != null && fFinalVol >= 0.1f) //Ignorar sonidos q estén apagados por el volumen global
        {
            if (!pEntradaFli.bFliMultiple)
            {
                if (!pEntradaFli.bTocado)
                {
                    pEntradaFli.bTocado = true;
                    bSonando = true;
                }
            }
            else
            {
                if (pEntradaFli.bTocado)
                {
                    if ((uAhora - pEntradaFli.uLastTime) >= pEntradaFli.uNumMilisegundosEspera)
                    {
                        pEntradaFli.uLastTime = uAhora;
                        bSonando = true;
                    }
                }
                else
                {
                    pEntradaFli.uLastTime = uAhora;
                    pEntradaFli.bTocado = true;
                    bSonando = true;
                }
            }

            if (bSonando)
            {
                uiRet = Globals.g_pGestorStatic.PlaySonidoEstatico(nFli, TipoSonidoFisico, 0, fPan, fFinalVol, null);
            }
        }

        if (!bSonando)
        {
            return 0;
        }

        return uiRet;
    }

    /// <summary>
    /// Starts and tracks a non-positional loop. There is no volume cutoff: a scenario loop with no
    /// viewer starts at volume 0 and is still recorded, and Run raises it if a viewer appears.
    /// Returns the new local id, or 0 when the fli is unregistered or throttled.
    /// </summary>
    uint PlayLoopGenerica(uint nFli, int iEscenario, float fVol, float fPan, uint TipoSonidoFisico)
    {
        bool bSonando = false;
        uint uAhora = UtWin32.timeGetTime();
        float fAuxPan = fPan;
        float fAuxVol = fVol;
        TSonidoBuclado pSonidoBuclado = null;
        TEntradaFli pEntradaFli = TEntradaFli.GetFliInfo(nFli);
        TInfoVisorSonidos pInfoVisor;
        float fZoomToApply = 1.0f;

        if (iEscenario != -1)
        {
            pInfoVisor = GetInfoVisorSonidos(iEscenario);

            if (pInfoVisor != null && pInfoVisor.m_Activa)
            {
                fZoomToApply = pInfoVisor.m_fZoomVolume;
            }
            else
            {
                fZoomToApply = 0.0f;
            }
        }

        if (pEntradaFli != null)
        {
            if (!pEntradaFli.bFliMultiple)
            {
                if (!pEntradaFli.bTocado)
                {
                    pEntradaFli.bTocado = true;
                    bSonando = true;
                }
            }
            else
            {
                if (pEntradaFli.bTocado)
                {
                    if ((uAhora - pEntradaFli.uLastTime) >= pEntradaFli.uNumMilisegundosEspera)
                    {
                        pEntradaFli.uLastTime = uAhora;
                        bSonando = true;
                    }
                }
                else
                {
                    pEntradaFli.uLastTime = uAhora;
                    pEntradaFli.bTocado = true;
                    bSonando = true;
                }
            }

            if (bSonando)
            {
                pSonidoBuclado = new TSonidoBuclado();
                if (pSonidoBuclado != null)
                {
                    pSonidoBuclado.nFli = nFli;
                    pSonidoBuclado.nId = Globals.g_pGestorStatic.PlaySonidoEstatico(nFli, TipoSonidoFisico, 1 /*LOOP*/, fAuxPan, fAuxVol * m_fVolume * fZoomToApply, null);
                    pSonidoBuclado.uPosActual = Globals.g_pGestorStatic.GetCurrentPosition(pSonidoBuclado.nId);
                    pSonidoBuclado.nIdLocal = m_uNextId = (m_uNextId + 1 == 0) ? 1 : m_uNextId + 1;
                    // fOrgVolume keeps the unscaled volume; pan is sent once at start and not
                    // stored, and Run does not change it.
                    pSonidoBuclado.fOrgVolume = fVol;
                    pSonidoBuclado.bFocused = false;
                    pSonidoBuclado.bSonandoAhora = true;
                    pSonidoBuclado.iNumvec3WorldPos = 0;
                    pSonidoBuclado.pvec3WorldPos = null;
                    pSonidoBuclado.TipoSonidoFisico = TipoSonidoFisico;
                    pSonidoBuclado.iEscenario = iEscenario;

                    m_ListaSonidosBuclados.Inserta(pSonidoBuclado);
                }

            }
        }

        if ((!bSonando) || (pSonidoBuclado == null))
        {
            return 0;
        }

        return pSonidoBuclado.nIdLocal;
    }

    /// <summary>
    /// Changes volume and scenario for the next Run and applies pan immediately, since Run never
    /// sets pan for non-positional loops.
    /// </summary>
    void UpdateLoopGenerica(uint nId, int iEscenario, float fVol, float fPan)
    {
        if (nId > 0)
        {
			m_TSonidoBuclado_Iter.Set(m_ListaSonidosBuclados, true);

			bool bBusqueda = false;

			while (!m_TSonidoBuclado_Iter.IsAtEnd && !bBusqueda)
			{
				TSonidoBuclado pBuscado = m_TSonidoBuclado_Iter;

				bBusqueda = (pBuscado.nIdLocal == nId);

				if (bBusqueda)
				{
					pBuscado.fOrgVolume = fVol;
                    pBuscado.iEscenario = iEscenario;
					Globals.g_pGestorStatic.SetPan(pBuscado.nId, fPan);
				}
				else
				{
					m_TSonidoBuclado_Iter++;
				}
			}

			m_TSonidoBuclado_Iter.End();
		}
	}
    #endregion Internal methods
}
