public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// Leaves the current phone-answering substep, records the new one, then starts that step's
	/// action. Pass false for the flag when no step is running yet, so no stop or animation removal
	/// is done for it. A substate this switch doesn't handle hands control back to the script.
	/// </summary>
	private void PasaEstado_CET(TSubEstadoIndep _tSiguienteSubEstado, bool _bLlamaASalirDelEstado = true)
	{
		bool handled = true;
		if (_bLlamaASalirDelEstado)
		{
			// Runs while m_SubEstadoIn still holds the old substate, so the old step's movement or
			// animation is undone before SetSubEstadoIn overwrites it.
			SalDelSubEstado_CET(_tSiguienteSubEstado);
		}
		SetSubEstadoIn(_tSiguienteSubEstado);
		switch (_tSiguienteSubEstado)
		{
		case TSubEstadoIndep.SSTI_CET_YENDO:
			// Runs towards the phone object. Arrival is detected later by polling m_pGMov in
			// SubRun_In_ContestarElTelefono_Yendo.
			m_pGMov.VeABicho(m_pBichoTelefonoCET, 5.5f, bCorriendo: true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoUso.USO_APROXIMAR, TTipoMovilidad.TMOV_ALEMAN, 75u);
			m_pVigilador.SetCabezaLibre();
			break;
		case TSubEstadoIndep.SSTI_CET_ENCARANDO:
			m_pGMov.GiraHaciaPos(m_pBichoTelefonoCET.GetpDescPos(), TipoGiro.TIPO_GIRO_RAPIDO);
			break;
		case TSubEstadoIndep.SSTI_CET_DESCOLGANDO:
			PonSecuenciaAle(746u);
			// The pick-up timer is the animation's frame count, so the Descolgando step lasts
			// exactly one play of sequence 746.
			m_uTimerCET = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(746u);
			break;
		case TSubEstadoIndep.SSTI_CET_ESPERA_JUNTO_TELEFONO:
		{
			PonSecuenciaAle(747u);
			// Tells the phone object which character picked it up. bMandaBichoAPunto is false, so
			// the message itself does not ask for the character to be sent to a point.
			TMsgDescolgar tMsgDescolgar = default(TMsgDescolgar);
			tMsgDescolgar.pBichoQueDescuelga = m_pBicho;
			tMsgDescolgar.bMandaBichoAPunto = false;
			m_pBichoTelefonoCET.RecibeMensaje((int)TMensaje.MSG_TE_DESCUELGO, tMsgDescolgar);
			m_pVigilador.SetCabezaLibre();
			m_uTimerCET = TIEMPO_ESPERA_JUNTO_TELEFONO;
			break;
		}
		case TSubEstadoIndep.SSTI_CET_COLGANDO:
			PonSecuenciaAle(748u);
			m_uTimerCET = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(748u);
			break;
		case TSubEstadoIndep.SSTI_CET_IR_PUNTO:
			// After walking off, flag bit 0x200000 is cleared (the mask is all ones except that
			// bit) and the stored destination is nulled. Both are therefore consumed by this move.
			m_pGMov.VeAPunto(m_descPosDestinoCET, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 75u);
			m_uFlags &= 4292870143u;
			m_descPosDestinoCET.DP_NULL();
			break;
		case TSubEstadoIndep.SSTI_CET_ESPERA_FIN:
			// Fixed wait after reaching the point, counted down one per tick in
			// SubRun_In_ContestarElTelefono_EsperaFin.
			m_uTimerCET = 1000u;
			break;
		default:
			handled = false;
			break;
		}
		if (!handled)
		{
			VuelveAlScriptSiHay();
		}
	}

	/// <summary>
	/// Undoes only what the entry code of the substate being left started: it stops movement for
	/// walking and turning, and removes the animation for the three animated steps. It runs before
	/// m_SubEstadoIn changes.
	/// </summary>
	private void SalDelSubEstado_CET(TSubEstadoIndep _tSiguienteSubEstado)
	{
		switch (m_SubEstadoIn)
		{
		case TSubEstadoIndep.SSTI_CET_YENDO:
			m_pGMov.Para();
			m_pVigilador.SetCabezaLibre();
			break;
		case TSubEstadoIndep.SSTI_CET_ENCARANDO:
			m_pGMov.Para();
			break;
		case TSubEstadoIndep.SSTI_CET_DESCOLGANDO:
		case TSubEstadoIndep.SSTI_CET_ESPERA_JUNTO_TELEFONO:
		case TSubEstadoIndep.SSTI_CET_COLGANDO:
			QuitaSecuenciaAle();
			break;
		case TSubEstadoIndep.SSTI_CET_IR_PUNTO:
			m_pGMov.Para();
			m_pVigilador.SetCabezaLibre();
			break;
		}
	}

	/// <summary>
	/// Per-tick driver for answering the phone. If the watch test reports an event, the whole tick
	/// is skipped and the substate is left as it is.
	/// </summary>
	private void Run_In_ContestarElTelefono()
	{
		if (TestSucedeAlgoEnVigilancia())
		{
			return;
		}
		switch (m_SubEstadoIn)
		{
		case TSubEstadoIndep.SSTI_CET_YENDO:
			SubRun_In_ContestarElTelefono_Yendo();
			break;
		case TSubEstadoIndep.SSTI_CET_ENCARANDO:
			SubRun_In_ContestarElTelefono_Encarando();
			break;
		case TSubEstadoIndep.SSTI_CET_DESCOLGANDO:
			SubRun_In_ContestarElTelefono_Descolgando();
			break;
		case TSubEstadoIndep.SSTI_CET_ESPERA_JUNTO_TELEFONO:
			SubRun_In_ContestarElTelefono_EsperaJuntoTelefono();
			break;
		case TSubEstadoIndep.SSTI_CET_COLGANDO:
			SubRun_In_ContestarElTelefono_Colgando();
			break;
		case TSubEstadoIndep.SSTI_CET_IR_PUNTO:
			SubRun_In_ContestarElTelefono_IrPunto();
			break;
		case TSubEstadoIndep.SSTI_CET_ESPERA_FIN:
			SubRun_In_ContestarElTelefono_EsperaFin();
			break;
		}
	}

	/// <summary>
	/// Continues only while flag bit 0x100000 stays set and movement is still executing. Arrival
	/// moves on to turning towards the phone. Any other movement result, or a cleared bit, returns
	/// to the script.
	/// </summary>
	private void SubRun_In_ContestarElTelefono_Yendo()
	{
		bool stillGoing = true;
		if ((m_uFlags & 0x100000) != 0)
		{
			switch (m_pGMov.GetEstado())
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				PasaEstado_CET(TSubEstadoIndep.SSTI_CET_ENCARANDO);
				break;
			default:
				stillGoing = false;
				break;
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			}
		}
		else
		{
			stillGoing = false;
		}
		if (!stillGoing)
		{
			VuelveAlScriptSiHay();
		}
	}

	private void SubRun_In_ContestarElTelefono_Encarando()
	{
		// Any movement state other than executing counts as done, so a failed turn still goes on
		// to picking up.
		if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			PasaEstado_CET(TSubEstadoIndep.SSTI_CET_DESCOLGANDO);
		}
	}

	/// <summary>
	/// Count-down pattern used by every timed step here: decrement if above zero, then act on zero.
	/// A timer of 3 goes 2, 1, 0 and moves on during the third tick; a timer of 0 moves on during
	/// the first tick.
	/// </summary>
	private void SubRun_In_ContestarElTelefono_Descolgando()
	{
		if (m_uTimerCET > 0)
		{
			m_uTimerCET--;
		}
		if (m_uTimerCET == 0)
		{
			PasaEstado_CET(TSubEstadoIndep.SSTI_CET_ESPERA_JUNTO_TELEFONO);
		}
	}

	private void SubRun_In_ContestarElTelefono_EsperaJuntoTelefono()
	{
		if (m_uTimerCET > 0)
		{
			m_uTimerCET--;
		}
		if (m_uTimerCET == 0)
		{
			PasaEstado_CET(TSubEstadoIndep.SSTI_CET_COLGANDO);
		}
	}

	/// <summary>
	/// Hanging up ends only by flags. If bit 0x200000 appears while 0x100000 is set, the character
	/// walks to the destination point. If 0x100000 is cleared, it returns to the script. Otherwise
	/// it stays in this substep every tick.
	/// </summary>
	private void SubRun_In_ContestarElTelefono_Colgando()
	{
		if ((m_uFlags & 0x100000) != 0)
		{
			if ((m_uFlags & 0x200000) != 0)
			{
				PasaEstado_CET(TSubEstadoIndep.SSTI_CET_IR_PUNTO);
				return;
			}
		}
		else
		{
			VuelveAlScriptSiHay();
		}
	}

	/// <summary>
	/// Arrival starts the final wait. Any result other than executing or done returns to the
	/// script.
	/// </summary>
	private void SubRun_In_ContestarElTelefono_IrPunto()
	{
		switch (m_pGMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			PasaEstado_CET(TSubEstadoIndep.SSTI_CET_ESPERA_FIN);
			break;
		default:
			VuelveAlScriptSiHay();
			break;
		case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			break;
		}
	}

	private void SubRun_In_ContestarElTelefono_EsperaFin()
	{
		if (m_uTimerCET > 0)
		{
			m_uTimerCET--;
		}
		if (m_uTimerCET == 0)
		{
			VuelveAlScriptSiHay();
		}
	}

	private void AlSalirDelSubEstadoActual_In_CogerBotellaTintorro(TSubEstadoIndep _tSiguienteSubEstado)
	{
		SalDelSubEstado_CBT(_tSiguienteSubEstado);
	}

	/// <summary>
	/// Used when leaving the previous state needs an intermediate state first. It stores
	/// bottle-taking as the state to resume, together with a copy of the target, and then runs the
	/// intermediate state.
	/// </summary>
	private void AplazaEstado_In_CogerBotellaTintorro(TAlSaRet _tAlSaRet, CTargetVisto _TargetVisto)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_COGER_BOTELLA_TINTORRO;
		m_TargetVistoCBT.CopyFrom(_TargetVisto);
		EjecutaEstadoIntermedio(_tAlSaRet);
	}

	/// <summary>
	/// Entry point for taking a wine bottle. When the previous state can't be left normally, the
	/// request is deferred and nothing else here runs. Otherwise the target is copied before the
	/// walking step reads it.
	/// </summary>
	private void PonEnEstado_In_CogerBotellaTintorro(CTargetVisto _TargetVisto)
	{
		TAlSaRet tAlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		if (tAlSaRet != TAlSaRet.ASR_NORMAL)
		{
			AplazaEstado_In_CogerBotellaTintorro(tAlSaRet, _TargetVisto);
			return;
		}
		m_TargetVistoCBT.CopyFrom(_TargetVisto);
		PonTrazaNaranja(m_TargetVistoCBT.GetBichoAunqueSeaDummy());
		SetEstadoIn(TEstadoIndep.STI_COGER_BOTELLA_TINTORRO, TSubEstadoIndep.SSTI_NULO);
		// No substate is running yet (SSTI_NULO was just set), so exit handling is skipped.
		PasaEstado_CBT(TSubEstadoIndep.SSTI_CBT_YENDO, _bLlamaASalirDelEstado: false);
	}

	private void PasaEstado_CBT(TSubEstadoIndep _tSiguienteSubEstado, bool _bLlamaASalirDelEstado = true)
	{
		if (_bLlamaASalirDelEstado)
		{
			SalDelSubEstado_CBT(_tSiguienteSubEstado);
		}
		SetSubEstadoIn(_tSiguienteSubEstado);
		switch (_tSiguienteSubEstado)
		{
		case TSubEstadoIndep.SSTI_CBT_YENDO:
		{
			CBicho bichoAunqueSeaDummy = m_TargetVistoCBT.GetBichoAunqueSeaDummy();
			// If the bottle is already inside this character, it goes straight to drinking. Exit
			// is skipped here too, because the Yendo step recorded a moment ago started nothing.
			if (bichoAunqueSeaDummy != null && bichoAunqueSeaDummy.GetBichoContenedorEnElQueEsta() == m_pBicho)
			{
				PasaEstado_CBT(TSubEstadoIndep.SSTI_CBT_PIMPLANDO, _bLlamaASalirDelEstado: false);
			}
			else if (!m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO))
			{
				PonPegote(23, 50);
				VeAPunto(m_TargetVistoCBT.GetDescPos(), 3f, bCorriendo: false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bUsaTransfers: true, bUsaEscalas: true);
				m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
			}
			else
			{
				VuelveAlScriptSiHay();
			}
			break;
		}
		case TSubEstadoIndep.SSTI_CBT_ESPERA_JUNTO_BOTELLA:
			m_pVigilador.SetCabezaLibre();
			m_uTimerCBT = FRAMES_ESPERANDO_JUNTO_BOTELLA;
			break;
		case TSubEstadoIndep.SSTI_CBT_COGIENDO:
			PonSecuenciaAle(330u, _bPermiteSecHerido: false);
			m_uTimerCBT = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(330u);
			// Two timers run while picking up. m_uTimerCBT counts the whole animation, and
			// m_uTimerMarcaCBT counts to the animation's time-mark frame, where the bottle is
			// actually taken.
			m_uTimerMarcaCBT = (uint)m_pGestorAnimPeaton.GetFrameMarcaDeTiempo(330u);
			if (m_uTimerMarcaCBT < 0)
			{
				m_iTimerInATT_MarcaTiempo = 0;
			}
			break;
		case TSubEstadoIndep.SSTI_CBT_PIMPLANDO:
		{
			m_pGMov.Para();
			// uint.MaxValue is the starting value; each listed logical posture replaces it with
			// the drinking animation for that posture.
			uint secuencia = uint.MaxValue;
			switch (m_pBicho.GetGEL().GetEstadoLogico())
			{
			case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
				secuencia = 468u;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
				secuencia = 470u;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
				secuencia = 469u;
				break;
			}
			PonSecuenciaAle(secuencia);
			m_uTimerCBT = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(secuencia);
			break;
		}
		}
	}

	/// <summary>
	/// Leaving the walking step stops movement and removes the marker. Leaving the drinking step
	/// releases the bottle's claimed flag, if the bottle still exists.
	/// </summary>
	private void SalDelSubEstado_CBT(TSubEstadoIndep _tSiguienteSubEstado)
	{
		switch (m_SubEstadoIn)
		{
		case TSubEstadoIndep.SSTI_CBT_YENDO:
			m_pGMov.Para();
			QuitaPegote();
			m_pVigilador.SetCabezaLibre();
			break;
		case TSubEstadoIndep.SSTI_CBT_COGIENDO:
			QuitaSecuenciaAle();
			break;
		case TSubEstadoIndep.SSTI_CBT_PIMPLANDO:
			if (m_TargetVistoCBT.GetBichoAunqueSeaDummy() != null)
			{
				m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
			}
			QuitaSecuenciaAle();
			break;
		}
	}

	private void Run_In_CogerBotellaTintorro()
	{
		if (TestSucedeAlgoEnVigilancia())
		{
			return;
		}
		switch (m_SubEstadoIn)
		{
		case TSubEstadoIndep.SSTI_CBT_YENDO:
			SubRun_In_CogerBotellaTintorro_Yendo();
			break;
		case TSubEstadoIndep.SSTI_CBT_ESPERA_JUNTO_BOTELLA:
			SubRun_In_CogerBotellaTintorro_EsperaJuntoBotella();
			break;
		case TSubEstadoIndep.SSTI_CBT_COGIENDO:
			SubRun_In_CogerBotellaTintorro_Cogiendo();
			break;
		case TSubEstadoIndep.SSTI_CBT_PIMPLANDO:
			SubRun_In_CogerBotellaTintorro_Pimplando();
			break;
		}
	}

	/// <summary>
	/// On arrival, the bottle must be loose and within handling reach, or the claim is dropped and
	/// control returns to the script. While still walking, reaching handling range stops early. A
	/// failed path drops the claim and sets an ignore time of 1000 on the wine-bottle sense event
	/// before returning. A paused movement just waits.
	/// </summary>
	private void SubRun_In_CogerBotellaTintorro_Yendo()
	{
		switch (m_pGMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if (m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetBichoContenedorEnElQueEsta() == null && m_pBicho.EstaEnAreaDeManejo(m_TargetVistoCBT.GetBichoAunqueSeaDummy()))
			{
				PasaEstado_CBT(TSubEstadoIndep.SSTI_CBT_ESPERA_JUNTO_BOTELLA);
				break;
			}
			m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
			VuelveAlScriptSiHay();
			break;
		case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			if (m_pBicho.EstaEnAreaDeManejo(m_TargetVistoCBT.GetBichoAunqueSeaDummy()))
			{
				m_pGMov.Para();
				if (m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetBichoContenedorEnElQueEsta() == null)
				{
					PasaEstado_CBT(TSubEstadoIndep.SSTI_CBT_ESPERA_JUNTO_BOTELLA);
				}
				else
				{
					m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
					VuelveAlScriptSiHay();
				}
			}
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			if (m_TargetVistoCBT.GetBichoAunqueSeaDummy() != null)
			{
				m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
			}
			m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_TINTORRO, 1000u);
			VuelveAlScriptSiHay();
			break;
		case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
			break;
		}
	}

	private void SubRun_In_CogerBotellaTintorro_EsperaJuntoBotella()
	{
		if (m_uTimerCBT > 0)
		{
			m_uTimerCBT--;
		}
		if (m_uTimerCBT == 0)
		{
			// After the wait, the target must still be assigned, not inside a container, takeable
			// by this character and within reach. Only then does picking up start; otherwise the
			// claim is released.
			if (m_TargetVistoCBT.Asignado() && m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetContenedor() == null && PuedoCogerBicho(m_TargetVistoCBT.GetBichoAunqueSeaDummy()) && m_pBicho.EstaEnAreaDeManejo(m_TargetVistoCBT.GetBichoAunqueSeaDummy()))
			{
				PasaEstado_CBT(TSubEstadoIndep.SSTI_CBT_COGIENDO);
			}
			else
			{
				if (m_TargetVistoCBT.GetBichoAunqueSeaDummy() != null)
				{
					m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
				}
				VuelveAlScriptSiHay();
			}
		}
	}

	private void SubRun_In_CogerBotellaTintorro_Cogiendo()
	{
		if (m_uTimerCBT > 0)
		{
			m_uTimerCBT--;
		}
		if (m_uTimerMarcaCBT > 0)
		{
			m_uTimerMarcaCBT--;
		}
		// The bottle is taken only once the time-mark count reaches zero and every condition still
		// holds. Taking it sets flag bit 0x1000000 and loads the pending timer with the global
		// number of ticks until drinking.
		if (m_uTimerMarcaCBT == 0 && m_TargetVistoCBT.Asignado() && m_TargetVistoCBT.GetBichoAunqueSeaDummy().GetBichoContenedorEnElQueEsta() == null && m_pBicho.EstaEnAreaDeManejo(m_TargetVistoCBT.GetBichoAunqueSeaDummy()) && PuedoCogerBicho(m_TargetVistoCBT.GetBichoAunqueSeaDummy()))
		{
			m_uFlags |= 0x1000000;
			m_uTimerPendiente = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_HASTA_BEBER_DE_LA_BOTELLA;
			Pri_MeteBichoEnInventario(m_TargetVistoCBT.GetBichoAunqueSeaDummy());
		}
		// The end of the animation returns to the script whether or not the bottle was taken.
		if (m_uTimerCBT == 0)
		{
			VuelveAlScriptSiHay();
		}
	}

	/// <summary>
	/// Runs when the drinking animation finishes. A narcotised bottle sets flag bit 0x400000 and
	/// dazes the character with 150; any other bottle makes it drunk with 150. The bottle is then
	/// taken out of its holder's inventory without being put back in the world, and passed to
	/// SentenciaBicho.
	/// </summary>
	private void SubRun_In_CogerBotellaTintorro_Pimplando()
	{
		if (m_uTimerCBT > 0)
		{
			m_uTimerCBT--;
		}
		if (m_uTimerCBT != 0)
		{
			return;
		}
		bool backToScript = true;
		CBicho bichoAunqueSeaDummy = m_TargetVistoCBT.GetBichoAunqueSeaDummy();
		if (bichoAunqueSeaDummy != null)
		{
			backToScript = false;
			if (bichoAunqueSeaDummy.GetTipoBicho() == TipoBicho.TPB_BOTELLA_NARCOTIZADA)
			{
				m_uFlags |= 4194304u;
				PonEnModo_Atontado(150u);
			}
			else
			{
				PonEnModo_Emborrachado(150);
			}
			bichoAunqueSeaDummy.GetBichoContenedorEnElQueEsta().SacaDeInventarioSinInsertarEnMundo(bichoAunqueSeaDummy);
			Globals.g_pMundo.SentenciaBicho(bichoAunqueSeaDummy);
		}
		// Only a missing bottle returns to the script here. After a drink, the daze or drunk mode
		// called above takes over.
		if (backToScript)
		{
			VuelveAlScriptSiHay();
		}
	}

	private void AlSalirDelSubEstadoActual_In_AtacarALeches(TSubEstadoIndep _tSiguienteSubEstado)
	{
		SalDelSubEstado_AAL(_tSiguienteSubEstado);
	}

	/// <summary>
	/// Same deferral as for the bottle: it stores the resume state and the target copy, then runs
	/// the intermediate state.
	/// </summary>
	private void AplazaEstado_In_AtacarALeches(TAlSaRet _tAlSaRet, CTargetVisto _TargetVisto)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_ATACAR_A_LECHES;
		m_TargetVistoAAL.CopyFrom(_TargetVisto);
		EjecutaEstadoIntermedio(_tAlSaRet);
	}

	private void PonEnEstado_In_AtacarALeches(CTargetVisto _TargetVisto)
	{
		TAlSaRet tAlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		if (tAlSaRet != TAlSaRet.ASR_NORMAL)
		{
			AplazaEstado_In_AtacarALeches(tAlSaRet, _TargetVisto);
			return;
		}
		m_TargetVistoAAL.CopyFrom(_TargetVisto);
		// The intuited position is derived from the copied target. Every approach, search and
		// head-fixing step below aims at this position rather than the raw sighting. Flag bit 1
		// enables that head fixing.
		m_TargetVistoInAAL_PosIntuida.Intuye(m_TargetVistoAAL);
		m_uFlagsAAL |= 1u;
		SetEstadoIn(TEstadoIndep.STI_ATACAR_A_LECHES, TSubEstadoIndep.SSTI_NULO);
		// A character that is already nervous skips the initial hesitation and goes straight to
		// staring, which raises the alarm.
		PasaEstado_AAL(EstoyNervioso() ? TSubEstadoIndep.SSTI_AAL_MIRANDO_FIJO : TSubEstadoIndep.SSTI_AAL_MAMONEO_INICIAL, _bLlamaASalirDelEstado: false);
	}

	private void PasaEstado_AAL(TSubEstadoIndep _tSiguienteSubEstado, bool _bLlamaASalirDelEstado = true)
	{
		if (_bLlamaASalirDelEstado)
		{
			SalDelSubEstado_AAL(_tSiguienteSubEstado);
		}
		SetSubEstadoIn(_tSiguienteSubEstado);
		switch (_tSiguienteSubEstado)
		{
		case TSubEstadoIndep.SSTI_AAL_MAMONEO_INICIAL:
			m_pVigilador.SetCabezaLibre();
			if ((m_uFlagsAAL & 1) != 0)
			{
				FijaVista(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
			}
			// The hesitation lasts the global fixed-aim tick count. The marker drawn each tick
			// shrinks with the remaining share of it.
			m_uTimerAAL = m_uParGlobalTicksApuntadoFijoDIS;
			break;
		case TSubEstadoIndep.SSTI_AAL_ACERCAMIENTO:
		{
			m_pVigilador.SetCabezaLibre();
			if ((m_uFlagsAAL & 1) != 0)
			{
				FijaVista(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
			}
			SetNervioso();
			// A zero result from VeAPunto keeps the approach going, unless the route is judged too
			// roundabout. If a route is found but is longer than MIN_LONGITUD_PERMITIDA and longer
			// than MULTIPLICADOR_DIST times the squared distance (taken only when that is under
			// 1E+08), the character raises the alarm on the target instead. With the multiplier at
			// 2 and a squared distance of 100, a route longer than 200 would count. Any non-zero
			// result switches to staring.
			if (VeAPunto(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida(), 5.5f, bCorriendo: true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bUsaTransfers: true, bUsaEscalas: true) == 0)
			{
				float dist2ToTarget = Misc.Dist2DescPos(m_pBicho.GetpDescPos(), m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
				if (!(dist2ToTarget < 1E+08f) || !(m_pGMov.GetLongitudRutaActual() > MIN_LONGITUD_PERMITIDA) || !(m_pGMov.GetLongitudRutaActual() > MULTIPLICADOR_DIST * dist2ToTarget))
				{
					break;
				}
				// Returns at once, because PonEnEstado_In_DarAlarmaTarget has switched state and
				// the rest of this entry code must not run.
				PonEnEstado_In_DarAlarmaTarget(m_TargetVistoAAL);
				return;
			}
			PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_MIRANDO_FIJO);
			break;
		}
		case TSubEstadoIndep.SSTI_AAL_ATACA:
			if ((m_uFlagsAAL & 1) != 0)
			{
				FijaVista(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
			}
			if (m_TargetVistoAAL.GetBichoAunqueSeaDummy().EstaAgachado())
			{
				PonSecuenciaAle(759u);
			}
			else if (m_pRandom.GetRandUnsigned(1u, 0u) != 0)
			{
				PonSecuenciaAle(757u);
			}
			else
			{
				PonSecuenciaAle(758u);
			}
			m_uTimerAnimAAL = m_uTicksEntreOstiasJaimito;
			break;
		case TSubEstadoIndep.SSTI_AAL_BUSCA_TARGET:
			m_pVigilador.SetCabezaLibre();
			// A result of 1 from VeAPunto goes straight to looking around. Otherwise the same
			// route-versus-distance check as the approach decides. A roundabout route also leads
			// to looking around. A normal route keeps searching: it raises the alarm if any of
			// bits 0x30000000 are set, clears bits 0x3F000000, and sets bit 0x80, which the exit
			// code clears again.
			if (VeAPunto(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida(), 5.5f, bCorriendo: true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bUsaTransfers: true, bUsaEscalas: true) == 1)
			{
				PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR);
				break;
			}
			{
				float dist2ToTarget = Misc.Dist2DescPos(m_pBicho.GetpDescPos(), m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
				if (dist2ToTarget < 1E+08f && m_pGMov.GetLongitudRutaActual() > MIN_LONGITUD_PERMITIDA && m_pGMov.GetLongitudRutaActual() > MULTIPLICADOR_DIST * dist2ToTarget)
				{
					PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR);
				}
				else
				{
					if ((m_uFlagsAAL & 805306368u) != 0)
					{
						LanzaAlarma();
					}
					m_uFlagsAAL &= 3238002687u;
					m_uFlagsAAL |= 128u;
				}
				break;
			}
		case TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR:
			PonPegote(22, -1);
			m_pVigilador.SetCabezaLibre();
			m_uTimerAAL = TICK_MIRANDO_ALREDEDOR;
			m_pVigilador.MirarAlrededor();
			break;
		case TSubEstadoIndep.SSTI_AAL_MIRANDO_FIJO:
			// Staring lasts 100 ticks and raises the alarm as soon as it starts.
			m_uTimerAAL = 100u;
			LanzaAlarma();
			break;
		}
	}

	private void SalDelSubEstado_AAL(TSubEstadoIndep _tSiguienteSubEstado)
	{
		switch (m_SubEstadoIn)
		{
		case TSubEstadoIndep.SSTI_AAL_MAMONEO_INICIAL:
			QuitaPegote();
			break;
		case TSubEstadoIndep.SSTI_AAL_ACERCAMIENTO:
			m_pGMov.Para();
			break;
		case TSubEstadoIndep.SSTI_AAL_ATACA:
			QuitaSecuenciaAle();
			break;
		case TSubEstadoIndep.SSTI_AAL_BUSCA_TARGET:
			m_pGMov.Para();
			m_uFlagsAAL &= 0xFFFFFF7F;
			break;
		case TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR:
			m_pVigilador.SetCabezaLibre();
			QuitaPegote();
			break;
		}
	}

	/// <summary>
	/// Per-tick driver for the melee attack. If TestEventosAAL handles an event, the tick ends;
	/// otherwise the shared timer is counted down before the substate runs.
	/// </summary>
	private void Run_In_AtacarALeches()
	{
		if (TestEventosAAL())
		{
			return;
		}
		if (m_uTimerAAL > 0)
		{
			m_uTimerAAL--;
		}
		switch (m_SubEstadoIn)
		{
		case TSubEstadoIndep.SSTI_AAL_MAMONEO_INICIAL:
			SubRun_In_AtacarALeches_MamoneoInicial();
			break;
		case TSubEstadoIndep.SSTI_AAL_ACERCAMIENTO:
			SubRun_In_AtacarALeches_Acercamiento();
			break;
		case TSubEstadoIndep.SSTI_AAL_ATACA:
			SubRun_In_AtacarALeches_Ataca();
			break;
		case TSubEstadoIndep.SSTI_AAL_BUSCA_TARGET:
			SubRun_In_AtacarALeches_BuscaTarget();
			break;
		case TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR:
			SubRun_In_AtacarALeches_MirandoAlrededor();
			break;
		case TSubEstadoIndep.SSTI_AAL_MIRANDO_FIJO:
			SubRun_In_AtacarALeches_MirandoFijo();
			break;
		}
	}

	private void SubRun_In_AtacarALeches_MamoneoInicial()
	{
		// ChequeaCambioDeSituacion uses m_uFlagsAAL and this substate's jump table. When it
		// reports a change, the character only turns nervous here and this tick's hesitation logic
		// is skipped.
		if (ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_MamoneoInicial_TablaSaltos))
		{
			SetNervioso();
			return;
		}
		if ((m_uFlagsAAL & 1) != 0)
		{
			FijaVista(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
		}
		if (m_uTimerAAL > 0)
		{
			m_uTimerAAL--;
		}
		// The marker size is 20 times the remaining share of the hesitation time. With a total of
		// 100 ticks and 50 left, it is 10; it reaches 0 at the end.
		PonPegote((int)(20f * ((float)m_uTimerAAL / (float)m_uParGlobalTicksApuntadoFijoDIS)), 50);
		if (m_uTimerAAL == 0)
		{
			SetNervioso();
			PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_ACERCAMIENTO);
		}
	}

	private void SubRun_In_AtacarALeches_Acercamiento()
	{
		if (ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_Acercamiento_TablaSaltos))
		{
			return;
		}
		if ((m_uFlagsAAL & 1) != 0)
		{
			FijaVista(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
		}
		switch (m_pGMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			// On arriving, the approach step is entered again without exit handling. This plans a
			// fresh route to the current intuited position, so the chase follows a moving target.
			PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_ACERCAMIENTO, _bLlamaASalirDelEstado: false);
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_MIRANDO_FIJO);
			break;
		}
	}
}
