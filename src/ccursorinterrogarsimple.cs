

/// <summary>
/// Drives the question cursor: bichos flagged FL_CUR_INTERROGABLE show INTERROGAR, everything else
/// NINTERROGAR. A left click reuses GetCursorGrafico, so it interrogates exactly the bicho the
/// cursor marked and otherwise walks to the clicked point, with a double click making the bicho
/// run. While the mouse moves, a bicho prepared to shoot is told to aim at the cursor when that
/// point is in its own scenario and it is not leaning out of a window. Every order is built from
/// defaults and sent through MandaOrden.
/// </summary>
public class CCursorInterrogarSimple
:CCursorLogicoSimple
{
	public CCursorInterrogarSimple()
	{
	}

	public override int Init()
	{									// metodo VIRTUAL
		// End runs first, releasing and clearing this cursor's fields and calling base.End, so
		// base.Init starts from a cleared state.
		End();// XAPUSSSSSSHHHHHHHHHHHHHH!!!!!!

		return  base.Init();
	}
	public override void End()
	{									// metodo VIRTUAL
		LiberaVars();
		BorraVars();

		base.End();
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{									// METODO VIRTUAL
		// Only the target's cursor flags matter; the selected bicho is ignored.
		bool bEs = 	pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_INTERROGABLE);

		return bEs;
	}


	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
	{							// metodo virtual
		CursorGrafico.Val eGfx = CursorGrafico.Val.NINTERROGAR;

		// A null descriptor or no bicho under the cursor yields NINTERROGAR.
		if( pDescPosCursor!= null &&
			pDescPosCursor.pBichoBajoCursor != null &&
			EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable) )
		{
			eGfx = CursorGrafico.Val.INTERROGAR;
		}

		return eGfx;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{							// metodo virtual
		if( pInfoPulsacion != null && pBichoSeleccionado != null )
		{
			TOrdenUsuario soc = new TOrdenUsuario();
			soc.RellenaValoresPorDefecto();

			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;

			switch( pInfoPulsacion.pEvInput.Tipo )
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					if( pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO) )
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
					break;

				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:

					if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK )
					{
						soc.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}

					// INTERROGAR
					if( GetCursorGrafico(pInfoPulsacion.pDescPosCursor, pBichoSeleccionado) ==
						CursorGrafico.Val.INTERROGAR )
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_INTERROGA_A_BICHO;
						soc.u.pBicho = pDescPosCursor.pBichoBajoCursor;
					}
					else
					{	// VETE A PUNTO
						// Any click not on an interrogable bicho becomes a walk to the clicked
						// world position and sector.
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						soc.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						soc.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}					// fin VETE A PUNTO
					break;
			}

			MandaOrden(soc, false);
		}
	}

	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado)
	{							// metodo virtual
		bool bEjecutaOrden = false;

		if( pBichoSeleccionado != null && pInfoRaton != null &&
			pInfoRaton.pDescPosCursor != null && pInfoRaton.pDescPosCursor.pSector != null )
		{

			// While the bicho is leaning out of a window, moving the mouse never aims it.
			if( pBichoSeleccionado.GetBichoVentanaAsomado() != null )
			{
				bEjecutaOrden = false;
			}
			else
			{
				// Aiming is allowed only when the cursor's sector and the bicho's sector belong to
				// the same scenario, as decided by
				// Misc.CompruebaSectoresPertenecenAlMismoEscenario.
				bEjecutaOrden = Misc.CompruebaSectoresPertenecenAlMismoEscenario(
					pBichoSeleccionado.GetSector(), pInfoRaton.pDescPosCursor.pSector);
			}

		}

		// manda orden apuntar direccion solo si el sector al que he pasado es del mismo escenario
		if( bEjecutaOrden )
		{
			TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
			// The aim order goes out only while the bicho is prepared to shoot; plain mouse moves
			// send nothing.
			if(pInfoAliado!=null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_PREPARADO_PARA_DISPARAR))
			{
				TOrdenUsuario soc = new TOrdenUsuario();
				soc.RellenaValoresPorDefecto();

				soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
				soc.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
				soc.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;
				MandaOrden(soc, false);
			}
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{							// metodo virtual
		TInfoAliado pAliadoInfo = pBichoManejable.GetInfoAliado();
		// Missing ally info counts as not moving, so the right button cancels.
		bool bCancela =
			pAliadoInfo == null ||
			!pAliadoInfo.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO);

		return bCancela;
	}

	public override int Serialise(ISavRW _pRW)
	{											// metodo VIRTUAL
		int nRet = 0;
		if( _pRW.IsReading() )
		{
			BorraVars();
		}

		nRet=base.Serialise(_pRW);

		return nRet;
	}

	void BorraVars()
	{
	}

	void LiberaVars()
	{
	}
}
