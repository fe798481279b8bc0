/// <summary>
/// Cursor mode for attaching the selected unit to another creature. It decides whether the creature
/// under the pointer is a valid target, picks the cursor graphic, and turns mouse clicks into user
/// orders sent through MandaOrden. GetCursorGrafico and EvVisor_ClickEnMundo both call
/// EsSensibleABicho and then PuedeRobar, so the hover graphic and the click follow the same rules.
/// A target the unit is already attached to and may rob gives the robbing cursor and V_ROBA, and
/// any other valid target gives attaching. Init, End and Serialise only wrap the base class around
/// the empty BorraVars and LiberaVars.
/// </summary>
public class CCursorPegarseABichoSimple : CCursorLogicoSimple
{
	/// <summary>
	/// Distance in world units from the target creature to the probe point that EsSensibleABicho
	/// places behind it.
	/// </summary>
	const float LONGITUDATRAS = 25.0f;

	public CCursorPegarseABichoSimple()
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

		if (pBicho != null)
		{
			// Builds the direction opposite the target's facing: its angle plus 180 gives a unit
			// vector in the XY plane, which is then scaled to 25 units. For a creature at
			// (10,10,0) facing angle 0, the back direction is (-1,0,0) and pos2 is (-15,10,0).
			TAngulo distatras;
			distatras = new TAngulo();
			distatras.SetSuma(pBicho.GetAngulo(), TAngulo.c_180_Ang);
			float sin, cos;
			distatras.SinCos(out sin, out cos);
			TVector3 dirback = new TVector3(cos, sin, 0.0f);
			GlobalMembers.NormalizeVector(ref dirback);
			GlobalMembers.ScaleVector(ref dirback, dirback, LONGITUDATRAS);
			TVector3 pos2;
			pos2 = new TVector3();
			GlobalMembers.AddVector(ref pos2, pBicho.GetPos(), dirback);
			ret = !pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pos2, pBicho.GetSector(), 100000000.0f, 100000000.0f);
		}

		if (pBicho != null)
		{
			if (pBicho.EstaMuertoOMuriendo())
			{
				return false;
			}

			if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				return false;
			}

			// Only visibility flag 0 or 3, with both creatures in the same escenario, can make the
			// target valid. The result then equals the TraceLineMove result for the segment behind
			// the creature.
			if (pBicho.GetFlagsVisibilidad().IsSet(0) || pBicho.GetFlagsVisibilidad().IsSet(3))
			{
				if (pBicho.m_nEscenario == pBichoSeleccionado.m_nEscenario)
				{
					return !ret;
				}
			}
		}

		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val cur = CursorGrafico.Val.NPEGARSE_A_BICHO;

		if (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
		{
			if (PuedeRobar(pBichoSeleccionado, pDescPosCursor.pBichoBajoCursor))
			{
				cur = CursorGrafico.Val.ROBAR;
			}
			else
			{
				cur = CursorGrafico.Val.PEGARSE_A_BICHO;
			}
		}

		return cur;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;

			TOrdenUsuario orden = new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				// Right release asks to detach whatever is under the pointer, without checking any
				// target.
				case TEvInput.TTipo.RIGHTUNCLICK:
					{
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_BICHO;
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
							if (PuedeRobar(pBichoSeleccionado, pDescPos.pBichoBajoCursor))
							{
								orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ROBA;
							}
							else
							{
								orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PEGATE_A_BICHO;
								orden.u.pBicho = pDescPos.pBichoBajoCursor;
							}
						}
					}
					break;
			}

			MandaOrden(orden, false);
		}
	}

	static bool PuedeRobar(CBicho pManejable, CBicho pObjetivo)
	{
		// Robbing needs all three conditions: the unit is already attached to this exact target,
		// the target has a non-null GetCuadricula, and the unit has FL_PUEDO_ROBAR_INVENTARIO.
		return (pManejable.GetInfoAliado().pBichoAlQueEstaPegado == pObjetivo) && (pObjetivo.GetCuadricula() != null) && pManejable.GetInfoAliado().FlagsPuedo.IsSet(TInfoAliado.FL_PUEDO_ROBAR_INVENTARIO);
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		bool ret = true;
		TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
		// The right button leaves the cursor active only while the unit is moving, is attached to
		// no one and lacks visibility flag 25. In every other case, including missing ally info,
		// the method returns true.
		if ((pInfoAliado != null) && (pInfoAliado.pBichoAlQueEstaPegado == null) && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO) && (!pBichoManejable.GetFlagsVisibilidad().IsSet(25)))
		{
			ret = false;
		}

		return ret;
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
