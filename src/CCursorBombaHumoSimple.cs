/// <summary>
/// Smoke-bomb cursor. A window that has floor takes the smoke bomb directly, any other point in the
/// selected character's own scenario takes it on the ground, and everything else shows NBOMBA_HUMO.
/// EvVisor_ClickEnMundo repeats the tests of GetCursorGrafico on a left click so the order matches
/// the cursor, and a right release stops a moving character. No own state is kept.
/// </summary>
public class CCursorBombaHumoSimple : CCursorLogicoSimple
{
	//constructor
	public CCursorBombaHumoSimple()
	{
	}

	//from CCursorLogico
	public override int Init()
	{
		BorraVars();
		// The base result is returned unchanged; BorraVars runs first so own fields are reset
		// before the base initialises.
		return base.Init();
	}

	public override void End()
	{
		if(!IsOk())
			return;

		LiberaVars();
		base.End();
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool bEsSensible=false;

		// Only windows react, and only when their special info exists and TieneSuelo holds; a null
		// object or any other kind gives false.
		if(pBicho!=null)
		{
			switch(pBicho.GetTipoBicho())
			{
				case TipoBicho.TPB_VENTANA:
				{
					TInfoVentana pInfoVentana=(TInfoVentana)pBicho.GetInfoEspecial();
					if(pInfoVentana!=null)
					{
						if(pInfoVentana.TieneSuelo())
						{
							bEsSensible=true;
						}
					}
				}
				break;
			}
		}

		return bEsSensible;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor,CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val nCursor=CursorGrafico.Val.NBOMBA_HUMO;

		if(pDescPosCursor.pBichoBajoCursor!=null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor,pBichoSeleccionado))
		{
			nCursor=CursorGrafico.Val.BOMBA_HUMO_VENTANA;
		}
		else if(pDescPosCursor.pSector!=null && pDescPosCursor.pSector.GetIndiceEscenario()==pBichoSeleccionado.m_nEscenario)
		{
			nCursor=CursorGrafico.Val.BOMBA_HUMO;
		}

		return nCursor;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion,CBicho pBichoSeleccionado)
	{
		bool bCambio=false;

		// A null event or no selected character sends nothing.
		if(pInfoPulsacion!=null && pBichoSeleccionado!=null)
		{
			TOrdenUsuario orden=new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();
			TDescPosicionCursor pPosCursor=pInfoPulsacion.pDescPosCursor; 

			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					if(pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
						bCambio=true;
					}
				break;
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						orden.m_Modo=TOrdenUsuario.Modo.Val.CORRE;
					}

					// The window test comes first, so a reactive window wins over the ground
					// beneath the cursor.
					if(pPosCursor.pBichoBajoCursor!=null && EsSensibleABicho(pPosCursor.pBichoBajoCursor,pBichoSeleccionado))
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO_EN_VENTANA;
						orden.u.pBicho=pPosCursor.pBichoBajoCursor;
						bCambio=true;
					}
					else if(pPosCursor.pSector!=null && pPosCursor.pSector.GetIndiceEscenario()==pBichoSeleccionado.m_nEscenario)
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO;
						orden.u.Pos.Posicion=pInfoPulsacion.pDescPosCursor.PosMundo;
						orden.u.Pos.pSector=pInfoPulsacion.pDescPosCursor.pSector;
						bCambio=true;
					}
					break;
			}

			if(bCambio)
			{
				MandaOrden(orden);
			}
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		// A character without ally info counts as not moving, so the method returns true for it.
		bool bSiguenOrdenes=true;
		TInfoAliado pInfoAliado=pBichoManejable.GetInfoAliado();

		if(pInfoAliado!=null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
		{
			bSiguenOrdenes=false;
		}

		return bSiguenOrdenes;
	}

	//from CPersistente
	public override int Serialise(ISavRW _pRW)
	{
		int nRes=Base.RET_OK;

		if(_pRW.IsReading())
		{
			BorraVars();
		}

		nRes=base.Serialise(_pRW);

		return nRes;
	}

	//own functions---------------------------
	//----------------------------------------
	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
