/*
 * A mine-detector action. It draws the detector with sequence 654. Then, while standing, walking
 * to a point or moving by pad, it sends message 128 to each TPB_MINA or TPB_MINACONTRACARRO in the
 * world bomb list that lies inside the detector's squared radius. Run dispatches on m_uEstado:
 * orders pick the state, and the Run handlers advance when the animation or movement reports
 * completion. QUIETO has no handler, so the detector stays out without further scans until the
 * next order. Ending takes two phases: the first call to IniciaDesactivacion starts put-away
 * sequence 655, and a second call after it completes does the real teardown.
 */
using UnityEngine;

public class CAUDetectarExplosivos : CAcUsuario
{
	private CAUDetectarExplosivos.TEstado m_uEstado;

	/// <summary>
	/// Squared detection radius, copied from TInfoDetector.fRadioDeteccion2 and compared directly
	/// with Misc.Dist2Bomba. Example: a value of 25 catches a mine whose Dist2Bomba is 24.9 but not
	/// one at exactly 25, because the comparison is strict.
	/// </summary>
	private float m_fRadio2Deteccion;

	/// <summary>
	/// Stores the order's destination while the detector is still being drawn; m_bCorre keeps its
	/// run mode. Both are needed when sequence 654 completes.
	/// </summary>
	private TDescriptorPosicion m_PosDestino = new TDescriptorPosicion();

	private bool m_bCorre;

	/// <summary>
	/// A single iterator reused by every scan; Set and End bracket each pass over the bomb list.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	/// <summary>
	/// Set by each pad order and cleared on each AVANZANDO_POR_PAD tick. Movement therefore stops
	/// on the first tick that has no fresh pad order.
	/// </summary>
	private bool m_bAvanzandoPorPad;

	public CAUDetectarExplosivos()
	{
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		this.BorraVars();
		// Any nonzero result from the base Init is reported as 1.
		if ((0 | base.Init(pMsb)) != 0)
		{
			return 1;
		}
		return 0;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		if ((0 | base.Attach(pBicho, pComporUsuario)) != 0)
		{
			return 1;
		}
		return 0;
	}

	public override void Run()
	{
		base.Run();
		CAUDetectarExplosivos.TEstado uEstado = this.m_uEstado;
		switch (uEstado)
		{
			case CAUDetectarExplosivos.TEstado.YENDO_A_PUNTO:
				{
					this.RunYendoAPunto();
					break;
				}
			case CAUDetectarExplosivos.TEstado.LEVANTANDOSE_PARA_DETECTAR:
				{
					this.RunLevantandoseParaDetectar();
					break;
				}
			case CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR:
				{
					this.RunSacandoDetector();
					break;
				}
			case CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR_PARA_IR_A_PUNTO:
				{
					this.RunSacandoDetectorParaIrAPunto();
					break;
				}
			case CAUDetectarExplosivos.TEstado.GUARDANDO_DETECTOR:
				{
					this.RunGuardandoDetector();
					break;
				}
			case CAUDetectarExplosivos.TEstado.AVANZANDO_POR_PAD:
				{
					this.RunAvanzandoPorPad();
					break;
				}
		}
	}

	/// <summary>
	/// A pad order while the detector is being put away does not resume pad movement. It calls
	/// IniciaDesactivacion, which finishes the teardown only once the put-away animation has
	/// stopped executing.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool aceptada = true;
		if (!this.PuedoGestionarOrden())
		{
			aceptada = false;
		}
		else
		{
			TOrdenUsuario.Verbo.Val verbo = pOrdenUsuario.m_Verbo;
			switch (verbo)
			{
				case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DETECTANDO:
					{
						this.GestionaVerboVeAPunto(pOrdenUsuario);
						break;
					}
				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
					{
						this.GestionaVerboDejaDeIr(pOrdenUsuario);
						break;
					}
				case TOrdenUsuario.Verbo.Val.V_DETECTA_EXPLOSIVOS:
					{
						this.GestionaVerboDetectaExplosivos(pOrdenUsuario);
						break;
					}
				default:
					{
						if (verbo == TOrdenUsuario.Verbo.Val.V_GUARDA_DETECTOR)
						{
							this.GestionaOrdenGuardaDetector(pOrdenUsuario);
							break;
						}
						else if (verbo != TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD)
						{
							aceptada = false;
							break;
						}
						else
						{
							if (this.m_uEstado == CAUDetectarExplosivos.TEstado.GUARDANDO_DETECTOR)
							{
								this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
								break;
							}
							else
							{
								this.GestionaOrdenAvanzarSegunPad(pOrdenUsuario);
								break;
							}
						}
					}
			}
		}
		return aceptada;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		this.RecibeOrdenUsuario(pOrdenUsuario);
	}

	/// <summary>
	/// Example from QUIETO with FIN_ACCION: the first call only starts sequence 655 and the action
	/// stays active. RunGuardandoDetector calls again on STE_CUMPLIDO, and that call tears down.
	/// ACTIVACION_DE_OTRA_ACCION skips the put-away and tears down at once. m_bAvanzandoPorPad is
	/// cleared in every case.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		bool desactivar = true;
		if (Motivo != TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION)
		{
			if (this.m_uEstado != CAUDetectarExplosivos.TEstado.GUARDANDO_DETECTOR)
			{
				this.Pri_GuardaDetector();
				desactivar = false;
			}
			else if (this.m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
			{
				desactivar = false;
			}
		}
		if (desactivar)
		{
			this.m_pComporUsuario.Para();
			this.m_uEstado = CAUDetectarExplosivos.TEstado.INACTIVA;
			// Only a nonzero motive removes the sequence and resets the walk variation to 0. The
			// detector is then made transferable again, and the console flag is cleared.
			if (Motivo != 0)
			{
				this.m_pComporUsuario.QuitaSecuencia();
				this.m_pBicho.GetMotor().SetVariacionModoAndar(0);
				this.m_pBicho.GetMotor().SetModoAndar();
			}
			CBicho cBicho = this.m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_DETECTOR);
			if (cBicho != null)
			{
				Misc.PonBichoDeInventarioNoTransferiblePorUso(this.m_pBicho, cBicho.GetTipoBicho(), false);
			}
			this.m_pComporUsuario.ActivaIniciativaPropia(false);
			if (ConsoleInteractionHandler.Instance != null)
			{
				ConsoleInteractionHandler.Instance.isUsingMineDetector = false;
			}
		}
		this.m_bAvanzandoPorPad = false;
	}

	public override bool CompruebaEstasActiva()
	{
		return this.m_uEstado != CAUDetectarExplosivos.TEstado.INACTIVA;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}

	public override bool CompruebaPermitesTeletransporte()
	{
		return true;
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_DETECTAR_EXPLOSIVOS;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		if (this.m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_DETECTOR))
		{
			pInfoAliado.FlagsLleva.SetFlagNum(26);
		}
	}

	/// <summary>
	/// The iterator is not saved, because DetectaExplosivos resets it with Set on every scan.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			this.m_uEstado = (CAUDetectarExplosivos.TEstado)_pRW.savType((byte)this.m_uEstado);
			this.m_fRadio2Deteccion = _pRW.savType(this.m_fRadio2Deteccion);
			this.m_bCorre = _pRW.savType(this.m_bCorre);
			this.m_PosDestino.Serialise(_pRW);
			this.m_bAvanzandoPorPad = _pRW.savType(this.m_bAvanzandoPorPad);
		}
		return 0;
	}

	private void BorraVars()
	{
		this.m_fRadio2Deteccion = 0f;
		this.m_uEstado = CAUDetectarExplosivos.TEstado.INACTIVA;
		this.m_PosDestino.pSector = null;
		this.m_bCorre = false;
		this.m_bAvanzandoPorPad = false;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Each scan also raises the console handler's isUsingMineDetector flag. Other bomb types in
	/// the list are skipped, even when they are inside the radius.
	/// </summary>
	private void DetectaExplosivos()
	{
		if (ConsoleInteractionHandler.Instance != null)
		{
			ConsoleInteractionHandler.Instance.isUsingMineDetector = true;
		}
		this.m_CBicho_Iter.Set(Globals.g_pMundo.GetListaBombas(), true);
		while (!this.m_CBicho_Iter.IsAtEnd)
		{
			CBicho current = (CBicho)this.m_CBicho_Iter;
			if (Misc.Dist2Bomba(this.m_pBicho, current) < this.m_fRadio2Deteccion && (current.GetTipoBicho() == TipoBicho.TPB_MINA || current.GetTipoBicho() == TipoBicho.TPB_MINACONTRACARRO))
			{
				current.RecibeMensaje(128, null);
			}
			this.m_CBicho_Iter++;
		}
		this.m_CBicho_Iter.End();
	}

	/// <summary>
	/// If the detector is still being drawn or the character is still getting up, that step is cut
	/// short. The character scans at once and switches to walk variation 2 before moving by pad at
	/// the speed Misc.CompruebaVelocidadBuscadorSegunBicho returns.
	/// </summary>
	private void GestionaOrdenAvanzarSegunPad(TOrdenUsuario pOrdenUsuario)
	{
		if (this.m_uEstado == CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR || this.m_uEstado == CAUDetectarExplosivos.TEstado.LEVANTANDOSE_PARA_DETECTAR || this.m_uEstado == CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR_PARA_IR_A_PUNTO)
		{
			this.m_pComporUsuario.Para();
			this.m_pComporUsuario.QuitaSecuencia();
			this.DetectaExplosivos();
			this.m_pBicho.GetMotor().SetVariacionModoAndar(2);
			this.m_pBicho.GetMotor().SetModoAndar();
		}
		this.m_pComporUsuario.ActivaIniciativaPropia(true);
		float velocidad = Misc.CompruebaVelocidadBuscadorSegunBicho(this.m_pBicho, false);
		this.m_pBicho.GetMotor().AvanzaControlPad(pOrdenUsuario.u.Angulo, velocidad, false);
		this.m_bAvanzandoPorPad = true;
		this.m_uEstado = CAUDetectarExplosivos.TEstado.AVANZANDO_POR_PAD;
	}

	private void GestionaOrdenGuardaDetector(TOrdenUsuario pOrdenUsuario)
	{
		this.Pri_GuardaDetector();
		this.PlaySonidoESA(this.m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
	}

	/// <summary>
	/// While walking to a point, this only stops the walk and keeps the detector out in QUIETO. In
	/// other states the action ends, unless a console handler exists and reports the detector as
	/// not in use.
	/// </summary>
	private void GestionaVerboDejaDeIr(TOrdenUsuario pOrdenUsuario)
	{
		if (this.m_uEstado != CAUDetectarExplosivos.TEstado.YENDO_A_PUNTO)
		{
			if (ConsoleInteractionHandler.Instance == null || ConsoleInteractionHandler.Instance.isUsingMineDetector)
			{
				this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			this.m_pComporUsuario.Para();
			this.m_uEstado = CAUDetectarExplosivos.TEstado.QUIETO;
		}
	}

	/// <summary>
	/// Without a detector in the inventory the order changes nothing, yet RecibeOrdenUsuario still
	/// reports it as accepted. From INACTIVA outside EL_NORMAL, the logical-state change comes
	/// first and RunLevantandoseParaDetectar draws the detector afterward. If the action is already
	/// running, it scans at once.
	/// </summary>
	private void GestionaVerboDetectaExplosivos(TOrdenUsuario pOrdenUsuario)
	{
		CBicho cBicho = this.m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_DETECTOR);
		if (cBicho != null)
		{
			TInfoDetector infoEspecial = (TInfoDetector)cBicho.GetInfoEspecial();
			Misc.PonBichoDeInventarioNoTransferiblePorUso(this.m_pBicho, cBicho.GetTipoBicho(), true);
			this.m_fRadio2Deteccion = infoEspecial.fRadioDeteccion2;
			if (this.m_uEstado == CAUDetectarExplosivos.TEstado.INACTIVA)
			{
				if (this.m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
				{
					this.m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
					this.m_uEstado = CAUDetectarExplosivos.TEstado.LEVANTANDOSE_PARA_DETECTAR;
				}
				else
				{
					this.PonerEfectoAfirmacion(this.m_pBicho, TTiposSonidos.TS_EMPEZAR);
					this.m_pComporUsuario.PonSecuencia(654);
					this.m_uEstado = CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR;
				}
			}
			else
			{
				this.DetectaExplosivos();
				this.m_pBicho.GetMotor().SetVariacionModoAndar(2);
				this.m_pBicho.GetMotor().SetModoAndar();
				this.m_uEstado = CAUDetectarExplosivos.TEstado.QUIETO;
			}
		}
	}

	/// <summary>
	/// From INACTIVA the walk is held until the detector is drawn, and the order is ignored if no
	/// detector is carried. In the drawing states the character scans and walks at once. While
	/// getting up or putting away, the order is ignored. From QUIETO, YENDO_A_PUNTO or
	/// AVANZANDO_POR_PAD the character walks straight to the point.
	/// </summary>
	private void GestionaVerboVeAPunto(TOrdenUsuario pOrdenUsuario)
	{
		bool confirmar = true;
		CBicho cBicho = this.m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_DETECTOR);
		switch (this.m_uEstado)
		{
			case CAUDetectarExplosivos.TEstado.INACTIVA:
				{
					confirmar = false;
					if (cBicho != null)
					{
						TInfoDetector infoEspecial = (TInfoDetector)cBicho.GetInfoEspecial();
						Misc.PonBichoDeInventarioNoTransferiblePorUso(this.m_pBicho, cBicho.GetTipoBicho(), true);
						this.m_fRadio2Deteccion = infoEspecial.fRadioDeteccion2;
						this.m_PosDestino.CopyFrom(pOrdenUsuario.u.Pos);
						this.m_bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
						this.m_pComporUsuario.PonSecuencia(654);
						this.m_uEstado = CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR_PARA_IR_A_PUNTO;
					}
					break;
				}
			case CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR:
			case CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR_PARA_IR_A_PUNTO:
				{
					this.DetectaExplosivos();
					this.m_pBicho.GetMotor().SetVariacionModoAndar(2);
					this.m_pBicho.GetMotor().SetModoAndar();
					break;
				}
			case CAUDetectarExplosivos.TEstado.LEVANTANDOSE_PARA_DETECTAR:
			case CAUDetectarExplosivos.TEstado.GUARDANDO_DETECTOR:
				{
					confirmar = false;
					break;
				}
		}
		if (confirmar)
		{
			this.PonerEfectoAfirmacion(this.m_pBicho, TTiposSonidos.TS_EMPEZAR);
			this.m_pComporUsuario.ActivaIniciativaPropia(true);
			this.m_pComporUsuario.VeteAPunto(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE, this.m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse());
			this.m_uEstado = CAUDetectarExplosivos.TEstado.YENDO_A_PUNTO;
		}
	}

	private bool PuedoDetectarExplosivos()
	{
		return true;
	}

	private bool PuedoGestionarOrden()
	{
		return true;
	}

	/// <summary>
	/// Callers rely on the state becoming GUARDANDO_DETECTOR, because that is how
	/// IniciaDesactivacion recognises the second phase.
	/// </summary>
	private void Pri_GuardaDetector()
	{
		this.m_pComporUsuario.PonSecuencia(655);
		this.m_uEstado = CAUDetectarExplosivos.TEstado.GUARDANDO_DETECTOR;
	}

	/// <summary>
	/// The scan runs before the pad flag is checked, so even the tick that stops movement still
	/// scans.
	/// </summary>
	private void RunAvanzandoPorPad()
	{
		this.DetectaExplosivos();
		if (!this.m_bAvanzandoPorPad)
		{
			this.m_pComporUsuario.Para();
			this.m_uEstado = CAUDetectarExplosivos.TEstado.QUIETO;
		}
		this.m_bAvanzandoPorPad = false;
	}

	/// <summary>
	/// The animation has completed by this point, so IniciaDesactivacion sees GUARDANDO_DETECTOR
	/// not executing and completes the teardown.
	/// </summary>
	private void RunGuardandoDetector()
	{
		if (this.m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
		{
			this.m_pBicho.GetMotor().SetVariacionModoAndar(2);
			this.m_pBicho.GetMotor().SetModoAndar();
			this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	/// <summary>
	/// Waits on the movement state, not the animation state, for the logical-state change started
	/// in GestionaVerboDetectaExplosivos.
	/// </summary>
	private void RunLevantandoseParaDetectar()
	{
		if (this.m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			this.m_pComporUsuario.PonSecuencia(654);
			this.m_uEstado = CAUDetectarExplosivos.TEstado.SACANDO_DETECTOR;
		}
	}

	private void RunSacandoDetector()
	{
		if (this.m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
		{
			this.DetectaExplosivos();
			this.m_pBicho.GetMotor().SetVariacionModoAndar(2);
			this.m_pBicho.GetMotor().SetModoAndar();
			this.m_uEstado = CAUDetectarExplosivos.TEstado.QUIETO;
		}
	}

	private void RunSacandoDetectorParaIrAPunto()
	{
		if (this.m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
		{
			this.m_pBicho.GetMotor().SetVariacionModoAndar(2);
			this.m_pBicho.GetMotor().SetModoAndar();
			this.DetectaExplosivos();
			this.m_pComporUsuario.ActivaIniciativaPropia(true);
			this.m_pComporUsuario.VeteAPunto(this.m_PosDestino.Posicion, this.m_PosDestino.pSector, this.m_bCorre, this.m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse());
			this.m_uEstado = CAUDetectarExplosivos.TEstado.YENDO_A_PUNTO;
		}
	}

	/// <summary>
	/// Scans every tick of the walk. Any movement state other than STE_EJECUTANDO, failure
	/// included, leaves the character in QUIETO with the detector still out.
	/// </summary>
	private void RunYendoAPunto()
	{
		this.DetectaExplosivos();
		if (this.m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			this.m_uEstado = CAUDetectarExplosivos.TEstado.QUIETO;
		}
	}

	private enum TEstado
	{
		INACTIVA,
		QUIETO,
		YENDO_A_PUNTO,
		LEVANTANDOSE_PARA_DETECTAR,
		SACANDO_DETECTOR,
		SACANDO_DETECTOR_PARA_IR_A_PUNTO,
		GUARDANDO_DETECTOR,
		AVANZANDO_POR_PAD
	}
}
