/// <summary>
/// Binoculars cursor: windows, soldiers and patrol units are targets when the selected unit has a
/// clear line of sight to them. GetCursorGrafico and a left click both take the creature under the
/// pointer, or else the creature behind a dummy under the pointer, and run EsSensibleABicho. A left
/// click on a target sends V_MIRA_CON_PRISMATICOS, and a right click sends V_GUARDA_PRISMATICOS.
/// The right button always deactivates the cursor, and Init, End and Serialise only wrap the base
/// class.
/// </summary>
public class CCursorPrismaticosSimple : CCursorLogicoSimple
{
	public CCursorPrismaticosSimple()
	{
	}

	public override int Init()
	{
		BorraVars();

		return base.Init();
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool ret = false;

		// Any creature type other than window, soldier or patrol unit returns false.
		TipoBicho TipoBicho_ = pBicho.GetTipoBicho();

		switch (TipoBicho_)
		{
			case TipoBicho.TPB_VENTANA:
				{
					if (Misc.CompruebaPuedeMirarPorVentanaConPrismaticos(pBicho, pBichoSeleccionado))
					{
						TInfoVentana pInfo = (TInfoVentana)(pBicho.GetInfoEspecial());

						TVector3 PosFrom = pBichoSeleccionado.GetPos();
						TVector3 PosTo = pBicho.GetPos();
						// Both ends of the sight line are raised by each creature's collision
						// height, so the test runs between those heights rather than along the
						// ground.
						PosFrom.z += pBichoSeleccionado.GetVolColision().GetAltura();
						PosTo.z += pBicho.GetVolColision().GetAltura();
						ret = pBichoSeleccionado.GetSector().GetMapa().TraceLineVisible(PosFrom, PosTo, pBichoSeleccionado.GetSector());
					}
				}
				break;

			case TipoBicho.TPB_SOLDADO:
			case TipoBicho.TPB_PATRULLERO:
				{
					TSector pTestSector = pBichoSeleccionado.GetSector();
					TVector3 PosFrom = pBichoSeleccionado.GetPos();
					TVector3 PosTo = new TVector3();
					PosFrom.z += pBichoSeleccionado.GetVolColision().GetAltura();
					// When the soldier is looking through a transfer and its dummy is in the
					// selected unit's escenario, the line aims at the dummy's position without
					// raising it. Otherwise it aims at the soldier, raised by its height.
					if (pBicho.EstoyMirandoPorTransfer() && pBicho.GetDummy().GetEscenario() == pBichoSeleccionado.m_nEscenario)
					{
						PosTo = pBicho.GetDummy().GetPos();
					}
					else
					{
						PosTo = pBicho.GetPos();
						PosTo.z += pBicho.GetVolColision().GetAltura();
					}
					ret = pTestSector.GetMapa().TraceLineVisible(PosFrom, PosTo, pTestSector);
				}
				break;
		}

		return ret;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val retCursorGrafico;

		CBicho pBichoBajoCursor = (pDescPosCursor.pBichoBajoCursor != null ? pDescPosCursor.pBichoBajoCursor : (pDescPosCursor.pDummyBajoCursor != null ? pDescPosCursor.pDummyBajoCursor.GetBicho() : null));

		if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))
		{
			retCursorGrafico = CursorGrafico.Val.PRISMATICOS;
		}
		else
		{
			retCursorGrafico = CursorGrafico.Val.NPRISMATICOS;
		}

		return retCursorGrafico;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario orden = new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;

			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.LEFTCLICK:
					{
						CBicho pBichoBajoCursor = (pDescPos.pBichoBajoCursor != null ? pDescPos.pBichoBajoCursor : (pDescPos.pDummyBajoCursor != null ? pDescPos.pDummyBajoCursor.GetBicho() : null));
						if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))
						{
							orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MIRA_CON_PRISMATICOS;
							orden.u.pBicho = pBichoBajoCursor;
						}
					}
					break;

				case TEvInput.TTipo.RIGHTCLICK:
					{
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_GUARDA_PRISMATICOS;
					}
					break;
			}

			// Sent even when the click set no verb, as with a left click on a non-target.
			MandaOrden(orden, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		return true;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;

		if (_pRW.IsReading()) BorraVars();

		result = base.Serialise(_pRW);

		return result;
	}

	void BorraVars()
	{
	}

	void LiberaVars()
	{
	}
}
