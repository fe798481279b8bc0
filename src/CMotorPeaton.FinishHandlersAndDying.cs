public partial class CMotorPeaton : CMotor
{
	/// <summary>
	/// Moves the bicho from a fence onto the destination facade. The facade switch and registration
	/// happen first, and the facade's base vector is normalized to become the horizontal advance
	/// direction. Placement then depends on finding a sector at the destination.
	/// CumpleOrdenPasandoVallaHastaFachada runs on both the success and the failure branch.
	/// </summary>
	private void AcabaDePasarVallaHastaFachada()
	{
		QuitaSecuenciaLibre();
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		// m_pFachada is replaced and the bicho is registered on it before the sector lookup, so
		// these steps still happen when the lookup fails and the state becomes failed.
		m_pFachada = m_pFachadaDestino;
		m_pFachada.AddBicho(m_pBicho);
		m_pBicho.SetFachadaEnLaQueEsta(m_pFachada);
		m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
		GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);
		TVector3 PosicionBusqueda = m_Destino;
		// The sector is searched at a point 15 units above m_Destino, but m_Destino itself,
		// unraised, is what gets stored as the position.
		PosicionBusqueda.z += 15f;
		TSector pSector = m_pBicho.GetSector().GetMapa().FindSector3D(PosicionBusqueda);
		if (pSector != null)
		{
			// The bicho ends up facing the facade's anti-normal; the sector, position and angle
			// are pushed to the bicho in that order.
			m_EstadoEstaticoDinamico.Ang.Set(m_pFachada.GetAntiNormal());
			m_EstadoEstaticoDinamico.pSector = pSector;
			m_EstadoEstaticoDinamico.Posicion = m_Destino;
			m_pBicho.SetSector(m_EstadoEstaticoDinamico.pSector);
			m_pBicho.SetPos(m_EstadoEstaticoDinamico.Posicion);
			m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
			// Clears the last-movement flags and any pending facade-change or pass-over-the-top
			// order, so the new facade stay starts without leftover orders.
			m_bUltimoMovimientoVertical = false;
			m_bUltimoMovimientoHorizontal = false;
			m_bOrdenCambioDeFachada = false;
			m_bOrdenSobrepasarFachadaPorArriba = false;
			// The fence action is finalized before the facade stay starts; on failure it is
			// finalized too, so it never stays open.
			FinalizaPegatePorValla();
			IniciaEstanciaEnFachada();
		}
		else
		{
			FinalizaPegatePorValla();
			SetEstadoSTIN_FALLADO();
		}
		CumpleOrdenPasandoVallaHastaFachada();
	}

	/// <summary>
	/// Ends a climb over the top of a facade. The position adjustment runs only once, guarded by
	/// m_bPosicionAjustadaSalirFachadaArriba, which is set at the end of the block. The finishing
	/// steps after it run on every call.
	/// </summary>
	private void AcabaDeSalirDeFachadaPorArriba()
	{
		if (!m_bPosicionAjustadaSalirFachadaArriba)
		{
			// Example: facing angle 0 gives sin 0 and cos 1, so the new point is 25.18 units ahead
			// in x, y is unchanged, and z is the bicho's z plus 11; the sector lookup then uses z
			// plus 26.
			float fAvance = 25.18f;
			// The partial facade destination is confirmed first; the forward point is then built
			// from the bicho's m_DescPos.
			m_EstadoEstaticoDinamico.Posicion = m_DestinoParcialFachada;
			ConfirmaEstaticoDinamicoLineal();
			m_pBicho.GetAngulo().SinCos(out var pfSin, out var pfCos);
			m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + pfCos * fAvance;
			m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + pfSin * fAvance;
			m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + 9f + 2f;
			TVector3 posBusqueda = m_EstadoEstaticoDinamico.Posicion;
			posBusqueda.z += 15f;
			m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(posBusqueda);
			TPared pPared = null;
			// Walks forward along the facing direction through non-walkable sectors. Each pass
			// moves to the exit point of the current sector and continues into the sector on the
			// other side of the crossed wall. It stops on a walkable sector or when no sector is
			// found.
			while (m_EstadoEstaticoDinamico.pSector != null && !m_EstadoEstaticoDinamico.pSector.EsTransitable())
			{
				float lambdaSalidaSector = m_pBicho.GetSector().GetMapa().GetLambdaSalidaSector(m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion, new TVector2(pfCos, pfSin), ref pPared);
				m_EstadoEstaticoDinamico.Posicion.x += pfCos * lambdaSalidaSector;
				m_EstadoEstaticoDinamico.Posicion.y += pfSin * lambdaSalidaSector;
				m_EstadoEstaticoDinamico.pSector = pPared.GetOtroSector();
			}
			if (m_EstadoEstaticoDinamico.pSector != null)
			{
				// pPared is non-null only if the loop crossed at least one wall; the point is then
				// pushed 0.2 units off the twin wall, inside the reached sector.
				if (pPared != null)
				{
					TVector2 pVecActual = new TVector2(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y);
					TVector3 pvDestino = default(TVector3);
					DefsMotores.SeparaParedSinSalirseDelSectorSinZ(pPared.GetGemela(), pVecActual, 0.2f, ref pvDestino);
					m_EstadoEstaticoDinamico.Posicion = pvDestino;
				}
				// z is snapped to the reached sector's floor. If no sector was found, the forward
				// point is never confirmed.
				m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
				ConfirmaEstaticoDinamicoLineal();
			}
			m_bPosicionAjustadaSalirFachadaArriba = true;
		}
		QuitaSecuenciaLibre();
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		SetEstadoSTIN_PUNTOALCANZADO();
		DaOrdenPorCumplida();
		FinalizaSalidaPorArribaDeFachada();
		m_bApartableInterno = true;
	}

	/// <summary>
	/// Same landing search as AcabaDeSalirDeFachadaPorArriba, with a 39.68-unit forward step. It
	/// runs only while m_uTimerAnim is past m_uTickMarcaTiempo, not behind a one-shot flag. It
	/// closes with FinalizaEncaramateAVallaDesdeFachada.
	/// </summary>
	private void AcabaDeEscalarVallaDesdeFachada()
	{
		if (m_uTimerAnim > m_uTickMarcaTiempo)
		{
			float fAvance = 39.68f;
			m_EstadoEstaticoDinamico.Posicion = m_DestinoParcialFachada;
			ConfirmaEstaticoDinamicoLineal();
			m_pBicho.GetAngulo().SinCos(out var pfSin, out var pfCos);
			m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + pfCos * fAvance;
			m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + pfSin * fAvance;
			m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + 9f + 2f;
			TVector3 posBusqueda = m_EstadoEstaticoDinamico.Posicion;
			posBusqueda.z += 15f;
			m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(posBusqueda);
			TPared pPared = null;
			while (m_EstadoEstaticoDinamico.pSector != null && !m_EstadoEstaticoDinamico.pSector.EsTransitable())
			{
				float lambdaSalidaSector = m_pBicho.GetSector().GetMapa().GetLambdaSalidaSector(m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion, new TVector2(pfCos, pfSin), ref pPared);
				m_EstadoEstaticoDinamico.Posicion.x += pfCos * lambdaSalidaSector;
				m_EstadoEstaticoDinamico.Posicion.y += pfSin * lambdaSalidaSector;
				m_EstadoEstaticoDinamico.pSector = pPared.GetOtroSector();
			}
			if (m_EstadoEstaticoDinamico.pSector != null)
			{
				if (pPared != null)
				{
					TVector2 pVecActual = new TVector2(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y);
					TVector3 pvDestino = default(TVector3);
					DefsMotores.SeparaParedSinSalirseDelSectorSinZ(pPared.GetGemela(), pVecActual, 0.2f, ref pvDestino);
					m_EstadoEstaticoDinamico.Posicion = pvDestino;
				}
				m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
				ConfirmaEstaticoDinamicoLineal();
			}
		}
		QuitaSecuenciaLibre();
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		SetEstadoSTIN_PUNTOALCANZADO();
		DaOrdenPorCumplida();
		FinalizaEncaramateAVallaDesdeFachada();
		m_bApartableInterno = true;
	}

	/// <summary>
	/// Finishes the move onto a ladder, or onto a bare wall when m_pEscala has no info, with
	/// activity type 3. A manual ascent stops on the ladder and fulfills the order. An automatic
	/// ascent keeps climbing and leaves the order open.
	/// </summary>
	private void AcabaDeIncorporarteAEscalar()
	{
		TInfoEscala tInfoEscala = (TInfoEscala)m_pEscala?.GetInfoEspecial();
		m_uTipoActividad = 3u;
		QuitaSecuenciaLibre();
		if (tInfoEscala != null)
		{
			if (!m_bSubidaAutomatica)
			{
				m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
				// Sheet ladders (EsSabana) use the hook-style idle climbing pose; other ladders
				// use the plain one.
				if (tInfoEscala.EsSabana())
				{
					m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
				}
				else
				{
					m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
				}
				m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
				SetEstadoSTIN_ESCALANDO_DETENIDO();
				DaOrdenPorCumplida();
			}
			else
			{
				// Bit 256 of m_FlagsAnims picks the per-type climbing animations; without it
				// MA_ESCALANDO_ANTIGUO is used for every ladder type.
				if (m_FlagsAnims.IsSet(256u))
				{
					if (tInfoEscala.EsSabana())
					{
						m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
					}
					else
					{
						m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_SUBIR);
					}
				}
				else
				{
					m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_ANTIGUO);
				}
				m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
				SetEstadoSTIN_ESCALANDO();
			}
		}
		else
		{
			// Without ladder info the bicho climbs a wall. The advance mode is set only when bit
			// 16 is on, but the wall physical state is always set.
			if (m_FlagsAnims.IsSet(16u))
			{
				m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_SUBIR_MURO);
			}
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_MURO);
			SetEstadoSTIN_ESCALANDO();
		}
	}

	/// <summary>
	/// Returns without touching the animation sequence if there is no hook info. Interrupting
	/// always leaves the bicho stopped on the hook with activity type 4. Without interruption, a
	/// manual ascent stops and an automatic one keeps climbing up.
	/// </summary>
	private void AcabaDeIncorporarteAEscalarGancho(bool bEsParaInterrumpir = true)
	{
		TInfoGancho tInfoGancho = (TInfoGancho)m_pGancho?.GetInfoEspecial();
		if (tInfoGancho == null)
		{
			return;
		}
		QuitaSecuenciaLibre();
		if (bEsParaInterrumpir)
		{
			m_uTipoActividad = 4u;
			m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
			m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
			// Only an automatic ascent was counted as climbing, so only then is one count moved
			// from climbing to stopped.
			if (m_bSubidaAutomatica)
			{
				tInfoGancho.DecNumBichosSubiendo();
				tInfoGancho.IncNumBichosParados();
			}
		}
		else if (!m_bSubidaAutomatica)
		{
			m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
			m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
		}
		else
		{
			m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			SetEstadoSTIN_ESCALANDO_GANCHO();
		}
	}

	/// <summary>
	/// Unless m_bEncararEscalas is set, the bicho is turned to the ladder's angle before finishing.
	/// It then reaches its point, decrements the ladder's descending count, and returns to activity
	/// type 0 and horizontal idle. The animation sequence is cleared last here.
	/// </summary>
	private void AcabaDeDesincorporarteDeEscalar()
	{
		if (!m_bEncararEscalas && m_pEscala != null)
		{
			m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pEscala.GetAngulo());
			ConfirmaEstaticoDinamicoAngular();
		}
		SetEstadoSTIN_PUNTOALCANZADO();
		DaOrdenPorCumplida();
		if (m_pEscala != null)
		{
			((TInfoEscala)m_pEscala.GetInfoEspecial()).DecNumBichosBajando();
		}
		FinalizaActividadEscalada();
		m_uTipoActividad = 0u;
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		QuitaSecuenciaLibre();
	}

	/// <summary>
	/// A ladder that leads to another scene switches state and finishes at once through
	/// AcabaDeEncaramarteEscalarOtroEscenario, in the same call.
	/// </summary>
	private void AcabaDeEncaramarteEscalar()
	{
		if (m_pEscala != null && ((TInfoEscala)m_pEscala.GetInfoEspecial()).SubeAOtroEscenario())
		{
			SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO();
			AcabaDeEncaramarteEscalarOtroEscenario();
		}
		else
		{
			QuitaSecuenciaLibre();
			FinalizaEncaramamientoEscalar();
			DaOrdenPorCumplida();
		}
	}

	/// <summary>
	/// The hook info is read on entry, before FinalizaActividadEscaladaGancho runs. The descending
	/// decrement at the end goes to that same object and is skipped when there is none.
	/// </summary>
	private void AcabaDeDesincorporarteDeEscalarGancho(bool bEsParaInterrumpir = true)
	{
		TInfoGancho tInfoGancho = (TInfoGancho)m_pGancho?.GetInfoEspecial();
		SetEstadoSTIN_PUNTOALCANZADO();
		FinalizaActividadEscaladaGancho();
		m_uTipoActividad = 0u;
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		QuitaSecuenciaLibre();
		tInfoGancho?.DecNumBichosBajando();
	}

	/// <summary>
	/// The climbing count of the hook read on entry is decremented after
	/// FinalizaEncaramamientoEscalarGancho; a missing hook only skips the decrement.
	/// </summary>
	private void AcabaDeEncaramarteEscalarGancho(bool bEsParaInterrumpir = true)
	{
		TInfoGancho tInfoGancho = (TInfoGancho)m_pGancho?.GetInfoEspecial();
		QuitaSecuenciaLibre();
		FinalizaEncaramamientoEscalarGancho();
		tInfoGancho?.DecNumBichosSubiendo();
	}

	/// <summary>
	/// Drops the fixed visual reference and forced sort position before the sequence is cleared.
	/// Interrupting parks the bicho on the hook and moves one count from descending to stopped, if
	/// a hook exists. Otherwise the bicho keeps descending with MA_ESCALANDO_BAJAR.
	/// </summary>
	private void AcabaDeDesencaramarteEscalarGancho(bool bEsParaInterrumpir = true)
	{
		TInfoGancho tInfoGancho = (TInfoGancho)m_pGancho?.GetInfoEspecial();
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		QuitaSecuenciaLibre();
		if (bEsParaInterrumpir)
		{
			m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
			m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			if (tInfoGancho != null)
			{
				tInfoGancho.DecNumBichosBajando();
				tInfoGancho.IncNumBichosParados();
			}
			SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
		}
		else
		{
			m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_BAJAR);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			SetEstadoSTIN_ESCALANDO_GANCHO();
		}
	}

	/// <summary>
	/// Lands the bicho on the hook's top point in its upper sector. z is snapped and confirmed only
	/// when that sector exists. The render volume radius is restored from m_fRadioVolRender. Unlike
	/// AcabaDeEncaramarteEscalarValla, this does not call DaOrdenPorCumplida.
	/// </summary>
	private void AcabaDeEncaramarteEscalarGanchoValla(bool bEsParaInterrumpir = true)
	{
		TInfoGancho tInfoGancho = (TInfoGancho)m_pGancho?.GetInfoEspecial();
		m_EstadoEstaticoDinamico.Posicion = tInfoGancho.GetPuntoAlto();
		m_EstadoEstaticoDinamico.pSector = tInfoGancho.GetSectorAlto();
		if (m_EstadoEstaticoDinamico.pSector != null)
		{
			m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
			ConfirmaEstaticoDinamicoLineal();
		}
		tInfoGancho?.DecNumBichosSubiendo();
		QuitaSecuenciaLibre();
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		SetEstadoSTIN_PUNTOALCANZADO();
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_bApartableInterno = true;
	}

	/// <summary>
	/// Places the bicho at m_Destino in the hook's lower sector with the desired angle. It then
	/// turns m_Destino into the descent target by setting its z to that sector's floor height.
	/// Interrupting stops on the hook and moves one count from descending to stopped; otherwise the
	/// hook descent goes on.
	/// </summary>
	private void AcabaDeDesencaramarteEscalarGanchoValla(bool bEsParaInterrumpir = true)
	{
		TInfoGancho tInfoGancho = (TInfoGancho)m_pGancho?.GetInfoEspecial();
		m_EstadoEstaticoDinamico.Posicion = m_Destino;
		m_EstadoEstaticoDinamico.pSector = tInfoGancho.GetSectorBajo();
		m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
		m_pBicho.SetPos(m_EstadoEstaticoDinamico.Posicion);
		m_pBicho.SetSector(m_EstadoEstaticoDinamico.pSector);
		m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
		FinalizaPasaPorVallaAGancho();
		QuitaSecuenciaLibre();
		m_Destino.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
		if (bEsParaInterrumpir)
		{
			m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
			m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			tInfoGancho.DecNumBichosBajando();
			tInfoGancho.IncNumBichosParados();
			SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
		}
		else
		{
			m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			SetEstadoSTIN_ESCALANDO_GANCHO();
		}
	}

	/// <summary>
	/// Starts a descent after getting over the top. With a ladder, x and y are kept and z is put
	/// below the ladder's top point. Without a ladder, the bicho descends a wall. The state always
	/// ends as STIN_ESCALANDO.
	/// </summary>
	private void AcabaDeDesencaramarteEscalar()
	{
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		QuitaSecuenciaLibre();
		if (m_pEscala != null)
		{
			TInfoEscala tInfoEscala = (TInfoEscala)m_pEscala?.GetInfoEspecial();
			m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
			// Example: a top point at z 200 gives 162.18 on a ladder deployed over a fence, or
			// 145.9 otherwise.
			if (tInfoEscala != null && tInfoEscala.EstaDesplegadaSobreValla())
			{
				m_EstadoEstaticoDinamico.Posicion.z = tInfoEscala.GetPuntoAlto().z - 37.82f;
			}
			else
			{
				m_EstadoEstaticoDinamico.Posicion.z = tInfoEscala.GetPuntoAlto().z - 54.1f;
			}
			m_EstadoEstaticoDinamico.pSector = tInfoEscala.GetSectorBajo(true);
			m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
			m_pBicho.SetPos(m_EstadoEstaticoDinamico.Posicion);
			m_pBicho.SetSector(m_EstadoEstaticoDinamico.pSector);
			m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
			if (m_FlagsAnims.IsSet(256u))
			{
				if (tInfoEscala != null && tInfoEscala.EsSabana())
				{
					m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
				}
				else
				{
					m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_BAJAR);
				}
			}
			else
			{
				m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_ANTIGUO);
			}
			ConfirmaEstaticoDinamicoLineal();
		}
		else
		{
			if (m_FlagsAnims.IsSet(16u))
			{
				m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_BAJAR_MURO);
			}
			m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_MURO);
		}
		SetEstadoSTIN_ESCALANDO();
	}

	/// <summary>
	/// Ladder counterpart of AcabaDeEncaramarteEscalarGanchoValla. It also decrements the ladder's
	/// climbing count and fulfills the order.
	/// </summary>
	private void AcabaDeEncaramarteEscalarValla()
	{
		TInfoEscala tInfoEscala = (TInfoEscala)m_pEscala?.GetInfoEspecial();
		m_EstadoEstaticoDinamico.Posicion = tInfoEscala.GetPuntoAlto();
		m_EstadoEstaticoDinamico.pSector = tInfoEscala.GetSectorAlto();
		if (m_EstadoEstaticoDinamico.pSector != null)
		{
			m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
			ConfirmaEstaticoDinamicoLineal();
		}
		tInfoEscala?.DecNumBichosSubiendo();
		QuitaSecuenciaLibre();
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		SetEstadoSTIN_PUNTOALCANZADO();
		DaOrdenPorCumplida();
		m_pBicho.Anim_SetRadioVolRender(m_fRadioVolRender);
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_bApartableInterno = true;
	}

	/// <summary>
	/// Puts the bicho on the ladder below the fence, then sets m_Destino.z as the end height of the
	/// descent.
	/// </summary>
	private void AcabaDeDesencaramarteEscalarValla()
	{
		TInfoEscala tInfoEscala = (TInfoEscala)m_pEscala?.GetInfoEspecial();
		m_EstadoEstaticoDinamico.Posicion = m_Destino;
		m_EstadoEstaticoDinamico.pSector = tInfoEscala.GetSectorBajo(true);
		m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
		// Example: m_Destino.z 100 and a ladder height of 120 give 152.18; an automatic ladder
		// lowers this by 35.99 to 116.19.
		m_EstadoEstaticoDinamico.Posicion.z += tInfoEscala.GetAltura() + -67.82f;
		if (tInfoEscala.EsAutomatica())
		{
			m_EstadoEstaticoDinamico.Posicion.z -= 35.99f;
		}
		m_pBicho.SetPos(m_EstadoEstaticoDinamico.Posicion);
		m_pBicho.SetSector(m_EstadoEstaticoDinamico.pSector);
		m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
		FinalizaPasaPorVallaAEscala();
		QuitaSecuenciaLibre();
		if (m_FlagsAnims.IsSet(256u))
		{
			if (tInfoEscala.EsSabana())
			{
				m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
			}
			else
			{
				m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_BAJAR);
			}
		}
		else
		{
			m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_ANTIGUO);
		}
		m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
		// Sheet and submarine ladders stop at fAlturaSabana; others stop at the floor of the lower
		// sector.
		if (tInfoEscala != null && (tInfoEscala.EsSabana() || tInfoEscala.EsDeSubmarino()))
		{
			m_Destino.z = tInfoEscala.fAlturaSabana;
		}
		else
		{
			m_Destino.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
		}
		SetEstadoSTIN_ESCALANDO();
	}

	/// <summary>
	/// Snaps the bicho to the ladder's climb point and ends the climb. It decrements the climbing
	/// or descending count according to m_bSubiendo, matching the direction the bicho was counted
	/// under.
	/// </summary>
	private void AcabaDeEncaramarteEscalarOtroEscenario()
	{
		QuitaSecuenciaLibre();
		m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		m_EstadoEstaticoDinamico.Posicion = ((TInfoEscala)m_pEscala.GetInfoEspecial()).GetPuntoSubida();
		ConfirmaEstaticoDinamicoLineal();
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
		SetEstadoSTIN_PUNTOALCANZADO();
		DaOrdenPorCumplida();
		FinalizaActividadEscalada();
		if (m_pEscala != null)
		{
			TInfoEscala tInfoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
			if (m_bSubiendo)
			{
				tInfoEscala.DecNumBichosSubiendo();
			}
			else
			{
				tInfoEscala.DecNumBichosBajando();
			}
		}
	}

	/// <summary>
	/// Keeps the bicho's x and y, takes z from the cable, and stays in the current sector. A living
	/// bicho is hung on the cable and stops with the order fulfilled. A dying one, m_bPalmando,
	/// goes into the hanging-dying-falling state instead.
	/// </summary>
	private void AcabaDeColgarteDeCanalon()
	{
		float altura = m_pBicho.GetVolColision().GetAltura();
		m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x;
		m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y;
		ActualizaZSegunCable(ref m_EstadoEstaticoDinamico.Posicion);
		m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
		ConfirmaEstaticoDinamicoLineal();
		if (!m_bPalmando)
		{
			m_pCable.CuelgaBicho(m_pBicho);
			SetEstadoSTIN_PASANDO_CANALON_DETENIDO();
			DaOrdenPorCumplida();
		}
		else
		{
			SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAYENDO();
		}
	}

	/// <summary>
	/// Projects the position onto the cable segment from GetPosIni toward GetPosFin, then sets z
	/// from the cable. The sector is searched from the bicho's current position toward the
	/// projected one, starting from its current sector.
	/// </summary>
	private void AcabaDeSaltarVentanaACanalon()
	{
		TVector2 pVec = default(TVector2);
		pVec.x = m_pCable.GetPosFin().x - m_pCable.GetPosIni().x;
		pVec.y = m_pCable.GetPosFin().y - m_pCable.GetPosIni().y;
		TVector3 posIni = m_pCable.GetPosIni();
		DefsMotores.ProyectaPosSobreSegmento(m_EstadoEstaticoDinamico.Posicion, posIni, pVec, ref m_EstadoEstaticoDinamico.Posicion);
		float altura = m_pBicho.GetVolColision().GetAltura();
		ActualizaZSegunCable(ref m_EstadoEstaticoDinamico.Posicion);
		m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
		ConfirmaEstaticoDinamicoLineal();
		if (!m_bPalmando)
		{
			m_pCable.CuelgaBicho(m_pBicho);
			SetEstadoSTIN_PASANDO_CANALON_DETENIDO();
			DaOrdenPorCumplida();
		}
		else
		{
			SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAYENDO();
		}
	}

	/// <summary>
	/// Finishes getting onto a wall top at m_Destino. The sector is the wall's far side when
	/// climbing up and its own sector otherwise.
	/// </summary>
	private void AcabaDeEncaramarte()
	{
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		m_EstadoEstaticoDinamico.Posicion = m_Destino;
		if (m_bSubiendo)
		{
			m_EstadoEstaticoDinamico.pSector = m_pPared.pOtroSector;
		}
		else
		{
			m_EstadoEstaticoDinamico.pSector = m_pPared.pSector;
		}
		// On a legal, unblocked spot the position is confirmed even when dying, and the bicho then
		// dies there. Otherwise it becomes crouched or walking according to m_bAgachado.
		if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
		{
			ConfirmaEstaticoDinamicoLineal();
			if (m_bPalmando)
			{
				SetEstadoMuriendo();
				return;
			}
			QuitaSecuenciaLibre();
			SetEstadoSTIN_PUNTOALCANZADO();
			DaOrdenPorCumplida();
			m_uTipoActividad = 0u;
			m_uTipoActividad = 0u;
			if (m_bAgachado)
			{
				m_ModoHorizontalMotor = ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO;
				m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_AGACHADO);
			}
			else
			{
				m_ModoHorizontalMotor = ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
				m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
			}
			SetAnimModoHorizontalParado();
		}
		else if (m_bPalmando)
		{
			SetEstadoMuriendo();
		}
		else if (m_pBichoImpideMoverme != null)
		{
			TVector3 posSuelta = default(TVector3);
			TSector pSectorSuelta = null;
			TAngulo Angulo = default(TAngulo);
			Angulo.SetAtan2(m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y, m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x);
			TAngulo AnguloOrigen = default(TAngulo);
			AnguloOrigen.SetFromVector(m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y);
			if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBichoImpideMoverme, m_pBicho, ref posSuelta, ref pSectorSuelta, TiposSuelta.SUELTA_EN_CAMINABLE, null, bSinAngulo: false, AnguloOrigen))
			{
				// A found drop point is snapped to its floor and confirmed, but the order still
				// ends as failed.
				posSuelta.z = pSectorSuelta.GetAltura(posSuelta);
				ConfirmaEstadoEstaticoLineal(posSuelta, pSectorSuelta);
				QuitaSecuenciaLibre();
				SetEstadoSTIN_FALLADO();
				DaOrdenPorCumplida();
				m_uTipoActividad = 0u;
				RecalculaEstadoFisico();
				SetAnimModoHorizontalParado();
			}
			else
			{
				// With no drop point, the bicho sends itself message 5 carrying an IMPACTO_SALVAJE
				// impact whose origin is its own position.
				CImpacto CImpacto = new CImpacto();
				CImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
				TMsgImpacto tMsgImpacto = new TMsgImpacto();
				tMsgImpacto.pBicho = m_pBicho;
				tMsgImpacto.pImpacto = CImpacto;
				tMsgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
				m_pBicho.RecibeMensaje(5, tMsgImpacto);
			}
		}
		else
		{
			// A blocked spot with no blocking bicho just fails, without fulfilling the order.
			SetEstadoSTIN_FALLADO();
		}
	}

	private void AcabaDeIncorporarteDeCaida()
	{
		QuitaSecuenciaLibre();
		SetEstadoSTIN_PUNTOALCANZADO();
		DaOrdenPorCumplida();
		m_uTipoActividad = 0u;
		RecalculaEstadoFisico();
		SetAnimModoHorizontalParado();
	}

	/// <summary>
	/// Enters state 0. For the listed activity types it picks the matching idle animation and
	/// whether the bicho can be pushed aside; any other type keeps its current values. Running
	/// tilt, planar velocity and vertical velocity are always reset.
	/// </summary>
	private void SetEstadoSTIN_SIN_HACER_NADA()
	{
		ActualizaEstado(0u);
		switch ((TipoActividad)m_uTipoActividad)
		{
		case TipoActividad.ACTIVIDAD_HORIZONTAL:
			SetAnimModoHorizontalParado();
			m_bApartableInterno = true;
			m_bDerribandoPuerta = false;
			break;
		case TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO:
			SetAnimModoDeLado();
			m_bApartableInterno = true;
			break;
		case TipoActividad.ACTIVIDAD_ESTATICA:
			SetAnimModoEstatico();
			m_bApartableInterno = false;
			break;
		case TipoActividad.ACTIVIDAD_3DFREE:
			SetAnimModo3DFreeParado();
			m_bApartableInterno = false;
			break;
		case TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO:
			SetAnimModoHorizontalParado();
			m_bApartableInterno = false;
			break;
		}
		m_bCorriendo = false;
		m_fInclinacionCorriendo = 0f;
		m_fInclinacionCorriendoDeseada = 0f;
		GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
		m_fVelZ = 0f;
	}

	/// <summary>
	/// State 1; the bicho can no longer be pushed aside.
	/// </summary>
	private void SetEstadoSTIN_MUERTO()
	{
		ActualizaEstado(1u);
		m_bApartableInterno = false;
		m_bHaTerminadoDePalmar = true;
	}

	/// <summary>
	/// Per-tick fall while dying. A candidate position is used only if it is legal and unblocked.
	/// When the floor under it is higher than its z, the bicho is put back at its current position,
	/// raised to that floor, and switched to dead. An illegal candidate leaves the position
	/// unchanged for that tick.
	/// </summary>
	private void SubRunSTIN_MURIENDO()
	{
		CalculaDesplazamientoCayendo();
		if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
		{
			float altura = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
			// Example: floor 10 and candidate z 8 give the bicho's current position with z 10, and
			// the state becomes dead.
			if (altura > m_EstadoEstaticoDinamico.Posicion.z)
			{
				m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
				m_EstadoEstaticoDinamico.Posicion.z = altura;
				m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
				SetEstadoSTIN_MUERTO();
				DaOrdenPorCumplida();
			}
			ConfirmaEstaticoDinamicoLineal();
		}
	}

	/// <summary>
	/// State 2. m_bPalmando is the flag the wall, cable and gutter handlers check to send the bicho
	/// into dying states instead of normal ones.
	/// </summary>
	private void SetEstadoSTIN_MURIENDO()
	{
		ActualizaEstado(2u);
		m_bApartableInterno = false;
		m_bPalmando = true;
		ActivaFlags(2u);
		m_bHaTerminadoDePalmar = true;
	}
}
