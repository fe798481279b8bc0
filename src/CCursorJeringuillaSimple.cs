
/// <summary>
/// Turns mouse input into syringe orders for the selected bicho. EsSensibleABicho marks live
/// soldiers and patrols as targets, and GetCursorGrafico uses it to show JERINGUILLA or
/// NJERINGUILLA. EvVisor_ClickEnMundo repeats the same test, so a click injects exactly the bicho
/// the cursor marked and otherwise walks to the clicked point. Each click builds one TOrdenUsuario
/// from defaults and passes it to MandaOrden.
/// </summary>
public class CCursorJeringuillaSimple
:CCursorLogicoSimple
{
	public CCursorJeringuillaSimple()
	{
	}

	public override int Init()
	{									// metodo VIRTUAL
		BorraVars();

		return base.Init();
	}
	public override void End()
	{									// metodo VIRTUAL
		if( IsOk() )
		{
			LiberaVars();

			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// Target rule: alive and not dying, and of type soldier or patrol; the selected bicho
		// plays no part. Example: a dying soldier gives false, a live patrol gives true.
		return !pBicho.EstaMuertoOMuriendo() &&
			(pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO||
			pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO);
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{							// metodo virtual
		CursorGrafico.Val eGfx;

		if( pDescPosCursor.pBichoBajoCursor != null &&
			EsSensibleABicho( pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado ) )
		{
			eGfx = CursorGrafico.Val.JERINGUILLA;
		}
		else
		{
			eGfx = CursorGrafico.Val.NJERINGUILLA;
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
					// A right-button release only stops the bicho when it is already moving;
					// otherwise the order keeps its default verb.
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

					// USAR JERINGUILLA
					if( pDescPosCursor.pBichoBajoCursor != null &&
						EsSensibleABicho( pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado ) )
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_JERINGUILLA;
						soc.u.pBicho = pDescPosCursor.pBichoBajoCursor;
					}
					else
					{	// VETE A PUNTO
						// With no sector under the cursor there is no place to walk to, so the
						// verb stays at its default.
						if( pInfoPulsacion.pDescPosCursor.pSector != null )
						{
							soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
							soc.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							soc.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						}
					}					// fin VETE A PUNTO


					break;
			}

			// Sent for every input type alike; when no branch set a verb, the order carries the
			// defaults from RellenaValoresPorDefecto.
			MandaOrden(soc, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{							// metodo virtual
		// Ends false only when ally info exists with FL_EN_MOVIMIENTO set, the same state in which
		// a right-button release produces V_DEJA_DE_IR; true otherwise.
		bool bCancela = true;
		TInfoAliado pAliadoInfo = pBichoManejable.GetInfoAliado();
		if( pAliadoInfo != null )
		{
			if( pAliadoInfo.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO) )
			{
				bCancela = false;
			}
		}


		return bCancela;
	}

	public override bool CompruebaActuaSobreManejable()
	{							// metodo virtual
		return true;	// TRUE SI LOS CLICKS HACEN COSAS CON EL MANEJABLE, FALSE SI INTERACTUAN CON EL ENTORNO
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
