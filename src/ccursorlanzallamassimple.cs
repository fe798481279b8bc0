
/// <summary>
/// Drives the flamethrower: the cursor always shows BAZOOKA, pressing or double clicking the left
/// button starts firing at the clicked point, and releasing it stops. Moving the mouse makes a
/// bicho prepared to shoot aim at the cursor. Both firing and aiming require the cursor's scenario
/// to be the bicho's own or that of its dummy. DesactivaCursor also sends the stop order when this
/// cursor is deactivated.
/// </summary>
public class CCursorLanzaLlamasSimple
:CCursorLogicoSimple
{
	public CCursorLanzaLlamasSimple()
	{
	}

	public override int Init()
	{
		BorraVars();

		return base.Init();
	}

	public override void End()
	{
		if( IsOk() )
		{
			LiberaVars();

			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// Any bicho whose cursor flags lack the 2u bit counts as sensitive; the selected bicho
		// plays no part.
		return !pBicho.GetFlagsCursor().IsSet(2u);
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		return CursorGrafico.Val.BAZOOKA;
	}

	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado)
	{							// metodo virtual
		if( pInfoRaton!=null && pBichoSeleccionado!=null &&
			pInfoRaton.pDescPosCursor!=null && pInfoRaton.pDescPosCursor.pSector!=null
			)
		{
			// manda orden apuntar direccion solo si el sector al que he pasado es del mismo escenario
			if(	pInfoRaton.pDescPosCursor.pSector.GetIndiceEscenario()==
				pBichoSeleccionado.m_nEscenario ||
				(pBichoSeleccionado.GetDummy()!=null &&
				pInfoRaton.pDescPosCursor.pSector.GetIndiceEscenario()== pBichoSeleccionado.GetDummy().GetEscenario()) )
			{
				// Once the scenario matches, the aim order is sent only while the bicho is
				// prepared to shoot.
				TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
				if(pInfoAliado!=null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_PREPARADO_PARA_DISPARAR))
				{
					TOrdenUsuario soc = new TOrdenUsuario();
					soc.RellenaValoresPorDefecto();

					soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
					soc.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
					soc.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;
					MandaOrden(soc,false);
				}
			}
		}
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{							// metodo virtual
		if( pInfoPulsacion != null && pBichoSeleccionado != null )
		{
			TOrdenUsuario soc = new TOrdenUsuario();
			soc.RellenaValoresPorDefecto();

			switch( pInfoPulsacion.pEvInput.Tipo )
			{

				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTUNCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					// A release always stops firing, wherever the cursor is. Press and double
					// click fire only when the descriptor's iEsc is the bicho's scenario, or its
					// dummy's, and a sector exists; otherwise the verb stays at its default.
					if(	pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTUNCLICK)
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS;
					}
					else if(	(pInfoPulsacion.pDescPosCursor.iEsc==
						pBichoSeleccionado.m_nEscenario ||
						(pBichoSeleccionado.GetDummy()!=null &&
						pInfoPulsacion.pDescPosCursor.iEsc== pBichoSeleccionado.GetDummy().GetEscenario()))
						&& pInfoPulsacion.pDescPosCursor.pSector != null)
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_LANZALLAMAS;
						soc.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						soc.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
					break;

				// A right release sets nothing; the default order is still sent below.
				case TEvInput.TTipo.RIGHTUNCLICK:
					break;
			}

			MandaOrden(soc, false);

		}

	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{							// metodo virtual
		// The right button always cancels this cursor.
		return true;
	}

	public override bool CompruebaActuaSobreManejable()
	{							// metodo virtual
		return false;	// TRUE SI LOS CLICKS HACEN COSAS CON EL MANEJABLE, FALSE SI INTERACTUAN CON EL ENTORNO
	}

	public override void DesactivaCursor()
	{
		TOrdenUsuario soc = new TOrdenUsuario();
		soc.RellenaValoresPorDefecto();
		soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS;
		MandaOrden(soc, false);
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
