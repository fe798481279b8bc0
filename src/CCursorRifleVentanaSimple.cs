/// <summary>
/// A cursor mode for a rifle (ARMA_RIFLE) aimed from a window. GetCursorGrafico and
/// EvVisor_ClickEnMundo test the same cases in the same order: aim the scope through a window at
/// the unit under the cursor, shoot that unit, shoot the dummy, then shoot the bare position. The
/// icon (APUNVEN, MIRILLA or NMIRILLA) therefore predicts the order a left click sends. A right
/// release ends the aiming in one of two ways, depending on whether the ally aims through a
/// transfer. The class has no fields of its own, so initialising and saving defer to the base.
/// </summary>
public class CCursorRifleVentanaSimple : CCursorLogicoSimple {
	public CCursorRifleVentanaSimple()
	{
	}

	public override int Init()
	{
		this.BorraVars();
		return base.Init();
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// A unit counts if the rifle can hit its dummy, the rifle can hit the unit itself, or the
		// scope can be aimed at it through a window. Evaluation stops at the first true result.
		return Misc.CompruebaPuedeDispararADummy(pBicho.GetDummy(), pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true) || Misc.CompruebaPuedeDispararABicho(pBicho, pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true) || Misc.CompruebaPuedeApuntarMirillaPorVentana(pBicho, pBichoSeleccionado, true);
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
		CDummy pDummyBajoCursor = pDescPosCursor.pDummyBajoCursor;
		// The cursor's world position and sector are packed into a descriptor, because this form
		// of CompruebaPuedeDispararAPosicion takes one.
		TDescriptorPosicion tdescriptorPosicion = new TDescriptorPosicion();
		tdescriptorPosicion.Posicion = pDescPosCursor.PosMundo;
		tdescriptorPosicion.pSector = pDescPosCursor.pSector;
		CursorGrafico.Val result;
		// Window aiming is tested first, so a unit that allows both aiming and shooting shows
		// APUNVEN.
		if (Misc.CompruebaPuedeApuntarMirillaPorVentana(pBichoBajoCursor, pBichoSeleccionado, true))
		{
			result = CursorGrafico.Val.APUNVEN;
		}
		else if (Misc.CompruebaPuedeDispararABicho(pBichoBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true))
		{
			result = CursorGrafico.Val.MIRILLA;
		}
		else if (Misc.CompruebaPuedeDispararADummy(pDummyBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true))
		{
			result = CursorGrafico.Val.MIRILLA;
		}
		else if (pDescPosCursor.pBichoBajoCursor == null && pDescPosCursor.pDummyBajoCursor == null && Misc.CompruebaPuedeDispararAPosicion(tdescriptorPosicion, pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true))
		{
			// A bare position counts only when no unit and no dummy is under the cursor.
			result = CursorGrafico.Val.MIRILLA;
		}
		else
		{
			result = CursorGrafico.Val.NMIRILLA;
		}
		return result;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			TDescriptorPosicion tdescriptorPosicion = new TDescriptorPosicion();
			tdescriptorPosicion.Posicion = pDescPosCursor.PosMundo;
			tdescriptorPosicion.pSector = pDescPosCursor.pSector;
			CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
			CDummy pDummyBajoCursor = pDescPosCursor.pDummyBajoCursor;
			TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
			TOrdenUsuario torden = new TOrdenUsuario();
			torden.RellenaValoresPorDefecto();
			TEvInput.TTipo tipo = pInfoPulsacion.pEvInput.Tipo;
			// Only a single left click fires. A double click sets nothing and sends the default
			// order.
			if (tipo != TEvInput.TTipo.LEFTCLICK)
			{
				if (tipo == TEvInput.TTipo.RIGHTUNCLICK)
				{
					// If the ally is aiming through a transfer, the release stops that. Otherwise
					// it takes the scope out of the window.
					torden.m_Verbo = ((infoAliado.pTransferPorElQueApuntoADistancia != null) ? TOrdenUsuario.Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER : TOrdenUsuario.Verbo.Val.V_SACA_MIRA_DE_VENTANA);
				}
			}
			else if (Misc.CompruebaPuedeApuntarMirillaPorVentana(pBichoBajoCursor, pBichoSeleccionado, true))
			{
				torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_METE_MIRA_EN_VENTANA;
				torden.u.pBicho = pBichoBajoCursor;
			}
			else if (Misc.CompruebaPuedeDispararABicho(pBichoBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true))
			{
				torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_BICHO;
				torden.u.pBicho = pBichoBajoCursor;
			}
			else if (Misc.CompruebaPuedeDispararADummy(pDummyBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true))
			{
				torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_DUMMY;
				torden.u.pDummy = pDummyBajoCursor;
			}
			else if (pDummyBajoCursor == null && pBichoBajoCursor == null && Misc.CompruebaPuedeDispararAPosicion(tdescriptorPosicion, pBichoSeleccionado, TTipoArma.ARMA_RIFLE, true))
			{
				torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_POSICION;
				// Copies into the order the descriptor built above, the same one that was checked.
				torden.u.Pos.CopyFrom(tdescriptorPosicion);
			}
			// Sent even when no case matched.
			this.MandaOrden(torden, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
		// Returns false only when ally info exists, flag 32768 is set and a transfer is being
		// aimed through. For example, flag set but no transfer gives true.
		return infoAliado == null || !infoAliado.FlagsGenerales.IsSet(32768U) || infoAliado.pTransferPorElQueApuntoADistancia == null;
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
}
