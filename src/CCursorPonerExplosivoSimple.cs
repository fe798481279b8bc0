/// <summary>
/// Cursor mode for placing one kind of explosive, which Init(TTipoExplosivo) stores in
/// m_TipoExplosivo. Hovering and clicking follow the same order. A cable trap under the pointer
/// comes first and means loading the explosive into the trap. Otherwise
/// CompruebaPuedoPonerExplosivo checks the terrain and the unit's container, and for both bomb
/// kinds it also requires that no civilians are within the bomb's radius unless backpack batch mode
/// is active. GetCursorGrafico turns the outcome into a valid or N-prefixed graphic, and
/// EvVisor_ClickEnMundo turns it into a placement or trap-loading order.
/// </summary>
public class CCursorPonerExplosivoSimple : CCursorLogicoSimple
{
	/// <summary>
	/// Values run from 0 to 4; NINGUNO means no explosive, and Serialise stores the value as a
	/// single byte.
	/// </summary>
	public enum TTipoExplosivo
	{
		NINGUNO = 0,
		BOMBA_ACTIVABLE,
		BOMBA_TIEMPO,
		MINA,
		MINACONTRACARRO
	}

	/// <summary>
	/// Set by Init and reset to NINGUNO by BorraVars. With NINGUNO, GetCursorGrafico keeps DEFECTO
	/// and no placement verb is ever chosen.
	/// </summary>
	TTipoExplosivo m_TipoExplosivo;

	public CCursorPonerExplosivoSimple()
	{
	}

	/// <summary>
	/// Clears the type, initialises the base, then records the requested type; the base result is
	/// returned unchanged even when it is nonzero.
	/// </summary>
	public int Init(TTipoExplosivo TipoExplosivo)
	{
		BorraVars();

		int result = base.Init();

		m_TipoExplosivo = TipoExplosivo;

		return result;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}

	/// <summary>
	/// A creature is a target only if it is a cable trap with no explosive loaded and nobody else
	/// has claimed it for a bomb (it may be unclaimed or claimed by the selected unit).
	/// </summary>
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool ret = false;

		if (pBicho.GetTipoBicho() == TipoBicho.TPB_TRAMPACABLE)
		{
			TInfoTrampaCable pInfoTrampaCable = (TInfoTrampaCable)(pBicho.GetInfoEspecial());
			if (pInfoTrampaCable.pBichoExplosivo == null)
			{
				if (pInfoTrampaCable.pBichoQueMeVaAPonerBomba == null || pInfoTrampaCable.pBichoQueMeVaAPonerBomba == pBichoSeleccionado)
				{
					ret = true;
				}
			}
		}

		return ret;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val cur = CursorGrafico.Val.DEFECTO;
		TDescriptorPosicion DescPosDestino = new TDescriptorPosicion();
		DescPosDestino.Posicion = pDescPosCursor.PosMundo;
		DescPosDestino.pSector = pDescPosCursor.pSector;

		// Each case starts from the invalid N graphic and switches to BOMBATRAMPA for any cable
		// trap under the pointer, without asking EsSensibleABicho. Otherwise it shows the valid
		// graphic only when placement is allowed. Example: a time bomb over open ground with a
		// civilian in range keeps NBOMBA_TIEMPO.
		switch (m_TipoExplosivo)
		{
			case TTipoExplosivo.BOMBA_ACTIVABLE:
				{
					cur = CursorGrafico.Val.NBOMBA_ACT;

					if (pDescPosCursor.pBichoBajoCursor != null && pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_TRAMPACABLE)
					{
						cur = CursorGrafico.Val.BOMBATRAMPA;
					}
					else
					{
						if (CompruebaPuedoPonerExplosivo(pBichoSeleccionado, TipoBicho.TPB_BOMBA_ACT, new TDescriptorPosicion(DescPosDestino)))
						{
							cur = CursorGrafico.Val.BOMBA_ACT;
						}
					}
				}
				break;

			case TTipoExplosivo.BOMBA_TIEMPO:
				{
					cur = CursorGrafico.Val.NBOMBA_TIEMPO;

					if (pDescPosCursor.pBichoBajoCursor != null && pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_TRAMPACABLE)
					{
						cur = CursorGrafico.Val.BOMBATRAMPA;
					}
					else
					{
						if (CompruebaPuedoPonerExplosivo(pBichoSeleccionado, TipoBicho.TPB_BOMBA, new TDescriptorPosicion(DescPosDestino)))
						{
							cur = CursorGrafico.Val.BOMBA_TIEMPO;
						}
					}
				}
				break;

			case TTipoExplosivo.MINA:
				{
					cur = CursorGrafico.Val.NMINA;

					if (pDescPosCursor.pBichoBajoCursor != null && pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_TRAMPACABLE)
					{
						cur = CursorGrafico.Val.BOMBATRAMPA;
					}
					else
					{
						if (CompruebaPuedoPonerExplosivo(pBichoSeleccionado, TipoBicho.TPB_MINA, new TDescriptorPosicion(DescPosDestino)))
						{
							cur = CursorGrafico.Val.MINA;
						}
					}
				}
				break;

			case TTipoExplosivo.MINACONTRACARRO:
				{
					cur = CursorGrafico.Val.NMINACONTRACARRO;

					if (pDescPosCursor.pBichoBajoCursor != null && pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_TRAMPACABLE)
					{
						cur = CursorGrafico.Val.BOMBATRAMPA;
					}
					else
					{
						if (CompruebaPuedoPonerExplosivo(pBichoSeleccionado, TipoBicho.TPB_MINACONTRACARRO, new TDescriptorPosicion(DescPosDestino)))
						{
							cur = CursorGrafico.Val.MINACONTRACARRO;
						}
					}
				}
				break;
		}

		return cur;
	}

	/// <summary>
	/// The right button keeps the cursor active only while the unit has FL_EN_MOVIMIENTO set, and
	/// in that case a right release sends V_DEJA_DE_IR. A unit without ally info always deactivates
	/// it.
	/// </summary>
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		bool ret = true;
		TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
		if (pInfoAliado != null)
		{
			if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
			{
				ret = false;
			}
		}

		return ret;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		TOrdenUsuario orden = new TOrdenUsuario();
		orden.RellenaValoresPorDefecto();
		TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
		TDescriptorPosicion DescPosDestino = new TDescriptorPosicion();
		DescPosDestino.Posicion = pDescPos.PosMundo;
		DescPosDestino.pSector = pDescPos.pSector;
		// Maps the cursor's explosive kind to the creature type that the container and placement
		// checks use; NINGUNO leaves TPB_NULL.
		TipoBicho TipoExplosivo = TipoBicho.TPB_NULL;
		bool PuedoPonerExplosivo = false;
		bool PuedoOperarConTrampaCable = false;
		switch (m_TipoExplosivo)
		{
			case TTipoExplosivo.BOMBA_ACTIVABLE: TipoExplosivo = TipoBicho.TPB_BOMBA_ACT; break;
			case TTipoExplosivo.BOMBA_TIEMPO: TipoExplosivo = TipoBicho.TPB_BOMBA; break;
			case TTipoExplosivo.MINA: TipoExplosivo = TipoBicho.TPB_MINA; break;
			case TTipoExplosivo.MINACONTRACARRO: TipoExplosivo = TipoBicho.TPB_MINACONTRACARRO; break;
		}

		// A hovered cable trap is decided first, so the free-placement check runs only when no
		// trap is under the pointer.
		if (pDescPos.pBichoBajoCursor != null && pDescPos.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_TRAMPACABLE)
		{
			PuedoOperarConTrampaCable = true;
		}
		else
		{
			if (CompruebaPuedoPonerExplosivo(pBichoSeleccionado, TipoExplosivo, new TDescriptorPosicion(DescPosDestino)))
			{
				PuedoPonerExplosivo = true;
			}
		}

		switch (pInfoPulsacion.pEvInput.Tipo)
		{
			case TEvInput.TTipo.RIGHTUNCLICK:
				{
					if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
					{
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
				}
				break;

			case TEvInput.TTipo.LEFTCLICK:
			case TEvInput.TTipo.LEFTDOUBLECLICK:
				{
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}

					if (PuedoOperarConTrampaCable)
					{
						// The explosive is looked up in the unit's container by GetBichoDeTipo,
						// and the click position is stored as where it goes.
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE;
						orden.u.InfoCargarTrampa.pExplosivo = pBichoSeleccionado.GetContenedor().GetBichoDeTipo(TipoExplosivo, null);
						orden.u.InfoCargarTrampa.pTrampa = pDescPos.pBichoBajoCursor;
						orden.u.InfoCargarTrampa.PosExplosivo = new TDescriptorPosicion();
						orden.u.InfoCargarTrampa.PosExplosivo.Posicion = pDescPos.PosMundo;
						orden.u.InfoCargarTrampa.PosExplosivo.pSector = pDescPos.pSector;
					}
					else if (pDescPos.pSector != null && PuedoPonerExplosivo)
					{
						// Placement needs a sector under the click as well as the earlier check;
						// otherwise the order keeps its default verb.
						orden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						orden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						switch (m_TipoExplosivo)
						{
							case TTipoExplosivo.BOMBA_ACTIVABLE:
								{
									orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PON_BOMBA_ACT_EN_POSICION;
								}
								break;

							case TTipoExplosivo.BOMBA_TIEMPO:
								{
									orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PON_BOMBA_TIEMPO_EN_POSICION;
								}
								break;

							case TTipoExplosivo.MINA:
								{
									orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PON_MINA_EN_POSICION;
								}
								break;

							case TTipoExplosivo.MINACONTRACARRO:
								{
									orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PON_MINACONTRACARRO_EN_POSICION;
								}
								break;
						}
					}
				}
				break;
		}

		// Sent for every click type, including right clicks that set no verb.
		MandaOrden(orden, false);
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;

		if (_pRW.IsReading()) BorraVars();

		result = base.Serialise(_pRW);

		// The type is read or written only after the base data and only when the cursor is
		// initialised and the base returned 0, so this field order in the save must stay the same.
		if (IsOk() == true && result == 0)
		{
			m_TipoExplosivo = (CCursorPonerExplosivoSimple.TTipoExplosivo)_pRW.savType((byte)m_TipoExplosivo);
		}

		return result;
	}

	bool CompruebaPuedoPonerExplosivo(CBicho pBichoSeleccionado, TipoBicho TipoExplosivo, TDescriptorPosicion DescPosDestino)
	{
		bool PuedoPonerExplosivo = false;
		// Batch mode is read from the active sub-interface cast to CSubInterfazMochila; while it
		// is not INACTIVO, the civilian check is skipped.
		bool OpcionBatch = ((CSubInterfazMochila)(Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo())).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO;

		if (DescPosDestino.pSector != null && Pri_CompruebaTerrenoEsValido(DescPosDestino.pSector))
		{
			CContenedor pContenedor = pBichoSeleccionado.GetContenedor();
			if (pContenedor != null)
			{
				CBicho pBichoExplosivo = null;
				bool NecesitaRadio = false;
				// Only the two bomb kinds look up an explosive in the container and need the
				// radius check. Mines and anti-tank mines pass once the terrain and container are
				// valid, without checking that the container holds one.
				switch (TipoExplosivo)
				{
					case TipoBicho.TPB_BOMBA_ACT:
						{
							pBichoExplosivo = pContenedor.GetBichoDeTipo(TipoBicho.TPB_BOMBA_ACT, null);
							NecesitaRadio = true;
						}
						break;

					case TipoBicho.TPB_BOMBA:
						{
							pBichoExplosivo = pContenedor.GetBichoDeTipo(TipoBicho.TPB_BOMBA, null);
							NecesitaRadio = true;
						}
						break;

					case TipoBicho.TPB_MINA:
					case TipoBicho.TPB_MINACONTRACARRO:
						break;
				}

				if (NecesitaRadio)
				{
					if (pBichoExplosivo != null)
					{
						TBombaInfo pInfoEspecial = (TBombaInfo)(pBichoExplosivo.GetInfoEspecial());
						// Fails when the bomb has no TBombaInfo; the radius tested around the
						// destination is that bomb's own GetRadio.
						if (pInfoEspecial != null && (OpcionBatch == true || Misc.HayCivilesDentroDeRango(new TDescriptorPosicion(DescPosDestino), pInfoEspecial.GetRadio(), false, true) == false))
						{
							PuedoPonerExplosivo = true;
						}
					}
				}
				else
				{
					PuedoPonerExplosivo = true;
				}
			}
		}

		return PuedoPonerExplosivo;
	}

	/// <summary>
	/// Rejects deep water, underwater and off-map sectors; a null sector returns false.
	/// </summary>
	bool Pri_CompruebaTerrenoEsValido(TSector pSector)
	{
		bool PuedoPonerExplosivo = false;
		if (pSector != null)
		{
			if
			(
				!pSector.EsTerrenoAguaProfunda()
				&& !pSector.EsTerrenoSubmarino()
				&& !pSector.EstaFueraDelMapa()
			)
			{
				PuedoPonerExplosivo = true;
			}
		}

		return PuedoPonerExplosivo;
	}

	void BorraVars()
	{
		m_TipoExplosivo = TTipoExplosivo.NINGUNO;
	}

	void LiberaVars()
	{
	}
}
