/*
 * Runs a small state machine that lets a controlled character defuse an explosive, place one from
 * its inventory, or trigger remote bombs it has already placed. RecibeOrdenUsuario turns an order
 * into a starting state, and each Run call advances that state by polling movement and animation
 * progress from m_pComporUsuario. Every path ends in IniciaDesactivacion. It finishes any
 * half-done drop or defuse, then AbortaUltimaOrden sends the closing message to the explosive and
 * BorraVars returns the state to INACTIVA. RellenaInfoAliado counts the placed remote bombs,
 * PonExplosivo numbers each new one from that count, and GestionaOrdenActivarBomba triggers bombs
 * by that number.
 */
using System;
namespace SectionZero
{
  public class CAUManejarExplosivos : CAcUsuario
  {
    /// <summary>
    /// States of the action. Only INACTIVA counts as inactive, and Run does nothing in INACTIVA or
    /// DESACTIVADO.
    /// </summary>
    private enum TEstado
    {
      INACTIVA,
      YENDO_A_DESACTIVAR,
      ENCARANDO_A_EXPLOSIVO,
      YENDO_A_PONER_EXPLOSIVO,
      GIRANDO_PARA_PONER_EXPLOSIVO,
      PONIENDO_EXPLOSIVO,
      DESACTIVANDO,
      DESACTIVADO,
      FRENANDO
    };

    /// <summary>
    /// Tolerance passed to Misc.CompruebaEstaEncaradoABicho when deciding whether the character
    /// already faces the explosive closely enough to skip the turning step.
    /// </summary>
    const float ANGULO_MARGEN = 2f;

    TEstado m_uEstado;
    /// <summary>
    /// Explosive being defused or placed; PonExplosivo reassigns it to a freshly created mine when
    /// it splits a mine stack.
    /// </summary>
    CBicho  m_pExplosivo;
    /// <summary>
    /// Set once the explosive has actually been dropped during the current placement, so ending the
    /// action does not drop it again.
    /// </summary>
    bool m_bSoltado;
    /// <summary>
    /// Set only when DesactivaExplosivo has sent the defuse message, so ending the action does not
    /// defuse twice.
    /// </summary>
    bool m_bDesactivado;
		/// <summary>
		/// Shared iterator used by RellenaInfoAliado and GestionaOrdenActivarBomba. Each call Sets
		/// it and Ends it, so the two loops must not run nested.
		/// </summary>
		CLinkedListPtrIterator<CBicho>	m_CBicho_Iterator = new CLinkedListPtrIterator<CBicho>();
		/// <summary>
		/// Point where the explosive will be dropped; a null pSector means no valid drop point has
		/// been computed.
		/// </summary>
		TDescriptorPosicion m_PosDondeSoltar = new TDescriptorPosicion();

		public CAUManejarExplosivos()
		{
		}

		public override void End()
		{
		  // Variables are released and the base is ended only when the IsOk check passes.
		  if (IsOk())
		  {
			LiberaVars();
			base.End();
		  }
		}

		public override int Init(CMsb pMsb)
		{
		  // State is reset before the base initialisation, so a new action starts INACTIVA with no
		  // explosive.
		  BorraVars();
		  return base.Init(pMsb);
		}

		public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
		{
		  return base.Attach(pBicho, pComporUsuario);
		}

		public override void Run()
		{
		  base.Run();
		  switch (m_uEstado)
		  {
		  case TEstado.YENDO_A_DESACTIVAR: 			Run_YendoADesactivar(); break;
		  case TEstado.ENCARANDO_A_EXPLOSIVO: 		Run_EncarandoAExplosivo(); break;
		  case TEstado.DESACTIVANDO: 				Run_Desactivando(); break;
		  case TEstado.YENDO_A_PONER_EXPLOSIVO: 	Run_YendoAPonerExplosivo(); break;
		  case TEstado.GIRANDO_PARA_PONER_EXPLOSIVO:Run_GirandoParaPonerExplosivo(); break;
		  case TEstado.PONIENDO_EXPLOSIVO: 			Run_PoniendoExplosivo(); break;
		  case TEstado.FRENANDO: 					Run_Frenando(); break;
		  case TEstado.DESACTIVADO: 				break;
		  }
		}

		public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
		{
		  bool ret = true;
		  // Stays 0 unless one of the five bomb-activation verbs arrives. Those verbs are mapped
		  // to 1 to 5 here and handled after the switch.
		  uint uNumBomba = 0;
		  switch (pOrdenUsuario.m_Verbo)
		  {
			case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_1: 	uNumBomba = 1; break;
			case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_2: 	uNumBomba = 2; break;
			case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_3: 	uNumBomba = 3; break;
			case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_4: 	uNumBomba = 4; break;
			case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_5: 	uNumBomba = 5; break;
			
			case TOrdenUsuario.Verbo.Val.V_DESACTIVA_EXPLOSIVO: 	    GestionaOrdenDesactivarExplosivo(pOrdenUsuario); break;
			case TOrdenUsuario.Verbo.Val.V_PON_BOMBA_TIEMPO_EN_POSICION: 	    GestionaOrdenPonerExplosivoEnPosicion(pOrdenUsuario, TipoBicho.TPB_BOMBA); break;
			case TOrdenUsuario.Verbo.Val.V_PON_BOMBA_ACT_EN_POSICION: 	    GestionaOrdenPonerExplosivoEnPosicion(pOrdenUsuario, TipoBicho.TPB_BOMBA_ACT); break;
			case TOrdenUsuario.Verbo.Val.V_PON_MINA_EN_POSICION: 	GestionaOrdenPonerExplosivoEnPosicion(pOrdenUsuario, TipoBicho.TPB_MINA); break;
			case TOrdenUsuario.Verbo.Val.V_PON_MINACONTRACARRO_EN_POSICION: 	GestionaOrdenPonerExplosivoEnPosicion(pOrdenUsuario, TipoBicho.TPB_MINACONTRACARRO); break;
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR: 				GestionaOrdenDejaDeIr(pOrdenUsuario); break;

			// Verbs not listed return false; every listed verb returns true, even when the order
			// is then refused.
			default:
			{ 
			  ret = false;
			}break;
		  }
		  if (uNumBomba != 0)
		  {
			GestionaOrdenActivarBomba(pOrdenUsuario, uNumBomba);
		  }
		  return ret;
		}

		public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
		{
		  RecibeOrdenUsuario(pOrdenUsuario);
		}

		public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
		{

		  switch (m_uEstado)
		  {
		  // A defuse cut short is completed at once: the representative frames of sequence 647 are
		  // applied and the defuse message is sent. When DesactivaExplosivo succeeds it sets
		  // m_bDesactivado, so AbortaUltimaOrden does not repeat the step.
		  case TEstado.DESACTIVANDO:
			if (!m_bDesactivado)
			{
			  m_pComporUsuario.ActivaFramesRepresentativos(647);
			  DesactivaExplosivo();
			}
			break;
		  case TEstado.PONIENDO_EXPLOSIVO:
			  // Si no se había soltado, lo soltamos ahora.
			  if (!m_bSoltado)
			  {
				  // The drop sequence is chosen as in GetSecSoltar. When PonExplosivo drops the
				  // explosive it sets m_bSoltado, so AbortaUltimaOrden skips the same step.
				  uint SEC_SOLTAR = ((  m_pBicho.GetGEL().GetEstadoLogico()== CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL ) ? (uint)587 : 588);
				  m_pComporUsuario.ActivaFramesRepresentativos(SEC_SOLTAR);

				  PonExplosivo();
			  }
			  break;
		  }
		  m_pComporUsuario.Para();
		  m_pComporUsuario.ActivaIniciativaPropia(false);
		  // The current sequence is removed only when Motivo is not the enum's zero value.
		  // AbortaUltimaOrden also resets every field through BorraVars, leaving the state
		  // INACTIVA.
		  AbortaUltimaOrden(Motivo != 0);
		  m_bDesactivado = false;
		  m_bSoltado = false;
		  m_PosDondeSoltar.DP_NULL();
		}


		public override bool CompruebaEstasActiva()
		{
		  // Any state except INACTIVA counts as active, including DESACTIVADO and FRENANDO.
		  return (m_uEstado != TEstado.INACTIVA);
		}

		public override bool CompruebaPuedesSerDesactivada()
		{
		  return true;
		}

		public override IdAU.Val GetId()
		{
		  return IdAU.Val.ID_AU_MANEJAR_EXPLOSIVOS;
		}

		public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
		{
			base.RellenaInfoAliado(pInfoAliado);
			// Bomb counts come from the character's inventory by type, and each carry flag follows
			// whether its count is nonzero.
			pInfoAliado.uNumBombas = m_pBicho.GetNumBichosDeTipo(TipoBicho.TPB_BOMBA);
			pInfoAliado.FlagsLleva.ActualizarFlagNum(TInfoAliado.FL_LLEVA_BOMBA, pInfoAliado.uNumBombas !=0);
			
			pInfoAliado.uNumBombasAct = m_pBicho.GetNumBichosDeTipo(TipoBicho.TPB_BOMBA_ACT);
			pInfoAliado.FlagsLleva.ActualizarFlagNum(TInfoAliado.FL_LLEVA_BOMBA_ACT, pInfoAliado.uNumBombasAct !=0);
			
			// Mine counts come from the unit count of a single stacked mine found in the
			// container. When no such stack exists, the mine count and its flag are left
			// unchanged.
			CBicho pBicho  = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_MINA, null);
			if (pBicho != null)
			{
			  pInfoAliado.uNumMinas = ((TBombaInfo) pBicho.GetInfoEspecial()).GetNumUnidades();
				pInfoAliado.FlagsLleva.ActualizarFlagNum(TInfoAliado.FL_LLEVA_MINA, pInfoAliado.uNumMinas !=0);
			}

			pBicho = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_MINACONTRACARRO, null);
			if (pBicho != null)
			{
			  pInfoAliado.uNumMinasContraCarro = ((TBombaInfo) pBicho.GetInfoEspecial()).GetNumUnidades();
				pInfoAliado.FlagsLleva.ActualizarFlagNum(TInfoAliado.FL_LLEVA_MINACONTRACARRO, pInfoAliado.uNumMinasContraCarro !=0);
			}

		  ActivadorSenueloActivo(pInfoAliado);

		  // Counts placed remote bombs: a bomb counts only when it has not exploded, has been
		  // dropped and is not inside any container. Each such bomb is added to ListaBombasAct
		  // once. The total becomes uNumActivadoresDisponibles, which PonExplosivo uses to number
		  // the next bomb.
		  m_CBicho_Iterator.Set(m_pComporUsuario.GetListaBombasAct(), true);
		  uint uNumBombasActivadas = 0;
		  while (!m_CBicho_Iterator.IsAtEnd)
		  {
			CBicho pBichoAct = (CBicho)m_CBicho_Iterator;
			TBombaInfo pBombaInfo = ((TBombaInfo) pBichoAct.GetInfoEspecial());
			if (!pBombaInfo.GetExplosionada() &&
				pBombaInfo.GetSoltada() &&
				pBichoAct.GetBichoContenedorEnElQueEsta() == null)
			{
			  ++uNumBombasActivadas;
			  if (!pInfoAliado.ListaBombasAct.EstaInsertado(pBichoAct))
			  {
				pBombaInfo.SetPosicion(pBombaInfo.GetPosicion());
				pInfoAliado.ListaBombasAct.Inserta(pBichoAct);
			  }
			}

			++m_CBicho_Iterator;
		  }

		  m_CBicho_Iterator.End();
		  pInfoAliado.uNumActivadoresDisponibles = uNumBombasActivadas;
		}

		public override int Serialise(ISavRW _pRW)
		{
    	  if(_pRW.IsReading())
          {
             // Reading starts from cleared fields, so nothing from the previous state survives a
             // load.
             BorraVars();
          }
  
          base.Serialise(_pRW);
		  if (IsOk())
		  {
			// Fields are written and read in this fixed order, with the state stored as a byte;
			// changing the order or a type breaks existing saves.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pExplosivo = _pRW.savPtr(m_pExplosivo);
			m_bSoltado = _pRW.savType(m_bSoltado);
			m_bDesactivado = _pRW.savType(m_bDesactivado);
		    m_PosDondeSoltar.Serialise(_pRW);
		  }

      // Returns 0 whatever the base call reports.
      return 0;
    }

		void Run_YendoADesactivar()
		{
		  // Waits while movement is still running. On arrival it checks again whether the
		  // explosive can be defused, because the check made when the order arrived does not cover
		  // the walk.
		  switch (m_pComporUsuario.GetEstadoMovimiento())
		  {
		  case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if (!Misc.CompruebaPuedeDesactivarBomba(m_pExplosivo, m_pBicho))
			{
			  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else if (Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_pExplosivo, ANGULO_MARGEN))
			{
			  // Already facing the explosive within ANGULO_MARGEN, so the defuse sequence starts
			  // without turning.
			  m_pComporUsuario.PonSecuencia(647);
			  m_uEstado = TEstado.DESACTIVANDO;
			}
			else
			{
			  // Not facing it yet, so the character turns first. Run_EncarandoAExplosivo starts
			  // the sequence once the turn completes.
			  m_pComporUsuario.EncaraHaciaPosicion(m_pExplosivo.GetpDescPos());
			  m_uEstado = TEstado.ENCARANDO_A_EXPLOSIVO;
			}
			break;

		  case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		  }
		}

		void Run_EncarandoAExplosivo()
		{
		  if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		  {
			// The explosive is checked again after turning; if it can no longer be defused, the
			// action ends.
			if (Misc.CompruebaPuedeDesactivarBomba(m_pExplosivo, m_pBicho))
			{
			  m_pComporUsuario.PonSecuencia(647);
			  m_uEstado = TEstado.DESACTIVANDO;
			}
			else
			{
			  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		  }
		}

		void Run_Desactivando()
		{
		  // Any animation state other than running counts as finished. If the explosive can no
		  // longer be defused, the action ends without defusing it.
		  if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		  {
			if (Misc.CompruebaPuedeDesactivarBomba(m_pExplosivo, m_pBicho))
			{
			  DesactivaExplosivo();
			  // With DESACTIVADO set and m_bDesactivado true, IniciaDesactivacion skips its defuse
			  // step. AbortaUltimaOrden then only sends the release message to the explosive.
			  m_uEstado = TEstado.DESACTIVADO;
			  PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);

			  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
			  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		  }
		}

		void Run_YendoAPonerExplosivo()
		{
		  switch (m_pComporUsuario.GetEstadoMovimiento())
		  {
		  case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			// A drop point must exist; arriving with a null drop sector ends the action.
			if (m_PosDondeSoltar.pSector != null)
			{
			  m_pComporUsuario.EncaraHaciaPosicion(m_PosDondeSoltar);
			  m_uEstado = TEstado.GIRANDO_PARA_PONER_EXPLOSIVO;
			}
			else
			{
			  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			break;

		  case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		  }
		}

		void Run_GirandoParaPonerExplosivo()
		{
		  // Any movement state other than running, including failure, starts the drop. The
		  // character is marked not apartable before the drop sequence begins.
		  if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		  {
			m_pBicho.SetApartable(false);
			m_pComporUsuario.PonSecuencia(GetSecSoltar());
			m_uEstado = TEstado.PONIENDO_EXPLOSIVO;
		  }
		}

		void Run_PoniendoExplosivo()
		{
		  // The explosive is dropped when the drop sequence reaches its timing mark, or its first
		  // frame when it has no mark.
		  if (SecuenciaEnMarcaDeTiempo(GetSecSoltar()))
		  {
			PonExplosivo();
		  }
		  // The action ends only when the sequence has finished or been removed; other non-running
		  // animation states keep it waiting.
		  if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO &&
			(m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO || m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA)) {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		  }
		}

		void Run_Frenando()
		{
		  // Braking ends the action whether the stop succeeded or failed.
		  if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
		  {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		  }
		}

		void GestionaOrdenActivarBomba(TOrdenUsuario pOrdenUsuario, uint Bomba)
		{
		  m_CBicho_Iterator.Set(m_pComporUsuario.GetListaBombasAct(), true);
		  int DesplazaNumero = 0;
		  TInfoAliado pInfoAliado = m_pBicho.GetInfoAliado();
		  // When ActivadorSenueloActivo returns true, bomb numbers shift down by one. With the
		  // shift, V_ACTIVA_BOMBA_2 triggers the bomb at position 1, and V_ACTIVA_BOMBA_1 looks
		  // for position 0.
		  if (pInfoAliado != null && ActivadorSenueloActivo(pInfoAliado))
		  {
			DesplazaNumero = -1;
		  }
		  while (!m_CBicho_Iterator.IsAtEnd)
		  {
			CBicho pBicho =   (CBicho)m_CBicho_Iterator;
			TBombaInfo pBombaInfo = ((TBombaInfo) pBicho.GetInfoEspecial());
			if (!pBombaInfo.GetExplosionada())
			{
			  CBicho pBichoCont = pBicho.GetBichoContenedorEnElQueEsta();
			  // Every unexploded bomb with the matching position is messaged, so duplicate
			  // positions trigger several bombs.
			  if (pBombaInfo.GetPosicion() == (Bomba + DesplazaNumero))
			  {
				// A bomb is triggered when it lies loose or sits in a container whose bando is
				// nonzero; inside a zero-bando container it is skipped.
				if (pBichoCont == null || pBichoCont.GetTipoBando() != 0)
				{
				  pBicho.RecibeMensaje(TMensaje.MSG_ACTIVA_EXPLOSIVO, m_pBicho);
				}
			  }
			}

		    ++m_CBicho_Iterator;
		  }
		  m_CBicho_Iterator.End();

		  // Aquí no activamos dependiendo de si se ha podido localizar la bomba.
		  PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);

		  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}

		void GestionaOrdenDesactivarExplosivo(TOrdenUsuario pOrdenUsuario)
		{
		  // Any previous order is closed first. This resets all fields, so the state set below is
		  // the only one active.
		  AbortaUltimaOrden();
		  if (Misc.CompruebaPuedeDesactivarBomba(pOrdenUsuario.u.pBicho, m_pBicho))
		  {
			m_pExplosivo = pOrdenUsuario.u.pBicho;
			m_pComporUsuario.ActivaIniciativaPropia(true);
			bool bEsCarrera = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			m_pComporUsuario.VeteABicho(m_pExplosivo, bEsCarrera,
			  m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse(),
			  TTipoUso.USO_APROXIMAR
			);
			// The explosive is told not to explode while it is being approached. AbortaUltimaOrden
			// sends the matching release message from every defuse state.
			m_pExplosivo.RecibeMensaje(TMensaje.MSG_NO_ME_EXPLOTES_QUE_VOY_A_DESARMARTE, m_pBicho);
			m_uEstado = TEstado.YENDO_A_DESACTIVAR;
			
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
		  }
		  else
		  {
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		  }
		}

		void GestionaOrdenPonerExplosivoEnPosicion(TOrdenUsuario pOrdenUsuario, TipoBicho _TipoBicho)
		{
		  AbortaUltimaOrden();
		  CBicho pExplosivo = m_pBicho.BuscaBichoEnInventarioDeTipo(_TipoBicho);
		  if (pExplosivo != null)
		  {
			// The chosen explosive is locked against transfer while in use. The lock is released
			// on each failure path below, by AbortaUltimaOrden while walking or turning, and by
			// PonExplosivo at the drop.
			m_pExplosivo = pExplosivo;
			{Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_pExplosivo.GetTipoBicho(), true);}
			m_pComporUsuario.ActivaIniciativaPropia(true);

			// Ahora hay que buscar un sitio para depositar el explosivo elegido.
			TDescriptorPosicion DescPosTemporal = new TDescriptorPosicion();
			DescPosTemporal.DP_NULL();

			TAngulo AnguloFinal = TAngulo.c_ZeroAng;
			TTipoMovilidad TipoMov = m_pComporUsuario.GetMovilidad();
			bool bEsCarrera = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			uint Flags = m_pComporUsuario.GetFlagsMovimiento(bEsCarrera);
			// Buscamos dónde soltarlo
			if (Misc.CalculaBuenDestinoConMovilidadYFlags(DescPosTemporal, pOrdenUsuario.u.Pos, m_pBicho, TipoMov, Flags))
			{

			  // En este punto ya sabemos dónde llegar. Calculamos dónde soltar el explosivo.
			  SoltadorObjetos.CalcPuntoYAnguloParaSoltarBichoEnPos(m_pBicho, m_pExplosivo, TipoMov,  DescPosTemporal,
				TiposSuelta.SUELTA_EN_CAMINABLE, ref DescPosTemporal, ref AnguloFinal, ref m_PosDondeSoltar, 0.1f);
			  // DescPosTemporal, passed both as input and by ref, now holds the standing point in
			  // place of the reachable destination. Both the standing point and the drop point
			  // must lie in a sector; otherwise the lock is released and the order refused.
			  if (DescPosTemporal.pSector != null && m_PosDondeSoltar.pSector != null)
			  {
				// Vete a la posición donde vaya a soltar el objeto.
				m_pComporUsuario.VeteAPuntoYEncara(
				  DescPosTemporal, AnguloFinal, bEsCarrera,
				  m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse()
				);
				m_uEstado = TEstado.YENDO_A_PONER_EXPLOSIVO;
				PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			  }
			  else
			  {
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_pExplosivo.GetTipoBicho(), false);
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			  }

			}
			else
			{
			  Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_pExplosivo.GetTipoBicho(), false);
			  PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		  }
		  else
		  {
			// No tienes ese tipo de bicho en el inventario.
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		  }
		}

		void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
		{
		  // The state is captured first because AbortaUltimaOrden resets it to INACTIVA.
		  TEstado uEstadoPrevio = m_uEstado;
		  AbortaUltimaOrden();
		  // Only the walking states brake and then wait in FRENANDO for Run_Frenando; any other
		  // state ends at once.
		  if (uEstadoPrevio == TEstado.YENDO_A_DESACTIVAR || uEstadoPrevio == TEstado.YENDO_A_PONER_EXPLOSIVO)
		  {
			m_pComporUsuario.Frena();
			m_uEstado = TEstado.FRENANDO;
		  }
		  else
		  {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		  }
		}

		void MandaMensajeSegunTipoBicho()
		{
		  // Only BOMBA, MINA and MINACONTRACARRO are armed on drop. A TPB_BOMBA_ACT gets no
		  // message and is numbered for later triggering instead.
		  switch (m_pExplosivo.GetTipoBicho())
		  {
		    case TipoBicho.TPB_BOMBA:
		    case TipoBicho.TPB_MINA:
		    case TipoBicho.TPB_MINACONTRACARRO:
		    {
			  m_pExplosivo.RecibeMensaje(TMensaje.MSG_ACTIVA_EXPLOSIVO, m_pBicho);
		    }
		    break;
		  }
		}

		void PonExplosivo()
		{
		  // Works only while the explosive is still in a container. The transfer lock is released
		  // before the drop point is checked, so it is released even when no drop happens.
		  if (m_pExplosivo.GetBichoContenedorEnElQueEsta() != null)
		  {
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_pExplosivo.GetTipoBicho(),false);

			if (m_PosDondeSoltar.pSector != null)
			{
			  TBombaInfo pBombaInfo = ((TBombaInfo) m_pExplosivo.GetInfoEspecial());
			  bool esMinaCC = (m_pExplosivo.GetTipoBicho() == TipoBicho.TPB_MINACONTRACARRO);
			  TipoBicho _tipoExplosivo = m_pExplosivo.GetTipoBicho();
              switch(_tipoExplosivo)
			  {
			    case TipoBicho.TPB_MINA:
			    case TipoBicho.TPB_MINACONTRACARRO:
				{
			      // A stack of several mines stays put and drops one new mine. With 3 units, the
			      // stack goes down to 2, and a single mine is created at the drop point, put in
			      // the inventory, then dropped. A stack of 1 is dropped itself.
			      if (pBombaInfo.GetNumUnidades() > 1)
			      {
					// Roba una al inventario y déjala en el bicho
					pBombaInfo.SetNumUnidades(pBombaInfo.GetNumUnidades()-1);

					// Crea una mina
					m_pExplosivo = Misc.CreaMina(m_PosDondeSoltar, esMinaCC);
					// La mete en el inventario
					m_pBicho.InsertaEnInventario(m_pExplosivo, true, -1, -1);
				  }
				  // Saca el explosivo del inventario y lo deja dentro del escenario
				  m_pBicho.SacaDeInventarioEnPos(m_pExplosivo, m_PosDondeSoltar.Posicion, m_PosDondeSoltar.pSector, m_pBicho.m_nEscenario);

				  // m_pExplosivo now names the dropped mine, so the arming message reaches it and
				  // not the remaining stack.
				  MandaMensajeSegunTipoBicho();

				  m_bSoltado = true;
			    }
			    break;

			    default: {
					// Saca el explosivo del inventario y lo deja dentro del escenario
					m_pBicho.SacaDeInventarioEnPos(m_pExplosivo, m_PosDondeSoltar.Posicion, m_PosDondeSoltar.pSector, m_pBicho.m_nEscenario);

					MandaMensajeSegunTipoBicho();

					// Si es una bomba activada, le asigna su número de activación
					if (m_pExplosivo.GetTipoBicho() == TipoBicho.TPB_BOMBA_ACT)
					{
					  // The number follows the count from RellenaInfoAliado. With two placed
					  // remote bombs available, the new one gets position 3. V_ACTIVA_BOMBA_3
					  // later triggers it, or V_ACTIVA_BOMBA_4 while the decoy activator shift
					  // applies.
					  TInfoAliado pInfoAliado = m_pBicho.GetInfoAliado();
					  if (pBombaInfo != null && pInfoAliado != null)
					  {
						// Como el array empieza desde la posición 1.
						pBombaInfo.SetPosicion(pInfoAliado.uNumActivadoresDisponibles + 1);
						pBombaInfo.SetSoltada();
					  }
					}
					m_bSoltado = true;
			    }
			    break;
			  }
			}
		  }
		}

		void DesactivaExplosivo()
		{
		  // The defuse message is sent only while Misc.CompruebaPuedeDesactivarBomba still allows
		  // it; otherwise m_bDesactivado stays false.
		  if (Misc.CompruebaPuedeDesactivarBomba(m_pExplosivo, m_pBicho))
		  {
			m_pExplosivo.RecibeMensaje(TMensaje.MSG_DESACTIVA_EXPLOSIVO, m_pBicho);
			m_bDesactivado = true;
		  }
		}

		void AbortaUltimaOrden(bool bQuitaSecuencia = true)
		{

		  switch (m_uEstado)
		  {
		  // An interrupted defuse is completed if it was not yet done, and every defuse state
		  // tells the explosive it may explode again.
		  case TEstado.DESACTIVANDO:
			if (!m_bDesactivado)
			{
			  m_pComporUsuario.ActivaFramesRepresentativos(647);
			  DesactivaExplosivo();
			}
			m_pExplosivo.RecibeMensaje(TMensaje.MSG_PUEDES_EXPLOTARME_QUE_NO_VOY_A_DESARMARTE, m_pBicho);
			break;
		  case TEstado.YENDO_A_DESACTIVAR:
		  case TEstado.ENCARANDO_A_EXPLOSIVO:
		  case TEstado.DESACTIVADO:
			m_pExplosivo.RecibeMensaje(TMensaje.MSG_PUEDES_EXPLOTARME_QUE_NO_VOY_A_DESARMARTE, m_pBicho);
			break;
		  case TEstado.PONIENDO_EXPLOSIVO:
			// An unfinished placement is completed by dropping now, with the same sequence choice
			// as GetSecSoltar.
			if (!m_bSoltado)
			{
			  uint SEC_SOLTAR = ((  m_pBicho.GetGEL().GetEstadoLogico()== CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL ) ? (uint)587 : 588);
			  m_pComporUsuario.ActivaFramesRepresentativos(SEC_SOLTAR);
			  PonExplosivo();
			}
			break;
		  // An explosive still on its way to be placed is made transferable again.
		  case TEstado.YENDO_A_PONER_EXPLOSIVO:
		  case TEstado.GIRANDO_PARA_PONER_EXPLOSIVO:
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_pExplosivo.GetTipoBicho(), false);
			break;
		  }

		  if (bQuitaSecuencia)
		  {
			m_pComporUsuario.QuitaSecuencia();
		  }
		  // BorraVars leaves the state INACTIVA, so callers that need the previous state must read
		  // it before calling.
		  BorraVars();
		}

		bool ActivadorSenueloActivo(TInfoAliado pInfoAliado)
		{
		  bool bActiva = false;
		  TInfoActivador pInfoActivador = null;
		  TDecoyInfo pDecoyInfo = null;

		  CBicho pActivador = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR);

		  // Returns true only when a TPB_ACTIVADOR is in the inventory and
		  // FL_LLEVA_ACTIVADOR_SENUELO is set. One more condition must hold: FL_SENUELO_ON is set
		  // with an intact decoy, or FL_SENUELO_OFF is set, or the linked decoy is broken.
		  // CAUManejarSenuelo.RellenaInfoAliado sets these flags.
		  if (pActivador != null)
		  {
			pInfoActivador = ((TInfoActivador) m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR).GetInfoEspecial());
			if (pInfoActivador != null && pInfoActivador.pSenuelo != null)
			  pDecoyInfo = ((TDecoyInfo) (pInfoActivador.pSenuelo).GetInfoEspecial());

			if (pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_ACTIVADOR_SENUELO))
			{
				if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_SENUELO_ON) &&
					pDecoyInfo != null && !pDecoyInfo.bRoto)
				{
					bActiva = true;
				}
				else if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_SENUELO_OFF) ||
				pDecoyInfo != null && pDecoyInfo.bRoto)
				{
					bActiva = true;
				}
			}
		  }

		  return bActiva;
		}

		bool SecuenciaEnMarcaDeTiempo(uint uSec)
		{
		  bool ret;

		  // Uses the sequence's timing mark when it has one; otherwise the check falls back to
		  // frame 0.
		  if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(uSec))
		  {
			ret = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(uSec, null);
		  }
		  else
		  {
		   ret = m_pComporUsuario.CompruebaSecuenciaEstaEnFrame(uSec, 0);
		  }
		  return ret;
		}

		uint GetSecSoltar()
		{
		  // Sequence 587 in the EL_NORMAL logical state, 588 in any other. IniciaDesactivacion and
		  // AbortaUltimaOrden repeat the same choice inline.
		  if (m_pBicho.GetGEL().GetEstadoLogico()== CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
		  {
			return 587;
		  }
		  else
		  {
			return 588;
		  }
		}

		void BorraVars()
		{
		  // Returns every field to its idle value; Init, Serialise on read and AbortaUltimaOrden
		  // rely on this.
		  m_uEstado = TEstado.INACTIVA;
		  m_pExplosivo = null;
		  m_bSoltado = false;
		  m_bDesactivado = false;
		  m_PosDondeSoltar.DP_NULL();
		}

		void LiberaVars()
		{
		}

	}
}
