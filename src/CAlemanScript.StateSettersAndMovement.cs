public partial class CAlemanScript : CCompor
{
	//------------------------------------------------------------
	//
	// TESTS Y RUNS DE TODOS LOS ESTADOS
	//
	//------------------------------------------------------------

	void SubRun_In_AtendiendoFoso_YendoHastaFoso()
	{
		// Runs each tick while walking to the pit. TestSucedeAlgoEnVigilancia(false) is checked
		// first, and a true result skips everything below for this tick. Running or paused
		// movement just waits. Success branches to crouching or to looking around. Failure gives
		// up and returns to the script.
		if (!TestSucedeAlgoEnVigilancia(false))
		{
			CGestorMovimiento.TEstadoEjec tEstado = m_pGMov.GetEstado();
			switch (tEstado)
			{
				case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
					break;

				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					// The pit info is read only after this message has been delivered, so the
					// bAlemanDentro test below sees whatever the message handling leaves in it.
					m_pBicho_Foso_in_ATF.RecibeMensaje((int)TMensaje.MSG_TF_ME_HE_ACERCADO_A_VER, null);
					// This is a plain cast, so GetInfoEspecial must return a TInfoTrampaFoso here,
					// or the cast throws. The same cast is repeated in
					// SubRun_In_AtendiendoFoso_MirandoAlrededor.
					if (((TInfoTrampaFoso)m_pBicho_Foso_in_ATF.GetInfoEspecial()).bAlemanDentro)
					{
						PonEnSubEstado_In_AtendiendoFoso_Agachandose();
					}
					else
					{
						PonEnSubEstado_In_AtendiendoFoso_MirandoAlrededor();
					}
					break;

				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					// EV_MIRA_LA_TRAMPA_FOSO is set to be ignored for FRAMES_PARADO_AL_FINAL
					// before the return to the script, so the same trap event is not acted on
					// again straight after a failed approach.
					m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_MIRA_LA_TRAMPA_FOSO, FRAMES_PARADO_AL_FINAL);
					VuelveAlScriptSiHay();
					break;
			}
		}
	}
	//------------------------------------------------------------
	void SubRun_In_AtendiendoFoso_MirandoAlrededor()
	{
		if (!TestSucedeAlgoEnVigilancia(false))
		{
			// Both the failed and the completed outcomes call QuitaPegote before changing state.
			// The alarm substate is reached only when the pit still reports bAlemanDentro after
			// the look-around has completed.
			CVigilador.TEstadoPublico tEstado = m_pVigilador.GetEstadoPublico();
			switch (tEstado)
			{
				case CVigilador.TEstadoPublico.STP_EJECUTANDO:
				{
					break;
				}
				case CVigilador.TEstadoPublico.STP_FALLADO:
				{
					QuitaPegote();
					VuelveAlScriptSiHay();
					break;
				}
				case CVigilador.TEstadoPublico.STP_CUMPLIDO:
				{
					QuitaPegote();
					if (((TInfoTrampaFoso)m_pBicho_Foso_in_ATF.GetInfoEspecial()).bAlemanDentro)
					{
						PonEnSubEstado_In_AtendiendoFoso_DandoAlarma();
					}
					else
					{
						VuelveAlScriptSiHay();
					}
					break;
				}
			}
		}
	}
	//------------------------------------------------------------
	void SubRun_In_AtendiendoFoso_Agachandose()
	{
		if (!TestSucedeAlgoEnVigilancia(false))
		{
			// Crouching always leads to looking around, never straight to the alarm. Any animation
			// state other than the two handled here leaves the substate unchanged, so the next
			// tick polls again.
			CGestorAnimPeaton.TEstadoEjecucion tEstado = m_pGestorAnimPeaton.GetEstado();
			switch (tEstado)
			{
				case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
					break;
				case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
					QuitaSecuenciaAle();
					PonEnSubEstado_In_AtendiendoFoso_MirandoAlrededor();
					break;
			}
		}
	}
	//------------------------------------------------------------
	void SubRun_In_AtendiendoFoso_DandoAlarma()
	{
		if (!TestSucedeAlgoEnVigilancia(false))
		{
			// The alarm is tied to a named time mark in the animation sequence. If the sequence
			// still sits on that mark on a later tick, LanzaAlarma runs again, but it inserts a
			// zone only when none exists at that position.
			if ((m_pGestorAnimPeaton.TestTieneMarcaDeTiempo((uint)Globals.eSecAle._FW07AB_TRAMPA_AVISAR_CON_QUEJIDO_ASQUEROSO_ULTIMO_FOTOGRAMA))
			&& (m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo((uint)Globals.eSecAle._FW07AB_TRAMPA_AVISAR_CON_QUEJIDO_ASQUEROSO_ULTIMO_FOTOGRAMA, null)))
			{
				LanzaAlarma();
			}

			// The completion check runs after the alarm check within the same tick, so the mark
			// test still gets its chance on the tick the sequence finishes.
			CGestorAnimPeaton.TEstadoEjecucion tEstado = m_pGestorAnimPeaton.GetEstado();
			switch (tEstado)
			{
				case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
					break;
				case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
					QuitaSecuenciaAle();
					VuelveAlScriptSiHay();
					break;
			}
		}
	}
	//------------------------------------------------------------
	//------------------------------------------------------------
	//------------------------------------------------------------

	void PonTrazaNaranja( CBicho pBicho, int i_Timer=-1 )
	{
		// Any earlier trace is removed first, so this script keeps at most one orange trace. A
		// null pBicho just clears it. A timer of -1 means the trace never expires on its own.
		QuitaTrazaNaranja();

		if (pBicho != null)
		{
			m_pBichoConTrazaNaranja = pBicho;
			m_iTimerTrazaNaranja    = i_Timer;
			Globals.g_pMundo.GetGestorTrazasLaser().ActivaTrazaLaser( m_pBicho, m_pBichoConTrazaNaranja, (uint)(Globals.eTipoTrazaLaser.TL_PUNTERO_NARANJA), true );
		}
	}
	/// <summary>
	/// The timer is not reset here. After a manual removal, RunTrazaNaranja keeps counting down,
	/// and its own call to this method does nothing because m_pBichoConTrazaNaranja is already
	/// null.
	/// </summary>
	void QuitaTrazaNaranja()
	{
		if (m_pBichoConTrazaNaranja != null)
		{
			Globals.g_pMundo.GetGestorTrazasLaser().DesactivaTrazaLaser( m_pBicho, m_pBichoConTrazaNaranja );
			m_pBichoConTrazaNaranja = null;
		}
	}
	/// <summary>
	/// Worked example: with i_Timer 3, the calls leave 2, 1 and then 0, and the trace is removed on
	/// the third call. The next call moves the value to -1, where counting stops. A timer of 0 goes
	/// straight to -1 on the first call and never reaches the removal branch.
	/// </summary>
	void RunTrazaNaranja()
	{
		if (m_iTimerTrazaNaranja != -1)
		{
			--m_iTimerTrazaNaranja;
			
			if (m_iTimerTrazaNaranja == 0)
			{
				QuitaTrazaNaranja();
			}
		}
	}

	//============================================================
	//
	//	"Meta" Funciones de cambios de estado, subestado global, indep,...
	//
	//============================================================

	void SetEstadoIn(CAlemanScript.TEstadoIndep EstadoIndep, CAlemanScript.TSubEstadoIndep SubEstadoIndep = CAlemanScript.TSubEstadoIndep.SSTI_NULO)
	{
		// When bit 0x02000000 of m_uFlags is set, the bicho first leaves any habitáculo it is in,
		// standing, and then advances the followed script if it allows it. Only after that are the
		// new state and substate stored. SetEstadoIv and SetEstadoPa run the same pre-step.
		if ((m_uFlags & 0x02000000u)!=0)
		{
			if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);
			}
			
			if ((m_pSigueScript != null) && (m_pSigueScript.SePuedeAvanzar()))
			{
				m_pSigueScript.AvanzarScript(m_pStScript);
			}
		}

		// SetSubEstadoIn is not called here, so the per-substate priority table and head action
		// are not applied on this path.
		m_EstadoIn = EstadoIndep;
		m_SubEstadoIn = SubEstadoIndep;
		m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;

		m_pSentidos.ResetPrioridades();
		SetFlagsDeEstado_In(EstadoIndep);
	}

	void SetSubEstadoIn(CAlemanScript.TSubEstadoIndep SubEstadoIndep)
	{
	   	m_SubEstadoIn = SubEstadoIndep;

		m_pSentidos.ResetPrioridades();
		// The table is indexed by the enum's integer value, so every TSubEstadoIndep value must
		// have a row. The row's minimum priority and ignored events are applied after
		// ResetPrioridades, so the reset cannot wipe them out.
		m_pSentidos.SetPrioridadMinima(ms_TblPrioridadMinYEventosNoHaceCasoSubEstadosIn[(int)SubEstadoIndep].evPrioridadMinima);
		m_pSentidos.NoHaceCasoAArrayDeEventos(ms_TblPrioridadMinYEventosNoHaceCasoSubEstadosIn[(int)SubEstadoIndep].pArrayEventosNoHaceCaso);

		// TAV_NULO and TAV_NO_TOCAR both leave the head behaviour as it was before.
		switch (ms_TblPrioridadMinYEventosNoHaceCasoSubEstadosIn[(int)SubEstadoIndep].tAccVista)
		{
		case CAlemanScript.TAccionVista.TAV_ESCANEA:
			m_pVigilador.Escanear();
			break;
		case CAlemanScript.TAccionVista.TAV_VISTA_LIBRE:
			m_pVigilador.SetCabezaLibre();
			break;
		case CAlemanScript.TAccionVista.TAV_NULO:
			break;
		case CAlemanScript.TAccionVista.TAV_NO_TOCAR:
			break;
		}

		ActualizaApartable();
	}

	void SetEstadoSc(CAlemanScript.TEstadoScript EstadoScript, CAlemanScript.TSubEstadoScript SubEstadoScript = CAlemanScript.TSubEstadoScript.SSTS_NULO)
	{
		// Unlike the other state setters, this one has no habitáculo or script pre-step and no
		// ResetPrioridades. The global state is stored before the substate, so SetSubEstadoSc runs
		// with the script state already active.
		m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_SCRIPT;

		m_EstadoSc = EstadoScript;
		SetSubEstadoSc(SubEstadoScript);

		SetFlagsDeEstado_Sc(EstadoScript);
	}
	void SetSubEstadoSc(CAlemanScript.TSubEstadoScript SubEstadoScript)
	{
		m_SubEstadoSc = SubEstadoScript;

		// In script substates, the head mode comes from the m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR
		// flag rather than from a per-substate table.
		if (m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR)
		{
			m_pVigilador.Escanear();
		}
		else
		{
			m_pVigilador.SetCabezaLibre();
		}
	   ActualizaApartable();
	}

	void SetEstadoIv(CAlemanScript.TEstadoInvasion EstadoInva, CAlemanScript.TSubEstadoInvasion SubEstadoInva = CAlemanScript.TSubEstadoInvasion.SSTV_NULO)
	{
		if ((m_uFlags & 0x02000000u)!=0)
		{
			if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);
			}

			if ((m_pSigueScript != null) && (m_pSigueScript.SePuedeAvanzar()))
			{
				m_pSigueScript.AvanzarScript(m_pStScript);
			}
		}
		
		m_EstadoIv = EstadoInva;
		m_SubEstadoIv = SubEstadoInva;
		m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_INVASION;
		// Entering invasion also sets 16u in the bicho's GetFlags2 set. None of the other setters
		// in this file touch that set.
		m_pBicho.GetFlags2().Set(16u);

		m_pSentidos.ResetPrioridades();
		SetFlagsDeEstado_Iv(EstadoInva);
	}
	void SetSubEstadoIv(CAlemanScript.TSubEstadoInvasion SubEstadoInva)
	{
		// Only the substate and the sense priorities change here. No cursor flags, table or head
		// action are applied.
		m_SubEstadoIv = SubEstadoInva;

		m_pSentidos.ResetPrioridades();
	}

	void SetEstadoPa(CAlemanScript.TEstadoPatru EstadoPatru)
	{
		if ((m_uFlags & 0x02000000u)!=0)
		{
			if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);
			}

			if ((m_pSigueScript != null) && (m_pSigueScript.SePuedeAvanzar()))
			{
				m_pSigueScript.AvanzarScript(m_pStScript);
			}
		}

		m_EstadoPa = EstadoPatru;
		m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_PATRULLANDO;

		m_pSentidos.ResetPrioridades();
		SetFlagsDeEstado_Pa(EstadoPatru);

		// Bit 0x10 of m_uFlags chooses between a free head and scanning when patrolling starts.
		if ((m_uFlags & 0x10u)!=0)
		{
			m_pVigilador.SetCabezaLibre();
		}
		else
		{
			m_pVigilador.Escanear();
		}
	}

	//============================================================
	//
	//	Funciones de consulta
	//
	//============================================================

	bool TestDisponibleParaScript()
	{
		// True only in the patrolling and script global states, so independent and invasion states
		// are reported as unavailable.
		return (m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_PATRULLANDO || m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_SCRIPT);
	}

	bool TestPuedoMatarAlBicho(CBicho pBicho)
	{
		return (m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_PATRULLANDO || m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_SCRIPT);
	}

	//============================================================
	//
	//	Funciones de gestion de los flags del cursor
	//
	//============================================================

	void SetFlagsDeEstado_Gl(CAlemanScript.TEstadoGlobal Estado)
	{
		// Each Set/UnSet pair reads the same row of its state table, so UnSet for a state clears
		// the same uFlagsCursor mask that Set passed to Establecer.
		m_pBicho.GetFlagsCursor().Establecer(ms_TblEstadosGl[(int)Estado].uFlagsCursor);
	}
	void SetFlagsDeEstado_In(CAlemanScript.TEstadoIndep Estado)
	{
		m_pBicho.GetFlagsCursor().Establecer(ms_TblEstadosIn[(int)Estado].uFlagsCursor);
	}
	void SetFlagsDeEstado_Sc(CAlemanScript.TEstadoScript Estado)
	{
		m_pBicho.GetFlagsCursor().Establecer(ms_TblEstadosSc[(int)Estado].uFlagsCursor);
	}
	void SetFlagsDeEstado_Iv(CAlemanScript.TEstadoInvasion Estado)
	{
		m_pBicho.GetFlagsCursor().Establecer(ms_TblEstadosIv[(int)Estado].uFlagsCursor);
	}
	void SetFlagsDeEstado_Pa(CAlemanScript.TEstadoPatru Estado)
	{
		m_pBicho.GetFlagsCursor().Establecer(ms_TblEstadosPa[(int)Estado].uFlagsCursor);
	}

	void UnsetFlagsDeEstado_Gl(CAlemanScript.TEstadoGlobal Estado)
	{
		m_pBicho.GetFlagsCursor().Clear(ms_TblEstadosGl[(int)Estado].uFlagsCursor);
	}
	void UnSetFlagsDeEstado_In(CAlemanScript.TEstadoIndep Estado)
	{
		m_pBicho.GetFlagsCursor().Clear(ms_TblEstadosIn[(int)Estado].uFlagsCursor);
	}
	void UnSetFlagsDeEstado_Sc(CAlemanScript.TEstadoScript Estado)
	{
		m_pBicho.GetFlagsCursor().Clear(ms_TblEstadosSc[(int)Estado].uFlagsCursor);
	}
	void UnSetFlagsDeEstado_Iv(CAlemanScript.TEstadoInvasion Estado)
	{
		m_pBicho.GetFlagsCursor().Clear(ms_TblEstadosIv[(int)Estado].uFlagsCursor);
	}
	void UnSetFlagsDeEstado_Pa(CAlemanScript.TEstadoPatru Estado)
	{
		m_pBicho.GetFlagsCursor().Clear(ms_TblEstadosPa[(int)Estado].uFlagsCursor);
	}
	//============================================================
	//
	//	Funciones de robotina
	//
	//============================================================
	void VuelveAPuntoOrigen()
	{
		// Squared distances are compared, so DIST2_ERROR_POS_INCIAL is in squared units. A wrong
		// escenario or a position too far away makes the bicho walk back at speed 3, not running.
		// Otherwise, a heading more than 5 degrees off triggers a fast turn in place. Inside both
		// tolerances nothing happens.
		if ((m_DescPosInicial.pSector.GetIndiceEscenario() != m_pBicho.m_nEscenario) || (GlobalMembers.Dist2Vector(m_DescPosInicial.Posicion, m_pBicho.GetPos()) > DIST2_ERROR_POS_INCIAL))
		{
			VeAPunto(m_DescPosInicial, 3.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		}
		else
		{
			if (m_AnguloInicial.GetDistancia(m_pBicho.GetAngulo()).EsMayorQue(TAngulo.MakeAnguloGrados(5.0f)))
			{
				m_pGMov.GiraSobreMundo(m_AnguloInicial, TipoGiro.TIPO_GIRO_RAPIDO);
			}
		}
	}

	bool TestPuedoAtenderAliados()
	{
		// Outside script state the answer is always true. Inside it, the answer follows the
		// script's Fl_ReactivoVerEnemigos flag. TestPuedoAtenderSonidos follows the same pattern
		// with Fl_ReactivoOirSonidos.
		bool bReturnValue = true;

		if (m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_SCRIPT)
		{
			if (!m_pSigueScript.Fl_ReactivoVerEnemigos())
			{
				bReturnValue = false;
			}
		}
		return (bReturnValue);
	}
	bool TestPuedoAtenderSonidos()
	{
		bool bReturnValue = true;

		if (m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_SCRIPT)
		{
			if (!m_pSigueScript.Fl_ReactivoOirSonidos())
			{
				bReturnValue = false;
			}
		}
		return (bReturnValue);
	}

	int VeAPunto(TDescriptorPosicion DescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, bool bUsaTransfers = true, bool bUsaEscalas = true)
	{
		// The cover flag is cleared before any movement request, except in script state.
		// VeAPuntoParaCuandoLoPuedasVer, VeABicho and PasaPorTransfer do the same.
		if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_SCRIPT)
		{
			m_pBicho.QuitaFlagACubierto();
		}

		// The initial 1 is overwritten on every branch, so the result is always the value returned
		// by m_pGMov. The two flags choose the final argument: 75 for both, 65 for transfers only,
		// 66 for escalas only and 64 for neither. The both-true branch also uses the overload that
		// takes an extra false.
		int tReturnValue = 1;
		if (bUsaTransfers)
		{
			if (bUsaEscalas)
			{
				tReturnValue = m_pGMov.VeAPunto(DescPos, fVel, bCorriendo, EstadoLogico, false, TTipoMovilidad.TMOV_ALEMAN, 75u);
			}
			else
			{
				tReturnValue = m_pGMov.VeAPunto(DescPos, fVel, bCorriendo, EstadoLogico, TTipoMovilidad.TMOV_ALEMAN, 65u);
			}
		}
		else
		{
			if (bUsaEscalas)
			{
				tReturnValue = m_pGMov.VeAPunto(DescPos, fVel, bCorriendo, EstadoLogico, TTipoMovilidad.TMOV_ALEMAN, 66u);
			}
			else
			{
				tReturnValue = m_pGMov.VeAPunto(DescPos, fVel, bCorriendo, EstadoLogico, TTipoMovilidad.TMOV_ALEMAN, 64u);
			}
		}
		
		return (tReturnValue);
	}

	int VeAPuntoParaCuandoLoPuedasVer(TDescriptorPosicion DescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_SCRIPT)
		{
			m_pBicho.QuitaFlagACubierto();
		}

		int tReturnValue;
		// This passes the same arguments as the both-options branch of VeAPunto, but to the
		// movement manager's ParaCuandoLoPuedasVer variant.
		tReturnValue = m_pGMov.VeAPunto_ParaCuandoLoPuedasVer(DescPos, fVel, bCorriendo, EstadoLogico, false, TTipoMovilidad.TMOV_ALEMAN, 75u);

		return (tReturnValue);
	}

	int VeABicho(CBicho pBicho, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, TTipoUso _tTipoUso=TTipoUso.USO_APROXIMAR)
	{
		if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_SCRIPT)
		{
			m_pBicho.QuitaFlagACubierto();
		}

		// The use type defaults to USO_APROXIMAR when the caller does not give one.
		int tReturnValue = m_pGMov.VeABicho(pBicho, fVel, bCorriendo, EstadoLogico, TTipoMovilidad.TMOV_ALEMAN, 75u, _tTipoUso);
		return (tReturnValue);
	}


	int PasaPorTransfer(CBicho pBichoTransfer, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_SCRIPT)
		{
			m_pBicho.QuitaFlagACubierto();
		}

		int tReturnValue = 0;

		tReturnValue = m_pGMov.PasaPorTransfer(pBichoTransfer, fVel, bCorriendo, EstadoLogico, false, TTipoMovilidad.TMOV_ALEMAN, 75u);

		return (tReturnValue);
	}

	void CalcPosRespVertEnPol(int iVertEnPol, CPolygon2 Poly, CBicho pBichoPol, TDescriptorPosicion pDescPos, ref TAngulo AngDest)
	{
		TVector2 VectorDirPoligono = new TVector2();

		// The previous vertex wraps around. For vertex 0, the last vertex, GetNVertices() - 1, is
		// used.
		int iVertAnt = iVertEnPol - 1;
		if (iVertAnt == -1)
		{
			iVertAnt = (int)(Poly.GetNVertices() - 1);
		}

		// The edge vector between the two vertices is rotated by TAngulo.c_225_Ang, normalized and
		// scaled to DIST_DEL_POLIGONO. The stand point is that offset applied to the vertex's x
		// and y, with z taken from the polygon owner.
		GlobalMembers.SubVector(ref VectorDirPoligono, Poly.GetVertex((uint)iVertAnt), Poly.GetVertex((uint)iVertEnPol));

		float seno;
		float coseno;
		TAngulo.c_225_Ang.SinCos(out seno, out coseno);
		
		GlobalMembers.RotateVector(ref VectorDirPoligono, VectorDirPoligono, coseno, seno);
		GlobalMembers.NormalizeVector(ref VectorDirPoligono);
		GlobalMembers.ScaleVector(ref VectorDirPoligono, VectorDirPoligono, DIST_DEL_POLIGONO);

		pDescPos.Posicion.x = Poly.GetVertex((uint)iVertEnPol).x + VectorDirPoligono.x;
		pDescPos.Posicion.y = Poly.GetVertex((uint)iVertEnPol).y + VectorDirPoligono.y;
		pDescPos.Posicion.z = pBichoPol.GetPos().z;
		CMapa pMapa = m_pBicho.GetSector().GetMapa();
		TSector pDestTo = null;
		TVector2 vTraceDestino;
		// A move trace runs from the bicho to the candidate point and may rewrite the point
		// through ref. When the trace returns false, the point is pulled back 1 unit toward the
		// bicho. For example, a bicho at the origin and a point at (10,0,0) give a direction of
		// (1,0,0), so the final point is (9,0,0).
		if (pMapa.TraceLineMove(m_pBicho.GetPos(), pDescPos.Posicion, m_pBicho.GetSector(), 10.0f, 10.0f, ref pDestTo, ref pDescPos.Posicion) == false)
		{
			TVector3 VectorDesacercamiento = new TVector3();
			GlobalMembers.SubVector(ref VectorDesacercamiento, pDescPos.Posicion, m_pBicho.GetPos());
			GlobalMembers.NormalizeVector(ref VectorDesacercamiento);
			GlobalMembers.ScaleVector(ref VectorDesacercamiento, VectorDesacercamiento, 1.0f);
			GlobalMembers.SubVector(ref pDescPos.Posicion, pDescPos.Posicion, VectorDesacercamiento);
		}

		// The sector written by the trace is stored whatever the trace's result was.
		pDescPos.pSector = pDestTo;

		vTraceDestino = new TVector2();
		// The facing angle points from the polygon owner's position to the vertex and uses only x
		// and y.
		vTraceDestino.x = Poly.GetVertex((uint)iVertEnPol).x - pBichoPol.GetPos().x;
		vTraceDestino.y = Poly.GetVertex((uint)iVertEnPol).y - pBichoPol.GetPos().y;

		AngDest.SetFromVector(vTraceDestino.x, vTraceDestino.y);
	}

	void PonEnModoStandBy()
	{
		// Stand-by is kept only as bit 0x40 of m_uFlags. SalDeModoStandBy clears just that bit.
		m_uFlags |= 0x40u;
	}
	void SalDeModoStandBy()
	{
		m_uFlags &= ~0x40u;
	}

	void InterrumpeScript()
	{
		// While m_bHeInterrumpidoScript is true, repeated requests do not call the followed
		// script's InterrumpeScript again.
		if (m_bHeInterrumpidoScript == false)
		{
			m_bHeInterrumpidoScript = true;
			m_pSigueScript.InterrumpeScript();
		}
	}

	bool HayAliadosEnLaZona()
	{
		bool bHayAliados = false;
		
		// This returns false when the bicho is not hooked to a position or when that position has
		// no target zone.
		CPosicion pPosicion = m_pBicho.GetPosicionEnganchado();
		if (pPosicion != null)
		{
			if (pPosicion.GetZonaTarget() != null)
			{
				bHayAliados = pPosicion.GetZonaTarget().TieneAliados();
			}
		}
		
		return (bHayAliados);
	}


	bool Si_VeoTargetVistoAhora_Actualiza(CTargetVisto pTargetVisto)
	{
		bool bReturnValue = false;

		// The target is refreshed, and the tick counter for time without seeing it is reset, only
		// when the target is seen now. A miss leaves both untouched.
		if (VeoTargetAhora(pTargetVisto) == true)
		{
			bReturnValue = true;
			pTargetVisto.Actualiza();
			ResetTickSinVerTargetInDIS();
		}

		return (bReturnValue);
	}

	bool TestEstamosEnMismoEscenario(CTargetVisto pTargetVisto)
	{
		bool bReturnValue = true;

		// This compares the bicho's escenario, plus its dummy's escenario when looking through a
		// window, against the target bicho's escenario. When the target is a dummy, it also
		// compares against that dummy's own escenario. Any single match returns true. For example,
		// a bicho looking through a window at a plain target in its dummy's escenario matches
		// through bResB2D.
		bool bEstaMirandoPorVentana = m_pBicho.CompruebaEstaMirandoPorVentana();
		bool bEstaEnVentana = m_pBicho.GetGEL().CompruebaEstaEnVentana();
		bool bEsDummy = pTargetVisto.EsDummy();

		bool bResB2B = false;
		bool bResD2B = false;
		bool bResB2D = false;
		bool bResD2D = false;

		if ((bEstaMirandoPorVentana == false) && (bEsDummy == false))
		{
			bResB2B = (m_pBicho.m_nEscenario == pTargetVisto.GetBicho().m_nEscenario);
			bResD2B = false;
			bResB2D = false;
			bResD2D = false;
		}
		else if ((bEstaMirandoPorVentana == true) && (bEsDummy == false))
		{
			bResB2B = (m_pBicho.m_nEscenario == pTargetVisto.GetBicho().m_nEscenario);
			bResD2B = false;// es redundante, porque si el dummy en el mismo sector que el bicho, no hay ventana
			bResB2D = ((m_pBicho.GetDummy().GetEscenario() == pTargetVisto.GetBicho().m_nEscenario));
			bResD2D = false;
		}
		else if ((bEstaMirandoPorVentana == false) && (bEsDummy == true))
		{
			bResB2B = (m_pBicho.m_nEscenario == pTargetVisto.GetDummy().GetBicho().m_nEscenario);
			bResD2B = (m_pBicho.m_nEscenario == pTargetVisto.GetDummy().GetEscenario());
			bResB2D = false;
			bResD2D = false;
		}
		else if ((bEstaMirandoPorVentana == true) && (bEsDummy == true))
		{
			bResB2B = (m_pBicho.m_nEscenario == pTargetVisto.GetDummy().GetBicho().m_nEscenario);
			bResD2B = (m_pBicho.m_nEscenario == pTargetVisto.GetDummy().GetEscenario());
			bResB2D = (m_pBicho.GetDummy().GetEscenario() == pTargetVisto.GetDummy().GetBicho().m_nEscenario);
			bResD2D = (m_pBicho.GetDummy().GetEscenario() == pTargetVisto.GetDummy().GetEscenario());
		}

		if (bResB2B || bResD2B || bResB2D || bResD2D)
		{
			bReturnValue = true;
		}
		else
		{
			bReturnValue = false;
		}
		
		return (bReturnValue);
	}

	bool PosicionValidaFijaVista(TDescriptorPosicion DescPos)
	{
		bool bReturnValue = false;

		// A null sector always gives false. A different escenario is accepted only when a dummy
		// exists, the bicho is looking through a window, and the dummy's escenario matches the
		// sector's.
		if (DescPos.pSector != null)
		{
			bReturnValue = (m_pBicho.m_nEscenario == DescPos.pSector.GetIndiceEscenario());
			if ((bReturnValue==false) && (m_pBicho.GetDummy() != null))
			{
				bool bObservationPos = (m_pBicho.GetDummy().GetEscenario() == DescPos.pSector.GetIndiceEscenario());
				bReturnValue = (m_pBicho.CompruebaEstaMirandoPorVentana() && (bObservationPos));
			}
		}
		return (bReturnValue);
	}

	void Rellena_MsgDimeLoQueHaces(TMsgDimeLoQueHaces pMsgDimeLoQueHaces, CTargetVisto TargetVisto)
	{
		// A bicho target takes precedence over a dummy target. If the target is neither, the
		// message is left unchanged.
		if (TargetVisto.EsBicho())
		{
			pMsgDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO;
			pMsgDimeLoQueHaces.BichoVisto.CopyFrom(TargetVisto.GetBichoVisto());
		}
		else if (TargetVisto.EsDummy())
		{
			pMsgDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY;
			pMsgDimeLoQueHaces.DummyVisto.CopyFrom(TargetVisto.GetDummyVisto());
		}
	}

	void NotificaAIntendenciaSiAliadoVisto()
	{
		if (m_pSentidos.TestHayEventoInteres())
		{
			CASSentidos.TEvento tEvento = m_pSentidos.GetEventoInteres(true).Evento;
			// Only the six ally-sighting events listed here trigger the notification, and it
			// happens at most once per call.
			if ((tEvento == Globals.g_tEvAlemanVeAliadoARango) || (tEvento == Globals.g_tEvAlemanVeAliadoMuerto) || (tEvento == Globals.g_tEvAlemanVeAliadoChillandoMuerto) || (tEvento == Globals.g_tEvAlemanVeAliadoGruñendoMuerto) || (tEvento == Globals.g_tEvAlemanVeAliadoCayendoMuerto) || (tEvento == Globals.g_tEvAlemanVeAliadoHaciendoNada))
			{
				Globals.g_pMundo.GetIntendencia().EVI_AlemanHaVistoUnAliado();
			}
		}
	}

	bool LanzaAlarma(bool _bConsultarIntendencia = false)
	{
		bool bHanDadoLaAlarma = false;

		// With the default argument, the intendencia is not consulted. With true, the alarm also
		// requires DeboDarAlarmaAlVerAliado. A missing alarm-zone set returns false.
		if ((_bConsultarIntendencia == false) || (Globals.g_pMundo.GetIntendencia().DeboDarAlarmaAlVerAliado() == true))
		{
			CZonasAlarma pMundoZonasAlarma = Globals.g_pMundo.GetZonasAlarma();
			if (pMundoZonasAlarma != null)
			{
				TVector3 vOriginLaudo;
				// When the bicho is looking through a window and has a dummy, the alarm origin and
				// escenario come from the dummy instead of the bicho.
				if ((m_pBicho.CompruebaEstaMirandoPorVentana()) && (m_pBicho.GetDummy() != null))
				{
					vOriginLaudo = m_pBicho.GetDummy().GetPos();
				}
				else
				{
					vOriginLaudo = m_pBicho.GetPos();
				}
				
				TSector pSectorOriginLaudo;
				if ((m_pBicho.CompruebaEstaMirandoPorVentana() == false) || (m_pBicho.GetDummy() == null))
				{
					pSectorOriginLaudo = m_pBicho.GetSector();
				}
				else
				{
					pSectorOriginLaudo = m_pBicho.GetDummy().GetSector();
				}
				
				int iEscLaudo;
				if ((m_pBicho.CompruebaEstaMirandoPorVentana()) && (m_pBicho.GetDummy() != null))
				{
					iEscLaudo = m_pBicho.GetDummy().GetEscenario();
				}
				else
				{
					iEscLaudo = m_pBicho.m_nEscenario;
				}

				// The voice line plays at the bicho's own position, and only when its sector is
				// not underwater. German is checked before Japanese, so German wins if both are
				// true.
				bool bSoyAlemanAndNoEstoyBajoZeroHabitation = (m_pBicho.GetSector().EsTerrenoSubmarino() == false);
				if (bSoyAlemanAndNoEstoyBajoZeroHabitation == true)
				{
					if (m_pBicho.GetHabloEnAleman() == true)
					{
						PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL02", VOLUMEN_SONIDO);
					}
					else if (m_pBicho.GetHabloEnJapones() == true)
					{
						PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP02", VOLUMEN_SONIDO);
					}
				}

				// A zone is inserted, with 800 passed, only when none exists at the origin and
				// escenario. In that case the logic sound ALAR is played and true is returned.
				// Otherwise the voice may still have played, but the method returns false.
				if (pMundoZonasAlarma.TestHayZonaEnPos(vOriginLaudo, iEscLaudo) == false)
				{
					pMundoZonasAlarma.InsertaZona(vOriginLaudo, iEscLaudo, 800f);
					PrimSonidos.PlaySonidoLogico(Base.STR2FLI('A', 'L', 'A', 'R'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
					bHanDadoLaAlarma = true;
				}
			}
		}
		return (bHanDadoLaAlarma);
	}
}
