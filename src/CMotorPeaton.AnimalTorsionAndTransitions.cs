/*
 * Runs the per-frame and transition steps of a pedestrian motor. For walrus or crocodile bodies it
 * eases seven torsion angles toward targets and pushes them to the animation. It also picks water
 * advance modes and records the registry state. Climbing, fence and facade transitions come in
 * begin/end pairs: the begin step widens the render radius to 8 and the end step restores
 * m_fRadioVolRender. The end-of-climb placements stage a position in m_EstadoEstaticoDinamico,
 * then commit it before changing state. Several completion handlers close the current order with
 * DaOrdenPorCumplida.
 */
using System;

public partial class CMotorPeaton : CMotor
{
	/// <summary>
	/// Updates only while swimming, diving or walking, so the angles freeze in any other physical
	/// state. Index 0 is pitch, whose target comes from CalculaInclinacionAnimal. Indices 1–6 get
	/// targets here from the turn rate. Every index then moves its current value toward its target
	/// by a bounded step.
	/// </summary>
	private void Run_TorsionAnimal_Morsa()
	{
		float fVelGiro = m_VelAngActual.GetRadianes();
		bool bNadandoOAndando = m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO;
		if (bNadandoOAndando)
		{
			for (uint uHueso = 0u; uHueso < 7; uHueso++)
			{
				if (uHueso != 0)
				{
					// Past the per-bone maximum turn rate, the target saturates at ±max torsion,
					// with the sign of the turn.
					if (MathF.Abs(fVelGiro) > m_afMaxVelAngTorsionMorsa[uHueso])
					{
						if (fVelGiro > 0f)
						{
							m_afDestTorsionMorsa[uHueso] = m_afMaxTorsionMorsa[uHueso];
						}
						else
						{
							m_afDestTorsionMorsa[uHueso] = 0f - m_afMaxTorsionMorsa[uHueso];
						}
					}
					else
					{
						// The target scales linearly with turn rate. For example, max torsion 0.4,
						// max rate 2 and rate 1 give 0.4·1/2 = 0.2.
						m_afDestTorsionMorsa[uHueso] = m_afMaxTorsionMorsa[uHueso] * fVelGiro / m_afMaxVelAngTorsionMorsa[uHueso];
					}
					// Bones 1 and 2 twist against the turn: a target of 0.2 becomes -0.2.
					if (uHueso == 1 || uHueso == 2)
					{
						m_afDestTorsionMorsa[uHueso] = 0f - m_afDestTorsionMorsa[uHueso];
					}
				}
				float fDiferencia = m_afDestTorsionMorsa[uHueso] - m_afCurrTorsionMorsa[uHueso];
				// There are three step sizes. A gap larger than the bone's acceleration moves by
				// that acceleration. A gap that is smaller but above 0.017453292 rad (π/180) moves
				// by that amount. Anything smaller snaps. Example with acceleration 0.1 and gap
				// 0.05: two steps of 0.01745 leave about 0.015, which then snaps. The pose
				// therefore slows down near the target and never overshoots.
				if (MathF.Abs(fDiferencia) > m_afAceleracionTorsionMorsa[uHueso])
				{
					if (fDiferencia > 0f)
					{
						m_afCurrTorsionMorsa[uHueso] += m_afAceleracionTorsionMorsa[uHueso];
					}
					else
					{
						m_afCurrTorsionMorsa[uHueso] -= m_afAceleracionTorsionMorsa[uHueso];
					}
				}
				else if (MathF.Abs(fDiferencia) > 0.017453292f)
				{
					if (fDiferencia > 0f)
					{
						m_afCurrTorsionMorsa[uHueso] += 0.017453292f;
					}
					else
					{
						m_afCurrTorsionMorsa[uHueso] -= 0.017453292f;
					}
				}
				else
				{
					m_afCurrTorsionMorsa[uHueso] = m_afDestTorsionMorsa[uHueso];
				}
			}
			// Pitch goes to the shared inclination setter, and the six body torsions go to the
			// walrus-specific setter.
			m_pBicho.Anim_SetInclinacionAnimal(m_afCurrTorsionMorsa[0]);
			m_pBicho.Anim_SetTorsionMorsa(m_afCurrTorsionMorsa[1], m_afCurrTorsionMorsa[2], m_afCurrTorsionMorsa[3], m_afCurrTorsionMorsa[4], m_afCurrTorsionMorsa[5], m_afCurrTorsionMorsa[6]);
		}
	}

	/// <summary>
	/// Uses the same easing as the walrus routine, over the crocodile arrays and the crocodile
	/// torsion setter. A change to one routine must be mirrored in the other to keep the two
	/// consistent.
	/// </summary>
	private void Run_TorsionAnimal_Cocodrilo()
	{
		float fVelGiro = m_VelAngActual.GetRadianes();
		bool bNadandoOAndando = m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO;
		if (bNadandoOAndando)
		{
			for (uint uHueso = 0u; uHueso < 7; uHueso++)
			{
				if (uHueso != 0)
				{
					if (MathF.Abs(fVelGiro) > m_afMaxVelAngTorsionCocodrilo[uHueso])
					{
						if (fVelGiro > 0f)
						{
							m_afDestTorsionCocodrilo[uHueso] = m_afMaxTorsionCocodrilo[uHueso];
						}
						else
						{
							m_afDestTorsionCocodrilo[uHueso] = 0f - m_afMaxTorsionCocodrilo[uHueso];
						}
					}
					else
					{
						m_afDestTorsionCocodrilo[uHueso] = m_afMaxTorsionCocodrilo[uHueso] * fVelGiro / m_afMaxVelAngTorsionCocodrilo[uHueso];
					}
					if (uHueso == 1 || uHueso == 2)
					{
						m_afDestTorsionCocodrilo[uHueso] = 0f - m_afDestTorsionCocodrilo[uHueso];
					}
				}
				float fDiferencia = m_afDestTorsionCocodrilo[uHueso] - m_afCurrTorsionCocodrilo[uHueso];
				if (MathF.Abs(fDiferencia) > m_afAceleracionTorsionCocodrilo[uHueso])
				{
					if (fDiferencia > 0f)
					{
						m_afCurrTorsionCocodrilo[uHueso] += m_afAceleracionTorsionCocodrilo[uHueso];
					}
					else
					{
						m_afCurrTorsionCocodrilo[uHueso] -= m_afAceleracionTorsionCocodrilo[uHueso];
					}
				}
				else if (MathF.Abs(fDiferencia) > 0.017453292f)
				{
					if (fDiferencia > 0f)
					{
						m_afCurrTorsionCocodrilo[uHueso] += 0.017453292f;
					}
					else
					{
						m_afCurrTorsionCocodrilo[uHueso] -= 0.017453292f;
					}
				}
				else
				{
					m_afCurrTorsionCocodrilo[uHueso] = m_afDestTorsionCocodrilo[uHueso];
				}
			}
			m_pBicho.Anim_SetInclinacionAnimal(m_afCurrTorsionCocodrilo[0]);
			m_pBicho.Anim_SetTorsionCocodrilo(m_afCurrTorsionCocodrilo[1], m_afCurrTorsionCocodrilo[2], m_afCurrTorsionCocodrilo[3], m_afCurrTorsionCocodrilo[4], m_afCurrTorsionCocodrilo[5], m_afCurrTorsionCocodrilo[6]);
		}
	}

	/// <summary>
	/// Maps swimming or diving to the animal-specific advance mode. Other physical states, and a
	/// motor with no torsionable animal, leave the advance mode unchanged.
	/// </summary>
	private void GestionaCambioDeModoDeAvance_AnimalTorsionable()
	{
		if (m_enmTipoAnimalTorsionable != CMotorPeaton.TTipoAnimalTorsionable.TAT_NINGUNO)
		{
			CBicho.TEstadoFisico tEstadoFisico = m_pBicho.GetEstadoFisico();
			if (tEstadoFisico == CBicho.TEstadoFisico.FST_NADANDO)
			{
				switch (m_enmTipoAnimalTorsionable)
				{
				case CMotorPeaton.TTipoAnimalTorsionable.TAT_MORSA:
					m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO_MORSA);
					break;
				case CMotorPeaton.TTipoAnimalTorsionable.TAT_COCODRILO:
					m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO_COCODRILO);
					break;
				}
			}
			else if (tEstadoFisico == CBicho.TEstadoFisico.FST_BUCEANDO)
			{
				switch (m_enmTipoAnimalTorsionable)
				{
				case CMotorPeaton.TTipoAnimalTorsionable.TAT_MORSA:
					m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_MORSA);
					break;
				case CMotorPeaton.TTipoAnimalTorsionable.TAT_COCODRILO:
					m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_COCODRILO);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets only the pitch target (index 0): atan(height difference / horizontal XY distance). For
	/// example, a rise of 10 over 10 units gives π/4. With a horizontal distance of zero and a
	/// nonzero rise, the float division yields ±infinity and Atan returns ±π/2.
	/// </summary>
	private void CalculaInclinacionAnimal(TVector3 pDestino)
	{
		if (m_enmTipoAnimalTorsionable != CMotorPeaton.TTipoAnimalTorsionable.TAT_NINGUNO)
		{
			float fDesnivel = pDestino.z - m_pBicho.m_DescPos.Posicion.z;
			float fDistHorizontal = GlobalMembers.DistVectorXY(m_pBicho.m_DescPos.Posicion, pDestino);
			switch (m_enmTipoAnimalTorsionable)
			{
			case CMotorPeaton.TTipoAnimalTorsionable.TAT_MORSA:
				m_afDestTorsionMorsa[0] = MathF.Atan(fDesnivel / fDistHorizontal);
				break;
			case CMotorPeaton.TTipoAnimalTorsionable.TAT_COCODRILO:
				m_afDestTorsionCocodrilo[0] = MathF.Atan(fDesnivel / fDistHorizontal);
				break;
			}
		}
	}

	/// <summary>
	/// Activity code 19 from the registry keeps the previous m_uTipoActividad instead of
	/// overwriting it. The registry's bActivo mirrors into flag bit 1, and SubRuns reads the same
	/// bActivo.
	/// </summary>
	private void ActualizaEstado(uint uEstado)
	{
		m_uEstado = uEstado;
		uint uActividad = CMotorPeaton.RegistroEstados[uEstado].uActividad;
		if (uActividad != 19)
		{
			m_uTipoActividad = uActividad;
		}
		if (CMotorPeaton.RegistroEstados[uEstado].bActivo)
		{
			ActivaFlags(1u);
		}
		else
		{
			DesactivaFlags(1u);
		}
	}

	/// <summary>
	/// Only the 3D-free activity consumes the key flags here. It clears them each call, and the
	/// turbo key is latched into the initiative flag before being reset, so a press counts for one
	/// call.
	/// </summary>
	private void SubRunsActividad()
	{
		CMotorPeaton.TipoActividad tipoActividad = (CMotorPeaton.TipoActividad)m_uTipoActividad;
		if (tipoActividad == CMotorPeaton.TipoActividad.ACTIVIDAD_3DFREE)
		{
			m_bRunAceleradoTeclas = false;
			m_bRunGiradoTeclas = false;
			m_bZMovidaTeclas = false;
			m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
			m_bTeclaTurbo = false;
		}
	}

	/// <summary>
	/// Dispatches to the current state's sub-run delegate. Inactive states skip it.
	/// </summary>
	private void SubRuns()
	{
		if (CMotorPeaton.RegistroEstados[m_uEstado].bActivo)
		{
			CMotorPeaton.RegistroEstados[m_uEstado].PFSubRun(this);
		}
	}

	/// <summary>
	/// Collision height and render height are set separately. The selection zone becomes either a
	/// puddle shape of size 30 or a cylinder of radius 10 as tall as the new collision height.
	/// </summary>
	private void CambiaAlturaBicho(float fNuevaAltura, float fNuevaAlturaRender, bool bCharco)
	{
		m_pBicho.GetVolColision().SetAltura(fNuevaAltura);
		m_pBicho.Anim_SetAlturaVolRender(fNuevaAlturaRender);
		if (bCharco)
		{
			m_pBicho.CambiaZonaSeleccionCharco(30);
		}
		else
		{
			m_pBicho.CambiaZonaSeleccionCilindro(10f, fNuevaAltura);
		}
	}

	/// <summary>
	/// Begin hooks pair with the Finaliza hooks below. The radius they set is undone only by the
	/// matching end hook.
	/// </summary>
	private void ComienzaActividadEscalada()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
	}

	/// <summary>
	/// Dropping the ladder reference here is why the end-of-climb placement calls this last: it
	/// still reads m_pEscala for the climber counters.
	/// </summary>
	private void FinalizaActividadEscalada()
	{
		m_pEscala = null;
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
	}

	private void ComienzaActividadEscaladaGancho()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
	}

	private void FinalizaActividadEscaladaGancho()
	{
		m_pGancho = null;
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
	}

	/// <summary>
	/// Pins the visual reference at the current position. The matching end hook removes the pin.
	/// </summary>
	private void ComienzaEncaramateAVallaDesdeFachada()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
		m_pBicho.Anim_FijarVisualDinamico_Ref(m_pBicho.m_DescPos.Posicion);
	}

	/// <summary>
	/// Needs m_pFachada set. It unregisters the creature from that facade and clears both the
	/// motor's and the creature's facade reference.
	/// </summary>
	private void FinalizaEncaramateAVallaDesdeFachada()
	{
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pFachada.DelBicho(m_pBicho);
		m_pFachada = null;
		m_pBicho.SetFachadaEnLaQueEsta(null);
	}

	/// <summary>
	/// The visual pin is skipped when the creature is on a facade for which EsFachadaTxiki is true.
	/// With no facade, it is pinned.
	/// </summary>
	private void ComienzaSalidaPorArribaDeFachada()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
		if (m_pBicho.GetFachadaEnLaQueEsta() == null || !m_pBicho.GetFachadaEnLaQueEsta().EsFachadaTxiki())
		{
			m_pBicho.Anim_FijarVisualDinamico_Ref(m_pBicho.m_DescPos.Posicion);
		}
	}

	/// <summary>
	/// Unlike the other end hooks, this one also clears the angle pin and detaches from the facade.
	/// </summary>
	private void FinalizaSalidaPorArribaDeFachada()
	{
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
		m_pFachada.DelBicho(m_pBicho);
		m_pFachada = null;
		m_pBicho.SetFachadaEnLaQueEsta(null);
	}

	private void ComienzaEntradaPorArribaDeFachada()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
		m_pBicho.Anim_FijarVisualDinamico_Ref(m_pBicho.m_DescPos.Posicion);
	}

	private void FinalizaEntradaPorArribaDeFachada()
	{
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
	}

	private void ComienzaPegatePorValla()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
		m_pBicho.Anim_FijarVisualDinamico_Ref(m_pBicho.m_DescPos.Posicion);
	}

	private void FinalizaPegatePorValla()
	{
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
	}

	private void ComienzaPasaPorVallaAEscala()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
		m_pBicho.Anim_FijarVisualDinamico_Ref(m_pBicho.m_DescPos.Posicion);
	}

	private void FinalizaPasaPorVallaAEscala()
	{
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
	}

	private void ComienzaPasaPorVallaAGancho()
	{
		m_pBicho.Anim_SetRadioVolRender(8f);
		m_pBicho.Anim_FijarVisualDinamico_Ref(m_pBicho.m_DescPos.Posicion);
	}

	private void FinalizaPasaPorVallaAGancho()
	{
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
	}

	/// <summary>
	/// Places the creature on top after a climb. One path handles a ladder deployed over a fence.
	/// The other steps the creature 22 units off the wall along its normal.
	/// </summary>
	private void FinalizaEncaramamientoEscalar()
	{
		TVector2 vDireccion = default(TVector2);
		TPared pPared = null;
		float fLambdaSalida = 0f;
		TInfoEscala tInfoEscala = ((m_pEscala != null) ? ((TInfoEscala)m_pEscala.GetInfoEspecial()) : null);
		if (tInfoEscala != null && tInfoEscala.EstaDesplegadaSobreValla())
		{
			TVector2 vFinal = default(TVector2);
			TVector2 pPuntoA = default(TVector2);
			TVector2 vPuntoB = default(TVector2);
			// The foot point is the projection onto the ladder's descent wall. The direction is
			// that wall's vector rotated by 90° as (-y, x). For example, a wall vector (10,0)
			// gives (0,10).
			UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(m_pBicho.m_DescPos.Posicion, tInfoEscala.GetParedBajada().GetCoordFinal(), tInfoEscala.GetParedBajada().GetCoordInicial(), ref vPuntoB, 0f);
			GlobalMembers.SubVector(ref vFinal, tInfoEscala.GetParedBajada().GetCoordFinal(), tInfoEscala.GetParedBajada().GetCoordInicial());
			vDireccion = new TVector2(0f - vFinal.y, vFinal.x);
			// Finds how far along the direction the upper sector is left and which wall is
			// crossed. Without that wall or its twin the method returns with no state change, so
			// the creature stays in its current state.
			fLambdaSalida = tInfoEscala.GetSectorAlto().GetMapa().GetLambdaSalidaSector(tInfoEscala.GetSectorAlto(), vPuntoB, vDireccion, ref pPared);
			if (pPared == null || pPared.GetGemela() == null)
			{
				return;
			}
			GlobalMembers.ScaleVector(ref vDireccion, vDireccion, fLambdaSalida);
			GlobalMembers.AddVector(ref pPuntoA, vPuntoB, vDireccion);
			DefsMotores.SeparaParedSinSalirseDelSector(pPared.GetGemela(), pPuntoA, MathF.Abs(-22.14f), ref m_EstadoEstaticoDinamico.Posicion);
			m_EstadoEstaticoDinamico.Posicion = tInfoEscala.GetPuntoAlto();
			m_EstadoEstaticoDinamico.pSector = tInfoEscala.GetSectorAlto();
			// Scaling by lambda keeps the heading, so the creature faces away from the descent
			// wall.
			m_EstadoEstaticoDinamico.Ang.SetFromVector(vDireccion.x, vDireccion.y);
			m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
			m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
			// Order matters: commit the position, recompute the physical state, then set the anim
			// mode and the reached state. The counters are decremented before
			// FinalizaActividadEscalada clears m_pEscala.
			ConfirmaEstaticoDinamicoLineal();
			RecalculaEstadoFisico();
			SetAnimModoHorizontalParado();
			SetEstadoSTIN_PUNTOALCANZADO();
			if (m_pEscala != null)
			{
				if (m_bSubiendo)
				{
					tInfoEscala.DecNumBichosSubiendo();
				}
				else
				{
					tInfoEscala.DecNumBichosBajando();
				}
			}
			FinalizaActividadEscalada();
			return;
		}
		TPared tPared;
		// With no ladder, the reference wall is the twin of m_pPared.
		if (m_pEscala != null)
		{
			tPared = tInfoEscala.GetParedBajada();
		}
		else
		{
			tPared = m_pPared.GetGemela();
		}
		// The wall normal, normalized and scaled, gives a fixed 22-unit step off the wall.
		MapaDefs.HallaNormal(ref vDireccion, tPared.VecPared);
		GlobalMembers.NormalizeVector(ref vDireccion);
		GlobalMembers.ScaleVector(ref vDireccion, vDireccion, 22f);
		m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + vDireccion.x;
		m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + vDireccion.y;
		// If the stepped point leaves the wall's sector, it is cut back to the exit point along
		// the same direction. For example, lambda 0.5 gives 11 units. It is then pulled toward the
		// sector centroid so it lies inside.
		if (!tPared.GetSector().PuntoEnSector(m_EstadoEstaticoDinamico.Posicion))
		{
			fLambdaSalida = tPared.GetSector().GetMapa().GetLambdaSalidaSector(tPared.GetSector(), m_pBicho.m_DescPos.Posicion, vDireccion, ref pPared);
			m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + fLambdaSalida * vDireccion.x;
			m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + fLambdaSalida * vDireccion.y;
			DefsMotores.TiraHaciaCentroide(ref m_EstadoEstaticoDinamico.Posicion, tPared.GetSector());
		}
		// The height comes from the sector floor at the final XY, not from the creature's current
		// z.
		m_EstadoEstaticoDinamico.Posicion.z = tPared.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
		m_EstadoEstaticoDinamico.pSector = tPared.GetSector();
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		ConfirmaEstaticoDinamicoLineal();
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		SetEstadoSTIN_PUNTOALCANZADO();
		if (m_pEscala != null)
		{
			if (m_bSubiendo)
			{
				tInfoEscala.DecNumBichosSubiendo();
			}
			else
			{
				tInfoEscala.DecNumBichosBajando();
			}
		}
		FinalizaActividadEscalada();
	}

	/// <summary>
	/// Same placement as the ladder version, using the hook's data. It has no climber counters to
	/// decrement.
	/// </summary>
	private void FinalizaEncaramamientoEscalarGancho()
	{
		TVector2 vDireccion = default(TVector2);
		TPared pPared = null;
		float fLambdaSalida = 0f;
		TInfoGancho tInfoGancho = ((m_pGancho != null) ? ((TInfoGancho)m_pGancho.GetInfoEspecial()) : null);
		if (tInfoGancho != null && tInfoGancho.EstaColgadoAValla())
		{
			TVector2 vFinal = default(TVector2);
			TVector2 pPuntoA = default(TVector2);
			TVector2 vPuntoB = default(TVector2);
			UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(m_pBicho.m_DescPos.Posicion, tInfoGancho.GetParedBajada().GetCoordFinal(), tInfoGancho.GetParedBajada().GetCoordInicial(), ref vPuntoB, 0f);
			GlobalMembers.SubVector(ref vFinal, tInfoGancho.GetParedBajada().GetCoordFinal(), tInfoGancho.GetParedBajada().GetCoordInicial());
			vDireccion = new TVector2(0f - vFinal.y, vFinal.x);
			fLambdaSalida = tInfoGancho.GetSectorAlto().GetMapa().GetLambdaSalidaSector(tInfoGancho.GetSectorAlto(), vPuntoB, vDireccion, ref pPared);
			if (pPared == null || pPared.GetGemela() == null)
			{
				return;
			}
			GlobalMembers.ScaleVector(ref vDireccion, vDireccion, fLambdaSalida);
			GlobalMembers.AddVector(ref pPuntoA, vPuntoB, vDireccion);
			DefsMotores.SeparaParedSinSalirseDelSector(pPared.GetGemela(), pPuntoA, MathF.Abs(-22.14f), ref m_EstadoEstaticoDinamico.Posicion);
			m_EstadoEstaticoDinamico.Posicion = tInfoGancho.GetPuntoAlto();
			m_EstadoEstaticoDinamico.pSector = tInfoGancho.GetSectorAlto();
			m_EstadoEstaticoDinamico.Ang.SetFromVector(vDireccion.x, vDireccion.y);
			m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
			m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
			ConfirmaEstaticoDinamicoLineal();
			RecalculaEstadoFisico();
			SetAnimModoHorizontalParado();
			SetEstadoSTIN_PUNTOALCANZADO();
			FinalizaActividadEscaladaGancho();
			return;
		}
		TPared tPared;
		if (m_pGancho != null)
		{
			tPared = tInfoGancho.GetParedBajada();
		}
		else
		{
			tPared = m_pPared.GetGemela();
		}
		MapaDefs.HallaNormal(ref vDireccion, tPared.VecPared);
		GlobalMembers.NormalizeVector(ref vDireccion);
		GlobalMembers.ScaleVector(ref vDireccion, vDireccion, 22f);
		m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + vDireccion.x;
		m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + vDireccion.y;
		if (!tPared.GetSector().PuntoEnSector(m_EstadoEstaticoDinamico.Posicion))
		{
			fLambdaSalida = tPared.GetSector().GetMapa().GetLambdaSalidaSector(tPared.GetSector(), m_pBicho.m_DescPos.Posicion, vDireccion, ref pPared);
			m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + fLambdaSalida * vDireccion.x;
			m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + fLambdaSalida * vDireccion.y;
			DefsMotores.TiraHaciaCentroide(ref m_EstadoEstaticoDinamico.Posicion, tPared.GetSector());
		}
		m_EstadoEstaticoDinamico.Posicion.z = tPared.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
		m_EstadoEstaticoDinamico.pSector = tPared.GetSector();
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		ConfirmaEstaticoDinamicoLineal();
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		SetEstadoSTIN_PUNTOALCANZADO();
		FinalizaActividadEscaladaGancho();
	}

	/// <summary>
	/// Chooses the dying state from the current activity. Swimming dies in water only when the
	/// difficulty level is not 0; at level 0 the creature uses the normal dying state. Cable and
	/// gutter deaths allow the body to sink. The default case dies, goes straight to dead and
	/// closes the order.
	/// </summary>
	private void SetEstadoMuriendo()
	{
		CMotorPeaton.TipoActividad tipoActividad = (CMotorPeaton.TipoActividad)m_uTipoActividad;
		switch (tipoActividad)
		{
		case CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL:
			if (m_ModoHorizontalMotor == CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO && Dificultad.GetNivelDificultadActual() != 0)
			{
				SetEstadoSTIN_MURIENDO_EN_AGUA();
			}
			else
			{
				SetEstadoSTIN_MURIENDO();
			}
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO:
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ESQUINA:
		case CMotorPeaton.TipoActividad.ACTIVIDAD_PEGADO_PARED:
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ESTATICA:
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ARRASTRANDO_CABLE_GARFIO:
			SetEstadoSTIN_MURIENDO();
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CABLE:
			SetEstadoSTIN_COLGADO_CABLE_MURIENDO();
			m_bMuertoAguaPuedeHundirse = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CANALON:
			SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAYENDO();
			m_bMuertoAguaPuedeHundirse = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_TREPANDO_POSTE:
			SetEstadoSTIN_TREPANDO_POSTE_MURIENDO();
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ESCALANDO:
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO:
			SetEstadoSTIN_ESCALANDO_MURIENDO();
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_FACHADA:
			SetEstadoMuriendo_Fachada();
			break;
		default:
			SetEstadoSTIN_MURIENDO();
			SetEstadoSTIN_MUERTO();
			DaOrdenPorCumplida();
			break;
		}
	}

	private void SetEstadoMuriendo_Fachada()
	{
		SetEstadoSTIN_MURIENDO_EN_FACHADA();
	}

	/// <summary>
	/// Swimming uses the FINGOTOVEL swimming variant here as well. Any other horizontal mode,
	/// besides walking, leaves the state unchanged.
	/// </summary>
	private void SetEstadoFrenando()
	{
		switch (m_ModoHorizontalMotor)
		{
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
			SetEstadoSTIN_FRENANDO_FINGOTOVEL_NADANDO();
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
			SetEstadoSTIN_FRENANDO();
			break;
		}
	}

	private void SetEstadoFrenando_FINGOTOVEL()
	{
		switch (m_ModoHorizontalMotor)
		{
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
			SetEstadoSTIN_FRENANDO_FINGOTOVEL_NADANDO();
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
			SetEstadoSTIN_FRENANDO_FINGOTOVEL();
			break;
		}
	}

	/// <summary>
	/// Bit 0 marks a recent autotransfer and m_ucTimeAutotransferReciente counts calls down. When
	/// the count reaches zero, mask 254 clears only bit 0 and the autotransfer sector is dropped.
	/// For example, a count of 3 clears on the third call.
	/// </summary>
	private void GestionaFlagsAccionesRecientes()
	{
		if ((m_ucAccionesRecientes & 1) != 0)
		{
			m_ucTimeAutotransferReciente--;
			if (m_ucTimeAutotransferReciente == 0)
			{
				uint uMascara = 254u;
				m_ucAccionesRecientes &= (byte)uMascara;
				m_pSectorAutotransfer = null;
			}
		}
	}

	/// <summary>
	/// Ignored while m_bPalmando is set. ModoNadarValido may adjust the target position through
	/// ref, and a null sector ends in the failed state. Otherwise the destination lies straight
	/// above the creature at the water surface z of the current scenario.
	/// </summary>
	private void Emerge_Interna(TVector3 Pos, bool bSalirANadar, int iEscenarioFinal)
	{
		if (m_bPalmando)
		{
			return;
		}
		m_bOrdenActualFallara = false;
		m_bTransferirAlEmerger = bSalirANadar;
		m_v3PosFinalEmerger = Pos;
		m_pSectorFinalEmerger = ModoNadarValido(ref m_v3PosFinalEmerger, iEscenarioFinal);
		int iEscenarioActual = m_pBicho.GetSector().GetIndiceEscenario();
		if (m_pSectorFinalEmerger != null)
		{
			m_v3PosFinalEmerger.z = m_pSectorFinalEmerger.GetAltura(m_v3PosFinalEmerger);
			m_Destino = m_pBicho.m_DescPos.Posicion;
			m_Destino.z = Globals.g_pMundo.GetDescEscenario(iEscenarioActual).GetZSuperficie(m_pSectorFinalEmerger, m_v3PosFinalEmerger);
			// A free sequence is removed before emerging so that the speed and turn settings take
			// effect.
			if (CMotorPeaton.RegistroEstados[m_uEstado].SecuenciaLibre())
			{
				QuitaSecuenciaLibre();
			}
			SetVel(m_pBicho.GetVelocidadBucear());
			SetVelGiro(TAngulo.MakeAnguloGrados(3f));
			// When Dist2Vector to the surface point is above 4, the creature animates up in the
			// emerging state. Otherwise it finishes at once.
			if (GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_Destino) > 4f)
			{
				m_bInercias = false;
				m_fInterpol3DZIni = m_pBicho.m_DescPos.Posicion.z;
				m_fInterpol3DDistMax = 0f;
				m_AngDeseado.Set(m_pBicho.GetAngulo());
				SetEstadoSTIN_EMERGIENDO();
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
			}
			else
			{
				// The just-emerged mark is set at most once, until m_bActualizarRecienEmergido is
				// re-armed.
				if (bSalirANadar && m_bActualizarRecienEmergido)
				{
					m_pBicho.SetRecienEmergido(true);
					m_bActualizarRecienEmergido = false;
				}
				if (bSalirANadar)
				{
					PonteANadar(m_v3PosFinalEmerger, m_pSectorFinalEmerger);
				}
				m_UsaAnim.Confirma();
				DaOrdenPorCumplida();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	private void AcabaDeZambullirse()
	{
		// When TraceLineMove returns true, the destination is taken as is. Otherwise the position
		// and sector it wrote into the staged state are kept.
		if (m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, m_Destino, m_pBicho.GetSector(), 2f, 2f, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion))
		{
			m_EstadoEstaticoDinamico.Posicion = m_Destino;
		}
		ConfirmaEstaticoDinamicoLineal();
		PonteANadar(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);
		TInfoModoDestino infoModoDestino = CMotorPeaton.s_GestorCambioModo.GetInfoModoDestino(CBicho.TEstadoFisico.FST_NADANDO);
		// Switches to swimming dimensions, using the puddle selection zone.
		CambiaAlturaBicho(infoModoDestino.fAlturaBicho, infoModoDestino.fAlturaBichoRender, bCharco: true);
		DaOrdenPorCumplida();
	}

	private void AcabaDeCogerPoste()
	{
		QuitaSecuenciaLibre();
		m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
		m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_POSTE);
		m_bApartableInterno = false;
		// Marks the creature as not pushable aside and starts a 3-tick animation timer before the
		// pole-stopped state.
		m_uTimerAnim = 3u;
		SetEstadoSTIN_TREPANDO_POSTE_DETENIDO();
		DaOrdenPorCumplida();
	}

	private void AcabaDeSoltarPoste()
	{
		m_pBicho.Anim_QuitaPoste();
		QuitaSecuenciaLibre();
		m_bPosteColocado = false;
		DaOrdenPorCumplida();
	}

	private void AcabaDeSaltarDePosteACable()
	{
		// Order matters: the creature is placed and committed before hanging on the cable, and
		// only then is the pole removed.
		PonteEnPosicionDeCable();
		ConfirmaEstaticoDinamicoLineal();
		m_pCable.CuelgaBicho(m_pBicho);
		m_pBicho.Anim_QuitaPoste();
		QuitaSecuenciaLibre();
		m_bPosteColocado = false;
		m_bSubiendo = false;
		SetEstadoSTIN_COLGADO_CABLE_ULTIMO_FRAME();
		DaOrdenPorCumplida();
	}

	private void AcabaDeCogerPosteDesdeCable()
	{
		TVectorCyl pResultado = default(TVectorCyl);
		// Adds the height offset that animation sequence 261 moved the creature. Then it commits
		// the position and the heading separately.
		m_pBicho.GetAnimador().GetPosRelGenSecuencia(261u, ref pResultado);
		m_EstadoEstaticoDinamico.Posicion.z += pResultado.Altura;
		ConfirmaEstaticoDinamicoLineal();
		m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
		ConfirmaEstaticoDinamicoAngular();
		QuitaSecuenciaLibre();
		m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_TREPANDO);
		m_UsaAnim.SetModoAvance(TModoAvance.MA_BAJAR_PALO);
		DaOrdenPorCumplida();
	}

	private void AcabaDePegarteAFachada()
	{
		// The land variant lifts the creature 21.32 before transferring. The water variant below
		// transfers without an offset.
		m_EstadoEstaticoDinamico.Posicion.z += 21.32f;
		m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
		IniciaEstanciaEnFachada();
		CumpleOrdenPegarseAFachada();
	}

	private void AcabaDePegarteAFachadaDesdeAgua()
	{
		m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
		IniciaEstanciaEnFachada();
		CumpleOrdenPegarseAFachada();
	}

	private void AcabaDePegarteAFachadaPorArriba()
	{
		// Entering from above clears both visual pins before the facade stay starts.
		QuitaSecuenciaLibre();
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
		IniciaEstanciaEnFachada();
		CumpleOrdenPegarseAFachadaPorArriba();
	}
}
