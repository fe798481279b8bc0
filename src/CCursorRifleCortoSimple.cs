/// <summary>
/// A cursor mode for firing the short rifle (ARMA_RIFLECORTO). The icon and the left-click order
/// follow the same priority: first a unit under the cursor, then a dummy, then a bare position. A
/// right-button release with ModifKeyState 2 orders the selected unit to watch a zone. This happens
/// only if the unit may take a post (PuedeApostarse) and the clicked sector belongs to its
/// scenario. EvVisor_MouseMove reuses GetCursorGrafico and, when a target is shown and ally flag
/// 131072 is set, sends an aim order. The class holds no fields of its own, so Serialise and the
/// clear and free helpers only defer to the base.
/// </summary>
public class CCursorRifleCortoSimple : CCursorLogicoSimple {
	public CCursorRifleCortoSimple()
	{
	}

	public override int Init()
	{
		// Runs End first, so a repeated Init starts from a torn-down state.
		this.End();
		return base.Init();
	}

	public override void End()
	{
		// Unlike the other cursor modes here, End does not check IsOk before it calls base.End.
		this.LiberaVars();
		this.BorraVars();
		base.End();
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// A unit is a target when its cursor flags have value 2 set. GetCursorGrafico and the
		// click handler use the Misc checks instead of this method.
		return pBicho.GetFlagsCursor().IsSet(2U);
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
	{
		// Starts as the no-target icon. This is also the result when the position description is
		// null.
		CursorGrafico.Val result = CursorGrafico.Val.NPUNTOMIRAGEN;
		if (pDescPosCursor != null)
		{
			bool puedeBicho = Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, TTipoArma.ARMA_RIFLECORTO, true);
			bool puedeDummy = Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, TTipoArma.ARMA_RIFLECORTO, true);
			bool puedePosicion = Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, TTipoArma.ARMA_RIFLECORTO, true);
			// All three checks run, but a position counts only when neither a unit nor a dummy is
			// under the cursor. Hovering over a unit the rifle cannot hit therefore never shows
			// the target icon.
			if (puedeBicho || puedeDummy || (pDescPosCursor.pBichoBajoCursor == null && pDescPosCursor.pDummyBajoCursor == null && puedePosicion))
			{
				result = CursorGrafico.Val.PUNTOMIRAGEN;
			}
		}
		return result;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		// Cast assumes the active subinterface is the backpack one; batchActivo is true while its batch
		// state is not stable, and then the position check below is called with its last argument
		// false.
		bool batchActivo = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO;
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario torden = new TOrdenUsuario();
			torden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			TEvInput.TTipo tipo = pInfoPulsacion.pEvInput.Tipo;
			// Left clicks and double clicks take the else branch. A right release is the only
			// other type that can set a verb.
			if (tipo != TEvInput.TTipo.LEFTCLICK && tipo != TEvInput.TTipo.LEFTDOUBLECLICK)
			{
				if (tipo == TEvInput.TTipo.RIGHTUNCLICK)
				{
					// Only a right release with modifier state 2 does anything here. With any
					// other modifier state the default order is sent.
					if (pInfoPulsacion.ModifKeyState == 2)
					{
						pDescPosCursor = pInfoPulsacion.pDescPosCursor;
						if (pDescPosCursor.pSector != null)
						{
							bool apostable = false;
							// A TPB_CHUSMA unit may always take the post. Any other unit needs
							// ally info and a true result from PuedeApostarse.
							if (pBichoSeleccionado.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
							{
								TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
								if (infoAliado != null)
								{
									apostable = this.PuedeApostarse(infoAliado);
								}
							}
							else
							{
								apostable = true;
							}
							if (apostable)
							{
								// A unit looking through a window is matched by its dummy's
								// scenario, and any other unit by m_nEscenario. A click in a
								// different scenario sets no verb.
								if (pBichoSeleccionado.CompruebaEstaMirandoPorVentana())
								{
									if (pDescPosCursor.pSector.GetIndiceEscenario() == pBichoSeleccionado.GetDummy().GetEscenario())
									{
										torden.u.Pos.pSector = pDescPosCursor.pSector;
										torden.u.Pos.Posicion = pDescPosCursor.PosMundo;
										torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
									}
								}
								else if (pDescPosCursor.pSector.GetIndiceEscenario() == pBichoSeleccionado.m_nEscenario)
								{
									torden.u.Pos.pSector = pDescPosCursor.pSector;
									torden.u.Pos.Posicion = pDescPosCursor.PosMundo;
									torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
								}
							}
						}
					}
				}
			}
			else
			{
				if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
				{
					torden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				// Same priority as GetCursorGrafico: unit, then dummy, then position. Here,
				// though, the position check passes !batchActivo instead of true.
				if (pDescPosCursor.pBichoBajoCursor != null && Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_RIFLECORTO, true))
				{
					torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_BICHO;
					torden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
				}
				else if (pDescPosCursor.pDummyBajoCursor != null && Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_RIFLECORTO, true))
				{
					torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_DUMMY;
					torden.u.pDummy = pDescPosCursor.pDummyBajoCursor;
				}
				else if (pDescPosCursor.pBichoBajoCursor == null && pDescPosCursor.pDummyBajoCursor == null && Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoSeleccionado, TTipoArma.ARMA_RIFLECORTO, !batchActivo))
				{
					torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_POSICION;
					torden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
					torden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
				}
			}
			// Always sent, even when no branch chose a verb.
			this.MandaOrden(torden, false);
		}
	}

	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado)
	{
		bool cursorConObjetivo = false;
		if (pBichoSeleccionado != null && pInfoRaton != null && pInfoRaton.pDescPosCursor != null && pInfoRaton.pDescPosCursor.pSector != null)
		{
			// Reuses the icon choice, so the aim order fires only over something the rifle can
			// hit.
			cursorConObjetivo = (this.GetCursorGrafico(pInfoRaton.pDescPosCursor, pBichoSeleccionado) != CursorGrafico.Val.NPUNTOMIRAGEN);
		}
		if (cursorConObjetivo)
		{
			TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
			if (infoAliado != null && infoAliado.FlagsGenerales.IsSet(131072U))
			{
				// A new order is sent on each mouse move that qualifies.
				TOrdenUsuario torden = new TOrdenUsuario();
				torden.RellenaValoresPorDefecto();
				torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
				torden.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
				torden.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;
				this.MandaOrden(torden, false);
			}
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
		// True when there is no ally info or flag 32768 is clear.
		return infoAliado == null || !infoAliado.FlagsGenerales.IsSet(32768U);
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		return base.Serialise(_pRW);
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Requires FlagsPuedo value 16384, then checks the last weapon used: it must be carried (its
	/// FlagsLleva flag number) and its ammo count must be nonzero. For example, ARMA_METRALLETA
	/// with flag number 41 set but uNumBalasMetralleta = 0 gives false. Any weapon type not listed
	/// also gives false.
	/// </summary>
	private bool PuedeApostarse(TInfoAliado pInfoAliado)
	{
		bool result = false;
		if (pInfoAliado.FlagsPuedo.IsSet(16384U))
		{
			TTipoArma ultimaArmaUsadaGD = pInfoAliado.UltimaArmaUsadaGD;
			switch (ultimaArmaUsadaGD)
			{
			case TTipoArma.ARMA_PISTOLA:
				result = (pInfoAliado.FlagsLleva.IsSetFlagNum(6U) && pInfoAliado.uNumBalasPistola != 0U);
				break;
			case TTipoArma.ARMA_RIFLECORTO:
				result = (pInfoAliado.FlagsLleva.IsSetFlagNum(42U) && pInfoAliado.uNumBalasRifleCorto != 0U);
				break;
			case TTipoArma.ARMA_METRALLETA:
				result = (pInfoAliado.FlagsLleva.IsSetFlagNum(41U) && pInfoAliado.uNumBalasMetralleta != 0U);
				break;
			case TTipoArma.ARMA_BAZOOKA:
				result = (pInfoAliado.FlagsLleva.IsSetFlagNum(24U) && pInfoAliado.uNumBalasBazooka != 0U);
				break;
			}
		}
		return result;
	}
}
