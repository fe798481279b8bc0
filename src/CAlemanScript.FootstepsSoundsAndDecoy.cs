/*
 * Runs four reactions of the character that owns m_pBicho: following a footprint, walking to a
 * heard sound, turning toward a sound, and dealing with a decoy. Each reaction has a PonEnEstado
 * entry method that leaves the current state, copies its input into per-state fields and enters
 * the first sub-state. Three of these entries check AlSaRet first; when it is nonzero, the
 * matching Aplaza method stores the requested state in m_EstadoGlRes/m_EstadoInRes and runs an
 * intermediate state instead. Each frame a Run method may bail out on a vigilance event, then
 * dispatches on m_SubEstadoIn to a SubRun method. The SubRun method polls m_pGMov, m_pVigilador,
 * m_pGestorAnimPeaton or a tick counter and moves to the next sub-state when that source reports
 * done or failed.
 */
using System;

public partial class CAlemanScript : CCompor
{
	//Transiciones entre subestados
	//...............................AtendiendoPisadas


	private void AlSalirDelSubEstadoActual_In_AtendiendoPisadas(TSubEstadoIndep SubEstadoProx)
	{
		// The interest visibility flag is cleared on every sub-state exit, whichever sub-state is
		// being left, including SSTI_NULO.
		m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);
		// m_SubEstadoIn still holds the outgoing sub-state here, because every PonEnSubEstado
		// method calls this before SetSubEstadoIn.
		switch (m_SubEstadoIn)
		{

			case TSubEstadoIndep.SSTI_ATP_YENDO_HASTA_PISADA:
			{
				// Removes the orange trace that YendoHastaPisada placed with no time limit (-1).
				QuitaTrazaNaranja();
			}
			break;


			case TSubEstadoIndep.SSTI_ATP_BUSCANDO:
			{
				// Undoes the pegote and animation sequence started on entry to Buscando.
				QuitaPegote();
				QuitaSecuenciaAle();
			}
			break;


			case TSubEstadoIndep.SSTI_NULO:
			case TSubEstadoIndep.SSTI_ATP_MIRANDO_LADOS:
			case TSubEstadoIndep.SSTI_ATP_ENCARANDO:
			break;
		}
	}


	private void AplazaEstado_In_AtendiendoPisadas(TAlSaRet AlSaRet,






		CASSentidos.TSensaPisada SensaPisada)
	{
		// Records the footprint state as the one to resume after the intermediate state. The
		// sensation is copied so it is still available when the deferred entry happens.
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_PISADAS;
		m_SensaPisadaInATP.CopyFrom(SensaPisada);

		EjecutaEstadoIntermedio(AlSaRet);
	}



	private void PonEnEstado_In_AtendiendoPisadas(CASSentidos.TSensaPisada SensaPisada)
	{
		// A nonzero result means leaving the current state needs an intermediate step. Entry is
		// then deferred, and nothing below runs.
		TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		if(AlSaRet != 0)
		{
			AplazaEstado_In_AtendiendoPisadas(AlSaRet, SensaPisada);
			return;
		}

		SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_PISADAS, TSubEstadoIndep.SSTI_NULO);
		m_SensaPisadaInATP.CopyFrom(SensaPisada);

		// Tells the footprint sense which creature is being followed, namely the one that left
		// this footprint.
		m_pSentidos.m_Pisadas.SetPropietarioQueSigo(SensaPisada.PisadaInfo.pBicho);
		// Surprised-look pegote for TIEMPO_SORPRESA_ATP. It stays on through YendoHastaPisada,
		// whose exit removes only the trace, and SubRun MirandoLados removes it.
		PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATP);

		PonEnSubEstado_In_AtendiendoPisadas_YendoHastaPisada();
	}

	private void PonEnSubEstado_In_AtendiendoPisadas_YendoHastaPisada()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoPisadas(TSubEstadoIndep.SSTI_ATP_YENDO_HASTA_PISADA);

		// Any movement in progress is stopped before a new destination is given.
		m_pGMov.Para();

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATP_YENDO_HASTA_PISADA);

		TVector2 VectorSector;
		TDescriptorPosicion PtoDestino = new TDescriptorPosicion();

		// The destination lies DIST_DE_PISADA from the footprint along its angle fAng, given in
		// degrees. For example, with fAng = 90 the x offset is cos(90)·d = 0 and the y offset is
		// d. Height is taken unchanged from the footprint.
		VectorSector.x = TAngulo.MakeAnguloGrados(m_SensaPisadaInATP.PisadaInfo.fAng).Cos()
						* DIST_DE_PISADA;
		VectorSector.y = TAngulo.MakeAnguloGrados(m_SensaPisadaInATP.PisadaInfo.fAng).Sin()
						* DIST_DE_PISADA;

		PtoDestino.Posicion.x = m_SensaPisadaInATP.DescPos.Posicion.x + VectorSector.x;
		PtoDestino.Posicion.y = m_SensaPisadaInATP.DescPos.Posicion.y + VectorSector.y;
		PtoDestino.Posicion.z = m_SensaPisadaInATP.DescPos.Posicion.z;

		m_pBichoPisada = m_SensaPisadaInATP.PisadaInfo.pBicho;
		PonTrazaNaranja(m_pBichoPisada, -1);

		TVector3 VectorNormal = default(TVector3);
		CMapa pMapa = m_SensaPisadaInATP.DescPos.pSector.GetMapa();
		TSector pSector = null;
		// The line is traced from the footprint toward the destination, starting in the
		// footprint's sector. Both pSector and the destination are passed by ref and can be
		// rewritten by the call.
		if(!pMapa.TraceLineMove(m_SensaPisadaInATP.DescPos.Posicion, PtoDestino.Posicion, m_SensaPisadaInATP.DescPos.pSector,
			10f, 10f, ref pSector, ref PtoDestino.Posicion))
		{
			// On a false result, the destination is pulled back one unit toward the footprint. The
			// unit vector from footprint to target is subtracted from the target. For example, a
			// footprint at (0,0) and target (4,0) give a final point of (3,0).
			GlobalMembers.SubVector(ref VectorNormal, PtoDestino.Posicion, m_SensaPisadaInATP.DescPos.Posicion);
			GlobalMembers.NormalizeVector(ref VectorNormal);
			GlobalMembers.ScaleVector(ref VectorNormal, VectorNormal, 1f);
			GlobalMembers.SubVector(ref PtoDestino.Posicion, PtoDestino.Posicion, VectorNormal);
		}

		// pSector starts null and gets a value only through TraceLineMove's ref argument.
		PtoDestino.pSector = pSector;

		VeAPunto(PtoDestino, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
	}


	private void PonEnSubEstado_In_AtendiendoPisadas_MirandoLados()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoPisadas(TSubEstadoIndep.SSTI_ATP_MIRANDO_LADOS);
		m_pGMov.Para();

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATP_MIRANDO_LADOS);
		// The watcher's look-around is polled by SubRun MirandoLados until it reports done or
		// failed.
		m_pVigilador.MirarAlrededor();
	}

	private void PonEnSubEstado_In_AtendiendoPisadas_Encarando()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoPisadas(TSubEstadoIndep.SSTI_ATP_ENCARANDO);
		m_pGMov.Para();

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATP_ENCARANDO);
		// Turns on the spot, in world terms, to the footprint's own angle, using the fast turn
		// type.
		m_pGMov.GiraSobreMundo(TAngulo.MakeAnguloGrados(m_SensaPisadaInATP.PisadaInfo.fAng), TipoGiro.TIPO_GIRO_RAPIDO);
	}

	private void PonEnSubEstado_In_AtendiendoPisadas_Buscando()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoPisadas(TSubEstadoIndep.SSTI_ATP_BUSCANDO);
		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATP_BUSCANDO);

		// Both are removed by AlSalirDelSubEstadoActual_In_AtendiendoPisadas. SubRun Buscando
		// waits for the animation manager to report STE_CUMPLIDO.
		PonPegote(22, -1);
		PonSecuenciaAle(324, true);
	}

	private void Run_In_AtendiendoPisadas()
	{
		// When the vigilance test returns true, no sub-state logic runs this frame.
		if(TestSucedeAlgoEnVigilancia(false))
		{
			return;
		}

		switch(m_SubEstadoIn)
		{

			case TSubEstadoIndep.SSTI_ATP_YENDO_HASTA_PISADA:
			{
				SubRun_In_AtendiendoPisadas_YendoHastaPisada();
			}
			break;


			case TSubEstadoIndep.SSTI_ATP_MIRANDO_LADOS:
			{
				SubRun_In_AtendiendoPisadas_MirandoLados();
			}
			break;


			case TSubEstadoIndep.SSTI_ATP_ENCARANDO:
			{
				SubRun_In_AtendiendoPisadas_Encarando();
			}
			break;


			case TSubEstadoIndep.SSTI_ATP_BUSCANDO:
			{
				SubRun_In_AtendiendoPisadas_Buscando();
			}
			break;


			case TSubEstadoIndep.SSTI_NULO:
			break;
		}
	}




	private void SubRun_In_AtendiendoPisadas_YendoHastaPisada()
	{
		// A completed walk leads to looking around. A failed walk hands control back to the
		// script.
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				PonEnSubEstado_In_AtendiendoPisadas_MirandoLados();
			}
			break;


			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{

				VuelveAlScriptSiHay();
			}
			break;


			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
			break;
		}
	}


	private void SubRun_In_AtendiendoPisadas_MirandoLados()
	{
		// Both done and failed move on: the surprise pegote is removed and the character turns to
		// the footprint's angle.
		CVigilador.TEstadoPublico EstadoVigi = m_pVigilador.GetEstadoPublico();

		switch(EstadoVigi)
		{

			case CVigilador.TEstadoPublico.STP_CUMPLIDO:
			case CVigilador.TEstadoPublico.STP_FALLADO:
			{
				QuitaPegote();
				PonEnSubEstado_In_AtendiendoPisadas_Encarando();
			}
			break;
		}
	}


	/// <summary>
	/// Whether the turn succeeds or fails, the search animation follows.
	/// </summary>
	private void SubRun_In_AtendiendoPisadas_Encarando()
	{
		switch(m_pGMov.GetEstado())
		{

			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{
				PonEnSubEstado_In_AtendiendoPisadas_Buscando();
			}
			break;


			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
			break;
		}
	}


	private void SubRun_In_AtendiendoPisadas_Buscando()
	{
		// Only STE_CUMPLIDO ends the state. Any other animation-manager state keeps waiting.
		switch(m_pGestorAnimPeaton.GetEstado())
		{

			case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
			break;


			case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
			{
				VuelveAlScriptSiHay();
			}
			break;
		}
	}
	//AtendiendoYendoASonido


	private void AlSalirDelSubEstadoActual_In_AtendiendoYendoASonido(TSubEstadoIndep SubEstadoProximo)
	{
		// Same flag clear as in the footprint state. Both Encarando and MirandoFijo placed a
		// pegote, so each removes it here.
		m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);
		switch(m_SubEstadoIn)
		{

			case TSubEstadoIndep.SSTI_AYS_ENCARANDO:
			{
				QuitaPegote();
			}
			break;


			case TSubEstadoIndep.SSTI_AYS_MIRANDO_FIJO:
			{
				QuitaPegote();
			}
			break;


			case TSubEstadoIndep.SSTI_NULO:
			case TSubEstadoIndep.SSTI_AYS_YENDO_HASTA_SONIDO:
			case TSubEstadoIndep.SSTI_AYS_MIRANDO_LADOS:
			break;
		}
	}


	private void AplazarEstado_In_AtendiendoYendoASonido(TAlSaRet AlSaRet,
		TMiTSonLog SonLog)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO;
		// The sound is copied so the deferred entry still has it after the intermediate state.
		m_SonLogInAPA.CopyFrom(SonLog);

		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void PonEnEstado_In_AtendiendoYendoASonido(TMiTSonLog SonLog)
	{
		TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		if(AlSaRet != 0)
		{
			AplazarEstado_In_AtendiendoYendoASonido(AlSaRet, SonLog);
			return;
		}

		SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO, TSubEstadoIndep.SSTI_NULO);
		m_pGMov.Para();
		m_SonLogInAPA.CopyFrom(SonLog);

		PonEnSubEstado_In_AtendiendoYendoASonido_Encarando();
	}

	/// <summary>
	/// Facing has two paths. In EL_VENTANA_ABAJO the character first kneels, and the gaze is fixed
	/// only after SubRun sees the posture change complete. In any other logical state the gaze is
	/// fixed at once.
	/// </summary>
	private void PonEnSubEstado_In_AtendiendoYendoASonido_Encarando()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoYendoASonido(TSubEstadoIndep.SSTI_AYS_ENCARANDO);
		m_pGMov.Para();

		SetSubEstadoIn(TSubEstadoIndep.SSTI_AYS_ENCARANDO);

		PonPegote(21, -1);
		// Counts ticks spent staring after the watcher has finished facing the sound, before
		// walking to it.
		m_iTimerInAPA = TIEMPO_ENCARANDO_AYS;
		m_bYaEncaradoInAPA = false;

		if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO)
		{
			if(PosicionValidaFijaVista(m_SonLogInAPA.DescPos))
			{
				m_pVigilador.FijaVistaEnPunto(m_SonLogInAPA.DescPos, 0x49);
			}
			else
			{
				// An unusable position makes the character return to the script, deferred to the
				// next run rather than done now.
				VuelveAlScriptSiHay_EnSiguienteRun();
			}

			m_bArrodillandoseInAPA = false;
		}
		else
		{
			m_bArrodillandoseInAPA = true;
			m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO, null);
		}
	}


	private void PonEnSubEstado_In_AtendiendoYendoASonido_YendoHastaSonido()
	{
		// When TestPuedeSalirDelSitio fails, the character switches to the shrug state and the
		// sub-state is not changed.
		if(TestPuedeSalirDelSitio())
		{
			AlSalirDelSubEstadoActual_In_AtendiendoYendoASonido(TSubEstadoIndep.SSTI_AYS_YENDO_HASTA_SONIDO);

			SetSubEstadoIn(TSubEstadoIndep.SSTI_AYS_YENDO_HASTA_SONIDO);

			// Keeps its own copy of the position being walked to.
			m_DescPosYendoInAPA.CopyFrom(m_SonLogInAPA.DescPos);

			m_pGMov.VeAPunto_ParaCuandoLoPuedasVer(m_SonLogInAPA.DescPos, 3f, false,
				CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false,
			TTipoMovilidad.TMOV_ALEMAN, 0x4B);
		}
		else
		{
			PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
		}
	}

	private void PonEnSubEstado_In_AtendiendoYendoASonido_MirandoFijo()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoYendoASonido(TSubEstadoIndep.SSTI_AYS_MIRANDO_FIJO);


		SetSubEstadoIn(TSubEstadoIndep.SSTI_AYS_MIRANDO_FIJO);

		m_pVigilador.SetCabezaLibre();

		// The stare before looking around lasts m_nTiempoGolpePared ticks.
		m_iTimerInAPA = m_nTiempoGolpePared;
		PonPegote(22, -1);
	}

	private void PonEnSubEstado_In_AtendiendoYendoASonido_MirandoLados()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoYendoASonido(TSubEstadoIndep.SSTI_AYS_MIRANDO_LADOS);


		SetSubEstadoIn(TSubEstadoIndep.SSTI_AYS_MIRANDO_LADOS);

		m_pVigilador.MirarAlrededor();
	}

	private void Run_In_AtendiendoYendoASonido()
	{
		if(TestSucedeAlgoEnVigilancia(false))
		{
			return;
		}

		switch(m_SubEstadoIn)
		{

			case TSubEstadoIndep.SSTI_AYS_ENCARANDO:
			{
				SubRun_In_AtendiendoYendoASonido_Encarando();
			}
			break;


			case TSubEstadoIndep.SSTI_AYS_YENDO_HASTA_SONIDO:
			{
				SubRun_In_AtendiendoYendoASonido_YendoHastaSonido();
			}
			break;


			case TSubEstadoIndep.SSTI_AYS_MIRANDO_FIJO:
			{
				SubRun_In_AtendiendoYendoASonido_MirandoFijo();
			}
			break;


			case TSubEstadoIndep.SSTI_AYS_MIRANDO_LADOS:
			{
				SubRun_In_AtendiendoYendoASonido_MirandoLados();
			}
			break;
		}
	}




	/// <summary>
	/// Three phases: wait for the kneel to finish, then wait for the watcher to face the sound,
	/// then count m_iTimerInAPA down. With a timer of 3, the frames see 3, 2, 1 and 0. The
	/// transition happens on the fourth frame after facing, and the timer is still decremented
	/// afterwards.
	/// </summary>
	private void SubRun_In_AtendiendoYendoASonido_Encarando()
	{
		if(!m_bArrodillandoseInAPA)
		{
			if(!m_bYaEncaradoInAPA)
			{
				CVigilador.TEstadoPublico EstadoVigi = m_pVigilador.GetEstadoPublico();



				switch(EstadoVigi)
				{

					case CVigilador.TEstadoPublico.STP_CUMPLIDO:
					case CVigilador.TEstadoPublico.STP_FALLADO:
					{
						m_bYaEncaradoInAPA = true;
					}
					break;
				}
			}
			else
			{
				if(m_iTimerInAPA <= 0)
				{
					PonEnSubEstado_In_AtendiendoYendoASonido_YendoHastaSonido();
				}

				m_iTimerInAPA--;
			}
		}
		else
		{
			// Only STE_CUMPLIDO ends the kneel. Every other movement state, failure included,
			// keeps waiting here.
			switch(m_pGMov.GetEstado())
			{

				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				{
					m_bArrodillandoseInAPA = false;
					if(PosicionValidaFijaVista(m_SonLogInAPA.DescPos))
					{
						m_pVigilador.FijaVistaEnPunto(m_SonLogInAPA.DescPos, 0x49);
					}
					else
					{
						VuelveAlScriptSiHay();
					}
				}
				break;
			}
		}


	}


	private void SubRun_In_AtendiendoYendoASonido_YendoHastaSonido()
	{
		// Arriving and failing to arrive both lead to staring.
		switch(m_pGMov.GetEstado())
		{

			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
			{


			}
			break;


			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{
				PonEnSubEstado_In_AtendiendoYendoASonido_MirandoFijo();
			}
			break;
		}
	}


	private void SubRun_In_AtendiendoYendoASonido_MirandoFijo()
	{
		// The check comes before the decrement, so a timer of n gives n+1 frames of staring.
		if(m_iTimerInAPA <= 0)
		{
			PonEnSubEstado_In_AtendiendoYendoASonido_MirandoLados();
		}

		m_iTimerInAPA--;
	}

	private void SubRun_In_AtendiendoYendoASonido_MirandoLados()
	{
		CVigilador.TEstadoPublico EstadoVigi = m_pVigilador.GetEstadoPublico();
		switch(EstadoVigi)
		{

			case CVigilador.TEstadoPublico.STP_CUMPLIDO:
			case CVigilador.TEstadoPublico.STP_FALLADO:
			{




				VuelveAlScriptSiHay();
			}
			break;
		}
	}
	//Atendiendo_Encarando_Sonido


	private void AlSalirDelSubEstadoActual_In_AtendiendoEncarandoSonido(TSubEstadoIndep SubEstadoProximo)
	{
		// No sub-state of this state needs cleanup on exit.
		switch(m_SubEstadoIn)
		{

			case TSubEstadoIndep.SSTI_NULO:
			case TSubEstadoIndep.SSTI_AES_ENCARANDO:
			{
			}
			break;
		}
	}


	private void AplazaEstado_In_AtendiendoEncarandoSonido(TAlSaRet AlSaRet,

		TDescriptorPosicion DescPos)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;

		m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO;
		m_DescPosInAES.CopyFrom(DescPos);

		EjecutaEstadoIntermedio(AlSaRet);
	}



	private void PonEnEstado_In_AtendiendoEncarandoSonido(TDescriptorPosicion DescPos)
	{
		// Entry continues whatever AlSalirDelEstado returns.
		AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO, TSubEstadoIndep.SSTI_NULO);
		m_DescPosInAES.CopyFrom(DescPos);

		PonEnSubEstado_In_AtendiendoEncarandoSonido_Encarando();
	}

	private void PonEnSubEstado_In_AtendiendoEncarandoSonido_Encarando()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoEncarandoSonido(TSubEstadoIndep.SSTI_AES_ENCARANDO);
		m_pGMov.Para();

		SetSubEstadoIn(TSubEstadoIndep.SSTI_AES_ENCARANDO);





		// An unusable position skips facing and goes straight to staring.
		if(PosicionValidaFijaVista(m_DescPosInAES))
		{
			m_pVigilador.FijaVistaEnPunto(m_DescPosInAES, 0x49);
		}
		else
		{
			PonEnSubEstado_In_AtendiendoEncarandoSonido_MirandoFijo();
		}
	}

	private void PonEnSubEstado_In_AtendiendoEncarandoSonido_MirandoFijo()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoEncarandoSonido(TSubEstadoIndep.SSTI_AES_MIRANDO_FIJO);
		m_pGMov.Para();

		SetSubEstadoIn(TSubEstadoIndep.SSTI_AES_MIRANDO_FIJO);

		// At one decrement per frame, 125 is exactly 125 frames. SubRun decrements before testing,
		// so the 125th call returns to the script.
		m_nTimerInAES = 125;
	}


	private void Run_In_AtendiendoEncarandoSonido()
	{
		Boolean RunSub = true;
		Boolean InterrumpeCambioSonido = true;

		// A new person-movement or dog sound that has a sector and is not equivalent to the
		// current position restarts facing toward it. The vigilance test is then skipped for this
		// frame.
		if(m_pSentidos.TestHayEventoInteres())
		{
			CASSentidos.TSensacion Sensa = m_pSentidos.GetEventoInteres(false);

			switch(Sensa.Evento)
			{
				case CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA:
				case CASSentidos.TEvento.EV_OIR_PERRITO:
				{
					if(Sensa.DescPos.pSector != null)
					{
						if(!Misc.SonPosicionesEquivalentes(Sensa.DescPos, m_DescPosInAES))
						{
							m_DescPosInAES.CopyFrom(Sensa.DescPos);
							PonEnSubEstado_In_AtendiendoEncarandoSonido_Encarando();

							InterrumpeCambioSonido = false;
						}
					}
				}
				break;
			}
		}

		// The vigilance test also does not run while m_pDisparador is executing. In both cases
		// RunSub stays true.
		if(InterrumpeCambioSonido && !m_pDisparador.EstaEjecutando())
		{
			RunSub = !TestSucedeAlgoEnVigilancia(false);
		}

		if(RunSub)
		{
			switch(m_SubEstadoIn)
			{

				case TSubEstadoIndep.SSTI_AES_ENCARANDO:
				{
					SubRun_In_AtendiendoEncarandoSonido_Encarando();
				}
				break;


				case TSubEstadoIndep.SSTI_AES_MIRANDO_FIJO:
				{
					SubRun_In_AtendiendoEncarandoSonido_MirandoFijo();
				}
				break;
			}
		}
	}




	private void SubRun_In_AtendiendoEncarandoSonido_Encarando()
	{
		CVigilador.TEstadoPublico EstadoVigi = m_pVigilador.GetEstadoPublico();

		switch(EstadoVigi)
		{

			case CVigilador.TEstadoPublico.STP_CUMPLIDO:
			case CVigilador.TEstadoPublico.STP_FALLADO:
			{
				PonEnSubEstado_In_AtendiendoEncarandoSonido_MirandoFijo();
			}
			break;
		}
	}


	private void SubRun_In_AtendiendoEncarandoSonido_MirandoFijo()
	{
		// Reaching zero hands control back to the script.
		m_nTimerInAES--;
		if(m_nTimerInAES <= 0)
		{
			VuelveAlScriptSiHay();
		}
	}
	//Run_In_AtendiendoSenuelo


	private void AlSalirDelSubEstadoActual_In_AtendiendoSenuelo(TSubEstadoIndep SubEstadoProximo)
	{
		m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);


		// Undoes SetApartable(false) from RompiendoSenuelo, so the character is apartable again
		// once breaking ends.
		if(m_SubEstadoIn == TSubEstadoIndep.SSTI_ASE_ROMPIENDO_SENUELO)
		{
			m_pBicho.SetApartable(true);
		}


	}


	private void AplazaEstado_In_AtendiendoSenuelo(TAlSaRet AlSaRet,




		TMiTSonLog SonLog)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		// The decoy sound is kept for the deferred entry.
		m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_SENUELO;
		m_SonLogInASE.CopyFrom(SonLog);

		EjecutaEstadoIntermedio(AlSaRet);
	}



	private void PonEnEstado_In_AtendiendoSenuelo(TMiTSonLog SonLog)
	{
		TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		if(AlSaRet != 0)
		{
			AplazaEstado_In_AtendiendoSenuelo(AlSaRet, SonLog);
			return;
		}

		SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_SENUELO, TSubEstadoIndep.SSTI_NULO);

		m_SonLogInASE.CopyFrom(SonLog);

		// The decoy creature gets an orange trace with no time limit (-1).
		PonTrazaNaranja(m_SonLogInASE.pBicho, -1);

		// The last decoy position is kept in m_DescPosUltimoSenuelo.
		m_DescPosUltimoSenuelo.CopyFrom(SonLog.DescPos);

		// The voice line plays only on the first decoy, while the counter is still 0. The language
		// flags pick German or Japanese, and with neither flag set no sound is played.
		if(m_nCuentaRomperSenuelo == 0)
		{
			if(m_pBicho.GetHabloEnAleman())
			{
				PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '4'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL04", 0.75f);
			}
			else
				if(m_pBicho.GetHabloEnJapones())
			{
				PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '4'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP04", 0.75f);
			}
		}

		// With a limit of 3, entries move the count 0→1, 1→2 and 2→3, so the third entry sets
		// m_bNuncaMasAtenderSenuelo.
		m_nCuentaRomperSenuelo++;
		if(m_nCuentaRomperSenuelo >= NUMERO_DE_VEZ_EN_LA_QUE_ROMPER_EL_SENUELO)
		{
			m_bNuncaMasAtenderSenuelo = true;
		}
		PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ASE);

		PonEnSubEstado_In_AtendiendoSenuelo_Encarando();
	}

	private void PonEnSubEstado_In_AtendiendoSenuelo_Encarando()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoSenuelo(TSubEstadoIndep.SSTI_ASE_ENCARANDO);
		m_pGMov.Para();

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ASE_ENCARANDO);

		// When the character already faces the decoy within 5, no gaze is fixed. SubRun Encarando
		// then goes straight to the timer branch.
		m_bEncaradoInASE = Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_SonLogInASE.pBicho, 5f);
		if(!m_bEncaradoInASE)
		{
			if(PosicionValidaFijaVista(m_SonLogInASE.pBicho.GetpDescPos()))
			{
				m_pVigilador.FijaVistaEnPunto(m_SonLogInASE.pBicho.GetpDescPos(), 0x49);
			}
			else
			{
				VuelveAlScriptSiHay_EnSiguienteRun();
			}
		}
	}

	private void PonEnSubEstado_In_AtendiendoSenuelo_YendoHastaSenuelo()
	{
		if(TestPuedeSalirDelSitio())
		{
			AlSalirDelSubEstadoActual_In_AtendiendoSenuelo(TSubEstadoIndep.SSTI_ASE_YENDO_HASTA_SENUELO);

			SetSubEstadoIn(TSubEstadoIndep.SSTI_ASE_YENDO_HASTA_SENUELO);



			// The walk target comes from CalcPosRespectoMasAllaDePunto, given the character's
			// position, the decoy's position and DIST_MAS_ALLA_DE_SENUELO.
			TDescriptorPosicion VectorMovido = m_SonLogInASE.pBicho.GetDescPos_INSTANCE();
			VectorMovido.CopyFrom(Misc.CalcPosRespectoMasAllaDePunto(m_pBicho.GetDescPos_INSTANCE(), VectorMovido, DIST_MAS_ALLA_DE_SENUELO));

			VeAPunto(VectorMovido, 3.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);

		}
		else
		{
			// When the character cannot leave, the trace becomes a fading one. Decoy sounds are
			// then ignored for NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS before the character
			// shrugs.
			PonTrazaNaranja(m_SonLogInASE.pBicho, TICKS_TRAZA_NARANJA_DESVANECIENTE);
			m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_OIR_SENUELO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
			PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
		}
	}

	private void PonEnSubEstado_In_AtendiendoSenuelo_MirandoFijamente()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoSenuelo(TSubEstadoIndep.SSTI_ASE_MIRANDO_FIJAMENTE);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ASE_MIRANDO_FIJAMENTE);

		// The stare at the decoy lasts m_nTiempoSenuelo ticks.
		m_iTimerInASE = m_nTiempoSenuelo;
	}

	private void PonEnSubEstado_In_AtendiendoSenuelo_BuscandoSenuelo()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoSenuelo(TSubEstadoIndep.SSTI_ASE_BUSCANDO_SENUELO);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ASE_BUSCANDO_SENUELO);

		// m_bHaLLegadoInASE is reset each time the search starts.
		m_bHaLLegadoInASE = false;
		VeAPunto(m_SonLogInASE.pBicho.GetpDescPos(), 3.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
	}

	private void PonEnSubEstado_In_AtendiendoSenuelo_RompiendoSenuelo()
	{
		// Breaking starts only when Dist2Vector between the character and the decoy is at most
		// DIST2_MAX_ROMPE_SENUELO. Otherwise control returns to the script and the sub-state stays
		// as it was.
		if(GlobalMembers.Dist2Vector(m_pBicho.GetPos(), m_SonLogInASE.pBicho.GetPos()) <= DIST2_MAX_ROMPE_SENUELO)
		{
			AlSalirDelSubEstadoActual_In_AtendiendoSenuelo(TSubEstadoIndep.SSTI_ASE_ROMPIENDO_SENUELO);

			SetSubEstadoIn(TSubEstadoIndep.SSTI_ASE_ROMPIENDO_SENUELO);

			// The character is not apartable while breaking.
			// AlSalirDelSubEstadoActual_In_AtendiendoSenuelo sets it back to apartable.
			m_pBicho.SetApartable(false);
			PonPegote(21, -1);
			PonSecuenciaAle(568, false);
		}
		else
		{
			VuelveAlScriptSiHay();
		}
	}
	//Run_In_AtendiendoSenuelo


	private void Run_In_AtendiendoSenuelo()
	{
		// A vigilance event cuts off the decoy logic for this frame.
		if(TestSucedeAlgoEnVigilancia(false))
		{
			return;
		}

		switch(m_SubEstadoIn)
		{

			case TSubEstadoIndep.SSTI_ASE_ENCARANDO:
			{
				SubRun_In_AtendiendoSenuelo_Encarando();
			}
			break;


			case TSubEstadoIndep.SSTI_ASE_YENDO_HASTA_SENUELO:
			{
				SubRun_In_AtendiendoSenuelo_YendoHastaSenuelo();
			}
			break;


			case TSubEstadoIndep.SSTI_ASE_MIRANDO_FIJAMENTE:
			{
				SubRun_In_AtendiendoSenuelo_MirandoFijamente();
			}
			break;


			case TSubEstadoIndep.SSTI_ASE_BUSCANDO_SENUELO:
			{
				SubRun_In_AtendiendoSenuelo_BuscandoSenuelo();
			}
			break;


			case TSubEstadoIndep.SSTI_ASE_ROMPIENDO_SENUELO:
			{
				SubRun_In_AtendiendoSenuelo_RompiendoSenuelo();
			}
			break;
		}
	}




	/// <summary>
	/// Facing here waits on m_pGMov, not the watcher. Once done or failed, m_iTimerInASE is checked
	/// before decrementing, then the character walks toward the decoy.
	/// </summary>
	private void SubRun_In_AtendiendoSenuelo_Encarando()
	{
		if(!m_bEncaradoInASE)
		{
			switch(m_pGMov.GetEstado())
			{

				case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				{
				}
				break;


				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				{
					m_bEncaradoInASE = true;
				}
				break;
			}
		}
		else
		{
			if(m_iTimerInASE <= 0)
			{
				PonEnSubEstado_In_AtendiendoSenuelo_YendoHastaSenuelo();
			}
			m_iTimerInASE--;
		}
	}


	private void SubRun_In_AtendiendoSenuelo_YendoHastaSenuelo()
	{
		// Arriving leads to staring. A failed walk hands control back to the script.
		switch(m_pGMov.GetEstado())
		{

			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
			{




			}
			break;


			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				PonEnSubEstado_In_AtendiendoSenuelo_MirandoFijamente();
			}
			break;


			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{


				VuelveAlScriptSiHay();
			}
			break;
		}
	}


	private void SubRun_In_AtendiendoSenuelo_MirandoFijamente()
	{
		// Same order as the other timers: check, then decrement. A timer of n gives n+1 frames
		// before the search begins.
		if(m_iTimerInASE <= 0)
		{
			PonEnSubEstado_In_AtendiendoSenuelo_BuscandoSenuelo();
		}
		m_iTimerInASE--;
	}
}
