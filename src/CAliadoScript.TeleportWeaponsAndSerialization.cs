/*
 * Handles a scripted ally's reaction to a user teleport order and keeps its shared ally-info flags
 * up to date. It also picks its movement flags and mobility type from its physical state, holds
 * one queued user order, chooses and switches weapons, and reacts when weapons or a disguise enter
 * or leave its inventory. Serialise saves the base class, then a fixed run of scalar fields, and
 * calls MiSav last. MiSav stores the component instances, the queued order, the action-script list
 * and the active script; on load it rebuilds the scripts and re-links the movement manager to the
 * other components. Each savType or Serialise call both writes and reads, so the order and width
 * of the saved fields must stay the same in both directions.
 */
using System.Collections.Generic;

public partial class CAliadoScript : CCompor
{
	/// <summary>
	/// Moves the ally, or the habitaculo creature that holds it, to the order's position. Leaving a
	/// window happens first, so it takes place even when the teleport is refused later. When the
	/// ally is inside a habitaculo creature, that container is moved instead and the method
	/// returns, so the script interruption and health change below are skipped.
	/// </summary>
	private void CompruebaTeletransportaBicho(TOrdenUsuario pOrdenUsuario)
	{
		if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
		{
			m_pGMov.CambiaPosturaASaco(GetEstadoLogicoMasAdecuadoParaMoverse(), null);
			m_pBicho.QuitaDeLaVentana();
		}
		CBicho bichoHabitaculoEnElQueEsta = m_pBicho.GetBichoHabitaculoEnElQueEsta();
		if (bichoHabitaculoEnElQueEsta != null)
		{
			this.CompruebaTeletransportaBichoHabitaculo(bichoHabitaculoEnElQueEsta, pOrdenUsuario);
			return;
		}
		// An active action script that refuses teleports either gets deactivated with reason
		// TELETRANSPORTE, or, when it cannot be deactivated, blocks the teleport. A script that is
		// set but not active is dropped.
		bool bPuedeTeletransportar = true;
		if (m_pASActiva != null && m_pASActiva.CompruebaEstasActiva())
		{
			if (!m_pASActiva.CompruebaPermitesTeletransporte())
			{
				if (m_pASActiva.CompruebaPuedesSerDesactivada())
				{
					m_pASActiva.IniciaDesactivacion(TMotivoDesactivacion.TELETRANSPORTE);
					m_pASActiva = null;
				}
				else
				{
					bPuedeTeletransportar = false;
				}
			}
		}
		else
		{
			m_pASActiva = null;
		}
		if (bPuedeTeletransportar)
		{
			// Interrupts the script, sets m_bNuncaMasVolverAlScript, which Serialise also saves,
			// and resets the independent state to STI_HACIENDO_NADA. All of this happens before
			// the sector is checked.
			Pri_InterrumpeScript();
			m_bNuncaMasVolverAlScript = true;
			SetEstadoIn(TEstadoIndep.STI_HACIENDO_NADA);
			// Ryan in INERTE health is raised to DEBIL, and his healing event fires first when
			// m_uEventoCuracion is not zero.
			if (SoyRyan() && m_InfoAliado.EstadoSalud == TEstadoSalud.INERTE)
			{
				if (m_uEventoCuracion != 0U)
				{
					Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoCuracion);
				}
				m_InfoAliado.EstadoSalud = TEstadoSalud.DEBIL;
			}
			// With a null sector nothing is moved, although the script has already been
			// interrupted above.
			TSector sector = pOrdenUsuario.u.Pos.pSector;
			if (sector != null)
			{
				TVector3 posicion = pOrdenUsuario.u.Pos.Posicion;
				TAngulo angulo = m_pBicho.GetAngulo();
				// The scenario index comes from the requested sector and the angle from the
				// current facing. The fallback branch reuses this index even when
				// PuntoValidoMasCercano replaces sector through its ref argument.
				int indiceEscenario = sector.GetIndiceEscenario();
				// Tries the exact point first. If the sector is not valid for TMOV_ALIADO, it asks
				// for the nearest valid point, which overwrites sector and posicion. If that also
				// fails, the ally stays where it is.
				if (CSEC.SectorEsValido(pOrdenUsuario.u.Pos.pSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO, 0U))
				{
					m_pBicho.Teleport(posicion, angulo, (uint)indiceEscenario, sector, true);
					return;
				}
				if (CSEC.PuntoValidoMasCercano(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, m_pBicho, ref sector, ref posicion, TTipoMovilidad.TMOV_ALIADO, 0U))
				{
					m_pBicho.Teleport(posicion, angulo, (uint)indiceEscenario, sector, true);
				}
			}
		}
	}

	/// <summary>
	/// Moves the container only when bit 1 of the habitaculo's flags is set, and does nothing when
	/// there is no habitaculo. The same two-step validity check as for the ally is used, and
	/// message 80 is sent to the container only when its Teleport returns true.
	/// </summary>
	private void CompruebaTeletransportaBichoHabitaculo(CBicho pBichoHab, TOrdenUsuario pOrdenUsuario)
	{
		CHabitaculo habitaculo = pBichoHab.GetHabitaculo();
		if (habitaculo == null)
		{
			return;
		}
		if ((habitaculo.GetnFlags() & 1U) != 0U)
		{
			TSector sector = pOrdenUsuario.u.Pos.pSector;
			if (sector != null)
			{
				TVector3 posicion = pOrdenUsuario.u.Pos.Posicion;
				TAngulo angulo = pBichoHab.GetAngulo();
				int indiceEscenario = sector.GetIndiceEscenario();
				if (CSEC.SectorEsValido(pOrdenUsuario.u.Pos.pSector, pBichoHab, TTipoMovilidad.TMOV_ALIADO, 0U))
				{
					if (pBichoHab.Teleport(posicion, angulo, (uint)indiceEscenario, sector, true))
					{
						pBichoHab.RecibeMensaje(80, null);
					}
				}
				else if (CSEC.PuntoValidoMasCercano(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, pBichoHab, ref sector, ref posicion, TTipoMovilidad.TMOV_ALIADO, 0U) && pBichoHab.Teleport(posicion, angulo, (uint)indiceEscenario, sector, true))
				{
					pBichoHab.RecibeMensaje(80, null);
				}
			}
		}
	}

	/// <summary>
	/// Mirrors movement, window and posture state into bits 128, 256 and 8192 of
	/// m_InfoAliado.FlagsGenerales, then lets each action script fill in its own data. Bit 4194304
	/// is always set. Bits 2 and 4096 of m_uFlagsChusma are copied to bits 1048576 and 2097152.
	/// Because these last writes come after the script loop, they override whatever the scripts put
	/// into those bits.
	/// </summary>
	private void ActualizaInfoAliado()
	{
		if (m_pGMov.GetEstadoAunqueHayaSidoParado() == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			m_InfoAliado.FlagsGenerales.Set(128U);
		}
		else
		{
			m_InfoAliado.FlagsGenerales.Clear(128U);
		}
		if (m_pBicho.CompruebaEstaMirandoPorVentana())
		{
			m_InfoAliado.FlagsGenerales.Set(256U);
		}
		else
		{
			m_InfoAliado.FlagsGenerales.Clear(256U);
		}
		if (m_pGMov.TestEstaCambiandoDePostura())
		{
			m_InfoAliado.FlagsGenerales.Set(8192U);
		}
		else
		{
			m_InfoAliado.FlagsGenerales.Clear(8192U);
		}
		for (LinkedListNode<CAcScript> linkedListNode = m_ListaAcScript.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
		{
			linkedListNode.Value.RellenaInfoAliado(m_InfoAliado);
		}
		m_InfoAliado.FlagsGenerales.Set(4194304U);
		if ((m_uFlagsChusma & 2U) != 0U)
		{
			m_InfoAliado.FlagsGenerales.Set(1048576U);
		}
		else
		{
			m_InfoAliado.FlagsGenerales.Clear(1048576U);
		}
		if ((m_uFlagsChusma & 4096U) != 0U)
		{
			m_InfoAliado.FlagsGenerales.Set(2097152U);
			return;
		}
		m_InfoAliado.FlagsGenerales.Clear(2097152U);
	}

	/// <summary>
	/// A teleport notice only drops the current sequence.
	/// </summary>
	private void HasSidoTeletransportado()
	{
		QuitaSecuencia();
	}

	/// <summary>
	/// Walking or running speed comes from the creature's table entry and is halved when bSLOW is
	/// set. For example, a walk speed of 2.0 with bSLOW gives 1.0.
	/// </summary>
	private float GetVel(bool bCorriendo, bool bSLOW = false)
	{
		float fVelocidad = bCorriendo ? TablaInfo.FindVelocidadCorrerPorBicho(m_pBicho) : TablaInfo.FindVelocidadAndarPorBicho(m_pBicho);
		if (bSLOW)
		{
			fVelocidad /= 2f;
		}
		return fVelocidad;
	}

	/// <summary>
	/// Builds movement flags from the physical state: 9 is bits 1 and 8, and 8193 is bits 8192 and
	/// 1. States not listed, such as FST_NADANDO, add nothing. Script mode adds 66, which is bits
	/// 64 and 2. For example, diving in script mode gives 8193 | 66 = 8259.
	/// </summary>
	private uint GetFlagsMovimiento()
	{
		uint uFlags = 0U;
		switch (m_pBicho.GetEstadoFisico())
		{
		case CBicho.TEstadoFisico.FST_ANDANDO:
		case CBicho.TEstadoFisico.FST_ESCALANDO:
		case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
		case CBicho.TEstadoFisico.FST_AGACHADO:
		case CBicho.TEstadoFisico.FST_ENCORVADO:
		case CBicho.TEstadoFisico.FST_PEGADO_PARED:
		case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
		case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
		case CBicho.TEstadoFisico.FST_ARRODILLADO:
		case CBicho.TEstadoFisico.FST_TUMBADO:
		case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
		case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
		case CBicho.TEstadoFisico.FST_TREPANDO:
		case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
		case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
		case CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA:
		case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
		case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
		case CBicho.TEstadoFisico.FST_COGIENDO_MURO:
		case CBicho.TEstadoFisico.FST_SOLTANDO_MURO:
		case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
			uFlags |= 9U;
			break;
		case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
			uFlags |= 1U;
			break;
		case CBicho.TEstadoFisico.FST_BUCEANDO:
			uFlags |= 8193U;
			break;
		}
		if (m_ModoGlobal == TModoGlobal.MOD_SCRIPT)
		{
			uFlags |= 66U;
		}
		return uFlags;
	}

	/// <summary>
	/// Crouched and lying both map to TMOV_ALIADO_AGACHADO, and swimming and diving get their own
	/// types. Every other state uses TMOV_ALIADO, which the teleport checks use regardless of
	/// state.
	/// </summary>
	private TTipoMovilidad GetTipoMovilidad()
	{
		TTipoMovilidad result;
		switch (m_pBicho.GetEstadoFisico())
		{
		case CBicho.TEstadoFisico.FST_AGACHADO:
		case CBicho.TEstadoFisico.FST_TUMBADO:
			result = TTipoMovilidad.TMOV_ALIADO_AGACHADO;
			break;
		case CBicho.TEstadoFisico.FST_NADANDO:
			result = TTipoMovilidad.TMOV_ALIADO_ANFIBIO;
			break;
		case CBicho.TEstadoFisico.FST_BUCEANDO:
			result = TTipoMovilidad.TMOV_ALIADO_BUCEANDO;
			break;
		default:
			result = TTipoMovilidad.TMOV_ALIADO;
			break;
		}
		return result;
	}

	/// <summary>
	/// When an order is queued, the action script that matches it is started with that order, and
	/// the queue is reset only afterwards. In every branch the active-script reference is cleared
	/// and the queue slot is returned to defaults.
	/// </summary>
	private void CompruebaEjecutaOrdenUsuarioEnCola()
	{
		if (m_OrdenUsuarioEnCola.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO)
		{
			CAcScript cAcScript = BuscaASPorOrdenUsuario(m_OrdenUsuarioEnCola);
			if (cAcScript != null)
			{
				m_pASActiva = null;
				PonEnEstado_STE_EJECUTANDO_ORDEN_AS(cAcScript, m_OrdenUsuarioEnCola);
			}
			else
			{
				m_pASActiva = null;
			}
			m_OrdenUsuarioEnCola.RellenaValoresPorDefecto();
			return;
		}
		m_OrdenUsuarioEnCola.RellenaValoresPorDefecto();
		m_pASActiva = null;
	}

	/// <summary>
	/// The queue holds one order, so a new order overwrites one still waiting.
	/// </summary>
	private void EncolaOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		m_OrdenUsuarioEnCola.CopyFrom(pOrdenUsuario);
	}

	/// <summary>
	/// Chooses a weapon for a target. Vehicles get the bazooka. With bit 65536 of m_uFlagsChusma
	/// set, the shooter's current weapon is used, or its optimal one if none is selected. Ryan gets
	/// the pistol, and anyone else gets none.
	/// </summary>
	private void SeleccionaArmaSegunTipoBicho(CBicho pBichoTarget)
	{
		IdArma.Val idArma = IdArma.Val.ARMA_NULO;
		TipoBicho tipoBicho = pBichoTarget.GetTipoBicho();
		if (tipoBicho == TipoBicho.TPB_VEHICULO)
		{
			idArma = IdArma.Val.ARMA_ALIADO_BAZOOKA;
		}
		else if ((m_uFlagsChusma & 65536U) != 0U)
		{
			if (m_pDisparador != null)
			{
				if (m_pDisparador.GetTipoArmaSeleccionada() == IdArma.Val.ARMA_NULO)
				{
					m_pDisparador.SeleccionaArmaOptima();
				}
				idArma = m_pDisparador.GetTipoArmaSeleccionada();
			}
		}
		else if (SoyRyan())
		{
			idArma = IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA;
		}
		else
		{
			idArma = IdArma.Val.ARMA_NULO;
		}
		// A chosen weapon without ammo is dropped. It is replaced by the shooter's optimal weapon
		// only when the ally is armed.
		if (idArma != IdArma.Val.ARMA_NULO && m_pDisparador != null && !m_pDisparador.CheckArmaConBalas(idArma))
		{
			idArma = IdArma.Val.ARMA_NULO;
			if (m_pDisparador.EstaArmado())
			{
				m_pDisparador.SeleccionaArmaOptima();
				idArma = m_pDisparador.GetTipoArmaSeleccionada();
			}
		}
		// With no weapon chosen, the current weapon is kept if it is one of the seven fallback
		// types. Otherwise those types are tried in order until SeleccionaArmaTipo succeeds. For
		// example, Ryan with an empty pistol who is not armed ends up trying
		// ARMA_ALIADOSCRIPT_FUSIL first. Nothing happens when m_pDisparador is null.
		if (idArma == IdArma.Val.ARMA_NULO)
		{
			if (m_pDisparador != null && m_pDisparador.GetTipoArmaSeleccionada() != IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL && m_pDisparador.GetTipoArmaSeleccionada() != IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA && m_pDisparador.GetTipoArmaSeleccionada() != IdArma.Val.ARMA_ALEMAN_FUSIL && m_pDisparador.GetTipoArmaSeleccionada() != IdArma.Val.ARMA_ALEMAN_PISTOLA && m_pDisparador.GetTipoArmaSeleccionada() != IdArma.Val.ARMA_ALEMAN_Z && m_pDisparador.GetTipoArmaSeleccionada() != IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO && m_pDisparador.GetTipoArmaSeleccionada() != IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO)
			{
				idArma = IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL;
				if (!m_pDisparador.SeleccionaArmaTipo(idArma))
				{
					idArma = IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA;
					if (!m_pDisparador.SeleccionaArmaTipo(idArma))
					{
						idArma = IdArma.Val.ARMA_ALEMAN_FUSIL;
						if (!m_pDisparador.SeleccionaArmaTipo(idArma))
						{
							idArma = IdArma.Val.ARMA_ALEMAN_PISTOLA;
							if (!m_pDisparador.SeleccionaArmaTipo(idArma))
							{
								idArma = IdArma.Val.ARMA_ALEMAN_Z;
								if (!m_pDisparador.SeleccionaArmaTipo(idArma))
								{
									idArma = IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO;
									if (!m_pDisparador.SeleccionaArmaTipo(idArma))
									{
										idArma = IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO;
										m_pDisparador.SeleccionaArmaTipo(idArma);
									}
								}
							}
						}
					}
				}
			}
		}
		else if (m_pDisparador != null && m_pDisparador.GetTipoArmaSeleccionada() != idArma)
		{
			m_pDisparador.SeleccionaArmaTipo(idArma);
		}
	}

	/// <summary>
	/// Only a bazooka changes the bazooka role. Inserting one with at least one round sets bit 16
	/// of m_uFlagsAQuienVeo and m_bSoyBazokero. Removing a bazooka, or inserting an empty one or
	/// one with null info, clears both. The senses component and the creature's flags are then
	/// updated.
	/// </summary>
	private void ArmaInsertadaOSacadaDelInventario(CBicho _pBichoArma, bool _bInsertada)
	{
		TipoBicho tipoBicho = _pBichoArma.GetTipoBicho();
		if (tipoBicho == TipoBicho.TPB_BAZOOKA)
		{
			bool bConBalas = false;
			if (_bInsertada)
			{
				TInfoArma tinfoArma = (TInfoArma)_pBichoArma.GetInfoEspecial();
				if (tinfoArma != null && tinfoArma.uNumBalas > 0U)
				{
					m_uFlagsAQuienVeo.Set(16);
					m_bSoyBazokero = true;
					bConBalas = true;
				}
			}
			if (!bConBalas)
			{
				m_uFlagsAQuienVeo.Clear(16);
				m_bSoyBazokero = false;
			}
			if (m_pSentidosCh != null)
			{
				m_pSentidosCh.SetTengoBazooka(m_bSoyBazokero);
			}
			PonFlagsEnBicho();
		}
		// Bit 2048 is set on any weapon insert or removal, bazooka or not.
		m_uFlagsChusma |= 2048U;
	}

	/// <summary>
	/// Arming sets bit 2 and restores bit 4096 when the ally was in attack mode before its weapon
	/// was taken. It also clears bit 512, since 4294966783 is all bits except 512. Disarming clears
	/// bit 2 (mask 4294967293) and bit 4096 (mask 4294963199).
	/// </summary>
	private void SetArma(bool Activa)
	{
		if (Activa)
		{
			m_uFlagsChusma |= 2U;
			if (m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma)
			{
				m_uFlagsChusma |= 4096U;
			}
			if ((m_uFlagsChusma & 512U) != 0U)
			{
				m_uFlagsChusma &= 4294966783U;
			}
			// An armed animation file, when one exists, replaces the initial one and its name is
			// kept in m_sAniPosArma. Otherwise, a rifle implied by the initial animation is shown
			// by switching on the "fusil" node.
			string animConArmaChusma = m_pBicho.GetAnimConArmaChusma(m_szAniInicial);
			if (animConArmaChusma.Length > 0)
			{
				m_pBicho.Anim_CargaFicheroAni(animConArmaChusma);
				m_sAniPosArma = animConArmaChusma;
				return;
			}
			if (ArmaInventario.GetIdArmaDelAni(m_pBicho, m_szAniInicial) == IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL)
			{
				m_pBicho.Anim_EnciendeNodo("fusil");
				return;
			}
		}
		else
		{
			m_uFlagsChusma &= 4294967293U;
			m_uFlagsChusma &= 4294963199U;
			// A non-empty m_sAniPosArma marks that an armed animation was loaded, so disarming
			// reloads m_szAniInicial and clears the name. Otherwise the "fusil" node is switched
			// off.
			if (m_sAniPosArma.Length != 0)
			{
				m_pBicho.Anim_CargaFicheroAni(m_szAniInicial);
				m_sAniPosArma = "";
				return;
			}
			if (ArmaInventario.GetIdArmaDelAni(m_pBicho, m_szAniInicial) == IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL)
			{
				m_pBicho.Anim_ApagaNodo("fusil");
			}
		}
	}

	/// <summary>
	/// Resets the body and its dummy, if any, to the default aspect before applying the suit's
	/// aspect. The suit is then taken out of its container's inventory without being put back into
	/// the world, passed to SentenciaBicho, and an event built by STR2FLI from four characters is
	/// fired.
	/// </summary>
	private void PonDisfraz(CBicho pDisfraz)
	{
		TInfoTraje tinfoTraje = (TInfoTraje)pDisfraz.GetInfoEspecial();
		m_pBicho.Anim_SetAspecto(TipoAspecto.ASPECTO_DEFAULT);
		if (m_pBicho.GetDummy() != null)
		{
			m_pBicho.GetDummy().Anim_SetAspecto(TipoAspecto.ASPECTO_DEFAULT);
		}
		m_pBicho.Anim_SetAspecto(tinfoTraje.Aspecto);
		if (m_pBicho.GetDummy() != null)
		{
			m_pBicho.GetDummy().Anim_SetAspecto(tinfoTraje.Aspecto);
		}
		if (pDisfraz.GetBichoContenedorEnElQueEsta() != null)
		{
			pDisfraz.GetBichoContenedorEnElQueEsta().SacaDeInventarioSinInsertarEnMundo(pDisfraz);
		}
		Globals.g_pMundo.SentenciaBicho(pDisfraz);
		Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('E', 'L', 'R', 'D'));
	}

	/// <summary>
	/// Returns false while the ally is on a ladder or climbing, and true in every other state.
	/// </summary>
	private bool EstadoFisicoAtiendeAtropellos()
	{
		bool result = true;
		switch (m_pBicho.GetEstadoFisico())
		{
		case CBicho.TEstadoFisico.FST_ESCALANDO:
		case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
		case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
		case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
		case CBicho.TEstadoFisico.FST_TREPANDO:
			result = false;
			break;
		default:
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// Saves or loads the component instances, the queued order and the action scripts in one fixed
	/// order that both directions share.
	/// </summary>
	public int MiSav(ISavRW _pRW)
	{
		_pRW.savSerialiseInstance<CMuerte>(ref m_pMuerte);
		_pRW.savSerialiseInstance<CGestorDisparador>(ref m_pDisparador);
		_pRW.savSerialiseInstance<CGestorAnimPeaton>(ref m_pGestorAnim);
		_pRW.savSerialiseInstance<CSigueScript>(ref m_pSigueScript);
		_pRW.savSerialiseInstance<CGestorMovimiento>(ref m_pGMov);
		_pRW.savSerialiseInstance<CVigilador>(ref m_pVigilador);
		_pRW.savSerialiseInstance<CRandom>(ref m_pRandom);
		_pRW.savSerialiseInstance<CSentidosChusma>(ref m_pSentidosCh);
		// The verb is stored as a short and read before the save/load function is looked up, so
		// the function matches the loaded verb. Verbs without a function store nothing more.
		m_OrdenUsuarioEnCola.m_Verbo = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_OrdenUsuarioEnCola.m_Verbo);
		TOrdenUsuario.FuncionDeGrabaCargaDelegate funcionDeGrabaCargaDelegate = null;
		TOrdenUsuario.FindFuncionGrabaCargaOrdenPorVerbo(m_OrdenUsuarioEnCola.m_Verbo, ref funcionDeGrabaCargaDelegate);
		if (funcionDeGrabaCargaDelegate != null)
		{
			funcionDeGrabaCargaDelegate(_pRW, m_OrdenUsuarioEnCola);
		}
		if (_pRW.IsWriting())
		{
			// The list is stored as a count followed by an id byte and the script's own data for
			// each script. The active script is stored as a presence flag and then its id byte.
			_pRW.savType(m_ListaAcScript.Cuenta());
			for (LinkedListNode<CAcScript> linkedListNode = m_ListaAcScript.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				CAcScript pAcScript = linkedListNode.Value;
				_pRW.savType((byte)pAcScript.GetId());
				pAcScript.SavEx(_pRW, this);
			}
			if (_pRW.savType(m_pASActiva != null))
			{
				_pRW.savType((byte)m_pASActiva.GetId());
			}
		}
		else
		{
			// Each script is created from its id, loaded and then inserted. After that, the
			// watcher, death and shooter components are linked back to the loaded movement
			// manager.
			uint uNumAcScript = _pRW.savType(0U);
			for (uint i = 0U; i < uNumAcScript; i += 1U)
			{
				IdAS.Val id = (IdAS.Val)_pRW.savType((byte)0);
				CAcScript cAcScript = Ut_CreaASPorId(id);
				cAcScript.SavEx(_pRW, this);
				InsertaAcScript(cAcScript);
			}
			if (m_pVigilador != null)
			{
				m_pVigilador.LigaGestorMovimiento(m_pGMov);
			}
			m_pMuerte.LigaGestorMovimiento(m_pGMov);
			if (m_pDisparador != null)
			{
				m_pGMov.LigaDisparador(m_pDisparador);
			}
			// The active script is found by id among the scripts just inserted, so this has to
			// follow the list load. If the id is ID_AS_NULO, m_pASActiva is left unchanged.
			if (_pRW.savType(false))
			{
				IdAS.Val idASActiva = (IdAS.Val)_pRW.savType((byte)0);
				if (idASActiva != IdAS.Val.ID_AS_NULO)
				{
					m_pASActiva = Ut_BuscaASPorId(idASActiva);
				}
			}
			// After loading, the creature is registered again as TPB_CHUSMA and given
			// m_InfoAliado.
			m_pBicho.SetTipoBicho(TipoBicho.TPB_CHUSMA, null);
			m_pBicho.SetInfoAliado(m_InfoAliado);
			// With bit 131072 set, the shared-view data m_DCH is handed to the senses, watcher and
			// shooter when they exist, and to the creature. Serialise loads m_DCH before it calls
			// MiSav.
			if ((m_uFlagsChusma & 131072U) != 0U)
			{
				if (m_pSentidosCh != null)
				{
					m_pSentidosCh.SetVistaCompartida(true, m_DCH);
				}
				if (m_pVigilador != null)
				{
					m_pVigilador.SetVistaCompartida(true, m_DCH);
				}
				if (m_pDisparador != null)
				{
					m_pDisparador.SetVistaCompartida(true, m_DCH);
				}
				m_pBicho.SetDatosVistaCompartidaChusma(m_DCH);
			}
		}
		return 0;
	}

	/// <summary>
	/// When reading, the variables are cleared before anything is loaded. If the base class does
	/// not report IsOk, no field of this class is read or written, and 0 is returned either way.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (base.IsOk())
		{
			m_bSinInventario = _pRW.savType(m_bSinInventario);
			this.m_szAniInicial = _pRW.savStandardSerialise(m_szAniInicial);
			m_fAlturaColisionNormal = _pRW.savType(m_fAlturaColisionNormal);
			this.m_InfoAliado.Serialise(_pRW);
			m_uFlagsListas = _pRW.savType(m_uFlagsListas);
			m_bActivadoCache = _pRW.savType(m_bActivadoCache);
			this.m_DescPosOrigenImpacto.Serialise(_pRW);
			// Creature references go through savPtr, not savType.
			m_pBichoOrigenImpacto = _pRW.savPtr(m_pBichoOrigenImpacto);
			// Enum fields are stored through byte or uint casts, and the same width must be used
			// in both directions.
			m_EstadoScript = (CAliadoScript.TEstadoScript)_pRW.savType((byte)m_EstadoScript);
			m_SubEstadoScript = (CAliadoScript.TSubEstadoScript)_pRW.savType((byte)m_SubEstadoScript);
			this.m_StScript.Serialise(_pRW);
			m_bHeInterrumpidoScript = _pRW.savType(m_bHeInterrumpidoScript);
			m_bNuncaMasVolverAlScript = _pRW.savType(m_bNuncaMasVolverAlScript);
			m_bAvanzarScript = _pRW.savType(m_bAvanzarScript);
			m_nTimer_STS_ESPERANDO = _pRW.savType(m_nTimer_STS_ESPERANDO);
			m_Angulo_STS_YENDO_A_POSICION = _pRW.savType(m_Angulo_STS_YENDO_A_POSICION);
			m_bAnguloDefinido_STS_YENDO_A_POSICION = _pRW.savType(m_bAnguloDefinido_STS_YENDO_A_POSICION);
			this.m_DescPos_STS_DISPARANDO.Serialise(_pRW);
			m_pBicho_STS_DISPARANDO = _pRW.savPtr(m_pBicho_STS_DISPARANDO);
			m_pBichoTransfer_STS_APOSTANDOSE = _pRW.savPtr(m_pBichoTransfer_STS_APOSTANDOSE);
			m_EstadoLogico_STS_APOSTANDOSE = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_EstadoLogico_STS_APOSTANDOSE);
			m_nTiempo_STS_VIGILANDO_ZONA = _pRW.savType(m_nTiempo_STS_VIGILANDO_ZONA);
			m_nTiempo_SSTS_VIG_ESPERANDO = _pRW.savType(m_nTiempo_SSTS_VIG_ESPERANDO);
			m_nDisparosQuedan = _pRW.savType(m_nDisparosQuedan);
			m_TipoTiempoEspera_STS_VIGILANDO_ZONA = (CAliadoScript.TTiempoEspera)_pRW.savType((byte)m_TipoTiempoEspera_STS_VIGILANDO_ZONA);
			m_iContadorEjecucionPAC = _pRW.savType(m_iContadorEjecucionPAC);
			m_iContadorPAC = _pRW.savType(m_iContadorPAC);
			m_iVeces1PAC = _pRW.savType(m_iVeces1PAC);
			m_iVeces2PAC = _pRW.savType(m_iVeces2PAC);
			_pRW.savSerialiseInstance<ANIM_COSTUMBRISTA_CHUSMA>(ref m_pAnimCostumbrista);
			m_EstadoIndep = (CAliadoScript.TEstadoIndep)_pRW.savType((byte)m_EstadoIndep);
			m_SubEstadoIndep = (CAliadoScript.TSubEstadoIndep)_pRW.savType((byte)m_SubEstadoIndep);
			m_EstadoLogico_STI_APOSTADO = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_EstadoLogico_STI_APOSTADO);
			m_uEventosAPO = _pRW.savType(m_uEventosAPO);
			m_Angulo_STI_APOSTADO = _pRW.savType(m_Angulo_STI_APOSTADO);
			this.m_TargetVisto_STI_APOSTADO.Serialise(_pRW);
			this.m_DescPosSonidoAPO.Serialise(_pRW);
			m_uTimerAPO = _pRW.savType(m_uTimerAPO);
			m_uTiempoEsperaTrasDisparoGiro_APO = _pRW.savType(m_uTiempoEsperaTrasDisparoGiro_APO);
			this.m_DescPos_STI_APOSTADO_VENTANA.Serialise(_pRW);
			m_nTiempo_STI_APOSTADO_VENTANA = _pRW.savType(m_nTiempo_STI_APOSTADO_VENTANA);
			this.m_TargetVisto_STI_APOSTADO_VENTANA.Serialise(_pRW);
			m_pBichoVentana_STI_APOSTADO_VENTANA = _pRW.savPtr(m_pBichoVentana_STI_APOSTADO_VENTANA);
			this.m_TargetVisto_STI_DISPARANDO.Serialise(_pRW);
			m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO = _pRW.savType(m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO);
			m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR = _pRW.savType(m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR);
			m_nTiempoSec_STI_RYAN_SIENDO_CURADO = _pRW.savType(m_nTiempoSec_STI_RYAN_SIENDO_CURADO);
			m_pBicho_STI_MATANDO_A_BICHO = _pRW.savPtr(m_pBicho_STI_MATANDO_A_BICHO);
			m_uEventosGHS = _pRW.savType(m_uEventosGHS);
			this.m_DescPosSonidoGHS.Serialise(_pRW);
			this.m_TargetVistoGHS.Serialise(_pRW);
			m_uTimerGHS = _pRW.savType(m_uTimerGHS);
			m_uEventosPRI = _pRW.savType(m_uEventosPRI);
			m_uTimerPRI = _pRW.savType(m_uTimerPRI);
			this.m_DescPosSonidoPRI.Serialise(_pRW);
			this.m_TargetVistoPRI.Serialise(_pRW);
			this.m_TargetALiberar.Serialise(_pRW);
			m_bTengoQueBorrarFlagLibre = _pRW.savType(m_bTengoQueBorrarFlagLibre);
			m_EstadoEjecutandoOrden = (CAliadoScript.TEstadoEjecutandoOrden)_pRW.savType((byte)m_EstadoEjecutandoOrden);
			m_SubEstadoEjecutandoOrden = (CAliadoScript.TSubEstadoEjecutandoOrden)_pRW.savType((byte)m_SubEstadoEjecutandoOrden);
			m_ModoGlobal = (CAliadoScript.TModoGlobal)_pRW.savType((byte)m_ModoGlobal);
			m_bFinDeEstado_Pendiente = _pRW.savType(m_bFinDeEstado_Pendiente);
			this.m_szPosPredefInicial = _pRW.savStandardSerialise(m_szPosPredefInicial);
			m_EstadoLogicoInicial = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_EstadoLogicoInicial);
			m_bSoyBazokero = _pRW.savType(m_bSoyBazokero);
			this.m_nFlagsVisibilidad.Serialise(_pRW);
			m_iTipoChusma = _pRW.savType(m_iTipoChusma);
			// m_uFlagsChusma is stored here, so the bits that SetArma, ActualizaInfoAliado and
			// weapon selection test carry over a save and load.
			m_uFlagsChusma = _pRW.savType(m_uFlagsChusma);
			this.m_TipoParametrico.Serialise(_pRW);
			this.m_DCH.Serialise(_pRW);
			m_uGrupoVistaGlobal = _pRW.savType(m_uGrupoVistaGlobal);
			this.m_uFlagsAQuienVeo.Serialise(_pRW);
			m_uFlagsCursor = _pRW.savType(m_uFlagsCursor);
			m_uEventoCuracion = _pRW.savType(m_uEventoCuracion);
			this.m_InfoChusma.Serialise(_pRW);
			m_bParapetoDestruido = _pRW.savType(m_bParapetoDestruido);
			m_uTiempoEnModoAtontado = _pRW.savType(m_uTiempoEnModoAtontado);
			m_uTiempoEnModoEmpujado = _pRW.savType(m_uTiempoEnModoEmpujado);
			m_uContadorTicksModoAtontado = _pRW.savType(m_uContadorTicksModoAtontado);
			m_uTicksTotalesModoAtontado = _pRW.savType(m_uTicksTotalesModoAtontado);
			m_uEventoQueLanzaAlSerLiberado = _pRW.savType(m_uEventoQueLanzaAlSerLiberado);
			m_SiguienteEstado_MOD_ATONTADO = (CAliadoScript.TEstadosAtontado)_pRW.savType((byte)m_SiguienteEstado_MOD_ATONTADO);
			m_TipoAtontamiento = (CAliadoScript.TTipoAtontamiento)_pRW.savType((byte)m_TipoAtontamiento);
			m_SiguienteEstado_MOD_ATADO_Y_AMORDAZADO = (CAliadoScript.TEstadosAtadoYAmordazado)_pRW.savType((byte)m_SiguienteEstado_MOD_ATADO_Y_AMORDAZADO);
			m_uContadorTicksModoAtado = _pRW.savType(m_uContadorTicksModoAtado);
			m_bAcuchillable = _pRW.savType(m_bAcuchillable);
			m_pBichoAcechandoSigiloso = _pRW.savPtr(m_pBichoAcechandoSigiloso);
			m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = _pRW.savType(m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma);
			m_iContadorLSA = _pRW.savType(m_iContadorLSA);
			m_bQuitarAlFinalLSA = _pRW.savType(m_bQuitarAlFinalLSA);
			m_bInteractuable = _pRW.savType(m_bInteractuable);
			m_uEventoAlInteractuar = _pRW.savType(m_uEventoAlInteractuar);
			m_iTimerVentanaDramatica = _pRW.savType(m_iTimerVentanaDramatica);
			m_iNumVentanaDramatica = _pRW.savType(m_iNumVentanaDramatica);
			m_bHayVentanaDramatica = _pRW.savType(m_bHayVentanaDramatica);
			m_iTimerTicksIgnorarAvisoAtropello = _pRW.savType(m_iTimerTicksIgnorarAvisoAtropello);
			m_bCivilConHuidaLocal = _pRW.savType(m_bCivilConHuidaLocal);
			this.m_szPosHuida = _pRW.savStandardSerialise(m_szPosHuida);
			this.m_sAniPosArma = _pRW.savStandardSerialise(m_sAniPosArma);
			m_iContadorTicksAntesDeHuirDisfrazado = _pRW.savType(m_iContadorTicksAntesDeHuirDisfrazado);
			m_bScriptTrasScript = _pRW.savType(m_bScriptTrasScript);
			m_ModoGlobalEstadoAnterior = (CAliadoScript.TModoGlobal)_pRW.savType((byte)m_ModoGlobalEstadoAnterior);
			m_bComienzaRezando = _pRW.savType(m_bComienzaRezando);
			m_nTimerLamaRezo = _pRW.savType(m_nTimerLamaRezo);
			// MiSav runs last because its load step uses m_uFlagsChusma, m_DCH and m_InfoAliado,
			// which are restored above.
			this.MiSav(_pRW);
		}
		return 0;
	}
}
