/*
 * Drives a character's binoculars action as a state machine that advances once per Run call. An
 * order to look at a target may first turn the character to face it, then plays a take-out
 * animation. The character keeps facing the target while it stays in line of sight, then plays a
 * put-away animation before deactivating. Orders arrive through RecibeOrdenUsuario, which starts
 * the sequence only from the inactive state and can also cut it short. While looking, a dramatic
 * viewer window is requested from the game's window manager and released on put-away or
 * deactivation, and m_bVentanaDramaCreada tracks whether one is held. The binoculars item in the
 * inventory is marked non-transferable while in use and released again in IniciaDesactivacion.
 */
using System;
using UnityEngine;
using static Base;

public class CAUPrismaticos : CAcUsuario
{
	public CAUPrismaticos() : base()
	{
	
	}


#region PUBLIC
		/// <summary>
		/// Teardown runs only when IsOk reports true; otherwise End does nothing.
		/// </summary>
		public override void End()
		{
			if (IsOk())
      { 
        LiberaVars();
				base.End();
      }
		}

		/// <summary>
		/// Fields are reset before base initialisation, so the action is left inactive even when
		/// base.Init fails.
		/// </summary>
		public override Int32 Init(CMsb pMsb)
		{
			BorraVars();
			Int32 retorno = RET_FAIL;

			if (base.Init(pMsb) == RET_OK)
			{
				retorno = RET_OK;
			}

			return retorno;
		}

		/// <summary>
		/// base.Run goes first on each tick; then the current state polls the movement or animation
		/// manager and advances only when that step reports STE_CUMPLIDO.
		/// </summary>
		public override void Run()
		{
			base.Run();

			switch (m_Estado)
			{
				case TEstado.ST_INACTIVO:
					break;

				case TEstado.ST_ENCARANDO:
					// Waits on the turn started by PonEnEstado_Encarando: a failed turn ends the
					// action, a completed one moves on to taking out the binoculars, and any other
					// result keeps waiting.
					switch (m_pComporUsuario.GetEstadoMovimiento())
					{
						case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
							IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
							break;

						case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
							PonEnEstado_SacandoPrismaticos();
							break;
					}
					break;

				case TEstado.ST_SACANDO_PRISMATICOS:
					// The look sequence and the window start only after the take-out animation
					// finishes, so ST_MIRANDO is never entered with the take-out still playing.
					if (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
					{
						m_pComporUsuario.PonSecuencia(GetSecuenciaMirarPrismaticos());
						CreaVentanaDramatica(m_pBichoTarget);
						m_Estado = TEstado.ST_MIRANDO;
					}
					break;

				case TEstado.ST_MIRANDO:
				{
					TDescriptorPosicion DescPos = new TDescriptorPosicion();
					Boolean bVisible;
					// For a dummy target, the target counts as visible only while it still looks
					// through the same transfer recorded when the order arrived; a non-dummy
					// target skips this check and goes straight to the line trace.
					if (m_bTargetEsUnDummy)
						bVisible = m_pBichoTarget.EstoyMirandoPorTransfer() && ReferenceEquals(m_pBichoTarget.GetTransferPorElQueMiro(), m_pTransferMiraTarget);
					else
						bVisible = true;

					if (bVisible)
					{
						// The trace runs from the looker's position raised by its collision height
						// to the target position, which is raised by the target's collision height
						// only for a real target; a dummy's position is used as is.
						DescPos.CopyFrom(m_bTargetEsUnDummy ? m_pBichoTarget.GetDummy().GetDescPos() : m_pBichoTarget.GetDescPos_INSTANCE());
						TVector3 PosOrigen = m_pBicho.GetPos();
						TVector3 PosDestino = DescPos.Posicion;
						PosOrigen.z += m_pBicho.GetVolColision().GetAltura();
						if (!m_bTargetEsUnDummy)
						{
							PosDestino.z += m_pBichoTarget.GetVolColision().GetAltura();
						}
						bVisible = m_pBicho.GetSector().GetMapa().TraceLineVisible(PosOrigen, PosDestino, m_pBicho.GetSector());
					}

					// Each visible tick refills the counter to 8 and each unseen tick lowers it by
					// one, so after a sighting, 8 unseen ticks in a row put the binoculars away.
					if (bVisible)
					{
						m_pComporUsuario.EncaraHaciaPosicion(DescPos);
						m_iTimerSinVer = TIEMPO_SIN_VER_ANTES_DE_CORTAR;
					}
					else
					{
						m_iTimerSinVer--;
						if (m_iTimerSinVer <= 0)
						{
							PonEnEstado_GuardandoPrismaticos();
						}
					}
					break;
				}

				case TEstado.ST_GUARDANDO_PRISMATICOS:
					// Once the put-away animation completes, the sequence is cleared and the
					// action deactivates.
					if (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
					{
						m_pComporUsuario.QuitaSecuencia();
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Returns false only for verbs other than look and put-away. A look order starts the
		/// sequence only from ST_INACTIVO with a non-null target; otherwise it is accepted and
		/// ignored. A put-away order plays the put-away animation while looking, is ignored while
		/// already putting away, and deactivates at once in any other state.
		/// </summary>
		public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
		{
			bool handled = true;
			TOrdenUsuario.Verbo.Val verbo = pOrdenUsuario.m_Verbo;
			if (verbo != TOrdenUsuario.Verbo.Val.V_MIRA_CON_PRISMATICOS)
			{
				if (verbo != TOrdenUsuario.Verbo.Val.V_GUARDA_PRISMATICOS)
				{
					handled = false;
				}
				else if (m_Estado == TEstado.ST_MIRANDO)
				{
					PonEnEstado_GuardandoPrismaticos();
				}
				else if (m_Estado != TEstado.ST_GUARDANDO_PRISMATICOS)
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
			else if ((m_Estado == TEstado.ST_INACTIVO) && pOrdenUsuario.u.pBicho != null)
			{
				GestionaMiraPrismaticos(pOrdenUsuario.u.pBicho);
			}
			return handled;
		}

		/// <summary>
		/// Activation goes through the same order handling, so it starts the sequence only if the
		/// action is inactive.
		/// </summary>
		public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
		{
			RecibeOrdenUsuario(pOrdenUsuario);
		}

		/// <summary>
		/// Callable from any state: releases the window if one is held, makes the binoculars
		/// transferable again, clears the animation sequence and target, and gives up own
		/// initiative.
		/// </summary>
		public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
		{
			if (m_bVentanaDramaCreada)
			{
				DestruyeVentanaDramatica();
			}

			CBicho prismaticos = BuscaPrismaticos();
			if (prismaticos != null)
			{
				prismaticos.SetNoTransferiblePorUso(false);
			}
			
			m_pComporUsuario.QuitaSecuencia();
			m_pBichoTarget = null;
			m_Estado = TEstado.ST_INACTIVO;
			m_pComporUsuario.ActivaIniciativaPropia(false);
		}

		public override bool CompruebaEstasActiva()
		{
			return m_Estado != TEstado.ST_INACTIVO;
		}

		public override Boolean CompruebaPuedesSerDesactivada()
		{
			return true;
		}

		public override Boolean CompruebaPermitesTeletransporte()
		{
			return true;
		}

		public override IdAU.Val GetId()
		{
			return IdAU.Val.ID_AU_PRISMATICOS;
		}

		/// <summary>
		/// Flags that binoculars are carried whenever they are in the inventory, and exposes the
		/// target as the transfer being looked through only while a window is held for a
		/// window-type target.
		/// </summary>
		public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
		{
			if (BuscaPrismaticos() != null)
			{
				pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_PRISMATICOS);
			}

			if (m_bVentanaDramaCreada && m_pBichoTarget.GetTipoBicho() == TipoBicho.TPB_VENTANA)
			{
				pInfoAliado.pTransferPorElQueMiroConPrismaticos = m_pBichoTarget;
			}
		}

		/// <summary>
		/// Fields are cleared before a read so the instance starts inactive; the field order below
		/// defines the saved layout, with the state stored as a single byte.
		/// </summary>
		public override Int32 Serialise(ISavRW _pRW)
		{
			if (_pRW.IsReading())
			{
				BorraVars();
			}

			base.Serialise(_pRW);

			if (IsOk())
			{
				m_Estado = (TEstado)_pRW.savType((Byte)m_Estado);
				m_pBichoTarget = _pRW.savPtr(m_pBichoTarget);
				m_DescPosTarget.Serialise(_pRW);
				m_bVentanaDramaCreada = _pRW.savType(m_bVentanaDramaCreada);
				m_iTimerSinVer = _pRW.savType(m_iTimerSinVer);
				m_bTargetEsUnDummy = _pRW.savType(m_bTargetEsUnDummy);
				m_iNumVentanaDramatica = _pRW.savType(m_iNumVentanaDramatica);
				m_pTransferMiraTarget = _pRW.savPtr(m_pTransferMiraTarget);
			}

			return RET_OK;
		}
	#endregion PUBLIC

	#region PRIVATE
		private void PonEnEstado_Encarando(TDescriptorPosicion DescPos)
		{
			m_pComporUsuario.EncaraHaciaPosicion(DescPos);
			m_Estado = TEstado.ST_ENCARANDO;
		}

		private void PonEnEstado_SacandoPrismaticos()
		{
			// Movement is stopped before the take-out animation so the character does not keep
			// turning while it plays.
			m_pComporUsuario.Para();
			m_pComporUsuario.PonSecuencia(GetSecuenciaSacarPrismaticos());
			m_Estado = TEstado.ST_SACANDO_PRISMATICOS;
		}
		
		private void PonEnEstado_GuardandoPrismaticos()
		{
			// The window is released as soon as put-away begins, not when its animation ends.
			if (m_bVentanaDramaCreada)
			{
				DestruyeVentanaDramatica();
			}

			m_pComporUsuario.PonSecuencia(GetSecuenciaGuardarPrismaticos());
			m_Estado = TEstado.ST_GUARDANDO_PRISMATICOS;
		}

		private void GestionaMiraPrismaticos(CBicho pBicho)
		{
			CBicho prismaticos = BuscaPrismaticos();
				// Own initiative is switched on and the binoculars are locked before the target is
				// examined; IniciaDesactivacion undoes both.
				m_pComporUsuario.ActivaIniciativaPropia(true);

				if (prismaticos != null)
				{
					prismaticos.SetNoTransferiblePorUso(true);
				}

				m_pBichoTarget = pBicho;
				// The target counts as a dummy only when it is looking through a transfer and its
				// dummy is in the looker's scenario; the transfer is then recorded so ST_MIRANDO
				// can detect a switch.
				m_bTargetEsUnDummy = m_pBichoTarget.EstoyMirandoPorTransfer() && (m_pBichoTarget.GetDummy().GetEscenario() == m_pBicho.m_nEscenario);
				if (m_bTargetEsUnDummy)
					m_pTransferMiraTarget = m_pBichoTarget.GetTransferPorElQueMiro();
				else
					m_pTransferMiraTarget = null;

				// Turning is considered only when the relevant position is in the looker's
				// scenario; otherwise the take-out starts at once.
				if (m_bTargetEsUnDummy || (pBicho.m_nEscenario == m_pBicho.m_nEscenario))
				{
					TAngulo AngMargen = new TAngulo();
					AngMargen.SetGrados(ANG_MARGEN_ENCARAR);

					TDescriptorPosicion DescPos = m_bTargetEsUnDummy ? pBicho.GetDummy().GetDescPos() : pBicho.GetDescPos_INSTANCE();
					// With a 5-degree margin, a character already facing within 5 degrees of the
					// target, or one that is climbing, skips the turn.
					if (!Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, DescPos, AngMargen) && (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_TREPANDO))
					{
						PonEnEstado_Encarando(DescPos);
					}
					else
					{
						PonEnEstado_SacandoPrismaticos();
					}
				}
				else
				{
					PonEnEstado_SacandoPrismaticos();
				}
		}
		
		private void CreaVentanaDramatica(CBicho pBicho)
		{
			// Window targets and soldier or patrol targets, dummy or direct, each request their
			// own use kind; for any other type no request is made and m_iNumVentanaDramatica keeps
			// its earlier value.
			switch (pBicho.GetTipoBicho())
			{
				case TipoBicho.TPB_VENTANA:
					m_iNumVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(
						m_pBicho,
						CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_PRISMATICOS,
						pBicho
					);
				break;

				case TipoBicho.TPB_SOLDADO:
				case TipoBicho.TPB_PATRULLERO:
					if (m_bTargetEsUnDummy)
						m_iNumVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(
							m_pBicho,
							CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_DUMMY_SOLDADO_CON_PRISMATICOS,
							pBicho
						);
					else
						m_iNumVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(
							m_pBicho,
							CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_SOLDADO_CON_PRISMATICOS,
							pBicho
						);
				break;

				default:
					break;
			}

			m_bVentanaDramaCreada = true;
		}
		
		private void DestruyeVentanaDramatica()
		{
			// Releases the window by the number that QuieroUtilizarLaVentanaDramatica returned.
			Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
			m_bVentanaDramaCreada = false;
		}
		
		/// <summary>
		/// Leaves the action inactive with no target and no window; -1 is the value held when no
		/// window number is kept.
		/// </summary>
		private void BorraVars()
		{
			m_Estado = TEstado.ST_INACTIVO;
			m_bVentanaDramaCreada = false;
			m_pBichoTarget = null;
			m_pTransferMiraTarget = null;
			m_iNumVentanaDramatica = -1;
			m_DescPosTarget.DP_NULL();
		}
		
		private void LiberaVars()
		{
		}

		private UInt32 GetSecuenciaSacarPrismaticos()
		{
			// Each sequence getter picks one of two animation ids depending on whether the logical
			// state is EL_NORMAL, so the initial UInt32.MaxValue is always overwritten.
			UInt32 Secuencia = UInt32.MaxValue;
			if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
			{
				Secuencia = 540u;
			}
			else
			{
				Secuencia = 543u;
			}
			return Secuencia;
		}
		
		private UInt32 GetSecuenciaMirarPrismaticos()
		{
			UInt32 Secuencia = UInt32.MaxValue;
			if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
			{
				Secuencia = 539u;
			}
			else
			{
				Secuencia = 542u;
			}
			return Secuencia;
		}
		
		private UInt32 GetSecuenciaGuardarPrismaticos()
		{
			UInt32 Secuencia = UInt32.MaxValue;
			if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
			{
				Secuencia = 538u;
			}
			else
			{
				Secuencia = 541u;
			}
			return Secuencia;
		}

		private CBicho BuscaPrismaticos()
		{
			// Null means no binoculars-type item is in the character's inventory.
			return m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_PRISMATICOS);
		}
	#endregion PRIVATE

	private enum TEstado
	{
		ST_INACTIVO = 0,
		ST_ENCARANDO,
		ST_SACANDO_PRISMATICOS,
		ST_GUARDANDO_PRISMATICOS,
		ST_MIRANDO,
	}

	/// <summary>
	/// In degrees; converted through TAngulo.SetGrados before the facing check.
	/// </summary>
	private const float ANG_MARGEN_ENCARAR = 5.0f;
	/// <summary>
	/// Consecutive Run ticks without line of sight tolerated in ST_MIRANDO.
	/// </summary>
	private const Int32 TIEMPO_SIN_VER_ANTES_DE_CORTAR = 8;
	
	private TEstado m_Estado;
	/// <summary>
	/// Set by a look order and cleared on deactivation.
	/// </summary>
	private CBicho m_pBichoTarget;
	private Boolean m_bVentanaDramaCreada;
	private Int32 m_iTimerSinVer;
	private Boolean m_bTargetEsUnDummy;
	private CBicho m_pTransferMiraTarget;	// solo tiene sentido cuando m_bTargetEsUnDummy es true
	/// <summary>
	/// Needed later to release the window through DejoDeUtilizarLaVentanaDramatica.
	/// </summary>
	private Int32 m_iNumVentanaDramatica;

	private TDescriptorPosicion m_DescPosTarget = new TDescriptorPosicion();
}
