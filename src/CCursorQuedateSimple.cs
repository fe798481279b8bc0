/// <summary>
/// Cursor for telling a creature to wait. A creature is a target when it has visibility flag 15,
/// shares the selected unit's escenario and lies within RADIO2_SELECCION. A left click on a target
/// sends V_MANDA_QUE_ESPERE, a left click elsewhere on a sector moves the unit there with
/// V_VETE_A_PUNTO, and a double click sets running mode. Right release stops a moving unit, and
/// CompruebaBotonDerechoDesactiva keeps the cursor active while the unit moves so that the release
/// is handled here.
/// </summary>
public class CCursorQuedateSimple : CCursorLogicoSimple
{
	/// <summary>
	/// Compared with a strict less-than against Dist2Vector of the two positions, so a result of
	/// exactly 100000 is out of range.
	/// </summary>
	const float RADIO2_SELECCION = 100000.0f;

	public CCursorQuedateSimple()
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
		// A null creature under the pointer is never a target.
		return pBicho != null && (pBicho.GetFlagsVisibilidad().IsSet(15)) && pBicho.m_nEscenario == pBichoSeleccionado.m_nEscenario && GlobalMembers.Dist2Vector(pBicho.GetPos(), pBichoSeleccionado.GetPos()) < RADIO2_SELECCION;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		if (!EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
			return CursorGrafico.Val.NQUEDATE;

		return CursorGrafico.Val.QUEDATE;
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

						if (EsSensibleABicho(pDescPos.pBichoBajoCursor, pBichoSeleccionado))
						{
							orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MANDA_QUE_ESPERE;
							orden.u.pBicho = pDescPos.pBichoBajoCursor;
						}
						else if (pInfoPulsacion.pDescPosCursor.pSector != null)
						{
							orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
							orden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							orden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						}
					}
					break;
			}

			MandaOrden(orden, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
		// Without ally info this returns false, so the right button does not deactivate the
		// cursor.
		return pInfoAliado != null && (!pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO));
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading()) BorraVars();

		return base.Serialise(_pRW);
	}

	void BorraVars()
	{
	}

	void LiberaVars()
	{
	}
}
